using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;

using Obnevio.Workflow.ComponentModel.Data;

namespace Obnevio.Workflow.ComponentModel {
    /// <summary>
    /// Defines a data listing work item.
    /// </summary>
    public class DataListing : WorkflowFileData, IDisposable {
        /// <summary>
        /// A contstant that represents the query command text property name.
        /// </summary>
        public const string QueryCommandTextProperty = "Query";
        /// <summary>
        /// A constant that represents the records affected property name.
        /// </summary>
        public const string RecordsAffectedProperty = "RecordsAffected";
        private WorkflowDataTableWriter writer;
        private WorkflowDataTableReader reader;

        private DataListing(string filename)
            : base(filename, WorkflowFileFlags.Serializable | WorkflowFileFlags.SerializeData) {
            // private constructor
        }

        /// <summary>
        /// Gets additional results set by the SQL Query (DB) activity.
        /// </summary>
        public AdditionalDataResults AdditionalResults {
            get {
                if (writer != null) {
                    return writer.AdditionalResults;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the number of rows written to the repository.
        /// </summary>
        public int WrittenRowCount {
            get {
                if (writer != null) {
                    return writer.RowCount;
                }

                return 0;
            }
        }

        /// <summary>
        /// Gets a value indicating the number of records affected.
        /// </summary>
        /// <returns>Integerr value indicating the number of records affected.</returns>
        public int RecordsAffected {
            get {
                // If the attribute is missing, TryGetValue sets value to null. int.TryParse then
                // fails and the result falls back to 0.
                string value = 0.ToString();
                // The reader is checked first, so a listing with both a reader and a writer
                // reports the values stored in the file it reads.
                if (reader != null) {
                    reader.Attributes.TryGetValue(DataListing.RecordsAffectedProperty, out value);
                } else if (writer != null) {
                    writer.Attributes.TryGetValue(DataListing.RecordsAffectedProperty, out value);
                }

                int result;
                if (!int.TryParse(value, out result)) {
                    result = 0;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets query command text that was used to create the data listing.
        /// </summary>
        public string QueryCommandText {
            get {
                // A missing attribute makes TryGetValue return null, so this property can return
                // null as well as an empty string.
                string value = string.Empty;
                if (reader != null) {
                    reader.Attributes.TryGetValue(DataListing.QueryCommandTextProperty, out value);
                } else if (writer != null) {
                    writer.Attributes.TryGetValue(DataListing.QueryCommandTextProperty, out value);
                }

                return value;
            }
        }

        /// <summary>
        /// Create a reader instance
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>The data listing created.</returns>
        public static DataListing CreateReader(string filename) {
            // Only the reader is set, so WrittenRowCount reports 0 and AdditionalResults is null,
            // and AddData throws because it expects a writer.
            return new DataListing(filename) {
                reader = new WorkflowDataTableReader(filename),
            };
        }

        /// <summary>
        /// Create a writer instance. File will be created immidiately.
        /// </summary>
        /// <param name="filename">The filename of the data listing file to create.</param>
        /// <param name="query">The query.</param>
        /// <param name="recordsAffected">The recordsAffected.</param>
        /// <param name="schema">The schema.</param>
        /// <param name="attributes">The attributes.</param>
        /// <returns>The data listing created.</returns>
        public static DataListing CreateWriter(string filename, string query, int recordsAffected, DataTable schema, Dictionary<string, string> attributes = null) {
            // GetDirectoryName returns null for a root path or a bare file name. In those cases
            // Directory.Exists is false and CreateDirectory throws.
            string dir = Path.GetDirectoryName(filename);
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }

            // The caller's dictionary is modified in place: the query and count keys are added to
            // it, and any values already there are replaced.
            if (attributes == null) {
                attributes = new Dictionary<string, string>();
            }

#pragma warning disable 612, 618
            attributes[DataListing.QueryCommandTextProperty] = query;
            // The invariant culture keeps the stored number parseable by int.TryParse regardless
            // of the server locale.
            attributes[DataListing.RecordsAffectedProperty] = recordsAffected.ToString(CultureInfo.InvariantCulture);
#pragma warning restore 612, 618
            // Only the writer is set, so GetNextRow returns null until the instance is recreated
            // with CreateReader.
            return new DataListing(filename) {
                writer = new WorkflowDataTableWriter(filename, DataListing.CreateColumns(schema), attributes),
            };
        }

        /// <summary>
        /// Creates columns based on the data table schema.
        /// </summary>
        /// <param name="schema">
        ///     The schema.
        /// </param>
        /// <returns>
        /// The workflow data column list created.
        /// </returns>
        public static WorkflowDataColumnCollection CreateColumns(DataTable schema) {
            WorkflowDataColumnCollection schemaColumns = new WorkflowDataColumnCollection();
            string dataTypeColumn = SchemaTableColumn.DataType;
            string nameColumn = SchemaTableColumn.ColumnName;
            foreach (DataRow row in schema.Rows) {
                string columnName = row[nameColumn] as string;
                System.Type columnType = row[dataTypeColumn] as System.Type;
                // Schema rows without a string name or a Type are skipped, so the listing can have
                // fewer columns than the schema.
                if (columnName != null && columnType != null) {
                    WorkflowDataColumn column = new WorkflowDataColumn(columnName, columnType, columnName, Token.ConvertToStandardMetaType(columnType));
                    schemaColumns.Add(column);
                }
            }

            return schemaColumns;
        }

        /// <summary>
        /// Get a data row from a data listing.
        /// </summary>
        /// <param name="fileName">The filename of the data listing to read from.</param>
        /// <param name="rowNumber">The row number to get the workflow data row of (starting at 1)</param>
        /// <returns>The requested row, or null if it does not exist.</returns>
        public static WorkflowDataRow GetRow(string fileName, int rowNumber) {
            // The using block releases the file lock even if reading throws.
            using (DataListing dataListing = new DataListing(fileName)) {
                dataListing.reader = new WorkflowDataTableReader(fileName);
                WorkflowDataRow row = dataListing.reader.GetNthRow(rowNumber);
                // Non-data rows at the requested position are reported as absent in the same way
                // as rows past the end.
                return (row != null && row.RowType == WorkflowDataRowType.DataRow) ? row : null;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the instance and frees the locks on the data listing.
        /// </summary>
        public void Dispose() {
            // Each field is set to null after disposal, so a second call to Dispose does nothing.
            if (reader != null) {
                reader.Dispose();
                reader = null;
            }

            if (writer != null) {
                writer.Dispose();
                writer = null;
            }
        }

        #endregion

        /// <summary>
        /// Call when writing a data reader full of data to the data listing.
        /// </summary>
        /// <param name="reader">The data reader containing data to write to the data listing. The order of columns in this data reader MUST match the schema of the data listing to be valid.</param>
        public void AddData(IDataReader reader) {
            int rows = 0;
            while (reader.Read()) {
                // The array length follows the listing schema and not the reader's FieldCount.
                // GetValues fills only as many items as fit, so extra reader columns are dropped
                // and missing ones stay null.
                object[] items = new object[writer.Columns.Count];
                reader.GetValues(items);
                writer.WriteRow(items);
                rows++;
            }

#pragma warning disable 612, 618
            // This overwrites the recordsAffected value passed to CreateWriter with the number of
            // rows actually written.
            writer.Attributes[DataListing.RecordsAffectedProperty] = Convert.ToString(rows, CultureInfo.InvariantCulture);
#pragma warning restore 612, 618
        }

        /// <summary>
        /// Call when writing a data reader full of data to the data listing, but you are only interested in a limited number of rows (<see paramref="rows"/>).
        /// </summary>
        /// <param name="reader">The data reader containing data to write to the data listing. The order of columns in this data reader MUST match the schema of the data listing to be valid.</param>
        /// <param name="totalRows">The limiting number</param>
        public void AddData(IDataReader reader, int totalRows) {
            int rows = 0;
            // Read() is evaluated before the limit check, so when the limit is reached one extra
            // row is consumed from the reader and discarded. A limit of 0 or less writes no rows.
            while (reader.Read() && rows < totalRows) {
                rows++;
                object[] items = new object[writer.Columns.Count];
                reader.GetValues(items);
                writer.WriteRow(items);
            }

#pragma warning disable 612, 618
            // The stored count is the number of rows written, so it is never more than totalRows.
            // With a limit of 1000 and 1500 source rows it records 1000.
            writer.Attributes[DataListing.RecordsAffectedProperty] = Convert.ToString(rows, CultureInfo.InvariantCulture);
#pragma warning restore 612, 618
        }

        /// <summary>
        /// Gets the next row from the data listing.
        /// </summary>
        /// <returns>The next data row or null if there are no more rows.</returns>
        public WorkflowDataRow GetNextRow() {
            if (reader != null) {
                return reader.GetNextRow();
            }

            return null;
        }
    }
}
