using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>The buttons a message box offers.</summary>
    public enum LfMessageBoxConfiguration
    {
        OKCancel = MessageBoxButtons.OKCancel,
    }

    /// <summary>A message box over the active window, reading right to left when it does, with the buttons of a configuration.</summary>
    public static class LfMessageBox
    {
        public static DialogResult Show(string text, string caption, LfMessageBoxConfiguration configuration)
        {
            return RtlMessageBox.Show(Form.ActiveForm, text, caption, (MessageBoxButtons)configuration);
        }
    }
}
