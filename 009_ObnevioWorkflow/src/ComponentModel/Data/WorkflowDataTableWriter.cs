/*
 * Streams a workflow data table to a file one row at a time, in the same layout WorkflowDataTable
 * writes. The constructor writes the document start, the table element with its attributes, the
 * column schema, and an open Rows element. WriteRow then appends rows inside Rows. Dispose closes
 * every open element and the file, so the output is incomplete until Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Data;

namespace Obnevio.Workflow.ComponentModel.Data
{
    /// <summary>
    /// Writer object to write to Workflow Data Table format.
    /// </summary>
    public class WorkflowDataTableWriter : IDisposable
    {
        public WorkflowDataTableWriter(string fileName, WorkflowDataColumnCollection columns, Dictionary<string, string> attributes)
        {
            this.columns = columns;
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CheckCharacters = false;
            writer = XmlWriter.Create(fileName, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("WorkflowDataTable");
            // A null attributes argument keeps the empty default dictionary. Attributes are
            // written here in the constructor, so later changes made through the Attributes
            // property do not reach the file.
            if (attributes != null)
            {
                this.attributes = attributes;
                WorkflowDataTable.WriteAttributes(writer, attributes);
            }
            if (columns != null)
            {
                columns.WriteXml(writer, null);
                foreach (var column in columns)
                {
                    // Maps each column name to its DbType. If a column name repeats, the last type
                    // wins.
                    typeMap[column.Name] = column.ColumnType.GetDbType();
                }
            }
            // Rows is left open for WriteRow. WriteEndDocument in Dispose closes it along with the
            // table element.
            writer.WriteStartElement("Rows");
        }

        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        private AdditionalDataResults additionalResults = new AdditionalDataResults();

        public AdditionalDataResults AdditionalResults
        {
            get
            {
                return additionalResults;
            }
        }

        /// <summary>
        /// Returns the attributes for the Workflow Data Table to be written to the file.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get
            {
                return attributes;
            }
        }

        private XmlWriter writer;
        private WorkflowDataColumnCollection columns;

        public virtual WorkflowDataColumnCollection Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Counts every row passed to the single-row WriteRow, including rows built by the params
        /// overload, which calls through it.
        /// </summary>
        private int count;
        private Dictionary<string, DbType> typeMap = new Dictionary<string, DbType>();

        public int RowCount
        {
            get
            {
                return count;
            }
        }

        public void WriteRow(WorkflowDataRow dataRow)
        {
            dataRow.WriteXml(writer, null, additionalResults);
            count++;
        }

        /// <summary>
        /// Convenient method to add one row of flat value associated with the columns from Columns property
        /// There must be sufficient values for each value in Columns
        /// </summary>
        /// <param name="value"></param>
        public void WriteRow(params object[] value)
        {
            // The values are turned into a row against the Columns schema, which is why the
            // summary requires one value per column.
            WorkflowDataRow row = WorkflowDataRowCollection.CreateRow(columns, value);
            WriteRow(row);
        }

        public void Dispose()
        {
                if (writer != null)
                {
                    // WriteEndDocument closes every still-open element (Rows and
                    // WorkflowDataTable) before the file is closed. The null check makes a second
                    // Dispose do nothing.
                    writer.WriteEndDocument();
                    writer.Close();
                    writer = null;
                }
            GC.SuppressFinalize(this);
        }
    }

}
