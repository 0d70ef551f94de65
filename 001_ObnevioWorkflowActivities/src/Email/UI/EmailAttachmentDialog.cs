/*
 * Edits a single e-mail attachment, which is either a repository entry (document or folder) taken
 * from an activity's output or a file taken from workflow file data with a name and a zip option.
 * The Context setter sets up the file name tokens and the activity tree. The Attachment setter
 * loads an existing proxy into the controls, and the getter builds a new proxy from them. The
 * options object is kept in a field between those calls, and the nested properties dialog can
 * replace it. The OK button is re-evaluated whenever the binding, the file name text or the
 * attachment type changes.
 */
#region Using Directives

using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.ComponentModel;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

#endregion Using Directives

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>
    /// Provides an editor interface for users to add or edit
    /// email attachments.
    /// </summary>
    [HelpTopic("E-mail Attachment")]
    public partial class EmailAttachmentDialog : Obnevio.UI.AbstractDialogForm
    {
        #region Variables and Constants

        /// <summary>
        /// Set through Context and handed on to the nested properties dialog; token and binding
        /// setup do nothing while it is null or its Instance is not an IActivityProxyEx.
        /// </summary>
        private ITypeDescriptorContext context;
        /// <summary>
        /// Options used by both attachment types; loaded by the Attachment setter, replaced when
        /// the properties dialog returns OK, and created on demand by the getter.
        /// </summary>
        private Workflow.Activities.DownloadEntry.ExportedEntryOptions properties;
        /// <summary>
        /// Only filled from a loaded attachment whose DisplayNameHasBeenSet is true, and only
        /// copied back in Entry mode when it is not empty.
        /// </summary>
        private string displayName;

        #endregion Variables and Constants

        #region Form Initialization and Unloading

        /// <summary>
        /// Initializes a new instance of the EmailAttachmentDialog class.
        /// </summary>
        public EmailAttachmentDialog()
        {
            // Must run first, because every later line uses controls created there.
            InitializeComponent();
            uxShowDocumentOptions.TabStop = true;
            uxShowFolderOptions.TabStop = true;
            uxActivityBindingControl.NoBindingsText = ActivityWarnings.NoBindingsForAttachments; //set the instructions that appear if there are no activity bindings

            // Listens to the inner text box, so each keystroke revalidates the name and refreshes
            // the OK button.
            uxFileName.TextBox.TextChanged += new EventHandler(HandleFileNameTextChanged);

            //add attachment types to Combobox
            foreach (AttachmentType type in System.Enum.GetValues(typeof(AttachmentType)))
            {
                // Enum.GetValues returns values in ascending value order; the Attachment setter
                // selects index 0 for Entry and index 1 otherwise, so it depends on this order.
                uxAttachmentType.Items.Add(type);
            }

            // Raises SelectedIndexChanged, so HandleNewTypeSelected shows the matching panel and
            // instructions; context is still null here, so no activity tree is built yet.
            uxAttachmentType.SelectedIndex = 0;

            LfHelpProvider.RegisterControl(this);
        }

        /// <summary>
        /// Releases the resources used by the EmailAttachmentDialog object.
        /// </summary>
        /// <param name="disposing">Setting to free both managed
        /// and unmanaged resources, or only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Runs whether or not disposing is true, before the base class releases the form.
            LfHelpProvider.UnregisterControl(this);

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                context = null;
                properties = null;
            }
            base.Dispose(disposing);
        }

        #endregion Form Initialization and Unloading

        #region Properties

        /// <summary>
        /// The ITypeDescriptorContext context from the Dynamic Properties
        /// Control. This is used to set the available Activities for
        /// binding.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context
        {
            get { return context; }
            set
            {
                // Assigning the same context again skips rebuilding the token menu and the
                // activity tree.
                if (context != value)
                {
                    context = value;
                    SetProxyTokens();
                    SetActivityBinding();
                }
            }
        }

        private AttachmentType SelectedAttachmentType
        {
            get
            {
                // Falls back to Entry when no item is selected.
                return uxAttachmentType.SelectedItem != null ? (AttachmentType)uxAttachmentType.SelectedItem : AttachmentType.Entry;
            }
        }

        /// <summary>
        /// Gets or sets an <see cref="ExportedEntryProxy"/> that represents the selected attachment.
        /// </summary>
        /// <returns>An updated <see cref="ExportedEntryProxy"/> containing all configuration options.</returns>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ExportedEntryProxy Attachment
        {
            get
            {
                // A new proxy is built on each read, from the current state of the controls.
                var attachment = new ExportedEntryProxy();

                //Get properties on bindings tab
                if (uxActivityBindingControl.BindingActivity == null || uxActivityBindingControl.BindingProperty == null)
                {
                    attachment.Entry = null;
                }
                else
                {
                    attachment.Entry = new ActivityBindingProxy();
                    attachment.Entry.BoundActivityProxy = uxActivityBindingControl.BindingActivity;
                    attachment.Entry.BoundProperty = uxActivityBindingControl.BindingProperty;
                }

                //get properties on whichever tab is active
                if (SelectedAttachmentType == AttachmentType.Entry)
                {
                    attachment.TypeOfAttachment = AttachmentType.Entry;
                    // If neither radio button is checked, Type keeps the new proxy's default
                    // value.
                    if (uxEntryIsDocument.Checked)
                    {
                        attachment.Type = Obnevio.Connection.Lfso.LFEntryType.Document;
                    }
                    else if (uxEntryIsFolder.Checked)
                    {
                        attachment.Type = Obnevio.Connection.Lfso.LFEntryType.Folder;
                    }

                    // Creating the options here means Options is not null on the result in either
                    // branch.
                    if (properties == null)
                    {
                        properties = new Workflow.Activities.DownloadEntry.ExportedEntryOptions();
                    }
                    attachment.Options = properties;

                    if (!string.IsNullOrEmpty(displayName))
                    {
                        attachment.DisplayName = displayName;
                    }
                }
                else if (SelectedAttachmentType == AttachmentType.File)
                {
                    attachment.TypeOfAttachment = AttachmentType.File;
                    if (properties == null)
                    {
                        properties = new Workflow.Activities.DownloadEntry.ExportedEntryOptions();
                    }
                    attachment.Options = properties;
                    // Only File mode writes the name and zip flag into the options; Entry mode
                    // leaves them as the properties dialog set them.
                    attachment.Options.Name = uxFileName.TextBox.Text;
                    attachment.Options.ZipDocument = uxCreateZipFile.Checked;
                }

                return attachment;
            }
            set
            {
                // A null value is ignored and the controls keep their current state.
                if (value != null)
                {
                    // The options are taken before the type is switched, so any handler that runs
                    // afterwards already sees them.
                    properties = value.Options;
                    if (value.TypeOfAttachment == AttachmentType.Entry)
                    {
                        // When the index changes, HandleNewTypeSelected rebuilds the activity tree
                        // for the new type before SetBinding below applies the saved binding.
                        uxAttachmentType.SelectedIndex = 0;
                        // Shortcuts use the same radio button as their targets, so a loaded
                        // DocumentShortcut is read back by the getter as Document.
                        if (value.Type == Obnevio.Connection.Lfso.LFEntryType.Document || value.Type == Obnevio.Connection.Lfso.LFEntryType.DocumentShortcut)
                        {
                            uxEntryIsDocument.Checked = true;
                        }
                        else if (value.Type == Obnevio.Connection.Lfso.LFEntryType.Folder || value.Type == Obnevio.Connection.Lfso.LFEntryType.FolderShortcut)
                        {
                            uxEntryIsFolder.Checked = true;
                        }
                        // When the flag is false, the previously stored display name is kept.
                        if (value.DisplayNameHasBeenSet)
                        {
                            displayName = value.DisplayName;
                        }
                        uxActivityBindingControl.SetBinding(value.Entry);
                    }
                    else
                    {
                        // Any value other than Entry is shown as the File type, and its name and
                        // zip flag are read from value.Options.
                        uxAttachmentType.SelectedIndex = 1;
                        uxFileName.TextBox.Text = value.Options.Name;
                        uxCreateZipFile.Checked = value.Options.ZipDocument;
                        uxActivityBindingControl.SetBinding(value.Entry);
                    }
                }
            }
        }

        #endregion Properties

        #region Control Events

        protected override void OnReadOnlyChanged()
        {
            // In read-only mode OK is hidden and Cancel becomes Close, so the dialog can only be
            // dismissed.
            uxOK.Visible = !(ReadOnly);
            uxCancel.Text = ReadOnly ? Workflow.CommonWorkflowSR.Buttons.CloseButton : Workflow.CommonWorkflowSR.Buttons.CancelButton;
            uxActivityBindingControl.ReadOnly = ReadOnly;
            uxEntryIsDocument.Enabled = !(ReadOnly);
            uxEntryIsFolder.Enabled = !(ReadOnly);
            uxFilePropertiesPanel.Enabled = !(ReadOnly);
            uxAttachmentType.Enabled = !ReadOnly;

            base.OnReadOnlyChanged();
        }

        private void UpdateOKButton()
        {
            AttachmentType type = (AttachmentType)(uxAttachmentType.SelectedItem);
            // Entry mode needs only a valid binding, while File mode also needs a valid name; for
            // example, the name "a|b.txt" contains an invalid character, which keeps OK disabled.
            uxOK.Enabled = uxActivityBindingControl.IsValidBindingSelected && (type == AttachmentType.Entry || (type == AttachmentType.File && ValidateFileName()));
        }

        private void uxActivityBindingControl_ActivitySelectedChanged(object sender, EventArgs e)
        {
            UpdateOKButton();
        }

        private void uxEntryIsDocument_CheckedChanged(object sender, EventArgs e)
        {
            // Each options link is enabled only while its own radio button is checked.
            uxShowDocumentOptions.Enabled = uxEntryIsDocument.Checked;
        }

        private void uxEntryIsFolder_CheckedChanged(object sender, EventArgs e)
        {
            uxShowFolderOptions.Enabled = uxEntryIsFolder.Checked;
        }

        private void uxShowDocumentOptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPropertiesDialog(Obnevio.Connection.Lfso.LFEntryType.Document);
        }

        private void uxShowFolderOptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPropertiesDialog(Obnevio.Connection.Lfso.LFEntryType.Folder);
        }

        private void uxShowDocumentShortcutOptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPropertiesDialog(Obnevio.Connection.Lfso.LFEntryType.DocumentShortcut);
        }

        private void uxShowFolderShortcutOptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowPropertiesDialog(Obnevio.Connection.Lfso.LFEntryType.FolderShortcut);
        }

        // Show/hide the help icons when contents are valid (i.e. tokenized) or not
        private void HandleFileNameTextChanged(object sender, EventArgs e)
        {
            UpdateFileNameValidationIconVisibility();
            UpdateOKButton();
        }

        // Show/hide the help icons when contents are valid (i.e. tokenized) or not
        private void UpdateFileNameValidationIconVisibility()
        {
            AttachmentType type = (AttachmentType)(uxAttachmentType.SelectedItem);
            // The warning icon appears only in File mode and only for a name that fails
            // validation.
            uxFileNameValidation.Visible = type == AttachmentType.File && !ValidateFileName();
        }

        /// <summary>
        /// Returns whether a value is a valid file name after tokens are replaced,
        /// setting the error message if invalid and not tokenized.
        /// </summary>
        private bool ValidateFileName()
        {
            string value = uxFileName.TextBox.Text;
            // Cleared first so that an earlier error message does not remain after the name
            // becomes valid.
            uxFileNameValidation.ErrorMessage = null;
            // Empty and tokenized names pass here, because a tokenized name can only be checked
            // after its tokens are replaced.
            if (string.IsNullOrEmpty(value) || TokenParser.HasTokens(value))
            {
                return true;
            }
            else if (value.LastIndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                uxFileNameValidation.ErrorMessage = ActivityWarnings.Validation_FileNameInvalidCharacters;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the properties dialog to edit the document/folder
        /// attachment properties.
        /// </summary>
        private void ShowPropertiesDialog(Obnevio.Connection.Lfso.LFEntryType type)
        {
            // The nested dialog receives the current options, context and read-only state; the
            // options are replaced only when it returns OK, so Cancel keeps the earlier values.
            using (AttachedEntryPropertiesDialog dlg = new AttachedEntryPropertiesDialog(type))
            {
                dlg.Text = string.Format(Workflow.Resources.EmailAttachment_PropertiesDialogTitleFormat, this.Text);
                dlg.Type = type;
                dlg.Properties = properties;
                dlg.Context = context;
                dlg.ReadOnly = ReadOnly;
                // Folder gets the folder help topic; every other type, shortcuts included, gets
                // the document topic.
                dlg.HelpTopic = (type == Obnevio.Connection.Lfso.LFEntryType.Folder) ? "Folder Attachment Properties" : "Document Attachment Properties";

                if (dlg.ShowDialogRtl(this) == System.Windows.Forms.DialogResult.OK)
                {
                    properties = dlg.Properties;
                }
            }
        }

        private void HandleNewTypeSelected(object sender, EventArgs e)
        {
            AttachmentType selectedType = (AttachmentType)(uxAttachmentType.SelectedItem);

            uxFilePropertiesPanel.Visible = selectedType == AttachmentType.File;
            uxEntryPropertiesPanel.Visible = selectedType == AttachmentType.Entry;
            // The trailing colon is appended to whichever resource string is chosen for the
            // current type.
            uxFileTabInstructions.Text = $"{(selectedType == AttachmentType.File ? Workflow.Resources.NewAttachment_SelectFile : Workflow.Resources.NewAttachment_SelectEntry)}:";
            // The tree is rebuilt because each type binds to a different data type, so the current
            // binding and the OK state can both change.
            SetActivityBinding();
            UpdateOKButton();
        }

        private void SetActivityBinding()
        {
            if (context != null && context.Instance is IActivityProxyEx)
            {
                AttachmentType type = uxAttachmentType.SelectedItem != null ? (AttachmentType)(uxAttachmentType.SelectedItem) : AttachmentType.Entry;
                // File mode offers only WorkflowFileData outputs, and Entry mode offers only
                // EntryInformation82 outputs.
                System.Type[] types = (type == AttachmentType.File) ? new System.Type[] { typeof(WorkflowFileData) } : new System.Type[] { typeof(EntryInformation82) };
                uxActivityBindingControl.InitActivitiesTree((IActivityProxyEx)context.Instance, types);
            }
        }

        private void SetProxyTokens()
        {
            if (context != null && context.Instance is IActivityProxyEx)
            {
                // Only the file name box gets tokens, restricted to general and workflow-typed
                // token kinds.
                uxFileName.SetProxyTokens(context.Instance as IActivityProxyEx, TokenMetaTypes.GeneralTokenMask, TokenMetaTypes.WorkflowTypedToken);
            }
        }

        #endregion Control Events
    }
}
