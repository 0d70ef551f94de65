namespace Obnevio.Workflow.Designer.UI.Publishing
{
    partial class PublishingWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label label8;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PublishingWizard));
            System.Windows.Forms.Label label10;
            System.Windows.Forms.Label label9;
            Obnevio.UI.Wizard.Header header2;
            Obnevio.UI.Wizard.Header uxCriteriaHeader;
            Obnevio.UI.Wizard.Header header3;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label2;
            this.uxCreatingScheduleProgress = new System.Windows.Forms.PictureBox();
            this.uxCreatingScheduleLabel = new System.Windows.Forms.Label();
            this.uxToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uxPublishingWizard = new Obnevio.UI.Wizard.Wizard();
            this.uxRuleCriteriaPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxEntryContainer = new Obnevio.UI.FlowPanel();
            this.uxOtherEntry = new System.Windows.Forms.ComboBox();
            this.uxUseOtherEntry = new System.Windows.Forms.CheckBox();
            this.uxEntryTypeContainer = new Obnevio.UI.FlowPanel();
            this.uxStartingEventTypeLabel = new System.Windows.Forms.Label();
            this.uxStartingEventType = new System.Windows.Forms.ComboBox();
            this.uxConditionEditorContainer = new Obnevio.UI.RtlPanel();
            this.uxConditionEditorEx = new Obnevio.Workflow.UI.Conditions.ConditionExEditor();
            this.uxFilterByProfileContainer = new Obnevio.UI.FlowPanel();
            this.uxFilterByProfileLabel = new System.Windows.Forms.Label();
            this.uxFilterByProfile = new System.Windows.Forms.ComboBox();
            this.uxSetScheduleWizardPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxCenteringPanel = new Obnevio.UI.AutoCenteringPanel();
            this.uxSetScheduleControl = new Obnevio.Workflow.UI.SetScheduleControl();
            this.uxSetScheduleWizardHeader = new Obnevio.UI.Wizard.Header();
            this.uxRuleWizardStartPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxRuleWizardInfoPageCtl = new Obnevio.UI.Wizard.InfoPage();
            this.uxRuleError = new System.Windows.Forms.PictureBox();
            this.uxFlowPanelWithLabels2 = new Obnevio.UI.FlowPanelWithLabels();
            this.uxRuleName = new Obnevio.UI.DragDropTextBox();
            this.uxRuleDescription = new Obnevio.UI.DragDropTextBox();
            this.uxConditionRule = new System.Windows.Forms.RadioButton();
            this.uxScheduleRule = new System.Windows.Forms.RadioButton();
            this.uxRuleEnabled = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.uxRuleTypeLabel = new System.Windows.Forms.Label();
            this.uxRuleStatusLabel = new System.Windows.Forms.Label();
            this.uxPublishingPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxCreateStartingRule = new System.Windows.Forms.CheckBox();
            this.uxPublishingPicture = new System.Windows.Forms.PictureBox();
            this.uxPublishingLabel = new System.Windows.Forms.Label();
            this.uxWizardStartPage = new Obnevio.UI.Wizard.WizardPage();
            this.uxInfoStartPage = new Obnevio.UI.Wizard.InfoPage();
            this.uxWFNameFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxWorkflowName = new Obnevio.UI.DragDropTextBox();
            this.uxWorkflowDescription = new Obnevio.UI.DragDropTextBox();
            this.uxPublishingRulePage = new Obnevio.UI.Wizard.WizardPage();
            this.uxCreatingRuleProgress = new System.Windows.Forms.PictureBox();
            this.uxCreatingRuleLabel = new System.Windows.Forms.Label();
            this.uxScheduleWizardInfoPage = new Obnevio.UI.Wizard.InfoPage();
            label8 = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            header2 = new Obnevio.UI.Wizard.Header();
            uxCriteriaHeader = new Obnevio.UI.Wizard.Header();
            header3 = new Obnevio.UI.Wizard.Header();
            label4 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uxCreatingScheduleProgress)).BeginInit();
            this.uxPublishingWizard.SuspendLayout();
            this.uxRuleCriteriaPage.SuspendLayout();
            this.uxEntryContainer.SuspendLayout();
            this.uxEntryTypeContainer.SuspendLayout();
            this.uxConditionEditorContainer.SuspendLayout();
            this.uxFilterByProfileContainer.SuspendLayout();
            this.uxSetScheduleWizardPage.SuspendLayout();
            this.uxCenteringPanel.SuspendLayout();
            this.uxRuleWizardStartPage.SuspendLayout();
            this.uxRuleWizardInfoPageCtl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxRuleError)).BeginInit();
            this.uxFlowPanelWithLabels2.SuspendLayout();
            this.uxPublishingPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPublishingPicture)).BeginInit();
            this.uxWizardStartPage.SuspendLayout();
            this.uxInfoStartPage.SuspendLayout();
            this.uxWFNameFlowPanelWithLabels.SuspendLayout();
            this.uxPublishingRulePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxCreatingRuleProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // header2
            // 
            header2.BackColor = System.Drawing.SystemColors.Control;
            header2.CausesValidation = false;
            resources.ApplyResources(header2, "header2");
            header2.Image = ((System.Drawing.Image)(resources.GetObject("header2.Image")));
            header2.Name = "header2";
            header2.RightToLeftLayout = false;
            header2.TabStop = false;
            // 
            // uxCriteriaHeader
            // 
            uxCriteriaHeader.BackColor = System.Drawing.SystemColors.Control;
            uxCriteriaHeader.CausesValidation = false;
            resources.ApplyResources(uxCriteriaHeader, "uxCriteriaHeader");
            uxCriteriaHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxCriteriaHeader.Image")));
            uxCriteriaHeader.Name = "uxCriteriaHeader";
            uxCriteriaHeader.RightToLeftLayout = false;
            uxCriteriaHeader.TabStop = false;
            // 
            // header3
            // 
            header3.BackColor = System.Drawing.SystemColors.Control;
            header3.CausesValidation = false;
            resources.ApplyResources(header3, "header3");
            header3.Image = ((System.Drawing.Image)(resources.GetObject("header3.Image")));
            header3.Name = "header3";
            header3.RightToLeftLayout = false;
            header3.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // uxCreatingScheduleProgress
            // 
            resources.ApplyResources(this.uxCreatingScheduleProgress, "uxCreatingScheduleProgress");
            this.uxCreatingScheduleProgress.Name = "uxCreatingScheduleProgress";
            this.uxCreatingScheduleProgress.TabStop = false;
            // 
            // uxCreatingScheduleLabel
            // 
            resources.ApplyResources(this.uxCreatingScheduleLabel, "uxCreatingScheduleLabel");
            this.uxCreatingScheduleLabel.Name = "uxCreatingScheduleLabel";
            // 
            // uxPublishingWizard
            // 
            resources.ApplyResources(this.uxPublishingWizard, "uxPublishingWizard");
            this.uxPublishingWizard.Controls.Add(this.uxRuleWizardStartPage);
            this.uxPublishingWizard.Controls.Add(this.uxPublishingPage);
            this.uxPublishingWizard.Controls.Add(this.uxWizardStartPage);
            this.uxPublishingWizard.Controls.Add(this.uxPublishingRulePage);
            this.uxPublishingWizard.Controls.Add(this.uxSetScheduleWizardPage);
            this.uxPublishingWizard.Controls.Add(this.uxRuleCriteriaPage);
            this.uxPublishingWizard.Name = "uxPublishingWizard";
            this.uxPublishingWizard.PageHeaderImage = null;
            this.uxPublishingWizard.PageIndex = 2;
            this.uxPublishingWizard.Pages.AddRange(new Obnevio.UI.Wizard.WizardPage[] {
            this.uxWizardStartPage,
            this.uxPublishingPage,
            this.uxRuleWizardStartPage,
            this.uxRuleCriteriaPage,
            this.uxSetScheduleWizardPage,
            this.uxPublishingRulePage});
            this.uxPublishingWizard.RightToLeftLayout = false;
            this.uxPublishingWizard.ShowHelpButton = true;
            // 
            // uxRuleCriteriaPage
            // 
            this.uxRuleCriteriaPage.Controls.Add(this.uxEntryContainer);
            this.uxRuleCriteriaPage.Controls.Add(this.uxEntryTypeContainer);
            this.uxRuleCriteriaPage.Controls.Add(this.uxConditionEditorContainer);
            this.uxRuleCriteriaPage.Controls.Add(uxCriteriaHeader);
            this.uxRuleCriteriaPage.Controls.Add(this.uxFilterByProfileContainer);
            resources.ApplyResources(this.uxRuleCriteriaPage, "uxRuleCriteriaPage");
            this.uxRuleCriteriaPage.Image = null;
            this.uxRuleCriteriaPage.IsFinishPage = false;
            this.uxRuleCriteriaPage.Name = "uxRuleCriteriaPage";
            this.uxRuleCriteriaPage.RightToLeftLayout = false;
            // 
            // uxEntryContainer
            // 
            resources.ApplyResources(this.uxEntryContainer, "uxEntryContainer");
            this.uxEntryContainer.ArrangeByTabOrder = true;
            this.uxEntryContainer.Controls.Add(this.uxOtherEntry);
            this.uxEntryContainer.Controls.Add(this.uxUseOtherEntry);
            this.uxEntryContainer.Name = "uxEntryContainer";
            // 
            // uxOtherEntry
            // 
            resources.ApplyResources(this.uxOtherEntry, "uxOtherEntry");
            this.uxOtherEntry.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxOtherEntry.FormattingEnabled = true;
            this.uxOtherEntry.Name = "uxOtherEntry";
            // 
            // uxUseOtherEntry
            // 
            resources.ApplyResources(this.uxUseOtherEntry, "uxUseOtherEntry");
            this.uxUseOtherEntry.Name = "uxUseOtherEntry";
            this.uxUseOtherEntry.UseVisualStyleBackColor = true;
            this.uxUseOtherEntry.CheckedChanged += new System.EventHandler(this.uxUseOtherEntry_CheckedChanged);
            // 
            // uxEntryTypeContainer
            // 
            this.uxEntryTypeContainer.Controls.Add(this.uxStartingEventTypeLabel);
            this.uxEntryTypeContainer.Controls.Add(this.uxStartingEventType);
            resources.ApplyResources(this.uxEntryTypeContainer, "uxEntryTypeContainer");
            this.uxEntryTypeContainer.Name = "uxEntryTypeContainer";
            this.uxEntryTypeContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LastControl;
            // 
            // uxStartingEventTypeLabel
            // 
            resources.ApplyResources(this.uxStartingEventTypeLabel, "uxStartingEventTypeLabel");
            this.uxStartingEventTypeLabel.Name = "uxStartingEventTypeLabel";
            // 
            // uxStartingEventType
            // 
            resources.ApplyResources(this.uxStartingEventType, "uxStartingEventType");
            this.uxStartingEventType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxStartingEventType.FormattingEnabled = true;
            this.uxStartingEventType.Name = "uxStartingEventType";
            this.uxStartingEventType.SelectedIndexChanged += new System.EventHandler(this.HandleStartingEventTypeChanged);
            // 
            // uxConditionEditorContainer
            // 
            resources.ApplyResources(this.uxConditionEditorContainer, "uxConditionEditorContainer");
            this.uxConditionEditorContainer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.uxConditionEditorContainer.Controls.Add(this.uxConditionEditorEx);
            this.uxConditionEditorContainer.Name = "uxConditionEditorContainer";
            this.uxConditionEditorContainer.RightToLeftLayout = false;
            // 
            // uxConditionEditorEx
            // 
            this.uxConditionEditorEx.AllowNullConditions = false;
            resources.ApplyResources(this.uxConditionEditorEx, "uxConditionEditorEx");
            this.uxConditionEditorEx.CenterContentPanel = false;
            this.uxConditionEditorEx.Condition = null;
            this.uxConditionEditorEx.CopyContext = null;
            this.uxConditionEditorEx.CornerColor = System.Drawing.SystemColors.Control;
            this.uxConditionEditorEx.DrawRootLineNumber = false;
            this.uxConditionEditorEx.Factory = null;
            this.uxConditionEditorEx.MaxConditions = int.MaxValue;
            this.uxConditionEditorEx.MaxNestingDepth = -1;
            this.uxConditionEditorEx.Name = "uxConditionEditorEx";
            this.uxConditionEditorEx.ReadOnly = false;
            this.uxConditionEditorEx.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.uxConditionEditorEx.ScrollToCenterByDefault = false;
            this.uxConditionEditorEx.UseArrowKeysToScroll = Obnevio.UI.ScrollUsingArrowKeys.Always;
            // 
            // uxFilterByProfileContainer
            // 
            resources.ApplyResources(this.uxFilterByProfileContainer, "uxFilterByProfileContainer");
            this.uxFilterByProfileContainer.ArrangeByTabOrder = true;
            this.uxFilterByProfileContainer.Controls.Add(this.uxFilterByProfileLabel);
            this.uxFilterByProfileContainer.Controls.Add(this.uxFilterByProfile);
            this.uxFilterByProfileContainer.Name = "uxFilterByProfileContainer";
            this.uxFilterByProfileContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.LastControl;
            // 
            // uxFilterByProfileLabel
            // 
            resources.ApplyResources(this.uxFilterByProfileLabel, "uxFilterByProfileLabel");
            this.uxFilterByProfileLabel.Name = "uxFilterByProfileLabel";
            // 
            // uxFilterByProfile
            // 
            resources.ApplyResources(this.uxFilterByProfile, "uxFilterByProfile");
            this.uxFilterByProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFilterByProfile.FormattingEnabled = true;
            this.uxFilterByProfile.Name = "uxFilterByProfile";
            this.uxFilterByProfile.SelectedIndexChanged += new System.EventHandler(this.uxFilterByProfile_SelectedIndexChanged);
            // 
            // uxSetScheduleWizardPage
            // 
            this.uxSetScheduleWizardPage.Controls.Add(this.uxCenteringPanel);
            this.uxSetScheduleWizardPage.Controls.Add(this.uxSetScheduleWizardHeader);
            resources.ApplyResources(this.uxSetScheduleWizardPage, "uxSetScheduleWizardPage");
            this.uxSetScheduleWizardPage.Image = null;
            this.uxSetScheduleWizardPage.IsFinishPage = false;
            this.uxSetScheduleWizardPage.Name = "uxSetScheduleWizardPage";
            this.uxSetScheduleWizardPage.RightToLeftLayout = false;
            // 
            // uxCenteringPanel
            // 
            resources.ApplyResources(this.uxCenteringPanel, "uxCenteringPanel");
            this.uxCenteringPanel.Controls.Add(this.uxSetScheduleControl);
            this.uxCenteringPanel.IgnoreDockedSiblingControls = false;
            this.uxCenteringPanel.Name = "uxCenteringPanel";
            this.uxCenteringPanel.RightToLeftLayout = false;
            // 
            // uxSetScheduleControl
            // 
            resources.ApplyResources(this.uxSetScheduleControl, "uxSetScheduleControl");
            this.uxSetScheduleControl.MaximumSize = new System.Drawing.Size(800, 167);
            this.uxSetScheduleControl.MinimumSize = new System.Drawing.Size(416, 167);
            this.uxSetScheduleControl.Name = "uxSetScheduleControl";
            this.uxSetScheduleControl.RightToLeftLayout = false;
            // 
            // uxSetScheduleWizardHeader
            // 
            this.uxSetScheduleWizardHeader.BackColor = System.Drawing.SystemColors.Control;
            this.uxSetScheduleWizardHeader.CausesValidation = false;
            resources.ApplyResources(this.uxSetScheduleWizardHeader, "uxSetScheduleWizardHeader");
            this.uxSetScheduleWizardHeader.Image = ((System.Drawing.Image)(resources.GetObject("uxSetScheduleWizardHeader.Image")));
            this.uxSetScheduleWizardHeader.Name = "uxSetScheduleWizardHeader";
            this.uxSetScheduleWizardHeader.RightToLeftLayout = false;
            this.uxSetScheduleWizardHeader.TabStop = false;
            // 
            // uxRuleWizardStartPage
            // 
            this.uxRuleWizardStartPage.Controls.Add(this.uxRuleWizardInfoPageCtl);
            resources.ApplyResources(this.uxRuleWizardStartPage, "uxRuleWizardStartPage");
            this.uxRuleWizardStartPage.Image = null;
            this.uxRuleWizardStartPage.IsFinishPage = false;
            this.uxRuleWizardStartPage.Name = "uxRuleWizardStartPage";
            this.uxRuleWizardStartPage.RightToLeftLayout = false;
            // 
            // uxRuleWizardInfoPageCtl
            // 
            this.uxRuleWizardInfoPageCtl.BackColor = System.Drawing.Color.White;
            this.uxRuleWizardInfoPageCtl.Controls.Add(label2);
            this.uxRuleWizardInfoPageCtl.Controls.Add(label1);
            this.uxRuleWizardInfoPageCtl.Controls.Add(this.uxRuleError);
            this.uxRuleWizardInfoPageCtl.Controls.Add(this.uxFlowPanelWithLabels2);
            resources.ApplyResources(this.uxRuleWizardInfoPageCtl, "uxRuleWizardInfoPageCtl");
            this.uxRuleWizardInfoPageCtl.Image = ((System.Drawing.Image)(resources.GetObject("uxRuleWizardInfoPageCtl.Image")));
            this.uxRuleWizardInfoPageCtl.Name = "uxRuleWizardInfoPageCtl";
            this.uxRuleWizardInfoPageCtl.RightToLeftLayout = false;
            // 
            // uxRuleError
            // 
            resources.ApplyResources(this.uxRuleError, "uxRuleError");
            this.uxRuleError.Name = "uxRuleError";
            this.uxRuleError.TabStop = false;
            this.uxRuleError.Click += new System.EventHandler(this.HandleRuleErrorClicked);
            // 
            // uxFlowPanelWithLabels2
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels2, "uxFlowPanelWithLabels2");
            this.uxFlowPanelWithLabels2.Control1 = this.uxRuleName;
            this.uxFlowPanelWithLabels2.Control2 = this.uxRuleDescription;
            this.uxFlowPanelWithLabels2.Control3 = this.uxConditionRule;
            this.uxFlowPanelWithLabels2.Control4 = this.uxScheduleRule;
            this.uxFlowPanelWithLabels2.Control5 = this.uxRuleEnabled;
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxRuleName);
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxRuleDescription);
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxConditionRule);
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxScheduleRule);
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxRuleEnabled);
            this.uxFlowPanelWithLabels2.Controls.Add(label4);
            this.uxFlowPanelWithLabels2.Controls.Add(this.label11);
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxRuleTypeLabel);
            this.uxFlowPanelWithLabels2.Controls.Add(this.uxRuleStatusLabel);
            this.uxFlowPanelWithLabels2.Label1 = label4;
            this.uxFlowPanelWithLabels2.Label2 = this.label11;
            this.uxFlowPanelWithLabels2.Label3 = this.uxRuleTypeLabel;
            this.uxFlowPanelWithLabels2.Label5 = this.uxRuleStatusLabel;
            this.uxFlowPanelWithLabels2.MinimumControlWidth = 0;
            this.uxFlowPanelWithLabels2.Name = "uxFlowPanelWithLabels2";
            // 
            // uxRuleName
            // 
            this.uxRuleName.AllowDrop = true;
            resources.ApplyResources(this.uxRuleName, "uxRuleName");
            this.uxRuleName.CaptionText = null;
            this.uxRuleName.Name = "uxRuleName";
            this.uxRuleName.UseInternalContextMenu = true;
            this.uxRuleName.TextChanged += new System.EventHandler(this.HandleRuleNameTextChanged);
            // 
            // uxRuleDescription
            // 
            this.uxRuleDescription.AllowDrop = true;
            resources.ApplyResources(this.uxRuleDescription, "uxRuleDescription");
            this.uxRuleDescription.CaptionText = null;
            this.uxRuleDescription.Name = "uxRuleDescription";
            this.uxRuleDescription.UseInternalContextMenu = true;
            // 
            // uxConditionRule
            // 
            resources.ApplyResources(this.uxConditionRule, "uxConditionRule");
            this.uxConditionRule.Checked = true;
            this.uxConditionRule.Name = "uxConditionRule";
            this.uxConditionRule.TabStop = true;
            this.uxConditionRule.UseVisualStyleBackColor = true;
            // 
            // uxScheduleRule
            // 
            resources.ApplyResources(this.uxScheduleRule, "uxScheduleRule");
            this.uxScheduleRule.Name = "uxScheduleRule";
            this.uxScheduleRule.TabStop = true;
            this.uxScheduleRule.UseVisualStyleBackColor = true;
            // 
            // uxRuleEnabled
            // 
            resources.ApplyResources(this.uxRuleEnabled, "uxRuleEnabled");
            this.uxRuleEnabled.Checked = true;
            this.uxRuleEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxRuleEnabled.Name = "uxRuleEnabled";
            this.uxRuleEnabled.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // uxRuleTypeLabel
            // 
            resources.ApplyResources(this.uxRuleTypeLabel, "uxRuleTypeLabel");
            this.uxRuleTypeLabel.Name = "uxRuleTypeLabel";
            // 
            // uxRuleStatusLabel
            // 
            resources.ApplyResources(this.uxRuleStatusLabel, "uxRuleStatusLabel");
            this.uxRuleStatusLabel.Name = "uxRuleStatusLabel";
            // 
            // uxPublishingPage
            // 
            this.uxPublishingPage.Controls.Add(this.uxCreateStartingRule);
            this.uxPublishingPage.Controls.Add(this.uxPublishingPicture);
            this.uxPublishingPage.Controls.Add(this.uxPublishingLabel);
            this.uxPublishingPage.Controls.Add(header2);
            resources.ApplyResources(this.uxPublishingPage, "uxPublishingPage");
            this.uxPublishingPage.Image = null;
            this.uxPublishingPage.IsFinishPage = true;
            this.uxPublishingPage.Name = "uxPublishingPage";
            this.uxPublishingPage.RightToLeftLayout = false;
            // 
            // uxCreateStartingRule
            // 
            resources.ApplyResources(this.uxCreateStartingRule, "uxCreateStartingRule");
            this.uxCreateStartingRule.Name = "uxCreateStartingRule";
            this.uxCreateStartingRule.UseVisualStyleBackColor = true;
            this.uxCreateStartingRule.CheckedChanged += new System.EventHandler(this.HandleCreateStartingRuleCheckChanged);
            // 
            // uxPublishingPicture
            // 
            resources.ApplyResources(this.uxPublishingPicture, "uxPublishingPicture");
            this.uxPublishingPicture.Name = "uxPublishingPicture";
            this.uxPublishingPicture.TabStop = false;
            // 
            // uxPublishingLabel
            // 
            resources.ApplyResources(this.uxPublishingLabel, "uxPublishingLabel");
            this.uxPublishingLabel.Name = "uxPublishingLabel";
            // 
            // uxWizardStartPage
            // 
            this.uxWizardStartPage.Controls.Add(this.uxInfoStartPage);
            resources.ApplyResources(this.uxWizardStartPage, "uxWizardStartPage");
            this.uxWizardStartPage.Image = null;
            this.uxWizardStartPage.IsFinishPage = false;
            this.uxWizardStartPage.Name = "uxWizardStartPage";
            this.uxWizardStartPage.RightToLeftLayout = false;
            // 
            // uxInfoStartPage
            // 
            this.uxInfoStartPage.BackColor = System.Drawing.Color.White;
            this.uxInfoStartPage.Controls.Add(label8);
            this.uxInfoStartPage.Controls.Add(this.uxWFNameFlowPanelWithLabels);
            resources.ApplyResources(this.uxInfoStartPage, "uxInfoStartPage");
            this.uxInfoStartPage.Image = ((System.Drawing.Image)(resources.GetObject("uxInfoStartPage.Image")));
            this.uxInfoStartPage.Name = "uxInfoStartPage";
            this.uxInfoStartPage.RightToLeftLayout = false;
            // 
            // uxWFNameFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxWFNameFlowPanelWithLabels, "uxWFNameFlowPanelWithLabels");
            this.uxWFNameFlowPanelWithLabels.Control1 = this.uxWorkflowName;
            this.uxWFNameFlowPanelWithLabels.Control2 = this.uxWorkflowDescription;
            this.uxWFNameFlowPanelWithLabels.Controls.Add(this.uxWorkflowName);
            this.uxWFNameFlowPanelWithLabels.Controls.Add(this.uxWorkflowDescription);
            this.uxWFNameFlowPanelWithLabels.Controls.Add(label10);
            this.uxWFNameFlowPanelWithLabels.Controls.Add(label9);
            this.uxWFNameFlowPanelWithLabels.Label1 = label10;
            this.uxWFNameFlowPanelWithLabels.Label2 = label9;
            this.uxWFNameFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxWFNameFlowPanelWithLabels.Name = "uxWFNameFlowPanelWithLabels";
            // 
            // uxWorkflowName
            // 
            this.uxWorkflowName.AllowDrop = true;
            resources.ApplyResources(this.uxWorkflowName, "uxWorkflowName");
            this.uxWorkflowName.CaptionText = null;
            this.uxWorkflowName.Name = "uxWorkflowName";
            this.uxWorkflowName.UseInternalContextMenu = true;
            // 
            // uxWorkflowDescription
            // 
            this.uxWorkflowDescription.AllowDrop = true;
            resources.ApplyResources(this.uxWorkflowDescription, "uxWorkflowDescription");
            this.uxWorkflowDescription.CaptionText = null;
            this.uxWorkflowDescription.Name = "uxWorkflowDescription";
            this.uxWorkflowDescription.UseInternalContextMenu = true;
            // 
            // uxPublishingRulePage
            // 
            this.uxPublishingRulePage.Controls.Add(header3);
            this.uxPublishingRulePage.Controls.Add(this.uxCreatingRuleProgress);
            this.uxPublishingRulePage.Controls.Add(this.uxCreatingRuleLabel);
            resources.ApplyResources(this.uxPublishingRulePage, "uxPublishingRulePage");
            this.uxPublishingRulePage.Image = null;
            this.uxPublishingRulePage.IsFinishPage = true;
            this.uxPublishingRulePage.Name = "uxPublishingRulePage";
            this.uxPublishingRulePage.RightToLeftLayout = false;
            // 
            // uxCreatingRuleProgress
            // 
            resources.ApplyResources(this.uxCreatingRuleProgress, "uxCreatingRuleProgress");
            this.uxCreatingRuleProgress.Name = "uxCreatingRuleProgress";
            this.uxCreatingRuleProgress.TabStop = false;
            // 
            // uxCreatingRuleLabel
            // 
            resources.ApplyResources(this.uxCreatingRuleLabel, "uxCreatingRuleLabel");
            this.uxCreatingRuleLabel.Name = "uxCreatingRuleLabel";
            // 
            // uxScheduleWizardInfoPage
            // 
            this.uxScheduleWizardInfoPage.BackColor = System.Drawing.Color.White;
            this.uxScheduleWizardInfoPage.Image = null;
            resources.ApplyResources(this.uxScheduleWizardInfoPage, "uxScheduleWizardInfoPage");
            this.uxScheduleWizardInfoPage.Name = "uxScheduleWizardInfoPage";
            this.uxScheduleWizardInfoPage.RightToLeftLayout = false;
            this.uxScheduleWizardInfoPage.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // PublishingWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxPublishingWizard);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PublishingWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.uxCreatingScheduleProgress)).EndInit();
            this.uxPublishingWizard.ResumeLayout(false);
            this.uxRuleCriteriaPage.ResumeLayout(false);
            this.uxEntryContainer.ResumeLayout(false);
            this.uxEntryContainer.PerformLayout();
            this.uxEntryTypeContainer.ResumeLayout(false);
            this.uxEntryTypeContainer.PerformLayout();
            this.uxConditionEditorContainer.ResumeLayout(false);
            this.uxFilterByProfileContainer.ResumeLayout(false);
            this.uxFilterByProfileContainer.PerformLayout();
            this.uxSetScheduleWizardPage.ResumeLayout(false);
            this.uxSetScheduleWizardPage.PerformLayout();
            this.uxCenteringPanel.ResumeLayout(false);
            this.uxCenteringPanel.PerformLayout();
            this.uxRuleWizardStartPage.ResumeLayout(false);
            this.uxRuleWizardInfoPageCtl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxRuleError)).EndInit();
            this.uxFlowPanelWithLabels2.ResumeLayout(false);
            this.uxFlowPanelWithLabels2.PerformLayout();
            this.uxPublishingPage.ResumeLayout(false);
            this.uxPublishingPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPublishingPicture)).EndInit();
            this.uxWizardStartPage.ResumeLayout(false);
            this.uxInfoStartPage.ResumeLayout(false);
            this.uxWFNameFlowPanelWithLabels.ResumeLayout(false);
            this.uxWFNameFlowPanelWithLabels.PerformLayout();
            this.uxPublishingRulePage.ResumeLayout(false);
            this.uxPublishingRulePage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxCreatingRuleProgress)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox uxCreatingScheduleProgress;
        private Obnevio.UI.Wizard.WizardPage uxSetScheduleWizardPage;
        private Obnevio.UI.Wizard.Header uxSetScheduleWizardHeader;
        private Obnevio.UI.Wizard.WizardPage uxRuleWizardStartPage;
        private Obnevio.UI.Wizard.InfoPage uxRuleWizardInfoPageCtl;
        private System.Windows.Forms.Label uxCreatingScheduleLabel;
        private Obnevio.UI.Wizard.InfoPage uxInfoStartPage;
        private Obnevio.UI.Wizard.WizardPage uxPublishingPage;
        private System.Windows.Forms.PictureBox uxPublishingPicture;
        private System.Windows.Forms.Label uxPublishingLabel;
        private System.Windows.Forms.PictureBox uxCreatingRuleProgress;
        private Obnevio.UI.RtlPanel uxConditionEditorContainer;
        private Obnevio.Workflow.UI.Conditions.ConditionExEditor uxConditionEditorEx;
        private Obnevio.UI.Wizard.WizardPage uxRuleCriteriaPage;
        private Obnevio.UI.Wizard.InfoPage uxScheduleWizardInfoPage;
        private System.Windows.Forms.Label uxCreatingRuleLabel;
        private Obnevio.UI.Wizard.WizardPage uxWizardStartPage;
        private Obnevio.UI.Wizard.WizardPage uxPublishingRulePage;
        private Obnevio.UI.Wizard.Wizard uxPublishingWizard;
        private Obnevio.UI.DragDropTextBox uxWorkflowDescription;
        private Obnevio.UI.DragDropTextBox uxWorkflowName;
        private System.Windows.Forms.RadioButton uxScheduleRule;
        private System.Windows.Forms.RadioButton uxConditionRule;
        private System.Windows.Forms.Label uxRuleTypeLabel;
        private Obnevio.UI.DragDropTextBox uxRuleDescription;
        private System.Windows.Forms.Label label11;
        private Obnevio.UI.DragDropTextBox uxRuleName;
        private System.Windows.Forms.Label uxStartingEventTypeLabel;
        private System.Windows.Forms.ComboBox uxStartingEventType;
        private System.Windows.Forms.CheckBox uxRuleEnabled;
        private System.Windows.Forms.CheckBox uxCreateStartingRule;
        private Obnevio.Workflow.UI.SetScheduleControl uxSetScheduleControl;
        private System.Windows.Forms.PictureBox uxRuleError;
        private System.Windows.Forms.ToolTip uxToolTip;
        private Obnevio.UI.AutoCenteringPanel uxCenteringPanel;
        private Obnevio.UI.FlowPanelWithLabels uxWFNameFlowPanelWithLabels;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanelWithLabels2;
        private System.Windows.Forms.Label uxRuleStatusLabel;
        private Obnevio.UI.FlowPanel uxEntryTypeContainer;
        private Obnevio.UI.FlowPanel uxEntryContainer;
        private System.Windows.Forms.CheckBox uxUseOtherEntry;
        private System.Windows.Forms.ComboBox uxOtherEntry;
        private System.Windows.Forms.ComboBox uxFilterByProfile;
        private Obnevio.UI.FlowPanel uxFilterByProfileContainer;
        private System.Windows.Forms.Label uxFilterByProfileLabel;
    }
}
