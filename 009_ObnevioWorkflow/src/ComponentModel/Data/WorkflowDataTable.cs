/*
 * Holds a workflow data table in memory (free-form string attributes, a column schema and rows)
 * and reads and writes it as XML. The layout is a WorkflowDataTable element whose attributes are
 * the table attributes, followed by the columns and then the rows. Besides whole-table load and
 * save, the static YieldAllDataRows streams rows from a file without building a table. ReadTypeMap
 * and WriteAttributes are shared helpers that the separate streaming reader and writer also call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel.Data
{
    /// <summary>
    /// Workflow data table object in memory that describes the schema and contains local data.
    /// </summary>
    public class WorkflowDataTable : ILfSerializable
    {
        public const string XmlElementName = "WorkflowDataTable";
        public const string XmlRowElementName = "Row";

        public WorkflowDataTable()
        {
            // The row collection is created with a reference to this table, so it is tied to its
            // owner.
            rows = new WorkflowDataRowCollection(this);
        }

        /// <summary>
        /// ReadXml adds to this dictionary without clearing it, so attributes from an earlier read
        /// remain unless the same name overwrites them.
        /// </summary>
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        public Dictionary<string, string> Attributes
        {
            get
            {
                return attributes;
            }
        }

        private WorkflowDataColumnCollection columns = new WorkflowDataColumnCollection();

        private WorkflowDataRowCollection rows;

        public WorkflowDataRowCollection Rows
        {
            get
            {
                return rows;
            }
        }

        public WorkflowDataColumnCollection Columns
        {
            get
            {
                return columns;
            }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Does nothing when the reader is not on a WorkflowDataTable element, leaving the
            // table unchanged without any error.
            if (reader.Name == XmlElementName)
            {
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    string key = reader.Name;
                    string value = reader.Value;
                    attributes[key] = value;
                }
                // Read moves from the last visited attribute to the first child node, where the
                // column schema starts. Columns must be read before rows to match the order
                // WriteXml uses.
                reader.Read();
                columns.ReadXml(reader, version, provider);
                rows.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attributes must be written right after the start tag, before any child content.
            WriteAttributes(writer, Attributes);
            columns.WriteXml(writer, provider);
            rows.WriteXml(writer, provider);
            writer.WriteEndElement();
            return;
        }

        public void WriteXml(string filename)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // With character checking off, text values are not validated against XML character
            // rules. The reading methods turn checking off as well, so files written this way can
            // be loaded.
            settings.CheckCharacters = false;
            using (XmlWriter w = XmlWriter.Create(filename, settings))
            {
                WriteXml(w, null);
            }
        }

        public void ReadXml(string filename)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CheckCharacters = false;
            using (XmlReader w = XmlReader.Create(filename, settings))
            {
                // If the file has no WorkflowDataTable element, the table is left as it was.
                if (w.ReadToFollowing(XmlElementName))
                {
                    ReadXml(w, null, null);
                }
            }
        }

        /// <summary>
        /// A lazy iterator: the file is opened on the first MoveNext and closed only when
        /// enumeration ends or the enumerator is disposed. Unless onlyDataRows is true, the first
        /// item is a row built from the root element's attributes. After that, each Row element
        /// becomes a row typed by the schema read at the top of the file.
        /// </summary>
        public static IEnumerable<WorkflowDataRow> YieldAllDataRows(string filename, bool onlyDataRows)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.CheckCharacters = false;
            Dictionary<string, Type> typeMap = new Dictionary<string, Type>();
            Dictionary<string, TokenMetaTypes> metaTypeMap = new Dictionary<string, TokenMetaTypes>();
            using (XmlReader w = XmlReader.Create(filename, settings))
            {
                if (w.ReadToFollowing(XmlElementName))
                {
                    WorkflowDataRow attributesRow = new WorkflowDataRow(w);
                    if (!onlyDataRows)
                    {
                        yield return attributesRow;
                    }
                    w.Read();
                    ReadTypeMap(w, typeMap, metaTypeMap);
                    // Reading the schema may already leave the reader on the first Row.
                    // ReadToFollowing advances before searching and would skip that row, so the
                    // current name is checked first.
                    if (w.Name == XmlRowElementName || w.ReadToFollowing(XmlRowElementName))
                    {
                        do {
                            yield return new WorkflowDataRow(w, typeMap, metaTypeMap);
                        }
                        while (w.ReadToNextSibling(XmlRowElementName));
                    }
                }
            }
        }

        /// <summary>
        /// Reads a column schema at the reader's position and records each column's CLR type, keyed
        /// by column name, plus its meta type when a second map is given. A repeated column name
        /// overwrites the earlier entry.
        /// </summary>
        internal static void ReadTypeMap(XmlReader reader, Dictionary<string, Type> typeMap, Dictionary<string, TokenMetaTypes> metaTypeMap = null)
        {
            WorkflowDataColumnCollection schema = new WorkflowDataColumnCollection();
            schema.ReadXml(reader, null, null);
            foreach (var column in schema)
            {
                typeMap[column.Name] = column.ColumnType;
                if (metaTypeMap != null)
                    metaTypeMap[column.Name] = column.MetaType;
            }
        }

        internal static void WriteAttributes(XmlWriter writer, Dictionary<string, string> attributes)
        {
            // A null dictionary writes nothing. Each pair becomes an attribute of the most
            // recently started element, so this must run before any content is written.
            if (attributes != null)
            {
                foreach (KeyValuePair<string, string> kvp in attributes)
                {
                    writer.WriteAttributeString(kvp.Key, kvp.Value);
                }
            }
        }
    }
}
