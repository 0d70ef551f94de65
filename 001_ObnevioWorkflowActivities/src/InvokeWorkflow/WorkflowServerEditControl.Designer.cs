using Obnevio.UI;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    partial class WorkflowServerEditControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private LfTextBox uxServerName;

        private System.Windows.Forms.RadioButton uxUseCurrent;
        private System.Windows.Forms.RadioButton uxUseSpecified;
        private ValidationButton uxWarning;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowServerEditControl));
            this.uxServerName = new LfTextBox();
            this.uxUseCurrent = new System.Windows.Forms.RadioButton();
            this.uxUseSpecified = new System.Windows.Forms.RadioButton();
            this.uxWarning = new ValidationButton();
            this.SuspendLayout();
            // 
            // uxServerName
            // 
            resources.ApplyResources(this.uxServerName, "uxServerName");
            this.uxServerName.Name = "uxServerName";
            this.uxServerName.UseInternalContextMenu = true;
            this.uxServerName.TextChanged += new System.EventHandler(this.uxServerName_TextChanged);
            this.uxServerName.LostFocus += new System.EventHandler(this.HandleServerNameTextLostFocus);
            // 
            // uxUseCurrent
            // 
            resources.ApplyResources(this.uxUseCurrent, "uxUseCurrent");
            this.uxUseCurrent.AutoEllipsis = true;
            this.uxUseCurrent.Checked = true;
            this.uxUseCurrent.Name = "uxUseCurrent";
            this.uxUseCurrent.TabStop = true;
            this.uxUseCurrent.UseVisualStyleBackColor = true;
            this.uxUseCurrent.CheckedChanged += new System.EventHandler(this.uxUseCurrent_CheckedChanged);
            // 
            // uxUseSpecified
            // 
            resources.ApplyResources(this.uxUseSpecified, "uxUseSpecified");
            this.uxUseSpecified.AutoEllipsis = true;
            this.uxUseSpecified.Name = "uxUseSpecified";
            this.uxUseSpecified.UseVisualStyleBackColor = true;
            this.uxUseSpecified.CheckedChanged += new System.EventHandler(this.uxUseSpecified_CheckedChanged);
            // 
            // uxWarning
            // 
            resources.ApplyResources(this.uxWarning, "uxWarning");
            this.uxWarning.AutoHideWhenNoError = false;
            this.uxWarning.BorderColor = System.Drawing.Color.Black;
            this.uxWarning.DisabledAlpha = ((byte)(200));
            this.uxWarning.DisabledImage = null;
            this.uxWarning.DisabledStyle = Obnevio.UI.FlatButton.DisabledDrawStyle.ColorAlpha;
            this.uxWarning.DrawBorder = true;
            this.uxWarning.HotColor = System.Drawing.SystemColors.ControlDark;
            this.uxWarning.Image = ((System.Drawing.Image)(resources.GetObject("uxWarning.Image")));
            this.uxWarning.Name = "uxWarning";
            this.uxWarning.PressedColor = System.Drawing.SystemColors.ControlDarkDark;
            this.uxWarning.RightToLeftLayout = false;
            this.uxWarning.StretchImage = false;
            this.uxWarning.TreatDoubleClicksAsTwoSingleClicks = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxWarning);
            this.Controls.Add(this.uxUseSpecified);
            this.Controls.Add(this.uxUseCurrent);
            this.Controls.Add(this.uxServerName);
            this.Name = "WorkflowServerEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
