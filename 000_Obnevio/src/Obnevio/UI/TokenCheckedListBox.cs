/*
 * Edits a list-of-strings value either as checked choices or as one free text with tokens. Two
 * controls are docked in the same space, and only one of them shows at a time. The Value setter
 * picks the mode from the value it is given; text set through the token-dialog interface switches
 * to the text box, and clearing that text switches back to the list. Both controls report user
 * edits through ValueChanged, and settingValue keeps changes made in code from reporting
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Workflow.UI;

namespace Obnevio.UI
{
    /// <summary>
    /// A checked list of choices whose value may instead be one text with tokens: the value is
    /// the list of checked choices, or a single entry that is not a choice (shown in a token text
    /// box). Inserting a token switches to the text box; emptying the text switches back.
    /// </summary>
    public class TokenCheckedListBoxControl : UserControl, ControlWithTokensMenu.ITokenDialogValueHandler
    {
        private readonly CheckedListBox list = new CheckedListBox();
        private readonly TokenTextBox textBox = new TokenTextBox();
        /// <summary>
        /// Says which of the two controls shows; the setter below keeps their Visible flags
        /// opposite.
        /// </summary>
        private bool showingTokenTextbox;
        /// <summary>
        /// True while the Value setter rewrites both controls, so neither change handler raises
        /// ValueChanged.
        /// </summary>
        private bool settingValue;

        public TokenCheckedListBoxControl()
        {
            this.list.Dock = DockStyle.Fill;
            this.list.CheckOnClick = true;
            this.textBox.Dock = DockStyle.Fill;
            this.textBox.Multiline = true;
            this.textBox.Visible = false;
            this.Controls.Add(this.list);
            this.Controls.Add(this.textBox);
            this.list.ItemCheck += this.List_ItemCheck;
            this.textBox.TextChanged += (s, e) =>
            {
                if (this.settingValue)
                    return;
                // Emptying the text in token mode goes back to the list, so the Value reported
                // just after is the list's checked items.
                if (this.showingTokenTextbox && this.textBox.TextLength == 0)
                    this.ShowingTokenTextbox = false;
                // No earlier value is at hand here, so the old value passed is null.
                this.ValueChanged?.Invoke(this, new ChangedEventArgs<List<string>>(null, this.Value));
            };
            // The inner text box's token events are passed on with this control as the sender.
            this.textBox.ResolveTokens += (s, e) => this.ResolveTokens?.Invoke(this, e);
            this.textBox.ValidateToken += (s, e) => this.ValidateToken?.Invoke(this, e);
        }

        public event EventHandler<ChangedEventArgs<List<string>>> ValueChanged;

        public event EventHandler<TokenTextBox.ResolveTokensEventArgs> ResolveTokens;

        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        public bool SupportsGoToDefinition
        {
            get { return this.textBox.SupportsGoToDefinition; }
            set { this.textBox.SupportsGoToDefinition = value; }
        }

        public bool ShowingTokenTextbox
        {
            get { return this.showingTokenTextbox; }
            private set
            {
                this.showingTokenTextbox = value;
                this.textBox.Visible = value;
                this.list.Visible = !value;
            }
        }

        public CheckedListBox.ObjectCollection Items
        {
            get { return this.list.Items; }
        }

        public int SelectedIndex
        {
            get { return this.list.SelectedIndex; }
            set { this.list.SelectedIndex = value; }
        }

        public override string Text
        {
            get { return this.textBox.Text; }
            set { this.textBox.Text = value; }
        }

        public int SelectionStart
        {
            get { return this.textBox.SelectionStart; }
        }

        public int SelectionLength
        {
            get { return this.textBox.SelectionLength; }
        }

        /// <summary>The checked choices, or the one token text.</summary>
        public List<string> Value
        {
            get
            {
                List<string> value = new List<string>();
                if (this.showingTokenTextbox)
                    value.Add(this.textBox.Text);
                else
                    foreach (object item in this.list.CheckedItems)
                        value.Add(item.ToString());
                return value;
            }
            set
            {
                List<string> values = value ?? new List<string>();
                this.settingValue = true;
                // Token mode is used only for exactly one non-empty entry that is not a list
                // choice. ['A'] with 'A' among the items checks A, ['{x}'] shows the text box, and
                // ['A', '{x}'] checks only A.
                bool token = values.Count == 1 && !string.IsNullOrEmpty(values[0]) && !this.list.Items.Contains(values[0]);
                this.textBox.Text = token ? values[0] : string.Empty;
                this.ShowingTokenTextbox = token;
                // In token mode every item is unchecked; otherwise exactly the items whose
                // ToString is in the list are checked, and entries that match no item are dropped.
                for (int i = 0; i < this.list.Items.Count; i++)
                    this.list.SetItemChecked(i, !token && values.Contains(this.list.Items[i].ToString()));
                this.settingValue = false;
            }
        }

        string ControlWithTokensMenu.ITokenDialogValueHandler.Value
        {
            // The token dialog sees null while the list shows.
            get { return this.showingTokenTextbox ? this.textBox.Text : null; }
            set
            {
                // The mode is set before the text, so the text change is handled in the new mode.
                // Null or empty goes back to the list and clears the text box, and ValueChanged
                // fires because settingValue is false.
                this.ShowingTokenTextbox = !string.IsNullOrEmpty(value);
                this.textBox.Text = value ?? string.Empty;
            }
        }

        public void SetBorderStyle(BorderStyle style)
        {
            this.list.BorderStyle = style;
            this.textBox.BorderStyle = style;
        }

        public void SelectAll()
        {
            // Selects in the text box only, whichever mode is showing.
            this.textBox.SelectAll();
        }

        // ItemCheck comes before the item's state changes: the new value counts e.NewValue for it.
        private void List_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this.settingValue)
                return;
            // Items A, B and C with B checked: checking C gives old [B] and new [B, C].
            List<string> oldValue = this.Value;
            List<string> newValue = new List<string>();
            for (int i = 0; i < this.list.Items.Count; i++)
                if (i == e.Index ? e.NewValue == CheckState.Checked : this.list.GetItemChecked(i))
                    newValue.Add(this.list.Items[i].ToString());
            this.ValueChanged?.Invoke(this, new ChangedEventArgs<List<string>>(oldValue, newValue));
        }
    }
}
