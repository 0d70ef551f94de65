using Obnevio.UI;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.UI;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Data.UI
{
    partial class QueryOptionsEditControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueryOptionsEditControl));
            this.uxCustomTimeout = new System.Windows.Forms.CheckBox();
            this.uxTimeout = new Obnevio.Workflow.UI.TokenSpinControlWithMenu();
            this.uxSecondsLabel = new System.Windows.Forms.Label();
            this.uxSecondsFlow = new Obnevio.UI.FlowPanel();
            this.uxSecondsFlow.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxCustomTimeout
            // 
            resources.ApplyResources(this.uxCustomTimeout, "uxCustomTimeout");
            this.uxCustomTimeout.Name = "uxCustomTimeout";
            this.uxCustomTimeout.UseVisualStyleBackColor = true;
            this.uxCustomTimeout.CheckedChanged += new System.EventHandler(this.uxCustomTimeout_CheckedChanged);
            // 
            // uxTimeout
            // 
            resources.ApplyResources(this.uxTimeout, "uxTimeout");
            this.uxTimeout.ArrangeByTabOrder = true;
            this.uxTimeout.BackColor = System.Drawing.Color.Transparent;
            this.uxTimeout.DisplayFormat = null;
            this.uxTimeout.IsValidationWarning = false;
            this.uxTimeout.LoadChildrentActivityTokens = false;
            this.uxTimeout.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.uxTimeout.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxTimeout.Name = "uxTimeout";
            this.uxTimeout.ReplaceBlankWithMinimum = false;
            this.uxTimeout.ReplaceNonTokenValues = true;
            this.uxTimeout.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.CurrentControl;
            this.uxTimeout.ShowTokenDialogItem = true;
            this.uxTimeout.SupportsGoToDefinition = false;
            this.uxTimeout.SupportsTokenEditor = true;
            this.uxTimeout.TokenMenuModifier = null;
            this.uxTimeout.ValidationError = "";
            this.uxTimeout.ValidationErrors = null;
            this.uxTimeout.WarningTokenColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(100)))), ((int)(((byte)(0)))));
            // 
            // uxSecondsLabel
            // 
            resources.ApplyResources(this.uxSecondsLabel, "uxSecondsLabel");
            this.uxSecondsLabel.Name = "uxSecondsLabel";
            // 
            // uxSecondsFlow
            // 
            resources.ApplyResources(this.uxSecondsFlow, "uxSecondsFlow");
            this.uxSecondsFlow.ArrangeByTabOrder = true;
            this.uxSecondsFlow.Controls.Add(this.uxTimeout);
            this.uxSecondsFlow.Controls.Add(this.uxSecondsLabel);
            this.uxSecondsFlow.Name = "uxSecondsFlow";
            this.uxSecondsFlow.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.CurrentControl;
            // 
            // QueryOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxSecondsFlow);
            this.Controls.Add(this.uxCustomTimeout);
            this.DoubleBuffered = true;
            this.Name = "QueryOptionsEditControl";
            this.uxSecondsFlow.ResumeLayout(false);
            this.uxSecondsFlow.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CheckBox uxCustomTimeout;
        private TokenSpinControlWithMenu uxTimeout;
        private Label uxSecondsLabel;
        private FlowPanel uxSecondsFlow;
    }
}
