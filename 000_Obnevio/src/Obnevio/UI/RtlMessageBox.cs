/*
 * Shows Windows message boxes that switch to right-to-left reading and right alignment when their
 * owner is a control laid out right to left. Each shorter Show overload fills in one default
 * (empty caption, OK, no icon, first button, no options) and passes on to the next. Every call
 * therefore ends in the full overload, which adds the flags through Options before calling
 * MessageBox.Show.
 */
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>Message boxes that read right to left when their owner does.</summary>
    public static class RtlMessageBox
    {
        private static MessageBoxOptions Options(IWin32Window owner, MessageBoxOptions options)
        {
            // An owner that is not a Control, or a null owner, gives no layout to follow, so the
            // options pass through unchanged.
            Control control = owner as Control;
            if (control != null && control.RightToLeft == RightToLeft.Yes)
                options |= MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign;
            return options;
        }

        public static DialogResult Show(IWin32Window owner, string text)
        {
            return Show(owner, text, string.Empty);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return Show(owner, text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // 0 means no MessageBoxOptions flags; Options may still add the right-to-left ones.
            return Show(owner, text, caption, buttons, icon, defaultButton, 0);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton, Options(owner, options));
        }

        public static DialogResult ShowError(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
