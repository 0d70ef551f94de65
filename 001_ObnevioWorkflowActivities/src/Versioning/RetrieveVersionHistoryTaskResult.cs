/*
 * Carries the result of a version history retrieval: a map from column name to one string per
 * version, plus an optional summary in plaintext and HTML. WriteXml emits the summary first, then
 * one VersionInfo element per column with an Item child per value. ReadXml expects that same order
 * and rebuilds the map from it.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.Versioning
{
    [Serializable]
    public sealed class RetrieveVersionHistoryTaskResult : ILfSerializable
    {
        public const string XmlElementName = "RetrieveVersionHistoryTaskResult";
        private const string XmlColumnNameElementName = "VersionInfo";
        private const string XmlItemElementName = "Item";

        /// <summary>
        /// Each list holds the values for one column, in the order the task module added the
        /// versions.
        /// </summary>
        Dictionary<string, List<string>> resultsByColumn = new Dictionary<string, List<string>>();
        string XmlColumnNameAttributeName = "ColumnName";
        private MultiFormatText summary;

        public Dictionary<string, List<string>> ResultsByColumn
        {
            get { return resultsByColumn; }
            set { resultsByColumn = value; }
        }

        public MultiFormatText Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Cleared first, so columns from an earlier read never mix with newly read ones.
            resultsByColumn.Clear();
            if (reader.Name == XmlElementName)
            {
                if (reader.IsEmptyElement)
                {
                    XmlUtility.ReadEmptyElement(reader);
                    return;
                }
                reader.Read(); // read into subelement

                // Only an element with this exact name is read as the summary. If it is absent,
                // the summary field keeps whatever it held before.
                if (reader.Name == "HtmlOrPlaintextText")
                {
                    summary = new MultiFormatText();
                    summary.ReadXml(reader, version, provider);
                }

                while (reader.Name == XmlColumnNameElementName)
                {
                    var columnName = reader.GetAttribute(this.XmlColumnNameAttributeName);

                    // A VersionInfo element without a ColumnName attribute is still consumed, but
                    // its items are dropped.
                    if (columnName != null)
                    {
                        // If a column name appears twice, the later element's list replaces the
                        // earlier one.
                        resultsByColumn[columnName] = new List<string>();
                    }

                    // An empty VersionInfo leaves its column with an empty list. The continue
                    // statement re-tests the loop against the next element.
                    if (reader.IsEmptyElement)
                    {
                        XmlUtility.ReadEmptyElement(reader);
                        continue;
                    }

                    reader.Read();
                    while (reader.Name == XmlItemElementName)
                    {
                        // ReadElementContentAsString moves past the Item end tag, so this inner
                        // loop advances on its own until a non-Item node appears.
                        var singleResult = reader.ReadElementContentAsString() ?? string.Empty;
                        if (columnName != null)
                        {
                            resultsByColumn[columnName].Add(singleResult);
                        }
                    }
                    // This closes the current VersionInfo; the following line closes the outer
                    // result element.
                    reader.ReadEndElement();
                }
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            if (this.summary != null)
            {
                this.summary.WriteXml(writer, provider);
            }

            foreach (var key in this.resultsByColumn.Keys)
            {
                writer.WriteStartElement(XmlColumnNameElementName);
                // Writes the ColumnName attribute that ReadXml looks up to key each list.
                writer.WriteAttributeString(XmlColumnNameAttributeName, key);
                foreach (var value in this.resultsByColumn[key])
                {
                    writer.WriteElementString(XmlItemElementName, value);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }
    }
}
