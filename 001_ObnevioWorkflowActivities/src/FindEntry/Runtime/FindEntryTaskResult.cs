/*
 * Carries what a find-entry run produced: the found entry, its parent folder, the requested column
 * values, and the template name and field values. It serializes them to and from one
 * FindEntryTaskResult element. WriteXml writes the parts in a fixed order and skips null or blank
 * ones, and ReadXml reads them back in that order, checking the element name of each optional
 * part.
 */
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    [System.Serializable]
    public sealed class FindEntryTaskResult : ILfSerializable
    {
        private const string XmlElementName = "FindEntryTaskResult";
        private const string XmlElementTemplate = "Template";
        private const string XmlElementParentEntry = "ParentEntry";
        private const string XmlElementAdditionalColumns = "AdditionalColumns";

        private ObnevioTaskEntry outputEntry = new ObnevioTaskEntry();
        private List<AdditionalColumnData> additionalColumns = new List<AdditionalColumnData>();
        private List<RetrieveFieldValueData> fieldDatas = new List<RetrieveFieldValueData>();
        private string templateName;
        private ObnevioTaskEntry parentEntry = new ObnevioTaskEntry();

        public ObnevioTaskEntry OutputEntry
        {
            get { return outputEntry; }
            set { outputEntry = value; }
        }

        public ObnevioTaskEntry ParentEntry
        {
            get { return parentEntry; }
            set { parentEntry = value; }
        }

        public List<AdditionalColumnData> AdditionalColumns
        {
            get { return additionalColumns; }
            set { additionalColumns = value; }
        }

        public List<RetrieveFieldValueData> FieldDatas
        {
            get 
            { 
                // A null list is replaced on read, so callers such as FindEntryTaskModule can
                // always add to FieldDatas.
                return fieldDatas ?? (fieldDatas = new List<RetrieveFieldValueData>()); 
            }
            set { fieldDatas = value; }
        }

        public string TemplateName
        {
            get { return templateName; }
            set { templateName = value; }
        }
        public void ReadXml(XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                // OutputEntry is read without a name check, so it must be the first child, as
                // WriteXml writes it.
                OutputEntry.ReadXml(reader, version, provider);

                if (reader.Name == XmlElementAdditionalColumns)
                {
                    AdditionalColumns = XmlUtility.ReadList<AdditionalColumnData>(reader, XmlElementAdditionalColumns, version, provider);
                }

                if (reader.Name == XmlElementTemplate)
                {
                    TemplateName = reader.ReadElementContentAsString();
                }

                // Field values use the element name "FieldOptions" both here and in WriteXml.
                if (reader.Name == "FieldOptions")
                {
                    FieldDatas = XmlUtility.ReadList<RetrieveFieldValueData>(reader, "FieldOptions", version, provider);
                }

                if (reader.Name == XmlElementParentEntry)
                {
                    // The parent entry is wrapped in its own ParentEntry element, unlike
                    // OutputEntry, which is written directly.
                    reader.ReadStartElement(XmlElementParentEntry);
                    parentEntry.ReadXml(reader, version, provider);
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            OutputEntry.WriteXml(writer, provider);

            if (AdditionalColumns != null)
            {
                XmlUtility.WriteList<AdditionalColumnData>(writer, AdditionalColumns, XmlElementAdditionalColumns, provider);
            }

            // A null, empty or whitespace-only name is not written, so reading the XML into a new
            // instance leaves TemplateName null.
            if (!string.IsNullOrWhiteSpace(TemplateName))
            {
                writer.WriteElementString(XmlElementTemplate, TemplateName);
            }

            if (FieldDatas != null)
            {
                XmlUtility.WriteList<RetrieveFieldValueData>(writer, FieldDatas, "FieldOptions", provider);
            }

            // A null parent is omitted, and ReadXml then keeps the empty parent entry created by
            // the field initializer.
            if (parentEntry != null)
            {
                writer.WriteStartElement(XmlElementParentEntry);
                parentEntry.WriteXml(writer, provider);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
