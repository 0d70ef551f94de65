/*
 * Edits the collection-wide attachment options: a per-entry size limit with optional shortcut
 * replacement, notifications, zipping, and handling of entries without content. AttachmentOptions
 * builds a new ExportedEntryCollectionOptions from the controls on every get, and on set copies a
 * non-null value into them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>
    /// Summary description for AttachmentPropertiesControl.
    /// </summary>
    public partial class AttachmentPropertiesControl : Obnevio.UI.RtlUserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public AttachmentPropertiesControl()
        {
            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();
        }
        #endregion

        #region Properties

        [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public ExportedEntryCollectionOptions AttachmentOptions
        {
            get
            {
                ExportedEntryCollectionOptions options = new ExportedEntryCollectionOptions();
                // The spin box counts units of 1024 bytes. The default 10000 becomes 10,240,000
                // and the maximum 16000 becomes 16,384,000, which is within int range. The cast
                // applies to the spin value before the multiplication.
                options.EntrySizeLimit = ((int) this.uxSizeLimit.Value * 1024);
                options.LimitEntrySize = this.uxUseSizeLimit.Checked;
                options.ReplaceBigEntriesWithShortcut = this.uxUseShortcut.Checked;
                options.NotifyForEntriesFiles = this.uxUseNotify.Checked;
                options.UseZipFile = this.uxUseZipFile.Checked;
                options.NotifyForNoContentEntries = this.uxListNoContentDocs.Checked;
                options.AttachShortcutForNoContentEntries = this.uxAttachNoContentShortcut.Checked;
                return options;
            }

            set
            {
                // A null value is ignored and leaves every control unchanged.
                if ( value != null )
                {
                    // Integer division truncates, so a stored limit of 10,240,500 shows as 10000
                    // and reads back as 10,240,000. A quotient outside the spin box's range makes
                    // NumericUpDown throw ArgumentOutOfRangeException.
                    this.uxSizeLimit.Value = value.EntrySizeLimit / 1024;
                    this.uxUseSizeLimit.Checked = value.LimitEntrySize;
                    this.uxUseShortcut.Checked = value.ReplaceBigEntriesWithShortcut;
                    this.uxUseNotify.Checked = value.NotifyForEntriesFiles;
                    this.uxUseZipFile.Checked = value.UseZipFile;
                    this.uxListNoContentDocs.Checked = value.NotifyForNoContentEntries;
                    this.uxAttachNoContentShortcut.Checked = value.AttachShortcutForNoContentEntries;
                }
            }
        }

        #endregion

        #region Privates

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer's component container only on explicit disposal, before the
            // base class releases the control itself.
            if ( disposing && ( this.components != null ) )
            {
                this.components.Dispose();
            }

            // Call Dispose on your base class.
            base.Dispose( disposing );
        }
        #endregion

        #region UI Event Handlers

        private void UseSizeLimit_CheckedChanged( object sender, EventArgs e )
        {
            // The limit box is enabled only while its checkbox is checked. This runs on every
            // change of Checked, including changes made by the AttachmentOptions setter.
            this.uxSizeLimit.Enabled = ( this.uxUseSizeLimit.Checked );
        }
        #endregion
    }
}
