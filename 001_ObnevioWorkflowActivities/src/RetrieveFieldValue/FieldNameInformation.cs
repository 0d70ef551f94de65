/*
 * Holds one configured field selection: a field name, an optional value index and a field type. It
 * is stored as one Field element, with the type and index in its Type and Index attributes and the
 * name as its text. RetrieveFieldValueOptions reads, writes and clones lists of these. Equals
 * compares all three values.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    /// <summary>
    /// A structure holds a single field name, an optional value index and the field type.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [FieldNameInformationSummary]
    public class FieldNameInformation : ICloneable, ILfSerializable, IEquatable<FieldNameInformation>
    {
        /// <summary>
        /// Element and attribute names shared by ReadXml and WriteXml, so changing one changes the
        /// stored format in both directions.
        /// </summary>
        public const string XmlElementName = "Field";
        public const string XmlAttributeIndex = "Index";
        public const string XmlAttributeType = "Type";

        private string field;
        /// <summary>
        /// Null selects a single value. 0 selects all values, a positive n the nth value, and a
        /// negative n the nth value from the end, as RetrieveFieldValueTaskActivity.SetTokenValue
        /// applies them.
        /// </summary>
        private int? index;
        private FieldType fieldType;

        public FieldNameInformation()
        {
            field = string.Empty;
            index = null;
            fieldType = FieldType.String;
        }

        public FieldNameInformation(string field, int? index, FieldType fieldType)
        {
            this.field = field;
            this.index = index;
            this.fieldType = fieldType;
        }

        public string Field
        {
            get { return this.field; }
            set { this.field = value; }
        }
        public int? Index
        {
            get { return index; }
            set { index = value; }
        }
        public FieldType FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }

        /// <summary>
        /// A memberwise copy is complete here, since the string is immutable and the index and type
        /// are value types.
        /// </summary>
        public FieldNameInformation Clone()
        {
            return (FieldNameInformation)MemberwiseClone();
        }
        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read while the reader is still on the start tag.
                // ReadElementContentAsString then consumes the whole element and leaves the reader
                // on the following node, which the loop in RetrieveFieldValueOptions.ReadXml
                // relies on.
                fieldType = Serialization.XmlUtility.GetAttributeAsEnum<FieldType>(reader, XmlAttributeType);
                index = Serialization.XmlUtility.GetAttributeAsNullableInt32(reader, XmlAttributeIndex);
                field = reader.ReadElementContentAsString();
            }
            else
            {
                Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeType, fieldType);
            Serialization.XmlUtility.WriteAttributeString(writer, XmlAttributeIndex, index);
            writer.WriteValue(field);
            writer.WriteEndElement();
        }

        public bool Equals(FieldNameInformation other)
        {
            return this.Field == other.Field && this.FieldType == other.FieldType && this.Index == other.Index;
        }
    }
}
