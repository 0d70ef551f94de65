using System;
using System.Xml;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Xml.Runtime
{
    /// <summary>
    /// Contains the options for reading values from XML.
    /// </summary>
    public sealed class ReadXmlTaskOptions : ITaskOptionsSerialize, IXmlTaskOptions
    {
        /// <summary>
        /// Represents added parameters for XML document navigation.
        /// </summary>
        private ReadXmlOptions options = new ReadXmlOptions();

        /// <summary>
        /// Contains the element name used to serialize the class
        /// </summary>
        public const string XmlElementName = "ReadXmlTaskOptions";

        /// <summary>
        /// Gets or sets the <see cref="ReadXmlOptions"/> associated with this instance of the <see cref="ReadXmlTaskOptions"/> class.
        /// </summary>
        public ReadXmlOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        /// <summary>
        /// Gets the element name used to serialize and deserialize the <see cref="ReadXmlTaskOptions"/>
        /// </summary>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>
        /// Serializes the object using <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> to write the object to.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            this.Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes the object from an XML stream.
        /// </summary>
        /// <param name="reader">The XmlReader to read the object from.</param>
        /// <param name="version">The version of the file being opened.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reading happens only when positioned on this element. Otherwise nothing is consumed
            // and the current options stay as they were.
            if (reader.Name == XmlElementName)
            {
                // Steps past the start tag so the nested options start on their own element. The
                // end tag is consumed afterwards, leaving the reader just past this element.
                reader.Read();
                // The file version is not passed on. The nested options always receive null.
                this.Options.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// This options type always identifies the read action, whatever its contents.
        /// </summary>
        public XmlActionType XmlAction => XmlActionType.ReadXml;
    }
}
