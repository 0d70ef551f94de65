using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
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

        private const string XmlThemes = "Themes";
        private const string XmlTheme = "Theme";
        private const string XmlColor = "Color";
        private static readonly ColorConverter colorConverter = new ColorConverter();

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

        /// <summary>
        /// Reads the themes SaveThemes wrote (the reader on their element or before it): each named
        /// theme of the application takes the colors given, keeping its own for the others.
        /// </summary>
        public static void LoadThemes(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement(XmlThemes);
            reader.MoveToContent();
            while (reader.IsStartElement(XmlTheme))
            {
                string name = reader.GetAttribute("Name");
                object current = name == null ? null : GetTheme(name);
                Dictionary<string, Color> colors = ReadColors(current);
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadStartElement();
                    reader.MoveToContent();
                    while (reader.IsStartElement(XmlColor))
                    {
                        string colorName = reader.GetAttribute("Name");
                        Color color = (Color)colorConverter.ConvertFromInvariantString(reader.ReadElementContentAsString());
                        if (colorName != null && colors.ContainsKey(colorName))
                            colors[colorName] = color;
                        reader.MoveToContent();
                    }
                    reader.ReadEndElement();
                }
                if (current is IPropertyEditPanelTheme)
                    themes[name] = new StoredPropertiesTheme(colors);
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>Writes the colors of each theme of the application.</summary>
        public static void SaveThemes(XmlWriter writer)
        {
            writer.WriteStartElement(XmlThemes);
            foreach (KeyValuePair<string, object> theme in themes)
            {
                writer.WriteStartElement(XmlTheme);
                writer.WriteAttributeString("Name", theme.Key);
                foreach (KeyValuePair<string, Color> color in ReadColors(theme.Value))
                {
                    writer.WriteStartElement(XmlColor);
                    writer.WriteAttributeString("Name", color.Key);
                    writer.WriteString(colorConverter.ConvertToInvariantString(color.Value));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>The colors of the theme, by the name of the property giving each.</summary>
        private static Dictionary<string, Color> ReadColors(object theme)
        {
            Dictionary<string, Color> colors = new Dictionary<string, Color>(StringComparer.Ordinal);
            if (theme != null)
                foreach (PropertyInfo property in theme.GetType().GetProperties())
                    if (property.PropertyType == typeof(Color) && property.GetIndexParameters().Length == 0)
                        colors[property.Name] = (Color)property.GetValue(theme, null);
            return colors;
        }

        /// <summary>A properties pane theme of the colors a themes file gave.</summary>
        private sealed class StoredPropertiesTheme : IPropertyEditPanelTheme
        {
            private readonly Dictionary<string, Color> colors;

            public StoredPropertiesTheme(Dictionary<string, Color> colors)
            {
                this.colors = colors;
            }

            public Color PanelBackColor { get { return this.colors["PanelBackColor"]; } }

            public Color PanelForeColor { get { return this.colors["PanelForeColor"]; } }

            public Color TitleBackColor { get { return this.colors["TitleBackColor"]; } }

            public Color TitleForeColor { get { return this.colors["TitleForeColor"]; } }

            public Color SelectedTitleBackColor { get { return this.colors["SelectedTitleBackColor"]; } }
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
