/*
 * Lets the user pick an activity, then one of that activity's tokens, and enter the value or
 * values to assign to it. The constructor fills the activity list from the proxy's token service
 * and from the new tokens defined by the items being edited. After that, the TokenInformation
 * setter loads an item into the controls, and the getter builds a new item from them. Choosing an
 * activity refills the token list and selects its first token. That in turn picks single-valued or
 * multi-valued mode through IsMultiValuedToken and ChangeMode. Names that can't be resolved become
 * placeholder first entries and set error flags that ValidateUI uses to keep OK disabled.
 */
using Obnevio.Collections;
using Obnevio.Project;
using Obnevio.Project.Script;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.CreateToken.UI
{
    public class UpdateTokenDialog : Form
    {
        /// <summary>
        /// Size limits for the form: single-valued mode pins the height at 185, and multi-valued
        /// mode lets the height grow from 292.
        /// </summary>
        private const int MinimumWidth = 350;
        private const int MaximumWidth = 1000;
        private const int SingleValuedHeight = 185;
        private const int MultiValuedMinimumHeight = 292;

        /// <summary>
        /// Activity being configured; it is the source of the token service, the root activity and
        /// the owner name for self tokens.
        /// </summary>
        private IActivityProxyEx proxy;
        /// <summary>
        /// Tokens that the items in this activity will create; they are offered in the value
        /// editors and in the activity list.
        /// </summary>
        private List<Token> selfTokens = new List<Token>();
        /// <summary>
        /// Every token reachable from the context activity; it is handed to the browse dialog.
        /// </summary>
        private List<Token> availableTokens = new List<Token>();
        private bool readOnly;
        private bool isMultiValuedToken;
        /// <summary>
        /// Safe name that FindToken prefers when it is asked for an empty activity name.
        /// </summary>
        private string defaultActivity;
        /// <summary>
        /// Identity of the item being edited, copied unchanged into the item the getter returns.
        /// </summary>
        private Guid currentTokenId;
        /// <summary>
        /// Set while a placeholder error entry sits at index 0 of uxActivities.
        /// </summary>
        private bool activityError;
        /// <summary>
        /// Set while a placeholder error entry sits at index 0 of uxTokens.
        /// </summary>
        private bool tokenError;
        /// <summary>
        /// Height to restore on entering multi-valued mode; ChangeMode saves the user's height here
        /// when leaving that mode.
        /// </summary>
        private int heightWhenMultivalued;

        private IContainer components;
        private Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        private Label uxValueLabel;
        private TokenTextboxWithMenu uxValue;
        private ContextMenuStrip uxErrorValidationStrip;
        private ToolStripMenuItem uxErrorLabel;
        private RtlPanel uxSingleValued;
        private RtlPanel uxMultiValued;
        private MultivaluedTokenControl uxMultiValuedControl;
        private ComboBoxEx uxActivities;
        private Label label1;
        private Button uxFindActivity;
        private Label label2;
        private ComboBoxEx uxTokens;
        private Label uxValuesLabel;
        private RadioButton uxReplace;
        private RadioButton uxAppend;
        private FlowPanelWithLabels uxTopLayoutPanel;
        private FlowPanel uxActivityFlowPanel;

        public UpdateTokenDialog(IActivityProxyEx proxy, CreateTokenInformation item, List<CreateTokenInformation> existingItems, string defaultActivity)
        {
            InitializeComponent();

            // The designer height is captured before any ChangeMode call shrinks the form to the
            // single-valued height.
            this.heightWhenMultivalued = this.Height;

            this.proxy = proxy;
            this.defaultActivity = defaultActivity;

            if (!this.DesignMode)
            {
                // Both panels share one spot, and ChangeMode shows only one of them; design mode
                // keeps them apart so each can be edited.
                this.uxMultiValued.Location = this.uxSingleValued.Location;
            }

            if (this.proxy != null)
            {
                // Must run before TokenInformation is assigned, because FindToken and the default
                // selection search uxActivities.Items.
                this.SetAvailableTokens(existingItems, item);
            }

            this.uxValue.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>(this.Value_CustomizeTokens);
            this.uxValue.SetProxyTokens(this.proxy);

            this.uxMultiValuedControl.CustomizeTokens += new EventHandler<RequestEventArgs<TokenCollection>>(this.Values_CustomizeTokens);
            this.uxMultiValuedControl.Activity = this.proxy;
            this.uxMultiValuedControl.WrapEnterKeyNavigation = true;

            this.TokenInformation = item;

            this.HelpTopic = "Tokens (for Assign Token Values activity)";
            this.ValidateUI();
        }

        /// <summary>
        /// Builds selfTokens and availableTokens and fills uxActivities with one ActivityTokenSet
        /// per owner that has tokens, plus one entry for this activity's own new tokens.
        /// </summary>
        private void SetAvailableTokens(List<CreateTokenInformation> existingItems, CreateTokenInformation editingItem)
        {
            foreach (CreateTokenInformation newToken in existingItems)
            {
                // Items that don't target an existing token define new tokens owned by this
                // activity; a multivalued item adds the multivalued meta flag.
                if (!newToken.IsExistingToken)
                {
                    Token token = new Token(this.proxy.SafeName, newToken.TokenName, typeof(object), string.Empty, true);
                    if (newToken.IsMultivalued)
                    {
                        token.MetaFlags |= TokenMetaFlags.MVTT_Multivalued;
                    }

                    this.selfTokens.Add(token);
                }
            }

            IProxyTokenService tokenService = this.proxy.GetTokenService();
            if (tokenService != null)
            {
                // Owners without tokens, or without an Owner, are skipped, so every added entry
                // has at least one token.
                TokenCollection availableTokens = tokenService.RetrieveTokenDataFromContextActivity(this.proxy);
                foreach (TokenData tokenData in availableTokens)
                {
                    if (tokenData.HasTokens)
                    {
                        if (tokenData.Owner != null)
                        {
                            List<Token> tokens = new List<Token>(tokenData.GetAllTokens());
                            string displayName = tokenData.DisplayName;
                            string safeName = tokenData.Owner.SafeName;

                            this.availableTokens.AddRange(tokens);

                            if (tokens.Count > 0)
                            {
                                this.uxActivities.Items.Add(new ActivityTokenSet(displayName, safeName, tokens));
                            }
                        }
                    }
                }
            }

            if (this.selfTokens.Count > 0)
            {
                // there are self tokens
                List<Token> selfTokens = new List<Token>();
                // A second, separate list of the same new tokens is built for the activity entry.
                foreach (CreateTokenInformation newToken in existingItems)
                {
                    if (!newToken.IsExistingToken)
                    {
                        Token token = new Token(this.proxy.SafeName, newToken.TokenName, typeof(object), string.Empty, true);
                        if (newToken.IsMultivalued)
                        {
                            token.MetaFlags |= TokenMetaFlags.MVTT_Multivalued;
                        }

                        selfTokens.Add(token);
                    }
                }

                // Math.Min keeps the index valid: with 3 entries the self entry goes to index 1,
                // and with none it goes to index 0.
                this.uxActivities.Items.Insert(Math.Min(1, this.uxActivities.Items.Count), new ActivityTokenSet(proxy.DisplayName, proxy.SafeName, selfTokens));
            }
        }

        public CreateTokenInformation TokenInformation
        {
            get
            {
                // Single-valued mode wraps the one text box value in a one-element array.
                string[] newValues = this.isMultiValuedToken ? this.uxMultiValuedControl.Values : new string[] { this.uxValue.Value };
                string activitySafeName = this.uxActivities.SelectedItem != null ? ((ActivityTokenSet)this.uxActivities.SelectedItem).SafeName : null;
                // The multivalued flag comes from the selected token's meta flags, not from the
                // dialog's current mode.
                Token token = this.uxTokens.SelectedItem != null ? ((Display<Token>)this.uxTokens.SelectedItem).Value : null;

                return new CreateTokenInformation(
                    token.Name,
                    activitySafeName,
                    token.FullName,
                    newValues,
                    token.HasMetaFlag(TokenMetaFlags.MVTT_Multivalued),
                    this.uxAppend.Checked,
                    this.currentTokenId);
            }

            set
            {
                if (value != null)
                {
                    this.currentTokenId = value.TokenId;

                    // Setting the mode first lays out the matching panel; selecting a token below
                    // can switch it again to match that token's flag.
                    this.IsMultiValuedToken = value.IsMultivalued;

                    this.uxAppend.Checked = value.AppendToExistingTokenValues;
                    this.uxReplace.Checked = !this.uxAppend.Checked;

                    // Without both names there is nothing to look up, so the first activity is
                    // selected; its change handler fills the tokens and selects the first one.
                    if (string.IsNullOrEmpty(value.ActivityName) || string.IsNullOrEmpty(value.FullTokenName))
                    {
                        if (this.uxActivities.Items.Count > 0)
                        {
                            this.uxActivities.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        ActivityTokenSet foundActivity;
                        Token foundToken;
                        this.FindToken(value.ActivityName, value.FullTokenName, out foundActivity, out foundToken);

                        if (foundActivity != null)
                        {
                            this.uxActivities.SelectedItem = foundActivity;
                            if (foundToken != null)
                            {
                                // The match compares the Token that FindToken returned against
                                // each entry's value using ==.
                                foreach (Display<Token> tkn in this.uxTokens.Items)
                                {
                                    if (tkn.Value == foundToken)
                                    {
                                        this.uxTokens.SelectedItem = tkn;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                this.ReportMissingToken(value.TokenName);
                            }
                        }
                        else
                        {
                            // An unknown activity gets both placeholders, so the activity and
                            // token boxes each show a message.
                            this.ReportMissingActivity(value.ActivityName);
                            this.ReportMissingToken(value.TokenName);
                        }
                    }

                    // Values are loaded last because any mode switch above copies text between the
                    // editors; this overwrites that copy with the item's own values.
                    if (this.isMultiValuedToken)
                    {
                        this.uxValue.Value = string.Empty;
                        this.uxMultiValuedControl.Values = value.TokenValue;
                    }
                    else
                    {
                        if (value.TokenValue != null && value.TokenValue.Length > 0)
                        {
                            // Only the first stored value is shown in single-valued mode.
                            this.uxValue.Value = value.TokenValue[0];
                        }
                        else
                        {
                            this.uxValue.Value = string.Empty;
                        }

                        this.uxMultiValuedControl.Values = null;
                    }
                }
                else
                {
                    if (this.uxActivities.Items.Count > 0)
                    {
                        this.uxActivities.SelectedIndex = 0;
                    }

                    this.uxValue.Value = string.Empty;
                    this.uxMultiValuedControl.Values = null;
                }

                this.ValidateUI();
            }
        }

        public string HelpTopic { get; set; }

        /// <summary>
        /// Locks every input but keeps OK enabled, since ValidateUI lets readOnly override the
        /// error checks.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                this.readOnly = value;
                this.uxActivities.Enabled = !value;
                this.uxTokens.Enabled = !value;
                this.uxFindActivity.Enabled = !value;
                this.uxValue.ReadOnly = value;
                this.uxMultiValuedControl.ReadOnly = value;
                this.uxAppend.Enabled = !value;
                this.uxReplace.Enabled = !value;

                this.ValidateUI();
            }
        }

        private bool IsMultiValuedToken
        {
            get
            {
                return this.isMultiValuedToken;
            }

            set
            {
                // The old value is passed on so ChangeMode can tell whether the mode really
                // changed.
                bool oldMultivalued = this.isMultiValuedToken;
                this.isMultiValuedToken = value;
                this.ChangeMode(oldMultivalued, value);
                this.ValidateUI();
            }
        }

        /// <summary>
        /// Returns an empty string when nothing is selected; a placeholder entry is built with a
        /// null safe name.
        /// </summary>
        public string SelectedActivitySafeName
        {
            get
            {
                if (this.uxActivities.SelectedItem == null)
                {
                    return string.Empty;
                }

                return ((ActivityTokenSet)this.uxActivities.SelectedItem).SafeName;
            }
        }

        /// <summary>
        /// With an empty activity name, this takes the entry matching defaultActivity, or the first
        /// entry when there is no default, together with its first token. Otherwise it matches the
        /// entry by safe name and then the token by FullName, or by DelimitedFullName when the
        /// stored name is bracketed. If the activity is found but no token matches, token stays
        /// null and the caller reports the missing token.
        /// </summary>
        private void FindToken(string activitySafeName, string tokenFullName, out ActivityTokenSet activity, out Token token)
        {
            activity = null;
            token = null;
            foreach (ActivityTokenSet act in this.uxActivities.Items)
            {
                if (string.IsNullOrEmpty(activitySafeName))
                {
                    if (string.IsNullOrEmpty(this.defaultActivity))
                    {
                        activity = act;
                        token = act.GetFirstToken();

                        return;
                    }
                    else if (defaultActivity == act.SafeName)
                    {
                        activity = act;
                        token = act.GetFirstToken();

                        return;
                    }
                }
                else if (activitySafeName == act.SafeName)
                {
                    // In Obnevio 8.3, when activity inside of a group has its value assigned by other source(s)
                    // we will have just a name to represent the token, while historcally we used to have the actual
                    // full name, such as [6].Inside Group.[5].Token. This reverse check here is implemented for backwards
                    // compatability.
                    activity = act;
                    foreach (Token tkn in act.Tokens)
                    {
                        if (
                            tokenFullName == tkn.FullName
                            || (
                                tokenFullName.StartsWith("[")
                                && tokenFullName.EndsWith("]")
                                && tokenFullName == tkn.DelimitedFullName
                                )
                            )
                        {
                            activity = act;
                            token = tkn;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses a message by looking the name up in the whole workflow: not found, disabled, has
        /// tokens but isn't listed (not reachable), or has no editable tokens. If an activity that
        /// manages tokens already has a list entry with this name, that entry is selected and the
        /// error is cleared with no placeholder.
        /// </summary>
        private void ReportMissingActivity(string activityName)
        {
            this.activityError = true;
            string desc;

            IActivityProxyEx activity = this.proxy.RootActivity.GetActivityBySafeName(activityName);
            if (activity == null)
            {
                desc = string.Format(ActivityWarnings.CreateToken_ActivityNotFound, activityName);
            }
            else if (!activity.Enabled)
            {
                desc = string.Format(ActivityWarnings.CreateToken_ActivityDisabled, activityName);
            }
            else
            {
                IProxyTokenService tokenService = activity.GetTokenService();
                if (activity is IManageTokens)
                {
                    foreach (ActivityTokenSet tokenSet in this.uxActivities.Items)
                    {
                        if (tokenSet.SafeName == activityName)
                        {
                            this.activityError = false;
                            this.uxActivities.SelectedItem = tokenSet;
                            return;
                        }
                    }
                }

                if (tokenService.ActivityHasTokens(activity))
                {
                    desc = string.Format(ActivityWarnings.CreateToken_NotReachable, activityName);
                }
                else
                {
                    desc = string.Format(ActivityWarnings.CreateToken_NoEditableTokens, activityName);
                }
            }

            // The placeholder has null tokens, so the selection change handler leaves the token
            // list alone and activityError stays set.
            this.uxActivities.Items.Insert(0, new ActivityTokenSet(desc, null, null));
            this.uxActivities.SelectedIndex = 0;
        }

        /// <summary>
        /// The placeholder wraps a null token, which uxTokens_SelectedValueChanged ignores, so
        /// tokenError keeps OK disabled until a real token is chosen.
        /// </summary>
        private void ReportMissingToken(string tokenName)
        {
            this.tokenError = true;
            string desc = string.Format(ActivityWarnings.CreateToken_TokenNotFound, tokenName);
            this.uxTokens.Items.Insert(0, new global::Obnevio.Collections.Display<Token>(null, desc));
            this.uxTokens.SelectedIndex = 0;
        }

        private void ChangeMode(bool wasMVToken, bool isMVToken)
        {
            // Clearing MaximumSize allows free resizing; the grid is stretched to end 3 pixels
            // above the append radio button.
            if (isMVToken)
            {
                this.uxSingleValued.Visible = false;
                this.MaximumSize = Size.Empty;
                this.Height = this.heightWhenMultivalued;
                this.MinimumSize = new Size(MinimumWidth, MultiValuedMinimumHeight);
                this.uxMultiValuedControl.Height = this.uxAppend.Top - this.uxMultiValuedControl.Top - 3;  // 3 is padding for bars above and below
                this.uxMultiValued.Visible = true;
            }
            else
            {
                this.uxMultiValued.Visible = false;
                // The height is saved only when leaving multi-valued mode, so returning to it
                // restores the size the user had.
                if (wasMVToken)
                {
                    this.heightWhenMultivalued = this.Height;
                }

                // Single-valued mode fixes the height at 185 and allows widths from 350 to 1000.
                this.MinimumSize = new Size(MinimumWidth, SingleValuedHeight);
                this.Height = SingleValuedHeight;
                this.MaximumSize = new Size(MaximumWidth, SingleValuedHeight);
                this.uxSingleValued.Visible = true;
            }

            if (isMVToken != wasMVToken)
            {
                // switching between single-valued and multi-value modes, sync the text
                if (isMVToken)
                {
                    // Single to multi: non-empty text becomes one row, and empty text gives no
                    // rows.
                    if (!string.IsNullOrEmpty(this.uxValue.Value))
                    {
                        this.uxMultiValuedControl.Values = new string[] { this.uxValue.Value };
                    }
                    else
                    {
                        this.uxMultiValuedControl.Values = null;
                    }
                }
                else
                {
                    // Multi to single: the box shows the first value, or empty text when there are
                    // none.
                    string[] values = this.uxMultiValuedControl.Values;
                    if (values.Length > 0)
                    {
                        this.uxValue.Value = values[0];
                    }
                    else
                    {
                        this.uxValue.Value = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// OK needs both selections and no placeholder errors. For example, tokenError set to true
        /// disables it, unless the dialog is read-only.
        /// </summary>
        private void ValidateUI()
        {
            this.uxOK.Enabled = readOnly || !(
                    this.activityError
                    || this.tokenError
                    || this.uxActivities.SelectedItem == null
                    || this.uxTokens.SelectedItem == null);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marks the request handled and shows the topic with the window-message source; the
            // Help button uses the help-button source instead.
            hevent.Handled = true;

            this.ShowHelp(false);

            base.OnHelpRequested(hevent);
        }

        private void uxHelp_Click(object sender, EventArgs e)
        {
            this.ShowHelp(true);
        }

        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.HelpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.WindowsMessage, null);
        }

        /// <summary>
        /// Adds a token group, labelled with the PreviousItems resource, that holds this activity's
        /// new tokens, so the single value editor can insert them.
        /// </summary>
        private void Value_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            TokenData selfContextTokenData = new TokenData(this.proxy, Resources.PreviousItems);
            selfContextTokenData.BoundTokens.UnionWith(this.selfTokens);

            TokenData[] newTokens = new TokenData[] { selfContextTokenData };

            TokenCollection newCollection = new TokenCollection(newTokens);
            e.Value.Add(newCollection);
        }

        /// <summary>
        /// Adds the same group of new tokens for the multi-valued editor.
        /// </summary>
        private void Values_CustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            TokenData selfContextTokenData = new TokenData(this.proxy, Resources.PreviousItems);
            selfContextTokenData.BoundTokens.UnionWith(this.selfTokens);

            TokenData[] newTokens = new TokenData[] { selfContextTokenData };

            TokenCollection newCollection = new TokenCollection(newTokens);
            e.Value.Add(newCollection);
        }

        private void TokenName_TextChanged(object sender, EventArgs e)
        {
            this.ValidateUI();
        }

        /// <summary>
        /// The lists are rebuilt only for entries with tokens. Leaving a placeholder removes it
        /// from index 0 and clears tokenError, since the token list is replaced. Selecting the
        /// first token then triggers the mode update.
        /// </summary>
        private void uxActivities_SelectedValueChanged(object sender, EventArgs e)
        {
            ActivityTokenSet activityTokens = (ActivityTokenSet)this.uxActivities.SelectedItem;
            if (activityTokens.Tokens != null && activityTokens.Tokens.GetCount() > 0)
            {
                if (this.activityError)
                {
                    this.uxActivities.Items.RemoveAt(0);
                    this.activityError = false;
                }

                this.tokenError = false;

                this.uxTokens.Items.Clear();
                foreach (Token token in activityTokens.Tokens)
                {
                    this.uxTokens.Items.Add(new Display<Token>(token, token.Name));
                }
            }

            if (this.uxTokens.Items.Count > 0)
            {
                this.uxTokens.SelectedIndex = 0;
            }
        }

        private void uxTokens_SelectedValueChanged(object sender, EventArgs e)
        {
            // Placeholder entries carry a null token, so they neither change the mode nor clear
            // the error.
            Display<Token> sel = (Display<Token>)this.uxTokens.SelectedItem;
            Token token = sel?.Value;
            if (token != null)
            {
                if (this.tokenError)
                {
                    // A real token was chosen, so the token placeholder at index 0 is removed.
                    this.uxTokens.Items.RemoveAt(0);
                    this.tokenError = false;
                }

                this.IsMultiValuedToken = token.HasMetaFlag(TokenMetaFlags.MVTT_Multivalued);
                this.ValidateUI();
            }
        }

        private void uxFindActivity_Click(object sender, EventArgs e)
        {
            // The browse dialog gets every reachable token and starts on the activity shown now;
            // on OK its choice is written back as the combo's text.
            using (BrowseActivitiesDialog dialog = new BrowseActivitiesDialog(this.proxy, this.availableTokens))
            {
                dialog.HelpTopic = this.HelpTopic;
                dialog.SelectActivity(this.uxActivities.Text);
                if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                {
                    this.uxActivities.Text = dialog.Activity;
                    // Focus moves to the token list after a choice, and back to the activity list
                    // on cancel.
                    this.uxTokens.Focus();
                }
                else
                {
                    this.uxActivities.Focus();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The form is unregistered from the help provider on every Dispose call, before the
            // designer components are freed.
            LfHelpProvider.UnregisterControl(this);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: it wires the help, find, activity-change and token-change handlers,
        /// checks Append by default, and excludes several token meta types from the multi-valued
        /// editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateTokenDialog));
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxValueLabel = new System.Windows.Forms.Label();
            this.uxErrorValidationStrip = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.uxSingleValued = new Obnevio.UI.RtlPanel();
            this.uxMultiValued = new Obnevio.UI.RtlPanel();
            this.uxReplace = new System.Windows.Forms.RadioButton();
            this.uxAppend = new System.Windows.Forms.RadioButton();
            this.uxValuesLabel = new System.Windows.Forms.Label();
            this.uxActivities = new Obnevio.UI.ComboBoxEx();
            this.label1 = new System.Windows.Forms.Label();
            this.uxFindActivity = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.uxTokens = new Obnevio.UI.ComboBoxEx();
            this.uxTopLayoutPanel = new Obnevio.UI.FlowPanelWithLabels();
            this.uxActivityFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxValue = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxMultiValuedControl = new Obnevio.Workflow.UI.MultivaluedTokenControl();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxSingleValued.SuspendLayout();
            this.uxMultiValued.SuspendLayout();
            this.uxTopLayoutPanel.SuspendLayout();
            this.uxActivityFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            this.uxHelp.Click += new System.EventHandler(this.uxHelp_Click);
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxValueLabel
            // 
            resources.ApplyResources(this.uxValueLabel, "uxValueLabel");
            this.uxValueLabel.Name = "uxValueLabel";
            // 
            // uxErrorValidationStrip
            // 
            this.uxErrorValidationStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxErrorLabel});
            this.uxErrorValidationStrip.Name = "errorValidationStrip";
            this.uxErrorValidationStrip.ShowImageMargin = false;
            resources.ApplyResources(this.uxErrorValidationStrip, "uxErrorValidationStrip");
            // 
            // uxErrorLabel
            // 
            resources.ApplyResources(this.uxErrorLabel, "uxErrorLabel");
            this.uxErrorLabel.Name = "uxErrorLabel";
            // 
            // uxSingleValued
            // 
            resources.ApplyResources(this.uxSingleValued, "uxSingleValued");
            this.uxSingleValued.Controls.Add(this.uxValueLabel);
            this.uxSingleValued.Controls.Add(this.uxValue);
            this.uxSingleValued.Name = "uxSingleValued";
            this.uxSingleValued.RightToLeftLayout = false;
            this.uxSingleValued.TabStop = true;
            // 
            // uxMultiValued
            // 
            resources.ApplyResources(this.uxMultiValued, "uxMultiValued");
            this.uxMultiValued.Controls.Add(this.uxReplace);
            this.uxMultiValued.Controls.Add(this.uxAppend);
            this.uxMultiValued.Controls.Add(this.uxValuesLabel);
            this.uxMultiValued.Controls.Add(this.uxMultiValuedControl);
            this.uxMultiValued.Name = "uxMultiValued";
            this.uxMultiValued.RightToLeftLayout = false;
            this.uxMultiValued.TabStop = true;
            // 
            // uxReplace
            // 
            resources.ApplyResources(this.uxReplace, "uxReplace");
            this.uxReplace.Name = "uxReplace";
            this.uxReplace.UseVisualStyleBackColor = true;
            // 
            // uxAppend
            // 
            resources.ApplyResources(this.uxAppend, "uxAppend");
            this.uxAppend.Checked = true;
            this.uxAppend.Name = "uxAppend";
            this.uxAppend.TabStop = true;
            this.uxAppend.UseVisualStyleBackColor = true;
            // 
            // uxValuesLabel
            // 
            resources.ApplyResources(this.uxValuesLabel, "uxValuesLabel");
            this.uxValuesLabel.Name = "uxValuesLabel";
            // 
            // uxActivities
            // 
            resources.ApplyResources(this.uxActivities, "uxActivities");
            this.uxActivities.DisplayMember = "First";
            this.uxActivities.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxActivities.DropDownWidth = 283;
            this.uxActivities.FormattingEnabled = true;
            this.uxActivities.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxActivities.IsDataLoaded = false;
            this.uxActivities.Name = "uxActivities";
            this.uxActivities.UseDisplayNameAttributeToDisplay = false;
            this.uxActivities.UserDelayLoadData = null;
            this.uxActivities.ValueChangedTimerTick = 1000;
            this.uxActivities.ValueMember = "Second";
            this.uxActivities.SelectedValueChanged += new System.EventHandler(this.uxActivities_SelectedValueChanged);
            // 
            // label1
            // 
            this.label1.AutoEllipsis = true;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // uxFindActivity
            // 
            resources.ApplyResources(this.uxFindActivity, "uxFindActivity");
            this.uxFindActivity.Name = "uxFindActivity";
            this.uxFindActivity.UseVisualStyleBackColor = true;
            this.uxFindActivity.Click += new System.EventHandler(this.uxFindActivity_Click);
            // 
            // label2
            // 
            this.label2.AutoEllipsis = true;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // uxTokens
            // 
            resources.ApplyResources(this.uxTokens, "uxTokens");
            this.uxTokens.DisplayMember = "First";
            this.uxTokens.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTokens.DropDownWidth = 314;
            this.uxTokens.FormattingEnabled = true;
            this.uxTokens.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxTokens.IsDataLoaded = false;
            this.uxTokens.Name = "uxTokens";
            this.uxTokens.UseDisplayNameAttributeToDisplay = false;
            this.uxTokens.UserDelayLoadData = null;
            this.uxTokens.ValueChangedTimerTick = 1000;
            this.uxTokens.ValueMember = "Second";
            this.uxTokens.SelectedValueChanged += new System.EventHandler(this.uxTokens_SelectedValueChanged);
            // 
            // uxTopLayoutPanel
            // 
            resources.ApplyResources(this.uxTopLayoutPanel, "uxTopLayoutPanel");
            this.uxTopLayoutPanel.Control1 = this.uxActivityFlowPanel;
            this.uxTopLayoutPanel.Control2 = this.uxTokens;
            this.uxTopLayoutPanel.Controls.Add(this.label1);
            this.uxTopLayoutPanel.Controls.Add(this.uxTokens);
            this.uxTopLayoutPanel.Controls.Add(this.uxActivityFlowPanel);
            this.uxTopLayoutPanel.Controls.Add(this.label2);
            this.uxTopLayoutPanel.Label1 = this.label1;
            this.uxTopLayoutPanel.Label2 = this.label2;
            this.uxTopLayoutPanel.MinimumControlWidth = 0;
            this.uxTopLayoutPanel.Name = "uxTopLayoutPanel";
            // 
            // uxActivityFlowPanel
            // 
            resources.ApplyResources(this.uxActivityFlowPanel, "uxActivityFlowPanel");
            this.uxActivityFlowPanel.ArrangeByTabOrder = true;
            this.uxActivityFlowPanel.Controls.Add(this.uxActivities);
            this.uxActivityFlowPanel.Controls.Add(this.uxFindActivity);
            this.uxActivityFlowPanel.Name = "uxActivityFlowPanel";
            this.uxActivityFlowPanel.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.ResizeLeft | Obnevio.UI.FlowPanel.AutoResize.ResizeRight)));
            // 
            // uxValue
            // 
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.ArrangeByTabOrder = true;
            this.uxValue.BackColor = System.Drawing.Color.Transparent;
            this.uxValue.CacheTokensForTextBox = false;
            this.uxValue.IsValidationWarning = false;
            this.uxValue.LoadChildrentActivityTokens = false;
            this.uxValue.Name = "uxValue";
            this.uxValue.ResizeControlsToFitHorizontally = ((Obnevio.UI.FlowPanel.AutoResize)((Obnevio.UI.FlowPanel.AutoResize.ResizeLeft | Obnevio.UI.FlowPanel.AutoResize.ResizeRight)));
            this.uxValue.ShowTokenDialogItem = true;
            this.uxValue.SupportsGoToDefinition = false;
            this.uxValue.SupportsTokenEditor = true;
            this.uxValue.TokenMenuModifier = null;
            this.uxValue.ValidationError = "";
            this.uxValue.ValidationErrors = null;
            // 
            // uxMultiValuedControl
            // 
            this.uxMultiValuedControl.Activity = null;
            this.uxMultiValuedControl.AdditionalExcludeFilters = ((Obnevio.Workflow.TokenMetaTypes)(((((Obnevio.Workflow.TokenMetaTypes.MVTT_NotAttributeAllowed | Obnevio.Workflow.TokenMetaTypes.MVTT_NotATemplateTable)
                        | Obnevio.Workflow.TokenMetaTypes.MVTT_NotSystemVariableAllowed)
                        | Obnevio.Workflow.TokenMetaTypes.MVTT_NotRecordArraySystemVariableAllowed)
                        | Obnevio.Workflow.TokenMetaTypes.MVTT_NotActivityMember)));
            this.uxMultiValuedControl.AllowReordering = true;
            this.uxMultiValuedControl.AlwaysIncludeFilter = ((Obnevio.Workflow.TokenMetaTypes)(0));
            resources.ApplyResources(this.uxMultiValuedControl, "uxMultiValuedControl");
            this.uxMultiValuedControl.AutomaticallyAddNewRow = true;
            this.uxMultiValuedControl.AutoSizeHeight = false;
            this.uxMultiValuedControl.DisableFeatures = false;
            this.uxMultiValuedControl.HasControlLeftMargin = true;
            this.uxMultiValuedControl.IncludeActivityTokens = false;
            this.uxMultiValuedControl.LeaveSpaceForHiddenDeleteButton = false;
            this.uxMultiValuedControl.Name = "uxMultiValuedControl";
            this.uxMultiValuedControl.ReadOnly = false;
            this.uxMultiValuedControl.RightToLeftLayout = false;
            this.uxMultiValuedControl.ShowTokenButton = true;
            this.uxMultiValuedControl.ShowTokenDialogItem = true;
            this.uxMultiValuedControl.WrapEnterKeyNavigation = false;
            // 
            // UpdateTokenDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxSingleValued);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxMultiValued);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxTopLayoutPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateTokenDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.uxSingleValued.ResumeLayout(false);
            this.uxSingleValued.PerformLayout();
            this.uxMultiValued.ResumeLayout(false);
            this.uxMultiValued.PerformLayout();
            this.uxTopLayoutPanel.ResumeLayout(false);
            this.uxActivityFlowPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// One entry in the activity list, whose combo text comes from ToString. A placeholder
        /// error entry has a message as its display name and null for both its safe name and its
        /// tokens.
        /// </summary>
        private class ActivityTokenSet
        {
            public ActivityTokenSet(string displayName, string safeName, IEnumerable<Token> tokens)
            {
                this.DisplayName = displayName;
                this.SafeName = safeName;
                this.Tokens = tokens;
            }

            public string DisplayName { get; private set; }

            public string SafeName { get; private set; }

            public IEnumerable<Token> Tokens { get; private set; }

            public override string ToString()
            {
                return this.DisplayName;
            }

            /// <summary>
            /// Returns null when the tokens are null or empty.
            /// </summary>
            public Token GetFirstToken()
            {
                if (this.Tokens != null)
                {
                    foreach (Token t in this.Tokens)
                    {
                        return t;
                    }
                }

                return null;
            }
        }
    }
}
