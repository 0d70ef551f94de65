/*
 * A modal dialog that searches a chosen trustee directory for users and fills three token boxes
 * for To, CC and BCC addresses, which callers read back through the address properties. The
 * constructor gathers the directories, either from the caller or from ActivityActions, and hands
 * them to the three boxes and to the address-book drop-down. If the context instance is an
 * activity proxy, it also gives the boxes the proxy's tokens. Selecting a directory clears old
 * results, and the search fills the results list. The insert buttons and item activation copy
 * selected results into a box. Token events raised by the boxes are relayed to subscribers of the
 * ITokenEditorHost events, and the focus target chosen through SetFocus is applied again once the
 * form is shown.
 */
using System;
using System.Windows.Forms;

using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel;
using Obnevio.Workflow.Activities.Email.UI;
using Obnevio.UI;
using Obnevio.Project;
using LfUI = Obnevio.UI;

namespace Obnevio.Workflow.Activities.Email
{
    internal partial class EmailAddressBrowser : Form, ITokenEditorHost
    {
        /// <summary>
        /// Which control SetFocus moves focus to; ActiveDirectoryList targets the search results
        /// list rather than an address box.
        /// </summary>
        public enum FocusTarget
        {
            To,
            CC,
            BCC,
            ActiveDirectoryList
        }

        /// <summary>
        /// Its Instance is tested for IActivityProxyEx both in the constructor, to load tokens into
        /// the boxes, and in ShowTokenBindingDialog.
        /// </summary>
        private ITypeDescriptorContext context;

        private IServiceProvider provider;

        /// <summary>
        /// Holds the directories as a list of their own, filled once in the constructor and exposed
        /// through TrusteeDirectories.
        /// </summary>
        private List<TrusteeDirectory> trusteeDirectories;

        /// <summary>
        /// Last target passed to SetFocus; OnShown applies it again, because a Focus call made
        /// before the form is visible may not take effect.
        /// </summary>
        private FocusTarget initialFocusTarget;

        /// <summary>
        /// Passing null for the directories makes the full constructor load them from
        /// ActivityActions.GetTrusteeDirectories.
        /// </summary>
        public EmailAddressBrowser(ITypeDescriptorContext context, IServiceProvider provider)
            : this(context, provider, null)
        {
        }

