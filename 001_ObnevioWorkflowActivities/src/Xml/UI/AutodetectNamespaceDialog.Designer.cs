namespace Obnevio.Workflow.Activities.Xml.UI
{
    partial class AutodetectNamespaceDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutodetectNamespaceDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxTextbox = new System.Windows.Forms.TextBox();
            this.uxInstructionsLabel = new System.Windows.Forms.Label();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.uxReplaceExisting = new System.Windows.Forms.CheckBox();
            this.uxDetected = new System.Windows.Forms.TextBox();
            this.uxDetectedLabel = new System.Windows.Forms.Label();
            this.uxDetect = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            this.uxOK.Click += new System.EventHandler(this.uxOK_Click);
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxTextbox
            // 
            resources.ApplyResources(this.uxTextbox, "uxTextbox");
            this.uxTextbox.Name = "uxTextbox";
            // 
            // uxInstructionsLabel
            // 
            resources.ApplyResources(this.uxInstructionsLabel, "uxInstructionsLabel");
            this.uxInstructionsLabel.Name = "uxInstructionsLabel";
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.uxBrowse_Click);
            // 
            // uxReplaceExisting
            // 
            resources.ApplyResources(this.uxReplaceExisting, "uxReplaceExisting");
            this.uxReplaceExisting.Name = "uxReplaceExisting";
            this.uxReplaceExisting.UseVisualStyleBackColor = true;
            // 
            // uxDetected
            // 
            resources.ApplyResources(this.uxDetected, "uxDetected");
            this.uxDetected.Name = "uxDetected";
            this.uxDetected.ReadOnly = true;
            // 
            // uxDetectedLabel
            // 
            resources.ApplyResources(this.uxDetectedLabel, "uxDetectedLabel");
            this.uxDetectedLabel.Name = "uxDetectedLabel";
            // 
            // uxDetect
            // 
            resources.ApplyResources(this.uxDetect, "uxDetect");
            this.uxDetect.Name = "uxDetect";
            this.uxDetect.UseVisualStyleBackColor = true;
            this.uxDetect.Click += new System.EventHandler(this.uxDetect_Click);
            // 
            // AutodetectNamespaceDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxDetect);
            this.Controls.Add(this.uxDetectedLabel);
            this.Controls.Add(this.uxDetected);
            this.Controls.Add(this.uxReplaceExisting);
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxInstructionsLabel);
            this.Controls.Add(this.uxTextbox);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxHelp);
            this.HelpButton = this.uxHelp;
            this.Name = "AutodetectNamespaceDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.TextBox uxTextbox;
        private System.Windows.Forms.Label uxInstructionsLabel;
        private System.Windows.Forms.Button uxBrowse;
        private System.Windows.Forms.CheckBox uxReplaceExisting;
        private System.Windows.Forms.TextBox uxDetected;
        private System.Windows.Forms.Label uxDetectedLabel;
        private System.Windows.Forms.Button uxDetect;
    }
}
