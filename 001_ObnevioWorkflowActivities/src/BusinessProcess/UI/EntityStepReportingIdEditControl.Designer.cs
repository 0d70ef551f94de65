namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class EntityStepReportingIdEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityStepReportingIdEditControl));
            this.uxGenerateUniqueId = new System.Windows.Forms.LinkLabel();
            this.uxCustomReportingId = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxUseThisReportingId = new System.Windows.Forms.RadioButton();
            this.uxGenerateNew = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // uxGenerateUniqueId
            // 
            resources.ApplyResources(this.uxGenerateUniqueId, "uxGenerateUniqueId");
            this.uxGenerateUniqueId.AutoEllipsis = true;
            this.uxGenerateUniqueId.Name = "uxGenerateUniqueId";
            this.uxGenerateUniqueId.TabStop = true;
            this.uxGenerateUniqueId.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleGenerateUniqueIdClicked);
            // 
            // uxCustomReportingId
            // 
            resources.ApplyResources(this.uxCustomReportingId, "uxCustomReportingId");
            this.uxCustomReportingId.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomReportingId.CacheTokensForTextBox = false;
            this.uxCustomReportingId.LoadChildrentActivityTokens = false;
            this.uxCustomReportingId.Name = "uxCustomReportingId";
            this.uxCustomReportingId.RightToLeftLayout = false;
            this.uxCustomReportingId.ShowTokenDialogItem = true;
            this.uxCustomReportingId.SupportsGoToDefinition = false;
            this.uxCustomReportingId.SupportsTokenEditor = true;
            // 
            // uxUseThisReportingId
            // 
            resources.ApplyResources(this.uxUseThisReportingId, "uxUseThisReportingId");
            this.uxUseThisReportingId.AutoEllipsis = true;
            this.uxUseThisReportingId.Name = "uxUseThisReportingId";
            this.uxUseThisReportingId.UseVisualStyleBackColor = true;
            this.uxUseThisReportingId.CheckedChanged += new System.EventHandler(this.uxUseThisReportingId_CheckedChanged);
            // 
            // uxGenerateNew
            // 
            resources.ApplyResources(this.uxGenerateNew, "uxGenerateNew");
            this.uxGenerateNew.AutoEllipsis = true;
            this.uxGenerateNew.Checked = true;
            this.uxGenerateNew.Name = "uxGenerateNew";
            this.uxGenerateNew.TabStop = true;
            this.uxGenerateNew.UseVisualStyleBackColor = true;
            this.uxGenerateNew.CheckedChanged += new System.EventHandler(this.uxGenerateNew_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxGenerateUniqueId);
            this.Controls.Add(this.uxCustomReportingId);
            this.Controls.Add(this.uxUseThisReportingId);
            this.Controls.Add(this.uxGenerateNew);
            this.Name = "EntityStepReportingIdEditControl";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.LinkLabel uxGenerateUniqueId;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomReportingId;
        private System.Windows.Forms.RadioButton uxUseThisReportingId;
        private System.Windows.Forms.RadioButton uxGenerateNew;
    }
}