        /// <summary>
        /// Creates a new instance of the EmailAddressBrowser
        /// </summary>
        /// <param name="availableDirectories">
        /// A collection of directories to browse. A -null- value indicates that
        /// EmailAddessBrowser should create one based on the current configuration of the Obnevio SDK.
        /// </param>
        public EmailAddressBrowser(ITypeDescriptorContext context, IServiceProvider provider, IEnumerable<TrusteeDirectory> availableDirectories)
        {
            // Must run first, since every control used below is created here.
            InitializeComponent();

            this.context = context;
            this.provider = provider;

            if (availableDirectories != null)
            {
                // Enumerates the caller's sequence once into a new list, so later changes to that
                // list do not change this dialog.
                trusteeDirectories = new List<TrusteeDirectory>(availableDirectories);
            }
            else
            {
                trusteeDirectories = new List<TrusteeDirectory>(ActivityActions.GetTrusteeDirectories());
            }

            if (trusteeDirectories != null)
            {
                uxToAddresses.SetProviders(trusteeDirectories, trusteeDirectories != null);
                uxCCAddresses.SetProviders(trusteeDirectories, trusteeDirectories != null);
                uxBCCAddresses.SetProviders(trusteeDirectories, trusteeDirectories != null);

                // The directory objects themselves are the combo items; GetSelectedProvider casts
                // SelectedItem back to TrusteeDirectory.
                foreach (TrusteeDirectory dir in trusteeDirectories)
                {
                    uxAddressBook.Items.Add(dir);
                }
            }

            IActivityProxyEx proxy = context.Instance as IActivityProxyEx;
            if (proxy != null)
            {
                // All three boxes receive the same token type mask, so they offer the same proxy
                // tokens.
                uxToAddresses.SetProxyTokens(proxy, TokenMetaTypes.IsString | TokenMetaTypes.IsDate | TokenMetaTypes.IsBool | TokenMetaTypes.IsInteger | TokenMetaTypes.IsXml | TokenMetaTypes.IsDecimal | TokenMetaTypes.IsLongInteger | TokenMetaTypes.IsTrustee, TokenMetaTypes.None);
                uxCCAddresses.SetProxyTokens(proxy, TokenMetaTypes.IsString | TokenMetaTypes.IsDate | TokenMetaTypes.IsBool | TokenMetaTypes.IsInteger | TokenMetaTypes.IsXml | TokenMetaTypes.IsDecimal | TokenMetaTypes.IsLongInteger | TokenMetaTypes.IsTrustee, TokenMetaTypes.None);
                uxBCCAddresses.SetProxyTokens(proxy, TokenMetaTypes.IsString | TokenMetaTypes.IsDate | TokenMetaTypes.IsBool | TokenMetaTypes.IsInteger | TokenMetaTypes.IsXml | TokenMetaTypes.IsDecimal | TokenMetaTypes.IsLongInteger | TokenMetaTypes.IsTrustee, TokenMetaTypes.None);
            }

            // Each box's CustomizeTokens request is routed through HandleCustomizeControlTokens to
            // this form's own CustomizeTokens subscribers.
            uxToAddresses.CustomizeTokens += HandleCustomizeControlTokens;
            uxCCAddresses.CustomizeTokens += HandleCustomizeControlTokens;
            uxBCCAddresses.CustomizeTokens += HandleCustomizeControlTokens;

            // Records To as the default target, so OnShown focuses the To box unless the caller
            // calls SetFocus with another target first.
            SetFocus(FocusTarget.To);
        }

        /// <summary>
        /// True when no settings object exists or when the setting is enabled; it is passed to
        /// every Generate and Add call in the address properties and in item activation.
        /// </summary>
        protected bool AutoResolveEmails
        {
            get
            {
                return WFSettings.Current == null || WFSettings.Current.AutomaticallyResolveEmails;
            }
        }

        /// <summary>
        /// The getter builds its list from the box content on each read. The setter passes the list
        /// to AddEmailAddresses, and null is ignored, so the box stays as it was; CC and BCC follow
        /// the same pattern.
        /// </summary>
        public List<string> ToAddresses
        {
            get
            {
                return uxToAddresses.GenerateEmailAddresses(AutoResolveEmails);
            }
            set
            {
                if (value != null)
                {
                    uxToAddresses.AddEmailAddresses(value, AutoResolveEmails);
                }
            }
        }

        public List<string> CCAddresses
        {
            get
            {
                return uxCCAddresses.GenerateEmailAddresses(AutoResolveEmails);
            }
            set
            {
                if (value != null)
                {
                    uxCCAddresses.AddEmailAddresses(value, AutoResolveEmails);
                }
            }
        }

        public List<string> BCCAddresses
        {
            get
            {
                return uxBCCAddresses.GenerateEmailAddresses(AutoResolveEmails);
            }
            set
            {
                if (value != null)
                {
                    uxBCCAddresses.AddEmailAddresses(value, AutoResolveEmails);
                }
            }
        }

        public IEnumerable<TrusteeDirectory> TrusteeDirectories
        {
            get
            {
                return this.trusteeDirectories;
            }
        }

        /// <summary>
        /// Setting SelectedIndex to 0 raises SelectedIndexChanged, which clears the results and
        /// updates the search button. The direct UpdateFindButton call covers the case of an empty
        /// list, where no event fires.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (uxAddressBook.Items.Count > 0)
            {
                uxAddressBook.SelectedIndex = 0;
            }

            UpdateFindButton();
            base.OnLoad(e);
        }

