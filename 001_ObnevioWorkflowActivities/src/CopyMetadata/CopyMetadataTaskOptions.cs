using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using Obnevio.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
    /// <summary>
    /// Serializable options object that will be used by the CopyMetadataTaskModule to determine how to process.
    /// </summary>
    public sealed class CopyMetadataTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// The XML element name for this object to be serialized.
        /// </summary>
        public const string XmlElementName = "CopyMetadataTaskOptions";

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private ObnevioTaskEntry target = new ObnevioTaskEntry();
        private CopyMetadataOptions options = new CopyMetadataOptions();
        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>
        /// Gets or sets the item to be copied.
        /// </summary>
        /// <value>
        /// The item to be copied.
        /// </value>
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }

        /// <summary>
        /// Gets or sets the target for the copy operation.
        /// </summary>
        public ObnevioTaskEntry TargetEntry
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// Gets or sets the other options for the copy operation.
        /// </summary>
        public CopyMetadataOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        #region IObnevioTaskOptions members

        /// <summary>
        /// Returns the type of the module that contains the code that performs the task.
        /// </summary>
        /// <returns>The module type.</returns>
        public Type GetModule()
        {
            return typeof(CopyMetadataTaskModule);
        }

        #endregion

        #region ILfSerializable members

        /// <summary>
        /// Gets the serialized name for this instance.
        /// </summary>
        /// <value>The serialized name for this instance.</value>
        public string ElementName
        {
            get { return XmlElementName; }
        }

        /// <summary>
        /// Serializes this object to XML.
        /// </summary>
        /// <param name="writer">The writer to write the serialized form to.</param>
        /// <param name="provider">Object used to help with any references.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Child order is profile, options, entry, target; ReadXml reads them in the same fixed
            // order, so the two must change together.
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Options.WriteXml(writer, provider);
            Entry.WriteXml(writer, provider);
            TargetEntry.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes this object from XML.
        /// </summary>
        /// <param name="reader">The reader to read the serialized form from.</param>
        /// <param name="version">version that was used to serialize this object.</param>
        /// <param name="provider">Object used to resolve any references.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Steps past the start element so each child reader finds its own element.
                reader.Read();
                Profile.ReadXml(reader, null, provider);
                Options.ReadXml(reader, null, provider);
                Entry.ReadXml(reader, null, provider);
                TargetEntry.ReadXml(reader, null, provider);
                // Consumes the closing element; a start element that was empty would not have one.
                reader.ReadEndElement();
            }
        }

        #endregion
	}
}
