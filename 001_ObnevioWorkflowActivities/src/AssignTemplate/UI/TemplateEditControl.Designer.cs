namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    partial class TemplateEditControl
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


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateEditControl));
            this.uxNoChange = new System.Windows.Forms.RadioButton();
            this.uxAssign = new System.Windows.Forms.RadioButton();
            this.uxRemove = new System.Windows.Forms.RadioButton();
            this.uxTemplateContainer = new TemplateDropDownControl();
            this.uxRefresh = new Obnevio.UI.LfLinkLabel();
            this.uxRemoveFields = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxNoChange
            // 
            resources.ApplyResources(this.uxNoChange, "uxNoChange");
            this.uxNoChange.Checked = true;
            this.uxNoChange.Name = "uxNoChange";
            this.uxNoChange.TabStop = true;
            this.uxNoChange.UseVisualStyleBackColor = true;
            this.uxNoChange.CheckedChanged += new System.EventHandler(this.NoChange_CheckedChanged);
            // 
            // uxAssign
            // 
            resources.ApplyResources(this.uxAssign, "uxAssign");
            this.uxAssign.Name = "uxAssign";
            this.uxAssign.UseVisualStyleBackColor = true;
            this.uxAssign.CheckedChanged += new System.EventHandler(this.Assign_CheckedChanged);
            // 
            // uxRemove
            // 
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.UseVisualStyleBackColor = true;
            this.uxRemove.CheckedChanged += new System.EventHandler(this.Remove_CheckedChanged);
            // 
            // uxTemplateContainer
            // 
            resources.ApplyResources(this.uxTemplateContainer, "uxTemplateContainer");
            this.uxTemplateContainer.AutoSizeHeight = true;
            this.uxTemplateContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxTemplateContainer.LoadChildrentActivityTokens = false;
            this.uxTemplateContainer.Name = "uxTemplateContainer";
            this.uxTemplateContainer.RightToLeftLayout = false;
            this.uxTemplateContainer.ShowTokenDialogItem = true;
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxRefresh.LookStupidLikeStandardLinkLabel = true;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.SpaceClicksLink = true;
            this.uxRefresh.UseSystemPainting = true;
            this.uxRefresh.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Refresh_LinkClicked);
            // 
            // uxRemoveFields
            // 
            resources.ApplyResources(this.uxRemoveFields, "uxRemoveFields");
            this.uxRemoveFields.AutoEllipsis = true;
            this.uxRemoveFields.Name = "uxRemoveFields";
            this.uxRemoveFields.UseVisualStyleBackColor = true;
            this.uxRemoveFields.CheckedChanged += new System.EventHandler(this.uxRemoveFields_CheckedChanged);
            // 
            // TemplateEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRemoveFields);
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxNoChange);
            this.Controls.Add(this.uxRemove);
            this.Controls.Add(this.uxAssign);
            this.Controls.Add(this.uxTemplateContainer);
            this.Name = "TemplateEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.RadioButton uxNoChange;
        private System.Windows.Forms.RadioButton uxAssign;
        private System.Windows.Forms.RadioButton uxRemove;
        private TemplateDropDownControl uxTemplateContainer;
        private Obnevio.UI.LfLinkLabel uxRefresh;
        private System.Windows.Forms.CheckBox uxRemoveFields;
    }
}
