/*
 * Wraps a template combo box in a tokens-menu host, so the user can pick a repository template by
 * name or enter a token in its place. The list loads lazily: when the combo asks for data, the
 * names are fetched over a connection built from the profile behind Context. The current Template
 * is then reselected, or kept as an extra "token item" when no repository name matches. That
 * single tokenItem is shared by the Template setter, the delay-load handler and the lost-focus
 * handler, which add, select and remove it. Token choices from the menu or the token dialog flow
 * back through Template and raise ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.UI;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.AssignTemplate.UI
{
    public partial class TemplateDropDownControl : ControlWithTokensMenu
    {
        #region Events

        public event EventHandler ValueChanged;

        #endregion Events

        #region Constructor

        public TemplateDropDownControl()
        {
            InitializeComponent();

            // Hooked after InitializeComponent, because uxTemplate does not exist until then.
            this.uxTemplate.LostFocus += new EventHandler(uxTemplate_LostFocus);
        }

        #endregion Constructor

        #region Member Variables

        /// <summary>
        /// Holds the one extra entry used for a value that matches no loaded template name. At most
        /// one such entry is kept in the list at a time.
        /// </summary>
        private TemplateInformation tokenItem = new TemplateInformation();

        private TemplateComboBox uxTemplate;

        #endregion Member Variables


        #region Public methods

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Template
        {
            get
            {
                // Any selection that is not a TemplateInformation, including no selection, reads
                // as an empty string.
                if (this.uxTemplate.SelectedItem is TemplateInformation)
                    return ((TemplateInformation)this.uxTemplate.SelectedItem).Name;
                else
                    return string.Empty;
            }
            set
            {
                // Setting the current name again is a no-op. Otherwise the previous token item is
                // dropped first, so stale token entries do not pile up.
                if (Template != value)
                {
                    // Remove token item
                    this.uxTemplate.Items.Remove(this.tokenItem);

                    if (this.uxTemplate.IsDataLoaded)
                    {
                        // Look for matching item
                        bool match = false;
                        // Every list item is cast to TemplateInformation, so the list must hold
                        // only that type.
                        foreach (TemplateInformation ti in this.uxTemplate.Items)
                        {
                            // The comparison is case-sensitive. For example, "invoice" does not
                            // match a loaded "Invoice" and becomes a token item.
                            if (string.Equals(ti.Name, value))
                            {
                                this.uxTemplate.SelectedItem = ti;
                                match = true;
                                break;
                            }
                        }

                        // Create token item for non-matching strings
                        if (!match)
                        {
                            // The -1 marks this as a synthesized entry rather than one read from
                            // the repository.
                            this.tokenItem = new TemplateInformation(value, -1);
                            this.uxTemplate.Items.Add(this.tokenItem);
                            this.uxTemplate.SelectedItem = this.tokenItem;
                        }
                    }
                    else
                    {
                        // Create token item for non-matching strings
                        this.tokenItem = new TemplateInformation(value, -1);
                        // Before the list is loaded, any value becomes a token item. The
                        // delay-load handler later swaps it for the real entry when a name
                        // matches.
                        this.uxTemplate.Items.Add(this.tokenItem);
                        this.uxTemplate.SelectedItem = this.tokenItem;
                    }
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDataLoaded  
        {
            get
            {
                return this.uxTemplate.IsDataLoaded;
            }
            set
            {
                this.uxTemplate.IsDataLoaded = value;
            }
        }

        /// <summary>
        /// Passes straight to the combo box. Callers clear IsDataLoaded first when they want the
        /// list fetched again.
        /// </summary>
        public void UpdateList()
        {
            this.uxTemplate.UpdateList();
        }

        #endregion Public methods

        #region protected methods

        /// <summary>
        /// The base runs first. Only menu items whose value is a string are handled here, and they
        /// are wrapped as a token before being applied.
        /// </summary>
        protected override void OnTokenClicked(HandledEventArgs<TokenListMenuItem> e)
        {
            base.OnTokenClicked(e);

            if (e.Value.Value is string)
            {
                e.Handled = true;

                string token = TokenParser.CreateToken((string)e.Value.Value);
                // ValueChanged fires only when the token differs from the current value.
                if (this.Template != token)
                {
                    this.Template = token;
                    this.OnValueChanged();
                }
            }
        }

        /// <summary>
        /// External handlers get the first chance. If none handles the request, this control marks
        /// it handled and shows its own token dialog.
        /// </summary>
        protected override void OnShowTokenDialog(System.ComponentModel.HandledEventArgs e)
        {
            // Check for handler
            FireOnShowTokenDialogEvent(e);

            if (e.Handled)
                return;

            e.Handled = true;

            // Generate Token
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                IProxyTokenService dService = this.TokenDesignerService;
                // With no proxy or no token service, the event is still marked handled but no
                // dialog appears.
                if (this.Proxy != null && dService != null)
                {

                    TokenCollection tokens = dService.RetrieveTokenDataFromContextActivity(this.Proxy);
                    // Tokens from the activity are added only when AlsoLoadActivityTokens is set.
                    // Either way, OnCustomizeTokens can then extend the collection.
                    if (this.AlsoLoadActivityTokens)
                    {
                        tokens.Add(dService.RetrieveActivityTokens(this.Proxy));
                    }

                    // Add additional tokens
                    OnCustomizeTokens(tokens);

                    EventHandler<RequestEventArgs<Token, TokenParserMatch>> unhandledTokenhandler = null;
                    // The dialog starts from the current Template and returns the edited value.
                    string value = ControlWithTokensMenu.ShowTokenDialog(this, this.Proxy, this.Template, tokens, null, unhandledTokenhandler, this.TokenResolver, this.TokenFilter, this.TokenFilterUserState);

                    if (this.Template != value)
                    {
                        this.Template = value;
                        this.OnValueChanged();
                    }
                    // Runs whenever the dialog was shown, even if the value did not change.
                    OnAfterShowTokenDialog(this, EventArgs.Empty);
                }
            }
            finally
            {
                // Restores the cursor even when token retrieval or the dialog throws.
                Cursor.Current = Cursors.Default;
            }

        }

        protected virtual void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        #endregion protected methods

        #region Private methods

        /// <summary>
        /// Resolves only when Context.Instance implements IConnectionProfile. Otherwise it is null,
        /// and template loading is cancelled.
        /// </summary>
        private ConnectionProfile Profile
        {
            get
            {
                IConnectionProfile contextInstance = Context != null ? Context.Instance as IConnectionProfile : null;

                return contextInstance != null ? contextInstance.ConnectionProfile : null;
            }
        }

        private void uxTemplate_ValueChanged(object sender, Obnevio.UI.ComboBoxEx.ValueChangedEventArgs e)
        {
            this.OnValueChanged();
        }


        /// <summary>
        /// Runs when the combo needs its items. It is cancelled when no profile is available.
        /// </summary>
        private void uxTemplate_DelayLoadData(object sender, Obnevio.UI.ComboBoxEx.DelayLoadEventArgs e)
        {
            // Load Templates
            ConnectionProfile profile = this.Profile;
            if (profile != null)
            { 
                try
                {
                    Cursor.Current = Cursors.WaitCursor;

                    // The current value is read before any items are added, so it can be
                    // reselected once the list is filled.
                    object value = this.Template;
                    ConnectionInfo ci = profile.ToConnectionInfo();
                    // The connection is opened only for this fetch and closed by the using block.
                    using (LFConnection connection = LFConnection.OpenConnection(ci))
                    {
                        foreach (LFTemplate item in connection.Repository.GetAllTemplates())
                        {
                            TemplateInformation ti = new TemplateInformation(item.Name, -1);
                            e.Add(ti);
                            // When the current value matches a repository name, that loaded entry
                            // is selected.
                            if (object.Equals(value, item.Name))
                            {
                                e.SelectedItem = ti;
                            }
                        }
                    }

                    // A non-empty value that matched nothing is kept as a selected token item, so
                    // tokens survive a list load. An empty value leaves nothing selected.
                    if (!e.SelectedItemWasSet && (!string.IsNullOrEmpty((string)value)))
                    {
                        this.tokenItem = new TemplateInformation((string)value, -1);
                        e.Add(this.tokenItem);
                        e.SelectedItem = this.tokenItem;
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
            else
            {
                e.Cancel = true;
            }

        }

        private void uxTemplate_LostFocus(object sender, EventArgs e)
        {
            // When focus leaves and some other entry is selected, the token item is removed so
            // that only real templates remain listed.
            if (this.uxTemplate.Items.Contains(this.tokenItem))
            {
                // If the user didn't select the token item, remove the token item since it's not valid now
                if (this.uxTemplate.SelectedItem != this.tokenItem)
                {
                    this.uxTemplate.Items.Remove(this.tokenItem);
                }
            }
        }

        #endregion Private methods


        #region Nested Types

        /// <summary>
        /// Lets the token dialog machinery read and write the value through the combo box, which
        /// forwards to the host's Template.
        /// </summary>
        private class TemplateComboBox : ComboBoxEx, ControlWithTokensMenu.ITokenDialogValueHandler
        {
            private TemplateDropDownControl Host
            {
                get
                {
                    // Assumes the parent is a TemplateDropDownControl. It is null before the combo
                    // box has been parented.
                    return (TemplateDropDownControl)Parent;
                }
            }

            public string Value
            {
                get
                {
                    // Without a host, Value reads as null and writes are ignored.
                    if (this.Host != null)
                    {
                        return this.Host.Template;
                    }

                    return null;
                }
                set
                {
                    if (this.Host != null)
                    {
                        this.Host.Template = value;
                    }
                }
            }
        }

        #endregion Nested Types
    }
}
