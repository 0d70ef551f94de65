using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Defines a serializable data table, which contains column schema, rows, and custom attributes that can
/// be stored on disk as a file. Ideal for implementing an external database.
/// </summary>
public class DataFileListing : WorkflowFileData, IDisposable
{
    /// <summary>
    /// The attribute value for the number of rows that were affected by an activity.
    /// </summary>
    public const string RecordsAffectedProperty = "RecordsAffected";

    /// <summary>
    /// Only one of writer and reader is set, according to the factory method used; the other stays
    /// null.
    /// </summary>
    private WorkflowDataTableWriter writer;
    private WorkflowDataTableReader reader;

    private DataFileListing(string filename)
        : base(filename, WorkflowFileFlags.DataListing | WorkflowFileFlags.Loaded)
    {
    }

    /// <summary>
    /// Gets Additional Results for table.
    /// </summary>
    public AdditionalDataResults AdditionalResults
    {
        // Null for reader instances, because only a writer gathers column statistics.
        get
        {
            if (this.writer != null)
            {
                return this.writer.AdditionalResults;
            }

            return null;
        }
    }

    /// <summary>
    /// Gets the number of rows written to this file thus far.
    /// </summary>
    public int WrittenRowCount
    {
        get
        {
            if (this.writer != null)
            {
                return this.writer.RowCount;
            }

            return 0;
        }
    }

    /// <summary>
    /// Gets the number of rows that were affected by the execution of this activity.
    /// </summary>
    public int RecordsAffected
    {
        get
        {
            // Defaults to "0"; TryGetValue sets this to null on a miss, and the failed parse below
            // then gives 0.
            string recordsAffectedString = 0.ToString();

            if (this.reader != null)
            {
                // The reader takes priority when both are set.
                this.reader.Attributes.TryGetValue(RecordsAffectedProperty, out recordsAffectedString);
            }
            else if (this.writer != null)
            {
                this.writer.Attributes.TryGetValue(RecordsAffectedProperty, out recordsAffectedString);
            }

            if (!int.TryParse(recordsAffectedString, out int recordsAffected))
            {
                recordsAffected = 0;
            }

            return recordsAffected;
        }
    }

    /// <summary>
    /// Creates instance of <see cref="DataFileListing"/> as a reader.
    /// </summary>
    /// <param name="filename">The original file name.</param>
    /// <returns>The instance of <see cref="DataFileListing"/> as a reader.</returns>
    public static DataFileListing CreateReader(string filename)
    {
        DataFileListing dataFile = new DataFileListing(filename);
        dataFile.reader = new WorkflowDataTableReader(filename);
        return dataFile;
    }

    /// <summary>
    /// Creates instance of <see cref="DataFileListing"/> as a writer.
    /// </summary>
    /// <param name="filename">The original file name.</param>
    /// <param name="recordsAffected">The number of records affected by the database activity.</param>
    /// <param name="schema">The table schema.</param>
    /// <param name="attributes">Any custom attributes.</param>
    /// <returns>The instance of <see cref="DataFileListing"/> as a writer.</returns>
    public static DataFileListing CreateWriter(string filename, int recordsAffected, DataTable schema, Dictionary<string, string> attributes)
    {
        WorkflowDataColumnCollection columns = CreateColumns(schema);
        return CreateWriter(filename, recordsAffected, columns, attributes);
    }

    /// <summary>
    /// Creates instance of <see cref="DataFileListing"/> as a writer.
    /// </summary>
    /// <param name="filename">The original file name.</param>
    /// <param name="recordsAffected">The number of records affected by the database activity.</param>
    /// <param name="columns">Specifies each column in a database.</param>
    /// <param name="attributes">Any custom attributes.</param>
    /// <returns>The instance of <see cref="DataFileListing"/> as a writer.</returns>
    public static DataFileListing CreateWriter(string filename, int recordsAffected, WorkflowDataColumnCollection columns, Dictionary<string, string> attributes)
    {
        // Creates any missing parent folders before the writer opens the file.
        string directory = Path.GetDirectoryName(filename);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        if (attributes == null)
        {
            attributes = new Dictionary<string, string>();
        }

        // Written with the invariant culture so that the parse in RecordsAffected reads it back
        // the same way; this overwrites any caller-supplied value and changes the caller's
        // dictionary.
        attributes[RecordsAffectedProperty] = recordsAffected.ToString(System.Globalization.CultureInfo.InvariantCulture);
        DataFileListing dataFile = new DataFileListing(filename);
        dataFile.writer = new WorkflowDataTableWriter(filename, columns, attributes);
        return dataFile;
    }

    /// <summary>
    /// Creates instance of <see cref="WorkflowDataColumnCollection"/>, using the database table schema.
    /// </summary>
    /// <param name="schema">The database table schema.</param>
    /// <returns> Returns an instance of <see cref="WorkflowDataColumnCollection"/> which contains the database column schema of the table schema.</returns>
    public static WorkflowDataColumnCollection CreateColumns(DataTable schema)
    {
        WorkflowDataColumnCollection columns = new WorkflowDataColumnCollection();
        string dataTypeKey = SchemaTableColumn.DataType;
        string columnNameKey = SchemaTableColumn.ColumnName;
        // Skips schema rows whose column name is not a string or whose data type is not a Type,
        // for example DBNull, so the column count can be smaller than the schema row count.
        foreach (DataRow dataRow in schema.Rows)
        {
            string columnName = dataRow[columnNameKey] as string;
            Type type = dataRow[dataTypeKey] as Type;

            if (columnName != null && type != null)
            {
                WorkflowDataColumn column = new WorkflowDataColumn(columnName, type, columnName, ConvertToStandardMetaType(type));
                columns.Add(column);
            }
        }

        return columns;
    }

