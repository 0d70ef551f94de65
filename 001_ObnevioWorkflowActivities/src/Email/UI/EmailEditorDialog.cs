/*
 * Runs a modal Windows Forms dialog that edits an Email: the constructor wires the address,
 * subject and body token controls to the activity proxy in context.Instance and to the address
 * directories, EditedEmail copies a message into those controls, and btnOK_Click copies the
 * controls back. Token-editor and token-customization requests from the child controls are
 * re-raised as this dialog's ShowTokenEditor and CustomizeTokens events, so a host can replace the
 * editor or adjust the token lists. A shared hasChanged flag is set by typing, priority,
 * attachment and advanced-setting edits and cleared after EditedEmail loads a message;
 * OnFormClosing reads it to decide whether to ask about unsaved changes. A timer keeps the toolbar
 * in step with the body's edit state, and UpdateLayout moves the toolbar and body when the
 * attachment row is shown or hidden. A separate advanced-settings dialog reads and writes sender,
 * reply-to, server and attachment options on the same Email.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net.Mail;
using System.Windows.Forms;

using Obnevio.Project;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.UI;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.Email.UI
{
    /// <summary>
    /// Callers set EditedEmail (or let Load create an empty one), show the dialog modally and read
    /// EditedEmail back after OK; token events from the child controls surface on this form.
    /// </summary>
    internal class EmailEditorDialog : Form, ITokenEditorHost, ISuggestBoxContainer
    {
        #region Class Data
        /// <summary>
        /// Taken from the resource-applied Text right after InitializeComponent and later used as
        /// the String.Format pattern in UpdateFormTitle, with the subject as argument 0.
        /// </summary>
        private string defaultWindowText;
        /// <summary>
        /// Null or empty makes DefaultEmailSubject fall back to the resource string.
        /// </summary>
        private string defaultEmailSubject;
        /// <summary>
        /// Priority buttons and ShowAdvancedSettings write to this Email immediately, while
        /// addresses, subject, body and attachments reach it only through btnOK_Click.
        /// </summary>
        private Email editedEmail;
        /// <summary>
        /// Copied to uxAdvanced.Visible only in the Load handler, so DisplayAdvancedButton must be
        /// set before the form is shown.
        /// </summary>
        private bool displayAdvancedSettings = true;
        /// <summary>
        /// Receives a copy of the body text in btnOK_Click and is disposed in Dispose.
        /// </summary>
        private RichTextBox tempTextBox = new RichTextBox();
        /// <summary>
        /// Required by the constructor; its Instance is cast to IActivityProxyEx for token lookup
        /// and tested against IConnectionProfile.
        /// </summary>
        private ITypeDescriptorContext context;
        private IServiceProvider provider;
        private IConnectionProfile connectionProfile;
        /// <summary>
        /// Topic passed to LfHelpProvider.ShowHelp for both F1 and the Help button.
        /// </summary>
        private string helpTopic = "Configure E-Mail";
        /// <summary>
        /// The directories given to all three address boxes and to EmailAddressBrowser; cleared and
        /// set to null in Dispose.
        /// </summary>
        private List<TrusteeDirectory> userProviders;
        private bool readOnly;
        private bool showAttachments = true;
        private bool allowAttachments = true;
        /// <summary>
        /// Read only by OnFormClosing; EditedEmail resets it after filling the controls, because
        /// filling them raises TextChanged.
        /// </summary>
        private bool hasChanged;
        /// <summary>
        /// Set only by the Cancel button so OnFormClosing skips the prompt; Escape and the window
        /// close box leave it false.
        /// </summary>
        private bool cancelButtonClicked;
        /// <summary>
        /// Added to Controls hidden in the constructor; its ImageList is released in Dispose.
        /// </summary>
        private SuggestBox tokenSuggestionBox = new SuggestBox();
        #endregion

        #region Constructor
        /// <summary>
        /// Passes null directories, so the list comes from ActivityActions.GetTrusteeDirectories().
        /// </summary>
        public EmailEditorDialog(ITypeDescriptorContext context, IServiceProvider provider)
            : this(context, provider, null)
        {
        }

        /// <summary>
        /// No customize handler, token filter or filter state.
        /// </summary>
        public EmailEditorDialog(ITypeDescriptorContext context, IServiceProvider provider, IEnumerable<TrusteeDirectory> userProviders)
            : this(context, provider, userProviders, null, null, null)
        {
        }

        /// <summary>
        /// InitializeComponent must run first because every ux control used below is created there.
        /// context.Instance is cast directly to IActivityProxyEx for each SetProxyTokens call, so
        /// an instance of another type throws InvalidCastException, while a null Instance passes
        /// through as null.
        /// </summary>
        public EmailEditorDialog(ITypeDescriptorContext context, IServiceProvider provider, IEnumerable<TrusteeDirectory> userProviders, EventHandler<CustomizeTokensArgs> customizeTokensHandler, Func<Token, Object, Boolean> tokenFilter, Object tokenFilterUserState)
        {
            if (context == null) { throw (new ArgumentNullException("context")); }
            InitializeComponent();

            // HandleCustomizeControlTokens, wired below, raises CustomizeTokens, so this handler
            // receives every child control's token-customization request.
            if (customizeTokensHandler != null) { CustomizeTokens += customizeTokensHandler; }

            // set up the list of address providers
            if (userProviders != null)
            {
                // The sequence is copied into a new list, so later changes to the caller's
                // collection are not seen here.
                this.userProviders = new List<TrusteeDirectory>(userProviders);
            }
            else
            {
                this.userProviders = new List<TrusteeDirectory>(ActivityActions.GetTrusteeDirectories());
            }
            if (this.userProviders != null)
            {
                uxToAddresses.SetProviders(this.userProviders, false);
                uxCCAddresses.SetProviders(this.userProviders, false);
                uxBCCAddresses.SetProviders(this.userProviders, false);
            }
            // Caps typed body text at 50000 characters; ShowAdvancedSettings later clamps the
            // caret against TextBox.MaxLength after CheckBodySize has run.
            uxBody.TextBox.MaxLength = 50000;
            // The window title is refreshed when the subject loses focus, not on each keystroke.
            uxSubject.LostFocus += new EventHandler(tbSubject_LostFocus);

            defaultWindowText = this.Text;

            this.context = context;
            this.provider = provider;

            if (this.context.Instance != null)
            {
                // The as cast leaves connectionProfile null when Instance is not an
                // IConnectionProfile.
                connectionProfile = this.context.Instance as IConnectionProfile;
            }

            uxAttachments.Context = this.context;
            // The attachments control's options request opens the same advanced dialog as
            // uxAdvanced, and any attachment change marks the dialog dirty.
            uxAttachments.ShowGlobalOptions += new EventHandler(uxAttachments_ShowGlobalOptions);
            uxAttachments.AttachmentsChanged += new EventHandler(uxAttachments_AttachmentsChanged);

            // All five token controls share one handler that rewraps the request as
            // CustomizeTokensArgs.
            uxToAddresses.CustomizeTokens += HandleCustomizeControlTokens;
            uxCCAddresses.CustomizeTokens += HandleCustomizeControlTokens;
            uxBCCAddresses.CustomizeTokens += HandleCustomizeControlTokens;
            uxSubject.CustomizeTokens += HandleCustomizeControlTokens;
            uxBody.CustomizeTokens += HandleCustomizeControlTokens;
            // Only the three address boxes and the subject route their token-dialog request here;
            // the body's token editing goes through the uxTokens toolbar button instead.
            uxToAddresses.ShowTokenDialogEvent += HandleShowTokenEditorFromAddresses;
            uxCCAddresses.ShowTokenDialogEvent += HandleShowTokenEditorFromAddresses;
            uxBCCAddresses.ShowTokenDialogEvent += HandleShowTokenEditorFromAddresses;
            uxSubject.ShowTokenDialogEvent += HandleShowTokenEditorFromAddresses;
            // Typing in any field sets hasChanged; uxToAddresses also has a control-level
            // TextChanged handler from InitializeComponent that sets the same flag.
            uxToAddresses.TextBox.TextChanged += new EventHandler(TextBox_TextChanged);
            uxCCAddresses.TextBox.TextChanged += new EventHandler(TextBox_TextChanged);
            uxBCCAddresses.TextBox.TextChanged += new EventHandler(TextBox_TextChanged);
            uxSubject.TextBox.TextChanged += new EventHandler(TextBox_TextChanged);
            uxBody.TextBox.TextChanged += new EventHandler(TextBox_TextChanged);

            // Address boxes accept Value and Array token meta types; subject and body use the
            // shorter overload with only the filter and its state.
            uxToAddresses.SetProxyTokens((IActivityProxyEx)context.Instance, false, TokenMetaTypes.Value, TokenMetaTypes.Array, tokenFilter, tokenFilterUserState);
            uxCCAddresses.SetProxyTokens((IActivityProxyEx)context.Instance, false, TokenMetaTypes.Value, TokenMetaTypes.Array, tokenFilter, tokenFilterUserState);
            uxBCCAddresses.SetProxyTokens((IActivityProxyEx)context.Instance, false, TokenMetaTypes.Value, TokenMetaTypes.Array, tokenFilter, tokenFilterUserState);
            uxSubject.SetProxyTokens((IActivityProxyEx)context.Instance, tokenFilter, tokenFilterUserState);
            uxBody.SetProxyTokens((IActivityProxyEx)context.Instance, tokenFilter, tokenFilterUserState);

            // Each Icon is built at 16x16 from the resource, converted to a bitmap for the
            // toolstrip and then disposed; the bitmap stays on the button.
            using (Icon cutIcon = new Icon(Resources.Cut, 16, 16))
            {
                uxCut.Image = cutIcon.ToBitmap();
            }
            using (Icon copyIcon = new Icon(Resources.Copy, 16, 16))
            {
                uxCopy.Image = copyIcon.ToBitmap();
            }
            using (Icon pasteIcon = new Icon(Resources.Paste, 16, 16))
            {
                uxPaste.Image = pasteIcon.ToBitmap();
            }
            using (Icon undoIcon = new Icon(Resources.Undo, 16, 16))
            {
                uxUndo.Image = undoIcon.ToBitmap();
            }
            using (Icon redoIcon = new Icon(Resources.Redo, 16, 16))
            {
                uxRedo.Image = redoIcon.ToBitmap();
            }
            using (Icon high = new Icon(Resources.HighPriority, 16, 16))
            {
                uxHighPriority.Image = high.ToBitmap();
            }
            using (Icon low = new Icon(Resources.LowPriority, 16, 16))
            {
                uxLowPriority.Image = low.ToBitmap();
            }
            using (Icon token = new Icon(Resources.Token, 16, 16))
            {
                uxTokens.Image = token.ToBitmap();
            }
            uxToolstrip.Renderer = new WorkflowToolStripRenderer() { RoundedEdges = false };
            // showAttachments starts true, so this assignment changes it and runs UpdateLayout,
            // collapsing the attachment row until EditedEmail brings attachments or the user adds
            // one.
            ShowAttachments = false;
            // InitializeComponent sets no Interval, so the Windows Forms default of 100 ms drives
            // UpdateToolbar.
            uxToolbarUpdateTimer.Start();
            uxToAddresses.SelectAll();
            uxToAddresses.Focus();
            // The suggestion box starts hidden with an empty 32-bit 16x16 image list and pops up
            // on the % key.
            Controls.Add(this.tokenSuggestionBox);
            ImageList imageList;
            imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(16, 16);
            this.tokenSuggestionBox.Visible = false;
            this.tokenSuggestionBox.ImageList = imageList;
            this.tokenSuggestionBox.PopupKey = "%";
        }

        /// <summary>
        /// Builds ShowTokenEditorArgs for the requesting control and raises ShowTokenEditor; the
        /// args' Cancel becomes the child event's Handled. With no subscribers OnShowTokenEditor
        /// forces Cancel to false, so Handled ends false. A sender that is not a
        /// ControlWithTokensMenu yields args built from null.
        /// </summary>
        private void HandleShowTokenEditorFromAddresses(object sender, HandledEventArgs e)
        {

            //When clicked, create args
            ControlWithTokensMenu cwt = sender as ControlWithTokensMenu;
            ShowTokenEditorArgs showArgs = new ShowTokenEditorArgs(cwt);

            //Call OnShowTokenEditor
            this.OnShowTokenEditor(showArgs);

            //If set to handled, do not show box
            e.Handled = showArgs.Cancel;
        }

        /// <summary>
        /// A host handler that sets Cancel tells the caller the host has done the token editing
        /// itself.
        /// </summary>
        public event EventHandler<ShowTokenEditorArgs> ShowTokenEditor;
        #endregion

        /// <summary>
        /// Forwarded child requests arrive with the child control as sender; OnCustomizeTokens uses
        /// this dialog as sender.
        /// </summary>
        public event EventHandler<CustomizeTokensArgs> CustomizeTokens;
        /// <summary>
        /// Re-raised with this dialog as sender from every token control's ValidateToken, and
        /// handed on to EmailAddressBrowser.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IEnumerable<TrusteeDirectory> Directories
        {
            get
            {
                return this.userProviders;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SuggestBox SuggestBox
        {
            get { return this.tokenSuggestionBox; }
        }

        /// <summary>
        /// True when no settings object exists or its AutomaticallyResolveEmails is set; every
        /// GenerateEmailAddresses and AddEmailAddresses call receives it.
        /// </summary>
        protected Boolean AutoResolveEmails
        {
            get
            {
                return (Obnevio.Workflow.UI.WFSettings.Current == null || Obnevio.Workflow.UI.WFSettings.Current.AutomaticallyResolveEmails);
            }
        }
        #region Properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Func<Token, Object, Boolean> TokenFilter
        {
            get
            {
                return uxBody.TokenFilter;
            }
            set
            {
                uxBody.TokenFilter = value;
                uxSubject.TokenFilter = value;

                uxToAddresses.TokenFilter = value;
                uxCCAddresses.TokenFilter = value;
                uxBCCAddresses.TokenFilter = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object TokenFilterUserState
        {
            get
            {
                return uxBody.TokenFilterUserState;
            }
            set
            {
                uxBody.TokenFilterUserState = value;
                uxSubject.TokenFilterUserState = value;

                uxToAddresses.TokenFilterUserState = value;
                uxCCAddresses.TokenFilterUserState = value;
                uxBCCAddresses.TokenFilterUserState = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is able to see and use the attachment
        /// panel in this dialog.
        /// </summary>
        public Boolean AllowAttachments
        {
            get
            {
                return allowAttachments;
            }
            set
            {
                // Hides the toolstrip attach button and relays out; the attachment row needs both
                // AllowAttachments and ShowAttachments to appear.
                if (allowAttachments != value)
                {
                    allowAttachments = value;
                    uxShowAttachments.Visible = allowAttachments;
                    UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Setting this to true shows nothing while AllowAttachments is false, because UpdateLayout
        /// checks both.
        /// </summary>
        public Boolean ShowAttachments
        {
            get
            {
                return showAttachments;
            }
            set
            {
                if (showAttachments != value)
                {
                    showAttachments = value;
                    UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Becomes the window title whenever the subject is empty.
        /// </summary>
        public String DefaultEmailSubject
        {
            get
            {
                if (String.IsNullOrEmpty(defaultEmailSubject))
                {
                    return Obnevio.Workflow.Resources.DefaultEmailSubject;
                }
                else
                {
                    return defaultEmailSubject;
                }
            }
            set
            {
                defaultEmailSubject = value;
            }
        }

        #endregion

        private void tbSubject_LostFocus(object sender, EventArgs e)
        {
            this.UpdateFormTitle();
        }

        /// <summary>
        /// Creates an empty Email when the caller never set EditedEmail, so btnOK_Click and the
        /// priority buttons have a target once the form is shown.
        /// </summary>
        private void EmailEditorDialog_Load(object sender, EventArgs e)
        {
            if (editedEmail == null) { EditedEmail = new Email(); }
            uxAdvanced.Visible = displayAdvancedSettings;
            UpdateFormTitle();
            UpdateToolbar();
        }

        /// <summary>
        /// Returns the GetName(0) name of each installed font family as an object array.
        /// </summary>
        private Object[] GenerateFontList()
        {
            List<String> fontList = new List<string>();
            FontFamily[] families = FontFamily.Families;
            for (int x = 0; x < families.Length; x++)
            {
                fontList.Add(families[x].GetName(0));
            }
            Object[] names = fontList.ToArray();

            return names;
        }

        private void btnUndo_Click(object sender, EventArgs e)
        {
            if (uxBody.CanUndo()) { uxBody.Undo(); }
        }

        private void btnRedo_Click(object sender, EventArgs e)
        {
            if (uxBody.CanRedo()) { uxBody.Redo(); }
        }

        private void btnBold_Click(object sender, EventArgs e)
        {
        }

        private void btnItalics_Click(object sender, EventArgs e)
        {
        }

        private void btnUnderline_Click(object sender, EventArgs e)
        {
        }

        private void btnCut_Click(object sender, EventArgs e)
        {
            if (uxBody.CanCut()) { uxBody.Cut(); }
        }

        /// <summary>
        /// Any exception from Paste is discarded, so a failed paste shows no error.
        /// </summary>
        private void btnPaste_Click(object sender, EventArgs e)
        {
            if (uxBody.CanPaste())
            {
                try
                {
                    uxBody.Paste();
                }
                catch
                {
                }
            }
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            if (uxBody.CanCopy()) { uxBody.Copy(); }
        }

        /// <summary>
        /// CheckOnClick has already toggled the button when this runs. Example: with Low checked,
        /// clicking High clears Low and sets Priority to High; clicking High again unchecks it and
        /// resets Priority to Normal.
        /// </summary>
        private void btnHighPriority_Click(object sender, EventArgs e)
        {
            if (uxHighPriority.Checked)
            {
                uxLowPriority.Checked = false;
                editedEmail.Priority = MailPriority.High;
            }
            else
            {
                editedEmail.Priority = MailPriority.Normal;
            }
            hasChanged = true;
        }

        /// <summary>
        /// Mirror of the high-priority handler: checking Low clears High, unchecking Low restores
        /// Normal.
        /// </summary>
        private void btnLowPriority_Click(object sender, EventArgs e)
        {
            if (uxLowPriority.Checked)
            {
                uxHighPriority.Checked = false;
                editedEmail.Priority = MailPriority.Low;
            }
            else
            {
                editedEmail.Priority = MailPriority.Normal;
            }
            hasChanged = true;
        }

        /// <summary>
        /// Called by the timer, Load and EditedEmail; the priority toggles are re-derived from
        /// editedEmail, so they follow the model rather than their own click state.
        /// </summary>
        private void UpdateToolbar()
        {
            uxUndo.Enabled = uxBody.CanUndo();
            uxRedo.Enabled = uxBody.CanRedo();
            uxCopy.Enabled = uxBody.CanCopy();
            uxPaste.Enabled = uxBody.CanPaste();
            uxCut.Enabled = uxBody.CanCut();
            if (editedEmail != null)
            {
                uxLowPriority.Checked = editedEmail.Priority == MailPriority.Low;
                uxHighPriority.Checked = editedEmail.Priority == MailPriority.High;
            }
        }

        /// <summary>
        /// Places the toolstrip under either the attachment row or the subject, then stretches the
        /// body down to just above OK. Example with attachments shown: attachments bottom 120 and
        /// margin 3 give 123, plus toolstrip top margin 3 gives toolstripTop 126; toolstrip height
        /// 25 puts the body top at 151, and the body height is the OK top minus both margins minus
        /// 151.
        /// </summary>
        private void UpdateLayout()
        {
            int toolstripTop;
            int toolstripBottom;
            if (ShowAttachments && this.AllowAttachments)
            {
                int attachmentsBottom = uxAttachments.Bottom + uxAttachments.Margin.Bottom;
                toolstripTop = attachmentsBottom + uxToolstrip.Margin.Top;
                toolstripBottom = toolstripTop + uxToolstrip.Height;
                int estimatedBodyBottom = uxOK.Top - uxOK.Margin.Top - uxBody.Margin.Bottom;
                uxBody.Bounds = new Rectangle(uxBody.Left, toolstripBottom, uxBody.Width, estimatedBodyBottom - toolstripBottom);
                uxToolstrip.Top = toolstripTop;
                uxAttach.Visible = true;
                uxAttachments.Visible = true;
            }
            else
            {
                int subjectBottom = uxSubject.Bottom + uxSubject.Margin.Bottom;
                toolstripTop = subjectBottom + uxToolstrip.Margin.Top;
                toolstripBottom = toolstripTop + uxToolstrip.Height;
                int estimatedBodyBottom = uxOK.Top - uxOK.Margin.Top - uxBody.Margin.Bottom;
                uxAttachments.Visible = false;
                uxAttach.Visible = false;
                uxToolstrip.Top = toolstripTop;
                uxBody.Bounds = new Rectangle(uxBody.Left, toolstripBottom, uxBody.Width, estimatedBodyBottom - toolstripBottom);
            }
        }

        /// <summary>
        /// An empty subject shows DefaultEmailSubject; otherwise the subject is formatted into
        /// defaultWindowText.
        /// </summary>
        private void UpdateFormTitle()
        {
            if (String.IsNullOrEmpty(uxSubject.Value))
            {
                this.Text = this.DefaultEmailSubject;
            }
            else
            {
                this.Text = String.Format(defaultWindowText, uxSubject.Value);
            }
        }

        /// <summary>
        /// Runs before the form closes with uxOK's DialogResult.OK, and also from OnFormClosing
        /// when the user chooses to save. OK and Cancel are disabled to block a second click. Each
        /// address list and the attachments are cleared and refilled, so the controls replace
        /// rather than merge with the Email's earlier contents.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            uxOK.Enabled = false;
            uxCancel.Enabled = false;

            editedEmail.Body = uxBody.Value;
            tempTextBox.Text = uxBody.Value;

            editedEmail.ToAddresses.Clear();
            editedEmail.ToAddresses.AddRange(uxToAddresses.GenerateEmailAddresses(AutoResolveEmails));
            editedEmail.CCAddresses.Clear();
            editedEmail.CCAddresses.AddRange(uxCCAddresses.GenerateEmailAddresses(AutoResolveEmails));
            editedEmail.BCCAddresses.Clear();
            editedEmail.BCCAddresses.AddRange(uxBCCAddresses.GenerateEmailAddresses(AutoResolveEmails));
            editedEmail.Subject = uxSubject.Value;
            editedEmail.Attachments.ExportedEntries.Clear();
            editedEmail.Attachments.ExportedEntries.AddRange(uxAttachments.Attachments);

            // Saves the application's Properties settings; OnFormClosing updates
            // ConfirmDialogCancel just before calling this method.
            Obnevio.Workflow.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// DialogResult.Cancel comes from uxCancel's own DialogResult; this handler only disables
        /// the buttons and records that the prompt should be skipped.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.uxOK.Enabled = false;
            this.uxCancel.Enabled = false;
            cancelButtonClicked = true;
        }

        /// <summary>
        /// Escape closes as Cancel without setting cancelButtonClicked, so OnFormClosing may still
        /// prompt about unsaved edits. Enter moves focus To, CC, BCC, Subject, Body and Shift+Enter
        /// moves it back; Shift+Enter in To, any key in the body and focus in any other control
        /// fall through to base processing.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                this.Close();
                return true;
            }
            else if (keyData == Keys.Return || keyData == (Keys.Return | Keys.Shift))
            {
                Boolean goingBackFocus = (keyData & Keys.Shift) == Keys.Shift;
                Control requestingFocus = null;
                if (uxToAddresses.ContainsFocus)
                {
                    if (!goingBackFocus)
                    {
                        requestingFocus = uxCCAddresses;
                        uxCCAddresses.Focus();
                    }
                }
                else if (uxCCAddresses.ContainsFocus)
                {
                    requestingFocus = goingBackFocus ? (Control)uxToAddresses : uxBCCAddresses;
                }
                else if (uxBCCAddresses.ContainsFocus)
                {
                    requestingFocus = goingBackFocus ? (Control)uxCCAddresses : uxSubject;
                }
                else if (uxSubject.ContainsFocus)
                {
                    if (goingBackFocus)
                    {
                        requestingFocus = uxBCCAddresses;
                    }
                    else
                    {
                        requestingFocus = uxBody;
                    }
                }
                if (requestingFocus != null)
                {
                    requestingFocus.Focus();
                    requestingFocus.Select();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Handles the Click event of the ToBrowse control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ToBrowse_Click(object sender, EventArgs e)
        {
            // The browser is seeded with the addresses currently in the three boxes, resolved
            // according to AutoResolveEmails.
            using (EmailAddressBrowser dialog = new EmailAddressBrowser(context, provider, userProviders))
            {

                //Hook up customize and validate tokens events
                dialog.CustomizeTokens += this.CustomizeTokens;
                dialog.ValidateToken += this.ValidateToken;

                dialog.ToAddresses = uxToAddresses.GenerateEmailAddresses(AutoResolveEmails);
                dialog.CCAddresses = uxCCAddresses.GenerateEmailAddresses(AutoResolveEmails);
                dialog.BCCAddresses = uxBCCAddresses.GenerateEmailAddresses(AutoResolveEmails);

                //Pass along when EmailAddressBrowser when opens a Token Editor dialog
                dialog.ShowTokenEditor += (o, args) => this.OnShowTokenEditor(args);

                // The clicked browse button picks which list gets focus; any other sender focuses
                // the directory list.
                if (sender == uxEditToAddresses)
                {
                    dialog.SetFocus(EmailAddressBrowser.FocusTarget.To);
                }
                else if (sender == uxEditCCAddresses)
                {
                    dialog.SetFocus(EmailAddressBrowser.FocusTarget.CC);
                }
                else if (sender == uxEditBCCAddresses)
                {
                    dialog.SetFocus(EmailAddressBrowser.FocusTarget.BCC);
                }
                else
                {
                    dialog.SetFocus(EmailAddressBrowser.FocusTarget.ActiveDirectoryList);
                }

                // Change help topic
                if (this.EmailAddressBrowserHelpTopic != String.Empty)
                {
                    LfHelpProvider.RegisterControl(dialog, this.EmailAddressBrowserHelpTopic);
                }

                DialogResult result = dialog.ShowDialogRtl(this);

                //If CustomizeTokens, revert back on exit
                dialog.CustomizeTokens -= this.CustomizeTokens;

                // restore original help topic
                if (LfHelpProvider.IsControlRegistered(dialog))
                {
                    LfHelpProvider.UnregisterControl(dialog);
                }
                // On OK each box is cleared and refilled, so the browser's lists replace what was
                // typed; on any other result the boxes stay as they were.
                if (result == DialogResult.OK)
                {
                    uxToAddresses.TextBox.Clear();
                    uxToAddresses.AddEmailAddresses(dialog.ToAddresses, AutoResolveEmails);
                    uxCCAddresses.TextBox.Clear();
                    uxCCAddresses.AddEmailAddresses(dialog.CCAddresses, AutoResolveEmails);
                    uxBCCAddresses.TextBox.Clear();
                    uxBCCAddresses.AddEmailAddresses(dialog.BCCAddresses, AutoResolveEmails);
                }
            }
        }

        /// <summary>
        /// An empty value, the default, leaves the browser's help registration alone.
        /// </summary>
        public String EmailAddressBrowserHelpTopic
        {
            get
            {
                return this.emailAddressBrowserHelpTopic;
            }
            set
            {
                this.emailAddressBrowserHelpTopic = value;
            }
        }

        private String emailAddressBrowserHelpTopic = String.Empty;

        /// <summary>
        /// Setting fills the controls from the Email: addresses are appended through
        /// AddEmailAddresses, the body goes through CheckBodySize with the TextBox before display,
        /// and the attachment row is shown only when there is at least one attachment. hasChanged
        /// is cleared last because the assignments above raise TextChanged. Setting null stores
        /// null and leaves the controls unchanged.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Email EditedEmail
        {
            get { return editedEmail; }
            set
            {
                editedEmail = value;
                if (editedEmail != null)
                {
                    uxToAddresses.AddEmailAddresses(editedEmail.ToAddresses, AutoResolveEmails);
                    uxCCAddresses.AddEmailAddresses(editedEmail.CCAddresses, AutoResolveEmails);
                    uxBCCAddresses.AddEmailAddresses(editedEmail.BCCAddresses, AutoResolveEmails);
                    uxSubject.Value = editedEmail.Subject;
                    if (!String.IsNullOrEmpty(editedEmail.Body))
                    {
                        String bodyText = EmailEditControl.CheckBodySize(editedEmail.Body, editedEmail, uxBody.TextBox);
                        uxBody.Value = bodyText;
                    }
                    else
                    {
                        uxBody.Value = String.Empty;
                    }
                    if (editedEmail.Attachments.ExportedEntries.Count > 0)
                    {
                        this.ShowAttachments = true;
                        this.uxAttachments.Attachments = editedEmail.Attachments.ExportedEntries.ToArray();
                    };
                    UpdateFormTitle();
                    UpdateToolbar();
                    hasChanged = false;
                }
            }
        }

        public Boolean DisplayAdvancedButton
        {
            get { return displayAdvancedSettings; }
            set { displayAdvancedSettings = value; }
        }

        /// <summary>
        /// Toggles every editing surface at once; Help, OK, Cancel and uxAdvanced stay enabled, and
        /// ShowAdvancedSettings passes the flag on to its dialog.
        /// </summary>
        public Boolean ReadOnly
        {
            [DebuggerStepThrough()]
            get { return readOnly; }
            set
            {
                if (readOnly != value)
                {
                    readOnly = value;
                    uxEditToAddresses.Enabled = !readOnly;
                    uxToAddresses.ReadOnly = readOnly;

                    uxEditCCAddresses.Enabled = !readOnly;
                    uxCCAddresses.ReadOnly = readOnly;

                    uxEditBCCAddresses.Enabled = !readOnly;
                    uxBCCAddresses.ReadOnly = readOnly;

                    uxSubject.ReadOnly = readOnly;
                    uxBody.ReadOnly = readOnly;

                    uxToolstrip.Enabled = !readOnly;
                    uxAttach.Enabled = !readOnly;
                    this.uxAttachments.ReadOnly = readOnly;
                }
            }
        }

        /// <summary>
        /// Marks F1 as handled so it does not travel further up, shows the topic with System as the
        /// source, then calls base so HelpRequested subscribers still run.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true;
            this.ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        private void ShowHelp(Boolean fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.System);
        }

        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            this.ShowAdvancedSettings();
        }

        /// <summary>
        /// Looks up the reference in the root activity's email-server collection by InternalId,
        /// then Id, then Name, returning the first existing match. Example: a reference with
        /// InternalId "a" and Id 5 misses an entry with InternalId "b" but matches it on Id 5 in
        /// the second loop. With no match it gets a new GUID InternalId if it has none and is
        /// added. When the collection is null and Id is above 0, a new collection holding it is
        /// attached to the root and null is returned.
        /// </summary>
        private EmailServerReference ResolveServerReference(EmailServerReference reference)
        {
            if (context != null)
            {
                IAttachedPropertyContainer apContainer = ((IActivityProxyEx)context.Instance).RootActivity as IAttachedPropertyContainer;
                if (apContainer != null)
                {
                    EmailServerReferenceCollection emailServers = apContainer.GetEmailServers();
                    if (emailServers != null)
                    {
                        foreach (EmailServerReference existingReference in emailServers)
                        {
                            if (existingReference.InternalId == reference.InternalId)
                            {
                                return existingReference;
                            }
                        }
                        foreach (EmailServerReference existingReference in emailServers)
                        {
                            if (existingReference.Id == reference.Id)
                            {
                                return existingReference;
                            }
                        }
                        foreach (EmailServerReference existingReference in emailServers)
                        {
                            if (existingReference.Name == reference.Name)
                            {
                                return existingReference;
                            }
                        }
                        if (String.IsNullOrEmpty(reference.InternalId))
                        {
                            reference.InternalId = Guid.NewGuid().ToString();
                        }
                        emailServers.Add(reference);
                        return reference;
                    }
                    else if (reference.Id > 0)
                    {
                        emailServers = new EmailServerReferenceCollection();
                        emailServers.Add(reference);
                        AttachedPropertyUtils.SetEmailServers(apContainer, emailServers);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Copies sender, server, body limit, attachment options, reply-to, receipts and text-only
        /// flag into the dialog and writes them back only on OK. The server is found by
        /// editedEmail.ServerReference and stored back as the chosen server's InternalId, or null
        /// for none. Any exception, including a null editedEmail or a context instance that is not
        /// a proxy, is shown in ShortErrorDialog instead of propagating.
        /// </summary>
        private void ShowAdvancedSettings()
        {
            try
            {
                using (AdvancedEmailSettingsDialog dialog = new AdvancedEmailSettingsDialog())
                {
                    dialog.ContextActivity = context.Instance as IActivityProxyEx;
                    dialog.EmailAddress = editedEmail.FromAddress;

                    IAttachedPropertyContainer apContainer = dialog.ContextActivity.RootActivity as IAttachedPropertyContainer;
                    if (apContainer != null)
                    {
                        EmailServerReferenceCollection emailServers = apContainer.GetEmailServers();
                        if (emailServers != null && !String.IsNullOrEmpty(editedEmail.ServerReference))
                        {
                            dialog.EmailServer = emailServers.GetProperty(editedEmail.ServerReference);
                        }
                    }
                    dialog.UseBodyLengthLimit = editedEmail.UseBodyLengthLimit;

                    dialog.AttachmentOptions = editedEmail.Attachments.Options;
                    dialog.ReplyToAddress = editedEmail.ReplyTo;
                    dialog.DeliveryNotificationOptions = editedEmail.DeliveryReceipts;
                    dialog.ReadOnly = this.ReadOnly;
                    dialog.SendPlainTextEmail = editedEmail.TextOnlyBodyFormat;
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        editedEmail.ReplyTo = dialog.ReplyToAddress;
                        editedEmail.FromAddress = dialog.EmailAddress;
                        editedEmail.Attachments.Options = dialog.AttachmentOptions;
                        editedEmail.UseBodyLengthLimit = dialog.UseBodyLengthLimit;
                        editedEmail.TextOnlyBodyFormat = dialog.SendPlainTextEmail;
                        editedEmail.DeliveryReceipts = dialog.DeliveryNotificationOptions;

                        EmailServerReference selectedEmailServer = dialog.EmailServer;

                        editedEmail.ServerReference = selectedEmailServer == null ? null : selectedEmailServer.InternalId;

                        hasChanged = true;

                        // simulate edit for a trivial change to body text to account for maximum length
                        int selectionStart = uxBody.TextBox.SelectionStart;
                        uxBody.Value = EmailEditControl.CheckBodySize(uxBody.Value, editedEmail, uxBody.TextBox);
                        // Example: caret at 900 and a MaxLength of 500 after CheckBodySize put the
                        // caret at 500.
                        uxBody.TextBox.SelectionStart = Math.Min(selectionStart, uxBody.TextBox.MaxLength);

                        uxBody.TextBox.ScrollToCaret();

                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// When a host subscribes to ShowTokenEditor, it is first offered a temporary
        /// ControlWithTokensMenu wrapping a text box seeded with the initial value; if the host
        /// sets Cancel, that box's text is returned. Otherwise the built-in TokenBindingDialog
        /// opens for the proxy. Null means that dialog was cancelled or the context instance is not
        /// a proxy.
        /// </summary>
        private String ShowTokenBindingDialog(String initialTokenValue)
        {
            IActivityProxyEx proxy;
            if (ShowTokenEditor != null)
            {

                //Chained show token editor event handlers
                using (ControlWithTokensMenu tokenizedControl = new ControlWithTokensMenu())
                using (LfTextBox tempTokenTextBox = new LfTextBox())
                {
                    tokenizedControl.RightToLeft = RightToLeft;
                    tokenizedControl.InputControl = tempTokenTextBox;
                    //Set tokens for the control
                    tokenizedControl.SetProxyTokens((IActivityProxyEx)context.Instance, TokenFilter, TokenFilterUserState);

                    //Set the text box's value to be the email subject
                    tempTokenTextBox.Text = initialTokenValue;

                    //Create Args and Call OnShowTokenEditor
                    ShowTokenEditorArgs showArgs = new ShowTokenEditorArgs(tokenizedControl);
                    OnShowTokenEditor(showArgs);

                    //If the dialog has been canceled (customized), return box's text
                    if (showArgs.Cancel)
                    {
                        return tempTokenTextBox.Text;
                    }
                }
            }

            proxy = this.context.Instance as IActivityProxyEx;
            if (proxy != null)
            {
                using (TokenBindingDialog dialog = new TokenBindingDialog(proxy, proxy.GetTokenService(), null, typeof(Object), null, null, null))
                {
                    dialog.TokenValue = initialTokenValue;
                    dialog.SelectAllTextInitially = true;
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        return dialog.TokenValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the body selection with the edited token text and selects the insertion. Null
        /// or an unchanged value leaves the body alone. Example: selection at 10 replaced by a
        /// 6-character value inserts it at 10 and selects 6 characters.
        /// </summary>
        private void TokensToolStripButton_Click(object sender, EventArgs e)
        {
            String newTokenValue = ShowTokenBindingDialog(uxBody.TextBox.SelectedText);
            if (newTokenValue != null)
            {
                if (uxBody.TextBox.SelectedText != newTokenValue)
                {
                    if (uxBody.TextBox.SelectionLength > 0)
                    {
                        uxBody.Delete();
                    }
                    Int32 selectionStart = uxBody.TextBox.SelectionStart;
                    uxBody.TextBox.InsertText(newTokenValue);
                    uxBody.TextBox.SelectionStart = selectionStart;
                    uxBody.TextBox.SelectionLength = newTokenValue.Length;
                }
            }
        }

        /// <summary>
        /// With no subscribers Cancel is forced false, so callers fall back to their own editor.
        /// </summary>
        protected virtual void OnShowTokenEditor(ShowTokenEditorArgs args)
        {
            if (this.ShowTokenEditor != null)
            {
                this.ShowTokenEditor(this, args);
            }
            else
            {
                args.Cancel = false;
            }
        }

        protected virtual void OnCustomizeTokens(CustomizeTokensArgs args)
        {
            if (this.CustomizeTokens != null)
            {
                this.CustomizeTokens(this, args);
            }
        }

        /// <summary>
        /// base runs first, so FormClosing subscribers act before the prompt. The prompt appears
        /// only when closing as Cancel with changes, without the Cancel button, with settings
        /// present and ConfirmDialogCancel on, e.g. Escape or the close box after typing. Yes saves
        /// through btnOK_Click and turns the result into OK; No discards; the third choice keeps
        /// the form open and re-enables OK and Cancel.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (this.DialogResult == DialogResult.Cancel && hasChanged && !cancelButtonClicked && Obnevio.Workflow.UI.WFSettings.Current != null && Obnevio.Workflow.UI.WFSettings.Current.ConfirmDialogCancel)
            {
                using (MessagePromptDialog prompt = new MessagePromptDialog(Resources.EmailDialogClosingConfirmation,
                    MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1, MessageBoxIcon.Warning,
                    new[] { MessageBoxDefaultButton.Button2 }))
                {
                    prompt.Text = this.Text;
                    prompt.AllowKeyboardCancel = true;
                    DialogResult result = prompt.ShowDialogRtl(this);
                    if (result == DialogResult.Yes)
                    {
                        // The prompt's ShowAgain choice becomes ConfirmDialogCancel before
                        // btnOK_Click saves the settings.
                        Obnevio.Workflow.UI.WFSettings.Current.ConfirmDialogCancel = prompt.ShowAgain;
                        btnOK_Click(uxOK, EventArgs.Empty); // This is validating and resetting properties based on the Dialog Box. MUST happen here in order to persist cancel confirm settings
                        this.DialogResult = DialogResult.OK; // Since a prompt box is asking user to save , we should save properties.
                        e.Cancel = false;
                    }
                    else if (result == DialogResult.No)
                    {
                        this.DialogResult = DialogResult.Cancel;
                        e.Cancel = false;
                    }
                    else
                    {
                        this.uxOK.Enabled = true;
                        this.uxCancel.Enabled = true;
                        e.Cancel = true;
                    }
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Help registration is removed whatever the value of disposing; managed cleanup releases
        /// the email, context, provider, profile and directory list.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            LfHelpProvider.UnregisterControl(this);

            if (disposing)
            {
                if (components != null) { components.Dispose(); }

                if (tempTextBox != null)
                {
                    tempTextBox.Dispose();
                    tempTextBox = null;
                }

                editedEmail = null;
                context = null;
                provider = null;
                connectionProfile = null;

                if (userProviders != null) { userProviders.Clear(); userProviders = null; }

                // The suggest box is a child control and goes with Controls in base.Dispose; only
                // its ImageList is released here.
                if (SuggestBox.ImageList != null)
                {
                    SuggestBox.ImageList.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// CancelEventArgs form of HandleShowTokenEditorFromAddresses that ignores senders that are
        /// not ControlWithTokensMenu.
        /// </summary>
        private void HandleShowTokenEditor(object sender, CancelEventArgs e)
        {
            ControlWithTokensMenu cwt = sender as ControlWithTokensMenu;
            if (cwt != null)
            {
                ShowTokenEditorArgs showArgs = new ShowTokenEditorArgs(cwt);
                OnShowTokenEditor(showArgs);
                e.Cancel = showArgs.Cancel;
            }
        }

        /// <summary>
        /// Goes through OnCustomizeTokens, so subscribers see this dialog as sender, unlike
        /// HandleCustomizeControlTokens, which passes the child control.
        /// </summary>
        private void HandleCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            ControlWithTokensMenu cwt = sender as ControlWithTokensMenu;
            if (cwt != null)
            {
                CustomizeTokensArgs customizeArgs = new CustomizeTokensArgs(cwt, e.Value);

                this.OnCustomizeTokens(customizeArgs);
            }
        }

        /// <summary>
        /// Shared by the attach button and the toolstrip attachment button; the row is shown only
        /// when AddNewAttachment reports that an attachment was added.
        /// </summary>
        private void btnAttach_Click(object sender, EventArgs e)
        {
            if (this.uxAttachments.AddNewAttachment())
            {
                this.uxAttachments.Focus();
                this.ShowAttachments = true;
            }
        }

        private void uxAttachments_ShowGlobalOptions(object sender, EventArgs e)
        {
            this.ShowAdvancedSettings();
        }

        private void uxToolbarUpdateTimer_Tick(object sender, EventArgs e)
        {
            this.UpdateToolbar();
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            this.hasChanged = true;
        }

        private void uxAttachments_AttachmentsChanged(object sender, EventArgs e)
        {
            this.hasChanged = true;
        }

        /// <summary>
        /// Re-raises a child's validation request with this dialog as sender, passing the same args
        /// so handler results reach the child.
        /// </summary>
        private void HandleValidateToken(Object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (this.ValidateToken != null)
            {
                this.ValidateToken(this, e);
            }
        }

        /// <summary>
        /// A sender that is not a ControlWithTokensMenu produces args with a null control.
        /// </summary>
        private void HandleCustomizeControlTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            //Pass along customize tokens from the internal control
            if (CustomizeTokens != null)
            {
                CustomizeTokensArgs args = new CustomizeTokensArgs(sender as ControlWithTokensMenu, e.Value);
                CustomizeTokens(sender, args);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Holds the toolbar timer; disposed in Dispose.
        /// </summary>
        private IContainer components = null;
        private Button uxEditToAddresses;
        private Button uxEditCCAddresses;
        private Label uxSubjectLabel;
        private Button uxHelp;
        private Button uxCancel;
        private Button uxOK;
        private ToolStrip uxToolstrip;
        private ToolStripSeparator uxFontStyleSeparator;
        private ToolStripButton uxBold;
        private ToolStripButton uxItalics;
        private ToolStripButton uxUnderline;
        private ToolStripButton uxShowAttachments;
        private ToolStripButton uxCut;
        private ToolStripButton uxPaste;
        private ToolStripButton uxCopy;
        private ToolStripSeparator uxEditSeparator;
        private ToolStripButton uxUndo;
        private ToolStripButton uxRedo;
        private ToolStripSeparator uxUndoRedoSeparator;
        private ToolStripButton uxHighPriority;
        private ToolStripButton uxLowPriority;
        private EmailAddressBox uxToAddresses;
        private EmailAddressBox uxCCAddresses;
        private Button uxAdvanced;
        private EmailAddressBox uxBCCAddresses;
        private Button uxEditBCCAddresses;
        private ToolStripButton uxTokens;
        private ToolStripSeparator uxPrioritySeparator;
        private Button uxAttach;
        private AttachmentsControl uxAttachments;
        private ToolStripSeparator uxTokensSeparator;
        private System.Windows.Forms.Timer uxToolbarUpdateTimer;
        private TokenTextboxWithMenu uxSubject;
        private TokenTextboxWithMenu uxBody;
        /// <summary>
        /// Lays out the five field rows, pairing each ControlN with LabelN: the To, CC and BCC
        /// browse buttons, the subject label and the attach button.
        /// </summary>
        private FlowPanelWithLabels uxFieldsFlowPanelWithLabels;

        /// <summary>
        /// Creates and wires the child controls, taking text and layout from the resource file
        /// through ApplyResources. Toolbar, OK, Cancel, Help, Advanced, browse buttons, validation
        /// for every token control and the timer tick are wired here, and the constructor adds the
        /// rest. uxCancel is the form's CancelButton and carries DialogResult.Cancel, and uxOK
        /// carries DialogResult.OK, so either button closes the modal dialog after its Click
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EmailEditorDialog));
            this.uxToolstrip = new ThemedToolStrip();
            this.uxBold = new ToolStripButton();
            this.uxItalics = new ToolStripButton();
            this.uxUnderline = new ToolStripButton();
            this.uxFontStyleSeparator = new ToolStripSeparator();
            this.uxCut = new ToolStripButton();
            this.uxCopy = new ToolStripButton();
            this.uxPaste = new ToolStripButton();
            this.uxEditSeparator = new ToolStripSeparator();
            this.uxUndo = new ToolStripButton();
            this.uxRedo = new ToolStripButton();
            this.uxUndoRedoSeparator = new ToolStripSeparator();
            this.uxHighPriority = new ToolStripButton();
            this.uxLowPriority = new ToolStripButton();
            this.uxPrioritySeparator = new ToolStripSeparator();
            this.uxTokens = new ToolStripButton();
            this.uxTokensSeparator = new ToolStripSeparator();
            this.uxShowAttachments = new ToolStripButton();
            this.uxHelp = new Button();
            this.uxCancel = new Button();
            this.uxOK = new Button();
            this.uxAdvanced = new Button();
            this.uxToolbarUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this.uxBody = new TokenTextboxWithMenu();
            this.uxFieldsFlowPanelWithLabels = new FlowPanelWithLabels();
            this.uxToAddresses = new EmailAddressBox();
            this.uxCCAddresses = new EmailAddressBox();
            this.uxBCCAddresses = new EmailAddressBox();
            this.uxSubject = new TokenTextboxWithMenu();
            this.uxAttachments = new AttachmentsControl();
            this.uxEditToAddresses = new Button();
            this.uxEditCCAddresses = new Button();
            this.uxEditBCCAddresses = new Button();
            this.uxSubjectLabel = new Label();
            this.uxAttach = new Button();
            this.uxToolstrip.SuspendLayout();
            this.uxFieldsFlowPanelWithLabels.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxToolstrip
            // 
            resources.ApplyResources(this.uxToolstrip, "uxToolstrip");
            this.uxToolstrip.GripStyle = ToolStripGripStyle.Hidden;
            this.uxToolstrip.Items.AddRange(new ToolStripItem[] {
            this.uxBold,
            this.uxItalics,
            this.uxUnderline,
            this.uxFontStyleSeparator,
            this.uxCut,
            this.uxCopy,
            this.uxPaste,
            this.uxEditSeparator,
            this.uxUndo,
            this.uxRedo,
            this.uxUndoRedoSeparator,
            this.uxHighPriority,
            this.uxLowPriority,
            this.uxPrioritySeparator,
            this.uxTokens,
            this.uxTokensSeparator,
            this.uxShowAttachments});
            this.uxToolstrip.Name = "uxToolstrip";
            this.uxToolstrip.Stretch = true;
            // 
            // uxBold
            // 
            this.uxBold.CheckOnClick = true;
            this.uxBold.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxBold, "uxBold");
            this.uxBold.Name = "uxBold";
            this.uxBold.Click += new EventHandler(this.btnBold_Click);
            // 
            // uxItalics
            // 
            this.uxItalics.CheckOnClick = true;
            this.uxItalics.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxItalics, "uxItalics");
            this.uxItalics.Name = "uxItalics";
            this.uxItalics.Click += new EventHandler(this.btnItalics_Click);
            // 
            // uxUnderline
            // 
            this.uxUnderline.CheckOnClick = true;
            this.uxUnderline.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxUnderline, "uxUnderline");
            this.uxUnderline.Name = "uxUnderline";
            this.uxUnderline.Click += new EventHandler(this.btnUnderline_Click);
            // 
            // uxFontStyleSeparator
            // 
            this.uxFontStyleSeparator.Name = "uxFontStyleSeparator";
            resources.ApplyResources(this.uxFontStyleSeparator, "uxFontStyleSeparator");
            // 
            // uxCut
            // 
            this.uxCut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxCut, "uxCut");
            this.uxCut.Name = "uxCut";
            this.uxCut.Click += new EventHandler(this.btnCut_Click);
            // 
            // uxCopy
            // 
            this.uxCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxCopy, "uxCopy");
            this.uxCopy.Name = "uxCopy";
            this.uxCopy.Click += new EventHandler(this.btnCopy_Click);
            // 
            // uxPaste
            // 
            this.uxPaste.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxPaste, "uxPaste");
            this.uxPaste.Name = "uxPaste";
            this.uxPaste.Click += new EventHandler(this.btnPaste_Click);
            // 
            // uxEditSeparator
            // 
            this.uxEditSeparator.Name = "uxEditSeparator";
            resources.ApplyResources(this.uxEditSeparator, "uxEditSeparator");
            // 
            // uxUndo
            // 
            this.uxUndo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxUndo, "uxUndo");
            this.uxUndo.Name = "uxUndo";
            this.uxUndo.Click += new EventHandler(this.btnUndo_Click);
            // 
            // uxRedo
            // 
            this.uxRedo.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxRedo, "uxRedo");
            this.uxRedo.Name = "uxRedo";
            this.uxRedo.Click += new EventHandler(this.btnRedo_Click);
            // 
            // uxUndoRedoSeparator
            // 
            this.uxUndoRedoSeparator.Name = "uxUndoRedoSeparator";
            resources.ApplyResources(this.uxUndoRedoSeparator, "uxUndoRedoSeparator");
            // 
            // uxHighPriority
            // 
            this.uxHighPriority.CheckOnClick = true;
            this.uxHighPriority.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxHighPriority, "uxHighPriority");
            this.uxHighPriority.Name = "uxHighPriority";
            this.uxHighPriority.Click += new EventHandler(this.btnHighPriority_Click);
            // 
            // uxLowPriority
            // 
            this.uxLowPriority.CheckOnClick = true;
            this.uxLowPriority.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxLowPriority, "uxLowPriority");
            this.uxLowPriority.Name = "uxLowPriority";
            this.uxLowPriority.Click += new EventHandler(this.btnLowPriority_Click);
            // 
            // uxPrioritySeparator
            // 
            this.uxPrioritySeparator.Name = "uxPrioritySeparator";
            resources.ApplyResources(this.uxPrioritySeparator, "uxPrioritySeparator");
            // 
            // uxTokens
            // 
            resources.ApplyResources(this.uxTokens, "uxTokens");
            this.uxTokens.Name = "uxTokens";
            this.uxTokens.Click += new EventHandler(this.TokensToolStripButton_Click);
            // 
            // uxTokensSeparator
            // 
            this.uxTokensSeparator.Name = "uxTokensSeparator";
            resources.ApplyResources(this.uxTokensSeparator, "uxTokensSeparator");
            // 
            // uxShowAttachments
            // 
            resources.ApplyResources(this.uxShowAttachments, "uxShowAttachments");
            this.uxShowAttachments.Name = "uxShowAttachments";
            this.uxShowAttachments.Click += new EventHandler(this.btnAttach_Click);
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new EventHandler(this.btnHelp_Click);
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            this.uxOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // uxAdvanced
            // 
            resources.ApplyResources(this.uxAdvanced, "uxAdvanced");
            this.uxAdvanced.Name = "uxAdvanced";
            this.uxAdvanced.UseVisualStyleBackColor = true;
            this.uxAdvanced.Click += new EventHandler(this.btnAdvanced_Click);
            // 
            // uxToolbarUpdateTimer
            // 
            this.uxToolbarUpdateTimer.Tick += new EventHandler(this.uxToolbarUpdateTimer_Tick);
            // 
            // uxBody
            // 
            resources.ApplyResources(this.uxBody, "uxBody");
            this.uxBody.BackColor = Color.Transparent;
            this.uxBody.CacheTokensForTextBox = false;
            this.uxBody.MultilineCount = 15;
            this.uxBody.Name = "uxBody";
            this.uxBody.RightToLeftLayout = false;
            this.uxBody.ShowTokenButton = false;
            this.uxBody.SupportsGoToDefinition = false;
            this.uxBody.SupportsTokenEditor = true;
            this.uxBody.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            // 
            // uxFieldsFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFieldsFlowPanelWithLabels, "uxFieldsFlowPanelWithLabels");
            this.uxFieldsFlowPanelWithLabels.Control1 = this.uxToAddresses;
            this.uxFieldsFlowPanelWithLabels.Control2 = this.uxCCAddresses;
            this.uxFieldsFlowPanelWithLabels.Control3 = this.uxBCCAddresses;
            this.uxFieldsFlowPanelWithLabels.Control4 = this.uxSubject;
            this.uxFieldsFlowPanelWithLabels.Control5 = this.uxAttachments;
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxToAddresses);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxCCAddresses);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxBCCAddresses);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxSubject);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxAttachments);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxEditToAddresses);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxEditCCAddresses);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxEditBCCAddresses);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxSubjectLabel);
            this.uxFieldsFlowPanelWithLabels.Controls.Add(this.uxAttach);
            this.uxFieldsFlowPanelWithLabels.Label1 = this.uxEditToAddresses;
            this.uxFieldsFlowPanelWithLabels.Label2 = this.uxEditCCAddresses;
            this.uxFieldsFlowPanelWithLabels.Label3 = this.uxEditBCCAddresses;
            this.uxFieldsFlowPanelWithLabels.Label4 = this.uxSubjectLabel;
            this.uxFieldsFlowPanelWithLabels.Label5 = this.uxAttach;
            this.uxFieldsFlowPanelWithLabels.Name = "uxFieldsFlowPanelWithLabels";
            // 
            // uxToAddresses
            // 
            this.uxToAddresses.AllowDrop = true;
            resources.ApplyResources(this.uxToAddresses, "uxToAddresses");
            this.uxToAddresses.BackColor = Color.Transparent;
            this.uxToAddresses.CacheTokensForTextBox = false;
            this.uxToAddresses.Name = "uxToAddresses";
            this.uxToAddresses.RightToLeftLayout = false;
            this.uxToAddresses.ShowTokenDialogItem = true;
            this.uxToAddresses.SupportsGoToDefinition = false;
            this.uxToAddresses.SupportsTokenEditor = true;
            this.uxToAddresses.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            this.uxToAddresses.TextChanged += new EventHandler(this.TextBox_TextChanged);
            // 
            // uxCCAddresses
            // 
            this.uxCCAddresses.AllowDrop = true;
            resources.ApplyResources(this.uxCCAddresses, "uxCCAddresses");
            this.uxCCAddresses.BackColor = Color.Transparent;
            this.uxCCAddresses.CacheTokensForTextBox = false;
            this.uxCCAddresses.Name = "uxCCAddresses";
            this.uxCCAddresses.RightToLeftLayout = false;
            this.uxCCAddresses.ShowTokenDialogItem = true;
            this.uxCCAddresses.SupportsGoToDefinition = false;
            this.uxCCAddresses.SupportsTokenEditor = true;
            this.uxCCAddresses.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            // 
            // uxBCCAddresses
            // 
            this.uxBCCAddresses.AllowDrop = true;
            resources.ApplyResources(this.uxBCCAddresses, "uxBCCAddresses");
            this.uxBCCAddresses.BackColor = Color.Transparent;
            this.uxBCCAddresses.CacheTokensForTextBox = false;
            this.uxBCCAddresses.Name = "uxBCCAddresses";
            this.uxBCCAddresses.RightToLeftLayout = false;
            this.uxBCCAddresses.ShowTokenDialogItem = true;
            this.uxBCCAddresses.SupportsGoToDefinition = false;
            this.uxBCCAddresses.SupportsTokenEditor = true;
            this.uxBCCAddresses.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            // 
            // uxSubject
            // 
            resources.ApplyResources(this.uxSubject, "uxSubject");
            this.uxSubject.BackColor = Color.Transparent;
            this.uxSubject.CacheTokensForTextBox = false;
            this.uxSubject.Name = "uxSubject";
            this.uxSubject.RightToLeftLayout = false;
            this.uxSubject.ShowTokenDialogItem = true;
            this.uxSubject.SupportsGoToDefinition = false;
            this.uxSubject.SupportsTokenEditor = true;
            this.uxSubject.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.HandleValidateToken);
            // 
            // uxAttachments
            // 
            resources.ApplyResources(this.uxAttachments, "uxAttachments");
            this.uxAttachments.EnterKeyOpensAttachment = true;
            this.uxAttachments.Name = "uxAttachments";
            this.uxAttachments.ReadOnly = false;
            // 
            // uxEditToAddresses
            // 
            this.uxEditToAddresses.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.uxEditToAddresses, "uxEditToAddresses");
            this.uxEditToAddresses.Name = "uxEditToAddresses";
            this.uxEditToAddresses.UseVisualStyleBackColor = true;
            this.uxEditToAddresses.Click += new EventHandler(this.ToBrowse_Click);
            // 
            // uxEditCCAddresses
            // 
            this.uxEditCCAddresses.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.uxEditCCAddresses, "uxEditCCAddresses");
            this.uxEditCCAddresses.Name = "uxEditCCAddresses";
            this.uxEditCCAddresses.UseVisualStyleBackColor = true;
            this.uxEditCCAddresses.Click += new EventHandler(this.ToBrowse_Click);
            // 
            // uxEditBCCAddresses
            // 
            this.uxEditBCCAddresses.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.uxEditBCCAddresses, "uxEditBCCAddresses");
            this.uxEditBCCAddresses.Name = "uxEditBCCAddresses";
            this.uxEditBCCAddresses.UseVisualStyleBackColor = true;
            this.uxEditBCCAddresses.Click += new EventHandler(this.ToBrowse_Click);
            // 
            // uxSubjectLabel
            // 
            resources.ApplyResources(this.uxSubjectLabel, "uxSubjectLabel");
            this.uxSubjectLabel.Name = "uxSubjectLabel";
            // 
            // uxAttach
            // 
            this.uxAttach.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.uxAttach, "uxAttach");
            this.uxAttach.Name = "uxAttach";
            this.uxAttach.UseVisualStyleBackColor = true;
            this.uxAttach.Click += new EventHandler(this.btnAttach_Click);
            // 
            // EmailEditorDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxBody);
            this.Controls.Add(this.uxToolstrip);
            this.Controls.Add(this.uxAdvanced);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxFieldsFlowPanelWithLabels);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EmailEditorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.EmailEditorDialog_Load);
            this.uxToolstrip.ResumeLayout(false);
            this.uxToolstrip.PerformLayout();
            this.uxFieldsFlowPanelWithLabels.ResumeLayout(false);
            this.uxFieldsFlowPanelWithLabels.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
