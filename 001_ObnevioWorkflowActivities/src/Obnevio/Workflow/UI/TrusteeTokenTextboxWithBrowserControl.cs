using System;
using System.ComponentModel;
using Obnevio.Connection;
using Obnevio.UI;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// A textbox for entering ldap users that supports tokens and launching from a button <see cref="Obnevio.Workflow.UI.ChooseTrusteeDialog"/>
    /// </summary>
    public class TrusteeTokenTextboxWithBrowserControl : RtlUserControl
    {
        /// <summary>
        /// A flag that determines whether the trustee dialog launched by the browse button shows user groups.
        /// </summary>
        bool showGroups;

        /// <summary>
        /// A flag that determines whether the trustee dialog launched by the browse button shows the users type.
        /// </summary>
        bool showTypeColumn = true;

        IContainer components;
        TokenTextboxWithMenu uxTokenTextbox;
        Button uxBrowse;

        /// <summary>
        /// Event that is fired when the browse button is clicked with a request that the connection profile for it is returned.
        /// </summary>
        public event EventHandler<Obnevio.RequestEventArgs<ConnectionProfile>> RequestConnectionProfile;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TrusteeTokenTextboxWithBrowserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DefaultValue only affects designer serialization and reset. The actual value lives in
        /// the inner token box.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowTokenDialogItem
        {
            get
            {
                return uxTokenTextbox.ShowTokenDialogItem;
            }
            set
            {
                uxTokenTextbox.ShowTokenDialogItem = value;
            }
        }

        /// <summary>
        /// The backing field starts false, matching the declared default.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowGroups
        {
            get
            {
                return showGroups;
            }
            set
            {
                showGroups = value;
            }
        }

        /// <summary>
        /// Sets the available tokens for the control based upon the specified proxy.
        /// </summary>
        /// <param name="proxy">The basis for the list of tokens.</param>
        /// <param name="additionalExcludeFilters">Filters for tokens to exclude.</param>
        /// <param name="includeFilters">Filters for the tokens to include.</param>
        public void SetProxyTokens(IActivityProxyEx proxy, TokenMetaTypes additionalExcludeFilters, TokenMetaTypes includeFilters)
        {
            uxTokenTextbox.SetProxyTokens(proxy, additionalExcludeFilters, includeFilters);
        }

        /// <summary>
        /// The title to use when displaying the <see cref="ChooseTrusteeDialog"/>.
        /// </summary>
        public string TrusteeDialogTitle { get; set; }

        /// <summary>
        /// The instruction text to use when displaying the <see cref="ChooseTrusteeDialog"/>.
        /// </summary>
        public string TrusteeDialogInstructions
        {
            get;
            set;
        }

        /// <summary>
        /// The instruction text to use on the 'Search' tab when displaying the <see cref="ChooseTrusteeDialog"/>.
        /// </summary>
        public string TrusteeDialogSearchInstructions
        {
            get;
            set;
        }

        /// <summary>
        /// A flag that determines whether the trustee dialog launched by the browse button shows the users type.
        /// </summary>
        public bool TrusteeDialogShowTypeColumn
        {
            get
            {
                return showTypeColumn;
            }
            set
            {
                showTypeColumn = value;
            }
        }

        /// <summary>
        /// The TokenTextBox control that this token provides a browse button.
        /// </summary>
        public TokenTextBox TextBox
        {
            get { return uxTokenTextbox.TextBox; }
        }

        /// <summary>
        /// Gets or sets the value for the textbox.
        /// </summary>
        public string Value
        {
            get { return uxTokenTextbox.Value; }
            set { uxTokenTextbox.Value = value; }
        }

        /// <summary>
        /// Gets or sets whether the textbox is read-only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return uxTokenTextbox.ReadOnly;
            }
            set
            {
                uxTokenTextbox.ReadOnly = value;
                // The browse button is disabled while read-only so the picker cannot overwrite the
                // text.
                uxBrowse.Enabled = !value;
            }
        }

        /// <summary>
        /// Sets the available tokens for the control based upon the specified proxy.
        /// </summary>
        /// <param name="proxy">The basis for the list of tokens.</param>
        /// <param name="types">The types of tokens to include.</param>
        public void SetProxyTokens(IActivityProxyEx proxy, TokenMetaTypes types)
        {
            uxTokenTextbox.SetProxyTokens(proxy, types);
        }

        public void SetTokenFilter(Func<Token, object, bool> filter, object state)
        {
            // The filter and its state are always replaced together.
            this.uxTokenTextbox.TokenFilter = filter;
            this.uxTokenTextbox.TokenFilterUserState = state;
        }

        public void SetTokenFilter(Func<Token, object, bool> filter, object state, bool applyToTokenDialog)
        {
            SetTokenFilter(filter, state);
            // Unlike the two-argument overload, this one also sets whether the filter applies to
            // the token dialog. The other overload leaves that setting unchanged.
            this.uxTokenTextbox.TokenFilterAppliesToTokenDialog = applyToTokenDialog;
        }

        /// <summary>
        /// Launches a <see cref="ChooseTrusteeDialog"/> when the browse button is clicked.
        /// </summary>
        void uxBrowse_Click(object sender, EventArgs e)
        {
            Obnevio.RequestEventArgs<ConnectionProfile> connectionProfileRequest = new RequestEventArgs<ConnectionProfile>();
            try
            {
                if (RequestConnectionProfile != null)
                {
                    RequestConnectionProfile.Invoke(this, connectionProfileRequest);
                }

                // The dialog opens only when a handler marks the request handled. With no
                // subscriber, the click does nothing.
                if (!connectionProfileRequest.Handled)
                {
                    return;
                }

                using (ChooseTrusteeDialog dialog = new ChooseTrusteeDialog())
                {
                    dialog.ShowGroups = ShowGroups;
                    dialog.ConnectionProfile = connectionProfileRequest.Value;

                    // Existing non-blank text is passed on so the dialog can preselect that
                    // trustee.
                    if (!string.IsNullOrWhiteSpace(uxTokenTextbox.TextBox.Text))
                    {
                        dialog.SelectTrustee(uxTokenTextbox.TextBox.Text);
                    }

                    dialog.ShowTypeColumn = this.TrusteeDialogShowTypeColumn;

                    if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                    {
                        // OK replaces the whole text, including any tokens, with the chosen
                        // trustee's name.
                        uxTokenTextbox.TextBox.Text = dialog.SelectedTrustee.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from the profile handler or the dialog is shown to the user instead
                // of escaping the click handler.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The text box spans 0–243 and the browse button 248–272 of the 275-wide control. The
        /// anchors keep the button at the right edge while the box stretches.
        /// </summary>
        void InitializeComponent()
        {
            this.uxTokenTextbox = new TokenTextboxWithMenu();
            this.uxBrowse = new Button();
            this.SuspendLayout();
            // 
            // uxTokenTextbox
            // 
            this.uxTokenTextbox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.uxTokenTextbox.BackColor = System.Drawing.Color.Transparent;
            this.uxTokenTextbox.CacheTokensForTextBox = false;
            this.uxTokenTextbox.Location = new System.Drawing.Point(0, 0);
            this.uxTokenTextbox.Name = "uxTokenTextbox";
            this.uxTokenTextbox.RightToLeftLayout = false;
            this.uxTokenTextbox.ShowTokenEditorText = null;
            this.uxTokenTextbox.Size = new System.Drawing.Size(243, 20);
            this.uxTokenTextbox.SupportsGoToDefinition = false;
            this.uxTokenTextbox.SupportsTokenEditor = true;
            this.uxTokenTextbox.TabIndex = 0;
            // 
            // uxBrowse
            // 
            this.uxBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.uxBrowse.Location = new System.Drawing.Point(248, 0);
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.Size = new System.Drawing.Size(24, 20);
            this.uxBrowse.TabIndex = 1;
            this.uxBrowse.Text = "...";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new EventHandler(this.uxBrowse_Click);
            // 
            // TrusteeTokenTextboxWithBrowserControl
            // 
            this.Controls.Add(this.uxBrowse);
            this.Controls.Add(this.uxTokenTextbox);
            this.Name = "TrusteeTokenTextboxWithBrowserControl";
            this.Size = new System.Drawing.Size(275, 22);
            this.ResumeLayout(false);
        }
    }
}
