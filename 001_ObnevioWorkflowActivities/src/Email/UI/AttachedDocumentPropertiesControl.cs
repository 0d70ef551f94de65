/*
 * Edits the options for attaching a document to an email: shortcut or copy, which content to
 * include, annotations, page and size filters, zipping, PDF password, watermarks and PDF
 * compression. Load copies an ExportedEntryOptions into the controls with the loading flag raised,
 * so the checkbox handlers it triggers do not open dialogs, and Save reads the controls back into
 * the same kind of object. CheckedChanged handlers cascade enablement: the copy radio button
 * enables the options panel, and applying annotations gates the watermark checkboxes, which in
 * turn gate the watermark link and intensity input. The password and watermark settings that the
 * dialogs produce are held in fields until Save. The radio button and instructions link are laid
 * out again whenever the width or their text changes.
 */
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.DownloadEntry.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.Collections;
using System.Drawing;
using Obnevio;

namespace Obnevio.Workflow.Activities.Email.UI
{
    public partial class AttachedDocumentPropertiesControl : AttachedEntryPropertiesControl
    {
        /// <summary>
        /// True only while Load runs. Setting Checked raises the CheckedChanged handlers, and this
        /// flag stops the password and watermark handlers from opening dialogs during a load.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Filled by Load or by the password dialog when it returns a non-empty password. Save
        /// writes it out whether or not the password checkbox is checked.
        /// </summary>
        private SecureString pdfPassword;
        private Obnevio.UI.ToolTip uxInstructionTip;
        private CheckBox uxIncludeImages;
        private CheckBox uxIncludeText;
        private LfWhiteComboBox uxImageFormat;
        private CheckBox uxApplyAnnotations;
        private CheckBox uxUsePDFPassword;
        private LfLinkLabel uxSetPDFPassword;
        private RadioButton uxUseDocumentShortcut;
        private LfWhiteComboBox uxAnnotations;
        private CheckBox uxUseFileSizeFilter;
        private CheckBox uxUsePageFilter;
        private LfTextBox uxPageFilter;
        private NumericUpDown uxFileSizeFilter;
        private RtlPanel uxUseDocumentCopyContainer;
        private CheckBox uxIncludeElectronic;
        private LfLinkLabel uxInstructions;
        private Obnevio.UI.FlowPanel uxIncludeImageContainer;
        private Obnevio.UI.FlowPanel uxPagesContainer;
        private Obnevio.UI.FlowPanel uxFileSizeContainer;
        private Obnevio.UI.FlowPanel uxEncryptPDFContainer;
        private RadioButton uxUseDocumentCopy;
        private Obnevio.UI.FlowPanel uxAnnotationsContainer;
        private CheckBox uxConvertToPDFAnnotations;
        private CheckBox uxDefaultWaterMark;
        private CheckBox uxUseZipFile;
        private Obnevio.UI.FlowPanel uxWarterMarkContainer;
        private CheckBox uxAdditionalWaterMark;
        private Obnevio.UI.LfLinkLabel uxWarterMarkConfigLink;
        private Obnevio.UI.FlowPanel uxWatermarkIntensityContainer;
        private NumericUpDown uxWatermarkIntensityInput;
        private Label uxWatermarkIntensityLabel;
        private CheckBox uxPdfSuperComression;

