/*
 * Edits how a folder is attached to an email: either as a shortcut or as copies of its documents,
 * optionally narrowed by document type, include and exclude filters, subfolders and zipping. Load
 * copies an ExportedEntryOptions into the controls and Save writes them back. Each calls the base
 * class first and the nested uxDocumentProperties control last on the same object, so the nested
 * control's writes come after this control's. The CheckedChanged handlers keep each filter input
 * enabled only while its checkbox is checked. The link and the button both toggle the nested
 * document properties panel and resize this control to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.ComponentModel;
using Resources = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>
    /// Summary description for AttachFolderPropertiesControl.
    /// </summary>
    public partial class AttachedFolderPropertiesControl : AttachedEntryPropertiesControl
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public AttachedFolderPropertiesControl()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            // The combo holds exactly these two Display<DocumentExportType> items; Save casts
            // SelectedItem to that type and Load matches stored values against their Value.
            this.uxIncludeTypes.Items.Clear();
            this.uxIncludeTypes.Items.Add(
                new Display<DocumentExportType>(
                    DocumentExportType.Obnevio,
                    Obnevio.Workflow.Resources.EmailAttachmentDocumentType_Obnevio));
            this.uxIncludeTypes.Items.Add(
                new Display<DocumentExportType>(
                    DocumentExportType.Electronic,
                    Obnevio.Workflow.Resources.EmailAttachmentDocumentType_Electronic));

            // Selecting the first item keeps SelectedItem non-null, so the cast in Save has an
            // item even when Load finds no match.
            this.uxIncludeTypes.SelectedIndex = 0;

            // Flips the document properties panel from the visibility the designer left it in,
            // updating the button image, the link text and this control's height together.
            this.ToggleDocumentPropertiesVisibility();

            this.uxDocumentProperties.ShowZipOption = false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the activity proxy; could be null.
        /// </summary>
        [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public override Obnevio.Workflow.ComponentModel.IActivityProxyEx ActivityProxy
        {
            get { return base.ActivityProxy; }
            set
            {
                base.ActivityProxy = value;

                // The check keeps the setter from failing if it runs while the nested control is
                // still unassigned; otherwise the nested control always receives the same proxy.
                if ( this.uxDocumentProperties != null )
                    this.uxDocumentProperties.ActivityProxy = value;
            }
        }
        #endregion

        #region Methods

        internal override void Save( ExportedEntryOptions properties )
        {
            base.Save( properties );

            // The shortcut choice is read once and reused for ZipFolder below. Zipping only
            // applies when documents are copied, so ZipFolder is saved as false whenever the
            // shortcut option is chosen, even if the zip checkbox is still checked.
            bool shortcutSelected = uxAttachShortcut.Checked;
            if ( uxAttachShortcut.Checked )
                properties.FolderExportOption = FolderExportStyle.FolderShortcut;
            else
                properties.FolderExportOption = FolderExportStyle.CopyDocuments;

            properties.UseDocumentTypeFilter = this.uxUseIncludeTypes.Checked;
            // The type is written even when the type filter is off, so the last chosen type
            // survives a save and load.
            properties.DocumentTypeFilter = ((Display<DocumentExportType>)this.uxIncludeTypes.SelectedItem).Value;

            properties.IncludeSubfolders = this.uxUseSubfolderDocuments.Checked;
            properties.ZipFolder = this.uxUseZipFile.Checked && !shortcutSelected;

            properties.UseIncludeFilter = this.uxUseIncludeFilter.Checked;
            // Filter text is kept whether or not its checkbox is checked; the Use flags decide
            // whether the text applies.
            properties.IncludeFilter = this.uxIncludeFilter.Text;

            properties.UseExcludeFilter = this.uxUseExcludeFilter.Checked;
            properties.ExcludeFilter = this.uxExcludeFilter.Text;

            // This runs after this control's own assignments to the same object, so anything the
            // nested control writes to a shared property wins.
            this.uxDocumentProperties.Save( properties );
        }

        internal override void Load( ExportedEntryOptions properties )
        {
            base.Load( properties );

            // select the option according to what's stored for the FolderExportOption property

            if ( properties.FolderExportOption == FolderExportStyle.FolderShortcut )
                this.uxAttachShortcut.Checked = true;
            else
                this.uxAttachContents.Checked = true;

            this.uxUseIncludeTypes.Checked = properties.UseDocumentTypeFilter;
            // If no item's Value equals the stored filter, the loop ends without a match and the
            // current selection (the first item after construction) stays.
            foreach ( Display<DocumentExportType> item in this.uxIncludeTypes.Items )
                if ( properties.DocumentTypeFilter == item.Value )
                {
                    this.uxIncludeTypes.SelectedItem = item;
                    break;
                }

            this.uxUseSubfolderDocuments.Checked = properties.IncludeSubfolders;
            // ZipFolder is restored exactly as stored, even when the shortcut option is selected;
            // Save clears it again in that case.
            this.uxUseZipFile.Checked = properties.ZipFolder;

            this.uxUseIncludeFilter.Checked = properties.UseIncludeFilter;
            this.uxIncludeFilter.Text = properties.IncludeFilter;

            this.uxUseExcludeFilter.Checked = properties.UseExcludeFilter;
            this.uxExcludeFilter.Text = properties.ExcludeFilter;

            this.uxDocumentProperties.Load( properties );
        }

        #region Event Handlers

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( this.components != null ) )
            {
                this.components.Dispose();
            }

            // Call Dispose on your base class.
            base.Dispose( disposing );
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            // Read-only disables the radio buttons and the folder panel outright, but passes the
            // flag on to the nested control so that control decides how to lock itself.
            this.uxAttachShortcut.Enabled = !this.ReadOnly;
            this.uxAttachContents.Enabled = !this.ReadOnly;

            this.uxFolderProperties.Enabled = !this.ReadOnly;
            this.uxDocumentProperties.ReadOnly = this.ReadOnly;
        }

        protected override void InitializeToolTips( Obnevio.UI.ToolTip toolTip )
        {
            base.InitializeToolTips( toolTip );

            // The tooltips go on the checkboxes that turn the filters on, not on the filter text
            // boxes.
            toolTip.SetToolTip( this.uxUseExcludeFilter, Resources.EmailAttachment_ToolTip_ExcludeFilter );
            toolTip.SetToolTip( this.uxUseIncludeFilter, Resources.EmailAttachment_ToolTip_IncludeFilter );
        }
        #endregion

        #endregion

        #region UI EventHandlers

        private void AttachContents_CheckedChanged( object sender, EventArgs e )
        {
            // Checking either radio button unchecks the other, and this handler also fires on that
            // uncheck, so the container is enabled exactly while the contents option is chosen.
            this.uxAttachContentsContainer.Enabled = this.uxAttachContents.Checked;
        }

        private void UseIncludeTypes_CheckedChanged( object sender, EventArgs e )
        {
            // This fires only when Checked actually changes, so until then the combo keeps the
            // enabled state from the designer resources.
            this.uxIncludeTypes.Enabled = this.uxUseIncludeTypes.Checked;
        }

        private void UseIncludeFilter_CheckedChanged( object sender, EventArgs e )
        {
            this.uxIncludeFilter.Enabled = this.uxUseIncludeFilter.Checked;
        }

        private void UseExcludeFilter_CheckedChanged( object sender, EventArgs e )
        {
            this.uxExcludeFilter.Enabled = this.uxUseExcludeFilter.Checked;
        }

        private void ShowDocumentPropertiesButton_Click( object sender, EventArgs e )
        {
            this.ToggleDocumentPropertiesVisibility();
        }

        private void ShowDocumentProperties_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
        {
            this.ToggleDocumentPropertiesVisibility();
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Toggles the visibility of the document properties
        /// </summary>
        private void ToggleDocumentPropertiesVisibility()
        {
            // The new state is the inverse of the panel's current Visible value, so each call
            // flips it. For example, with the panel visible and 120 pixels tall, a call hides it,
            // shows PlusBox and the show text, and shrinks this control by 120.
            bool showDocumentProperties = !this.uxDocumentProperties.Visible;

            if ( this.uxShowDocumentPropertiesButton.Image != null )
            {
                this.uxShowDocumentPropertiesButton.Image.Dispose();
                this.uxShowDocumentPropertiesButton.Image = null;
            }

            this.uxShowDocumentPropertiesButton.Image =
                showDocumentProperties ? global::Obnevio.Workflow.Resources.MinusBox : global::Obnevio.Workflow.Resources.PlusBox;
            this.uxShowDocumentProperties.Text =
                showDocumentProperties ? Resources.HideDocumentProperties : Resources.ShowDocumentProperties;
            this.uxDocumentProperties.Visible = showDocumentProperties;
            // Height changes by the nested control's own height, so two toggles return to the
            // starting height as long as that height does not change in between.
            this.Height += showDocumentProperties ? this.uxDocumentProperties.Height : -this.uxDocumentProperties.Height;
        }
        #endregion

    }
}
