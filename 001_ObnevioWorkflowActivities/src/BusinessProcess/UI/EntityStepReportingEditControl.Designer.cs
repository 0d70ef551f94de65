namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    partial class EntityStepReportingEditControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityStepReportingEditControl));
            this.lfLabel1 = new Obnevio.UI.LfLabel();
            this.uxUseActivityName = new System.Windows.Forms.RadioButton();
            this.uxUseCustomName = new System.Windows.Forms.RadioButton();
            this.uxCustomStepName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxReportingIdLabel = new Obnevio.UI.LfLabel();
            this.uxMetricsPanel = new Obnevio.UI.RtlPanel();
            this.uxGenerateUniqueId = new System.Windows.Forms.LinkLabel();
            this.uxCustomReportingId = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxUseThisReportingId = new System.Windows.Forms.RadioButton();
            this.uxGenerateNew = new System.Windows.Forms.RadioButton();
            this.uxMetricsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lfLabel1
            // 
            resources.ApplyResources(this.lfLabel1, "lfLabel1");
            this.lfLabel1.Name = "lfLabel1";
            this.lfLabel1.UseCustomPainting = true;
            // 
            // uxUseActivityName
            // 
            resources.ApplyResources(this.uxUseActivityName, "uxUseActivityName");
            this.uxUseActivityName.Checked = true;
            this.uxUseActivityName.Name = "uxUseActivityName";
            this.uxUseActivityName.TabStop = true;
            this.uxUseActivityName.UseVisualStyleBackColor = true;
            this.uxUseActivityName.CheckedChanged += new System.EventHandler(this.uxUseActivityName_CheckedChanged);
            // 
            // uxUseCustomName
            // 
            resources.ApplyResources(this.uxUseCustomName, "uxUseCustomName");
            this.uxUseCustomName.Name = "uxUseCustomName";
            this.uxUseCustomName.UseVisualStyleBackColor = true;
            this.uxUseCustomName.CheckedChanged += new System.EventHandler(this.uxUseCustomName_CheckedChanged);
            // 
            // uxCustomStepName
            // 
            resources.ApplyResources(this.uxCustomStepName, "uxCustomStepName");
            this.uxCustomStepName.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomStepName.CacheTokensForTextBox = false;
            this.uxCustomStepName.Name = "uxCustomStepName";
            this.uxCustomStepName.RightToLeftLayout = false;
            this.uxCustomStepName.ShowTokenDialogItem = true;
            this.uxCustomStepName.SupportsGoToDefinition = false;
            this.uxCustomStepName.SupportsTokenEditor = true;
            // 
            // uxReportingIdLabel
            // 
            resources.ApplyResources(this.uxReportingIdLabel, "uxReportingIdLabel");
            this.uxReportingIdLabel.Name = "uxReportingIdLabel";
            this.uxReportingIdLabel.UseCustomPainting = true;
            // 
            // uxMetricsPanel
            // 
            resources.ApplyResources(this.uxMetricsPanel, "uxMetricsPanel");
            this.uxMetricsPanel.Controls.Add(this.uxGenerateUniqueId);
            this.uxMetricsPanel.Controls.Add(this.uxCustomReportingId);
            this.uxMetricsPanel.Controls.Add(this.uxUseThisReportingId);
            this.uxMetricsPanel.Controls.Add(this.uxGenerateNew);
            this.uxMetricsPanel.Controls.Add(this.uxReportingIdLabel);
            this.uxMetricsPanel.Name = "uxMetricsPanel";
            this.uxMetricsPanel.RightToLeftLayout = false;
            // 
            // uxGenerateUniqueId
            // 
            resources.ApplyResources(this.uxGenerateUniqueId, "uxGenerateUniqueId");
            this.uxGenerateUniqueId.Name = "uxGenerateUniqueId";
            this.uxGenerateUniqueId.TabStop = true;
            this.uxGenerateUniqueId.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleGenerateUniqueIdClicked);
            // 
            // uxCustomReportingId
            // 
            resources.ApplyResources(this.uxCustomReportingId, "uxCustomReportingId");
            this.uxCustomReportingId.BackColor = System.Drawing.Color.Transparent;
            this.uxCustomReportingId.CacheTokensForTextBox = false;
            this.uxCustomReportingId.Name = "uxCustomReportingId";
            this.uxCustomReportingId.RightToLeftLayout = false;
            this.uxCustomReportingId.ShowTokenDialogItem = true;
            this.uxCustomReportingId.SupportsGoToDefinition = false;
            this.uxCustomReportingId.SupportsTokenEditor = true;
            // 
            // uxUseThisReportingId
            // 
            resources.ApplyResources(this.uxUseThisReportingId, "uxUseThisReportingId");
            this.uxUseThisReportingId.Name = "uxUseThisReportingId";
            this.uxUseThisReportingId.UseVisualStyleBackColor = true;
            this.uxUseThisReportingId.CheckedChanged += new System.EventHandler(this.uxUseThisReportingId_CheckedChanged);
            // 
            // uxGenerateNew
            // 
            resources.ApplyResources(this.uxGenerateNew, "uxGenerateNew");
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
            this.Controls.Add(this.uxMetricsPanel);
            this.Controls.Add(this.uxCustomStepName);
            this.Controls.Add(this.uxUseCustomName);
            this.Controls.Add(this.uxUseActivityName);
            this.Controls.Add(this.lfLabel1);
            this.Name = "EntityStepReportingEditControl";
            this.uxMetricsPanel.ResumeLayout(false);
            this.uxMetricsPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Obnevio.UI.LfLabel lfLabel1;
        private System.Windows.Forms.RadioButton uxUseActivityName;
        private System.Windows.Forms.RadioButton uxUseCustomName;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomStepName;
        private Obnevio.UI.LfLabel uxReportingIdLabel;
        private Obnevio.UI.RtlPanel uxMetricsPanel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomReportingId;
        private System.Windows.Forms.RadioButton uxUseThisReportingId;
        private System.Windows.Forms.RadioButton uxGenerateNew;
        private System.Windows.Forms.LinkLabel uxGenerateUniqueId;
    }
}