    /// <summary>
    /// Gets the row data from a file listing stored on disk.
    /// </summary>
    /// <param name="fileName">The file name storing the table data.</param>
    /// <param name="rowNumber">The row number to return.</param>
    /// <returns>The row data of the requested row number. Returns null if the row does not exists.</returns>
    public static WorkflowDataRow GetRow(string fileName, int rowNumber)
    {
        // This temporary listing and its reader are disposed when this method returns.
        using DataFileListing dataFile = new DataFileListing(fileName);
        dataFile.reader = new WorkflowDataTableReader(fileName);
        // Only real data rows are returned; attribute rows and other row types give null.
        WorkflowDataRow row = dataFile.reader.GetNthRow(rowNumber);
        if (row != null && row.RowType == WorkflowDataRowType.Row)
        {
            return row;
        }

        return null;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        if (this.reader != null)
        {
            this.reader.Dispose();
            this.reader = null;
        }

        if (this.writer != null)
        {
            this.writer.Dispose();
            this.writer = null;
        }
    }

    /// <summary>
    /// Writes a table row as a single row in this data table file.
    /// </summary>
    /// <param name="row">The row to write.</param>
    public void AddData(WorkflowDataRow row)
    {
        this.writer.WriteRow(row);
    }

    /// <summary>
    /// Writes the entire reader as a single row in this data table file.
    /// </summary>
    /// <param name="reader">The reader containing the rows to write.</param>
    public void AddData(IDataReader reader)
    {
        while (reader.Read())
        {
            // The array is sized by the writer's columns; GetValues fills only as many as both
            // sides have.
            object[] values = new object[this.writer.Columns.Count];
            reader.GetValues(values);
            this.writer.WriteRow(values);
        }
    }

    /// <summary>
    /// Writes the entire reader as a single row in this data table file.
    /// </summary>
    /// <param name="reader">The reader containing the rows to write.</param>
    /// <param name="totalRows">The total number of rows from the <para name="reader"/> to write.</param>
    public void AddData(IDataReader reader, int totalRows)
    {
        int currentRow = 0;
        // Read runs before the count check, so one extra row is consumed from the reader once the
        // limit is reached; totalRows of 0 or less writes nothing.
        while (reader.Read() && currentRow < totalRows)
        {
            currentRow++;
            object[] values = new object[this.writer.Columns.Count];
            reader.GetValues(values);
            this.writer.WriteRow(values);
        }
    }

    /// <summary>
    /// Gets the next row from the file without loading the whole file into memory.
    /// </summary>
    /// <returns>Returns null or an instance of a specified workflow data row.</returns>
    public WorkflowDataRow GetNextRow()
    {
        if (this.reader != null)
        {
            return this.reader.GetNextRow();
        }

        return null;
    }

    /// <summary>
    /// Unsigned types and byte are marked by adding the Separator flag to their signed base type;
    /// any unknown type falls back to Text.
    /// </summary>
    private static TokenMetaTypes ConvertToStandardMetaType(Type type)
    {
        if (type == typeof(string))
        {
            return TokenMetaTypes.Text;
        }

        if (type == typeof(bool))
        {
            return TokenMetaTypes.TrueFalse;
        }

        if (type == typeof(int))
        {
            return TokenMetaTypes.Number;
        }

        if (type == typeof(DateTime))
        {
            return TokenMetaTypes.Date;
        }

        if (type == typeof(TimeSpan))
        {
            return TokenMetaTypes.TimeSpan;
        }

        if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
        {
            return TokenMetaTypes.Real;
        }

        if (type == typeof(long))
        {
            return TokenMetaTypes.BigNumber;
        }

        if (type == typeof(short))
        {
            return TokenMetaTypes.SmallNumber;
        }

        if (type == typeof(Guid))
        {
            return TokenMetaTypes.UniqueID;
        }

        if (type == typeof(Uri))
        {
            return TokenMetaTypes.Url;
        }

        if (type == typeof(char))
        {
            return TokenMetaTypes.Character;
        }

        if (type == typeof(byte))
        {
            return TokenMetaTypes.Character | TokenMetaTypes.Separator;
        }

        if (type == typeof(uint))
        {
            return TokenMetaTypes.Number | TokenMetaTypes.Separator;
        }

        if (type == typeof(ulong))
        {
            return TokenMetaTypes.BigNumber | TokenMetaTypes.Separator;
        }

        if (type == typeof(ushort))
        {
            return TokenMetaTypes.SmallNumber | TokenMetaTypes.Separator;
        }

        if (type == typeof(byte[]))
        {
            return TokenMetaTypes.Binary;
        }

        return TokenMetaTypes.Text;
    }
}
