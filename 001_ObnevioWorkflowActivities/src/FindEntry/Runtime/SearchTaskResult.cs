/*
 * Carries the outcome of one search task: how many entries were written, the output file path, and
 * the first entry with its extra column values, template name and field values. SearchTaskModule
 * fills it while processing rows. ReadXml and WriteXml move it to and from XML in a fixed element
 * order, with all first-entry details nested inside a FirstEntry element that is always written.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.RetrieveFieldValue;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    [Serializable]
    public class SearchTaskResult : ILfSerializable
    {
        public const string XmlElementName = "SearchTaskResult";

        /// <summary>
        /// Template and AdditionalColumns name child elements inside FirstEntry.
        /// </summary>
        private const string XmlElementTemplate = "Template";
        private const string XmlElementAdditionalColumns = "AdditionalColumns";

        private int count;

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        private string outputFile;

        public string OutputFile
        {
            get { return outputFile; }
            set { outputFile = value; }
        }

        private EntryInformation82 firstEntry;

        public EntryInformation82 FirstEntry
        {
            get { return firstEntry; }
            set { firstEntry = value; }
        }

        private string templateName;

        public string TemplateName
        {
            get { return templateName; }
            set { templateName = value; }
        }

        private List<AdditionalColumnData> additionalColumns = new List<AdditionalColumnData>();

        public List<AdditionalColumnData> AdditionalColumns
        {
            get { return additionalColumns; }
            set { additionalColumns = value; }
        }

        private List<RetrieveFieldValueData> fieldsData = new List<RetrieveFieldValueData>();

        public List<RetrieveFieldValueData> FieldsData
        {
            get { return fieldsData; }
            set { fieldsData = value; }
        }

        /// <summary>
        /// Count and the output file are read by position, so their element names are not checked;
        /// only the optional parts inside FirstEntry are matched by name.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();
                this.count = reader.ReadElementContentAsInt();
                this.outputFile = reader.ReadElementContentAsString();
                if (reader.Name == "FirstEntry")
                {
                    // IsEmptyElement has to be read before Read moves past the tag; an empty
                    // FirstEntry, as WriteXml produces when there is no first entry, has no end
                    // tag, so the nested ReadEndElement is skipped.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        this.firstEntry = new EntryInformation82();
                        this.firstEntry.ReadXml(reader);
                        // Extra columns, template and field values are each optional and are
                        // looked for in the order WriteXml writes them.
                        if (reader.Name == XmlElementAdditionalColumns)
                        {
                            this.AdditionalColumns = XmlUtility.ReadList<AdditionalColumnData>(reader, XmlElementAdditionalColumns, version, provider);
                        }
                        if (reader.Name == XmlElementTemplate)
                        {
                            this.TemplateName = reader.ReadElementContentAsString();
                        }
                        if (reader.Name == "FieldOptions")
                        {
                            this.FieldsData = XmlUtility.ReadList<RetrieveFieldValueData>(reader, "FieldOptions", version, provider);
                        }
                        reader.ReadEndElement();
                    }

                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// FirstEntry is always started; with no first entry, WriteEndElement closes it as an empty
        /// element, which ReadXml recognises through IsEmptyElement, and the nested details are
        /// written only when there is a first entry.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteElementString(writer, "Count", this.count);
            // The output file is written under the name File, and ReadXml reads it back by
            // position.
            writer.WriteElementString("File", this.outputFile);

            writer.WriteStartElement("FirstEntry");
            if (this.firstEntry != null)
            {
                this.firstEntry.WriteXml(writer);
                if (this.additionalColumns != null)
                {
                    XmlUtility.WriteList<AdditionalColumnData>(writer, additionalColumns, XmlElementAdditionalColumns, provider);
                }
                // A blank template name is left out, so it reads back as null.
                if (!String.IsNullOrWhiteSpace(this.TemplateName))
                {
                    writer.WriteElementString(XmlElementTemplate, this.TemplateName);
                }
                if (this.FieldsData!=null)
                {
                    XmlUtility.WriteList<RetrieveFieldValueData>(writer,FieldsData, "FieldOptions", provider);
                }
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
