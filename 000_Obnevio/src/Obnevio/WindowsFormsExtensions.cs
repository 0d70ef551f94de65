using System.Windows.Forms;

namespace Obnevio
{
    /// <summary>Shows forms with the reading direction of the window that owns them.</summary>
    public static class WindowsFormsExtensions
    {
        public static DialogResult ShowDialogRtl(this Form form, IWin32Window owner)
        {
            TakeDirection(form, owner);
            return form.ShowDialog(owner);
        }

        /// <summary>The reading direction the control shows (its own, or the one it inherits).</summary>
        public static RightToLeft GetRightToLeftSetting(this Control control)
        {
            return control.RightToLeft == RightToLeft.Yes ? RightToLeft.Yes : RightToLeft.No;
        }

        public static void ShowRtl(this Form form, IWin32Window owner)
        {
            TakeDirection(form, owner);
            form.Show(owner);
        }

        // A right-to-left owner makes the form right to left, mirrored layout included; an owner that
        // is not a control leaves the form as it is.
        private static void TakeDirection(Form form, IWin32Window owner)
        {
            Control control = owner as Control;
            if (control == null)
                return;
            // RightToLeft is ambient: a control left at Inherit answers its parent's value.
            bool rightToLeft = control.RightToLeft == RightToLeft.Yes;
            form.RightToLeft = rightToLeft ? RightToLeft.Yes : RightToLeft.No;
            form.RightToLeftLayout = rightToLeft;
        }
    }
}
