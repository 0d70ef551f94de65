using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Obnevio.Workflow;

namespace Obnevio.UI
{
    /// <summary>A validation message of a control: its text and whether it is only a warning.</summary>
    public class LFValidationError
    {
        public LFValidationError(string message, bool isWarning)
        {
            this.Message = message;
            this.IsWarning = isWarning;
        }

        public string Message { get; private set; }

        public bool IsWarning { get; private set; }

        public override string ToString()
        {
            return this.Message;
        }
    }

    /// <summary>
    /// A text box that knows the tokens (%(Name)) in its text: ReparseTokens asks ValidateToken
    /// about each of them and keeps those found invalid, and the text shows them in the warning
    /// colour.
    /// </summary>
    public class TokenTextBoxBase : LfTextBox
    {
        private readonly List<TokenParserMatch> invalidTokens = new List<TokenParserMatch>();
        private Color normalForeColor = SystemColors.WindowText;

        public TokenTextBoxBase()
        {
            this.WarningTokenColor = Color.FromArgb(255, 100, 0);
        }

        /// <summary>Asks whether a token of the text is one the context offers.</summary>
        public event EventHandler<ValidateTokenEventArgs> ValidateToken;

        public Color WarningTokenColor { get; set; }

        /// <summary>The tokens of the text that ValidateToken found invalid at the last parse.</summary>
        public ReadOnlyCollection<TokenParserMatch> InvalidTokens
        {
            get { return this.invalidTokens.AsReadOnly(); }
        }

        /// <summary>The tokens of the text.</summary>
        public List<TokenParserMatch> GetParsedTokens()
        {
            return TokenParser.RetrieveTokens(this.Text);
        }

        /// <summary>Validates the tokens of the text again.</summary>
        public void ReparseTokens()
        {
            this.invalidTokens.Clear();
            foreach (TokenParserMatch token in this.GetParsedTokens())
            {
                ValidateTokenEventArgs e = new ValidateTokenEventArgs(token);
                this.OnValidateToken(e);
                if (e.Handled && !e.IsValid)
                    this.invalidTokens.Add(token);
            }
            base.ForeColor = this.invalidTokens.Count > 0 ? this.WarningTokenColor : this.normalForeColor;
        }

        public override Color ForeColor
        {
            get { return this.normalForeColor; }
            set { this.normalForeColor = value; base.ForeColor = value; }
        }

        protected virtual void OnValidateToken(ValidateTokenEventArgs e)
        {
            this.ValidateToken?.Invoke(this, e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.ReparseTokens();
        }

        /// <summary>Asks about one token: a handler sets Handled and whether it IsValid.</summary>
        public class ValidateTokenEventArgs : HandledEventArgs
        {
            public ValidateTokenEventArgs(TokenParserMatch token)
            {
                this.Token = token;
                this.IsValid = true;
            }

            public TokenParserMatch Token { get; private set; }

            public bool IsValid { get; set; }
        }
    }

    /// <summary>
    /// The token text box of the product: it inserts tokens at the caret, shows a caption while
    /// empty, resolves the tokens it offers through ResolveTokens, and can hold a typed field
    /// value (FieldType, FieldSize, RegEx).
    /// </summary>
    public class TokenTextBox : TokenTextBoxBase
    {
        private string captionText;
        private ReadOnlyCollection<ControlWithTokens.TokenListMenuItem> cachedTokens;

        public TokenTextBox()
        {
            this.CacheTokens = true;
            this.SupportsTokenEditor = true;
            this.UseInternalContextMenu = true;
        }

        /// <summary>Asks for the tokens the box offers; the handler sets Tokens.</summary>
        public event EventHandler<ResolveTokensEventArgs> ResolveTokens;

        public string CaptionText
        {
            get { return this.captionText; }
            set { this.captionText = value; this.Invalidate(); }
        }

        /// <summary>Keeps the resolved tokens until they are asked for again with the cache cleared.</summary>
        public bool CacheTokens { get; set; }

        public bool SupportsGoToDefinition { get; set; }

        public bool SupportsTokenEditor { get; set; }

        /// <summary>The kind of field the text is the value of (a form field type), 0 for plain text.</summary>
        public Obnevio.ComponentModel.FieldType FieldType { get; set; }

        /// <summary>The longest value the field takes; 0 for no limit.</summary>
        public int FieldSize
        {
            get { return this.MaxLength == 32767 ? 0 : this.MaxLength; }
            set { this.MaxLength = value > 0 ? value : 32767; }
        }

        /// <summary>The pattern the value must match (tokens aside); null for any value.</summary>
        public string RegEx { get; set; }

        /// <summary>Whether the time part of the mask made by GenerateMask takes seconds.</summary>
        public bool IncludeSecondsIfTimeField { get; set; }

