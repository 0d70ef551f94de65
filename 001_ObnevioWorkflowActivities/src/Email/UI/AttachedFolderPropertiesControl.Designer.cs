namespace Obnevio.Workflow.Activities.Email.UI
{
    partial class AttachedFolderPropertiesControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachedFolderPropertiesControl));
            this.uxAttachContents = new System.Windows.Forms.RadioButton();
            this.uxAttachShortcut = new System.Windows.Forms.RadioButton();
            this.uxAttachContentsContainer = new Obnevio.UI.RtlPanel();
            this.uxShowDocumentPropertiesButton = new Obnevio.UI.FlatButton();
            this.uxShowDocumentProperties = new Obnevio.UI.LfLinkLabel();
            this.uxDocumentProperties = new Obnevio.Workflow.Activities.Email.UI.AttachedDocumentPropertiesControl();
            this.uxFolderProperties = new Obnevio.UI.RtlPanel();
            this.uxUseSubfolderDocuments = new System.Windows.Forms.CheckBox();
            this.uxUseZipFile = new System.Windows.Forms.CheckBox();
            this.uxOnlyIncludeContainer = new Obnevio.UI.FlowPanel();
            this.uxIncludeTypes = new Obnevio.UI.LfWhiteComboBox();
            this.uxUseIncludeTypes = new System.Windows.Forms.CheckBox();
            this.uxIncludeDocumentsContainer = new Obnevio.UI.FlowPanel();
            this.uxIncludeFilter = new Obnevio.UI.LfTextBox();
            this.uxUseIncludeFilter = new System.Windows.Forms.CheckBox();
            this.uxExcludeDocumentsContainer = new Obnevio.UI.FlowPanel();
            this.uxUseExcludeFilter = new System.Windows.Forms.CheckBox();
            this.uxExcludeFilter = new Obnevio.UI.LfTextBox();
            this.uxAttachContentsContainer.SuspendLayout();
            this.uxFolderProperties.SuspendLayout();
            this.uxOnlyIncludeContainer.SuspendLayout();
            this.uxIncludeDocumentsContainer.SuspendLayout();
            this.uxExcludeDocumentsContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxAttachContents
            // 
            resources.ApplyResources(this.uxAttachContents, "uxAttachContents");
            this.uxAttachContents.AutoEllipsis = true;
            this.uxAttachContents.Name = "uxAttachContents";
            this.uxAttachContents.UseVisualStyleBackColor = true;
            this.uxAttachContents.CheckedChanged += new System.EventHandler(this.AttachContents_CheckedChanged);
            // 
            // uxAttachShortcut
            // 
            resources.ApplyResources(this.uxAttachShortcut, "uxAttachShortcut");
            this.uxAttachShortcut.AutoEllipsis = true;
            this.uxAttachShortcut.Checked = true;
            this.uxAttachShortcut.Name = "uxAttachShortcut";
            this.uxAttachShortcut.TabStop = true;
            this.uxAttachShortcut.UseVisualStyleBackColor = true;
            // 
            // uxAttachContentsContainer
            // 
            resources.ApplyResources(this.uxAttachContentsContainer, "uxAttachContentsContainer");
            this.uxAttachContentsContainer.Controls.Add(this.uxShowDocumentPropertiesButton);
            this.uxAttachContentsContainer.Controls.Add(this.uxShowDocumentProperties);
            this.uxAttachContentsContainer.Controls.Add(this.uxDocumentProperties);
            this.uxAttachContentsContainer.Controls.Add(this.uxFolderProperties);
            this.uxAttachContentsContainer.Name = "uxAttachContentsContainer";
            this.uxAttachContentsContainer.RightToLeftLayout = false;
            // 
            // uxShowDocumentPropertiesButton
            // 
            this.uxShowDocumentPropertiesButton.DisabledAlpha = ((byte)(200));
            this.uxShowDocumentPropertiesButton.Image = global::Obnevio.Workflow.Resources.MinusBox;
            resources.ApplyResources(this.uxShowDocumentPropertiesButton, "uxShowDocumentPropertiesButton");
            this.uxShowDocumentPropertiesButton.Name = "uxShowDocumentPropertiesButton";
            this.uxShowDocumentPropertiesButton.RightToLeftLayout = false;
            this.uxShowDocumentPropertiesButton.TabStop = false;
            this.uxShowDocumentPropertiesButton.Click += new System.EventHandler(this.ShowDocumentPropertiesButton_Click);
            // 
            // uxShowDocumentProperties
            // 
            resources.ApplyResources(this.uxShowDocumentProperties, "uxShowDocumentProperties");
            this.uxShowDocumentProperties.LookStupidLikeStandardLinkLabel = true;
            this.uxShowDocumentProperties.Name = "uxShowDocumentProperties";
            this.uxShowDocumentProperties.SpaceClicksLink = false;
            this.uxShowDocumentProperties.UseSystemPainting = true;
            this.uxShowDocumentProperties.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ShowDocumentProperties_LinkClicked);
            // 
            // uxDocumentProperties
            // 
            resources.ApplyResources(this.uxDocumentProperties, "uxDocumentProperties");
            this.uxDocumentProperties.Name = "uxDocumentProperties";
            this.uxDocumentProperties.ReadOnly = false;
            this.uxDocumentProperties.RightToLeftLayout = false;
            this.uxDocumentProperties.ShowZipOption = false;
            // 
            // uxFolderProperties
            // 
            resources.ApplyResources(this.uxFolderProperties, "uxFolderProperties");
            this.uxFolderProperties.Controls.Add(this.uxUseSubfolderDocuments);
            this.uxFolderProperties.Controls.Add(this.uxUseZipFile);
            this.uxFolderProperties.Controls.Add(this.uxOnlyIncludeContainer);
            this.uxFolderProperties.Controls.Add(this.uxIncludeDocumentsContainer);
            this.uxFolderProperties.Controls.Add(this.uxExcludeDocumentsContainer);
            this.uxFolderProperties.Name = "uxFolderProperties";
            this.uxFolderProperties.RightToLeftLayout = false;
            this.uxFolderProperties.TabStop = true;
            // 
            // uxUseSubfolderDocuments
            // 
            resources.ApplyResources(this.uxUseSubfolderDocuments, "uxUseSubfolderDocuments");
            this.uxUseSubfolderDocuments.AutoEllipsis = true;
            this.uxUseSubfolderDocuments.Name = "uxUseSubfolderDocuments";
            this.uxUseSubfolderDocuments.UseVisualStyleBackColor = true;
            // 
            // uxUseZipFile
            // 
            resources.ApplyResources(this.uxUseZipFile, "uxUseZipFile");
            this.uxUseZipFile.AutoEllipsis = true;
            this.uxUseZipFile.Name = "uxUseZipFile";
            this.uxUseZipFile.UseVisualStyleBackColor = true;
            // 
            // uxOnlyIncludeContainer
            // 
            resources.ApplyResources(this.uxOnlyIncludeContainer, "uxOnlyIncludeContainer");
            this.uxOnlyIncludeContainer.ArrangeByTabOrder = true;
            this.uxOnlyIncludeContainer.Controls.Add(this.uxIncludeTypes);
            this.uxOnlyIncludeContainer.Controls.Add(this.uxUseIncludeTypes);
            this.uxOnlyIncludeContainer.Name = "uxOnlyIncludeContainer";
            this.uxOnlyIncludeContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Left;
            // 
            // uxIncludeTypes
            // 
            resources.ApplyResources(this.uxIncludeTypes, "uxIncludeTypes");
            this.uxIncludeTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.uxIncludeTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxIncludeTypes.FormattingEnabled = true;
            this.uxIncludeTypes.Name = "uxIncludeTypes";
            // 
            // uxUseIncludeTypes
            // 
            resources.ApplyResources(this.uxUseIncludeTypes, "uxUseIncludeTypes");
            this.uxUseIncludeTypes.Name = "uxUseIncludeTypes";
            this.uxUseIncludeTypes.UseVisualStyleBackColor = true;
            this.uxUseIncludeTypes.CheckedChanged += new System.EventHandler(this.UseIncludeTypes_CheckedChanged);
            // 
            // uxIncludeDocumentsContainer
            // 
            resources.ApplyResources(this.uxIncludeDocumentsContainer, "uxIncludeDocumentsContainer");
            this.uxIncludeDocumentsContainer.ArrangeByTabOrder = true;
            this.uxIncludeDocumentsContainer.Controls.Add(this.uxIncludeFilter);
            this.uxIncludeDocumentsContainer.Controls.Add(this.uxUseIncludeFilter);
            this.uxIncludeDocumentsContainer.Name = "uxIncludeDocumentsContainer";
            this.uxIncludeDocumentsContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Left;
            // 
            // uxIncludeFilter
            // 
            resources.ApplyResources(this.uxIncludeFilter, "uxIncludeFilter");
            this.uxIncludeFilter.Name = "uxIncludeFilter";
            this.uxIncludeFilter.UseInternalContextMenu = true;
            // 
            // uxUseIncludeFilter
            // 
            resources.ApplyResources(this.uxUseIncludeFilter, "uxUseIncludeFilter");
            this.uxUseIncludeFilter.Name = "uxUseIncludeFilter";
            this.uxUseIncludeFilter.UseVisualStyleBackColor = true;
            this.uxUseIncludeFilter.CheckedChanged += new System.EventHandler(this.UseIncludeFilter_CheckedChanged);
            // 
            // uxExcludeDocumentsContainer
            // 
            resources.ApplyResources(this.uxExcludeDocumentsContainer, "uxExcludeDocumentsContainer");
            this.uxExcludeDocumentsContainer.Controls.Add(this.uxUseExcludeFilter);
            this.uxExcludeDocumentsContainer.Controls.Add(this.uxExcludeFilter);
            this.uxExcludeDocumentsContainer.Name = "uxExcludeDocumentsContainer";
            this.uxExcludeDocumentsContainer.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Left;
            // 
            // uxUseExcludeFilter
            // 
            resources.ApplyResources(this.uxUseExcludeFilter, "uxUseExcludeFilter");
            this.uxUseExcludeFilter.Name = "uxUseExcludeFilter";
            this.uxUseExcludeFilter.UseVisualStyleBackColor = true;
            this.uxUseExcludeFilter.CheckedChanged += new System.EventHandler(this.UseExcludeFilter_CheckedChanged);
            // 
            // uxExcludeFilter
            // 
            resources.ApplyResources(this.uxExcludeFilter, "uxExcludeFilter");
            this.uxExcludeFilter.Name = "uxExcludeFilter";
            this.uxExcludeFilter.UseInternalContextMenu = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxAttachContents);
            this.Controls.Add(this.uxAttachShortcut);
            this.Controls.Add(this.uxAttachContentsContainer);
            this.Name = "AttachedFolderPropertiesControl";
            this.uxAttachContentsContainer.ResumeLayout(false);
            this.uxFolderProperties.ResumeLayout(false);
            this.uxOnlyIncludeContainer.ResumeLayout(false);
            this.uxOnlyIncludeContainer.PerformLayout();
            this.uxIncludeDocumentsContainer.ResumeLayout(false);
            this.uxIncludeDocumentsContainer.PerformLayout();
            this.uxExcludeDocumentsContainer.ResumeLayout(false);
            this.uxExcludeDocumentsContainer.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton uxAttachContents;
        private System.Windows.Forms.RadioButton uxAttachShortcut;
        private Obnevio.Workflow.Activities.Email.UI.AttachedDocumentPropertiesControl uxDocumentProperties;
        private System.Windows.Forms.CheckBox uxUseSubfolderDocuments;
        private Obnevio.UI.RtlPanel uxAttachContentsContainer;
        private System.Windows.Forms.CheckBox uxUseIncludeTypes;
        private Obnevio.UI.LfWhiteComboBox uxIncludeTypes;
        private System.Windows.Forms.CheckBox uxUseZipFile;
        private System.Windows.Forms.CheckBox uxUseIncludeFilter;
        private System.Windows.Forms.CheckBox uxUseExcludeFilter;
        private Obnevio.UI.LfTextBox uxIncludeFilter;
        private Obnevio.UI.LfTextBox uxExcludeFilter;
        private Obnevio.UI.LfLinkLabel uxShowDocumentProperties;
        private Obnevio.UI.FlatButton uxShowDocumentPropertiesButton;
        private Obnevio.UI.RtlPanel uxFolderProperties;
        private Obnevio.UI.FlowPanel uxOnlyIncludeContainer;
        private Obnevio.UI.FlowPanel uxIncludeDocumentsContainer;
        private Obnevio.UI.FlowPanel uxExcludeDocumentsContainer;
    }
}
