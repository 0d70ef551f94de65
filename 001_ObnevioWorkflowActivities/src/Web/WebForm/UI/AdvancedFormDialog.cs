/*
 * Windows Forms dialog that edits one web-form field: its name, its value, and optional headers
 * (field type, content type, transfer encoding and filename). The constructor builds the controls,
 * records a base size without the file-only rows, fills the field-type list from the enum and both
 * combo boxes from newline-separated resource lists, then binds token support to the activity
 * proxy. Callers load and read the field through FieldData, FieldName and FieldValue. When the
 * dialog is shown and when the field type changes, UpdateConfigureUI shows the transfer-encoding
 * and filename rows only for File and resizes the form. Edits to the value rerun file-token
 * validation, which sets the isFile flag that FieldData returns.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Workflow.Activities.Web.WebForm;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Web.WebForm.UI
{
    /// <summary>
    /// Field form dialog
    /// </summary>
    public class AdvancedFormDialog : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// Proxy handed to every token control in SetTokens; the token menus of all five editors
        /// draw on it.
        /// </summary>
        private IActivityProxyEx activity;
        /// <summary>
        /// Form size measured in the constructor minus the transfer-encoding row and filename box;
        /// UpdateConfigureUI adds that height back for File.
        /// </summary>
        private Size baseDialogSize;
        /// <summary>
        /// Set from FieldData's setter or by ValidateFieldValue, and returned as IsFile by
        /// FieldData's getter.
        /// </summary>
        private bool isFile;
        /// <summary>
        /// Read once, in OnShown.
        /// </summary>
        private bool focusValue;

        private IContainer components;
        private System.Windows.Forms.Button uxHelp;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private Label uxContentTypeLabel;
        private Label uxTransferEncodingLabel;
        private Label uxNameLabel;
        private TokenTextboxWithMenu uxNameTokenTextbox;
        private TokenComboBoxWithMenu uxTransferEncoding;
        private TokenTextboxWithMenu uxFilenameTokenTextbox;
        private Label uxFieldValueLabel;
        private TokenTextboxWithMenu uxFieldValueTokenTextbox;
        private TokenComboBoxWithMenu uxContentType;
        private Obnevio.UI.LfComboBox uxFieldTypeComboBox;
        private Label uxFilenameLabel;
        private Label uxFieldTypeLabel;
        private RadioButton uxConfigureRadioButton;
        private RadioButton uxAutoConfigureRadioButton;
        private Label uxFieldHeadersLabel;
        private Label uxBlanksMessage;
        /// <summary>
        /// Starts at File, so if the first type compared in UpdateConfigureUI is File, nothing is
        /// resized and the file rows keep their designer layout.
        /// </summary>
        private WebFormFieldTypesEnum previousFieldType = WebFormFieldTypesEnum.File;

        /// <summary>
        /// Creates a new instance of the field form dialog
        /// </summary>
        /// <param name="activity">An intance of the activity proxy</param>
        /// <param name="focusValue">True if the value text box should be focused on when the dialog opens</param>
        public AdvancedFormDialog(IActivityProxyEx activity, bool focusValue)
        {
            // Must run first: the lines below read control margins and heights and fill controls
            // it creates.
            this.InitializeComponent();
            this.focusValue = focusValue;

            // Adjust height if multiline so that all fields are visible
            this.uxFieldValueTokenTextbox.Height = 137;

            // Store the dialog size without the file-only controls
            this.baseDialogSize = new System.Drawing.Size(this.Width, this.Height - 
                (uxTransferEncoding.Margin.Top + uxTransferEncoding.Height + uxTransferEncoding.Margin.Bottom +
                uxFilenameTokenTextbox.Margin.Top + uxFilenameTokenTextbox.Height));
            
            // Add Field Types items
            foreach (WebFormFieldTypesEnum value in Enum.GetValues(typeof(WebFormFieldTypesEnum)))
            {
                // Each enum value is wrapped with its display name; the list shows the name while
                // FieldData reads back Value.
                this.uxFieldTypeComboBox.Items.Add(new Display<WebFormFieldTypesEnum>(value, AttributeHelper.GetDisplayName(value)));
            }

            // Select the first item from the combo box
            if (this.uxFieldTypeComboBox.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, so UpdateConfigureUI already runs
                // here, after baseDialogSize is set.
                this.uxFieldTypeComboBox.SelectedIndex = 0;
            }

            // Add MimeTypes to the combo box.
            var mimeTypeCollections = this.uxContentType.ComboBox.Items;
            // Splitting on both the platform newline and a bare "\n", dropping empty entries,
            // means either line-ending style and blank lines yield only nonempty entries.
            object[] mimeTypes = Resources.MimeTypes.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            mimeTypeCollections.AddRange(mimeTypes);
            uxContentType.AutoCompleteCustomSource.AddRange(Resources.MimeTypes.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries));
            // DropDown lets the user type values not in the list, such as tokens.
            uxContentType.ComboBox.DropDownStyle = ComboBoxStyle.DropDown;

            // Add TransferEncodings to the combo box.
            var transferEncodingCollections = this.uxTransferEncoding.ComboBox.Items;
            // Same splitting as for the content types, applied to the transfer-encoding resource.
            object[] transferEncodings = Resources.TransferEncoding.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            transferEncodingCollections.AddRange(transferEncodings);
            uxTransferEncoding.AutoCompleteCustomSource.AddRange(Resources.TransferEncoding.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries));
            uxTransferEncoding.ComboBox.DropDownStyle = ComboBoxStyle.DropDown;

            // Must be assigned before SetTokens, which passes it to each control.
            this.activity = activity;
            this.SetTokens();

            // Subscribed last, so only value changes after construction rerun validation.
            uxFieldValueTokenTextbox.ValueChanged += uxFieldValueTokenTextbox_OnValueChanged;
        }

        /// <summary>
        /// Gets or sets the data for the optional field dialog
        /// </summary>
        public AdvancedFormOptions FieldData
        {
            get
            {
                // A new options object is built on each read; the FieldType cast needs a selected
                // item, which the constructor sets when the enum has values.
                return new AdvancedFormOptions()
                {
                    ContentTransferEncoding = uxTransferEncoding.Value,
                    ContentType = uxContentType.Value,
                    Filename = uxFilenameTokenTextbox.Value,
                    AutoConfigure = uxAutoConfigureRadioButton.Checked,
                    FieldType = ((Display<WebFormFieldTypesEnum>)uxFieldTypeComboBox.SelectedItem).Value,
                    IsFile = this.isFile
                };
            }
            set
            {
                this.uxContentType.Value = value.ContentType;
                this.uxTransferEncoding.Value = value.ContentTransferEncoding;
                this.uxFilenameTokenTextbox.Value = value.Filename;
                // Both buttons are set explicitly so their CheckedChanged handlers update the
                // panel's enabled state.
                this.uxAutoConfigureRadioButton.Checked = value.AutoConfigure;
                this.uxConfigureRadioButton.Checked = !value.AutoConfigure;
                // Assigns a newly built Display for the type, not one of the items added in the
                // constructor.
                this.uxFieldTypeComboBox.SelectedItem = new Display<WebFormFieldTypesEnum>(
                    value.FieldType, AttributeHelper.GetDisplayName(value.FieldType));
                // Copied as given; a later value edit overwrites it through ValidateFieldValue.
                isFile = value.IsFile;
            }
        }

        /// <summary>
        /// Gets or sets the field name
        /// </summary>
        public string FieldName
        {
            get { return this.uxNameTokenTextbox.Value; }
            set { this.uxNameTokenTextbox.Value = value; }
        }

        /// <summary>
        /// Gets or sets the field value
        /// </summary>
        public string FieldValue
        {
            get { return this.uxFieldValueTokenTextbox.Value; }
            set { this.uxFieldValueTokenTextbox.Value = value; }
        }

        /// <summary>
        /// Gets whether or not the field value is multiline
        /// </summary>
        public bool IsMultilineValue
        {
            // Example: text with one line break has two lines, so this returns true; single-line
            // text returns false.
            get { return this.uxFieldValueTokenTextbox.TextBox.Lines.Length > 1; }
        }

        /// <summary>
        /// Called when this dialog's ReadOnly property was changed.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            // Text editors become read-only while radio buttons and the field-type and encoding
            // combos are disabled instead.
            uxNameTokenTextbox.ReadOnly = this.ReadOnly;
            uxFieldValueTokenTextbox.ReadOnly = this.ReadOnly;
            uxConfigureRadioButton.Enabled = !this.ReadOnly;
            uxAutoConfigureRadioButton.Enabled = !this.ReadOnly;
            uxContentType.ReadOnly = this.ReadOnly;

            uxFieldTypeComboBox.Enabled = !this.ReadOnly;
            uxTransferEncoding.Enabled = !this.ReadOnly;
            uxFilenameTokenTextbox.ReadOnly = this.ReadOnly;
            // Base handler runs after all controls are updated.
            base.OnReadOnlyChanged();
        }

        /// <summary>
        /// Triggered when the dialog shows
        /// </summary>
        /// <param name="e">Event arguments</param>
        protected override void OnShown(EventArgs e)
        {
            // Runs on show so the file-only rows and size match the field type loaded through
            // FieldData.
            this.UpdateConfigureUI();

            if (this.focusValue)
            {
                this.uxFieldValueTokenTextbox.Focus();
            }
        }

        /// <summary>
        /// Example: Configure checked but dialog read-only leaves the radio button disabled, so the
        /// panel stays disabled too.
        /// </summary>
        private void OnConfigureChange()
        {
            // Controls get disabled when the dialog becomes ReadOnly so we don't want to enable the FlowPanel if Configure is
            // checked but the dialog is ReadOnly
            uxFlowPanel.Enabled = uxConfigureRadioButton.Checked && uxConfigureRadioButton.Enabled;
        }
        
        /// <summary>
        /// Each control receives the proxy's tokens and then reparses its current text so tokens
        /// already in it are recognized; the value box also gets meta-type arguments.
        /// </summary>
        private void SetTokens()
        {
            this.uxNameTokenTextbox.SetProxyTokens(this.activity);
            this.uxNameTokenTextbox.TextBox.ReparseTokens();

            this.uxContentType.SetProxyTokens(this.activity);
            this.uxContentType.ComboBox.ReparseTokens();

            this.uxTransferEncoding.SetProxyTokens(this.activity);
            this.uxTransferEncoding.ComboBox.ReparseTokens();

            this.uxFilenameTokenTextbox.SetProxyTokens(this.activity);
            this.uxFilenameTokenTextbox.TextBox.ReparseTokens();

            this.uxFieldValueTokenTextbox.SetProxyTokens(this.activity, TokenMetaTypes.None, TokenMetaTypes.AlwaysTokenize);
            this.uxFieldValueTokenTextbox.TextBox.ReparseTokens();
        }

        /// <summary>
        /// Updates the visibility of the file-only controls and the dialog size based on the selected field type
        /// </summary>
        private void UpdateConfigureUI()
        {
            WebFormFieldTypesEnum selectedFieldType = ((Display<WebFormFieldTypesEnum>)this.uxFieldTypeComboBox.SelectedItem).Value;

            // Skips all layout work when the type has not changed since the last call.
            if (selectedFieldType != this.previousFieldType)
            {
                this.previousFieldType = selectedFieldType;
                // Same sum as the constructor subtracted, e.g. 50 pixels, so File restores exactly
                // the removed height.
                int controlsHeight = uxTransferEncoding.Margin.Top + uxTransferEncoding.Height + uxTransferEncoding.Margin.Bottom +
                    uxFilenameTokenTextbox.Margin.Top + uxFilenameTokenTextbox.Height;

                if (selectedFieldType == WebFormFieldTypesEnum.File)
                {
                    // Maximum is raised before Height and Minimum after it, so the new height
                    // never falls outside the current limits and is not clamped; width is capped
                    // at 2000.
                    this.MaximumSize = new Size(2000, baseDialogSize.Height + controlsHeight);

                    // if the dialog opens when Configure is already selected, we need to manually set Height
                    this.Height = baseDialogSize.Height + controlsHeight; 
                    this.MinimumSize = new Size(baseDialogSize.Width, baseDialogSize.Height + controlsHeight);
                    uxTransferEncoding.Visible = true;
                    uxTransferEncodingLabel.Visible = true;
                    uxFilenameLabel.Visible = true;
                    uxFilenameTokenTextbox.Visible = true;
                }
                else
                {
                    uxTransferEncoding.Visible = false;
                    uxTransferEncodingLabel.Visible = false;
                    uxFilenameLabel.Visible = false;
                    uxFilenameTokenTextbox.Visible = false;
                    // Shrinking reverses the order: Minimum is lowered first, then Height, then
                    // Maximum, keeping Height inside the limits at each step.
                    this.MinimumSize = new Size(baseDialogSize.Width, baseDialogSize.Height);

                    // if the dialog opens when Configure is already selected, we need to manually set Height
                    this.Height = baseDialogSize.Height;
                    this.MaximumSize = new Size(2000, baseDialogSize.Height);
                }
            }
        }

        /// <summary>
        /// Delegate to call OnConfigChange()
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void uxAutoConfigureRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.OnConfigureChange();
        }

        /// <summary>
        /// Delegate to call OnConfigChange()
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void uxConfigureRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.OnConfigureChange();
        }

        /// <summary>
        /// The handler that signifies the field type selection has changed.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void uxFieldTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also reached from the constructor when index 0 is selected.
            this.UpdateConfigureUI();
        }

        private void uxFieldValueTokenTextbox_OnValueChanged(object sender, EventArgs e)
        {
            this.ValidateFieldValue();
        }

        private void ValidateFieldValue()
        {
            bool isFileToken;
            // The helper returns the error text shown on the value box and reports through
            // isFileToken whether the value is a file token.
            this.uxFieldValueTokenTextbox.ValidationError = FileTokenUtilities.IsValidFileTokenField(uxFieldValueTokenTextbox, out isFileToken);

            // Tracks the last validated value, replacing whatever FieldData's setter stored.
            this.isFile = isFileToken;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on the managed disposal path.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedFormDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxNameLabel = new System.Windows.Forms.Label();
            this.uxFieldValueLabel = new System.Windows.Forms.Label();
            this.uxConfigureRadioButton = new System.Windows.Forms.RadioButton();
            this.uxAutoConfigureRadioButton = new System.Windows.Forms.RadioButton();
            this.uxFieldHeadersLabel = new System.Windows.Forms.Label();
            this.uxBlanksMessage = new System.Windows.Forms.Label();
            this.uxNameTokenTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFlowPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxFieldTypeComboBox = new Obnevio.UI.LfComboBox();
            this.uxContentType = new Obnevio.Workflow.UI.TokenComboBoxWithMenu();
            this.uxTransferEncoding = new Obnevio.Workflow.UI.TokenComboBoxWithMenu();
            this.uxFilenameTokenTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFieldTypeLabel = new System.Windows.Forms.Label();
            this.uxContentTypeLabel = new System.Windows.Forms.Label();
            this.uxTransferEncodingLabel = new System.Windows.Forms.Label();
            this.uxFilenameLabel = new System.Windows.Forms.Label();
            this.uxFieldValueTokenTextbox = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxFlowPanel.SuspendLayout();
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
            // uxNameLabel
            // 
            resources.ApplyResources(this.uxNameLabel, "uxNameLabel");
            this.uxNameLabel.Name = "uxNameLabel";
            // 
            // uxFieldValueLabel
            // 
            resources.ApplyResources(this.uxFieldValueLabel, "uxFieldValueLabel");
            this.uxFieldValueLabel.Name = "uxFieldValueLabel";
            // 
            // uxConfigureRadioButton
            // 
            resources.ApplyResources(this.uxConfigureRadioButton, "uxConfigureRadioButton");
            this.uxConfigureRadioButton.Name = "uxConfigureRadioButton";
            this.uxConfigureRadioButton.TabStop = true;
            this.uxConfigureRadioButton.UseVisualStyleBackColor = true;
            this.uxConfigureRadioButton.CheckedChanged += new System.EventHandler(this.uxConfigureRadioButton_CheckedChanged);
            // 
            // uxAutoConfigureRadioButton
            // 
            resources.ApplyResources(this.uxAutoConfigureRadioButton, "uxAutoConfigureRadioButton");
            this.uxAutoConfigureRadioButton.Name = "uxAutoConfigureRadioButton";
            this.uxAutoConfigureRadioButton.TabStop = true;
            this.uxAutoConfigureRadioButton.UseVisualStyleBackColor = true;
            this.uxAutoConfigureRadioButton.CheckedChanged += new System.EventHandler(this.uxAutoConfigureRadioButton_CheckedChanged);
            // 
            // uxFieldHeadersLabel
            // 
            resources.ApplyResources(this.uxFieldHeadersLabel, "uxFieldHeadersLabel");
            this.uxFieldHeadersLabel.Name = "uxFieldHeadersLabel";
            // 
            // uxBlanksMessage
            // 
            resources.ApplyResources(this.uxBlanksMessage, "uxBlanksMessage");
            this.uxBlanksMessage.AutoEllipsis = true;
            this.uxBlanksMessage.Name = "uxBlanksMessage";
            // 
            // uxNameTokenTextbox
            // 
            resources.ApplyResources(this.uxNameTokenTextbox, "uxNameTokenTextbox");
            this.uxNameTokenTextbox.ArrangeByTabOrder = true;
            this.uxNameTokenTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxNameTokenTextbox.CacheTokensForTextBox = false;
            this.uxNameTokenTextbox.IsValidationWarning = false;
            this.uxNameTokenTextbox.LoadChildrentActivityTokens = false;
            this.uxNameTokenTextbox.MaxLength = 7000;
            this.uxNameTokenTextbox.Name = "uxNameTokenTextbox";
            this.uxNameTokenTextbox.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.VerticalOnly | Obnevio.UI.FlowPanel.AutoResize.HorizontalOnly)));
            this.uxNameTokenTextbox.ShowTokenDialogItem = true;
            this.uxNameTokenTextbox.SupportsGoToDefinition = false;
            this.uxNameTokenTextbox.SupportsTokenEditor = true;
            this.uxNameTokenTextbox.TokenMenuModifier = null;
            this.uxNameTokenTextbox.ValidationError = "";
            this.uxNameTokenTextbox.ValidationErrors = null;
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.AutoSizeHeight = true;
            this.uxFlowPanel.BackColor = System.Drawing.SystemColors.Control;
            this.uxFlowPanel.Control1 = this.uxFieldTypeComboBox;
            this.uxFlowPanel.Control2 = this.uxContentType;
            this.uxFlowPanel.Control3 = this.uxTransferEncoding;
            this.uxFlowPanel.Control4 = this.uxFilenameTokenTextbox;
            this.uxFlowPanel.Controls.Add(this.uxTransferEncoding);
            this.uxFlowPanel.Controls.Add(this.uxFilenameTokenTextbox);
            this.uxFlowPanel.Controls.Add(this.uxContentType);
            this.uxFlowPanel.Controls.Add(this.uxFieldTypeComboBox);
            this.uxFlowPanel.Controls.Add(this.uxFieldTypeLabel);
            this.uxFlowPanel.Controls.Add(this.uxContentTypeLabel);
            this.uxFlowPanel.Controls.Add(this.uxTransferEncodingLabel);
            this.uxFlowPanel.Controls.Add(this.uxFilenameLabel);
            this.uxFlowPanel.Label1 = this.uxFieldTypeLabel;
            this.uxFlowPanel.Label2 = this.uxContentTypeLabel;
            this.uxFlowPanel.Label3 = this.uxTransferEncodingLabel;
            this.uxFlowPanel.Label4 = this.uxFilenameLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxFieldTypeComboBox
            // 
            resources.ApplyResources(this.uxFieldTypeComboBox, "uxFieldTypeComboBox");
            this.uxFieldTypeComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxFieldTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFieldTypeComboBox.FormattingEnabled = true;
            this.uxFieldTypeComboBox.Name = "uxFieldTypeComboBox";
            this.uxFieldTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.uxFieldTypeComboBox_SelectedIndexChanged);
            // 
            // uxContentType
            // 
            resources.ApplyResources(this.uxContentType, "uxContentType");
            this.uxContentType.ArrangeByTabOrder = true;
            this.uxContentType.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxContentType.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.uxContentType.AutoSizeHeight = true;
            this.uxContentType.BackColor = System.Drawing.Color.Transparent;
            this.uxContentType.CacheTokensForTextBox = false;
            this.uxContentType.IsValidationWarning = false;
            this.uxContentType.LoadChildrentActivityTokens = false;
            this.uxContentType.Name = "uxContentType";
            this.uxContentType.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.VerticalOnly | Obnevio.UI.FlowPanel.AutoResize.HorizontalOnly)));
            this.uxContentType.ShowTokenDialogItem = true;
            this.uxContentType.SupportsGoToDefinition = false;
            this.uxContentType.SupportsTokenEditor = true;
            this.uxContentType.TokenMenuModifier = null;
            this.uxContentType.ValidationError = "";
            this.uxContentType.ValidationErrors = null;
            // 
            // uxTransferEncoding
            // 
            resources.ApplyResources(this.uxTransferEncoding, "uxTransferEncoding");
            this.uxTransferEncoding.ArrangeByTabOrder = true;
            this.uxTransferEncoding.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxTransferEncoding.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.uxTransferEncoding.AutoSizeHeight = true;
            this.uxTransferEncoding.BackColor = System.Drawing.Color.Transparent;
            this.uxTransferEncoding.CacheTokensForTextBox = false;
            this.uxTransferEncoding.IsValidationWarning = false;
            this.uxTransferEncoding.LoadChildrentActivityTokens = false;
            this.uxTransferEncoding.Name = "uxTransferEncoding";
            this.uxTransferEncoding.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.VerticalOnly | Obnevio.UI.FlowPanel.AutoResize.HorizontalOnly)));
            this.uxTransferEncoding.ShowTokenDialogItem = true;
            this.uxTransferEncoding.SupportsGoToDefinition = false;
            this.uxTransferEncoding.SupportsTokenEditor = true;
            this.uxTransferEncoding.TokenMenuModifier = null;
            this.uxTransferEncoding.ValidationError = "";
            this.uxTransferEncoding.ValidationErrors = null;
            // 
            // uxFilenameTokenTextbox
            // 
            resources.ApplyResources(this.uxFilenameTokenTextbox, "uxFilenameTokenTextbox");
            this.uxFilenameTokenTextbox.ArrangeByTabOrder = true;
            this.uxFilenameTokenTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxFilenameTokenTextbox.CacheTokensForTextBox = false;
            this.uxFilenameTokenTextbox.IsValidationWarning = false;
            this.uxFilenameTokenTextbox.LoadChildrentActivityTokens = false;
            this.uxFilenameTokenTextbox.MaxLength = 7000;
            this.uxFilenameTokenTextbox.Name = "uxFilenameTokenTextbox";
            this.uxFilenameTokenTextbox.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.VerticalOnly | Obnevio.UI.FlowPanel.AutoResize.HorizontalOnly)));
            this.uxFilenameTokenTextbox.ShowTokenDialogItem = true;
            this.uxFilenameTokenTextbox.SupportsGoToDefinition = false;
            this.uxFilenameTokenTextbox.SupportsTokenEditor = true;
            this.uxFilenameTokenTextbox.TokenMenuModifier = null;
            this.uxFilenameTokenTextbox.ValidationError = "";
            this.uxFilenameTokenTextbox.ValidationErrors = null;
            // 
            // uxFieldTypeLabel
            // 
            resources.ApplyResources(this.uxFieldTypeLabel, "uxFieldTypeLabel");
            this.uxFieldTypeLabel.Name = "uxFieldTypeLabel";
            // 
            // uxContentTypeLabel
            // 
            resources.ApplyResources(this.uxContentTypeLabel, "uxContentTypeLabel");
            this.uxContentTypeLabel.Name = "uxContentTypeLabel";
            // 
            // uxTransferEncodingLabel
            // 
            resources.ApplyResources(this.uxTransferEncodingLabel, "uxTransferEncodingLabel");
            this.uxTransferEncodingLabel.Name = "uxTransferEncodingLabel";
            // 
            // uxFilenameLabel
            // 
            resources.ApplyResources(this.uxFilenameLabel, "uxFilenameLabel");
            this.uxFilenameLabel.Name = "uxFilenameLabel";
            // 
            // uxFieldValueTokenTextbox
            // 
            resources.ApplyResources(this.uxFieldValueTokenTextbox, "uxFieldValueTokenTextbox");
            this.uxFieldValueTokenTextbox.ArrangeByTabOrder = true;
            this.uxFieldValueTokenTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxFieldValueTokenTextbox.CacheTokensForTextBox = false;
            this.uxFieldValueTokenTextbox.IsValidationWarning = false;
            this.uxFieldValueTokenTextbox.LoadChildrentActivityTokens = false;
            this.uxFieldValueTokenTextbox.MaxLength = 7000;
            this.uxFieldValueTokenTextbox.MultilineCount = 15;
            this.uxFieldValueTokenTextbox.Name = "uxFieldValueTokenTextbox";
            this.uxFieldValueTokenTextbox.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.VerticalOnly | Obnevio.UI.FlowPanel.AutoResize.HorizontalOnly)));
            this.uxFieldValueTokenTextbox.ShowTokenDialogItem = true;
            this.uxFieldValueTokenTextbox.SupportsAcceptsReturn = true;
            this.uxFieldValueTokenTextbox.SupportsGoToDefinition = false;
            this.uxFieldValueTokenTextbox.SupportsTokenEditor = true;
            this.uxFieldValueTokenTextbox.TokenMenuModifier = null;
            this.uxFieldValueTokenTextbox.ValidationError = "";
            this.uxFieldValueTokenTextbox.ValidationErrors = null;
            // 
            // AdvancedFormDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxBlanksMessage);
            this.Controls.Add(this.uxFieldHeadersLabel);
            this.Controls.Add(this.uxNameTokenTextbox);
            this.Controls.Add(this.uxConfigureRadioButton);
            this.Controls.Add(this.uxAutoConfigureRadioButton);
            this.Controls.Add(this.uxFlowPanel);
            this.Controls.Add(this.uxFieldValueTokenTextbox);
            this.Controls.Add(this.uxFieldValueLabel);
            this.Controls.Add(this.uxNameLabel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/Form_Data";
            this.Name = "AdvancedFormDialog";
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
