using System;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>A rich text box for text with tokens (the formula editor marks parts of it).</summary>
    public class TokenRicherTextBox : LfRichTextBox
    {
        public bool CacheTokens { get; set; }

        public bool SupportsGoToDefinition { get; set; }

        public bool SupportsTokenEditor { get; set; }

        /// <summary>Puts the text in place of the selection, the caret after it.</summary>
        public void InsertText(string text)
        {
            this.SelectedText = text ?? string.Empty;
        }
    }

    /// <summary>A <see cref="TokenRicherTextBox"/> with the token button and menu.</summary>
    public class TokenRichTextboxWithMenu : ControlWithTokensMenu
    {
        private readonly TokenRicherTextBox textBox = new TokenRicherTextBox();
        private int multilineCount = 1;

        public TokenRichTextboxWithMenu()
        {
            this.textBox.Margin = new Padding(0);
            this.textBox.Multiline = false;
            this.InputControl = this.textBox;
        }

        public event EventHandler<ChangedEventArgs<string>> ValueChanged;

        public TokenRicherTextBox TextBox
        {
            get { return this.textBox; }
        }

        public string Value
        {
            get { return this.textBox.Text; }
            set { this.textBox.Text = value ?? string.Empty; }
        }

        public override bool ReadOnly
        {
            get { return this.textBox.ReadOnly; }
            set { this.textBox.ReadOnly = value; this.TokenButton.Enabled = !value; }
        }

        /// <summary>The lines the box shows; more than one makes it multi-line.</summary>
        public int MultilineCount
        {
            get { return this.multilineCount; }
            set
            {
                this.multilineCount = Math.Max(1, value);
                this.textBox.Multiline = this.multilineCount > 1;
                this.textBox.ScrollBars = this.multilineCount > 1 ? RichTextBoxScrollBars.Vertical : RichTextBoxScrollBars.None;
                if (this.multilineCount > 1)
                    this.textBox.Height = this.textBox.Font.Height * this.multilineCount + 6;
            }
        }

        public bool CacheTokensForTextBox
        {
            get { return this.textBox.CacheTokens; }
            set { this.textBox.CacheTokens = value; }
        }

        public bool SupportsGoToDefinition
        {
            get { return this.textBox.SupportsGoToDefinition; }
            set { this.textBox.SupportsGoToDefinition = value; }
        }

        public bool SupportsTokenEditor
        {
            get { return this.textBox.SupportsTokenEditor; }
            set { this.textBox.SupportsTokenEditor = value; }
        }

        /// <summary>Tells the ValueChanged handlers of a change made without typing.</summary>
        public void TriggerTextChangeEvent(string oldValue, string newValue)
        {
            this.ValueChanged?.Invoke(this, new ChangedEventArgs<string>(oldValue, newValue));
        }
    }
}
