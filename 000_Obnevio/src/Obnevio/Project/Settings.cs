using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace Obnevio.Project
{
    /// <summary>
    /// Named values of a part of the application, kept while it runs; sections by name below them.
    /// The application's settings are written to and read from its options files as a Settings
    /// element (the startup section apart, in a file of its own); the options the applications
    /// share are read from the common options file when first asked for.
    /// </summary>
    public class Settings
    {
        private const string XmlSettings = "Settings";
        private const string StartupSection = "Startup";
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly Dictionary<string, Settings> sections = new Dictionary<string, Settings>(StringComparer.Ordinal);
        private CommonSettings commonOptions;

        /// <summary>The section of the name, made empty on first use.</summary>
        public Settings this[string section]
        {
            get
            {
                Settings settings;
                if (!this.sections.TryGetValue(section, out settings))
                    this.sections.Add(section, settings = new Settings());
                return settings;
            }
        }

        /// <summary>The file the common options are read from.</summary>
        public string CommonOptionsFile { get; set; }

        /// <summary>The options the applications share: read from CommonOptionsFile (when it names a file) the first time they are asked for.</summary>
        public CommonSettings CommonOptions
        {
            get
            {
                if (this.commonOptions == null)
                {
                    this.commonOptions = new CommonSettings();
                    if (!string.IsNullOrEmpty(this.CommonOptionsFile) && File.Exists(this.CommonOptionsFile))
                    {
                        using (XmlReader reader = XmlReader.Create(this.CommonOptionsFile, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true }))
                        {
                            if (reader.ReadToFollowing(XmlSettings))
                                this.commonOptions.ReadValues(reader);
                        }
                    }
                }
                return this.commonOptions;
            }
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            object value;
            return this.values.TryGetValue(name, out value) && value is T ? (T)value : defaultValue;
        }

        public void SetValue(string name, object value)
        {
            this.values[name] = value;
        }

        /// <summary>Writes the values and sections, the startup section aside.</summary>
        public void SaveApplicationSettings(XmlWriter writer, IServiceProvider provider)
        {
            this.WriteValues(writer, StartupSection);
        }

        /// <summary>Writes the startup section (what the application reads as it starts).</summary>
        public void SaveStartupSettings(XmlWriter writer, IServiceProvider provider)
        {
            this[StartupSection].WriteValues(writer, null);
        }

        public void SaveCommonSettings(XmlWriter writer, IServiceProvider provider)
        {
            // The writer has already emptied the common options file: what was read from it (or set since) is written, not read again.
            (this.commonOptions ?? (this.commonOptions = new CommonSettings())).WriteValues(writer, null);
        }

        public void LoadApplicationSettings(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.LoadApplicationSettings(reader, version, provider, false);
        }

        /// <summary>Reads the Settings element the reader stands on (or before) into the settings, or with startup into the startup section.</summary>
        public void LoadApplicationSettings(XmlReader reader, Version version, IServiceProvider provider, bool startup)
        {
            (startup ? this[StartupSection] : this).ReadValues(reader);
        }

        /// <summary>Each value (with its type) and each section; a value is written as its converter's invariant text.</summary>
        private void WriteValues(XmlWriter writer, string skippedSection)
        {
            writer.WriteStartElement(XmlSettings);
            foreach (KeyValuePair<string, object> value in this.values)
            {
                if (value.Value == null)
                    continue;
                writer.WriteStartElement("Value");
                writer.WriteAttributeString("Name", value.Key);
                writer.WriteAttributeString("Type", value.Value.GetType().AssemblyQualifiedName);
                writer.WriteString(TypeDescriptor.GetConverter(value.Value).ConvertToInvariantString(value.Value));
                writer.WriteEndElement();
            }
            foreach (KeyValuePair<string, Settings> section in this.sections)
            {
                if (section.Key == skippedSection)
                    continue;
                writer.WriteStartElement("Section");
                writer.WriteAttributeString("Name", section.Key);
                section.Value.WriteValues(writer, null);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void ReadValues(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement(XmlSettings);
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                string name = reader.GetAttribute("Name");
                if (reader.Name == "Value" && name != null)
                {
                    Type type = Type.GetType(reader.GetAttribute("Type") ?? string.Empty) ?? typeof(string);
                    this.values[name] = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(reader.ReadElementContentAsString());
                }
                else if (reader.Name == "Section" && name != null && !reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    this[name].ReadValues(reader);
                    reader.ReadEndElement();
                }
                else
                {
                    reader.Skip();
                }
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }
    }

    /// <summary>The options the applications share (the common options file).</summary>
    public class CommonSettings : Settings
    {
    }
}
