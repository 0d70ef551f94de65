/*
 * Edits one token declaration (name, one or more values, and meta-type tags) and hands it back as
 * a new CreateTokenInformation. The constructor measures a base window height, gathers the names
 * that the token may not reuse, and hooks both value editors to a handler that adds the earlier
 * rows' tokens to their pickers. It then loads the item through TokenInformation and validates it.
 * ValidateUI runs again on each name edit and each accepted multivalued toggle. It sets Error,
 * which shows or hides the inline error button, and it enables OK only for a valid name. Toggling
 * multivalued mode or expanding the tags group moves values between editors and resizes the form,
 * changing Height and MinimumSize together and sometimes MaximumSize.
 */
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Project;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Workflow.ComponentModel;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateToken.UI
{
    public partial class CreateTokenDialog : Form
    {
        /// <summary>
        /// Width cap used each time MaximumSize is set; heights are capped separately.
        /// </summary>
        const int maximumWidth = 1200;

        /// <summary>
        /// Activity proxy from the constructor, used for the token service lookup, as the owner
        /// name of self tokens, and as the context for the token pickers.
        /// </summary>
        private IActivityProxyEx proxy;
        /// <summary>
        /// Backing field for ReadOnly; while true, ValidateUI clears the error and enables OK.
        /// </summary>
        private bool readOnly;
        /// <summary>
        /// Current validation message, where null or empty means no error; change it through Error
        /// so the error button stays in step.
        /// </summary>
        private string createTokenError;
        /// <summary>
        /// Set only while HandleCreateMVTokenCheckedChanged reverts the checkbox. It is false
        /// during construction, so assigning TokenInformation there can run that handler.
        /// </summary>
        private bool loading;

        /// <summary>
        /// Tokens for rows declared before the edited item in the same list, offered in both value
        /// pickers; each is flagged multivalued if its row is.
        /// </summary>
        private List<Token> selfTokens = new List<Token>();
        /// <summary>
        /// Names the edited token may not reuse, compared case-insensitively by ValidateUI: every
        /// other new row, before or after it, plus every token the service reports for the context.
        /// </summary>
        private List<string> existingTokenNames = new List<string>();

        /// <summary>
        /// Window height of the single-valued layout without the tags group's content, measured
        /// once from designer sizes; adding the tags group height gives the single-valued height
        /// limits.
        /// </summary>
        private int baseFormHeight;
        private string helpTopic = "Tokens (for Assign Token Values activity)";

        /// <summary>
        /// Id of the loaded item, carried unchanged into the object the getter builds.
        /// </summary>
        private Guid currentTokenId;

        public CreateTokenDialog(IActivityProxyEx proxy, CreateTokenInformation item, List<CreateTokenInformation> existingItems)
        {
            this.InitializeComponent();

            // Non-client height (title bar and borders), so baseFormHeight can be compared with
            // Height.
            int unsizableHeight = this.Height - this.ClientSize.Height;
            // Adds the checkbox bottom, six margins, the single-valued group, the OK button and 12
            // pixels of padding. For example, 39 + 70 + 18 (six margins of 3) + 50 + 23 + 12 gives
            // 212.
            this.baseFormHeight = unsizableHeight +
                uxCreateMVToken.Bottom
                + uxCreateMVToken.Margin.Bottom
                + uxSingleValued.Margin.Top
                + uxSingleValued.Height
                + uxSingleValued.Margin.Bottom
                + uxTokenTagsContainer.Margin.Top
                + uxTokenTagsContainer.Margin.Bottom
                + uxOK.Margin.Top
                + uxOK.Height
                + 12;
            this.proxy = proxy;
            // Runtime-only adjustments; the designer keeps its red error button and its own group
            // placement.
            if (!this.DesignMode)
            {
                // Replaces the designer's red background so only the error image is visible.
                uxError.BackColor = Color.Transparent;
                // Work around a bug where setting Anchor causes the layout to change.
                uxMultiValued.Location = uxSingleValued.Location;
                // Floor size; the tags and multivalued handlers later raise and lower its height
                // by their deltas.
                this.MinimumSize = new Size(277, 437);
                
                uxTokenTagsContainer.Expanded = false;
            }

            // Fixed-size error button showing the validation image, which Dispose releases.
            uxError.AutoSize = false;
            uxError.Image = Resources.ValidationErrorMini;

            // Compute the list of names already used.
            InitializeExistingTokenNames(item, existingItems);

            // These handlers read selfTokens, so InitializeExistingTokenNames must run before
            // either editor asks for tokens.
            uxValue.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>(HandleValueCustomizeTokens);
            uxValue.SetProxyTokens(proxy);
            uxMultiValuedControl.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>(HandleValuesCustomizeTokens);
            uxMultiValuedControl.Activity = this.proxy;
            uxMultiValuedControl.WrapEnterKeyNavigation = true;

            // Loads the item into the controls; null resets them to an empty single-valued token.
            this.TokenInformation = item;

            // Sets the first error state and OK enablement from the loaded name.
            this.ValidateUI();
        }

        public CreateTokenInformation TokenInformation
        {
            get
            {
                bool isMultivalued = uxCreateMVToken.Checked;
                string tokenName = uxTokenName.Text;
                string[] tokenValues;
                // Multivalued: a copy of the list with only trailing empty entries dropped. For
                // example, [a, "", b, "", ""] becomes [a, "", b], and an all-empty list becomes an
                // empty array.
                if (isMultivalued)
                {
                    List<string> tokenValuesList = new List<string>(uxMultiValuedControl.Values);
                    for (int i = tokenValuesList.Count - 1; i >= 0; i--)
                    {
                        if (!string.IsNullOrEmpty(tokenValuesList[i]))
                            break;

                        tokenValuesList.RemoveAt(i);
                    }

                    tokenValues = tokenValuesList.ToArray();
                }
                else
                {
                    // Single-valued always gives a one-element array, even when the value is
                    // empty.
                    tokenValues = new string[] { uxValue.Value };
                }

                TokenMetaTypes tokenType = this.MetaTypes;
                return new CreateTokenInformation(tokenName, tokenValues, isMultivalued, currentTokenId, tokenType);
            }
            set
            {
                if (value != null)
                {
                    currentTokenId = value.TokenId;
                    uxTokenName.Text = value.TokenName;
                    // Clears both editors first so values from the other mode do not linger.
                    uxValue.Value = string.Empty;
                    uxMultiValuedControl.Values = null;

                    this.MetaTypes = value.TokenType;
                    // Setting Checked can run the checkbox handler, which may move values and
                    // resize the form before the loaded values below are applied.
                    uxCreateMVToken.Checked = value.IsMultivalued;

                    // The tags group is expanded for every token type except AfterDeclaration.
                    uxTokenTagsContainer.Expanded = value.TokenType != TokenMetaTypes.AfterDeclaration;

                    if (value.IsMultivalued)
                    {
                        // A null value array leaves the multivalued editor cleared.
                        if (value.TokenValue != null)
                            uxMultiValuedControl.Values = value.TokenValue;
                    }
                    else
                    {
                        // Only the first element is used; any further elements are ignored.
                        if (value.TokenValue != null && value.TokenValue.Length > 0)
                        {
                            uxValue.Value = value.TokenValue[0];
                        }
                    }
                }
                else
                {
                    // Unlike the non-null branch, currentTokenId keeps whatever it held before.
                    uxTokenName.Text = string.Empty;
                    uxValue.Value = string.Empty;
                    uxMultiValuedControl.Values = null;

                    uxTokenTags.UncheckAllTokenTypes();

                    uxCreateMVToken.Checked = false;
                    uxTokenTagsContainer.Expanded = false;
                }
            }
        }

        /// <summary>
        /// Stored only in the tags control; there is no separate field.
        /// </summary>
        public TokenMetaTypes MetaTypes
        {
            get
            {
                return uxTokenTags.MetaTypes;
            }

            set
            {
                uxTokenTags.MetaTypes = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                this.readOnly = value;
                // Disabling the checkbox blocks mode toggling; the other editors switch to
                // read-only.
                uxCreateMVToken.Enabled = !value;
                uxTokenName.ReadOnly = value;
                uxValue.ReadOnly = value;
                uxMultiValuedControl.ReadOnly = value;
                uxTokenTags.ReadOnly = value;

                // Revalidates so read-only mode clears any error and enables OK.
                this.ValidateUI();
            }
        }

        string Error
        {
            get
            {
                return this.createTokenError;
            }

            set
            {
                // Only a switch between empty and non-empty calls UpdateControls, so replacing one
                // message with another leaves the layout as it is. Each call shrinks or grows the
                // name box by the same offset, which keeps it balanced across edits.
                bool wasError = !string.IsNullOrEmpty(this.createTokenError);
                bool hasError = !string.IsNullOrEmpty(value);
                this.createTokenError = value;
                if (wasError != hasError)
                {
                    this.UpdateControls(uxTokenName, uxError, hasError);
                }
            }
        }

        /// <summary>
        /// Column widths are recomputed once a user resize ends, not on each step of it.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);
            this.uxTokenTags.AdjustColumnWidths(true);
        }

        private bool OnBeforeMVChanged(bool wasShowingMV)
        {
            // Asks only when leaving multivalued mode with more than one value, since only the
            // first survives; entering multivalued mode never asks. Returns false only on Cancel.
            if (wasShowingMV && this.uxMultiValuedControl.Values.Length > 1)
            {
                DialogResult result = this.ShowValueLossPrompt();
                if (result == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        private void InitializeExistingTokenNames(CreateTokenInformation item, List<CreateTokenInformation> existingItems)
        {
            // we need to accumulate the token names of everything declared by this activity that comes before this one
            foreach (CreateTokenInformation row in existingItems)
            {
                // Rows after the edited item are not offered as tokens, so collection stops here;
                // if item is not in the list, every row is included.
                if (row == item)
                    break;

                // Rows marked as existing tokens are skipped in both loops; only newly declared
                // names are gathered.
                if (!row.IsExistingToken)
                {
                    Token selfToken = new Token(this.proxy.SafeName, row.TokenName, typeof(object), string.Empty, true);
                    if (row.IsMultivalued)
                        selfToken.MetaFlags |= TokenMetaFlags.IsMultivalued;

                    this.selfTokens.Add(selfToken);
                }
            }

            // This pass covers rows both before and after the item, so a name used anywhere else
            // in the list conflicts.
            foreach (CreateTokenInformation row in existingItems)
            {
                if (row != item && !row.IsExistingToken)
                    this.existingTokenNames.Add(row.TokenName);
            }

            // Adds the full names of all tokens the service returns for the context activity; a
            // null service leaves only the list's own names.
            IProxyTokenService tokenService = this.proxy.GetTokenService();
            if (tokenService != null)
            {
                IList<Token> tokens = tokenService.RetrieveTokenDataFromContextActivity(this.proxy).GetAllTokens();
                foreach (Token token in tokens)
                {
                    this.existingTokenNames.Add(token.FullName);
                }
            }
        }

        private void ValidateUI()
        {
            bool isValid = false;
            if (this.ReadOnly)
            {
                this.Error = string.Empty;
                isValid = true;
            }
            else
            {
                string tokenName = uxTokenName.Text;
                string tokenError = string.Empty;
                // Only the first failing check is reported, in this order: empty name,
                // case-insensitive clash, then a name containing "%(" or ")". For example, "Total"
                // clashes with an existing "total", and "a)b" fails only the last check.
                if (string.IsNullOrEmpty(tokenName))
                {
                    tokenError = ActivityWarnings.CreateToken_NoName;
                }
                else if (this.existingTokenNames.Exists(x => string.Compare(x, tokenName, true) == 0))
                {
                    tokenError = ActivityWarnings.CreateToken_NameConflict;
                }
                else if (tokenName.Contains("%(") || tokenName.Contains(")"))
                {
                    tokenError = ActivityWarnings.CreateToken_InvalidName;
                }
                else
                {
                    isValid = true;
                }

                this.Error = tokenError;
            }

            uxOK.Enabled = isValid;
        }

        private void ShowError(Control control, string error)
        {
            // An empty error shows nothing.
            if (!string.IsNullOrEmpty(error))
            {
                this.uxErrorLabel.Text = error;
                // Places the strip below the control, at its left edge for left-to-right layout
                // and at its right edge otherwise.
                int xOffset = (RightToLeft == RightToLeft.No) ? 0 : control.Width;
                this.uxErrorValidationStrip.Show(control, xOffset, control.Height);
            }
        }

        private DialogResult ShowValueLossPrompt()
        {
            // OK lets the toggle go ahead; Cancel makes OnBeforeMVChanged refuse it.
            return RtlMessageBox.Show(
                this,
                ActivityWarnings.CreateToken_TokenDataLossWarning,
                this.Text,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation);
        }

        void UpdateControls(Control control, FlatButton errorButton, bool hasError)
        {
            // The button's margin Left affects the offset from the control to the
            // button but does not change the placement of the button itself.
            int offset = control.Margin.Right + errorButton.Margin.Left + errorButton.Width;
            // Shrinks the control by the space the button and the margins take so the button fits
            // beside it; the other branch gives back the same amount. For example, margins of 3
            // and 3 with a 16-pixel button give an offset of 22.
            if (hasError)
            {
                control.Width -= offset;
                errorButton.Visible = true;
            }
            else
            {
                control.Width += offset;
                errorButton.Visible = false;
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // F1 shows the same topic as the help button, reported as an unknown source and not as
            // a button click.
            hevent.Handled = true;
            this.ShowHelp(false);

            // Though we already set hevent.Handled, this is intended in case we check that flag for help requests anywhere.
            base.OnHelpRequested(hevent);
        }

        private void HandleHelpClick(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, fromButton ? HelpEventSource.HelpButtonClick : HelpEventSource.Unknown, null);
        }

        private void HandleValueCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Each request gets a new scope with the proxy's tokens plus the earlier rows'
            // selfTokens, under the previous-items label.
            TokenData data = new TokenData(this.proxy, Resources.PreviousItems);
            data.BoundTokens.UnionWith(this.selfTokens);

            TokenData[] scopedTokenSets = new TokenData[] { data };
            TokenCollection tokenCollection = new TokenCollection(scopedTokenSets);
            e.Value.Add(tokenCollection);
        }

        private void HandleValuesCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Same scope as HandleValueCustomizeTokens, for the multivalued editor.
            TokenData data = new TokenData(this.proxy, Resources.PreviousItems);
            data.BoundTokens.UnionWith(this.selfTokens);

            TokenData[] scopedTokenSets = new TokenData[] { data };
            TokenCollection tokenCollection = new TokenCollection(scopedTokenSets);
            e.Value.Add(tokenCollection);
        }

        private void HandleCreateMVTokenCheckedChanged(object sender, EventArgs e)
        {
            // Ignored while the checkbox is being reverted below.
            if (!this.loading)
            {
                // update values control
                if (OnBeforeMVChanged(!uxCreateMVToken.Checked))
                {
                    // Checked already shows the new state, so !Checked is the mode being left. On
                    // entering, a non-empty single value becomes the only list entry. On leaving,
                    // the first list value is kept and the rest are dropped.
                    if (uxCreateMVToken.Checked)
                    {
                        if (!string.IsNullOrEmpty(uxValue.Value))
                        {
                            uxMultiValuedControl.Values = new string[] { uxValue.Value };
                        }
                        else
                        {
                            uxMultiValuedControl.Values = null;
                        }
                    }
                    else
                    {
                        var values = uxMultiValuedControl.Values;

                        if (values.Length != 0)
                        {
                            uxValue.Value = values[0];
                        }
                        else
                        {
                            uxValue.Value = string.Empty;
                        }
                    }

                    // Runs after the value transfer so the right group is shown and the form is
                    // resized.
                    this.UpdateLayoutFromMultivaluedChange();
                    this.ValidateUI();
                }
                else
                {
                    // The user cancelled. The checkbox is restored with loading set so this
                    // handler ignores the echoed event, and values and layout stay as they were.
                    var wasChecked = uxCreateMVToken.Checked;
                    loading = true;
                    uxCreateMVToken.Checked = !wasChecked;
                    loading = false;
                }
            }
        }

        private void HandleTokenNameTextChanged(object sender, EventArgs e)
        {
            this.ValidateUI();
        }

        private void HandleErrorWithCreateClick(object sender, EventArgs e)
        {
            this.ShowError(this.uxError, this.Error);
        }

        private void HandleTokenTagsContainerExpandedChanged(object sender, EventArgs e)
        {
            // Full size change of the tags group; for example, 200 expanded and 30 collapsed gives
            // 170.
            var deltaHeight = uxTokenTagsContainer.ExpandedHeight - uxTokenTagsContainer.CollapsedHeight;
            // Anchors stay at the top while the height changes so neither group shifts or
            // stretches with the form. They are reset at the end so later user resizes keep the
            // tags group at the bottom and stretch the multivalued group.
            uxTokenTagsContainer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            uxMultiValued.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // resize the form and values control accordingly
            if (uxTokenTagsContainer.Expanded)
            {
                // In single-valued mode the maximum height is pinned to baseFormHeight plus the
                // tags group's current height; multivalued mode gets no cap here.
                if (!uxCreateMVToken.Checked)
                {
                    MaximumSize = new Size(maximumWidth, this.baseFormHeight + uxTokenTagsContainer.Height);
                }

                // Expanding raises the height before the minimum, and collapsing lowers the
                // minimum before the height, so the minimum never goes above the current height in
                // between.
                this.Height += deltaHeight;
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + deltaHeight);
            }
            else
            {
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - deltaHeight);
                this.Height -= deltaHeight;

                if (!uxCreateMVToken.Checked)
                {
                    MaximumSize = new Size(maximumWidth, this.baseFormHeight + uxTokenTagsContainer.Height);
                }
            }
            uxTokenTagsContainer.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            uxMultiValued.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
           
        }

        private void UpdateLayoutFromMultivaluedChange()
        {
            // Change the control's vertical positions and resize the window
            uxSingleValued.Visible = false;
            // Both groups are hidden first; exactly one is shown again below.
            uxMultiValued.Visible = false;

            // Compute the additional height for multi-valued.
            int deltaHeight = uxMultiValued.Height - uxSingleValued.Height;
            // The multivalued group stays top-anchored while the form resizes so it does not
            // stretch; full anchoring is restored at the end.
            uxMultiValued.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            if (uxCreateMVToken.Checked)
            {
                // Multivalued: the cap is removed, and height and minimum both grow by the group
                // height difference. For example, 180 against 60 adds 120.
                this.MaximumSize = Size.Empty;

                this.Height += deltaHeight;
                this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + deltaHeight);
                uxMultiValued.Visible = true;
            }
            else
            {
                // Single-valued: minimum and maximum heights are both set to baseFormHeight plus
                // the tags group height, which fixes the height. The minimum is lowered before the
                // shrink.
                this.MinimumSize = new Size(this.MinimumSize.Width, this.baseFormHeight + uxTokenTagsContainer.Height);

                this.Height -= deltaHeight;
                this.MaximumSize = new Size(maximumWidth, this.baseFormHeight + uxTokenTagsContainer.Height);
                uxSingleValued.Visible = true;
            }
            uxMultiValued.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        }

        protected override void Dispose(bool disposing)
        {
            // Unregisters from the help provider on every call, whatever the value of disposing.
            LfHelpProvider.UnregisterControl(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The error button's image is released here, apart from the designer components.
            // Clearing the reference makes a second call skip it.
            if (uxError.Image != null)
            {
                uxError.Image.Dispose();
                uxError.Image = null;
            }
            base.Dispose(disposing);
        }
    }
}
