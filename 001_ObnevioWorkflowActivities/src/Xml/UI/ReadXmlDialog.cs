/*
 * A modal dialog that edits one XPath item of the Read XML activity and checks it on every change.
 * The constructor builds the layout and fills the controls from the item. Only after that does it
 * hook HandleChanged, so filling the controls does not run validation, and one RefreshState call
 * at the end sets the first state. Every later edit, read-only switch or new set of namespace
 * options runs RefreshState again. RefreshState sets the error text, enables OK and the token box,
 * and refreshes the sample preview. The caller reads the result with GetXmlParsingOptions, which
 * builds a fresh object from a clone of the item.
 */
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Xml.UI
{
    /// <summary>
    /// Edits one XPath expression of the Read XML activity (written from ReadXmlEditControl's calls, beside its
    /// sibling ReadJsonDialog): its token name, the expression, the match type, and whether the value makes a new
    /// token or goes into a given one. Sample XML can be tried against the expression with the activity's
    /// namespace options.
    /// </summary>
    public class ReadXmlDialog : AbstractDialogForm
    {
        private readonly XmlParsingOptions item;
        private readonly List<XmlParsingOptions> existingItems;
        /// <summary>
        /// This is null until SetNamespaceOptions is called, and the preview passes it on as it is.
        /// </summary>
        private XmlNamespaceOptions namespaceOptions;
        private readonly TextBox uxName = new TextBox { Name = "uxName" };
        private readonly TokenTextboxWithMenu uxXPathExpression = new TokenTextboxWithMenu { Name = "uxXPathExpression" };
        private readonly ComboBox uxMatchType = new ComboBox { Name = "uxMatchType", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly RadioButton uxGenerateTokenRadio = new RadioButton { Name = "uxGenerateTokenRadio", Text = Resources.ReadXml_GenerateToken, AutoSize = true, Checked = true };
        private readonly RadioButton uxStoreResultsRadio = new RadioButton { Name = "uxStoreResultsRadio", Text = string.Format(Resources.ReadXml_StoreValueInto, string.Empty), AutoSize = true };
        private readonly TokenTextboxWithMenu uxSurrogateToken = new TokenTextboxWithMenu { Name = "uxSurrogateToken" };
        private readonly Label uxError = new Label { Name = "uxError", AutoSize = true };
        private readonly TextBox uxInput = new TextBox { Name = "uxInput", Multiline = true, Height = 60 };
        private readonly TextBox uxResult = new TextBox { Name = "uxResult", Multiline = true, ReadOnly = true, Height = 60 };
        private readonly Button uxOK = new Button { Name = "uxOK", Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
        private readonly Button uxCancel = new Button { Name = "uxCancel", Text = CommonWorkflowSR.Buttons.CancelButton, DialogResult = DialogResult.Cancel };

        public ReadXmlDialog(IActivityProxyEx proxy, XmlParsingOptions item, List<XmlParsingOptions> existingItems)
        {
            this.item = item;
            // The edited item is left out, so its own unchanged name is no duplicate.
            this.existingItems = existingItems.Where(i => i != item).ToList();
            Width = 480;
            Height = 420;
            AcceptButton = uxOK;
            CancelButton = uxCancel;

            uxMatchType.Items.Add(new Display<PatternMatchingMatchType>(PatternMatchingMatchType.FirstMatch, Workflow.Resources.PatternMatching_OneMatch));
            uxMatchType.Items.Add(new Display<PatternMatchingMatchType>(PatternMatchingMatchType.AllMatches, Workflow.Resources.PatternMatching_AllMatches));
            uxMatchType.Items.Add(new Display<PatternMatchingMatchType>(PatternMatchingMatchType.AllMatchesMV, Workflow.Resources.PatternMatching_AllMatchesMV));
            // FindIndex gives -1 when the item's match type is not one of the three entries. That
            // leaves nothing selected, and MatchType then reads as FirstMatch.
            uxMatchType.SelectedIndex = uxMatchType.Items.Cast<Display<PatternMatchingMatchType>>().ToList().FindIndex(d => d.Value == item.MatchType);

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(9) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, CommonWorkflowStrings.Name, uxName);
            AddRow(layout, Resources.ReadXml_XPathLabelFormat, uxXPathExpression);
            AddRow(layout, Resources.ReadXml_ReturnFormat, uxMatchType);
            AddRow(layout, null, uxGenerateTokenRadio);
            AddRow(layout, null, uxStoreResultsRadio);
            AddRow(layout, null, uxSurrogateToken);
            AddRow(layout, null, uxError);
            AddRow(layout, Resources.ReadXml_XmlStringLabelFormat, uxInput);
            AddRow(layout, null, uxResult);
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.AddRange(new Control[] { uxCancel, uxOK });
            AddRow(layout, null, buttons);
            Controls.Add(layout);

            if (proxy != null)
            {
                uxXPathExpression.SetProxyTokens(proxy);
                uxSurrogateToken.SetProxyTokens(proxy);
            }
            uxName.Text = item.Name ?? string.Empty;
            uxXPathExpression.TextBox.Text = item.XPathExpression ?? string.Empty;
            // Both radio buttons share the layout as parent, so checking the store button clears
            // the generate button, which starts checked.
            uxStoreResultsRadio.Checked = !item.GenerateToken;
            uxSurrogateToken.TextBox.Text = item.SurrogateTokenName ?? string.Empty;

            // Handlers are attached only after the controls are filled, so the assignments above
            // do not each rerun RefreshState.
            uxName.TextChanged += HandleChanged;
            uxXPathExpression.TextBox.TextChanged += HandleChanged;
            uxMatchType.SelectedIndexChanged += HandleChanged;
            uxStoreResultsRadio.CheckedChanged += HandleChanged;
            uxSurrogateToken.TextBox.TextChanged += HandleChanged;
            // The sample box only feeds the preview, but editing it reruns the full check and
            // parses the sample again on each keystroke.
            uxInput.TextChanged += HandleChanged;
            RefreshState();
        }

        private static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            control.Dock = DockStyle.Fill;
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        private PatternMatchingMatchType MatchType
        {
            // With no selection, the null-conditional yields null and the value falls back to
            // FirstMatch.
            get { return ((Display<PatternMatchingMatchType>)uxMatchType.SelectedItem)?.Value ?? PatternMatchingMatchType.FirstMatch; }
        }

        /// <summary>The namespaces the sample XML is read with, as the task reads its input.</summary>
        public void SetNamespaceOptions(XmlNamespaceOptions namespaceOptions)
        {
            this.namespaceOptions = namespaceOptions;
            RefreshState();
        }

        /// <summary>A new options object from the controls; the edited item keeps its token id.</summary>
        public XmlParsingOptions GetXmlParsingOptions()
        {
            XmlParsingOptions result = item.Clone();
            result.Name = uxName.Text;
            result.XPathExpression = uxXPathExpression.TextBox.Text;
            result.MatchType = MatchType;
            result.GenerateToken = uxGenerateTokenRadio.Checked;
            // When a token is generated, any text left in the surrogate box is dropped rather than
            // saved.
            result.SurrogateTokenName = uxGenerateTokenRadio.Checked ? null : uxSurrogateToken.TextBox.Text;
            return result;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            uxName.ReadOnly = ReadOnly;
            uxXPathExpression.ReadOnly = ReadOnly;
            uxSurrogateToken.ReadOnly = ReadOnly;
            uxMatchType.Enabled = !ReadOnly;
            uxGenerateTokenRadio.Enabled = !ReadOnly;
            uxStoreResultsRadio.Enabled = !ReadOnly;
            // RefreshState runs again because OK and the surrogate box are enabled only while the
            // dialog is not read-only.
            RefreshState();
        }

        private void HandleChanged(object sender, EventArgs e)
        {
            RefreshState();
        }

        /// <summary>
        /// Shows the first error (a missing or repeated name, an expression that does not compile, no token to
        /// store into), enables OK only without one, and tries the expression on the sample XML.
        /// </summary>
        private void RefreshState()
        {
            string name = uxName.Text;
            string expression = uxXPathExpression.TextBox.Text;
            // This is computed once and used twice: to skip the XPath compile check and to choose
            // the preview message.
            bool hasTokens = TokenParser.HasTokens(expression);
            string error = null;
            bool valid = true;
            if (string.IsNullOrWhiteSpace(name))
            {
                valid = false;
                error = ActivityWarnings.Token_NoName;
            }
            else if (existingItems.Any(i => i.Name == name))
            {
                valid = false;
                error = string.Format(ActivityWarnings.ReadXml_ExpressionNameExists, name);
            }
            else if (!hasTokens && !XmlParsingManager.ValidateParsingXPathExpression(expression, out string xpathError))
            {
                valid = false;
                error = xpathError;
            }
            else if (uxStoreResultsRadio.Checked && string.IsNullOrWhiteSpace(uxSurrogateToken.TextBox.Text))
            {
                valid = false;
            }
            uxError.Text = error;
            // The surrogate box is usable only while the result is stored into a token.
            uxSurrogateToken.Enabled = uxStoreResultsRadio.Checked && !ReadOnly;
            uxOK.Enabled = valid && !ReadOnly;

            // Tokens get their values only when the workflow runs, so such an expression is not tried here.
            uxResult.Text = string.Empty;
            if (hasTokens)
            {
                uxResult.Text = Resources.ReadXml_TestingWithTokens;
            }
            else if (valid && !string.IsNullOrWhiteSpace(uxInput.Text))
            {
                // The sample is parsed with only the expression set, and the match type is applied
                // to the returned values below. The preview runs only when the item is otherwise
                // valid, so a duplicate name also leaves it blank.
                XmlParsingResults result = new XmlParsingManager().ParseXml(uxInput.Text, new XmlParsingOptions { XPathExpression = expression }, namespaceOptions);
                // Example with values "a" and "b": FirstMatch shows a, AllMatches shows ab, and
                // AllMatchesMV shows a and b on separate lines. No values show an empty box, and a
                // parse error shows its message.
                uxResult.Text = result.HasError ? result.Error
                    : result.Values.Length == 0 ? string.Empty
                    : MatchType == PatternMatchingMatchType.FirstMatch ? result.Values[0]
                    : string.Join(MatchType == PatternMatchingMatchType.AllMatchesMV ? Environment.NewLine : string.Empty, result.Values);
            }
        }
    }
}