        /// <summary>
        /// Starts true, so the setter only restacks the controls once a different value is
        /// assigned.
        /// </summary>
        private bool showZipOption = true;
        /// <summary>
        /// Load and the watermark dialog replace this object, and the intensity input changes its
        /// Intensity in place. Save hands out this same reference, so later intensity edits reach
        /// the object that was saved or loaded.
        /// </summary>
        private WatermarkExportOptions watermarkExportProperty = new WatermarkExportOptions();
        public AttachedDocumentPropertiesControl()
        {
            InitializeComponent();

            // Replaces the designer's single resource-string item with typed Display items,
            // because Save and Load cast every item to Display<ImageExportFormat>. PDF must stay
            // first, since RefreshPdfConfigOptions treats index 0 as PDF.
            uxImageFormat.Items.Clear();
            uxImageFormat.Items.Add(new Display<ImageExportFormat>(ImageExportFormat.PDF, CommonWorkflowStrings.FileType_PDF));
            uxImageFormat.Items.Add(new Display<ImageExportFormat>(ImageExportFormat.JPEG, CommonWorkflowStrings.FileType_JPEG));
            uxImageFormat.Items.Add(new Display<ImageExportFormat>(ImageExportFormat.TIFF_IV, CommonWorkflowStrings.FileType_TIFFG4));
            uxImageFormat.Items.Add(new Display<ImageExportFormat>(ImageExportFormat.TIFF_LZW, CommonWorkflowStrings.FileType_TiffLzw));
            uxImageFormat.Items.Add(new Display<ImageExportFormat>(ImageExportFormat.PNG, CommonWorkflowStrings.FileType_PNG));
            // Selecting index 0 raises SelectedIndexChanged, which enables the PDF-only options
            // from the start.
            uxImageFormat.SelectedIndex = 0;

            uxAnnotations.Items.Clear();
            uxAnnotations.Items.Add(new Display<AnnotationExportOptions>(AnnotationExportOptions.None, Resources.EmailAttachmentAnnotations_None));
            uxAnnotations.Items.Add(new Display<AnnotationExportOptions>(AnnotationExportOptions.Redactions, Resources.EmailAttachmentAnnotations_Redactions));
            uxAnnotations.Items.Add(new Display<AnnotationExportOptions>(AnnotationExportOptions.AllOther, Resources.EmailAttachmentAnnotations_AllOther));
            uxAnnotations.Items.Add(new Display<AnnotationExportOptions>(AnnotationExportOptions.All, Resources.EmailAttachmentAnnotations_All));
            // Save casts SelectedItem unconditionally, so an item has to be selected. None is the
            // default.
            uxAnnotations.SelectedIndex = 0;
        }

        /// <summary>
        /// Gets or sets the radio button label for using a Shortcut.
        /// </summary>
        /// <value>
        /// The text of the radio button.
        /// </value>
        [Browsable(true)]
        [Localizable(true)]
        public string AttachShortcutText
        {
            get { return uxUseDocumentShortcut.Text; }
            set { uxUseDocumentShortcut.Text = value; }
        }

        /// <summary>
        /// Gets or sets the radio button label for using a Document Copy.
        /// </summary>
        /// <value>
        /// The text of the radio button.
        /// </value>
        [Browsable(true)]
        [Localizable(true)]
        public string AttachDocumentText
        {
            get { return uxUseDocumentCopy.Text; }
            set { uxUseDocumentCopy.Text = value; }
        }

        [Browsable(true)]
        public bool ShowZipOption
        {
            get { return showZipOption; }
            // Restacks the controls below the zip checkbox. The encrypt panel goes under the zip
            // checkbox when it is shown, or under the file size panel when it is hidden. The
            // annotation and compression checkboxes then follow, and the options panel and this
            // control shrink or grow to fit. For example, hiding the zip checkbox moves everything
            // below it up by that checkbox's height plus its margins.
            set
            {
                if (showZipOption != value)
                {
                    showZipOption = value;

                    if (showZipOption)
                    {
                        uxEncryptPDFContainer.Top = uxUseZipFile.Bottom + uxUseZipFile.Margin.Bottom + uxEncryptPDFContainer.Margin.Top;
                        uxUseZipFile.Visible = true;
                    }
                    else
                    {
                        uxUseZipFile.Visible = false;
                        uxEncryptPDFContainer.Top = uxFileSizeContainer.Bottom + uxFileSizeContainer.Margin.Bottom + uxEncryptPDFContainer.Margin.Top;
                    }

                    uxConvertToPDFAnnotations.Top = uxEncryptPDFContainer.Bottom + uxEncryptPDFContainer.Margin.Bottom + uxConvertToPDFAnnotations.Margin.Top;
                    uxPdfSuperComression.Top = uxConvertToPDFAnnotations.Bottom + uxConvertToPDFAnnotations.Margin.Bottom + uxPdfSuperComression.Margin.Top;
                    uxUseDocumentCopyContainer.Height = uxPdfSuperComression.Bottom;
                    this.Height = uxUseDocumentCopyContainer.Bottom;
                }
            }
        }