        /// <summary>
        /// Base runs first so the form is shown before focus is set again.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            SetFocus(initialFocusTarget);
        }

        /// <summary>
        /// Returns null when the context has no activity proxy or the dialog is not closed with OK;
        /// the dialog is asked for string-typed tokens.
        /// </summary>
        private string ShowTokenBindingDialog()
        {
            IActivityProxyEx proxy = context.Instance as IActivityProxyEx;
            if (proxy != null)
            {
                using (TokenBindingDialog dlg = new TokenBindingDialog(proxy, proxy.GetTokenService(), null, typeof(string)))
                {
                    if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        return dlg.TokenValue;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Set the control that should have focus when displayed
        /// </summary>
        public void SetFocus(FocusTarget target)
        {
            // Stored before the switch so that OnShown can repeat the same focus change.
            this.initialFocusTarget = target;

            switch (target)
            {
                case FocusTarget.To:
                    uxToAddresses.Focus();
                    break;
                case FocusTarget.CC:
                    uxCCAddresses.Focus();
                    break;
                case FocusTarget.BCC:
                    uxBCCAddresses.Focus();
                    break;
                case FocusTarget.ActiveDirectoryList:
                    uxTrustees.Focus();
                    break;
            }
        }

        private void SearchBox_TextChanged(object sender, EventArgs e)
        {
            UpdateFindButton();
        }

        /// <summary>
        /// Both conditions are needed: text typed while no directory is selected leaves the button
        /// disabled.
        /// </summary>
        private void UpdateFindButton()
        {
            uxSearch.Enabled = uxSearchValue.Text.Length > 0 && GetSelectedProvider() != null;
        }

        /// <summary>
        /// Reads the address from the e-mail column, subitem 1, and also counts a failed
        /// AddEmailAddress as missing. The message depends on how many items are selected, not how
        /// many failed: with three selected and one without an address, the plural warning shows.
        /// </summary>
        private void ToButton_Click(object sender, EventArgs e)
        {
            bool missingEmail = false;
            if (uxTrustees.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in uxTrustees.SelectedItems)
                {
                    string email = item.SubItems[1].Text;
                    if (!string.IsNullOrEmpty(email))
                    {
                        missingEmail |= !uxToAddresses.AddEmailAddress(email, true);
                    }
                    else
                    {
                        missingEmail = true;
                    }
                }
            }

            if (missingEmail && uxTrustees.SelectedItems.Count > 1)
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.UsersHaveNoEmail, Text);
            }
            else if (missingEmail)
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.UserHasNoEmail, Text);
            }
        }

        private void CCButton_Click(object sender, EventArgs e)
        {
            bool missingEmail = false;
            if (uxTrustees.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in uxTrustees.SelectedItems)
                {
                    // Uses the item's Tag, the qualified name set in uxFind_Click, rather than the
                    // e-mail column. Only an empty tag sets missingEmail, since the result of
                    // AddEmailAddress is not checked.
                    string email = (string)item.Tag;
                    if (!string.IsNullOrEmpty(email))
                    {
                        uxCCAddresses.AddEmailAddress(email, true);
                    }
                    else
                    {
                        missingEmail = true;
                    }
                }
            }

            if (missingEmail && uxTrustees.SelectedItems.Count > 1)
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.UsersHaveNoEmail, Text);
            }
            else if (missingEmail)
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.UserHasNoEmail, Text);
            }
        }

        private void BCCButton_Click(object sender, EventArgs e)
        {
            bool missingEmail = false;
            if (uxTrustees.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in uxTrustees.SelectedItems)
                {
                    // Same rule as the CC handler: the Tag is inserted, and only an empty tag
                    // counts as missing.
                    string email = (string)item.Tag;
                    if (!string.IsNullOrEmpty(email))
                    {
                        uxBCCAddresses.AddEmailAddress(email, true);
                    }
                    else
                    {
                        missingEmail = true;
                    }
                }
            }

            if (missingEmail && uxTrustees.SelectedItems.Count > 1)
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.UsersHaveNoEmail, Text);
            }
            else if (missingEmail)
            {
                RtlMessageBox.ShowError(this, ActivityWarnings.UserHasNoEmail, Text);
            }
        }

        private string helpTopic = "Find User (E-mail)";

        /// <summary>
        /// Marks the request handled and opens the topic with the F1 source, while btnHelp_Click
        /// opens the same topic with the button source.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true;
            ShowHelp(false);
            base.OnHelpRequested(hevent);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, helpTopic, true, fromButton ? Project.HelpEventSource.FromButton : Project.HelpEventSource.FromF1, null);
        }

        /// <summary>
        /// Adds each selected item's Tag to the box whose insert button currently contains focus;
        /// when none of those three buttons has focus, nothing is added.
        /// </summary>
        private void lvItems_ItemActivate(object sender, EventArgs e)
        {
            if (uxTrustees.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in uxTrustees.SelectedItems)
                {
                    if (uxInsertIntoToAddresses.ContainsFocus)
                    {
                        uxToAddresses.AddEmailAddress((string)item.Tag, this.AutoResolveEmails);
                    }
                    else if (uxInsertIntoCCAddresses.ContainsFocus)
                    {
                        uxCCAddresses.AddEmailAddress((string)item.Tag, this.AutoResolveEmails);
                    }
                    else if (uxInsertIntoBCCAddresses.ContainsFocus)
                    {
                        uxBCCAddresses.AddEmailAddress((string)item.Tag, this.AutoResolveEmails);
                    }
                }
            }
        }

        /// <summary>
        /// Results belong to the previous directory, so they are dropped whenever the selection
        /// changes.
        /// </summary>
        private void SelectedProviderChanged(object sender, EventArgs e)
        {
            uxTrustees.Items.Clear();
            UpdateFindButton();
        }

        /// <summary>
        /// Token text is added with resolution turned off, so it is kept as typed rather than
        /// looked up in a directory.
        /// </summary>
        private void toTokenButton_Click(object sender, EventArgs e)
        {
            string tokenValue = ShowTokenBindingDialog();
            if (!string.IsNullOrEmpty(tokenValue))
            {
                uxToAddresses.AddEmailAddress(tokenValue, false);
            }
        }

        private void ccTokenButton_Click(object sender, EventArgs e)
        {
            string tokenValue = ShowTokenBindingDialog();
            if (!string.IsNullOrEmpty(tokenValue))
            {
                uxCCAddresses.AddEmailAddress(tokenValue, false);
            }
        }

        private void bccTokenButton_Click(object sender, EventArgs e)
        {
            string tokenValue = this.ShowTokenBindingDialog();
            if (!string.IsNullOrEmpty(tokenValue))
            {
                uxBCCAddresses.AddEmailAddress(tokenValue, false);
            }
        }

        /// <summary>
        /// Wraps the text in asterisks: "smith" becomes "*smith*", and "*smith" also becomes
        /// "*smith*". Any exception from the lookup or search is shown through ShortErrorDialog
        /// instead of escaping the click handler.
        /// </summary>
        private void uxFind_Click(object sender, EventArgs e)
        {
            try
            {
                string search = this.uxSearchValue.Text;
                if (!search.StartsWith("*"))
                {
                    search = "*" + search;
                }
                if (!search.EndsWith("*"))
                {
                    search += "*";
                }

                TrusteeDirectory selectedDirectory = GetSelectedProvider();
                if (selectedDirectory != null)
                {
                    // A directory without a backing object is reported as not found by the catch
                    // block below.
                    if (selectedDirectory.Properties.BackingObject == null)
                    {
                        throw WER.NewException(WFErr.TrusteeDirectoryNotFound);
                    }

                    // The list stays disabled until at least one result is added, so when no
                    // matches are found it remains empty and disabled.
                    uxTrustees.Enabled = false;
                    uxTrustees.Items.Clear();

                    // The e-mail property is requested so that GetProperty in the loop below can
                    // fill the e-mail column.
                    TrusteeProperty[] requiredProperties = new TrusteeProperty[] { selectedDirectory.Properties.EmailProperty };

                    search = search.Trim();

                    List<TrusteeSearchResult> matches = new List<TrusteeSearchResult>(
                        selectedDirectory.Search(null, search, requiredProperties));
                    if (matches.Count == 0)
                    {
                        RtlMessageBox.Show(this, ActivityWarnings.NoUsersFound, this.Text, MessageBoxButtons.OK, MessageBoxIcon.None);
                    }
                    else
                    {
                        foreach (TrusteeSearchResult value in matches)
                        {
                            // Columns hold display text, e-mail and account name; the Tag holds
                            // the qualified name that the CC, BCC and activation paths insert.
                            ListViewItem item = new ListViewItem(value.ToString());
                            item.SubItems.Add(value.GetProperty(selectedDirectory.Properties.EmailProperty.Name));
                            item.SubItems.Add(value.AccountName);
                            item.Tag = value.QualifiedName;
                            uxTrustees.Items.Add(item);
                            uxTrustees.Enabled = true;
                        }

                        // Preselecting the first result and focusing the list lets the user press
                        // an insert button at once.
                        uxTrustees.Items[0].Selected = true;
                        uxTrustees.Focus();
                    }
                }
            }
            catch (Exception exc)
            {
                ShortErrorDialog.ShowDialog(exc, this.Text, this);
            }
        }
        /// <summary>
        /// Special-case the enter key to allow a search without
        /// providing a confirmation event
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true stops Enter from reaching the AcceptButton, which would close the
            // dialog with OK. If the search button is disabled, PerformClick raises no Click, yet
            // the key is still consumed.
            if (keyData == Keys.Enter && uxSearchValue.ContainsFocus)
            {
                if (!String.IsNullOrEmpty(uxSearchValue.Text))
                {
                    uxSearch.PerformClick();
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Gets the currently selected address book inside the window
        /// </summary>
        private TrusteeDirectory GetSelectedProvider()
        {
            // Null when nothing is selected or the item is not a TrusteeDirectory.
            TrusteeDirectory dir = this.uxAddressBook.SelectedItem as TrusteeDirectory;

            return dir;
        }

        #region ITokenEditorHost Members

        /// <summary>
        /// Allow display of the token binding dialog
        /// </summary>
        public event EventHandler<ShowTokenEditorArgs> ShowTokenEditor;

        /// <summary>
        /// Called to customize the tokens shown for a the text boxes(For Address Books and Address Data Types)
        /// </summary>
        public event EventHandler<CustomizeTokensArgs> CustomizeTokens;

        /// <summary>
        /// Called to validate a token inside the text boxes that have a token (For Address Books and Address Data Types)
        /// </summary>
        public event EventHandler<LfUI.TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Sets Handled only when a subscriber exists; otherwise the box's event stays unhandled.
        /// </summary>
        private void HandleShowTokenDialogEvent(object sender, HandledEventArgs e)
        {
            if (ShowTokenEditor != null)
            {
                ShowTokenEditorArgs args = new ShowTokenEditorArgs(sender as ControlWithTokensMenu);
                ShowTokenEditor(sender, args);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Relays the box's request, with sender cast to ControlWithTokensMenu, or null when the
        /// cast fails, and with the box's token collection from e.Value.
        /// </summary>
        private void HandleCustomizeControlTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (CustomizeTokens != null)
            {
                CustomizeTokensArgs args = new CustomizeTokensArgs(sender as ControlWithTokensMenu, e.Value);
                CustomizeTokens(sender, args);
            }
        }

        /// <summary>
        /// Re-raised with this form as sender, but with the same args object, so anything
        /// subscribers set on it is seen by the raising box.
        /// </summary>
        private void HandleValidateToken(object sender, LfUI.TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }
        #endregion
    }
}
