/*
 * Holds the list of fields to retrieve and stores it as an Options element wrapping a Fields
 * element with one Field child per entry. The designer proxy and the task options each hold an
 * instance. Clone copies each FieldNameInformation into a new list, so a task run works on entries
 * independent of the configured ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using System.Workflow.ComponentModel.Serialization;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    /// <summary>
    /// Structure defines a collection of option data for retrieving field value task activity.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [DesignerSerializer(typeof(ObnevioMarkupSerializer), typeof(WorkflowMarkupSerializer))]
    public sealed class RetrieveFieldValueOptions : ILfSerializable
    {
        public const string XmlElementName = "Options";
        public const string XmlElementFields = "Fields";

        /// <summary>
        /// Starts empty rather than null, so Clone and WriteXml can iterate it right away.
        /// </summary>
        List<FieldNameInformation> fieldNames = new List<FieldNameInformation>();

        public List<FieldNameInformation> FieldNames
        {
            get => fieldNames;
            set => fieldNames = value;
        }

        public RetrieveFieldValueOptions Clone()
        {
            RetrieveFieldValueOptions clone = new RetrieveFieldValueOptions();
            foreach (var fieldName in this.fieldNames)
            {
                clone.FieldNames.Add(fieldName.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Nothing is read, and the reader does not move, unless it is on the Options element.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                if (reader.Name == XmlElementFields)
                {
                    // The existing list is cleared only when a Fields element is present.
                    fieldNames.Clear();
                    // Captured before Read, because after Read the reader is on the next node. An
                    // empty Fields element yields an empty list and has no end tag to consume.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Each FieldNameInformation.ReadXml leaves the reader on the next sibling.
                        // The loop stops at the Fields end tag or at the end of input.
                        do
                        {
                            FieldNameInformation fields = new FieldNameInformation();
                            fields.ReadXml(reader, version, provider);
                            fieldNames.Add(fields);
                        } while (reader.Name != XmlElementFields && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes Options, then Fields, then each entry in list order; ReadXml expects this
        /// nesting.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteStartElement(XmlElementFields);
            foreach (FieldNameInformation fieldName in fieldNames)
            {
                fieldName.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
