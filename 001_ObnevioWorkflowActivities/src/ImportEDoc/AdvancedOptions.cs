using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.ImportEDoc;

namespace Obnevio.Workflow.Activities.ImportEDoc
{
    /// <summary>
    /// Defines the advanced options used for the ImportEdoc Activity.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class AdvancedOptions : ILfSerializable, ICloneable, IEquatable<AdvancedOptions>
    {
        /// <summary>
        /// Indicates what to do when an existing eDoc is found with the same entryId as the entryId of the imported eDoc.
        /// </summary>
        private ImportEdocConflictResolution ifEdocExists = ImportEdocConflictResolution.OverrideAndDontWarn;
        /// <summary>
        /// Defines element name for serializing AdvancedOptions to Xml
        /// </summary>
        public const string XmlElementName = "AdvancedOptions";
        private const string XmlReplaceEdocAttributeName = "IfEdocExists";

        /// <summary>
        /// Gets or sets resolution to use when import encounters eDoc duplicates
        /// </summary>
        public ImportEdocConflictResolution IfEdocExists
        {
            get { return ifEdocExists; }
            set { ifEdocExists = value; }
        }

        /// <summary>
        /// Two options are equal when they use the same conflict resolution.
        /// </summary>
        public bool Equals(AdvancedOptions other)
        {
            return (IfEdocExists == other.IfEdocExists);
        }

        #region ICloneable Members
        /// <summary>
        /// Makes a new AdvancedOption object that is identical to this
        /// object.
        /// </summary>
        /// <returns>The cloned AdvancedOption object.</returns>
        public AdvancedOptions Clone()
        {
            // Just do shallow copying here since there is nothing to deep copy
            return (AdvancedOptions)MemberwiseClone();
        }

        /// <summary>
        /// Makes a new object that is identical to this object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ILfSerializable Members
        /// <summary>
        /// Called to read this object's Xml from the stream.
        /// </summary>
        /// <param name="reader">The stream to read the object's contents from.</param>
        /// <param name="version">The version of the serializer that wrote this Xml fragment.</param>
        /// <param name="provider">
        /// The serviceProvider of the serializer being used.  This can be used to pass information from a caller to the 
        /// ReadXml method.
        /// </param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // A missing attribute falls back to the same default as the field, so older XML
                // reads the same way.
                IfEdocExists = XmlUtility.GetAttributeAsEnum<ImportEdocConflictResolution>(reader, XmlReplaceEdocAttributeName, ImportEdocConflictResolution.OverrideAndDontWarn);
                // The element carries only an attribute, so it is read as an empty element.
                XmlUtility.ReadEmptyElement(reader);
            }
        }

        /// <summary>
        /// Called to write this object to xml.
        /// </summary>
        /// <param name="writer">The Xml Stream to write contents to.</param>
        /// <param name="provider">
        /// The serviceProvider of the serializer being used.  This can be used to pass information from a caller to the 
        /// ReadXml method.
        /// </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlReplaceEdocAttributeName, ifEdocExists);
            writer.WriteEndElement();
        }

        #endregion
    }
}
