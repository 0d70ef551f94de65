using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>A combo box that knows the tokens in its text, as a token text box does.</summary>
    public class TokenComboBoxControl : LfComboBox
    {
        /// <summary>Asks for the tokens the box offers; the handler sets Tokens.</summary>
        public event EventHandler<TokenTextBox.ResolveTokensEventArgs> ResolveTokens;

        /// <summary>Asks whether a token of the text is one the context offers.</summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public bool SupportsGoToDefinition { get; set; }

        /// <summary>None draws the box flat (as inside a grid cell); the others, in the standard style.</summary>
        public BorderStyle BorderStyle
        {
            get { return this.FlatStyle == FlatStyle.Flat ? BorderStyle.None : BorderStyle.Fixed3D; }
            set { this.FlatStyle = value == BorderStyle.None ? FlatStyle.Flat : FlatStyle.Standard; }
        }

        /// <summary>The tokens of the text that ValidateToken found invalid at the last change of the text.</summary>
        public List<TokenParserMatch> InvalidTokens { get; } = new List<TokenParserMatch>();

        public System.Collections.ObjectModel.ReadOnlyCollection<ControlWithTokens.TokenListMenuItem> GetTokens()
        {
            TokenTextBox.ResolveTokensEventArgs e = new TokenTextBox.ResolveTokensEventArgs();
            this.ResolveTokens?.Invoke(this, e);
            return e.Tokens;
        }

        /// <summary>The editable text of the box: the box itself, whose TextChanged follows what is typed and picked.</summary>
        public Control TextBox
        {
            get { return this; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.ReparseTokens();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter)
                this.OnEnterKeyPressed(e);
        }

        /// <summary>Enter was pressed: an open list closes on the chosen item.</summary>
        protected virtual void OnEnterKeyPressed(KeyEventArgs e)
        {
            if (this.DroppedDown)
                this.DroppedDown = false;
        }

        /// <summary>Validates the tokens of the text again.</summary>
        public void ReparseTokens()
        {
            this.InvalidTokens.Clear();
            foreach (TokenParserMatch token in TokenParser.RetrieveTokens(this.Text))
            {
                TokenTextBoxBase.ValidateTokenEventArgs args = new TokenTextBoxBase.ValidateTokenEventArgs(token);
                this.ValidateToken?.Invoke(this, args);
                if (args.Handled && !args.IsValid)
                    this.InvalidTokens.Add(token);
            }
        }
    }

    /// <summary>
    /// An input (usually a text box) with a button that tests the regular expression written in
    /// it against a sample text, showing the matches (and their groups) that it finds.
    /// </summary>
    public class ControlWithRegularExpressions : FlowPanel
    {
        private readonly FlatButton regexButton = new FlatButton();
        private Control inputControl;
        private int spacing;

        public ControlWithRegularExpressions()
        {
            this.regexButton.Text = ".*";
            this.regexButton.Size = new Size(24, 20);
            this.regexButton.TabStop = false;
            this.regexButton.Click += (s, e) => this.ShowTest();
            this.Controls.Add(this.regexButton);
            this.ResizeControlsToFitHorizontally = AutoResize.First;
            this.ShowRegexTest = true;
            this.EnableRegexButton = true;
            this.UseDelimiters = true;
        }

        public Control InputControl
        {
            get { return this.inputControl; }
            set
            {
                if (this.inputControl != null)
                    this.Controls.Remove(this.inputControl);
                this.inputControl = value;
                if (value != null)
                {
                    this.Controls.Add(value);
                    this.Controls.SetChildIndex(value, 0);
                }
            }
        }

        public Button RegExButton
        {
            get { return this.regexButton; }
        }

        public bool EnableRegexButton
        {
            get { return this.regexButton.Enabled; }
            set { this.regexButton.Enabled = value; }
        }

        public bool ShowRegexTest
        {
            get { return this.regexButton.Visible; }
            set { this.regexButton.Visible = value; }
        }

        public int TextBoxButtonSpacing
        {
            get { return this.spacing; }
            set { this.spacing = value; this.regexButton.Margin = new Padding(value, 0, 0, 0); }
        }

        /// <summary>The expression is written between delimiters (/expression/) that the test removes.</summary>
        public bool UseDelimiters { get; set; }

        public bool ReadOnly { get; set; }

        public bool RegexTestDisplaysAllGroups { get; set; }

        public bool RegexTestDisplaysAllMatches { get; set; }

        public bool RegexTestDisplaysMultiValued { get; set; }

        public bool RegexTestIsCaseSensitive { get; set; }

        public bool ShowMatchGroupsInTestResult { get; set; }

        /// <summary>The expression in the input, without its delimiters.</summary>
        public string Expression
        {
            get
            {
                string text = this.inputControl == null ? string.Empty : this.inputControl.Text;
                if (this.UseDelimiters && text.Length >= 2 && text[0] == '/' && text[text.Length - 1] == '/')
                    text = text.Substring(1, text.Length - 2);
                return text;
            }
        }

        /// <summary>The matches of the expression in the sample, as the test shows them (one line each).</summary>
        public List<string> Test(string sample)
        {
            List<string> lines = new List<string>();
            Regex regex = new Regex(this.Expression, this.RegexTestIsCaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
            foreach (Match match in regex.Matches(sample ?? string.Empty))
            {
                if (this.ShowMatchGroupsInTestResult || this.RegexTestDisplaysAllGroups)
                    for (int i = 1; i < match.Groups.Count; i++)
                        lines.Add(string.Format("{0}[{1}]: {2}", match.Value, i, match.Groups[i].Value));
                else
                    lines.Add(match.Value);
                if (!this.RegexTestDisplaysAllMatches && !this.RegexTestDisplaysMultiValued)
                    break;
            }
            return lines;
        }

        private void ShowTest()
        {
            using (Form form = new Form())
            {
                form.Text = "Test Regular Expression";
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new Size(400, 300);
                TextBox sample = new TextBox { Multiline = true, Dock = DockStyle.Top, Height = 100 };
                ListBox results = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
                Button test = new Button { Text = "Test", Dock = DockStyle.Top };
                test.Click += (s, e) =>
                {
                    results.Items.Clear();
                    try
                    {
                        foreach (string line in this.Test(sample.Text))
                            results.Items.Add(line);
                    }
                    catch (ArgumentException ex)
                    {
                        results.Items.Add(ex.Message);
                    }
                };
                form.Controls.Add(results);
                form.Controls.Add(test);
                form.Controls.Add(sample);
                form.ShowDialog(this.FindForm());
            }
        }
    }

    /// <summary>A month calendar in a menu: DateSelected holds the date clicked, until ResetDateSelected.</summary>
    public class ToolStripCalendar : ToolStripControlHost
    {
        public ToolStripCalendar()
            : base(new MonthCalendar { MaxSelectionCount = 1 })
        {
            this.Calendar.DateSelected += (s, e) =>
            {
                this.DateSelected = e.Start;
                ToolStripDropDown owner = this.Owner as ToolStripDropDown;
                if (owner != null)
                    owner.Close(ToolStripDropDownCloseReason.ItemClicked);
            };
        }

        public MonthCalendar Calendar
        {
            get { return (MonthCalendar)this.Control; }
        }

        public DateTime? DateSelected { get; private set; }

        public void ResetDateSelected()
        {
            this.DateSelected = null;
        }
    }
}
