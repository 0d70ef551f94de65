using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
    /// <summary>
    /// Object to hold copy metadata options.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
	[PrimitiveSerializable]
	public sealed class CopyMetadataOptions : ILfSerializable
	{
        /// <summary>
        /// The XML element name for this object to be serialized.
        /// </summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// The XML attribute name for copy options.
        /// </summary>
        public const string XmlAttributeFlags = "Flags";

        /// <summary>
        /// Serialized as the enum name text in the Flags attribute; renaming enum members breaks
        /// existing XML.
        /// </summary>
        private CopyMetadataCopyOptions copyOptions;

        /// <summary>
        /// Gets or sets the copy options. 
        /// </summary>
        /// <value>The copy options.</value>
        public CopyMetadataCopyOptions CopyOptions
        {
            get { return copyOptions; }
            set { copyOptions = value; }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        public CopyMetadataOptions Clone()
        {
            // A shallow copy is enough here because the only field is an enum value.
            return (CopyMetadataOptions)this.MemberwiseClone();
        }

        /// <summary>
        /// Deserializes this object from XML.
        /// </summary>
        /// <param name="reader">The reader to read the serialized form from.</param>
        /// <param name="version">version that was used to serialize this object.</param>
        /// <param name="provider">Object used to resolve any references.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is not on an Options element, nothing is read or consumed and the
            // current flags stay unchanged.
            if (reader.Name == XmlElementName)
            {
                this.copyOptions = XmlUtility.GetAttributeAsEnum<CopyMetadataCopyOptions>(reader, XmlAttributeFlags);
                
                // The element is expected to have no content; only its attribute carries data.
                XmlUtility.ReadEmptyElement(reader);
            }
        }

        /// <summary>
        /// Serializes this object to XML.
        /// </summary>
        /// <param name="writer">The writer to write the serialized form to.</param>
        /// <param name="provider">Object used to help with any references.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteAttributeString(XmlAttributeFlags, this.copyOptions.ToString());

            writer.WriteEndElement();
        }
	}
}
