using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI.Properties;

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

        private static readonly Dictionary<string, object> themes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "Properties", new SystemPropertiesTheme() },
        };

        /// <summary>The theme of the named part of the application (a properties pane: "Properties"), or null.</summary>
        public static object GetTheme(string name)
        {
            object theme;
            themes.TryGetValue(name, out theme);
            return theme;
        }

        /// <summary>The properties pane in the system's window colours.</summary>
        private sealed class SystemPropertiesTheme : IPropertyEditPanelTheme
        {
            public Color PanelBackColor { get { return SystemColors.Window; } }

            public Color PanelForeColor { get { return SystemColors.WindowText; } }

            public Color TitleBackColor { get { return SystemColors.Control; } }

            public Color TitleForeColor { get { return SystemColors.ControlText; } }

            public Color SelectedTitleBackColor { get { return SystemColors.Highlight; } }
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
