/*
 * Four tab pages for the routing dialog. Each exposes properties the dialog loads and reads, and
 * raises events to ask the dialog for what the page cannot do itself: folder browsing, token
 * validation, token dialogs and extra tokens. Each page's ReadOnly setter pushes the flag down to
 * its controls. Tokens are taken from the activity found as Context.Instance, so LoadTokens and
 * RefreshTokens only offer that activity's tokens once Context is set.
 */
namespace Obnevio.Workflow.Activities.Routing.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Obnevio.UI;
    using Obnevio.Workflow.Activities.AssignTemplate;
    using Obnevio.Workflow.Activities.AssignTemplate.UI;
    using Obnevio.Workflow.Activities.MoveEntry;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.UI;

    /// <summary>
    /// The destination page of the routing dialog when routing to a folder: the folder's path, which may hold tokens;
    /// Browse asks the dialog (ShowFolderBrowser) for a folder of the repository.
    /// </summary>
    public class FolderDestinationTabPage : RtlUserControl
    {
        /// <summary>
        /// Docked Fill inside the row, so it takes the width the Browse button leaves.
        /// </summary>
        private readonly TokenTextboxWithMenu uxFolder = new TokenTextboxWithMenu { Dock = DockStyle.Fill };
        private readonly Button uxBrowse = new Button { Text = CommonWorkflowStrings.BrowseDDD, Dock = DockStyle.Right, AutoSize = true };
        private bool readOnly;

        public FolderDestinationTabPage()
        {
            // A fixed-height row docked to the top holds the path box and the Browse button side
            // by side.
            Panel row = new Panel { Dock = DockStyle.Top, Height = 26 };
            // The Fill box is added before the Right-docked button, so the button is laid out
            // first and the box fills what remains.
            row.Controls.Add(this.uxFolder);
            row.Controls.Add(this.uxBrowse);
            this.Controls.Add(row);
            this.uxBrowse.Click += (s, e) =>
            {
                // The request carries the current path. A handler that sets Handled has its Value
                // put in the box; with no handler, or one that leaves Handled unset, the path
                // stays as it was.
                RequestEventArgs<string, string> args = new RequestEventArgs<string, string>(null, this.uxFolder.Value);
                this.ShowFolderBrowser?.Invoke(this, args);
                if (args.Handled)
                    this.uxFolder.Value = args.Value;
            };
            // Raised again with the page, not the text box, as sender.
            this.uxFolder.ValidateToken += (s, e) => this.ValidateToken?.Invoke(this, e);
        }

        public event EventHandler<RequestEventArgs<string, string>> ShowFolderBrowser;

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public ITypeDescriptorContext Context { get; set; }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                this.uxFolder.ReadOnly = value;
                this.uxBrowse.Enabled = !value;
            }
        }

        public string SpecifiedFolder
        {
            get { return this.uxFolder.Value; }
            set { this.uxFolder.Value = value; }
        }

        public void LoadTokens(CancelEventHandler beforeShowToken, Func<Token, object, bool> filterActivityTokens)
        {
            // Removing before adding keeps repeated calls from attaching the same handler twice;
            // removing a handler that is not attached does nothing.
            this.uxFolder.BeforeShowTokenDialog -= beforeShowToken;
            this.RefreshTokens(filterActivityTokens);
            this.uxFolder.BeforeShowTokenDialog += beforeShowToken;
        }

        public void RefreshTokens(Func<Token, object, bool> filterActivityTokens)
        {
            // With no Context, or an instance that is not an IActivityProxyEx, the proxy is null.
            IActivityProxyEx proxy = this.Context != null ? this.Context.Instance as IActivityProxyEx : null;
            // Passes TypeGeP | SubTypeLfsoFlag as the meta types to include, None as those to
            // exclude, and the caller's filter for the activity's tokens.
            this.uxFolder.SetProxyTokens(proxy, false, TokenMetaTypes.TypeGeP | TokenMetaTypes.SubTypeLfsoFlag, TokenMetaTypes.None, filterActivityTokens, null);
            // Reparses the text already in the box, so tokens in it are matched against the new
            // set.
            this.uxFolder.TextBox.ReparseTokens();
        }
    }

    /// <summary>
    /// The actions page of the routing dialog: whether the entry (or its parent, or an ancestor that many levels
    /// up) is moved, copied or given a shortcut in the destination, what happens when the destination path does not
    /// exist, and whether the shortcuts are cleaned up afterwards.
    /// </summary>
    public class ActionsTabPage : RtlUserControl
    {
        /// <summary>
        /// The combo boxes hold the enum values themselves, so the getters cast SelectedItem back
        /// to the enum type.
        /// </summary>
        private readonly ComboBox uxAction = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox uxSubject = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// The range 0 to 255 matches byte, so IndirectionLevel's casts cannot overflow.
        /// </summary>
        private readonly NumericUpDown uxLevel = new NumericUpDown { Dock = DockStyle.Top, Minimum = 0, Maximum = byte.MaxValue };
        private readonly ComboBox uxValidation = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox uxCleanup = new CheckBox { Dock = DockStyle.Top, AutoSize = true };
        private bool readOnly;
        /// <summary>
        /// While set, Action reads as CreateShortcut whatever the combo shows.
        /// </summary>
        private bool forceShortcut;

        public ActionsTabPage()
        {
            foreach (ComboBox box in new[] { this.uxAction, this.uxSubject, this.uxValidation })
                box.Format += (s, e) => e.Value = AttributeHelper.GetDisplayName(e.ListItem);
            this.uxAction.Items.AddRange(new object[] { MoveEntryAction.Move, MoveEntryAction.Copy, MoveEntryAction.CreateShortcut });
            this.uxSubject.Items.AddRange(new object[] { MoveActionSubject.Entry, MoveActionSubject.Parent, MoveActionSubject.IndirectParent });
            this.uxValidation.Items.AddRange(new object[] { EntryPathValidation.CreateIt, EntryPathValidation.CreateAndReport, EntryPathValidation.Abort });
            this.uxCleanup.Text = AttributeHelper.GetDisplayName(RoutingActivityOptionFlags.CleanupShortcut);
            // With every control docked Top, the control added last sits highest: on screen the
            // order is action, subject, level, validation, cleanup.
            this.Controls.Add(this.uxCleanup);
            this.Controls.Add(this.uxValidation);
            this.Controls.Add(this.uxLevel);
            this.Controls.Add(this.uxSubject);
            this.Controls.Add(this.uxAction);
            // The handlers are attached before the defaults are set, so setting Action and Subject
            // below already runs UpdateState and sets the enabled states.
            this.uxAction.SelectedIndexChanged += (s, e) => this.UpdateState();
            this.uxSubject.SelectedIndexChanged += (s, e) => this.UpdateState();
            // SelectedItem finds the boxed enum value among the items by equality, so setting an
            // enum value selects the matching item.
            this.Action = MoveEntryAction.Move;
            this.Subject = MoveActionSubject.Entry;
            this.ValidateFolderStructure = EntryPathValidation.CreateIt;
        }

        public MoveEntryAction Action
        {
            // The forced flag wins even over a combo value set through Action while it is on.
            get { return this.forceShortcut ? MoveEntryAction.CreateShortcut : (MoveEntryAction)this.uxAction.SelectedItem; }
            set { this.uxAction.SelectedItem = value; }
        }

        public MoveActionSubject Subject
        {
            get { return (MoveActionSubject)this.uxSubject.SelectedItem; }
            set { this.uxSubject.SelectedItem = value; }
        }

        /// <summary>How many levels up the ancestor moved is (IndirectParent).</summary>
        public byte IndirectionLevel
        {
            get { return (byte)this.uxLevel.Value; }
            set { this.uxLevel.Value = value; }
        }

        public EntryPathValidation ValidateFolderStructure
        {
            get { return (EntryPathValidation)this.uxValidation.SelectedItem; }
            set { this.uxValidation.SelectedItem = value; }
        }

        public bool CleanupShortcut
        {
            get { return this.uxCleanup.Checked; }
            set { this.uxCleanup.Checked = value; }
        }

        /// <summary>When set (routing to all of a group's members), the entry can only be given shortcuts.</summary>
        public bool ForceActionToCreateAShortcut
        {
            get { return this.forceShortcut; }
            set
            {
                // Turning it on selects CreateShortcut and locks the combo; turning it off unlocks
                // the combo but leaves CreateShortcut selected.
                this.forceShortcut = value;
                this.UpdateState();
            }
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                this.UpdateState();
            }
        }

        private void UpdateState()
        {
            // Changing the selection raises SelectedIndexChanged, which runs UpdateState once
            // more; that second run finds the selection unchanged, so it goes no deeper.
            if (this.forceShortcut)
                this.uxAction.SelectedItem = MoveEntryAction.CreateShortcut;
            this.uxAction.Enabled = !this.readOnly && !this.forceShortcut;
            this.uxSubject.Enabled = this.uxValidation.Enabled = !this.readOnly;
            // SelectedItem is an object (a boxed value), so it is compared through Equals on the
            // enum constant; the level is editable only for IndirectParent.
            this.uxLevel.Enabled = !this.readOnly && MoveActionSubject.IndirectParent.Equals(this.uxSubject.SelectedItem);
            // Cleanup is offered only when the action is CreateShortcut, which includes every
            // forced-shortcut case.
            this.uxCleanup.Enabled = !this.readOnly && MoveEntryAction.CreateShortcut.Equals(this.uxAction.SelectedItem);
        }
    }

    /// <summary>The metadata page of the routing dialog: the template assigned to the entry and the field values set.</summary>
    public class FieldsTabPage : RtlUserControl
    {
        private readonly TemplateDropDownControl uxTemplate = new TemplateDropDownControl { Dock = DockStyle.Top };
        private readonly EditFieldValuesControl uxFieldValues = new EditFieldValuesControl { Dock = DockStyle.Fill };
        private ITypeDescriptorContext context;
        /// <summary>
        /// Holds the options the page does not show; Template returns a clone of them with the name
        /// and action taken from the list.
        /// </summary>
        private TemplateProxyOptions template = new TemplateProxyOptions();

        public FieldsTabPage()
        {
            this.Controls.Add(this.uxFieldValues);
            this.Controls.Add(this.uxTemplate);
            // Keeps the field values filtered by the template now picked in the list.
            this.uxTemplate.ValueChanged += (s, e) => this.uxFieldValues.TemplateToFilterBy = this.uxTemplate.Template;
        }

        public TemplateDropDownControl TemplateTokensControl
        {
            get { return this.uxTemplate; }
        }

        public EditFieldValuesControl FieldValuesControl
        {
            get { return this.uxFieldValues; }
        }

        public ITypeDescriptorContext Context
        {
            get { return this.context; }
            set
            {
                this.context = value;
                this.uxTemplate.Context = value;
                // A null Context clears the field control's activity as well.
                this.uxFieldValues.Activity = value == null ? null : value.Instance as IActivityProxyEx;
            }
        }

        public bool ReadOnly
        {
            // The field values control holds the read-only state; the template list is only
            // disabled.
            get { return this.uxFieldValues.ReadOnly; }
            set
            {
                this.uxFieldValues.ReadOnly = value;
                this.uxTemplate.Enabled = !value;
            }
        }

        /// <summary>The template options: the template named in the list is assigned; with none named, the template stays.</summary>
        public TemplateProxyOptions Template
        {
            get
            {
                // Other settings of the stored options are carried over through Clone; only
                // TemplateName and Action are replaced.
                TemplateProxyOptions options = (TemplateProxyOptions)this.template.Clone();
                options.TemplateName = this.uxTemplate.Template;
                // For example, a stored AssignByName of "Invoice" that the user clears in the list
                // reads back with Action None.
                options.Action = string.IsNullOrEmpty(options.TemplateName) ? AssignTemplateAction.None : AssignTemplateAction.AssignByName;
                return options;
            }
            set
            {
                this.template = value ?? new TemplateProxyOptions();
                // Any action other than AssignByName shows an empty list, and reading Template
                // back then gives None unless a name is picked.
                this.uxTemplate.Template = this.template.Action == AssignTemplateAction.AssignByName ? this.template.TemplateName : string.Empty;
                // The filter is set here as well, without waiting for the list's ValueChanged.
                this.uxFieldValues.TemplateToFilterBy = this.uxTemplate.Template;
            }
        }

        public List<FieldValue> FieldValues
        {
            get { return this.uxFieldValues.FieldValues; }
            set { this.uxFieldValues.FieldValues = value; }
        }

        /// <summary>Gives the template list the tokens of the activity again.</summary>
        public void RefreshTokens()
        {
            // Reuses the template list's own token filter and its user state; with no Context, the
            // proxy passed is null.
            this.uxTemplate.SetProxyTokens(this.context == null ? null : this.context.Instance as IActivityProxyEx, this.uxTemplate.TokenFilter, this.uxTemplate.TokenFilterUserState);
        }
    }

    /// <summary>
    /// The e-mail page of the routing dialog: the e-mails the step sends, by name; the one selected is edited below
    /// (its message, and when it is sent again), Add makes another, Remove takes the selected one out.
    /// </summary>
    public class EmailTabPage : RtlUserControl
    {
        /// <summary>
        /// Each item is one RoutingEmailOptions object; selecting one shows it in uxSchedule.
        /// </summary>
        private readonly ListBox uxEmails = new ListBox { Dock = DockStyle.Top, Height = 80, IntegralHeight = false };
        private readonly EmailScheduleControl uxSchedule = new EmailScheduleControl { Dock = DockStyle.Fill, Visible = false };
        private readonly Button uxAdd = new Button { Text = CommonWorkflowStrings.Add, AutoSize = true };
        private readonly Button uxRemove = new Button { Text = CommonWorkflowStrings.Remove, AutoSize = true };
        private bool readOnly;

        public EmailTabPage()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.Add(this.uxAdd);
            buttons.Controls.Add(this.uxRemove);
            // The Fill editor is added first and the list last, so the list is at the top, the
            // buttons sit below it, and the editor fills the rest.
            this.Controls.Add(this.uxSchedule);
            this.Controls.Add(buttons);
            this.Controls.Add(this.uxEmails);
            // The new e-mail is selected right away, which shows it in the editor through
            // SelectedIndexChanged.
            this.uxAdd.Click += (s, e) => this.uxEmails.SelectedIndex = this.uxEmails.Items.Add(new RoutingEmailOptions());
            this.uxRemove.Click += (s, e) =>
            {
                if (this.uxEmails.SelectedIndex >= 0)
                    this.uxEmails.Items.RemoveAt(this.uxEmails.SelectedIndex);
            };
            this.uxEmails.SelectedIndexChanged += (s, e) =>
            {
                // With nothing selected, the editor is hidden and LoadOptions gets null.
                this.uxSchedule.Visible = this.uxEmails.SelectedItem != null;
                this.uxSchedule.LoadOptions(this.uxEmails.SelectedItem as RoutingEmailOptions);
            };
            this.uxSchedule.ValueChanged += (s, e) =>
            {
                // Putting the same object back into its slot makes the list show the e-mail's new
                // text after an edit.
                if (this.uxEmails.SelectedIndex >= 0)
                    this.uxEmails.Items[this.uxEmails.SelectedIndex] = this.uxEmails.SelectedItem;
            };
            this.uxSchedule.ValidateToken += (s, e) => this.ValidateToken?.Invoke(this, e);
            // Passes the schedule control on as sender, unlike ValidateToken, which gives the page
            // as sender.
            this.uxSchedule.ShowTokenDialog += (s, e) => this.ShowTokenDialogForSchedule?.Invoke(s, e);
            this.uxSchedule.ShowTokenEditor += (s, e) =>
            {
                // With no handler, the schedule control handles the token editor itself; with one,
                // the dialog handles it and the event is marked cancelled.
                if (this.ShowTokenDialog == null)
                    return;
                this.ShowTokenDialog(e.Control, e);
                e.Cancel = true;
            };
            this.uxSchedule.CustomizeTokens += (s, e) =>
            {
                RequestEventArgs<IEnumerable<Token>> request = new RequestEventArgs<IEnumerable<Token>>();
                this.GetCustomTokens?.Invoke(this, request);
                // When the dialog gives no tokens, none are added.
                if (request.Value == null)
                    return;
                // The dialog's tokens are bound into one TokenData for the activity and added to
                // the tokens the editor offers.
                TokenData custom = new TokenData(this.Context == null ? null : this.Context.Instance as IActivityProxyEx);
                // UnionWith merges them into BoundTokens, so a token already there is not added
                // twice.
                custom.BoundTokens.UnionWith(request.Value);
                e.Tokens.Add(custom);
            };
        }

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>Asks the dialog to show its token dialog for the e-mail control (the sender).</summary>
        public event EventHandler ShowTokenDialog;

        /// <summary>Asks the dialog for its own tokens (the repository's fields, the reminder count).</summary>
        public event EventHandler<RequestEventArgs<IEnumerable<Token>>> GetCustomTokens;

        public event HandledEventHandler ShowTokenDialogForSchedule;

        public ITypeDescriptorContext Context
        {
            get { return this.uxSchedule.Context; }
            set { this.uxSchedule.Context = value; }
        }

        public IServiceProvider Provider
        {
            get { return this.uxSchedule.Provider; }
            set { this.uxSchedule.Provider = value; }
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                this.uxSchedule.ReadOnly = value;
                this.uxAdd.Enabled = this.uxRemove.Enabled = !value;
            }
        }

        /// <summary>The e-mails (copies are edited).</summary>
        public List<RoutingEmailOptions> Emails
        {
            get
            {
                // A new list on each read, holding the listed objects themselves in list order,
                // including e-mails added with Add.
                List<RoutingEmailOptions> emails = new List<RoutingEmailOptions>();
                foreach (RoutingEmailOptions email in this.uxEmails.Items)
                    emails.Add(email);
                return emails;
            }
            set
            {
                this.uxEmails.Items.Clear();
                // A null list just empties the list box.
                foreach (RoutingEmailOptions email in value ?? new List<RoutingEmailOptions>())
                    this.uxEmails.Items.Add(email.Clone());
                // Clearing the items removes the selection, so the editor is hidden until an
                // e-mail is selected.
                this.uxSchedule.Visible = false;
            }
        }

        /// <summary>The e-mail control offers the activity's tokens that the filter keeps.</summary>
        public void LoadTokens(Func<Token, object, bool> filterActivityTokens)
        {
            // The filter is set before RefreshContext, so the refresh already applies it.
            this.uxSchedule.TokenFilter = filterActivityTokens;
            this.uxSchedule.RefreshContext();
        }
    }
}
