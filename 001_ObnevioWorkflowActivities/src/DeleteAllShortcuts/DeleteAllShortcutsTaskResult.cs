using System;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// Represents the results of executing a <b>DeleteAllShortcutsTaskModule</b>.
    /// </summary>
    [Serializable()]
    public class DeleteAllShortcutsTaskResult : ILfSerializable
    {
        /// <summary>
        /// Written and read as a single Count child element.
        /// </summary>
        private int count;


        // Root element name for the serialized object.
        public const string XmlElementName = "DeleteAllShortcutsTaskResult";

        /// <summary>
        /// Gets the count of deleted shortcuts
        /// </summary>
        public int Count
        {
            get { return this.count; }
            set { this.count = value; }
        }

        #region ILfSerializable Members

        /// <summary>
        /// Deserializes the attributes and elements for current activity.
        /// </summary>
        /// <param name="reader">The XmlReader that contains the elements to read.</param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // When the reader is on another element nothing is read and Count keeps its value.
            if ( reader.Name == XmlElementName )
            {
                reader.Read();

                // Expects the Count element directly after the start element, as WriteXml writes
                // it.
                this.Count = reader.ReadElementContentAsInt();

                // Read end element
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Serializes the attributes and elements to the specified <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The XmlWriter to which you want to write.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The element layout here must match ReadXml.
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteElementString(writer, "Count", this.Count);

            writer.WriteEndElement();
        }

        #endregion
    }
}
