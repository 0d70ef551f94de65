using System.IO;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// What the server keeps of a global attachment in its external object's value: the file's
    /// name, its path under the attachments folder, extension, size, checksum and version, as the
    /// XML element "FileAttachment".
    /// </summary>
    public class AttachmentOptionSerializer
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public string Extension { get; set; }

        public long Size { get; set; }

        public string Checksum { get; set; }

        public int Version { get; set; }

        /// <summary>Reads the values from the element of the name; values the XML lacks stay as they are.</summary>
        public void LoadXml(string xml, string elementName)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            XmlElement element = new XmlDocument { XmlResolver = null }.CreateElement("x");
            element.InnerXml = xml;
            XmlElement root = element[elementName];
            if (root == null)
                return;
            this.Name = Text(root, "Name") ?? this.Name;
            this.Path = Text(root, "Path") ?? this.Path;
            this.Extension = Text(root, "Extension") ?? this.Extension;
            this.Checksum = Text(root, "Checksum") ?? this.Checksum;
            string value = Text(root, "Size");
            if (value != null)
                this.Size = XmlConvert.ToInt64(value);
            value = Text(root, "Version");
            if (value != null)
                this.Version = XmlConvert.ToInt32(value);
        }

        /// <summary>The serializer's call form; the version and provider are not needed.</summary>
        public void LoadXml(string xml, string elementName, System.Version version, System.IServiceProvider provider, bool throwException)
        {
            LoadXml(xml, elementName);
        }

        public string SaveXml()
        {
            using (StringWriter text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writer.WriteStartElement("FileAttachment");
                    if (this.Name != null)
                        writer.WriteElementString("Name", this.Name);
                    if (this.Path != null)
                        writer.WriteElementString("Path", this.Path);
                    if (this.Extension != null)
                        writer.WriteElementString("Extension", this.Extension);
                    writer.WriteElementString("Size", XmlConvert.ToString(this.Size));
                    if (this.Checksum != null)
                        writer.WriteElementString("Checksum", this.Checksum);
                    writer.WriteElementString("Version", XmlConvert.ToString(this.Version));
                    writer.WriteEndElement();
                }
                return text.ToString();
            }
        }

        private static string Text(XmlElement root, string name)
        {
            XmlElement element = root[name];
            return element != null ? element.InnerText : null;
        }
    }
}
