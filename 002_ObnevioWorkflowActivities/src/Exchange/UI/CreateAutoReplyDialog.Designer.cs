namespace Obnevio.Workflow.Activities.Exchange.UI
{
    partial class CreateAutoReplyDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateAutoReplyDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxTimeOverwriteCheckBox = new Obnevio.UI.LfCheckBox();
            this.uxDateTimeFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxStartPanel = new Obnevio.UI.RtlPanel();
            this.uxStartCalendarButton = new Obnevio.UI.FlatButton();
            this.uxStartDateTimeContainer = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxStartTimeTextBox = new Obnevio.UI.TokenTextBox();
            this.uxEndPanel = new Obnevio.UI.RtlPanel();
            this.uxEndCalendarButton = new Obnevio.UI.FlatButton();
            this.uxEndDateTimeContainer = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxEndTimeTextBox = new Obnevio.UI.TokenTextBox();
            this.uxStartDateLabel = new Obnevio.UI.LfLabel();
            this.uxEndTimeLabel = new Obnevio.UI.LfLabel();
            this.uxDurationCheckBox = new Obnevio.UI.LfCheckBox();
            this.uxMsgLabel = new Obnevio.UI.LfLabel();
            this.uxMsgTabControl = new System.Windows.Forms.TabControl();
            this.uxInsideTabPage = new System.Windows.Forms.TabPage();
            this.uxInsideControlWithTokensMenu = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxInsideTextBox = new Obnevio.UI.TokenTextBox();
            this.uxOutsideTabPage = new System.Windows.Forms.TabPage();
            this.uxExternalFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxAllExternalAudienceRadio = new System.Windows.Forms.RadioButton();
            this.uxContactsOnlyRadio = new System.Windows.Forms.RadioButton();
            this.uxOutsideControlWithTokensMenu = new Obnevio.Workflow.UI.ControlWithTokensMenu();
            this.uxOutsideTextBox = new Obnevio.UI.TokenTextBox();
            this.uxEnableExternalCheckBox = new Obnevio.UI.LfCheckBox();
            this.uxTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.uxMsgPanel = new System.Windows.Forms.Panel();
            this.uxMsgOverwriteCheckBox = new Obnevio.UI.LfCheckBox();
            this.uxDateTimePanel = new System.Windows.Forms.Panel();
            this.uxDateTimeFlowPanelWithLabels.SuspendLayout();
            this.uxStartPanel.SuspendLayout();
            this.uxStartDateTimeContainer.SuspendLayout();
            this.uxEndPanel.SuspendLayout();
            this.uxEndDateTimeContainer.SuspendLayout();
            this.uxMsgTabControl.SuspendLayout();
            this.uxInsideTabPage.SuspendLayout();
            this.uxInsideControlWithTokensMenu.SuspendLayout();
            this.uxOutsideTabPage.SuspendLayout();
            this.uxExternalFlowPanel.SuspendLayout();
            this.uxOutsideControlWithTokensMenu.SuspendLayout();
            this.uxTableLayoutPanel.SuspendLayout();
            this.uxMsgPanel.SuspendLayout();
            this.uxDateTimePanel.SuspendLayout();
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
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxTimeOverwriteCheckBox
            // 
            resources.ApplyResources(this.uxTimeOverwriteCheckBox, "uxTimeOverwriteCheckBox");
            this.uxTimeOverwriteCheckBox.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxTimeOverwriteCheckBox.Checked = false;
            this.uxTimeOverwriteCheckBox.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxTimeOverwriteCheckBox.Image = null;
            this.uxTimeOverwriteCheckBox.Name = "uxTimeOverwriteCheckBox";
            this.uxTimeOverwriteCheckBox.RightToLeftLayout = false;
            this.uxTimeOverwriteCheckBox.ThreeState = false;
            this.uxTimeOverwriteCheckBox.CheckedChanged += new System.EventHandler(this.UxTimeOverwriteCheckBoxCheckedChanged);
            // 
            // uxDateTimeFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxDateTimeFlowPanelWithLabels, "uxDateTimeFlowPanelWithLabels");
            this.uxDateTimeFlowPanelWithLabels.Control1 = this.uxStartPanel;
            this.uxDateTimeFlowPanelWithLabels.Control2 = this.uxEndPanel;
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxStartPanel);
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxEndPanel);
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxStartDateLabel);
            this.uxDateTimeFlowPanelWithLabels.Controls.Add(this.uxEndTimeLabel);
            this.uxDateTimeFlowPanelWithLabels.Label1 = this.uxStartDateLabel;
            this.uxDateTimeFlowPanelWithLabels.Label2 = this.uxEndTimeLabel;
            this.uxDateTimeFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxDateTimeFlowPanelWithLabels.Name = "uxDateTimeFlowPanelWithLabels";
            // 
            // uxStartPanel
            // 
            resources.ApplyResources(this.uxStartPanel, "uxStartPanel");
            this.uxStartPanel.Controls.Add(this.uxStartCalendarButton);
            this.uxStartPanel.Controls.Add(this.uxStartDateTimeContainer);
            this.uxStartPanel.Name = "uxStartPanel";
            this.uxStartPanel.RightToLeftLayout = false;
            // 
            // uxStartCalendarButton
            // 
            this.uxStartCalendarButton.DisabledAlpha = ((byte)(200));
            resources.ApplyResources(this.uxStartCalendarButton, "uxStartCalendarButton");
            this.uxStartCalendarButton.Name = "uxStartCalendarButton";
            this.uxStartCalendarButton.RightToLeftLayout = false;
            this.uxStartCalendarButton.Click += new System.EventHandler(this.StartCalendarClick);
            // 
            // uxStartDateTimeContainer
            // 
            this.uxStartDateTimeContainer.ArrangeByTabOrder = true;
            this.uxStartDateTimeContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxStartDateTimeContainer.Controls.Add(this.uxStartTimeTextBox);
            this.uxStartDateTimeContainer.InputControl = this.uxStartTimeTextBox;
            this.uxStartDateTimeContainer.IsValidationWarning = false;
            this.uxStartDateTimeContainer.LoadChildrentActivityTokens = false;
            resources.ApplyResources(this.uxStartDateTimeContainer, "uxStartDateTimeContainer");
            this.uxStartDateTimeContainer.Name = "uxStartDateTimeContainer";
            this.uxStartDateTimeContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Larger | Obnevio.UI.FlowPanel.AutoResize.Smaller)));
            this.uxStartDateTimeContainer.ShowTokenDialogItem = true;
            this.uxStartDateTimeContainer.TokenMenuModifier = null;
            this.uxStartDateTimeContainer.ValidationError = "";
            this.uxStartDateTimeContainer.ValidationErrors = null;
            // 
            // uxStartTimeTextBox
            // 
            this.uxStartTimeTextBox.AcceptsReturn = true;
            this.uxStartTimeTextBox.AllowDrop = true;
            resources.ApplyResources(this.uxStartTimeTextBox, "uxStartTimeTextBox");
            this.uxStartTimeTextBox.CacheTokens = false;
            this.uxStartTimeTextBox.CaptionText = null;
            this.uxStartTimeTextBox.FieldType = Obnevio.ComponentModel.FieldType.Date;
            this.uxStartTimeTextBox.Name = "uxStartTimeTextBox";
            this.uxStartTimeTextBox.RegEx = "##/##/#### ##:## ??";
            this.uxStartTimeTextBox.SupportsGoToDefinition = false;
            this.uxStartTimeTextBox.SupportsTokenEditor = true;
            this.uxStartTimeTextBox.UseInternalContextMenu = true;
            // 
            // uxEndPanel
            // 
            resources.ApplyResources(this.uxEndPanel, "uxEndPanel");
            this.uxEndPanel.Controls.Add(this.uxEndCalendarButton);
            this.uxEndPanel.Controls.Add(this.uxEndDateTimeContainer);
            this.uxEndPanel.Name = "uxEndPanel";
            this.uxEndPanel.RightToLeftLayout = false;
            // 
            // uxEndCalendarButton
            // 
            this.uxEndCalendarButton.DisabledAlpha = ((byte)(200));
            resources.ApplyResources(this.uxEndCalendarButton, "uxEndCalendarButton");
            this.uxEndCalendarButton.Name = "uxEndCalendarButton";
            this.uxEndCalendarButton.RightToLeftLayout = false;
            this.uxEndCalendarButton.Click += new System.EventHandler(this.EndCalendarClick);
            // 
            // uxEndDateTimeContainer
            // 
            this.uxEndDateTimeContainer.ArrangeByTabOrder = true;
            this.uxEndDateTimeContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxEndDateTimeContainer.Controls.Add(this.uxEndTimeTextBox);
            this.uxEndDateTimeContainer.InputControl = this.uxEndTimeTextBox;
            this.uxEndDateTimeContainer.IsValidationWarning = false;
            this.uxEndDateTimeContainer.LoadChildrentActivityTokens = false;
            resources.ApplyResources(this.uxEndDateTimeContainer, "uxEndDateTimeContainer");
            this.uxEndDateTimeContainer.Name = "uxEndDateTimeContainer";
            this.uxEndDateTimeContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Larger | Obnevio.UI.FlowPanel.AutoResize.Smaller)));
            this.uxEndDateTimeContainer.ShowTokenDialogItem = true;
            this.uxEndDateTimeContainer.TokenMenuModifier = null;
            this.uxEndDateTimeContainer.ValidationError = "";
            this.uxEndDateTimeContainer.ValidationErrors = null;
            // 
            // uxEndTimeTextBox
            // 
            this.uxEndTimeTextBox.AcceptsReturn = true;
            this.uxEndTimeTextBox.AllowDrop = true;
            resources.ApplyResources(this.uxEndTimeTextBox, "uxEndTimeTextBox");
            this.uxEndTimeTextBox.CacheTokens = false;
            this.uxEndTimeTextBox.CaptionText = null;
            this.uxEndTimeTextBox.FieldType = Obnevio.ComponentModel.FieldType.Date;
            this.uxEndTimeTextBox.Name = "uxEndTimeTextBox";
            this.uxEndTimeTextBox.RegEx = "##/##/#### ##:## ??";
            this.uxEndTimeTextBox.SupportsGoToDefinition = false;
            this.uxEndTimeTextBox.SupportsTokenEditor = true;
            this.uxEndTimeTextBox.UseInternalContextMenu = true;
            // 
            // uxStartDateLabel
            // 
            resources.ApplyResources(this.uxStartDateLabel, "uxStartDateLabel");
            this.uxStartDateLabel.Name = "uxStartDateLabel";
            // 
            // uxEndTimeLabel
            // 
            resources.ApplyResources(this.uxEndTimeLabel, "uxEndTimeLabel");
            this.uxEndTimeLabel.Name = "uxEndTimeLabel";
            // 
            // uxDurationCheckBox
            // 
            resources.ApplyResources(this.uxDurationCheckBox, "uxDurationCheckBox");
            this.uxDurationCheckBox.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxDurationCheckBox.Checked = false;
            this.uxDurationCheckBox.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxDurationCheckBox.Image = null;
            this.uxDurationCheckBox.Name = "uxDurationCheckBox";
            this.uxDurationCheckBox.RightToLeftLayout = false;
            this.uxDurationCheckBox.ThreeState = false;
            this.uxDurationCheckBox.CheckedChanged += new System.EventHandler(this.UxDurationCheckBoxCheckedChanged);
            // 
            // uxMsgLabel
            // 
            resources.ApplyResources(this.uxMsgLabel, "uxMsgLabel");
            this.uxMsgLabel.AutoEllipsis = true;
            this.uxMsgLabel.Name = "uxMsgLabel";
            // 
            // uxMsgTabControl
            // 
            resources.ApplyResources(this.uxMsgTabControl, "uxMsgTabControl");
            this.uxMsgTabControl.Controls.Add(this.uxInsideTabPage);
            this.uxMsgTabControl.Controls.Add(this.uxOutsideTabPage);
            this.uxMsgTabControl.Name = "uxMsgTabControl";
            this.uxMsgTabControl.SelectedIndex = 0;
            // 
            // uxInsideTabPage
            // 
            this.uxInsideTabPage.Controls.Add(this.uxInsideControlWithTokensMenu);
            resources.ApplyResources(this.uxInsideTabPage, "uxInsideTabPage");
            this.uxInsideTabPage.Name = "uxInsideTabPage";
            this.uxInsideTabPage.UseVisualStyleBackColor = true;
            // 
            // uxInsideControlWithTokensMenu
            // 
            resources.ApplyResources(this.uxInsideControlWithTokensMenu, "uxInsideControlWithTokensMenu");
            this.uxInsideControlWithTokensMenu.ArrangeByTabOrder = true;
            this.uxInsideControlWithTokensMenu.BackColor = System.Drawing.Color.Transparent;
            this.uxInsideControlWithTokensMenu.Controls.Add(this.uxInsideTextBox);
            this.uxInsideControlWithTokensMenu.InputControl = this.uxInsideTextBox;
            this.uxInsideControlWithTokensMenu.IsValidationWarning = false;
            this.uxInsideControlWithTokensMenu.LoadChildrentActivityTokens = false;
            this.uxInsideControlWithTokensMenu.Name = "uxInsideControlWithTokensMenu";
            this.uxInsideControlWithTokensMenu.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Larger | Obnevio.UI.FlowPanel.AutoResize.Smaller)));
            this.uxInsideControlWithTokensMenu.ShowTokenDialogItem = true;
            this.uxInsideControlWithTokensMenu.TokenMenuModifier = null;
            this.uxInsideControlWithTokensMenu.ValidationError = "";
            this.uxInsideControlWithTokensMenu.ValidationErrors = null;
            // 
            // uxInsideTextBox
            // 
            this.uxInsideTextBox.AcceptsReturn = true;
            this.uxInsideTextBox.AllowDrop = true;
            resources.ApplyResources(this.uxInsideTextBox, "uxInsideTextBox");
            this.uxInsideTextBox.CacheTokens = false;
            this.uxInsideTextBox.CaptionText = null;
            this.uxInsideTextBox.Name = "uxInsideTextBox";
            this.uxInsideTextBox.SupportsGoToDefinition = false;
            this.uxInsideTextBox.SupportsTokenEditor = true;
            this.uxInsideTextBox.UseInternalContextMenu = true;
            // 
            // uxOutsideTabPage
            // 
            this.uxOutsideTabPage.Controls.Add(this.uxExternalFlowPanel);
            this.uxOutsideTabPage.Controls.Add(this.uxOutsideControlWithTokensMenu);
            this.uxOutsideTabPage.Controls.Add(this.uxEnableExternalCheckBox);
            resources.ApplyResources(this.uxOutsideTabPage, "uxOutsideTabPage");
            this.uxOutsideTabPage.Name = "uxOutsideTabPage";
            this.uxOutsideTabPage.UseVisualStyleBackColor = true;
            // 
            // uxExternalFlowPanel
            // 
            resources.ApplyResources(this.uxExternalFlowPanel, "uxExternalFlowPanel");
            this.uxExternalFlowPanel.ArrangeByTabOrder = true;
            this.uxExternalFlowPanel.Controls.Add(this.uxAllExternalAudienceRadio);
            this.uxExternalFlowPanel.Controls.Add(this.uxContactsOnlyRadio);
            this.uxExternalFlowPanel.Name = "uxExternalFlowPanel";
            // 
            // uxAllExternalAudienceRadio
            // 
            resources.ApplyResources(this.uxAllExternalAudienceRadio, "uxAllExternalAudienceRadio");
            this.uxAllExternalAudienceRadio.Name = "uxAllExternalAudienceRadio";
            this.uxAllExternalAudienceRadio.TabStop = true;
            this.uxAllExternalAudienceRadio.UseVisualStyleBackColor = true;
            // 
            // uxContactsOnlyRadio
            // 
            resources.ApplyResources(this.uxContactsOnlyRadio, "uxContactsOnlyRadio");
            this.uxContactsOnlyRadio.Name = "uxContactsOnlyRadio";
            this.uxContactsOnlyRadio.TabStop = true;
            this.uxContactsOnlyRadio.UseVisualStyleBackColor = true;
            // 
            // uxOutsideControlWithTokensMenu
            // 
            resources.ApplyResources(this.uxOutsideControlWithTokensMenu, "uxOutsideControlWithTokensMenu");
            this.uxOutsideControlWithTokensMenu.ArrangeByTabOrder = true;
            this.uxOutsideControlWithTokensMenu.BackColor = System.Drawing.Color.Transparent;
            this.uxOutsideControlWithTokensMenu.Controls.Add(this.uxOutsideTextBox);
            this.uxOutsideControlWithTokensMenu.InputControl = this.uxOutsideTextBox;
            this.uxOutsideControlWithTokensMenu.IsValidationWarning = false;
            this.uxOutsideControlWithTokensMenu.LoadChildrentActivityTokens = false;
            this.uxOutsideControlWithTokensMenu.Name = "uxOutsideControlWithTokensMenu";
            this.uxOutsideControlWithTokensMenu.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.Larger | Obnevio.UI.FlowPanel.AutoResize.Smaller)));
            this.uxOutsideControlWithTokensMenu.ShowTokenDialogItem = true;
            this.uxOutsideControlWithTokensMenu.TokenMenuModifier = null;
            this.uxOutsideControlWithTokensMenu.ValidationError = "";
            this.uxOutsideControlWithTokensMenu.ValidationErrors = null;
            // 
            // uxOutsideTextBox
            // 
            this.uxOutsideTextBox.AcceptsReturn = true;
            this.uxOutsideTextBox.AllowDrop = true;
            resources.ApplyResources(this.uxOutsideTextBox, "uxOutsideTextBox");
            this.uxOutsideTextBox.CacheTokens = false;
            this.uxOutsideTextBox.CaptionText = null;
            this.uxOutsideTextBox.FieldSize = 7000;
            this.uxOutsideTextBox.Name = "uxOutsideTextBox";
            this.uxOutsideTextBox.SupportsGoToDefinition = false;
            this.uxOutsideTextBox.SupportsTokenEditor = true;
            this.uxOutsideTextBox.UseInternalContextMenu = true;
            this.uxOutsideTextBox.TextChanged += new System.EventHandler(this.UxOutsideTextBoxTextChanged);
            // 
            // uxEnableExternalCheckBox
            // 
            resources.ApplyResources(this.uxEnableExternalCheckBox, "uxEnableExternalCheckBox");
            this.uxEnableExternalCheckBox.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxEnableExternalCheckBox.Checked = true;
            this.uxEnableExternalCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxEnableExternalCheckBox.Image = null;
            this.uxEnableExternalCheckBox.Name = "uxEnableExternalCheckBox";
            this.uxEnableExternalCheckBox.RightToLeftLayout = false;
            this.uxEnableExternalCheckBox.ThreeState = false;
            this.uxEnableExternalCheckBox.CheckedChanged += new System.EventHandler(this.UxEnableExternalCheckBoxCheckedChanged);
            // 
            // uxTableLayoutPanel
            // 
            resources.ApplyResources(this.uxTableLayoutPanel, "uxTableLayoutPanel");
            this.uxTableLayoutPanel.Controls.Add(this.uxMsgPanel, 0, 1);
            this.uxTableLayoutPanel.Controls.Add(this.uxDateTimePanel, 0, 0);
            this.uxTableLayoutPanel.Name = "uxTableLayoutPanel";
            // 
            // uxMsgPanel
            // 
            this.uxMsgPanel.Controls.Add(this.uxMsgOverwriteCheckBox);
            this.uxMsgPanel.Controls.Add(this.uxMsgLabel);
            this.uxMsgPanel.Controls.Add(this.uxMsgTabControl);
            resources.ApplyResources(this.uxMsgPanel, "uxMsgPanel");
            this.uxMsgPanel.Name = "uxMsgPanel";
            // 
            // uxMsgOverwriteCheckBox
            // 
            resources.ApplyResources(this.uxMsgOverwriteCheckBox, "uxMsgOverwriteCheckBox");
            this.uxMsgOverwriteCheckBox.CheckAlign = System.Windows.Forms.VisualStyles.VerticalAlignment.Center;
            this.uxMsgOverwriteCheckBox.Checked = false;
            this.uxMsgOverwriteCheckBox.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.uxMsgOverwriteCheckBox.Image = null;
            this.uxMsgOverwriteCheckBox.Name = "uxMsgOverwriteCheckBox";
            this.uxMsgOverwriteCheckBox.RightToLeftLayout = false;
            this.uxMsgOverwriteCheckBox.ThreeState = false;
            this.uxMsgOverwriteCheckBox.CheckedChanged += new System.EventHandler(this.UxMsgOverwriteCheckBoxCheckedChanged);
            // 
            // uxDateTimePanel
            // 
            this.uxDateTimePanel.Controls.Add(this.uxDurationCheckBox);
            this.uxDateTimePanel.Controls.Add(this.uxDateTimeFlowPanelWithLabels);
            this.uxDateTimePanel.Controls.Add(this.uxTimeOverwriteCheckBox);
            resources.ApplyResources(this.uxDateTimePanel, "uxDateTimePanel");
            this.uxDateTimePanel.Name = "uxDateTimePanel";
            // 
            // CreateAutoReplyDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxTableLayoutPanel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/AutoReply";
            this.Name = "CreateAutoReplyDialog";
            this.uxDateTimeFlowPanelWithLabels.ResumeLayout(false);
            this.uxDateTimeFlowPanelWithLabels.PerformLayout();
            this.uxStartPanel.ResumeLayout(false);
            this.uxStartDateTimeContainer.ResumeLayout(false);
            this.uxStartDateTimeContainer.PerformLayout();
            this.uxEndPanel.ResumeLayout(false);
            this.uxEndDateTimeContainer.ResumeLayout(false);
            this.uxEndDateTimeContainer.PerformLayout();
            this.uxMsgTabControl.ResumeLayout(false);
            this.uxInsideTabPage.ResumeLayout(false);
            this.uxInsideControlWithTokensMenu.ResumeLayout(false);
            this.uxInsideControlWithTokensMenu.PerformLayout();
            this.uxOutsideTabPage.ResumeLayout(false);
            this.uxExternalFlowPanel.ResumeLayout(false);
            this.uxExternalFlowPanel.PerformLayout();
            this.uxOutsideControlWithTokensMenu.ResumeLayout(false);
            this.uxOutsideControlWithTokensMenu.PerformLayout();
            this.uxTableLayoutPanel.ResumeLayout(false);
            this.uxMsgPanel.ResumeLayout(false);
            this.uxDateTimePanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private Obnevio.UI.LfLabel uxMsgLabel;
        private System.Windows.Forms.TabControl uxMsgTabControl;
        private System.Windows.Forms.TabPage uxInsideTabPage;
        private System.Windows.Forms.TabPage uxOutsideTabPage;
        private Obnevio.UI.LfCheckBox uxEnableExternalCheckBox;
        private System.Windows.Forms.RadioButton uxAllExternalAudienceRadio;
        private System.Windows.Forms.RadioButton uxContactsOnlyRadio;
        private Obnevio.Workflow.UI.ControlWithTokensMenu uxInsideControlWithTokensMenu;
        private Obnevio.UI.TokenTextBox uxInsideTextBox;
        private Obnevio.Workflow.UI.ControlWithTokensMenu uxOutsideControlWithTokensMenu;
        private Obnevio.UI.TokenTextBox uxOutsideTextBox;
        private System.Windows.Forms.RadioButton uxEnableRadio;
        private System.Windows.Forms.RadioButton uxDisableRadio;
        private System.Windows.Forms.TableLayoutPanel uxTableLayoutPanel;
        private Obnevio.UI.LfCheckBox uxMsgOverwriteCheckBox;
        private Obnevio.UI.LfCheckBox uxTimeOverwriteCheckBox;
        private Obnevio.UI.FlowPanelWithLabels uxDateTimeFlowPanelWithLabels;
        private Obnevio.UI.RtlPanel uxStartPanel;
        private Obnevio.UI.FlatButton uxStartCalendarButton;
        private Obnevio.Workflow.UI.ControlWithTokensMenu uxStartDateTimeContainer;
        private Obnevio.UI.TokenTextBox uxStartTimeTextBox;
        private Obnevio.UI.RtlPanel uxEndPanel;
        private Obnevio.UI.FlatButton uxEndCalendarButton;
        private Obnevio.Workflow.UI.ControlWithTokensMenu uxEndDateTimeContainer;
        private Obnevio.UI.TokenTextBox uxEndTimeTextBox;
        private Obnevio.UI.LfLabel uxStartDateLabel;
        private Obnevio.UI.LfLabel uxEndTimeLabel;
        private Obnevio.UI.LfCheckBox uxDurationCheckBox;
        private Obnevio.UI.FlowPanel uxExternalFlowPanel;
        private System.Windows.Forms.Panel uxMsgPanel;
        private System.Windows.Forms.Panel uxDateTimePanel;
    }
}
