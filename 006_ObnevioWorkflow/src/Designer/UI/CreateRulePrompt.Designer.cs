namespace Obnevio.Workflow.Designer.UI
{
    partial class CreateRulePrompt
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateRulePrompt));
            this.uxDoNotShow = new System.Windows.Forms.CheckBox();
            this.uxIcon = new System.Windows.Forms.PictureBox();
            this.uxCreateCondition = new System.Windows.Forms.Button();
            this.uxCreateSchedule = new System.Windows.Forms.Button();
            this.uxInstructions = new System.Windows.Forms.Label();
            this.uxNo = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.uxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // uxDoNotShow
            // 
            resources.ApplyResources(this.uxDoNotShow, "uxDoNotShow");
            this.uxDoNotShow.Name = "uxDoNotShow";
            this.uxDoNotShow.UseVisualStyleBackColor = true;
            this.uxDoNotShow.CheckedChanged += new System.EventHandler(this.uxDoNotShow_CheckedChanged);
            // 
            // uxIcon
            // 
            resources.ApplyResources(this.uxIcon, "uxIcon");
            this.uxIcon.Name = "uxIcon";
            this.uxIcon.TabStop = false;
            // 
            // uxCreateCondition
            // 
            resources.ApplyResources(this.uxCreateCondition, "uxCreateCondition");
            this.uxCreateCondition.AutoEllipsis = true;
            this.uxCreateCondition.Name = "uxCreateCondition";
            this.uxCreateCondition.UseVisualStyleBackColor = true;
            this.uxCreateCondition.Click += new System.EventHandler(this.uxCreateCondition_Click);
            // 
            // uxCreateSchedule
            // 
            resources.ApplyResources(this.uxCreateSchedule, "uxCreateSchedule");
            this.uxCreateSchedule.AutoEllipsis = true;
            this.uxCreateSchedule.Name = "uxCreateSchedule";
            this.uxCreateSchedule.UseVisualStyleBackColor = true;
            this.uxCreateSchedule.Click += new System.EventHandler(this.uxCreateSchedule_Click);
            // 
            // uxInstructions
            // 
            resources.ApplyResources(this.uxInstructions, "uxInstructions");
            this.uxInstructions.AutoEllipsis = true;
            this.uxInstructions.Name = "uxInstructions";
            this.uxInstructions.UseMnemonic = false;
            // 
            // uxNo
            // 
            resources.ApplyResources(this.uxNo, "uxNo");
            this.uxNo.AutoEllipsis = true;
            this.uxNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxNo.Name = "uxNo";
            this.uxNo.UseVisualStyleBackColor = true;
            this.uxNo.Click += new System.EventHandler(this.uxNo_Click);
            // 
            // CreateRulePrompt
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxNo;
            this.Controls.Add(this.uxNo);
            this.Controls.Add(this.uxInstructions);
            this.Controls.Add(this.uxCreateSchedule);
            this.Controls.Add(this.uxCreateCondition);
            this.Controls.Add(this.uxDoNotShow);
            this.Controls.Add(this.uxIcon);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateRulePrompt";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox uxDoNotShow;
        private System.Windows.Forms.PictureBox uxIcon;
        private System.Windows.Forms.Button uxCreateCondition;
        private System.Windows.Forms.Button uxCreateSchedule;
        private System.Windows.Forms.Label uxInstructions;
        private System.Windows.Forms.Button uxNo;
    }
}
