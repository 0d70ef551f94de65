using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>The look of the application's windows.</summary>
    public static class Theme
    {
        /// <summary>
        /// True when Windows runs with high contrast: the application then keeps the system
        /// colors instead of its own palette.
        /// </summary>
        public static bool UseSafeWindowsColors
        {
            get { return SystemInformation.HighContrast; }
        }
    }

    /// <summary>The parts of a main window whose look the theme sets.</summary>
    public enum AbstractUIFormThemeComponent
    {
        /// <summary>The window itself, its dock containers and tool windows.</summary>
        Root,
        /// <summary>The tab strip of the documents.</summary>
        Primary,
        /// <summary>The tab strips of the tool windows.</summary>
        Secondary,
    }

    /// <summary>Sets the named colors, fonts and other properties of a main window's parts.</summary>
    public interface IAbstractUIFormTheme
    {
        void SetColor(AbstractUIFormThemeComponent component, string name, Color color);

        void SetFont(AbstractUIFormThemeComponent component, string name, Font font);

        void SetProperty(AbstractUIFormThemeComponent component, string name, object value);
    }
}
