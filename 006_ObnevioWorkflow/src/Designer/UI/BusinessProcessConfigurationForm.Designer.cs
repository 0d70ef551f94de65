namespace Obnevio.Workflow.Designer.UI
{
    partial class BusinessProcessConfigurationForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BusinessProcessConfigurationForm));
            Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyDocument securityPolicyDocument1 = new Obnevio.Workflow.BusinessProcess.Security.SecurityPolicyDocument();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxFiltersTab = new System.Windows.Forms.TabPage();
            this.uxRequirementsImage = new System.Windows.Forms.PictureBox();
            this.uxDescription = new Obnevio.UI.LfLabel();
            this.uxConditionEditor = new Obnevio.Workflow.UI.Conditions.ConditionExEditor();
            this.uxSecurityTab = new System.Windows.Forms.TabPage();
            this.uxSecurityControl = new Obnevio.Workflow.UI.Lfso.BusinessProcessSecurity();
            this.uxClientInstructionsTab = new System.Windows.Forms.TabPage();
            this.uxInstructionsControl = new Obnevio.Workflow.UI.Lfso.BusinessProcessInstructions();
            this.uxTabControl = new System.Windows.Forms.TabControl();
            this.uxMetadataFilterPage = new System.Windows.Forms.TabPage();
            this.uxMetadataInstructions = new Obnevio.UI.LfTextBox();
            this.uxMetadataInstructionsLabel = new Obnevio.UI.LfLabel();
            this.uxMetadataRequirementsIcon = new System.Windows.Forms.PictureBox();
            this.uxMetadataRequirementsLabel = new Obnevio.UI.LfLabel();
            this.uxMetadataConditions = new Obnevio.Workflow.UI.Conditions.ConditionExEditor();
            this.uxFiltersTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRequirementsImage)).BeginInit();
            this.uxSecurityTab.SuspendLayout();
            this.uxClientInstructionsTab.SuspendLayout();
            this.uxTabControl.SuspendLayout();
            this.uxMetadataFilterPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxMetadataRequirementsIcon)).BeginInit();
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
            // uxFiltersTab
            // 
            this.uxFiltersTab.Controls.Add(this.uxRequirementsImage);
            this.uxFiltersTab.Controls.Add(this.uxDescription);
            this.uxFiltersTab.Controls.Add(this.uxConditionEditor);
            resources.ApplyResources(this.uxFiltersTab, "uxFiltersTab");
            this.uxFiltersTab.Name = "uxFiltersTab";
            this.uxFiltersTab.UseVisualStyleBackColor = true;
            // 
            // uxRequirementsImage
            // 
            resources.ApplyResources(this.uxRequirementsImage, "uxRequirementsImage");
            this.uxRequirementsImage.Name = "uxRequirementsImage";
            this.uxRequirementsImage.TabStop = false;
            // 
            // uxDescription
            // 
            resources.ApplyResources(this.uxDescription, "uxDescription");
            this.uxDescription.Name = "uxDescription";
            this.uxDescription.UseCustomPainting = true;
            // 
            // uxConditionEditor
            // 
            this.uxConditionEditor.AllowNullConditions = true;
            resources.ApplyResources(this.uxConditionEditor, "uxConditionEditor");
            this.uxConditionEditor.BackColor = System.Drawing.SystemColors.Control;
            this.uxConditionEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uxConditionEditor.CenterContentPanel = false;
            this.uxConditionEditor.Condition = null;
            this.uxConditionEditor.CopyContext = null;
            this.uxConditionEditor.CornerColor = System.Drawing.Color.Transparent;
            this.uxConditionEditor.DrawRootLineNumber = true;
            this.uxConditionEditor.Factory = null;
            this.uxConditionEditor.MaxConditions = int.MaxValue;
            this.uxConditionEditor.MaxNestingDepth = -1;
            this.uxConditionEditor.Name = "uxConditionEditor";
            this.uxConditionEditor.ReadOnly = false;
            this.uxConditionEditor.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.uxConditionEditor.ScrollToCenterByDefault = false;
            this.uxConditionEditor.UseArrowKeysToScroll = Obnevio.UI.ScrollUsingArrowKeys.Always;
            // 
            // uxSecurityTab
            // 
            this.uxSecurityTab.Controls.Add(this.uxSecurityControl);
            resources.ApplyResources(this.uxSecurityTab, "uxSecurityTab");
            this.uxSecurityTab.Name = "uxSecurityTab";
            this.uxSecurityTab.UseVisualStyleBackColor = true;
            // 
            // uxSecurityControl
            // 
            resources.ApplyResources(this.uxSecurityControl, "uxSecurityControl");
            this.uxSecurityControl.Name = "uxSecurityControl";
            this.uxSecurityControl.PolicyDocument = securityPolicyDocument1;
            this.uxSecurityControl.RightToLeftLayout = false;
            // 
            // uxClientInstructionsTab
            // 
            this.uxClientInstructionsTab.Controls.Add(this.uxInstructionsControl);
            resources.ApplyResources(this.uxClientInstructionsTab, "uxClientInstructionsTab");
            this.uxClientInstructionsTab.Name = "uxClientInstructionsTab";
            this.uxClientInstructionsTab.UseVisualStyleBackColor = true;
            // 
            // uxInstructionsControl
            // 
            resources.ApplyResources(this.uxInstructionsControl, "uxInstructionsControl");
            this.uxInstructionsControl.BusinessProcessEnabled = true;
            this.uxInstructionsControl.Icon = 0;
            this.uxInstructionsControl.Instructions = "";
            this.uxInstructionsControl.Name = "uxInstructionsControl";
            this.uxInstructionsControl.RightToLeftLayout = false;
            // 
            // uxTabControl
            // 
            resources.ApplyResources(this.uxTabControl, "uxTabControl");
            this.uxTabControl.Controls.Add(this.uxClientInstructionsTab);
            this.uxTabControl.Controls.Add(this.uxSecurityTab);
            this.uxTabControl.Controls.Add(this.uxFiltersTab);
            this.uxTabControl.Controls.Add(this.uxMetadataFilterPage);
            this.uxTabControl.Name = "uxTabControl";
            this.uxTabControl.SelectedIndex = 0;
            // 
            // uxMetadataFilterPage
            // 
            this.uxMetadataFilterPage.Controls.Add(this.uxMetadataInstructions);
            this.uxMetadataFilterPage.Controls.Add(this.uxMetadataInstructionsLabel);
            this.uxMetadataFilterPage.Controls.Add(this.uxMetadataRequirementsIcon);
            this.uxMetadataFilterPage.Controls.Add(this.uxMetadataRequirementsLabel);
            this.uxMetadataFilterPage.Controls.Add(this.uxMetadataConditions);
            resources.ApplyResources(this.uxMetadataFilterPage, "uxMetadataFilterPage");
            this.uxMetadataFilterPage.Name = "uxMetadataFilterPage";
            this.uxMetadataFilterPage.UseVisualStyleBackColor = true;
            // 
            // uxMetadataInstructions
            // 
            this.uxMetadataInstructions.AcceptsReturn = true;
            resources.ApplyResources(this.uxMetadataInstructions, "uxMetadataInstructions");
            this.uxMetadataInstructions.Name = "uxMetadataInstructions";
            this.uxMetadataInstructions.UseInternalContextMenu = true;
            // 
            // uxMetadataInstructionsLabel
            // 
            resources.ApplyResources(this.uxMetadataInstructionsLabel, "uxMetadataInstructionsLabel");
            this.uxMetadataInstructionsLabel.Name = "uxMetadataInstructionsLabel";
            this.uxMetadataInstructionsLabel.UseCustomPainting = true;
            this.uxMetadataInstructionsLabel.Click += new System.EventHandler(this.uxMetadataInstructionsLabel_Click);
            // 
            // uxMetadataRequirementsIcon
            // 
            resources.ApplyResources(this.uxMetadataRequirementsIcon, "uxMetadataRequirementsIcon");
            this.uxMetadataRequirementsIcon.Name = "uxMetadataRequirementsIcon";
            this.uxMetadataRequirementsIcon.TabStop = false;
            // 
            // uxMetadataRequirementsLabel
            // 
            resources.ApplyResources(this.uxMetadataRequirementsLabel, "uxMetadataRequirementsLabel");
            this.uxMetadataRequirementsLabel.Name = "uxMetadataRequirementsLabel";
            this.uxMetadataRequirementsLabel.UseCustomPainting = true;
            // 
            // uxMetadataConditions
            // 
            this.uxMetadataConditions.AllowNullConditions = true;
            resources.ApplyResources(this.uxMetadataConditions, "uxMetadataConditions");
            this.uxMetadataConditions.BackColor = System.Drawing.SystemColors.Control;
            this.uxMetadataConditions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uxMetadataConditions.CenterContentPanel = false;
            this.uxMetadataConditions.Condition = null;
            this.uxMetadataConditions.CopyContext = null;
            this.uxMetadataConditions.CornerColor = System.Drawing.Color.Transparent;
            this.uxMetadataConditions.DrawRootLineNumber = true;
            this.uxMetadataConditions.Factory = null;
            this.uxMetadataConditions.MaxConditions = int.MaxValue;
            this.uxMetadataConditions.MaxNestingDepth = -1;
            this.uxMetadataConditions.Name = "uxMetadataConditions";
            this.uxMetadataConditions.ReadOnly = false;
            this.uxMetadataConditions.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.uxMetadataConditions.ScrollToCenterByDefault = false;
            this.uxMetadataConditions.UseArrowKeysToScroll = Obnevio.UI.ScrollUsingArrowKeys.Always;
            // 
            // BusinessProcessConfigurationForm
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxTabControl);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Business Process Configuration";
            this.Name = "BusinessProcessConfigurationForm";
            this.uxFiltersTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxRequirementsImage)).EndInit();
            this.uxSecurityTab.ResumeLayout(false);
            this.uxClientInstructionsTab.ResumeLayout(false);
            this.uxTabControl.ResumeLayout(false);
            this.uxMetadataFilterPage.ResumeLayout(false);
            this.uxMetadataFilterPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxMetadataRequirementsIcon)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.TabPage uxFiltersTab;
        private Obnevio.Workflow.UI.Conditions.ConditionExEditor uxConditionEditor;
        private System.Windows.Forms.TabPage uxSecurityTab;
        private System.Windows.Forms.TabPage uxClientInstructionsTab;
        private Obnevio.Workflow.UI.Lfso.BusinessProcessInstructions uxInstructionsControl;
        private System.Windows.Forms.TabControl uxTabControl;
        private Obnevio.Workflow.UI.Lfso.BusinessProcessSecurity uxSecurityControl;
        private System.Windows.Forms.PictureBox uxRequirementsImage;
        private Obnevio.UI.LfLabel uxDescription;
        private System.Windows.Forms.TabPage uxMetadataFilterPage;
        private System.Windows.Forms.PictureBox uxMetadataRequirementsIcon;
        private Obnevio.UI.LfLabel uxMetadataRequirementsLabel;
        private Obnevio.Workflow.UI.Conditions.ConditionExEditor uxMetadataConditions;
        private Obnevio.UI.LfTextBox uxMetadataInstructions;
        private Obnevio.UI.LfLabel uxMetadataInstructionsLabel;
    }
}
