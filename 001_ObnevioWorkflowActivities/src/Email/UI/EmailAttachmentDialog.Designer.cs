namespace Obnevio.Workflow.Activities.Email.UI
{
    partial class EmailAttachmentDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailAttachmentDialog));
            this.uxHelpButton = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxFileTabInstructions = new System.Windows.Forms.Label();
            this.uxEntryIsDocument = new System.Windows.Forms.RadioButton();
            this.uxEntryIs = new System.Windows.Forms.Label();
            this.uxEntryIsFolder = new System.Windows.Forms.RadioButton();
            this.uxShowDocumentOptions = new Obnevio.UI.LfLinkLabel();
            this.uxShowFolderOptions = new Obnevio.UI.LfLinkLabel();
            this.uxEntryFlowPanelWithLabels = new Obnevio.UI.FlowPanelWithLabels();
            this.uxEntryPropertiesPanel = new Obnevio.UI.RtlPanel();
            this.uxFilePropertiesPanel = new Obnevio.UI.RtlPanel();
            this.uxFileNameFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxFileName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFileNameValidation = new Obnevio.UI.ValidationButton();
            this.uxFileNameLabel = new System.Windows.Forms.Label();
            this.uxCreateZipFile = new System.Windows.Forms.CheckBox();
            this.uxAttachmentType = new Obnevio.UI.ComboBoxEx();
            this.uxAttachmentTypeFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxAttachmentTypeLabel = new System.Windows.Forms.Label();
            this.uxActivityBindingControl = new Obnevio.Workflow.UI.ActivityBindingControl();
            this.uxEntryFlowPanelWithLabels.SuspendLayout();
            this.uxEntryPropertiesPanel.SuspendLayout();
            this.uxFilePropertiesPanel.SuspendLayout();
            this.uxFileNameFlowPanel.SuspendLayout();
            this.uxFileName.SuspendLayout();
            this.uxAttachmentTypeFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxHelpButton
            // 
            resources.ApplyResources(this.uxHelpButton, "uxHelpButton");
            this.uxHelpButton.Name = "uxHelpButton";
            this.uxHelpButton.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxFileTabInstructions
            // 
            resources.ApplyResources(this.uxFileTabInstructions, "uxFileTabInstructions");
            this.uxFileTabInstructions.AutoEllipsis = true;
            this.uxFileTabInstructions.Name = "uxFileTabInstructions";
            // 
            // uxEntryIsDocument
            // 
            resources.ApplyResources(this.uxEntryIsDocument, "uxEntryIsDocument");
            this.uxEntryIsDocument.Checked = true;
            this.uxEntryIsDocument.Name = "uxEntryIsDocument";
            this.uxEntryIsDocument.TabStop = true;
            this.uxEntryIsDocument.UseVisualStyleBackColor = true;
            this.uxEntryIsDocument.CheckedChanged += new System.EventHandler(this.uxEntryIsDocument_CheckedChanged);
            // 
            // uxEntryIs
            // 
            resources.ApplyResources(this.uxEntryIs, "uxEntryIs");
            this.uxEntryIs.Name = "uxEntryIs";
            // 
            // uxEntryIsFolder
            // 
            resources.ApplyResources(this.uxEntryIsFolder, "uxEntryIsFolder");
            this.uxEntryIsFolder.Name = "uxEntryIsFolder";
            this.uxEntryIsFolder.TabStop = true;
            this.uxEntryIsFolder.UseVisualStyleBackColor = true;
            this.uxEntryIsFolder.CheckedChanged += new System.EventHandler(this.uxEntryIsFolder_CheckedChanged);
            // 
            // uxShowDocumentOptions
            // 
            resources.ApplyResources(this.uxShowDocumentOptions, "uxShowDocumentOptions");
            this.uxShowDocumentOptions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxShowDocumentOptions.LookStupidLikeStandardLinkLabel = true;
            this.uxShowDocumentOptions.Name = "uxShowDocumentOptions";
            this.uxShowDocumentOptions.SpaceClicksLink = false;
            this.uxShowDocumentOptions.TabStop = true;
            this.uxShowDocumentOptions.UseSystemPainting = true;
            this.uxShowDocumentOptions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxShowDocumentOptions_LinkClicked);
            // 
            // uxShowFolderOptions
            // 
            resources.ApplyResources(this.uxShowFolderOptions, "uxShowFolderOptions");
            this.uxShowFolderOptions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxShowFolderOptions.LookStupidLikeStandardLinkLabel = true;
            this.uxShowFolderOptions.Name = "uxShowFolderOptions";
            this.uxShowFolderOptions.SpaceClicksLink = false;
            this.uxShowFolderOptions.TabStop = true;
            this.uxShowFolderOptions.UseSystemPainting = true;
            this.uxShowFolderOptions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxShowFolderOptions_LinkClicked);
            // 
            // uxEntryFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxEntryFlowPanelWithLabels, "uxEntryFlowPanelWithLabels");
            this.uxEntryFlowPanelWithLabels.AutoSizeHeight = true;
            this.uxEntryFlowPanelWithLabels.Control1 = this.uxShowDocumentOptions;
            this.uxEntryFlowPanelWithLabels.Control2 = this.uxShowFolderOptions;
            this.uxEntryFlowPanelWithLabels.Controls.Add(this.uxShowFolderOptions);
            this.uxEntryFlowPanelWithLabels.Controls.Add(this.uxShowDocumentOptions);
            this.uxEntryFlowPanelWithLabels.Controls.Add(this.uxEntryIsDocument);
            this.uxEntryFlowPanelWithLabels.Controls.Add(this.uxEntryIsFolder);
            this.uxEntryFlowPanelWithLabels.Label1 = this.uxEntryIsDocument;
            this.uxEntryFlowPanelWithLabels.Label2 = this.uxEntryIsFolder;
            this.uxEntryFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxEntryFlowPanelWithLabels.Name = "uxEntryFlowPanelWithLabels";
            // 
            // uxEntryPropertiesPanel
            // 
            resources.ApplyResources(this.uxEntryPropertiesPanel, "uxEntryPropertiesPanel");
            this.uxEntryPropertiesPanel.Controls.Add(this.uxEntryFlowPanelWithLabels);
            this.uxEntryPropertiesPanel.Controls.Add(this.uxEntryIs);
            this.uxEntryPropertiesPanel.Name = "uxEntryPropertiesPanel";
            this.uxEntryPropertiesPanel.RightToLeftLayout = false;
            // 
            // uxFilePropertiesPanel
            // 
            resources.ApplyResources(this.uxFilePropertiesPanel, "uxFilePropertiesPanel");
            this.uxFilePropertiesPanel.Controls.Add(this.uxFileNameFlowPanel);
            this.uxFilePropertiesPanel.Controls.Add(this.uxCreateZipFile);
            this.uxFilePropertiesPanel.Name = "uxFilePropertiesPanel";
            this.uxFilePropertiesPanel.RightToLeftLayout = false;
            // 
            // uxFileNameFlowPanel
            // 
            resources.ApplyResources(this.uxFileNameFlowPanel, "uxFileNameFlowPanel");
            this.uxFileNameFlowPanel.ArrangeByTabOrder = true;
            this.uxFileNameFlowPanel.Controls.Add(this.uxFileName);
            this.uxFileNameFlowPanel.Controls.Add(this.uxFileNameLabel);
            this.uxFileNameFlowPanel.Name = "uxFileNameFlowPanel";
            // 
            // uxFileName
            // 
            resources.ApplyResources(this.uxFileName, "uxFileName");
            this.uxFileName.ArrangeByTabOrder = true;
            this.uxFileName.BackColor = System.Drawing.Color.Transparent;
            this.uxFileName.CacheTokensForTextBox = false;
            this.uxFileName.Controls.Add(this.uxFileNameValidation);
            this.uxFileName.IsValidationWarning = false;
            this.uxFileName.LoadChildrentActivityTokens = false;
            this.uxFileName.Name = "uxFileName";
            this.uxFileName.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)(17));
            this.uxFileName.ShowTokenDialogItem = true;
            this.uxFileName.SupportsGoToDefinition = false;
            this.uxFileName.SupportsTokenEditor = true;
            this.uxFileName.TokenMenuModifier = null;
            this.uxFileName.ValidationError = "";
            this.uxFileName.ValidationErrors = null;
            // 
            // uxFileNameValidation
            // 
            this.uxFileNameValidation.DisabledAlpha = ((byte)(200));
            resources.ApplyResources(this.uxFileNameValidation, "uxFileNameValidation");
            this.uxFileNameValidation.Name = "uxFileNameValidation";
            this.uxFileNameValidation.RightToLeftLayout = false;
            // 
            // uxFileNameLabel
            // 
            resources.ApplyResources(this.uxFileNameLabel, "uxFileNameLabel");
            this.uxFileNameLabel.Name = "uxFileNameLabel";
            // 
            // uxCreateZipFile
            // 
            resources.ApplyResources(this.uxCreateZipFile, "uxCreateZipFile");
            this.uxCreateZipFile.Name = "uxCreateZipFile";
            this.uxCreateZipFile.UseVisualStyleBackColor = true;
            // 
            // uxAttachmentType
            // 
            resources.ApplyResources(this.uxAttachmentType, "uxAttachmentType");
            this.uxAttachmentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxAttachmentType.DropDownWidth = 217;
            this.uxAttachmentType.FormattingEnabled = true;
            this.uxAttachmentType.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxAttachmentType.IsDataLoaded = false;
            this.uxAttachmentType.Name = "uxAttachmentType";
            this.uxAttachmentType.UseDisplayNameAttributeToDisplay = true;
            this.uxAttachmentType.UserDelayLoadData = null;
            this.uxAttachmentType.ValueChangedTimerTick = 1000;
            this.uxAttachmentType.SelectedIndexChanged += new System.EventHandler(this.HandleNewTypeSelected);
            // 
            // uxAttachmentTypeFlowPanel
            // 
            resources.ApplyResources(this.uxAttachmentTypeFlowPanel, "uxAttachmentTypeFlowPanel");
            this.uxAttachmentTypeFlowPanel.Control1 = this.uxAttachmentType;
            this.uxAttachmentTypeFlowPanel.Controls.Add(this.uxAttachmentType);
            this.uxAttachmentTypeFlowPanel.Controls.Add(this.uxAttachmentTypeLabel);
            this.uxAttachmentTypeFlowPanel.Label1 = this.uxAttachmentTypeLabel;
            this.uxAttachmentTypeFlowPanel.MinimumControlWidth = 0;
            this.uxAttachmentTypeFlowPanel.Name = "uxAttachmentTypeFlowPanel";
            // 
            // uxAttachmentTypeLabel
            // 
            resources.ApplyResources(this.uxAttachmentTypeLabel, "uxAttachmentTypeLabel");
            this.uxAttachmentTypeLabel.Name = "uxAttachmentTypeLabel";
            // 
            // uxActivityBindingControl
            // 
            resources.ApplyResources(this.uxActivityBindingControl, "uxActivityBindingControl");
            this.uxActivityBindingControl.CheckActivityParentForNull = true;
            this.uxActivityBindingControl.Name = "uxActivityBindingControl";
            this.uxActivityBindingControl.ReadOnly = false;
            this.uxActivityBindingControl.RightToLeftLayout = false;
            this.uxActivityBindingControl.ActivitySelectedChanged += new System.EventHandler(this.uxActivityBindingControl_ActivitySelectedChanged);
            // 
            // EmailAttachmentDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxFilePropertiesPanel);
            this.Controls.Add(this.uxEntryPropertiesPanel);
            this.Controls.Add(this.uxActivityBindingControl);
            this.Controls.Add(this.uxHelpButton);
            this.Controls.Add(this.uxFileTabInstructions);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxAttachmentTypeFlowPanel);
            this.HelpButton = this.uxHelpButton;
            this.HelpTopic = "E-mail Attachment";
            this.Name = "EmailAttachmentDialog";
            this.uxEntryFlowPanelWithLabels.ResumeLayout(false);
            this.uxEntryFlowPanelWithLabels.PerformLayout();
            this.uxEntryPropertiesPanel.ResumeLayout(false);
            this.uxEntryPropertiesPanel.PerformLayout();
            this.uxFilePropertiesPanel.ResumeLayout(false);
            this.uxFilePropertiesPanel.PerformLayout();
            this.uxFileNameFlowPanel.ResumeLayout(false);
            this.uxFileNameFlowPanel.PerformLayout();
            this.uxFileName.ResumeLayout(false);
            this.uxFileName.PerformLayout();
            this.uxAttachmentTypeFlowPanel.ResumeLayout(false);
            this.uxAttachmentTypeFlowPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Obnevio.Workflow.UI.ActivityBindingControl uxActivityBindingControl;
        private System.Windows.Forms.Button uxHelpButton;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Label uxFileTabInstructions;
        private System.Windows.Forms.RadioButton uxEntryIsDocument;
        private System.Windows.Forms.Label uxEntryIs;
        private System.Windows.Forms.RadioButton uxEntryIsFolder;
        private Obnevio.UI.LfLinkLabel uxShowDocumentOptions;
        private Obnevio.UI.LfLinkLabel uxShowFolderOptions;
        private Obnevio.UI.FlowPanelWithLabels uxEntryFlowPanelWithLabels;
        private Obnevio.UI.RtlPanel uxEntryPropertiesPanel;
        private Obnevio.UI.RtlPanel uxFilePropertiesPanel;
        private System.Windows.Forms.CheckBox uxCreateZipFile;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxFileName;
        private System.Windows.Forms.Label uxFileNameLabel;
        private Obnevio.UI.ComboBoxEx uxAttachmentType;
        private Obnevio.UI.FlowPanelWithLabels uxAttachmentTypeFlowPanel;
        private System.Windows.Forms.Label uxAttachmentTypeLabel;
        private Obnevio.UI.FlowPanel uxFileNameFlowPanel;
        private Obnevio.UI.ValidationButton uxFileNameValidation;
    }
}