        /// <summary>
        /// Created lazily on first use, so the right-to-left flag is read only once. Delays are in
        /// milliseconds: the tooltip waits 500 before showing and closes after 10000.
        /// </summary>
        protected Obnevio.UI.ToolTip InstructionTip
        {
            get
            {
                if (uxInstructionTip == null)
                {
                    uxInstructionTip = new Obnevio.UI.ToolTip(RightToLeft == System.Windows.Forms.RightToLeft.Yes);
                    uxInstructionTip.AutoPopDelay = 10000;
                    uxInstructionTip.InitialDelay = 500;
                    uxInstructionTip.ReshowDelay = 100;
                    uxInstructionTip.MaxWidth = 400;
                }
                return uxInstructionTip;
            }
        }

        protected WatermarkExportOptions WatermarkExportProperty
        {
            get { return watermarkExportProperty; }
            set { watermarkExportProperty = value; }
        }

        internal override void Save(ExportedEntryOptions properties)
        {
            base.Save(properties);

            // The two radio buttons share a parent, so they are mutually exclusive. Zipping is
            // saved only when the shortcut option is not chosen.
            bool attachShortcut = uxUseDocumentShortcut.Checked;

            properties.DocumentExportOption = uxUseDocumentCopy.Checked ? DocumentExportStyle.Copy : DocumentExportStyle.Shortcut;
            properties.IncludeImages = uxIncludeImages.Checked;
            properties.ImageFormat = ((Display<ImageExportFormat>)uxImageFormat.SelectedItem).Value;
            properties.IncludeText = uxIncludeText.Checked;
            properties.IncludeEdocFile = uxIncludeElectronic.Checked;
            properties.ApplyAnnotations = uxApplyAnnotations.Checked;
            properties.AnnotationsToApply = ((Display<AnnotationExportOptions>)uxAnnotations.SelectedItem).Value;
            properties.ZipDocument = (uxUseZipFile.Checked && !attachShortcut);
            properties.UsePageRangeFilter = uxUsePageFilter.Checked;
            properties.PageRangeFilter = uxPageFilter.Text;
            properties.UseDocumentSizeFilter = uxUseFileSizeFilter.Checked;
            // The spinner counts kilobytes, and the stored filter is in bytes. For example, 25
            // becomes 25600, and the spinner's maximum of 1000000 gives 1024000000, which still
            // fits in an int.
            properties.DocumentSizeFilter = (int)uxFileSizeFilter.Value * 1024;
            properties.UsePDFPassword = uxUsePDFPassword.Checked;
            properties.PDFPassword = pdfPassword;
            // The checkbox asks for converted PDF annotations, so the stored flag is its inverse.
            properties.RenderAnnotationsAsImage = !uxConvertToPDFAnnotations.Checked;
            // Both watermark flags also require annotations to be applied, even if a watermark box
            // was left checked.
            properties.IncludeDefaultWaterMark = uxApplyAnnotations.Checked && uxDefaultWaterMark.Checked;
            properties.IncludeCustomizeWaterMark = uxApplyAnnotations.Checked && uxAdditionalWaterMark.Checked;
            properties.WatermarkExportProperty = this.WatermarkExportProperty;
            properties.UsePdfSuperCompression = uxPdfSuperComression.Checked;
        }

