namespace Obnevio.Workflow.Activities.Signatures.UI
{
    partial class VerifySignaturesEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VerifySignaturesEditControl));
            this.uxVerify = new Obnevio.UI.AutoSizingCheckBox();
            this.uxVerifyChain = new Obnevio.UI.AutoSizingCheckBox();
            this.uxOnlyVerifyModified = new Obnevio.UI.AutoSizingCheckBox();
            this.SuspendLayout();
            // 
            // uxVerify
            // 
            resources.ApplyResources(this.uxVerify, "uxVerify");
            this.uxVerify.Name = "uxVerify";
            this.uxVerify.UseVisualStyleBackColor = true;
            this.uxVerify.CheckedChanged += new System.EventHandler(this.HandleVerifyCheckedChanged);
            // 
            // uxVerifyChain
            // 
            resources.ApplyResources(this.uxVerifyChain, "uxVerifyChain");
            this.uxVerifyChain.Name = "uxVerifyChain";
            this.uxVerifyChain.UseVisualStyleBackColor = true;
            this.uxVerifyChain.CheckedChanged += new System.EventHandler(this.HandleVerifyChainCheckedChanged);
            this.uxVerifyChain.Move += new System.EventHandler(this.uxVerifyChain_Move);
            // 
            // uxOnlyVerifyModified
            // 
            resources.ApplyResources(this.uxOnlyVerifyModified, "uxOnlyVerifyModified");
            this.uxOnlyVerifyModified.Name = "uxOnlyVerifyModified";
            this.uxOnlyVerifyModified.UseVisualStyleBackColor = true;
            this.uxOnlyVerifyModified.CheckedChanged += new System.EventHandler(this.HandleOnlyVerifyModifiedCheckedChanged);
            this.uxOnlyVerifyModified.Move += new System.EventHandler(this.uxOnlyVerifyModified_Move);
            // 
            // VerifySignaturesEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxOnlyVerifyModified);
            this.Controls.Add(this.uxVerify);
            this.Controls.Add(this.uxVerifyChain);
            this.Name = "VerifySignaturesEditControl";
            this.ResumeLayout(false);
        }

        private Obnevio.UI.AutoSizingCheckBox uxVerify;
        private Obnevio.UI.AutoSizingCheckBox uxVerifyChain;
        private Obnevio.UI.AutoSizingCheckBox uxOnlyVerifyModified;
    }
}
