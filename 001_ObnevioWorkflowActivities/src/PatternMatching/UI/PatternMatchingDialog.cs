/*
 * Edits one PatternMatchingInformation. The constructor copies its fields into controls laid out
 * in a two-column table, and the public properties read the controls back; the dialog never writes
 * to the token itself. When the dialog is closed with OK and is not read-only, checks run in
 * order, and the first failure is shown and keeps the dialog open.
 */
namespace Obnevio.Workflow.Activities.PatternMatching.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Obnevio.UI;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Edits one pattern of the pattern matching activity: the token it makes, the input, the regular expression, case
    /// and match type. OK is taken only for a token name no other pattern of the activity has and, unless tokens are
    /// allowed in it, a pattern that parses.
    /// </summary>
    public class PatternMatchingDialog : AbstractDialogForm
    {
        private readonly TextBox uxName = new TextBox();
        private readonly TextBox uxInput = new TextBox();
        private readonly TextBox uxPattern = new TextBox();
        private readonly CheckBox uxMatchCase = new CheckBox { AutoSize = true };
        private readonly CheckBox uxAllowTokens = new CheckBox { AutoSize = true, Text = "Resolve tokens in the pattern" };
        private readonly ComboBox uxMatchType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Only read: the constructor takes its starting values, and its TokenId tells it apart
        /// from the other patterns in the name check.
        /// </summary>
        private readonly PatternMatchingInformation token;
        /// <summary>
        /// May contain the edited token itself; the name check skips it by TokenId.
        /// </summary>
        private readonly List<PatternMatchingInformation> existingTokens;

        public PatternMatchingDialog(IActivityProxyEx proxy, PatternMatchingInformation token, List<PatternMatchingInformation> existingTokens)
        {
            this.token = token;
            this.existingTokens = existingTokens;
            this.uxName.Text = token.TokenName;
            this.uxInput.Text = token.InputData;
            this.uxPattern.Text = token.RegExp;
            this.uxMatchCase.Checked = token.MatchCase;
            this.uxMatchCase.Text = Resources.PatternMatching_MatchCase;
            this.uxAllowTokens.Checked = token.ResolveTokensInPattern;
            // The order of these items must match MatchTypes: item i stands for MatchTypes[i].
            this.uxMatchType.Items.AddRange(new object[] { Resources.PatternMatching_OneMatch, Resources.PatternMatching_AllMatches, Resources.PatternMatching_AllMatchesMV });
            // IndexOf gives -1 for a match type not in MatchTypes, which leaves nothing selected;
            // MatchType then reads as FirstMatch.
            this.uxMatchType.SelectedIndex = Array.IndexOf(MatchTypes, token.MatchType);

            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            // The label column sizes to its widest label, and the input column takes all remaining
            // width.
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, Resources.PatternMatchingActivity_PatternMatching_Name, this.uxName);
            AddRow(layout, Resources.PatternMatching_Input, this.uxInput);
            AddRow(layout, Resources.PatternMatching_RegEx, this.uxPattern);
            AddRow(layout, Resources.PatternMatching_MatchType, this.uxMatchType);
            // A null label adds an empty label cell, so the check box still lands in the second
            // column.
            AddRow(layout, null, this.uxMatchCase);
            AddRow(layout, null, this.uxAllowTokens);
            Button ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // The flow runs right to left, so Cancel is rightmost and OK is to its left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            this.Controls.Add(layout);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Width = 480;
            this.Height = 260;
        }

        /// <summary>
        /// Index-aligned with the uxMatchType items added in the constructor.
        /// </summary>
        private static readonly PatternMatchingMatchType[] MatchTypes = { PatternMatchingMatchType.FirstMatch, PatternMatchingMatchType.AllMatches, PatternMatchingMatchType.AllMatchesMV };

        /// <summary>
        /// Trimmed, so "Total " and "Total" are the same name, and a name of only spaces counts as
        /// empty.
        /// </summary>
        public string TokenName => this.uxName.Text.Trim();

        public string TokenValue => this.uxInput.Text;

        public string RegularExpression => this.uxPattern.Text;

        public bool MatchCase => this.uxMatchCase.Checked;

        public bool AllowTokensInPattern => this.uxAllowTokens.Checked;

        /// <summary>
        /// Math.Max maps a missing selection (-1) to index 0, FirstMatch.
        /// </summary>
        public PatternMatchingMatchType MatchType => MatchTypes[Math.Max(0, this.uxMatchType.SelectedIndex)];

        private static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            control.Dock = DockStyle.Fill;
            // Each call fills one row: the label cell on the left, then the control on the right.
            layout.Controls.Add(new Label { Text = label ?? string.Empty, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Only the inputs are disabled; OK and Cancel stay usable.
            foreach (Control control in new Control[] { this.uxName, this.uxInput, this.uxPattern, this.uxMatchCase, this.uxAllowTokens, this.uxMatchType })
                control.Enabled = !this.ReadOnly;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Cancel, closing by other means and any read-only close skip all checks.
            if (this.DialogResult != DialogResult.OK || this.ReadOnly)
                return;
            string error = null;
            if (this.TokenName.Length == 0)
                error = ActivityWarnings.Token_NoName;
            else if (this.existingTokens.Any(t => t.TokenId != this.token.TokenId && string.Equals(t.TokenName, this.TokenName, StringComparison.OrdinalIgnoreCase)))
                error = ActivityWarnings.Token_NameConflict;
            else if (!this.AllowTokensInPattern)
            {
                try
                {
                    // The Regex is built only to see whether the pattern parses; an invalid
                    // pattern throws ArgumentException, whose message becomes the error shown.
                    new Regex(this.RegularExpression);
                }
                catch (ArgumentException ex)
                {
                    error = ex.Message;
                }
            }
            if (error != null)
            {
                // The dialog stays open with the user's input, and the error is shown over it.
                ShortErrorDialog.ShowDialog(new ArgumentException(error), this);
                e.Cancel = true;
            }
        }
    }
}
