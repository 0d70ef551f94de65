using System.Globalization;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// A token text box for a number field: outside tokens (%(...)) only digits, a leading sign
    /// and, unless an integer mode is on, the decimal separator can be typed.
    /// </summary>
    public class LfNumberField : TokenTextBox
    {
        /// <summary>The field holds a short integer (no decimals).</summary>
        public bool ShortIntegerMode { get; set; }

        /// <summary>The field holds a long integer (no decimals).</summary>
        public bool LongIntegerMode { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar) || this.IsInToken(e.KeyChar))
                return;
            NumberFormatInfo format = CultureInfo.CurrentCulture.NumberFormat;
            string typed = e.KeyChar.ToString();
            bool sign = (typed == format.NegativeSign || typed == format.PositiveSign) && this.SelectionStart == 0;
            bool separator = typed == format.NumberDecimalSeparator && !this.ShortIntegerMode && !this.LongIntegerMode && !this.Text.Contains(typed);
            e.Handled = !sign && !separator;
        }

        /// <summary>Whether the character starts a token or stands inside one that is not closed before the caret.</summary>
        private bool IsInToken(char c)
        {
            string before = this.Text.Substring(0, this.SelectionStart);
            int open = before.LastIndexOf("%(", System.StringComparison.Ordinal);
            return c == '%' || (c == '(' && before.EndsWith("%")) || (open >= 0 && before.IndexOf(')', open) < 0);
        }
    }
}
