namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class UpdateParticipantsEditControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateParticipantsEditControl));
            this.uxNoParticipantsSpecified = new Obnevio.UI.AutoSizingLabel();
            this.SuspendLayout();
            // 
            // uxNoParticipantsSpecified
            // 
            resources.ApplyResources(this.uxNoParticipantsSpecified, "uxNoParticipantsSpecified");
            this.uxNoParticipantsSpecified.MaximumHeight = 0;
            this.uxNoParticipantsSpecified.Name = "uxNoParticipantsSpecified";
            // 
            // UpdateParticipantsEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxNoParticipantsSpecified);
            this.Name = "UpdateParticipantsEditControl";
            this.Controls.SetChildIndex(this.uxNoParticipantsSpecified, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Obnevio.UI.AutoSizingLabel uxNoParticipantsSpecified;
    }
}
