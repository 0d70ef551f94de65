/*
 * Holds a field's name, type and values as strings, and turns them to and from XML as one
 * FieldValueData element with Name and Type attributes and a Value child per string. For example,
 * the name "Amount" with type String and values "1" and "2" is written as a FieldValueData element
 * with those attributes and two Value children. ReadXml reads back the element that WriteXml
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    /// <summary>
    /// The values of one retrieved field, as strings, with the field's name and type.
    /// </summary>
    [Serializable]
    public sealed class RetrieveFieldValueData : ILfSerializable
    {
        public const string XmlElementName = "FieldValueData";
        public const string XmlAttributeName = "Name";
        public const string XmlAttributeType = "Type";
        public const string XmlElementValue = "Value";

        public RetrieveFieldValueData()
        {
        }

        public RetrieveFieldValueData(string fieldName, string[] data, FieldType fieldType)
        {
            FieldName = fieldName;
            Data = data;
            FieldType = fieldType;
        }

        public string FieldName { get; set; }

        public string[] Data { get; set; }

        public FieldType FieldType { get; set; }

        /// <summary>
        /// Reads the element WriteXml writes and leaves the reader after it.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            // Any other element name is passed to XmlUtility.ThrowUnexpectedElementError.
            if (reader.Name != XmlElementName)
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
            // GetAttribute gives null when Name is missing.
            FieldName = reader.GetAttribute(XmlAttributeName);
            // Passes FieldType.String as the fallback for the Type attribute.
            FieldType = XmlUtility.GetAttributeAsEnum(reader, XmlAttributeType, FieldType.String);
            var values = new List<string>();
            // IsEmptyElement has to be read before ReadStartElement moves the reader; an empty
            // element has no end tag, so ReadEndElement must not run for it.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmpty)
            {
                // MoveToContent skips whitespace between the Value elements; the loop stops at the
                // closing FieldValueData tag.
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    values.Add(reader.ReadElementContentAsString());
                }
                reader.ReadEndElement();
            }
            // Data is never null after reading: an empty element, or one written with null Data,
            // gives an empty array.
            Data = values.ToArray();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeName, FieldName);
            // The enum's name is written, which is the form the Type attribute is read back from.
            writer.WriteAttributeString(XmlAttributeType, FieldType.ToString());
            // Null Data writes no Value children.
            if (Data != null)
            {
                foreach (string value in Data)
                {
                    writer.WriteElementString(XmlElementValue, value);
                }
            }
            writer.WriteEndElement();
        }
    }
}
