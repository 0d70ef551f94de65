namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class EntityStepNameEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityStepNameEditControl));
            this.uxCustomStepName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxUseCustomName = new System.Windows.Forms.RadioButton();
            this.uxUseActivityName = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // uxCustomStepName
            // 
            resources.ApplyResources(this.uxCustomStepName, "uxCustomStepName");
            this.uxCustomStepName.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomStepName.CacheTokensForTextBox = false;
            this.uxCustomStepName.LoadChildrentActivityTokens = false;
            this.uxCustomStepName.Name = "uxCustomStepName";
            this.uxCustomStepName.RightToLeftLayout = false;
            this.uxCustomStepName.ShowTokenDialogItem = true;
            this.uxCustomStepName.SupportsGoToDefinition = false;
            this.uxCustomStepName.SupportsTokenEditor = true;
            // 
            // uxUseCustomName
            // 
            resources.ApplyResources(this.uxUseCustomName, "uxUseCustomName");
            this.uxUseCustomName.AutoEllipsis = true;
            this.uxUseCustomName.Name = "uxUseCustomName";
            this.uxUseCustomName.UseVisualStyleBackColor = true;
            this.uxUseCustomName.CheckedChanged += new System.EventHandler(this.uxUseCustomName_CheckedChanged);
            // 
            // uxUseActivityName
            // 
            resources.ApplyResources(this.uxUseActivityName, "uxUseActivityName");
            this.uxUseActivityName.AutoEllipsis = true;
            this.uxUseActivityName.Checked = true;
            this.uxUseActivityName.Name = "uxUseActivityName";
            this.uxUseActivityName.TabStop = true;
            this.uxUseActivityName.UseVisualStyleBackColor = true;
            this.uxUseActivityName.CheckedChanged += new System.EventHandler(this.uxUseActivityName_CheckedChanged);
            // 
            // EntityStepNameEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxCustomStepName);
            this.Controls.Add(this.uxUseCustomName);
            this.Controls.Add(this.uxUseActivityName);
            this.Name = "EntityStepNameEditControl";
            this.ResumeLayout(false);

        }

        #endregion

        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomStepName;
        private System.Windows.Forms.RadioButton uxUseCustomName;
        private System.Windows.Forms.RadioButton uxUseActivityName;
    }
}
