using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.Activities;


namespace Obnevio.Workflow.ComponentModel.Data
{
    /// <summary>
    /// Reader object for Workflow Data Table format
    /// </summary>
    public class WorkflowDataTableReader : IDisposable
    {

        /// <summary>
        /// Opens the file with no line or column offsets.
        /// </summary>
        public WorkflowDataTableReader(string fileName) : this (fileName, 0, 0)
        {
        }

        private XmlReader reader;
        private Dictionary<string, Type> typeMap = new Dictionary<string, Type>();
        private Dictionary<string, TokenMetaTypes> metaTypeMap = new Dictionary<string, TokenMetaTypes>();
        private Dictionary<string, string> attributes = new Dictionary<string, string>();
        /// <summary>
        /// The file is opened twice: a first pass reads the attributes and the column schema, then
        /// a second reader is left positioned on the first Row for streaming.
        /// </summary>
        public WorkflowDataTableReader(string fileName, int lineOffSet, int columnOffSet)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;         
            using (XmlReader r = XmlReader.Create(fileName, settings))
            {
                if (r.ReadToFollowing(WorkflowDataTable.XmlElementName))
                {
                    WorkflowDataRow attributesRow = new WorkflowDataRow(r);
                    foreach (var kvp in attributesRow)
                    {
                        attributes[kvp.Key] = Convert.ToString(kvp.Value);
                    }
                    // Moves from the table element into its first child so the schema can be read.
                    r.Read();
                    WorkflowDataTable.ReadTypeMap(r, typeMap, metaTypeMap);
                }
            }
            // Offsets of zero or below are ignored and the defaults are kept.
            if (lineOffSet > 0)
            {
              settings.LineNumberOffset = lineOffSet;
            }
            if (columnOffSet > 0)
            {
                settings.LinePositionOffset = columnOffSet;
            }
            reader = XmlReader.Create(fileName, settings);
            // If the file has no Row element the reader ends off any Row, and IsValid reports
            // false.
            reader.ReadToFollowing(WorkflowDataTable.XmlRowElementName);
        }

        /// <summary>
        /// Returns the attributes of the Workflow Data Table i.e. the key value pair previously written with the Workflow Data Table Writer.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get
            {
                return attributes;
            }
        }

        /// <summary>
        /// Checks whether the reader is valid to produce WorkflowDataRow
        /// </summary>
        public bool IsValid
        {
            get
            {
                // True only while the reader sits on a Row element, so it turns false once the
                // rows run out.
                return reader != null && reader.Name == WorkflowDataTable.XmlRowElementName;
            }
        }

        public int LineOffSet
        {
            get
            {
                if (reader != null)
                {
                    return reader.Settings.LineNumberOffset;
                }
                // Returns -1 once the reader has been disposed.
                return -1;
            }
        }

        public int ColumnOffSet
        {
            get
            {
                if (reader != null)
                {
                    return reader.Settings.LinePositionOffset;
                }
                return -1;
            }
        }

        /// <summary>
        /// Reads a given file into a .Net DataTable object.
        /// </summary>
        /// <param name="fileInfo">WFFileInfo object that must be of a Windows File type</param>
        /// <param name="tableName">tableName for the new DataTbale</param>
        /// <returns><see cref="System.Data.DataTable"/></returns>
        public static DataTable FromFileToDataTable(WFFileInfo fileInfo, string tableName)
        {
            using (WindowsFileRef windowsReference = fileInfo.GetWindowsFileReference())
            using (WorkflowDataTableReader reader = new WorkflowDataTableReader(windowsReference.WindowsPath))
            {
                return reader.ToDataTable(tableName);
            }
        }

        /// <summary>
        /// Method to yield next row, user can loop using "while rowTable.GetNextRow()"
        /// </summary> 
        /// <returns>next WorkflowDataRow, if null means no more row to yield</returns>
        public WorkflowDataRow GetNextRow()
        {
            // Returns null after Dispose, which ends loops built on this method.
            if (reader == null)
            {
                return null;
            }
            return new WorkflowDataRow(reader, typeMap, metaTypeMap);
        }

        /// <summary>
        /// Method to close the reader
        /// </summary>
        public void Dispose()
        {
            if (reader != null)
            {
                reader.Close();
                reader = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method to convert the WFTableReader to a .Net DataTable
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <returns>.Net DataTable converted from the reader</returns>
        public DataTable ToDataTable(string tableName)
        {
            DataTable table = new DataTable(tableName);
            // Columns follow the schema order, and each column's .NET type comes from the type
            // map.
            foreach (var kvp in typeMap)
            {
                table.Columns.Add(new DataColumn(kvp.Key, kvp.Value));
            }
            // Stops at a null row or at a row marked end of file, so an end marker is never added
            // to the table.
            for (WorkflowDataRow row = GetNextRow(); row != null && row.RowType != WorkflowDataRowType.Eof; row = GetNextRow())
            {
                DataRow dataRow = table.NewRow();
                foreach (var columnKVP in row)
                {
                    if (columnKVP.Value != null)
                    {
                        dataRow[columnKVP.Key] = columnKVP.Value;
                    }
                    else
                    {
                        // A null value is stored as DBNull, since a typed DataColumn holds DBNull
                        // for missing values.
                        dataRow[columnKVP.Key] = DBNull.Value;
                    }                    
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        /// <summary>
        /// Seek the nth row and start reading from there.
        /// </summary>
        /// <param name="rowNumber">nth row</param>
        /// <returns>WorkflowDataRow if exist</returns>
        public WorkflowDataRow GetNthRow(int rowNumber)
        {
            // A negative row number returns null without moving the reader.
            if (rowNumber < 0)
            {
                return null;
            }
            // Skips forward from the current position, not from the start of the file, so a second
            // call counts on from where the last read stopped; for example, GetNthRow(2) and then
            // GetNthRow(2) again do not return the same row.
            for (int i = 0; i < rowNumber; i++)
            {
                reader.ReadToNextSibling(WorkflowDataTable.XmlRowElementName);
            }
            return GetNextRow();
        }

        /// <summary>
        /// Seek the nth row by map the nth row number and count, start reading from there.
        /// </summary>
        /// <param name="rowNumber">nth row</param>
        /// <returns>int key, WorkflowDataRow value if exist</returns>
        public Dictionary<int, WorkflowDataRow> MapNRows(int rowNumber, int count)
        {
            Dictionary<int, WorkflowDataRow> mappedDataRow = new Dictionary<int, WorkflowDataRow>();
            WorkflowDataRow firstRow = GetNthRow(rowNumber);
            // Keys start at rowNumber and go up by one per row, so MapNRows(10, 3) gives keys 10,
            // 11 and 12 when that many rows remain; fewer remain means fewer entries.
            for (WorkflowDataRow row = firstRow; row != null && row.RowType != WorkflowDataRowType.Eof && mappedDataRow.Count < count; row = GetNextRow())
            {
                mappedDataRow[rowNumber++] = row;
            }
            return mappedDataRow;
        }
    }
}
