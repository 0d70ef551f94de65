using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Project
{
    /// <summary>Which culture a saved layout must have been saved under to be loaded.</summary>
    public enum LayoutCultureRequirement
    {
        AnyCulture,
        NotRequired,
        Localized,
        /// <summary>Saved culture-neutral (the layout of a pane shared between windows): loads under any culture.</summary>
        InvariantCulture,
        /// <summary>The culture saved under does not matter (a layout that any culture may use).</summary>
        Optional,
    }

    /// <summary>
    /// The saved layouts of the application's windows, by key: each is the XML that the window (an
    /// ILfSerializable, or a save method) wrote, with the culture it was saved under. All layouts
    /// are written to and read from the application's layout file together.
    /// </summary>
    public class LayoutManager
    {
        private const string XmlLayouts = "Layouts";
        private const string XmlLayout = "Layout";
        private readonly Dictionary<string, KeyValuePair<string, string>> layouts = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.Ordinal);

        public bool HasLayout(string key)
        {
            return key != null && this.layouts.ContainsKey(key);
        }

        public void SaveLayout(string key, ILfSerializable target)
        {
            this.SaveLayout(key, writer => target.WriteXml(writer, null));
        }

        public void SaveLayout(string key, Action<XmlWriter> save)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                writer.WriteStartElement(XmlLayout);
                save(writer);
                writer.WriteEndElement();
            }
            this.layouts[key] = new KeyValuePair<string, string>(CultureInfo.CurrentUICulture.Name, text.ToString());
        }

        /// <summary>Loads the layout saved under the key, if the culture requirement allows; true when loaded.</summary>
        public bool LoadLayout(string key, ILfSerializable target, LayoutCultureRequirement requirement)
        {
            return this.LoadLayout(key, reader => target.ReadXml(reader, null, null), requirement);
        }

        public bool LoadLayout(string key, Action<XmlReader> load, LayoutCultureRequirement requirement)
        {
            KeyValuePair<string, string> layout;
            if (key == null || !this.layouts.TryGetValue(key, out layout))
                return false;
            if (requirement == LayoutCultureRequirement.Localized && layout.Key != CultureInfo.CurrentUICulture.Name)
                return false;
            using (XmlReader reader = XmlReader.Create(new StringReader(layout.Value)))
            {
                reader.MoveToContent();
                if (reader.IsEmptyElement)
                    return true;
                reader.ReadStartElement(XmlLayout);
                reader.MoveToContent();
                load(reader);
            }
            return true;
        }

        public void RemoveLayout(string key)
        {
            this.layouts.Remove(key);
        }

        public void SaveApplicationLayout(XmlWriter writer)
        {
            writer.WriteStartElement(XmlLayouts);
            foreach (KeyValuePair<string, KeyValuePair<string, string>> layout in this.layouts)
            {
                writer.WriteStartElement("Entry");
                writer.WriteAttributeString("Key", layout.Key);
                writer.WriteAttributeString("Culture", layout.Value.Key);
                writer.WriteCData(layout.Value.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>Reads the layouts that SaveApplicationLayout wrote; the reader is on their element.</summary>
        public void LoadApplicationLayout(XmlReader reader, IServiceProvider provider)
        {
            this.layouts.Clear();
            reader.MoveToContent();
            if (reader.Name != XmlLayouts)
                return;
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement();
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                string key = reader.GetAttribute("Key");
                string culture = reader.GetAttribute("Culture") ?? string.Empty;
                string xml = reader.ReadElementContentAsString();
                if (key != null)
                    this.layouts[key] = new KeyValuePair<string, string>(culture, xml);
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }
    }
}
