namespace Obnevio.Workflow.Activities.DeleteEntry.UI
{
    partial class DeleteEntryOptionsEditControl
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteEntryOptionsEditControl));
            this.uxPurgeCheckbox = new System.Windows.Forms.CheckBox();
            this.uxEmptyFolderOnly = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // uxPurgeCheckbox
            // 
            resources.ApplyResources(this.uxPurgeCheckbox, "uxPurgeCheckbox");
            this.uxPurgeCheckbox.AutoEllipsis = true;
            this.uxPurgeCheckbox.Name = "uxPurgeCheckbox";
            this.uxPurgeCheckbox.UseVisualStyleBackColor = true;
            this.uxPurgeCheckbox.CheckedChanged += new System.EventHandler(this.uxPurgeCheckbox_CheckedChanged);
            // 
            // uxEmptyFolderOnly
            // 
            resources.ApplyResources(this.uxEmptyFolderOnly, "uxEmptyFolderOnly");
            this.uxEmptyFolderOnly.AutoEllipsis = true;
            this.uxEmptyFolderOnly.Name = "uxEmptyFolderOnly";
            this.uxEmptyFolderOnly.UseVisualStyleBackColor = true;
            this.uxEmptyFolderOnly.CheckedChanged += new System.EventHandler(this.uxEmptyFolderOnly_CheckedChanged);
            // 
            // DeleteEntryOptionsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxEmptyFolderOnly);
            this.Controls.Add(this.uxPurgeCheckbox);
            this.Name = "DeleteEntryOptionsEditControl";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox uxPurgeCheckbox;
        private System.Windows.Forms.CheckBox uxEmptyFolderOnly;
    }
}