        /// <summary>
        /// Shows the input mask of a date/time FieldType as the caption of the empty box, made from
        /// the current culture's short patterns: '#' a digit, '?' a letter of AM/PM (en-US date and
        /// time: "##/##/#### ##:## ??"). Date is the general date and time, DayMonthYear the date
        /// alone. Other types show no caption.
        /// </summary>
        public void GenerateMask()
        {
            System.Globalization.DateTimeFormatInfo format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            string time = this.IncludeSecondsIfTimeField ? format.LongTimePattern : format.ShortTimePattern;
            string pattern = null;
            switch (this.FieldType)
            {
                case Obnevio.ComponentModel.FieldType.DayMonthYear:
                case Obnevio.ComponentModel.FieldType.DatePicker:
                    pattern = format.ShortDatePattern;
                    break;
                case Obnevio.ComponentModel.FieldType.Time:
                case Obnevio.ComponentModel.FieldType.TimePicker:
                    pattern = time;
                    break;
                case Obnevio.ComponentModel.FieldType.Date:
                case Obnevio.ComponentModel.FieldType.DateTime:
                case Obnevio.ComponentModel.FieldType.ShortDateTime:
                case Obnevio.ComponentModel.FieldType.DatePickerWithTime:
                    pattern = format.ShortDatePattern + " " + time;
                    break;
            }
            this.CaptionText = pattern == null ? null : Regex.Replace(pattern.Replace("'", string.Empty), "([dMyhHms])\\1*|t+",
                m => m.Value[0] == 't' ? new string('?', m.Length) : new string('#', Math.Max(2, m.Length)));
        }

        public Obnevio.Workflow.ComponentModel.TokenResolver TokenResolver { get; set; }

        /// <summary>The value held by the field: the text.</summary>
        public string FieldValue
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        /// <summary>The text, or the given default when the box is empty.</summary>
        public string GetFieldText(string emptyValue)
        {
            return this.TextLength == 0 ? emptyValue : this.Text;
        }

        /// <summary>Whether the value matches RegEx once its tokens are taken out.</summary>
        public bool IsFieldValueValid()
        {
            if (string.IsNullOrEmpty(this.RegEx))
                return true;
            string text = this.Text;
            foreach (TokenParserMatch token in this.GetParsedTokens())
                text = text.Replace(token.DelimitedFullTokenName, string.Empty);
            return text.Length == 0 || Regex.IsMatch(text, this.RegEx);
        }

        /// <summary>Whether the token editor is on.</summary>
        public bool ToggleTokenEditorEnabled
        {
            get { return this.SupportsTokenEditor; }
            set { this.SupportsTokenEditor = value; }
        }

        /// <summary>Turns off (or back on) the token editor, go-to-definition and the context menu.</summary>
        public bool DisableFeatures
        {
            get { return !this.SupportsTokenEditor && !this.SupportsGoToDefinition && !this.UseInternalContextMenu; }
            set
            {
                this.SupportsTokenEditor = !value;
                this.SupportsGoToDefinition = !value;
                this.UseInternalContextMenu = !value;
            }
        }

        /// <summary>The tokens the box offers, resolved through ResolveTokens (cached when CacheTokens is set).</summary>
        public ReadOnlyCollection<ControlWithTokens.TokenListMenuItem> GetTokens()
        {
            if (this.cachedTokens != null && this.CacheTokens)
                return this.cachedTokens;
            ResolveTokensEventArgs e = new ResolveTokensEventArgs();
            this.ResolveTokens?.Invoke(this, e);
            return this.cachedTokens = e.Tokens ?? new ReadOnlyCollection<ControlWithTokens.TokenListMenuItem>(new ControlWithTokens.TokenListMenuItem[0]);
        }

        public void ClearTokenCache()
        {
            this.cachedTokens = null;
        }

        /// <summary>Puts the text in place of the selection and the caret after it.</summary>
        public void InsertText(string text)
        {
            ControlWithTokens.InsertTokenIntoTextBox(this, text);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            const int WM_PAINT = 0xF;
            if (m.Msg == WM_PAINT && this.TextLength == 0 && !this.Focused && !string.IsNullOrEmpty(this.captionText))
                using (Graphics g = this.CreateGraphics())
                    TextRenderer.DrawText(g, this.captionText, this.Font, this.ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.Top);
        }

        /// <summary>Asks for the tokens a token text box offers.</summary>
        public class ResolveTokensEventArgs : EventArgs
        {
            public ReadOnlyCollection<ControlWithTokens.TokenListMenuItem> Tokens { get; set; }
        }
    }

    /// <summary>
    /// The base of the controls that take tokens: a flow panel holding the input and, beside it, a
    /// sign of the validation message.
    /// </summary>
    public class ControlWithTokens : FlowPanel
    {
        private readonly ValidationButton validation = new ValidationButton();
        private string validationError = string.Empty;
        private IList<LFValidationError> validationErrors;
        private bool isValidationWarning;

