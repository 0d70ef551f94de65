namespace Obnevio.Workflow.Activities.Email.UI
{
    partial class AttachedDocumentPropertiesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachedDocumentPropertiesControl));
            this.uxWatermarkIntensityContainer = new Obnevio.UI.FlowPanel();
            this.uxWatermarkIntensityLabel = new System.Windows.Forms.Label();
            this.uxWatermarkIntensityInput = new System.Windows.Forms.NumericUpDown();
            this.uxInstructions = new Obnevio.UI.LfLinkLabel();
            this.uxUseDocumentCopy = new System.Windows.Forms.RadioButton();
            this.uxUseDocumentCopyContainer = new Obnevio.UI.RtlPanel();
            this.uxWarterMarkContainer = new Obnevio.UI.FlowPanel();
            this.uxAdditionalWaterMark = new System.Windows.Forms.CheckBox();
            this.uxWarterMarkConfigLink = new Obnevio.UI.LfLinkLabel();
            this.uxPdfSuperComression = new System.Windows.Forms.CheckBox();
            this.uxDefaultWaterMark = new System.Windows.Forms.CheckBox();
            this.uxConvertToPDFAnnotations = new System.Windows.Forms.CheckBox();
            this.uxIncludeElectronic = new System.Windows.Forms.CheckBox();
            this.uxUseZipFile = new System.Windows.Forms.CheckBox();
            this.uxIncludeText = new System.Windows.Forms.CheckBox();
            this.uxIncludeImageContainer = new Obnevio.UI.FlowPanel();
            this.uxImageFormat = new Obnevio.UI.LfWhiteComboBox();
            this.uxIncludeImages = new System.Windows.Forms.CheckBox();
            this.uxPagesContainer = new Obnevio.UI.FlowPanel();
            this.uxPageFilter = new Obnevio.UI.LfTextBox();
            this.uxUsePageFilter = new System.Windows.Forms.CheckBox();
            this.uxFileSizeContainer = new Obnevio.UI.FlowPanel();
            this.uxUseFileSizeFilter = new System.Windows.Forms.CheckBox();
            this.uxFileSizeFilter = new System.Windows.Forms.NumericUpDown();
            this.uxEncryptPDFContainer = new Obnevio.UI.FlowPanel();
            this.uxUsePDFPassword = new System.Windows.Forms.CheckBox();
            this.uxSetPDFPassword = new Obnevio.UI.LfLinkLabel();
            this.uxAnnotationsContainer = new Obnevio.UI.FlowPanel();
            this.uxApplyAnnotations = new System.Windows.Forms.CheckBox();
            this.uxAnnotations = new Obnevio.UI.LfWhiteComboBox();
            this.uxUseDocumentShortcut = new System.Windows.Forms.RadioButton();
            this.uxWatermarkIntensityContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxWatermarkIntensityInput)).BeginInit();
            this.uxUseDocumentCopyContainer.SuspendLayout();
            this.uxWarterMarkContainer.SuspendLayout();
            this.uxIncludeImageContainer.SuspendLayout();
            this.uxPagesContainer.SuspendLayout();
            this.uxFileSizeContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxFileSizeFilter)).BeginInit();
            this.uxEncryptPDFContainer.SuspendLayout();
            this.uxAnnotationsContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxWatermarkIntensityContainer
            // 
            resources.ApplyResources(this.uxWatermarkIntensityContainer, "uxWatermarkIntensityContainer");
            this.uxWatermarkIntensityContainer.ArrangeByTabOrder = true;
            this.uxWatermarkIntensityContainer.Controls.Add(this.uxWatermarkIntensityLabel);
            this.uxWatermarkIntensityContainer.Controls.Add(this.uxWatermarkIntensityInput);
            this.uxWatermarkIntensityContainer.Name = "uxWatermarkIntensityContainer";
            this.uxWatermarkIntensityContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxWatermarkIntensityLabel
            // 
            resources.ApplyResources(this.uxWatermarkIntensityLabel, "uxWatermarkIntensityLabel");
            this.uxWatermarkIntensityLabel.Name = "uxWatermarkIntensityLabel";
            this.uxWatermarkIntensityLabel.UseCompatibleTextRendering = true;
            // 
            // uxWatermarkIntensityInput
            // 
            resources.ApplyResources(this.uxWatermarkIntensityInput, "uxWatermarkIntensityInput");
            this.uxWatermarkIntensityInput.Name = "uxWatermarkIntensityInput";
            this.uxWatermarkIntensityInput.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.uxWatermarkIntensityInput.ValueChanged += new System.EventHandler(this.UxWatermarkIntensityInputValueChanged);
            // 
            // uxInstructions
            // 
            resources.ApplyResources(this.uxInstructions, "uxInstructions");
            this.uxInstructions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxInstructions.LookStupidLikeStandardLinkLabel = true;
            this.uxInstructions.Name = "uxInstructions";
            this.uxInstructions.SpaceClicksLink = false;
            this.uxInstructions.TabStop = true;
            this.uxInstructions.UseSystemPainting = true;
            this.uxInstructions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UxInstructionsLinkClicked);
            this.uxInstructions.TextChanged += new System.EventHandler(this.UxInstructionsTextChanged);
            // 
            // uxUseDocumentCopy
            // 
            this.uxUseDocumentCopy.AutoEllipsis = true;
            resources.ApplyResources(this.uxUseDocumentCopy, "uxUseDocumentCopy");
            this.uxUseDocumentCopy.Name = "uxUseDocumentCopy";
            this.uxUseDocumentCopy.UseVisualStyleBackColor = true;
            this.uxUseDocumentCopy.CheckedChanged += new System.EventHandler(this.UxUseDocumentCopyCheckedChanged);
            this.uxUseDocumentCopy.TextChanged += new System.EventHandler(this.UxUseDocumentCopyTextChanged);
            // 
            // uxUseDocumentCopyContainer
            // 
            resources.ApplyResources(this.uxUseDocumentCopyContainer, "uxUseDocumentCopyContainer");
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxWatermarkIntensityContainer);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxWarterMarkContainer);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxPdfSuperComression);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxDefaultWaterMark);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxConvertToPDFAnnotations);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxIncludeElectronic);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxUseZipFile);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxIncludeText);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxIncludeImageContainer);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxPagesContainer);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxFileSizeContainer);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxEncryptPDFContainer);
            this.uxUseDocumentCopyContainer.Controls.Add(this.uxAnnotationsContainer);
            this.uxUseDocumentCopyContainer.Name = "uxUseDocumentCopyContainer";
            this.uxUseDocumentCopyContainer.RightToLeftLayout = false;
            // 
            // uxWarterMarkContainer
            // 
            resources.ApplyResources(this.uxWarterMarkContainer, "uxWarterMarkContainer");
            this.uxWarterMarkContainer.ArrangeByTabOrder = true;
            this.uxWarterMarkContainer.Controls.Add(this.uxAdditionalWaterMark);
            this.uxWarterMarkContainer.Controls.Add(this.uxWarterMarkConfigLink);
            this.uxWarterMarkContainer.Name = "uxWarterMarkContainer";
            this.uxWarterMarkContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxAdditionalWaterMark
            // 
            resources.ApplyResources(this.uxAdditionalWaterMark, "uxAdditionalWaterMark");
            this.uxAdditionalWaterMark.Name = "uxAdditionalWaterMark";
            this.uxAdditionalWaterMark.UseVisualStyleBackColor = true;
            this.uxAdditionalWaterMark.CheckedChanged += new System.EventHandler(this.UxAdditionalWaterMarkCheckedChanged);
            // 
            // uxWarterMarkConfigLink
            // 
            resources.ApplyResources(this.uxWarterMarkConfigLink, "uxWarterMarkConfigLink");
            this.uxWarterMarkConfigLink.AutoEllipsis = true;
            this.uxWarterMarkConfigLink.Cursor = System.Windows.Forms.Cursors.Default;
            this.uxWarterMarkConfigLink.LookStupidLikeStandardLinkLabel = true;
            this.uxWarterMarkConfigLink.Name = "uxWarterMarkConfigLink";
            this.uxWarterMarkConfigLink.SpaceClicksLink = false;
            this.uxWarterMarkConfigLink.TabStop = true;
            this.uxWarterMarkConfigLink.UseSystemPainting = true;
            this.uxWarterMarkConfigLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UxWaterMarkConfigLinkLinkClicked);
            // 
            // uxPdfSuperComression
            // 
            resources.ApplyResources(this.uxPdfSuperComression, "uxPdfSuperComression");
            this.uxPdfSuperComression.AutoEllipsis = true;
            this.uxPdfSuperComression.Name = "uxPdfSuperComression";
            this.uxPdfSuperComression.UseVisualStyleBackColor = true;
            // 
            // uxDefaultWaterMark
            // 
            resources.ApplyResources(this.uxDefaultWaterMark, "uxDefaultWaterMark");
            this.uxDefaultWaterMark.AutoEllipsis = true;
            this.uxDefaultWaterMark.Name = "uxDefaultWaterMark";
            this.uxDefaultWaterMark.UseVisualStyleBackColor = true;
            this.uxDefaultWaterMark.CheckedChanged += new System.EventHandler(this.UxDefaultWaterMarkCheckedChanged);
            // 
            // uxConvertToPDFAnnotations
            // 
            resources.ApplyResources(this.uxConvertToPDFAnnotations, "uxConvertToPDFAnnotations");
            this.uxConvertToPDFAnnotations.Name = "uxConvertToPDFAnnotations";
            this.uxConvertToPDFAnnotations.UseVisualStyleBackColor = true;
            // 
            // uxIncludeElectronic
            // 
            resources.ApplyResources(this.uxIncludeElectronic, "uxIncludeElectronic");
            this.uxIncludeElectronic.AutoEllipsis = true;
            this.uxIncludeElectronic.Name = "uxIncludeElectronic";
            this.uxIncludeElectronic.UseVisualStyleBackColor = true;
            // 
            // uxUseZipFile
            // 
            resources.ApplyResources(this.uxUseZipFile, "uxUseZipFile");
            this.uxUseZipFile.AutoEllipsis = true;
            this.uxUseZipFile.Name = "uxUseZipFile";
            this.uxUseZipFile.UseVisualStyleBackColor = true;
            // 
            // uxIncludeText
            // 
            resources.ApplyResources(this.uxIncludeText, "uxIncludeText");
            this.uxIncludeText.AutoEllipsis = true;
            this.uxIncludeText.Name = "uxIncludeText";
            this.uxIncludeText.UseVisualStyleBackColor = true;
            // 
            // uxIncludeImageContainer
            // 
            resources.ApplyResources(this.uxIncludeImageContainer, "uxIncludeImageContainer");
            this.uxIncludeImageContainer.ArrangeByTabOrder = true;
            this.uxIncludeImageContainer.Controls.Add(this.uxImageFormat);
            this.uxIncludeImageContainer.Controls.Add(this.uxIncludeImages);
            this.uxIncludeImageContainer.Name = "uxIncludeImageContainer";
            this.uxIncludeImageContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxImageFormat
            // 
            resources.ApplyResources(this.uxImageFormat, "uxImageFormat");
            this.uxImageFormat.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxImageFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxImageFormat.FormattingEnabled = true;
            this.uxImageFormat.Items.AddRange(new object[] {
            resources.GetString("uxImageFormat.Items")});
            this.uxImageFormat.Name = "uxImageFormat";
            this.uxImageFormat.SelectedIndexChanged += new System.EventHandler(this.ImageFormatSelectedIndexChanged);
            // 
            // uxIncludeImages
            // 
            resources.ApplyResources(this.uxIncludeImages, "uxIncludeImages");
            this.uxIncludeImages.Name = "uxIncludeImages";
            this.uxIncludeImages.UseVisualStyleBackColor = true;
            this.uxIncludeImages.CheckedChanged += new System.EventHandler(this.IncludeImagesCheckedChanged);
            // 
            // uxPagesContainer
            // 
            resources.ApplyResources(this.uxPagesContainer, "uxPagesContainer");
            this.uxPagesContainer.ArrangeByTabOrder = true;
            this.uxPagesContainer.Controls.Add(this.uxPageFilter);
            this.uxPagesContainer.Controls.Add(this.uxUsePageFilter);
            this.uxPagesContainer.Name = "uxPagesContainer";
            this.uxPagesContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxPageFilter
            // 
            resources.ApplyResources(this.uxPageFilter, "uxPageFilter");
            this.uxPageFilter.Name = "uxPageFilter";
            this.uxPageFilter.UseInternalContextMenu = true;
            // 
            // uxUsePageFilter
            // 
            resources.ApplyResources(this.uxUsePageFilter, "uxUsePageFilter");
            this.uxUsePageFilter.Name = "uxUsePageFilter";
            this.uxUsePageFilter.UseVisualStyleBackColor = true;
            this.uxUsePageFilter.CheckedChanged += new System.EventHandler(this.UsePageFilterCheckedChanged);
            // 
            // uxFileSizeContainer
            // 
            resources.ApplyResources(this.uxFileSizeContainer, "uxFileSizeContainer");
            this.uxFileSizeContainer.ArrangeByTabOrder = true;
            this.uxFileSizeContainer.Controls.Add(this.uxUseFileSizeFilter);
            this.uxFileSizeContainer.Controls.Add(this.uxFileSizeFilter);
            this.uxFileSizeContainer.Name = "uxFileSizeContainer";
            this.uxFileSizeContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxUseFileSizeFilter
            // 
            resources.ApplyResources(this.uxUseFileSizeFilter, "uxUseFileSizeFilter");
            this.uxUseFileSizeFilter.Name = "uxUseFileSizeFilter";
            this.uxUseFileSizeFilter.UseVisualStyleBackColor = true;
            this.uxUseFileSizeFilter.CheckedChanged += new System.EventHandler(this.UseFileSizeFilterCheckedChanged);
            // 
            // uxFileSizeFilter
            // 
            resources.ApplyResources(this.uxFileSizeFilter, "uxFileSizeFilter");
            this.uxFileSizeFilter.Increment = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.uxFileSizeFilter.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.uxFileSizeFilter.Name = "uxFileSizeFilter";
            this.uxFileSizeFilter.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // uxEncryptPDFContainer
            // 
            resources.ApplyResources(this.uxEncryptPDFContainer, "uxEncryptPDFContainer");
            this.uxEncryptPDFContainer.ArrangeByTabOrder = true;
            this.uxEncryptPDFContainer.Controls.Add(this.uxUsePDFPassword);
            this.uxEncryptPDFContainer.Controls.Add(this.uxSetPDFPassword);
            this.uxEncryptPDFContainer.Name = "uxEncryptPDFContainer";
            this.uxEncryptPDFContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxUsePDFPassword
            // 
            resources.ApplyResources(this.uxUsePDFPassword, "uxUsePDFPassword");
            this.uxUsePDFPassword.Name = "uxUsePDFPassword";
            this.uxUsePDFPassword.UseVisualStyleBackColor = true;
            this.uxUsePDFPassword.CheckedChanged += new System.EventHandler(this.UsePdfPasswordCheckedChanged);
            // 
            // uxSetPDFPassword
            // 
            resources.ApplyResources(this.uxSetPDFPassword, "uxSetPDFPassword");
            this.uxSetPDFPassword.AutoEllipsis = true;
            this.uxSetPDFPassword.Cursor = System.Windows.Forms.Cursors.Default;
            this.uxSetPDFPassword.LookStupidLikeStandardLinkLabel = true;
            this.uxSetPDFPassword.Name = "uxSetPDFPassword";
            this.uxSetPDFPassword.SpaceClicksLink = false;
            this.uxSetPDFPassword.TabStop = true;
            this.uxSetPDFPassword.UseSystemPainting = true;
            this.uxSetPDFPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SetPdfPasswordLinkClicked);
            // 
            // uxAnnotationsContainer
            // 
            resources.ApplyResources(this.uxAnnotationsContainer, "uxAnnotationsContainer");
            this.uxAnnotationsContainer.Controls.Add(this.uxApplyAnnotations);
            this.uxAnnotationsContainer.Controls.Add(this.uxAnnotations);
            this.uxAnnotationsContainer.Name = "uxAnnotationsContainer";
            this.uxAnnotationsContainer.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.AutoMargin | Obnevio.UI.FlowPanel.AutoResize.AutoFill)));
            // 
            // uxApplyAnnotations
            // 
            resources.ApplyResources(this.uxApplyAnnotations, "uxApplyAnnotations");
            this.uxApplyAnnotations.Name = "uxApplyAnnotations";
            this.uxApplyAnnotations.UseVisualStyleBackColor = true;
            this.uxApplyAnnotations.CheckedChanged += new System.EventHandler(this.ApplyAnnotationsCheckedChanged);
            // 
            // uxAnnotations
            // 
            resources.ApplyResources(this.uxAnnotations, "uxAnnotations");
            this.uxAnnotations.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxAnnotations.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxAnnotations.FormattingEnabled = true;
            this.uxAnnotations.Name = "uxAnnotations";
            // 
            // uxUseDocumentShortcut
            // 
            resources.ApplyResources(this.uxUseDocumentShortcut, "uxUseDocumentShortcut");
            this.uxUseDocumentShortcut.AutoEllipsis = true;
            this.uxUseDocumentShortcut.Checked = true;
            this.uxUseDocumentShortcut.Name = "uxUseDocumentShortcut";
            this.uxUseDocumentShortcut.TabStop = true;
            this.uxUseDocumentShortcut.UseVisualStyleBackColor = true;
            // 
            // AttachedDocumentPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxInstructions);
            this.Controls.Add(this.uxUseDocumentCopy);
            this.Controls.Add(this.uxUseDocumentCopyContainer);
            this.Controls.Add(this.uxUseDocumentShortcut);
            this.Name = "AttachedDocumentPropertiesControl";
            this.uxWatermarkIntensityContainer.ResumeLayout(false);
            this.uxWatermarkIntensityContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxWatermarkIntensityInput)).EndInit();
            this.uxUseDocumentCopyContainer.ResumeLayout(false);
            this.uxWarterMarkContainer.ResumeLayout(false);
            this.uxWarterMarkContainer.PerformLayout();
            this.uxIncludeImageContainer.ResumeLayout(false);
            this.uxIncludeImageContainer.PerformLayout();
            this.uxPagesContainer.ResumeLayout(false);
            this.uxPagesContainer.PerformLayout();
            this.uxFileSizeContainer.ResumeLayout(false);
            this.uxFileSizeContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxFileSizeFilter)).EndInit();
            this.uxEncryptPDFContainer.ResumeLayout(false);
            this.uxEncryptPDFContainer.PerformLayout();
            this.uxAnnotationsContainer.ResumeLayout(false);
            this.uxAnnotationsContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
