/*
 * Dialog for adding or editing one PDF metadata item, made of a name and an optional value, both
 * typed in token-aware text boxes. The editing constructor copies the item's mode, name, value and
 * id, hides the value field for read-metadata items, and validates right away. While not in read
 * mode, every change to the name checks it: a date metadata name disables OK and shows the warning
 * panel. Item builds a new PDFMetadataItem from the current fields on every call.
 */
using System;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class PDFMetadataItemDialog : AbstractDialogForm
    {
        /// <summary>
        /// When true, the value field is hidden and name validation is skipped; only the editing
        /// constructor sets it.
        /// </summary>
        bool isReadingTokens = false;
        /// <summary>
        /// Copied from the edited item so that Item returns the same id.
        /// </summary>
        Guid tokenId;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxHelp;
        private Obnevio.UI.FlowPanelWithLabels uxFlowPanel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxMetadataName;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxMetadataValue;
        private Obnevio.UI.LfLabel uxMetadataNameLabel;
        private Obnevio.UI.LfLabel uxValueLabel;
        private Obnevio.UI.LfLabel uxWarningLabel;
        private System.Windows.Forms.PictureBox uxErrorImage;
        private Obnevio.UI.RtlPanel uxErrorPanel;

        // constructor to create new PDF metadata item
        public PDFMetadataItemDialog()
        {
            InitializeComponent();
            this.uxMetadataName.ValueChanged += uxMetadataName_ValueChanged;
            this.uxErrorImage.Image = CommonWorkflowIcons.ValidationErrorMini;
        }

        //constructor to edit existing PDF metadata item
        public PDFMetadataItemDialog(IActivityProxyEx activity, PDFMetadataItem item)
        {
            InitializeComponent();
            this.uxErrorImage.Image = CommonWorkflowIcons.ValidationErrorMini;
            // Set before the name is assigned, so any validation that runs sees the correct mode.
            this.isReadingTokens = item.IsReadMetadata;
            this.uxMetadataName.ValueChanged += uxMetadataName_ValueChanged;

            // Read-metadata items carry only a name, so the value row is hidden.
            if (this.isReadingTokens)
            {
                this.uxValueLabel.Visible = false;
                this.uxMetadataValue.Visible = false;
            }

            // Tokens are loaded before the texts are assigned, so the boxes already have the
            // proxy's tokens when the values arrive.
            InitializeTokenControls(activity);
            this.TokenName = item.TokenName;
            this.TokenValue = item.TokenValue;
            this.tokenId = item.TokenId;

            // Runs explicitly so that an existing date name disables OK as soon as the dialog
            // opens.
            CheckForBadTokenNames();
        }

        public bool IsReadingTokens
        {
            get
            {
                return this.isReadingTokens;
            }
        }

        public string TokenName
        {
            get
            {
                return this.uxMetadataName.Value;
            }
            set
            {
                this.uxMetadataName.Value = value;
            }
        }

        public string TokenValue
        {
            get
            {
                return this.uxMetadataValue.Value;
            }
            set
            {
                this.uxMetadataValue.Value = value;
            }
        }

        public PDFMetadataItem Item
        {
            get
            {
                // The type is always IsString, and IsReadMetadata follows the dialog's mode.
                return new PDFMetadataItem(TokenName, TokenValue, tokenId, TokenMetaTypes.IsString) { IsReadMetadata = isReadingTokens };
            }
        }

        public void InitializeTokenControls(IActivityProxyEx proxy)
        {
            // Both boxes take their tokens from the same proxy, then reparse so any existing text
            // is interpreted against them.
            this.uxMetadataValue.SetProxyTokens(proxy);
            this.uxMetadataValue.TextBox.ReparseTokens();
            this.uxMetadataName.SetProxyTokens(proxy);
            this.uxMetadataName.TextBox.ReparseTokens();
        }

        protected override void OnReadOnlyChanged()
        {
            // Read-only state is mirrored onto both token boxes before the base class handles it.
            this.uxMetadataName.ReadOnly = base.ReadOnly;
            this.uxMetadataValue.ReadOnly = base.ReadOnly;

            base.OnReadOnlyChanged();
        }

        private void uxMetadataName_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            CheckForBadTokenNames();
        }

        /// <summary>
        /// Returns true only when the name fails validation; in read mode it always returns false
        /// and leaves the controls unchanged.
        /// </summary>
        private bool CheckForBadTokenNames()
        {
            //dont' validate if we're reading tokens, we don't have validation set.
            if (!this.isReadingTokens)
            {
                //let's not allow dates
                bool validationFails = PDFMetadataItem.IsDateMetadataItem(this.uxMetadataName.Value);

                // OK, the warning label, the image and the panel all switch together, so a valid
                // name hides every error cue again.
                this.uxOK.Enabled = !validationFails;
                this.uxWarningLabel.Visible = validationFails;
                this.uxErrorImage.Visible = validationFails;
                this.uxErrorPanel.Visible = validationFails;
                return validationFails;
            }

            return false;
        }

        /// <summary>
        /// Makes sure that the valid token name is set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uxOK_Click(object sender, EventArgs e)
        {
            // OK carries DialogResult.OK, so resetting to None keeps the dialog open when the name
            // is a date item.
            if (CheckForBadTokenNames())
            {
                this.DialogResult = DialogResult.None;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The error image was assigned in the constructors and is released here with the
            // dialog.
            if (disposing && this.uxErrorImage.Image != null)
            {
                this.uxErrorImage.Image.Dispose();
            }

            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Layout: the flow panel pairs the name and value boxes with their labels and holds the
        /// error panel, which contains the image and warning label; OK and Cancel become the accept
        /// and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFMetadataItemDialog));
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxFlowPanel = new FlowPanelWithLabels();
            this.uxMetadataName = new Workflow.UI.TokenTextboxWithMenu();
            this.uxMetadataValue = new Workflow.UI.TokenTextboxWithMenu();
            this.uxWarningLabel = new Obnevio.UI.LfLabel();
            this.uxMetadataNameLabel = new LfLabel();
            this.uxValueLabel = new LfLabel();
            this.uxErrorImage = new System.Windows.Forms.PictureBox();
            this.uxErrorPanel = new Obnevio.UI.RtlPanel();
            this.uxFlowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxErrorImage)).BeginInit();
            this.uxErrorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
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
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxFlowPanel
            // 
            resources.ApplyResources(this.uxFlowPanel, "uxFlowPanel");
            this.uxFlowPanel.Control1 = this.uxMetadataName;
            this.uxFlowPanel.Control2 = this.uxMetadataValue;
            this.uxFlowPanel.Control3 = this.uxErrorPanel;
            this.uxFlowPanel.Controls.Add(this.uxMetadataName);
            this.uxFlowPanel.Controls.Add(this.uxMetadataValue);
            this.uxFlowPanel.Controls.Add(this.uxMetadataNameLabel);
            this.uxFlowPanel.Controls.Add(this.uxValueLabel);
            this.uxFlowPanel.Controls.Add(this.uxErrorPanel);
            this.uxFlowPanel.Label1 = this.uxMetadataNameLabel;
            this.uxFlowPanel.Label2 = this.uxValueLabel;
            this.uxFlowPanel.MinimumControlWidth = 0;
            this.uxFlowPanel.Name = "uxFlowPanel";
            // 
            // uxMetadataName
            // 
            resources.ApplyResources(this.uxMetadataName, "uxMetadataName");
            this.uxMetadataName.ArrangeByTabOrder = true;
            this.uxMetadataName.BackColor = System.Drawing.Color.Transparent;
            this.uxMetadataName.CacheTokensForTextBox = false;
            this.uxMetadataName.IsValidationWarning = false;
            this.uxMetadataName.LoadChildrentActivityTokens = false;
            this.uxMetadataName.Name = "uxMetadataName";
            this.uxMetadataName.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.ControlAndLabelSnuggly;
            this.uxMetadataName.ShowTokenDialogItem = true;
            this.uxMetadataName.SupportsGoToDefinition = false;
            this.uxMetadataName.SupportsTokenEditor = true;
            this.uxMetadataName.TokenMenuModifier = null;
            this.uxMetadataName.ValidationError = "";
            this.uxMetadataName.ValidationErrors = null;

            // 
            // uxMetadataValue
            // 
            resources.ApplyResources(this.uxMetadataValue, "uxMetadataValue");
            this.uxMetadataValue.ArrangeByTabOrder = true;
            this.uxMetadataValue.BackColor = System.Drawing.Color.Transparent;
            this.uxMetadataValue.CacheTokensForTextBox = false;
            this.uxMetadataValue.IsValidationWarning = false;
            this.uxMetadataValue.LoadChildrentActivityTokens = false;
            this.uxMetadataValue.Name = "uxMetadataValue";
            this.uxMetadataValue.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.ControlAndLabelSnuggly;
            this.uxMetadataValue.ShowTokenDialogItem = true;
            this.uxMetadataValue.SupportsGoToDefinition = false;
            this.uxMetadataValue.SupportsTokenEditor = true;
            this.uxMetadataValue.TokenMenuModifier = null;
            this.uxMetadataValue.ValidationError = "";
            this.uxMetadataValue.ValidationErrors = null;
            // 
            // uxWarningLabel
            // 
            resources.ApplyResources(this.uxWarningLabel, "uxWarningLabel");
            this.uxWarningLabel.Name = "uxWarningLabel";
            // 
            // uxMetadataNameLabel
            // 
            resources.ApplyResources(this.uxMetadataNameLabel, "uxMetadataNameLabel");
            this.uxMetadataNameLabel.Name = "uxMetadataNameLabel";
            // 
            // uxValueLabel
            // 
            resources.ApplyResources(this.uxValueLabel, "uxValueLabel");
            this.uxValueLabel.Name = "uxValueLabel";
            // 
            // uxErrorImage
            // 
            resources.ApplyResources(this.uxErrorImage, "uxErrorImage");
            this.uxErrorImage.Name = "uxErrorImage";
            this.uxErrorImage.TabStop = false;
            // 
            // uxErrorPanel
            // 
            resources.ApplyResources(this.uxErrorPanel, "uxErrorPanel");
            this.uxErrorPanel.Controls.Add(this.uxErrorImage);
            this.uxErrorPanel.Controls.Add(this.uxWarningLabel);
            this.uxErrorPanel.Name = "uxErrorPanel";
            this.uxErrorPanel.RightToLeftLayout = false;
            // 
            // PDFMetadataItemDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxFlowPanel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOK);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "PDF Metadata Item Dialog";
            this.Name = "PDFMetadataItemDialog";
            this.uxFlowPanel.ResumeLayout(false);
            this.uxFlowPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxErrorImage)).EndInit();
            this.uxErrorPanel.ResumeLayout(false);
            this.uxErrorPanel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
