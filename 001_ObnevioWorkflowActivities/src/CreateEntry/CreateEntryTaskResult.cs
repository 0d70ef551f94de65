using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    /// <summary>
    /// The result of a Create Entry Task
    /// </summary>
    [Serializable]
    public sealed class CreateEntryTaskResult : ILfSerializable
    {
        /// <summary>
        /// Xml element name for this class
        /// </summary>
        public const string XmlElementName = "CreateEntryResults";
        /// <summary>
        /// Xml attribute name for whether a folder entry was newly created
        /// </summary>
        public const string XmlAttributeCreatedNewFolder = "CreatedNewFolder";

        /// <summary>
        /// Both entries exist from construction, so ReadXml can fill them in place.
        /// </summary>
        private ObnevioTaskEntry outputEntry = new ObnevioTaskEntry();
        private ObnevioTaskEntry parentEntry = new ObnevioTaskEntry();
        private bool createdNewFolder = false;

        /// <summary>
        /// The output entry of this task.
        /// </summary>
        public ObnevioTaskEntry OutputEntry { get => outputEntry; set => outputEntry = value; }

        /// <summary>
        /// The parent entry that this task interacted with.
        /// </summary>
        public ObnevioTaskEntry ParentEntry { get => parentEntry; set => parentEntry = value; }

        /// <summary>
        /// Whether the task created a new folder.
        /// </summary>
        public bool CreatedNew { get => createdNewFolder; set => createdNewFolder = value; }

        #region ILfSerializable Members

        /// <summary>
        /// Reads the contents of an Xmlreader and construct and serializable instance.
        /// </summary>
        /// <param name="reader">The XmlReader stream to read from.</param>
        /// <param name="version">Schema version number</param>
        /// <param name="provider">An object that specifies how to deserialize contained objects.</param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // A reader on any other element is left untouched and the result keeps its current
            // values.
            if (reader.Name == XmlElementName)
            {
                // The attribute must be read before Read() moves off the start element, since
                // attributes are only reachable there; a missing attribute gives false.
                createdNewFolder = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeCreatedNewFolder, false);
                reader.Read(); // consume start element
                // The output entry comes before the parent entry, matching the order WriteXml
                // uses.
                outputEntry.ReadXml(reader, version, provider);
                parentEntry.ReadXml(reader, version, provider);

                reader.ReadEndElement(); // CreateEntryResults
            }
        }

        /// <summary>
        /// Writes the contents of this instance into the XmlWriter.
        /// </summary>
        /// <param name="writer">The XmlWriter stream to which the this <see cref="CreateEntryTaskResult"/> is read.
        /// </param>
        /// <param name="provider">An object that specifies how to serialize contained objects </param>
        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attributes must be written before any child element, so this call has to stay ahead
            // of the entry writes.
            XmlUtility.WriteAttributeString(writer, XmlAttributeCreatedNewFolder, createdNewFolder);
            outputEntry.WriteXml(writer, provider);
            parentEntry.WriteXml(writer, provider);
            writer.WriteEndElement(); // CreateEntryResults
        }

        #endregion
    }
}