        public ControlWithTokens()
        {
            this.validation.Size = new Size(16, 16);
            this.validation.Margin = new Padding(2, 3, 0, 0);
            this.validation.Visible = false;
            // The panel may arrange its children by tab order: the input first, then the sign, then the token button.
            this.validation.TabIndex = 1;
            this.Controls.Add(this.validation);
            this.ShowTokenDialogItem = true;
        }

        /// <summary>The font size the control was laid out for; the panel is scaled with the form that holds it.</summary>
        public SizeF AutoScaleDimensions { get; set; }

        /// <summary>Raised when a token is chosen from the token list; a handler that inserts it sets Handled.</summary>
        public event EventHandler<Obnevio.Workflow.ComponentModel.HandledEventArgs<TokenListMenuItem>> TokenClicked;

        /// <summary>Whether the token list offers the token dialog as well.</summary>
        public bool ShowTokenDialogItem { get; set; }

        public string ValidationError
        {
            get { return this.validationError; }
            set { this.validationError = value ?? string.Empty; this.UpdateValidation(); }
        }

        public IList<LFValidationError> ValidationErrors
        {
            get { return this.validationErrors; }
            set { this.validationErrors = value; this.UpdateValidation(); }
        }

        /// <summary>No validation error is set.</summary>
        public bool IsValid
        {
            get { return this.validationError.Length == 0; }
        }

        public bool IsValidationWarning
        {
            get { return this.isValidationWarning; }
            set { this.isValidationWarning = value; this.UpdateValidation(); }
        }

        /// <summary>The message the validation sign shows: ValidationError and the ValidationErrors.</summary>
        public string ValidationMessage
        {
            get { return this.validation.ErrorMessage; }
        }

        private void UpdateValidation()
        {
            List<string> lines = new List<string>();
            if (this.validationError.Length > 0)
                lines.Add(this.validationError);
            if (this.validationErrors != null)
                foreach (LFValidationError error in this.validationErrors)
                    lines.Add(error.Message);
            this.validation.ErrorMessage = string.Join(Environment.NewLine, lines.ToArray());
            this.validation.Image = (this.isValidationWarning ? SystemIcons.Warning : SystemIcons.Error).ToBitmap();
            this.validation.Visible = lines.Count > 0;
        }

        /// <summary>Called when a token is chosen; inserts it unless a TokenClicked handler did.</summary>
        protected virtual void OnTokenClicked(Obnevio.Workflow.ComponentModel.HandledEventArgs<TokenListMenuItem> e)
        {
            this.TokenClicked?.Invoke(this, e);
        }

        internal void RaiseTokenClicked(TokenListMenuItem item, Action<string> insert)
        {
            var e = new Obnevio.Workflow.ComponentModel.HandledEventArgs<TokenListMenuItem>(item);
            this.OnTokenClicked(e);
            if (!e.Handled && insert != null)
                insert(TokenParser.CreateToken(Convert.ToString(item.Value)));
        }

        /// <summary>Puts the token text in place of the box's selection.</summary>
        public static void InsertTokenIntoTextBox(TextBoxBase box, string text, string textBefore = null, string textAfter = null)
        {
            text = textBefore + text + textAfter;
            int start = box.SelectionStart;
            box.SelectedText = text;
            box.SelectionStart = start + text.Length;
            box.SelectionLength = 0;
            box.Focus();
        }

        /// <summary>Puts the token text in place of the combo box's selected text (or as its text when it is a list).</summary>
        public static void InsertTokenIntoComboBox(ComboBox box, string text)
        {
            if (box.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                int index = box.Items.IndexOf(text);
                box.SelectedIndex = index >= 0 ? index : box.Items.Add(text);
                return;
            }
            int start = box.SelectionStart;
            string current = box.Text;
            box.Text = current.Substring(0, start) + text + current.Substring(start + box.SelectionLength);
            box.SelectionStart = start + text.Length;
            box.Focus();
        }

        /// <summary>
        /// An entry of a token list: the text shown, the token's name (Value) and its meta types;
        /// an entry with children is a submenu (an activity and its tokens).
        /// </summary>
        public class TokenListMenuItem
        {
            private readonly List<TokenListMenuItem> children = new List<TokenListMenuItem>();

            public TokenListMenuItem(string text, object value)
                : this(text, value, false, TokenMetaTypes.None)
            {
            }

            public TokenListMenuItem(string text, object value, bool isMultiValued, TokenMetaTypes metaTypes)
            {
                this.Text = text;
                this.Value = value;
                this.IsMultiValued = isMultiValued;
                this.MetaTypes = metaTypes;
            }

            public string Text { get; set; }

            public object Value { get; set; }

            public bool IsMultiValued { get; set; }

            public TokenMetaTypes MetaTypes { get; set; }

            /// <summary>The token's own (custom) meta types, ';'-joined, that an activity's token handlers tell their tokens by.</summary>
            public string ProgramTokenType { get; set; }

            public List<TokenListMenuItem> Children
            {
                get { return this.children; }
            }

            public override string ToString()
            {
                return this.Text;
            }
        }
    }
}
