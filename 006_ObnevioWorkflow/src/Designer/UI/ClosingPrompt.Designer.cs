namespace Obnevio.Workflow.Designer.UI
{
    partial class ClosingPrompt
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClosingPrompt));
            this.uxPublish = new System.Windows.Forms.Button();
            this.uxSave = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxDiscard = new System.Windows.Forms.Button();
            this.uxMessage = new Obnevio.UI.AutoSizingLabel();
            this.uxIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.uxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // uxPublish
            // 
            resources.ApplyResources(this.uxPublish, "uxPublish");
            this.uxPublish.Name = "uxPublish";
            this.uxPublish.UseVisualStyleBackColor = true;
            this.uxPublish.Click += new System.EventHandler(this.uxPublish_Click);
            // 
            // uxSave
            // 
            resources.ApplyResources(this.uxSave, "uxSave");
            this.uxSave.Name = "uxSave";
            this.uxSave.UseVisualStyleBackColor = true;
            this.uxSave.Click += new System.EventHandler(this.uxSave_Click);
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.uxCancel_Click);
            // 
            // uxDiscard
            // 
            resources.ApplyResources(this.uxDiscard, "uxDiscard");
            this.uxDiscard.Name = "uxDiscard";
            this.uxDiscard.UseVisualStyleBackColor = true;
            this.uxDiscard.Click += new System.EventHandler(this.uxIgnore_Click);
            // 
            // uxMessage
            // 
            resources.ApplyResources(this.uxMessage, "uxMessage");
            this.uxMessage.Name = "uxMessage";
            // 
            // uxIcon
            // 
            resources.ApplyResources(this.uxIcon, "uxIcon");
            this.uxIcon.Name = "uxIcon";
            this.uxIcon.TabStop = false;
            // 
            // ClosingPrompt
            // 
            this.AcceptButton = this.uxSave;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxIcon);
            this.Controls.Add(this.uxMessage);
            this.Controls.Add(this.uxDiscard);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxSave);
            this.Controls.Add(this.uxPublish);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClosingPrompt";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button uxPublish;
        private System.Windows.Forms.Button uxSave;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxDiscard;
        private Obnevio.UI.AutoSizingLabel uxMessage;
        private System.Windows.Forms.PictureBox uxIcon;
    }
}
