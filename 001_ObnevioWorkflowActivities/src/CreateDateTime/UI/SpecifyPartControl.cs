using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio;
using Obnevio.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.CreateDateTime.UI
{
    /// <summary>
    /// The common part of the date and the time control of the "Create Date/Time" dialog: a style
    /// list on top and, under it, the rows (a label and an input) of the chosen style. Token inputs
    /// offer the date/time or the numeric tokens the dialog hands in.
    /// </summary>
    public abstract class SpecifyPartControl : RtlUserControl
    {
        private const int LabelWidth = 90;
        private const int RowSpacing = 4;

        private readonly ComboBox uxStyle = new ComboBox();
        private readonly List<KeyValuePair<Label, Control>> rows = new List<KeyValuePair<Label, Control>>();
        private readonly Dictionary<Control, int> rowStyles = new Dictionary<Control, int>();
        private readonly List<TokenTextboxWithMenu> dateTimeInputs = new List<TokenTextboxWithMenu>();
        private readonly List<TokenTextboxWithMenu> numericInputs = new List<TokenTextboxWithMenu>();
        private bool readOnly;
        private bool isValid = true;
        private bool loading;

        protected SpecifyPartControl(string[] styleNames)
        {
            uxStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            uxStyle.Items.AddRange(styleNames);
            uxStyle.SelectedIndex = 0;
            uxStyle.SelectedIndexChanged += (s, e) => OnStyleIndexChanged();
            Controls.Add(uxStyle);
        }

        /// <summary>Raised when the style chosen changes.</summary>
        public event EventHandler StyleChanged;

        /// <summary>Raised when the inputs of the style chosen become valid or invalid.</summary>
        public event EventHandler IsValidChanged;

        /// <summary>Raised when the control's height follows the rows of another style.</summary>
        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        /// <summary>Raised when a token input asks for the token dialog; the sender is that input.</summary>
        public event HandledEventHandler ShowTokenDialog;

        /// <summary>Whether the inputs of the style chosen hold a value each (a valid one, or tokens).</summary>
        [Browsable(false)]
        public bool IsValid
        {
            get { return isValid; }
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                uxStyle.Enabled = !value;
                foreach (KeyValuePair<Label, Control> row in rows)
                {
                    if (row.Value is ControlWithTokensMenu)
                        ((ControlWithTokensMenu)row.Value).ReadOnly = value;
                    else
                        row.Value.Enabled = !value;
                }
            }
        }

        /// <summary>The tokens offered by the inputs that take a date or a time.</summary>
        public void SetDateTimeTokens(List<ControlWithTokens.TokenListMenuItem> menuItems, List<ControlWithTokens.TokenListMenuItem> allTokens)
        {
            foreach (TokenTextboxWithMenu input in dateTimeInputs)
                SetTokens(input, menuItems, allTokens);
        }

        /// <summary>The tokens offered by the inputs that take a number.</summary>
        public void SetNumericTokens(List<ControlWithTokens.TokenListMenuItem> menuItems, List<ControlWithTokens.TokenListMenuItem> allTokens)
        {
            foreach (TokenTextboxWithMenu input in numericInputs)
                SetTokens(input, menuItems, allTokens);
        }

        protected int StyleIndex
        {
            get { return uxStyle.SelectedIndex; }
            set
            {
                loading = true;
                // A style with no list entry (one that gives no part) shows as the first entry.
                uxStyle.SelectedIndex = value >= 0 && value < uxStyle.Items.Count ? value : 0;
                loading = false;
                UpdateRows();
            }
        }

        /// <summary>A token input for a date or a time (dateTime) or for a number, shown for the style.</summary>
        protected TokenTextboxWithMenu AddTokenRow(int style, string label, bool dateTime)
        {
            TokenTextboxWithMenu input = new TokenTextboxWithMenu();
            input.ShowTokenDialogEvent += (s, e) => ShowTokenDialog?.Invoke(s, e);
            input.ValueChanged += (s, e) => Revalidate();
            (dateTime ? dateTimeInputs : numericInputs).Add(input);
            AddRow(style, label, input);
            return input;
        }

        /// <summary>A list of fixed choices, shown for the style.</summary>
        protected ComboBox AddListRow(int style, string label, object[] items)
        {
            ComboBox input = new ComboBox();
            input.DropDownStyle = ComboBoxStyle.DropDownList;
            input.Items.AddRange(items);
            input.SelectedIndex = 0;
            input.SelectedIndexChanged += (s, e) => Revalidate();
            AddRow(style, label, input);
            return input;
        }

        protected void AddRow(int style, string label, Control input)
        {
            Label caption = new Label();
            caption.Text = label;
            caption.AutoSize = false;
            caption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            caption.Width = LabelWidth;
            rows.Add(new KeyValuePair<Label, Control>(caption, input));
            rowStyles[input] = style;
            Controls.Add(caption);
            Controls.Add(input);
            UpdateRows();
        }

        /// <summary>Whether the input of a row of the style chosen holds an acceptable value.</summary>
        protected abstract bool IsInputValid(Control input);

        /// <summary>Whether a text is tokens or a whole number from min to max.</summary>
        protected static bool IsNumberOrTokens(string text, int min, int max)
        {
            int value;
            if (string.IsNullOrEmpty(text))
                return false;
            if (TokenParser.HasTokens(text))
                return true;
            return int.TryParse(text, out value) && value >= min && value <= max;
        }

        /// <summary>Whether a text is tokens or a date/time.</summary>
        protected static bool IsDateTimeOrTokens(string text)
        {
            DateTime value;
            if (string.IsNullOrEmpty(text))
                return false;
            return TokenParser.HasTokens(text) || DateTime.TryParse(text, out value);
        }

        protected void Revalidate()
        {
            if (loading)
                return;
            bool valid = true;
            foreach (KeyValuePair<Label, Control> row in rows)
            {
                if (row.Value.Visible && !IsInputValid(row.Value))
                    valid = false;
            }
            if (valid != isValid)
            {
                isValid = valid;
                IsValidChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void BeginLoad()
        {
            loading = true;
        }

        protected void EndLoad()
        {
            loading = false;
            UpdateRows();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutRows();
        }

        private void OnStyleIndexChanged()
        {
            if (loading)
                return;
            UpdateRows();
            StyleChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateRows()
        {
            foreach (KeyValuePair<Label, Control> row in rows)
            {
                bool shown = rowStyles[row.Value] == uxStyle.SelectedIndex;
                row.Key.Visible = shown;
                row.Value.Visible = shown;
            }
            LayoutRows();
            Revalidate();
        }

        private void LayoutRows()
        {
            int width = Math.Max(ClientSize.Width, LabelWidth + 40);
            uxStyle.SetBounds(0, 0, width, uxStyle.Height);
            int top = uxStyle.Height + RowSpacing;
            foreach (KeyValuePair<Label, Control> row in rows)
            {
                if (!row.Value.Visible)
                    continue;
                row.Value.SetBounds(LabelWidth, top, width - LabelWidth, row.Value.Height);
                row.Key.SetBounds(0, top, LabelWidth, row.Value.Height);
                top += row.Value.Height + RowSpacing;
            }
            int old = Height;
            if (old != top)
            {
                Height = top;
                HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, top));
            }
        }

        private static void SetTokens(TokenTextboxWithMenu input, List<ControlWithTokens.TokenListMenuItem> menuItems, List<ControlWithTokens.TokenListMenuItem> allTokens)
        {
            input.Tokens = menuItems == null ? null : menuItems.AsReadOnly();
            input.AllTokens = allTokens == null ? null : allTokens.AsReadOnly();
        }
    }
}
