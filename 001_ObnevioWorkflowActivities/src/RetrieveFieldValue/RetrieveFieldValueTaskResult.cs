/*
 * Carries the entry's template name and one RetrieveFieldValueData per found field back from the
 * task module. It is stored as a RetrieveFieldValueTaskResult element holding a Template element
 * and then a FieldData element. RetrieveFieldValueTaskActivity.ProcessResults reads TemplateName
 * and looks up values in FieldData by field name.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    /// <summary>
    /// Represents a result of retrieve field value task activity
    /// </summary>
    [Serializable]
    public sealed class RetrieveFieldValueTaskResult : ILfSerializable
    {
        public const string XmlElementName = "RetrieveFieldValueTaskResult";
        public const string XmlElementFieldData = "FieldData";
        public const string XmlElementTemplate = "Template";

        private string templateName;
        private List<RetrieveFieldValueData> fieldData;

        public string TemplateName { get => templateName; set => templateName = value; }
        public List<RetrieveFieldValueData> FieldData
        {
            get
            {
                // Created on first read, so the getter never returns null, even after null was
                // assigned.
                if (fieldData == null)
                    fieldData = new List<RetrieveFieldValueData>();
                return fieldData;
            }
            set => fieldData = value;
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                // The Template element is read by position, not matched by name, so it must come
                // first, as WriteXml writes it.
                templateName = reader.ReadElementContentAsString();

                if (reader.Name == XmlElementFieldData)
                {
                    List<RetrieveFieldValueData> retrieveData = new List<RetrieveFieldValueData>();

                    // Captured before Read, because after Read the reader is on the next node. The
                    // loop stops at the FieldData end tag or at the end of input.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        do
                        {
                            RetrieveFieldValueData fields = new RetrieveFieldValueData();
                            fields.ReadXml(reader, null, null);
                            retrieveData.Add(fields);
                        } while (reader.Name != XmlElementFieldData && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }

                    // FieldData is replaced only when its element is present; otherwise the
                    // previous list stays.
                    fieldData = retrieveData;
                }

                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            writer.WriteElementString(XmlElementTemplate, templateName);

            writer.WriteStartElement(XmlElementFieldData);
            foreach (RetrieveFieldValueData fieldData in FieldData)
            {
                fieldData.WriteXml(writer, null);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