        internal override void Load(ExportedEntryOptions properties)
        {
            base.Load(properties);

            // The try/finally ensures the flag is reset even if a setter throws, so dialogs keep
            // working afterwards.
            loading = true;
            try
            {
                switch (properties.DocumentExportOption)
                {
                    case DocumentExportStyle.Copy:
                        uxUseDocumentCopy.Checked = true;
                        break;
                    default:
                        uxUseDocumentShortcut.Checked = true;
                        break;
                }
                uxIncludeImages.Checked = properties.IncludeImages;
                // If no item matches the stored format, the previous selection, PDF by default, is
                // kept.
                foreach (var item in uxImageFormat.Items)
                {
                    var fileFormat = item as Display<ImageExportFormat>;
                    if (properties.ImageFormat == fileFormat.Value)
                    {
                        uxImageFormat.SelectedItem = fileFormat;
                        break;
                    }
                }
                uxIncludeText.Checked = properties.IncludeText;
                uxIncludeElectronic.Checked = properties.IncludeEdocFile;
                uxApplyAnnotations.Checked = properties.ApplyAnnotations;
                foreach (var item in uxAnnotations.Items)
                {
                    var annotation = item as Display<AnnotationExportOptions>;
                    if (properties.AnnotationsToApply == annotation.Value)
                    {
                        uxAnnotations.SelectedItem = annotation;
                        break;
                    }
                }
                uxUseZipFile.Checked = properties.ZipDocument;
                uxUsePageFilter.Checked = properties.UsePageRangeFilter;
                uxPageFilter.Text = properties.PageRangeFilter;
                uxUseFileSizeFilter.Checked = properties.UseDocumentSizeFilter;
                // Integer division turns bytes back into kilobytes, so 25600 gives 25 and 1000
                // gives 0. NumericUpDown throws if the result falls outside its Minimum–Maximum
                // range.
                uxFileSizeFilter.Value = properties.DocumentSizeFilter / 1024;
                uxUsePDFPassword.Checked = properties.UsePDFPassword;
                // The link text follows the stored flag, not whether a password value is present.
                uxSetPDFPassword.Text = properties.UsePDFPassword ? Resources.Encrypt_ChangePassword : Resources.Encrypt_NoPassword;
                pdfPassword = properties.PDFPassword;
                uxConvertToPDFAnnotations.Checked = !properties.RenderAnnotationsAsImage;
                uxDefaultWaterMark.Checked = properties.IncludeDefaultWaterMark;
                uxAdditionalWaterMark.Checked = properties.IncludeCustomizeWaterMark;
                this.WatermarkExportProperty = properties.WatermarkExportProperty;
                // Setting the spinner raises ValueChanged, which writes the same intensity back
                // into the object just assigned.
                uxWatermarkIntensityInput.Value = properties.WatermarkExportProperty.Intensity;
                uxPdfSuperComression.Checked = properties.UsePdfSuperCompression;
            }
            finally
            {
                loading = false;
            }

            // CheckedChanged fires only when a value actually changes, so a load that leaves the
            // annotations box unchanged would not refresh the watermark controls. This explicit
            // call does.
            RefreshWaterMarkComponentEnablement();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Disables the whole control, children included, while it is read-only.
            this.Enabled = !ReadOnly;
        }

        protected override void InitializeToolTips(Obnevio.UI.ToolTip toolTip)
        {
            base.InitializeToolTips(toolTip);
            toolTip.SetToolTip(this.uxUseFileSizeFilter, Resources.EmailAttachment_ToolTip_SizeFilter);
            toolTip.SetToolTip(this.uxUsePageFilter, Resources.EmailAttachment_ToolTip_PageFilter);
        }

        protected override void OnWidthChanged(ChangedEventArgs<int> e)
        {
            base.OnWidthChanged(e);
            // The radio button's width is capped by the control's width, so it must be recomputed
            // here.
            this.UpdateRadioButtonAndInstructionsLayout();
        }

        private void IncludeImagesCheckedChanged(object sender, EventArgs e)
        {
            uxImageFormat.Enabled = uxIncludeImages.Checked;
        }

        /// <summary>
        /// Unchecking also clears both watermark boxes. Their own handlers then refresh the
        /// watermark link and the intensity input again.
        /// </summary>
        private void ApplyAnnotationsCheckedChanged(object sender, EventArgs e)
        {
            uxAnnotations.Enabled = uxApplyAnnotations.Checked;
            RefreshWaterMarkComponentEnablement();
            if(uxApplyAnnotations.Checked == false)
            {
                uxDefaultWaterMark.Checked = false;
                uxAdditionalWaterMark.Checked = false;
            }
        }

        private void UsePageFilterCheckedChanged(object sender, EventArgs e)
        {
            uxPageFilter.Enabled = uxUsePageFilter.Checked;
        }

        private void UseFileSizeFilterCheckedChanged(object sender, EventArgs e)
        {
            uxFileSizeFilter.Enabled = uxUseFileSizeFilter.Checked;
        }

