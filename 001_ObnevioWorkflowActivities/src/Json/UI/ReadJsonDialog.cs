/*
 * Windows Forms dialog that edits one JSON parsing entry: a name, a JSONPath expression that may
 * contain tokens, a match type, and whether results go to a newly generated token or into an
 * existing token the user picks. The two-argument constructor fills the controls from an existing
 * entry, and GetJsonParsingOptions reads them back into a new options object that keeps the
 * original TokenId. Text and selection handlers revalidate the name and expression, rerun the
 * optional test against sample JSON, and recompute whether OK is enabled. The error setters raise
 * needsLayoutUpdate only when an error appears or disappears, and UpdateLayout then makes room for
 * the error icons and clears the flag.
 */
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Obnevio.Workflow.Activities.Json.UI
{
    public class ReadJsonDialog : AbstractDialogForm
    {
        /// <summary>
        /// Static, so the sample JSON typed in the test area is shared by every instance of the
        /// dialog for the life of the process and comes back the next time one is opened.
        /// </summary>
        private static string lastTestInput;
        /// <summary>
        /// The item being edited; it stays in existingItems, where the duplicate-name check skips
        /// it and the previous-item tokens stop at it.
        /// </summary>
        private readonly JsonParsingOptions item;
        /// <summary>
        /// Error text backing fields; null or empty means no error. They are written through the
        /// NameError, JPathError and JsonError properties so that layout changes are tracked.
        /// </summary>
        private string nameError;
        private string jsonpathError;
        private string jsonError;
        private List<JsonParsingOptions> existingItems;
        private IActivityProxyEx proxy;
        /// <summary>
        /// Set while one radio handler flips the other radio, so the second CheckedChanged event
        /// returns at once instead of bouncing back.
        /// </summary>
        private bool radiosBeingChecked;
        /// <summary>
        /// Current toggle state of the test panel; SetTestingPanel reads it to choose the link
        /// text.
        /// </summary>
        private bool showTesting;
        /// <summary>
        /// Starts true so the first UpdateLayout call always has work to do. After that it is set
        /// only when an error property changes between empty and non-empty.
        /// </summary>
        private bool needsLayoutUpdate = true;
        private JsonParsingManager parsingManager = new JsonParsingManager();

        private System.ComponentModel.IContainer components;
        private FlowPanelWithLabels uxFlowPanelWithLabels;
        private System.Windows.Forms.Label uxJPathExpressionLabel;
        private System.Windows.Forms.Button uxCancel;
        private System.Windows.Forms.Button uxOK;
        private System.Windows.Forms.Button uxHelp;
        private LfLinkLabel uxShowTestingArea;
        private RtlPanel uxPanel;
        private LfTextBox uxResult;
        private System.Windows.Forms.Label uxInputLabel;
        private System.Windows.Forms.Label uxResultLabel;
        private System.Windows.Forms.TextBox uxName;
        private System.Windows.Forms.Label uxNameLabel;
        private System.Windows.Forms.RadioButton uxGenerateTokenRadio;
        private System.Windows.Forms.RadioButton uxStoreResultsRadio;
        private FlowPanel uxStoreResultsFlowPanel;
        private TokenTextboxWithMenu uxSurrogateToken;
        private System.Windows.Forms.ToolStripMenuItem uxErrorLabel;
        private FlatButton uxErrorWithName;
        private FlatButton uxJPathError;
        private ControlWithTokensMenu uxJPathControlWithTokensMenu;
        private TokenTextBox uxJPathExpression;
        private ControlWithJPath uxJPathControl;
        private System.Windows.Forms.ComboBox uxMultipleMatches;
        private System.Windows.Forms.Label uxMultipleMatchesLabel;
        private System.Windows.Forms.CheckBox uxIfMultivalueCheckbox;
        private ValidationButton uxMatchTypeValidation;
        private System.Windows.Forms.Button uxBrowse;
        private ThemedContextMenuStrip uxErrorValidationStrip;
        private LfTextBox uxInput;
        private LfLinkLabel uxClearLink;
        private FlowPanel uxLinkLabelPanel;

        /// <summary>
        /// Builds the controls, hooks the handlers not wired in InitializeComponent, fills the
        /// match-type combo, then validates the still-empty expression so JPathError starts out
        /// set. SetTestingPanel(false) shrinks the form by the test panel height and caps its
        /// height, so the panel starts hidden.
        /// </summary>
        public ReadJsonDialog()
        {
            InitializeComponent();
            uxErrorWithName.AutoSize = false;
            uxErrorWithName.Image = Obnevio.Workflow.Resources.ValidationErrorMini;
            uxJPathError.AutoSize = false;
            uxJPathError.Image = Obnevio.Workflow.Resources.ValidationErrorMini;

            uxName.TextChanged += HandleNameTextChanged;
            uxJPathExpression.TextChanged += HandleJsonPathTextChanged;
            uxJPathExpression.ResolveTokens += HandleResovleTokens;
            uxSurrogateToken.TextBox.TextChanged += HandleSurrogateTokenTextChanged;
            uxJPathControlWithTokensMenu.CustomizeTokens += HandleJPathControlWithTokenMenuCustomizeTokens;

            // Each combo item wraps a match type with its display text. The MatchType property
            // expects every item to be this Display type, and index 0 makes FirstMatch the
            // default.
            uxMultipleMatches.Items.Add(new Display<PatternMatchingMatchType>(PatternMatchingMatchType.FirstMatch, Obnevio.Workflow.Resources.PatternMatching_OneMatch));
            uxMultipleMatches.Items.Add(new Display<PatternMatchingMatchType>(PatternMatchingMatchType.AllMatches, Obnevio.Workflow.Resources.PatternMatching_AllMatches));
            uxMultipleMatches.Items.Add(new Display<PatternMatchingMatchType>(PatternMatchingMatchType.AllMatchesMV, Obnevio.Workflow.Resources.PatternMatching_AllMatchesMV));
            uxMultipleMatches.SelectedIndex = 0;

            // Runs before any text is loaded, so the empty expression produces the
            // invalid-expression warning; UpdateLayout below then shows its icon.
            ValidateJPathExpression();

            SetTestingPanel(false);
            UpdateLayout();
        }

        /// <summary>
        /// Runs the parameterless constructor first, then binds the token menus to the proxy. The
        /// fields are assigned before the text boxes are filled because setting the text fires the
        /// TextChanged handlers, which check the name against existingItems and item and validate
        /// the expression.
        /// </summary>
        public ReadJsonDialog(IActivityProxyEx proxy, JsonParsingOptions item, List<JsonParsingOptions> existingItems)
            : this()
        {
            this.proxy = proxy;
            this.item = item;
            this.existingItems = existingItems;

            uxJPathControlWithTokensMenu.SetProxyTokens(proxy);
            uxSurrogateToken.SetProxyTokens(proxy);

            if (this.item != null)
            {
                uxName.Text = item.Name ?? string.Empty;
                uxJPathExpression.Text = item.JPathExpression ?? string.Empty;
                // Only the generate-token radio is set here; its CheckedChanged handler flips the
                // store-results radio to match and updates the controls that depend on it.
                uxGenerateTokenRadio.Checked = item.GenerateToken;
                uxSurrogateToken.TextBox.Text = item.SurrogateTokenName ?? string.Empty;
                uxIfMultivalueCheckbox.Checked = false;
                this.MatchType = item.MatchType;
            }

            // Restores the shared sample input. This fires UxInputTextChanged, which runs the test
            // against the expression loaded above.
            uxInput.Text = ReadJsonDialog.lastTestInput;
            // Runs last so the OK state reflects every value loaded above. It also runs when item
            // is null.
            RefreshOkState();
        }

        /// <summary>
        /// Returns FirstMatch when nothing is selected. The setter selects the first combo item
        /// whose value matches and leaves the selection unchanged when none does.
        /// </summary>
        public PatternMatchingMatchType MatchType
        {
            get
            {
                var selectDisplay = uxMultipleMatches.SelectedItem as Display<Obnevio.Workflow.Activities.PatternMatching.PatternMatchingMatchType>;
                if (selectDisplay == null)
                {
                    return Obnevio.Workflow.Activities.PatternMatching.PatternMatchingMatchType.FirstMatch;
                }
                return selectDisplay.Value;
            }
            set
            {
                foreach (var d in uxMultipleMatches.Items)
                {
                    var d2 = d as Display<Obnevio.Workflow.Activities.PatternMatching.PatternMatchingMatchType>;
                    if (d2.Value == value)
                    {
                        uxMultipleMatches.SelectedItem = d2;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Each of these three setters stores the new text and raises needsLayoutUpdate only when
        /// error presence changes. For example, going from null to "bad path" raises the flag,
        /// while going from "bad path" to "other error" leaves it alone. Only UpdateLayout clears
        /// the flag.
        /// </summary>
        private string NameError
        {
            get { return nameError; }
            set
            {
                var previousIsWarning = !string.IsNullOrEmpty(nameError);
                var currentIsWarning = !string.IsNullOrEmpty(value);
                nameError = value;
                if (previousIsWarning != currentIsWarning)
                {
                    needsLayoutUpdate = true;
                }
            }
        }

        private string JPathError
        {
            get { return jsonpathError; }
            set
            {
                var previousIsWarning = !string.IsNullOrEmpty(jsonpathError);
                var currentIsWarning = !string.IsNullOrEmpty(value);
                jsonpathError = value;
                if (previousIsWarning != currentIsWarning)
                {
                    needsLayoutUpdate = true;
                }
            }
        }

        private string JsonError
        {
            get { return jsonError; }
            set
            {
                var previousIsWarning = !string.IsNullOrEmpty(jsonError);
                var currentIsWarning = !string.IsNullOrEmpty(value);
                jsonError = value;
                if (previousIsWarning != currentIsWarning)
                {
                    needsLayoutUpdate = true;
                }
            }
        }

        /// <summary>
        /// Builds a new options object and leaves item unchanged. SurrogateTokenName is null when a
        /// token is generated and holds the chosen token text otherwise. TokenId is copied from the
        /// edited item so an edited entry keeps its identity; for a new entry it stays at its
        /// default.
        /// </summary>
        public JsonParsingOptions GetJsonParsingOptions()
        {
            var result = new JsonParsingOptions
            {
                GenerateToken = uxGenerateTokenRadio.Checked,
                SurrogateTokenName = (uxGenerateTokenRadio.Checked) ? null : uxSurrogateToken.TextBox.Text,
                Name = uxName.Text,
                JPathExpression = uxJPathExpression.Text,
                MatchType = MatchType,
                AppendIfMultivalue = false,
            };

            if (this.item != null)
            {
                result.TokenId = this.item.TokenId;
            }

            return result;
        }

        /// <summary>
        /// Mirrors ReadOnly onto each editable control. The surrogate token button is enabled only
        /// when store-results is chosen and the dialog is editable.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxName.ReadOnly = ReadOnly;
            uxJPathExpression.ReadOnly = ReadOnly;
            uxGenerateTokenRadio.Enabled = !ReadOnly;
            uxStoreResultsRadio.Enabled = !ReadOnly;
            uxJPathControlWithTokensMenu.ReadOnly = ReadOnly;

            uxSurrogateToken.TokenButton.Enabled = uxStoreResultsRadio.Checked && !ReadOnly;
            uxMultipleMatches.Enabled = !ReadOnly;
            uxIfMultivalueCheckbox.Enabled = !ReadOnly;
        }

        /// <summary>
        /// Runs the expression over the sample JSON and writes the outcome to the result box. An
        /// expression with tokens can't be evaluated here, so a notice is shown instead, and an
        /// empty input or expression leaves the result blank. Only the expression goes into the
        /// options; the match type decides how the values are formatted.
        /// </summary>
        private void EvaluateTest()
        {
            string jsonToParse = uxInput.Text;

            // The input is saved for the next dialog only while this one is visible, so the
            // constructor's assignment of the restored text does not write it back.
            if (Visible)
            {
                ReadJsonDialog.lastTestInput = jsonToParse;
            }

            string expression = uxJPathExpression.Text;
            if (TokenParser.HasTokens(expression))
            {
                uxResult.Text = Resources.ReadJson_TestingWithTokens;
                return;
            }
            else
            {
                uxResult.Text = string.Empty;
            }

            if (string.IsNullOrWhiteSpace(jsonToParse) ||
                string.IsNullOrWhiteSpace(expression))
            {
                return;
            }

            var options = new JsonParsingOptions
            {
                JPathExpression = expression,
            };

            var result = this.parsingManager.ParseJson(jsonToParse, options);

            if (result.HasError)
            {
                uxResult.Text = string.Format("{0}:\r\n{1}", CommonWorkflowStrings.Error, result.Error);
            }
            else
            {
                if (result.Values != null)
                {
                    if (result.Values.Length == 0)
                    {
                        uxResult.Text = string.Empty;
                        return;
                    }

                    // Worked example: with values ["a","b"], AllMatchesMV shows "a" and "b" on
                    // separate lines, AllMatches shows "ab", and FirstMatch shows "a".
                    if (this.MatchType == PatternMatchingMatchType.AllMatchesMV)
                    {
                        uxResult.Text = String.Join("\r\n", result.Values);
                    }
                    else if (this.MatchType == PatternMatchingMatchType.AllMatches)
                    {
                        uxResult.Text = String.Join(string.Empty, result.Values);
                    }
                    else if (this.MatchType == PatternMatchingMatchType.FirstMatch)
                    {
                        uxResult.Text = result.Values[0];
                    }
                }
            }
        }

        /// <summary>
        /// Clears the error, then sets it for a blank name or for a name already used by another
        /// entry. The edited item is skipped by reference so an unchanged name is not reported as a
        /// duplicate. The == comparison is ordinal and case-sensitive.
        /// </summary>
        private void HandleNameTextChanged(object sender, EventArgs e)
        {
            NameError = null;
            var name = uxName.Text;
            if (string.IsNullOrWhiteSpace(name))
            {
                NameError = ActivityWarnings.Token_NoName;
            }
            else if (existingItems != null && existingItems.Count > 0
                && existingItems.Any(a => a != item && a.Name == name))
            {
                NameError = string.Format(ActivityWarnings.ReadJson_ExpressionNameExists, name);
            }

            RefreshOkState();

            // UpdateLayout is needed only when the NameError setter flagged an error appearing or
            // disappearing.
            if (needsLayoutUpdate)
            {
                UpdateLayout();
            }
        }

        /// <summary>
        /// Adds a "previous items" group to the expression's token menu, holding one token for each
        /// entry listed before this one.
        /// </summary>
        void HandleJPathControlWithTokenMenuCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            var previousItemTokens = new TokenData(proxy, Resources.PreviousItems);
            previousItemTokens.BoundTokens.UnionWith(GetActivityTokens());

            TokenData[] tokenDataArray = { previousItemTokens };
            var activityTokens = new TokenCollection(tokenDataArray);
            e.Value.Add(activityTokens);
        }

        /// <summary>
        /// Walks existingItems in order and stops at the edited item, so only earlier entries are
        /// offered. For example, with entries A, B, C while editing B, only A is returned; when
        /// item is not in the list, every entry is returned. Each token is built from the proxy's
        /// SafeName and the entry name.
        /// </summary>
        private List<Token> GetActivityTokens()
        {
            var list = new List<Token>();
            if (this.existingItems != null && this.existingItems.Count > 0)
            {
                foreach (var eItem in existingItems)
                {
                    if (eItem == item)
                    {
                        break;
                    }

                    var eToken = new Token(proxy.SafeName, eItem.Name, typeof(object), String.Empty, false);
                    list.Add(eToken);
                }
            }

            return list;
        }

        private void HandleSurrogateTokenTextChanged(object sender, EventArgs e)
        {
            this.CheckSubstitutedTokenMvState();
            RefreshOkState();
        }

        private void HandleJsonTextChanged(object sender, EventArgs e)
        {
            RefreshOkState();
            if (needsLayoutUpdate)
            {
                UpdateLayout();
            }
        }

        /// <summary>
        /// Order matters: validation updates JPathError before RefreshOkState reads it, and the
        /// test reruns so the result matches the new expression.
        /// </summary>
        private void HandleJsonPathTextChanged(object sender, EventArgs e)
        {
            ValidateJPathExpression();
            EvaluateTest();
            RefreshOkState();
            if (needsLayoutUpdate)
            {
                UpdateLayout();
            }
        }

        /// <summary>
        /// An expression containing tokens is not checked here. A blank expression gets the
        /// invalid-expression warning. Otherwise the validator's message in Item2 is formatted into
        /// the warning when Item1 reports an error.
        /// </summary>
        private void ValidateJPathExpression()
        {
            JPathError = null;

            if (!TokenParser.HasTokens(uxJPathExpression.Text))
            {
                if (string.IsNullOrWhiteSpace(uxJPathExpression.Text))
                {
                    JPathError = ActivityWarnings.ReadJson_InvalidJPathExpression;
                }
                else
                {
                    var result = JsonParsingManager.ValidateJObjectParsingJExpression(uxJPathExpression.Text, null);
                    if (result.Item1 == ParsingResult.Error)
                    {
                        JPathError = string.Format(ActivityWarnings.ReadJson_Invalid_JPathExpression, result.Item2);
                    }
                }
            }
        }

        /// <summary>
        /// Showing lifts the size cap, grows the form and its minimum height by the panel height,
        /// and anchors the panel on all four sides so it stretches. Hiding reverses those steps and
        /// caps the form at a width of 1000 and its new height. In each branch the height and
        /// minimum are changed in an order that keeps the minimum size from exceeding the current
        /// size.
        /// </summary>
        private void SetTestingPanel(bool show)
        {
            if (show)
            {
                MaximumSize = Size.Empty;
                this.Height += uxPanel.Height;
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + uxPanel.Height);
                uxPanel.Visible = true;
                uxPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            }
            else
            {
                uxPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
                uxPanel.Visible = false;
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - uxPanel.Height);
                this.Height -= uxPanel.Height;
                MaximumSize = new Size(1000, this.Height);
            }

            // The link text follows showTesting, not the show argument. The constructor's call
            // relies on showTesting still being false at that point.
            uxShowTestingArea.Text = showTesting ? Workflow.Resources.PatternMatching_HideTest : Workflow.Resources.JPath_ShowTest;
        }

        /// <summary>
        /// Does nothing for an empty error. Otherwise the popup opens just below the control, at
        /// its left edge in left-to-right layout and at its right edge otherwise.
        /// </summary>
        private void ShowError(System.Windows.Forms.Control control, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                this.uxErrorLabel.Text = error;
                uxErrorValidationStrip.Show(control, this.RightToLeft == System.Windows.Forms.RightToLeft.No ? 0 : control.Width, control.Height);
            }
        }

        /// <summary>
        /// The surrogate token box and the multivalue checkbox are usable only when store-results
        /// is chosen and the dialog is editable.
        /// </summary>
        private void UpdateAfterRadioCheckedState()
        {
            bool isSubstituteChecked = uxStoreResultsRadio.Checked;
            uxSurrogateToken.Enabled = isSubstituteChecked && !ReadOnly;
            uxIfMultivalueCheckbox.Enabled = isSubstituteChecked && !ReadOnly;
        }

        /// <summary>
        /// Shows each error icon whose error is set and widens the right margin of the matching
        /// input by the icon width, the icon's left margin and 7 pixels so the icon fits beside it.
        /// Layout is suspended so both margins apply in one pass. Clearing needsLayoutUpdate here
        /// lets the handlers skip later calls.
        /// </summary>
        private void UpdateLayout()
        {
            this.uxFlowPanelWithLabels.SuspendLayout();

            var showNameError = !string.IsNullOrEmpty(NameError);
            var showExpressionError = !string.IsNullOrEmpty(JPathError);

            uxErrorWithName.Visible = showNameError;
            uxJPathError.Visible = showExpressionError;

            uxName.Margin = new System.Windows.Forms.Padding(0, 0, showNameError ? uxErrorWithName.Width + uxErrorWithName.Margin.Left + 7 : 0, 3);
            uxJPathControlWithTokensMenu.Margin = new System.Windows.Forms.Padding(0, uxJPathControlWithTokensMenu.Margin.Top, showExpressionError ? uxJPathError.Width + uxJPathError.Margin.Left + 7 : 0, 3);
            uxFlowPanelWithLabels.ResumeLayout(true);

            needsLayoutUpdate = false;
        }

        private void UxErrorWithNameClick(object sender, EventArgs e)
        {
            ShowError(uxErrorWithName, NameError);
        }

        private void UxJPathErrorClick(object sender, EventArgs e)
        {
            ShowError(uxJPathError, JPathError);
        }

        /// <summary>
        /// The two radios sit in different parent controls, so each handler sets the other radio to
        /// the opposite state itself, and radiosBeingChecked stops the resulting event from echoing
        /// back. The multi-value check and the OK state run after the guard is cleared.
        /// </summary>
        private void UxGenerateTokenRadioCheckedChanged(object sender, EventArgs e)
        {
            if (!radiosBeingChecked)
            {
                radiosBeingChecked = true;
                uxStoreResultsRadio.Checked = !uxGenerateTokenRadio.Checked;
                UpdateAfterRadioCheckedState();
                radiosBeingChecked = false;
                this.CheckSubstitutedTokenMvState();
                RefreshOkState();
            }
        }

        /// <summary>
        /// Any exception from the test is shown in the result box as an error instead of leaving
        /// the event handler.
        /// </summary>
        private void UxInputTextChanged(object sender, EventArgs e)
        {
            try
            {
                EvaluateTest();
            }
            catch (Exception ex)
            {
                uxResult.Text = string.Format("{0}:\r\n{1}", CommonWorkflowStrings.Error, ex.Message);
            }
        }

        /// <summary>
        /// Divides the panel height left after both labels and their vertical margins equally
        /// between the input and result boxes, and places the result label below the input area.
        /// For example, a panel 200 high with 15-pixel labels and 6 pixels of vertical margin on
        /// each leaves 158, so each box gets 79.
        /// </summary>
        private void UxPanelResize(object sender, EventArgs e)
        {
            var resultHeight = uxPanel.Height - uxInputLabel.Height - uxInputLabel.Margin.Vertical - uxResultLabel.Height - uxResultLabel.Margin.Vertical;
            resultHeight = resultHeight / 2;
            uxResultLabel.Top = uxInputLabel.Height + uxInputLabel.Margin.Bottom + resultHeight + uxResultLabel.Margin.Top;
            uxResult.Top = uxResultLabel.Bottom + uxResultLabel.Margin.Bottom;
            uxInput.Height = resultHeight;
            uxResult.Height = resultHeight;
        }

        private void UxShowTestingAreaLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            showTesting = !showTesting;
            SetTestingPanel(showTesting);
        }

        /// <summary>
        /// Mirror of the generate-token handler, driven from the other radio.
        /// </summary>
        private void UxStoreResultsRadioCheckedChanged(object sender, EventArgs e)
        {
            if (!radiosBeingChecked)
            {
                radiosBeingChecked = true;
                uxGenerateTokenRadio.Checked = !uxStoreResultsRadio.Checked;
                UpdateAfterRadioCheckedState();
                radiosBeingChecked = false;
                this.CheckSubstitutedTokenMvState();
                RefreshOkState();
            }
        }

        /// <summary>
        /// Starts enabled, then disables OK when the name or expression is blank, when any error or
        /// match-type validation message is set, or when store-results is chosen with no token
        /// given.
        /// </summary>
        private void RefreshOkState()
        {
            uxOK.Enabled = true;

            if (string.IsNullOrWhiteSpace(uxName.Text)
                || string.IsNullOrWhiteSpace(uxJPathExpression.Text)
                || !string.IsNullOrEmpty(NameError)
                || !string.IsNullOrEmpty(JPathError)
                || !string.IsNullOrEmpty(JsonError)
                || !string.IsNullOrEmpty(uxMatchTypeValidation.ErrorMessage)
                || (uxStoreResultsRadio.Checked && string.IsNullOrWhiteSpace(uxSurrogateToken.TextBox.Text)))
            {
                uxOK.Enabled = false;
            }
        }

        /// <summary>
        /// Inserts the token picked from the menu into the expression box; the resulting
        /// TextChanged event then revalidates and retests.
        /// </summary>
        private void HandleJPathControlWithTokensMenuTokenSelected(object sender, TokenSelectedEventArgs e)
        {
            ControlWithTokens.InsertTokenIntoTextBox(uxJPathExpression, e.TokenText);
        }
        /// <summary>
        /// Supplies every token known to the token menu so tokens typed into the expression box can
        /// be resolved.
        /// </summary>
        private void HandleResovleTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            e.Tokens = this.uxJPathControlWithTokensMenu.AllTokens;
        }

        /// <summary>
        /// A match type change can make the chosen token unsuitable and also changes how test
        /// results are formatted, so the validation, the OK state and the test all rerun.
        /// </summary>
        private void UxMultipleMatchesSelectedIndexChanged(object sender, EventArgs e)
        {
            this.CheckSubstitutedTokenMvState();
            RefreshOkState();
            EvaluateTest();
        }

        /// <summary>
        /// Flags an error only when all three conditions hold: all matches as multiple values is
        /// requested, results go to an existing token, and that token is not marked multi-valued.
        /// The token is looked up through the proxy's token service by the first token name parsed
        /// from the box. A token that can't be found adds no error.
        /// </summary>
        private void CheckSubstitutedTokenMvState()
        {
            this.uxMatchTypeValidation.ErrorMessage = null;
            this.uxMatchTypeValidation.Visible = false;

            if (this.MatchType == PatternMatchingMatchType.AllMatchesMV
                && uxStoreResultsRadio.Checked
                && !string.IsNullOrEmpty(this.uxSurrogateToken.Value))
            {
                var parserMatches = TokenParser.RetrieveTokens(this.uxSurrogateToken.Value);
                if (parserMatches != null && parserMatches.Count > 0)
                {
                    var tokenName = parserMatches[0].TokenName;
                    var token = proxy.GetTokenService().RetrieveTokenDataFromContextActivity(proxy).GetTokenByName(tokenName);
                    if (token != null)
                    {
                        if (!token.HasMetaFlag(TokenMetaFlags.MultiValued))
                        {
                            this.uxMatchTypeValidation.ErrorMessage = Workflow.Resources.ReadJsonValidation_TokenMustBeMV;
                            this.uxMatchTypeValidation.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads sample JSON from a file. FilterIndex is 1-based, so 3 preselects the JSON filter.
        /// Setting uxInput.Text triggers the test, and failures while opening or reading are shown
        /// in an error dialog.
        /// </summary>
        private void UxBrowseClick(object sender, EventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
            {
                dlg.Filter = "All files (*.*)|*.*|txt files (*.txt)|*.txt|JSON Files (*.json)|*.json|HTML Files (*.htm)|*.htm";
                dlg.FilterIndex = 3;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        using (var fileStream = dlg.OpenFile())
                        {
                            if (fileStream != null)
                            {
                                var s = new System.IO.StreamReader(fileStream);
                                uxInput.Text = s.ReadToEnd();
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        ShortErrorDialog.ShowDialog(exc, this);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the input fires its TextChanged handler, which reruns the test and, unless the
        /// expression has tokens, leaves the result empty.
        /// </summary>
        private void UxClearLinkLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            uxInput.Text = string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadJsonDialog));
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxShowTestingArea = new LfLinkLabel();
            this.uxPanel = new RtlPanel();
            this.uxBrowse = new System.Windows.Forms.Button();
            this.uxInput = new LfTextBox();
            this.uxResult = new LfTextBox();
            this.uxInputLabel = new System.Windows.Forms.Label();
            this.uxResultLabel = new System.Windows.Forms.Label();
            this.uxGenerateTokenRadio = new System.Windows.Forms.RadioButton();
            this.uxStoreResultsRadio = new System.Windows.Forms.RadioButton();
            this.uxStoreResultsFlowPanel = new FlowPanel();
            this.uxSurrogateToken = new TokenTextboxWithMenu();
            this.uxErrorValidationStrip = new ThemedContextMenuStrip(this.components);
            this.uxErrorLabel = new System.Windows.Forms.ToolStripMenuItem();
            this.uxErrorWithName = new FlatButton();
            this.uxJPathError = new FlatButton();
            this.uxMultipleMatches = new System.Windows.Forms.ComboBox();
            this.uxMultipleMatchesLabel = new System.Windows.Forms.Label();
            this.uxIfMultivalueCheckbox = new System.Windows.Forms.CheckBox();
            this.uxMatchTypeValidation = new ValidationButton();
            this.uxFlowPanelWithLabels = new FlowPanelWithLabels();
            this.uxName = new System.Windows.Forms.TextBox();
            this.uxJPathControlWithTokensMenu = new ControlWithTokensMenu();
            this.uxJPathControl = new ControlWithJPath();
            this.uxJPathExpression = new TokenTextBox();
            this.uxNameLabel = new System.Windows.Forms.Label();
            this.uxJPathExpressionLabel = new System.Windows.Forms.Label();
            this.uxClearLink = new LfLinkLabel();
            this.uxLinkLabelPanel = new FlowPanel();
            this.uxPanel.SuspendLayout();
            this.uxStoreResultsFlowPanel.SuspendLayout();
            this.uxErrorValidationStrip.SuspendLayout();
            this.uxFlowPanelWithLabels.SuspendLayout();
            this.uxJPathControlWithTokensMenu.SuspendLayout();
            this.uxJPathControl.SuspendLayout();
            this.uxLinkLabelPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxShowTestingArea
            // 
            resources.ApplyResources(this.uxShowTestingArea, "uxShowTestingArea");
            this.uxShowTestingArea.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxShowTestingArea.LookStupidLikeStandardLinkLabel = true;
            this.uxShowTestingArea.Name = "uxShowTestingArea";
            this.uxShowTestingArea.TabStop = true;
            this.uxShowTestingArea.UseSystemPainting = true;
            this.uxShowTestingArea.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UxShowTestingAreaLinkClicked);
            // 
            // uxPanel
            // 
            resources.ApplyResources(this.uxPanel, "uxPanel");
            this.uxPanel.Controls.Add(this.uxBrowse);
            this.uxPanel.Controls.Add(this.uxInput);
            this.uxPanel.Controls.Add(this.uxResult);
            this.uxPanel.Controls.Add(this.uxInputLabel);
            this.uxPanel.Controls.Add(this.uxResultLabel);
            this.uxPanel.Name = "uxPanel";
            this.uxPanel.RightToLeftLayout = false;
            this.uxPanel.Resize += new System.EventHandler(this.UxPanelResize);
            // 
            // uxBrowse
            // 
            resources.ApplyResources(this.uxBrowse, "uxBrowse");
            this.uxBrowse.Name = "uxBrowse";
            this.uxBrowse.UseVisualStyleBackColor = true;
            this.uxBrowse.Click += new System.EventHandler(this.UxBrowseClick);
            // 
            // uxInput
            // 
            this.uxInput.AcceptsReturn = true;
            resources.ApplyResources(this.uxInput, "uxInput");
            this.uxInput.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.uxInput.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this.uxInput.Name = "uxInput";
            this.uxInput.UseInternalContextMenu = true;
            this.uxInput.TextChanged += new System.EventHandler(this.UxInputTextChanged);
            // 
            // uxResult
            // 
            resources.ApplyResources(this.uxResult, "uxResult");
            this.uxResult.Name = "uxResult";
            this.uxResult.ReadOnly = true;
            this.uxResult.UseInternalContextMenu = true;
            // 
            // uxInputLabel
            // 
            resources.ApplyResources(this.uxInputLabel, "uxInputLabel");
            this.uxInputLabel.Name = "uxInputLabel";
            // 
            // uxResultLabel
            // 
            resources.ApplyResources(this.uxResultLabel, "uxResultLabel");
            this.uxResultLabel.Name = "uxResultLabel";
            // 
            // uxGenerateTokenRadio
            // 
            resources.ApplyResources(this.uxGenerateTokenRadio, "uxGenerateTokenRadio");
            this.uxGenerateTokenRadio.Checked = true;
            this.uxGenerateTokenRadio.Name = "uxGenerateTokenRadio";
            this.uxGenerateTokenRadio.TabStop = true;
            this.uxGenerateTokenRadio.UseVisualStyleBackColor = true;
            this.uxGenerateTokenRadio.CheckedChanged += new System.EventHandler(this.UxGenerateTokenRadioCheckedChanged);
            // 
            // uxStoreResultsRadio
            // 
            resources.ApplyResources(this.uxStoreResultsRadio, "uxStoreResultsRadio");
            this.uxStoreResultsRadio.Name = "uxStoreResultsRadio";
            this.uxStoreResultsRadio.TabStop = true;
            this.uxStoreResultsRadio.UseVisualStyleBackColor = true;
            this.uxStoreResultsRadio.CheckedChanged += new System.EventHandler(this.UxStoreResultsRadioCheckedChanged);
            // 
            // uxStoreResultsFlowPanel
            // 
            resources.ApplyResources(this.uxStoreResultsFlowPanel, "uxStoreResultsFlowPanel");
            this.uxStoreResultsFlowPanel.ArrangeByTabOrder = true;
            this.uxStoreResultsFlowPanel.Controls.Add(this.uxSurrogateToken);
            this.uxStoreResultsFlowPanel.Controls.Add(this.uxStoreResultsRadio);
            this.uxStoreResultsFlowPanel.Name = "uxStoreResultsFlowPanel";
            this.uxStoreResultsFlowPanel.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.TextBox | FlowPanel.AutoResize.UserControl;
            // 
            // uxSurrogateToken
            // 
            resources.ApplyResources(this.uxSurrogateToken, "uxSurrogateToken");
            this.uxSurrogateToken.ArrangeByTabOrder = true;
            this.uxSurrogateToken.BackColor = System.Drawing.Color.Transparent;
            this.uxSurrogateToken.CacheTokensForTextBox = false;
            this.uxSurrogateToken.IsValidationWarning = false;
            this.uxSurrogateToken.LoadChildrentActivityTokens = false;
            this.uxSurrogateToken.Name = "uxSurrogateToken";
            this.uxSurrogateToken.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.TextBox | FlowPanel.AutoResize.UserControl;
            this.uxSurrogateToken.SupportsGoToDefinition = false;
            this.uxSurrogateToken.TokenMenuModifier = null;
            this.uxSurrogateToken.UseAsTokenSelector = true;
            this.uxSurrogateToken.ValidationError = "";
            this.uxSurrogateToken.ValidationErrors = null;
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
            // uxErrorWithName
            // 
            resources.ApplyResources(this.uxErrorWithName, "uxErrorWithName");
            this.uxErrorWithName.DisabledAlpha = ((byte)(200));
            this.uxErrorWithName.Name = "uxErrorWithName";
            this.uxErrorWithName.RightToLeftLayout = false;
            this.uxErrorWithName.Click += new System.EventHandler(this.UxErrorWithNameClick);
            // 
            // uxJPathError
            // 
            resources.ApplyResources(this.uxJPathError, "uxJPathError");
            this.uxJPathError.DisabledAlpha = ((byte)(200));
            this.uxJPathError.Name = "uxJPathError";
            this.uxJPathError.RightToLeftLayout = false;
            this.uxJPathError.Click += new System.EventHandler(this.UxJPathErrorClick);
            // 
            // uxMultipleMatches
            // 
            resources.ApplyResources(this.uxMultipleMatches, "uxMultipleMatches");
            this.uxMultipleMatches.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxMultipleMatches.FormattingEnabled = true;
            this.uxMultipleMatches.Name = "uxMultipleMatches";
            this.uxMultipleMatches.SelectedIndexChanged += new System.EventHandler(this.UxMultipleMatchesSelectedIndexChanged);
            // 
            // uxMultipleMatchesLabel
            // 
            resources.ApplyResources(this.uxMultipleMatchesLabel, "uxMultipleMatchesLabel");
            this.uxMultipleMatchesLabel.Name = "uxMultipleMatchesLabel";
            // 
            // uxIfMultivalueCheckbox
            // 
            resources.ApplyResources(this.uxIfMultivalueCheckbox, "uxIfMultivalueCheckbox");
            this.uxIfMultivalueCheckbox.Name = "uxIfMultivalueCheckbox";
            this.uxIfMultivalueCheckbox.UseVisualStyleBackColor = true;
            // 
            // uxMatchTypeValidation
            // 
            resources.ApplyResources(this.uxMatchTypeValidation, "uxMatchTypeValidation");
            this.uxMatchTypeValidation.DisabledAlpha = ((byte)(200));
            this.uxMatchTypeValidation.Name = "uxMatchTypeValidation";
            this.uxMatchTypeValidation.RightToLeftLayout = false;
            // 
            // uxFlowPanelWithLabels
            // 
            resources.ApplyResources(this.uxFlowPanelWithLabels, "uxFlowPanelWithLabels");
            this.uxFlowPanelWithLabels.Control1 = this.uxName;
            this.uxFlowPanelWithLabels.Control2 = this.uxJPathControlWithTokensMenu;
            this.uxFlowPanelWithLabels.Controls.Add(this.uxName);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxJPathControlWithTokensMenu);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxNameLabel);
            this.uxFlowPanelWithLabels.Controls.Add(this.uxJPathExpressionLabel);
            this.uxFlowPanelWithLabels.Label1 = this.uxNameLabel;
            this.uxFlowPanelWithLabels.Label2 = this.uxJPathExpressionLabel;
            this.uxFlowPanelWithLabels.MinimumControlWidth = 0;
            this.uxFlowPanelWithLabels.Name = "uxFlowPanelWithLabels";
            // 
            // uxName
            // 
            resources.ApplyResources(this.uxName, "uxName");
            this.uxName.Name = "uxName";
            // 
            // uxJPathControlWithTokensMenu
            // 
            resources.ApplyResources(this.uxJPathControlWithTokensMenu, "uxJPathControlWithTokensMenu");
            this.uxJPathControlWithTokensMenu.ArrangeByTabOrder = true;
            this.uxJPathControlWithTokensMenu.BackColor = System.Drawing.Color.Transparent;
            this.uxJPathControlWithTokensMenu.Controls.Add(this.uxJPathControl);
            this.uxJPathControlWithTokensMenu.InputControl = this.uxJPathControl;
            this.uxJPathControlWithTokensMenu.IsValidationWarning = false;
            this.uxJPathControlWithTokensMenu.LoadChildrentActivityTokens = false;
            this.uxJPathControlWithTokensMenu.Name = "uxJPathControlWithTokensMenu";
            this.uxJPathControlWithTokensMenu.ResizeControlsToFitHorizontally = FlowPanel.AutoResize.TextBox | FlowPanel.AutoResize.UserControl;
            this.uxJPathControlWithTokensMenu.ShowTokenDialogItem = true;
            this.uxJPathControlWithTokensMenu.TokenMenuModifier = null;
            this.uxJPathControlWithTokensMenu.ValidationError = "";
            this.uxJPathControlWithTokensMenu.ValidationErrors = null;
            this.uxJPathControlWithTokensMenu.TokenSelected += new System.EventHandler<TokenSelectedEventArgs>(this.HandleJPathControlWithTokensMenuTokenSelected);
            // 
            // uxJPathControl
            // 
            resources.ApplyResources(this.uxJPathControl, "uxJPathControl");
            this.uxJPathControl.BackColor = System.Drawing.Color.Transparent;
            this.uxJPathControl.Controls.Add(this.uxJPathExpression);
            this.uxJPathControl.EnableRegexButton = true;
            this.uxJPathControl.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uxJPathControl.InputControl = this.uxJPathExpression;
            this.uxJPathControl.Name = "uxJPathControl";
            this.uxJPathControl.ReadOnly = false;
            this.uxJPathControl.RegexTestDisplaysAllGroups = false;
            this.uxJPathControl.RegexTestDisplaysAllMatches = false;
            this.uxJPathControl.RegexTestDisplaysMultiValued = false;
            this.uxJPathControl.RegexTestIsCaseSensitive = false;
            this.uxJPathControl.RightToLeftLayout = false;
            this.uxJPathControl.ShowMatchGroupsInTestResult = false;
            this.uxJPathControl.ShowRegexTest = false;
            this.uxJPathControl.TextBoxButtonSpacing = 6;
            this.uxJPathControl.UseDelimiters = false;
            // 
            // uxJPathExpression
            // 
            this.uxJPathExpression.AllowDrop = true;
            resources.ApplyResources(this.uxJPathExpression, "uxJPathExpression");
            this.uxJPathExpression.CaptionText = null;
            this.uxJPathExpression.Name = "uxJPathExpression";
            this.uxJPathExpression.SupportsGoToDefinition = false;
            this.uxJPathExpression.SupportsTokenEditor = true;
            this.uxJPathExpression.UseInternalContextMenu = true;
            // 
            // uxNameLabel
            // 
            resources.ApplyResources(this.uxNameLabel, "uxNameLabel");
            this.uxNameLabel.Name = "uxNameLabel";
            // 
            // uxJPathExpressionLabel
            // 
            resources.ApplyResources(this.uxJPathExpressionLabel, "uxJPathExpressionLabel");
            this.uxJPathExpressionLabel.Name = "uxJPathExpressionLabel";
            // 
            // uxClearLink
            // 
            resources.ApplyResources(this.uxClearLink, "uxClearLink");
            this.uxClearLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxClearLink.LookStupidLikeStandardLinkLabel = true;
            this.uxClearLink.Name = "uxClearLink";
            this.uxClearLink.TabStop = true;
            this.uxClearLink.UseSystemPainting = true;
            this.uxClearLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UxClearLinkLinkClicked);
            // 
            // uxLinkLabelPanel
            // 
            resources.ApplyResources(this.uxLinkLabelPanel, "uxLinkLabelPanel");
            this.uxLinkLabelPanel.Controls.Add(this.uxShowTestingArea);
            this.uxLinkLabelPanel.Controls.Add(this.uxClearLink);
            this.uxLinkLabelPanel.Name = "uxLinkLabelPanel";
            // 
            // ReadJsonDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxLinkLabelPanel);
            this.Controls.Add(this.uxMatchTypeValidation);
            this.Controls.Add(this.uxIfMultivalueCheckbox);
            this.Controls.Add(this.uxMultipleMatches);
            this.Controls.Add(this.uxMultipleMatchesLabel);
            this.Controls.Add(this.uxErrorWithName);
            this.Controls.Add(this.uxGenerateTokenRadio);
            this.Controls.Add(this.uxJPathError);
            this.Controls.Add(this.uxPanel);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxFlowPanelWithLabels);
            this.Controls.Add(this.uxStoreResultsFlowPanel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/ReadJSON";
            this.Name = "ReadJsonDialog";
            this.uxPanel.ResumeLayout(false);
            this.uxPanel.PerformLayout();
            this.uxStoreResultsFlowPanel.ResumeLayout(false);
            this.uxStoreResultsFlowPanel.PerformLayout();
            this.uxErrorValidationStrip.ResumeLayout(false);
            this.uxFlowPanelWithLabels.ResumeLayout(false);
            this.uxFlowPanelWithLabels.PerformLayout();
            this.uxJPathControlWithTokensMenu.ResumeLayout(false);
            this.uxJPathControl.ResumeLayout(false);
            this.uxJPathControl.PerformLayout();
            this.uxLinkLabelPanel.ResumeLayout(false);
            this.uxLinkLabelPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