        /// <summary>
        /// Outside Load, checking the box opens the password dialog at once. If the user cancels,
        /// the box is unchecked, which runs this handler again with Checked false and disables the
        /// link.
        /// </summary>
        private void UsePdfPasswordCheckedChanged(object sender, EventArgs e)
        {
            uxSetPDFPassword.Enabled = uxUsePDFPassword.Checked;
            if (!loading && uxUsePDFPassword.Checked && !ShowPdfPasswordDialog())
                uxUsePDFPassword.Checked = false;
        }

        private void ImageFormatSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshPdfConfigOptions();
        }

        private void RefreshPdfConfigOptions()
        {
            // Relies on the constructor placing PDF at index 0.
            bool isPdfFileFormat = uxImageFormat.SelectedIndex == 0;
            uxUsePDFPassword.Enabled = isPdfFileFormat;
            uxSetPDFPassword.Enabled = isPdfFileFormat;
            uxConvertToPDFAnnotations.Enabled = isPdfFileFormat;
            uxPdfSuperComression.Enabled = isPdfFileFormat;
        }

        private void SetPdfPasswordLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPdfPasswordDialog();
        }

        /// <summary>
        /// Returns true whenever the dialog ends with OK, even for an empty password. In that case
        /// the checkbox is cleared and pdfPassword keeps its earlier value. The return value is
        /// false only when the dialog is dismissed in some other way.
        /// </summary>
        private bool ShowPdfPasswordDialog()
        {
            using (PasswordDialogWithTokens dialog = new PasswordDialogWithTokens(true))
            {
                // Proxy tokens are offered only when an activity proxy is set.
                if (this.ActivityProxy != null)
                {
                    dialog.SetProxyTokens(this.ActivityProxy);
                }
                dialog.Text = Resources.EmailActivity_SetPDFPassword;
                dialog.HelpKeyword = "Document Attachment Properties";
                if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(dialog.Password.Decrypt()))
                    {
                        uxUsePDFPassword.Checked = true;
                        uxSetPDFPassword.Text = Resources.Encrypt_ChangePassword;
                        pdfPassword = dialog.Password;
                    }
                    else
                    {
                        uxUsePDFPassword.Checked = false;
                        uxSetPDFPassword.Text = Resources.Encrypt_NoPassword;
                    }
                    return true;
                }
            }
            return false;
        }

        private void UxInstructionsLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string instructionText = Resources.EmailAttachment_ToolTip_Instructions;
            Size toolTipSize = Obnevio.UI.ToolTip.GetToolTipSize(instructionText, InstructionTip.ToolTipTitle, InstructionTip.MaxWidth);
            // Shows the tip below the link. In right-to-left layout it is shifted so its right
            // edge lines up with the link's right edge. For example, a 20-pixel link and a
            // 300-pixel tip give x = -280.
            int targetX = this.RightToLeft == System.Windows.Forms.RightToLeft.No ? 0 : uxInstructions.Width - toolTipSize.Width;
            InstructionTip.Show(instructionText, uxInstructions, targetX, uxInstructions.Height, InstructionTip.AutoPopDelay);
        }

        private void UxUseDocumentCopyCheckedChanged(object sender, EventArgs e)
        {
            // The shortcut radio button has no handler. Checking it unchecks this one, which
            // raises this handler and disables all copy options.
            uxInstructions.Enabled = uxUseDocumentCopy.Checked;
            uxUseDocumentCopyContainer.Enabled = uxUseDocumentCopy.Checked;
            RefreshWaterMarkComponentEnablement();
        }

        private void RefreshWaterMarkComponentEnablement()
        {
            // Both watermark boxes are enabled only while annotations are applied.
            uxDefaultWaterMark.Enabled = uxApplyAnnotations.Checked;
            uxAdditionalWaterMark.Enabled = uxApplyAnnotations.Checked;
            this.RefreshCustomizeWatermarkConfigLink();
            this.RefreshWatermarkIntensityInput();
        }

        private void RefreshCustomizeWatermarkConfigLink()
        {
            // The configuration link needs the additional watermark box to be both enabled and
            // checked.
            uxWarterMarkConfigLink.Enabled = uxAdditionalWaterMark.Enabled && uxAdditionalWaterMark.Checked;
        }

        private void RefreshWatermarkIntensityInput()
        {
            // Both boxes take their enabled state from the annotations checkbox, so in practice
            // intensity is editable only when annotations are applied and at least one watermark
            // box is checked.
            var isReady = (uxDefaultWaterMark.Enabled || uxAdditionalWaterMark.Enabled) && (uxAdditionalWaterMark.Checked || uxDefaultWaterMark.Checked);
            uxWatermarkIntensityContainer.Enabled = isReady;
            uxWatermarkIntensityInput.Enabled = isReady;
        }

        private void UxUseDocumentCopyTextChanged(object sender, EventArgs e)
        {
            UpdateRadioButtonAndInstructionsLayout();
        }

        private void UxInstructionsTextChanged(object sender, EventArgs e)
        {
            UpdateRadioButtonAndInstructionsLayout();
        }

        private void UpdateRadioButtonAndInstructionsLayout()
        {
            // Skips the layout if it is called before both controls exist.
            if (uxInstructions != null && uxUseDocumentCopy != null)
            {
                // The space left for the radio button after the link and its margins. For example,
                // a width of 400 and a 60-pixel link with 6 pixels of margin leave 334, so a radio
                // button that prefers 200 pixels keeps 200.
                int totalWidth = this.Width - uxInstructions.Width - uxInstructions.Margin.Horizontal;
                uxUseDocumentCopy.Width = Math.Min(uxUseDocumentCopy.PreferredSize.Width, totalWidth);
                if (this.RightToLeft == System.Windows.Forms.RightToLeft.No)
                {
                    // In left-to-right layout, the radio button sits at its left margin and the
                    // link follows it. With a 3-pixel left margin, the button ends at 203, and
                    // with 3-pixel margins on each side of the gap the link starts at 209.
                    uxUseDocumentCopy.Left = uxUseDocumentCopy.Margin.Left;
                    uxInstructions.Left = uxUseDocumentCopy.Right + uxUseDocumentCopy.Margin.Right + uxInstructions.Margin.Left;
                }
                else
                {
                    // Right-to-left layout mirrors this: the radio button hugs the right edge, and
                    // the link is placed to its left.
                    uxUseDocumentCopy.Left = this.Width - uxUseDocumentCopy.Width - uxUseDocumentCopy.Margin.Left;
                    uxInstructions.Left = uxUseDocumentCopy.Left - uxUseDocumentCopy.Margin.Right - uxInstructions.Margin.Left - uxInstructions.Width;
                }
            }
        }

        private void UxAdditionalWaterMarkCheckedChanged(object sender, EventArgs e)
        {
            this.RefreshCustomizeWatermarkConfigLink();
            this.RefreshWatermarkIntensityInput();

            // Outside Load, checking the box opens the watermark dialog at once. Cancelling leaves
            // the box checked and keeps the current watermark settings.
            if (!loading && uxAdditionalWaterMark.Checked)
                ShowCustomizeWaterMarkDialog();
        }

        private void UxWaterMarkConfigLinkLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.ShowCustomizeWaterMarkDialog();
        }

        private void ShowCustomizeWaterMarkDialog()
        {
            // The dialog starts from the current watermark options. On OK, the result replaces
            // them, and the spinner is synced to the new intensity.
            using (WatermarkSpecificationForm specificationForm = new WatermarkSpecificationForm(this.ActivityProxy, this.WatermarkExportProperty))
                if (specificationForm.ShowDialogRtl(this) == DialogResult.OK)
                {
                    this.WatermarkExportProperty = specificationForm.CalcWatermarkExportOptions();
                    uxWatermarkIntensityInput.Value = this.WatermarkExportProperty.Intensity;
                }
        }

        private void UxWatermarkIntensityInputValueChanged(object sender, EventArgs e)
        {
            // Writes into the shared options object, so the change also reaches the object most
            // recently given to Load or Save.
            this.WatermarkExportProperty.Intensity = uxWatermarkIntensityInput.Value;
        }

        private void UxDefaultWaterMarkCheckedChanged(object sender, EventArgs e)
        {
            // The default watermark affects only the intensity input. The configuration link
            // depends solely on the additional watermark box.
            this.RefreshWatermarkIntensityInput();
        }
    }
}
