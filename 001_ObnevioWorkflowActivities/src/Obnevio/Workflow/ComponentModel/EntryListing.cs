using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;

using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Collection entry ids for a premade collection.
    /// </summary>
    public class EntryListing : WorkflowFileData, IDisposable
    {
        #region Members
        /// <summary>
        /// The column names below are the keys CreateEntry reads rows by, so renaming one breaks
        /// reading of every CSV file already written.
        /// </summary>
        public const string EntryIdColumn = "Id";
        public const string EntryFullPathColumn = "FullPath";
        public const string TypeColumn = "Type";
        public const string GuidColumn = "GUID";
        public const string ServerProperty = "Server";
        public const string RepositoryProperty = "Repository";
        public const string PropertyNameFormat = "EntryListing{0}";

        /// <summary>
        /// Eight fixed slots named EntryListing0 to EntryListing7; GetEntryProperty and
        /// GetEntryPropertyName reject any index outside 0 to 7 to match.
        /// </summary>
        public static DependencyProperty EntryListing0Property;

        public static DependencyProperty EntryListing1Property;

        public static DependencyProperty EntryListing2Property;

        public static DependencyProperty EntryListing3Property;

        public static DependencyProperty EntryListing4Property;

        public static DependencyProperty EntryListing5Property;

        public static DependencyProperty EntryListing6Property;

        public static DependencyProperty EntryListing7Property;

        private WorkflowDataTableWriter writer;
        private WorkflowDataTableReader reader;
        #endregion

        #region Constructor
        /// <summary>
        /// Construct an <c>EntryListing</c> from the given CSV file.
        /// </summary>
        /// <param name="filename">The file name of the CSV file to read from.</param>
        private EntryListing(string filename)
            :
            base(filename, WorkflowFileFlags.ReadOnly | WorkflowFileFlags.CSVFormat | WorkflowFileFlags.FileMustExist)
        {
        }

        static EntryListing()
        {
            // The counter is post-incremented in the same order as the fields, so
            // EntryListing0Property gets "EntryListing0" and EntryListing7Property gets
            // "EntryListing7"; reordering these lines would mismatch names and fields.
            int i = 0;
            EntryListing.EntryListing0Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing1Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing2Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing3Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing4Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing5Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing6Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
            EntryListing.EntryListing7Property = DependencyProperty.RegisterAttached(String.Format(PropertyNameFormat, i++), typeof(WorkflowFileData), typeof(EntryListing));
        }
        #endregion

        #region Public Properties
        /// <summary>
        ///  Gets the number of Entries.
        /// </summary>
        /// <returns>The count of written Entries or 0 if the listing is not being written.</returns>
        public int EntryCount
        {
            get
            {
                // Only a listing opened for writing counts rows; a listing opened for reading
                // always reports 0.
                if (writer != null)
                {
                    return this.writer.RowCount;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the Repository for the Entries.
        /// </summary>
        /// <returns>The Repository of the Entries.</returns>
        public string Repository
        {
            get
            {
                // When the attribute is absent, TryGetValue sets the out value to null, so callers
                // may get null rather than the empty string.
                string value = string.Empty;
                // The reader is checked first, so a listing that had both would report the file's
                // attributes, not the ones passed to CreateForWrite.
                if (this.reader != null)
                {
                    this.reader.Attributes.TryGetValue(RepositoryProperty, out value);
                }
                else if (this.writer != null)
                {
                    this.writer.Attributes.TryGetValue(RepositoryProperty, out value);
                }
                return value;
            }
        }

        /// <summary>
        /// Gets the Server for the Entries.
        /// </summary>
        /// <returns>The Server of the Entries.</returns>
        public string Server
        {
            get
            {
                string value = string.Empty;
                if (this.reader != null)
                {
                    this.reader.Attributes.TryGetValue(ServerProperty, out value);
                }
                else if (this.writer != null)
                {
                    this.writer.Attributes.TryGetValue(ServerProperty, out value);
                }
                return value;
            }
        }

        /// <summary>
        /// Gets the <c>DependencyProperty</c> for the Nth Entry
        /// </summary>
        /// <param name="index">[in] The index of the Entry.</param>
        /// <returns>The <c>DependencyProperty</c> for the Entry.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the index is negative or not less than 8.
        /// </exception>
        public static DependencyProperty GetEntryProperty(int index)
        {
            if (index < 0 || index >= 8)
            {
                throw WER.NewArgumentOutOfRangeException("index", index);
            }

            // FromName looks the name up among the properties registered by the static
            // constructor, so the index limit here must stay in step with the number registered
            // there.
            return DependencyProperty.FromName(EntryListing.GetEntryPropertyName(index), typeof(EntryListing));
        }

        /// <summary>
        /// Returns the name of the given Entry <c>DependencyProperty</c>.
        /// </summary>
        /// <param name="index">[in] The index of an Entry.</param>
        /// <returns>
        /// The name of the <c>DependencyProperty</c> for the Entry at the given index.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when the index is negative or not less than 8.
        /// </exception>
        public static string GetEntryPropertyName(int index)
        {
            if (index < 0 || index >= 8)
            {
                throw WER.NewArgumentOutOfRangeException("index", index);
            }

            return String.Format(PropertyNameFormat, index);
        }

        /// <summary>
        /// Determines if the given property name is the name of
        /// an <c>EntryListingProperty</c> type <c>DependencyProperty</c>.
        /// </summary>
        /// <param name="property">[in] The name of a property.</param>
        /// <returns>
        /// True if the given name is the name of an Entry property,
        /// otherwise false.
        /// </returns>
        public static bool IsEntryProperty(string property)
        {
            // Any name registered on EntryListing passes, and a null result from the lookup yields
            // false.
            return (DependencyProperty.FromName(property, typeof(EntryListing)) != null);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Create an Entry information list from the given CSV file.
        /// </summary>
        /// <param name="filename">[in] The file to read the Entry Information from.</param>
        public static EntryListing CreateForRead(string filename)
        {
            // The constructor passes FileMustExist and ReadOnly to the base, so this fails for a
            // missing file.
            EntryListing list = new EntryListing(filename);


            list.reader = new WorkflowDataTableReader(filename);

            return list;
        }

        /// <summary>
        /// Create an Entry information list to the given CSV file.
        /// </summary>
        /// <param name="filename">The file to write to.</param>
        /// <param name="repository">The Repository of the Entries.</param>
        /// <param name="server">The Server to which the Entries belong.</param>
        /// <param name="attributes">The list of additional attributes.</param>
        public static EntryListing CreateForWrite(string filename, string repository, string server, Dictionary<string,string> attributes)
        {
            return CreateForWrite(filename, repository, server, attributes, null);
        }

        /// <summary>
        /// Create an Entry information list to the given CSV file.
        /// </summary>
        /// <param name="filename">The file to write to.</param>
        /// <param name="repository">The Repository of the Entries.</param>
        /// <param name="server">The Server to which the Entries belong.</param>
        /// <param name="attributes">The list of additional attributes.</param>
        /// <param name="additionalColumns">Columns written after the standard columns.</param>
        public static EntryListing CreateForWrite(string filename, string repository, string server, Dictionary<string,string> attributes, WorkflowDataColumnCollection additionalColumns)
        {
            string directory = Path.GetDirectoryName(filename);

            // The folder is created before the writer opens the file, so a listing can target a
            // directory that does not exist yet.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The caller's dictionary is changed in place: the Repository and Server keys are
            // overwritten with the given values.
            if (attributes == null)
            {
                attributes = new Dictionary<string,string>();
            }

            attributes[RepositoryProperty] = repository;
            attributes[ServerProperty] = server;

            EntryListing list = new EntryListing(filename);
            // The standard columns come first and the additional ones after, so WriteRow callers
            // must supply values in that order: Id, FullPath, GUID, Type, then the extras.
            WorkflowDataColumnCollection stdColumns = CreateColumns(null);
            if (additionalColumns != null)
            {
                stdColumns.AddRange(additionalColumns);
            }
            list.writer = new  WorkflowDataTableWriter(filename, stdColumns,attributes);
 
            return list;
        }

        /// <summary>
        /// Returns information about the predefined columns that will
        /// be created when calling some of the Create and CreateForWrite methods. If
        /// a culture info is not specified, the current thread's UICulture will be used.
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <returns>Returns a WorkflowDataColumnCollection containing descriptions for the columns
        /// that will be created when using CreateForAppend, Create, and possibly CreateForWrite.</returns>
        public static WorkflowDataColumnCollection CreateColumns(System.Globalization.CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                // A null culture means the column captions follow the current UI language, so
                // captions can differ between machines while the column names stay fixed.
                cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
            }

            WorkflowDataColumnCollection columns = new WorkflowDataColumnCollection();
           
            // don't make this a unique column since some collections allow duplicates... 
            columns.Add(EntryIdColumn, typeof(int),
                Resources.ResourceManager.GetString("EntryListing_IdToken", cultureInfo), 
                TokenMetaTypes.NumberType | TokenMetaTypes.AssignType | TokenMetaTypes.DecisionType | TokenMetaTypes.LoopType | TokenMetaTypes.RequiredToken);

            columns.Add(EntryFullPathColumn, typeof(string),
                Resources.ResourceManager.GetString("EntryListing_FullPathToken", cultureInfo), 
                TokenMetaTypes.StringType | TokenMetaTypes.AssignType);

            columns.Add(GuidColumn, typeof(Guid),
                Resources.ResourceManager.GetString("EntryListing_GuidToken", cultureInfo), 
                TokenMetaTypes.GuidType | TokenMetaTypes.AssignType);

            columns.Add(TypeColumn, typeof(string),
                Resources.ResourceManager.GetString("EntryListing_TypeToken", cultureInfo), 
                TokenMetaTypes.StringType | TokenMetaTypes.AssignType);

            return columns;
        }

        /// <summary>
        /// Retrieves information about the entry at the given row of the listing.
        /// </summary>
        /// <param name="fileName">[in] The CSV file to read from.</param>
        /// <param name="currentIteration">[in] The index of the row to read.</param>
        public static EntryInformation82 GetEntry(string fileName, int currentIteration)
        {
            using (EntryListing temp = new EntryListing(fileName))
            {
                temp.reader = new WorkflowDataTableReader(fileName);

                // A row that is not a data row is treated like a missing row and yields null.
                WorkflowDataRow row = temp.reader.GetNthRow(currentIteration);
                if (row != null && row.RowType == WorkflowDataRowType.Datum)
                {
                    return temp.CreateEntry(row);
                }
                return null;
            }
        }

        /// <summary>
        /// Retrieves information about the entries in the listing.
        /// </summary>
        /// <param name="fileName">[in] The CSV file to read from.</param>
        public static EntryInformationCollection GetEntries(string fileName)
        {
            EntryInformationCollection entries = new EntryInformationCollection();

            using (EntryListing temp = new EntryListing(fileName))
            {
                temp.reader = new WorkflowDataTableReader(fileName);

                WorkflowDataRow row;
                // Reading stops at the first row that is not a data row, so any data rows after it
                // are never returned.
                while ((row = temp.reader.GetNextRow()) != null && row.RowType == WorkflowDataRowType.Datum)
                {
                    entries.Add(temp.CreateEntry(row));
                }
            }

            return entries;
        }

        public void Dispose()
        {
            // Each handle is set to null after disposing, so a second Dispose call does nothing
            // and EntryCount falls back to 0.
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

            GC.SuppressFinalize(this);
        }

        public EntryInformation82 AddEntry(ILFEntry entry)
        {
            if (this.writer != null)
            {
                this.writer.WriteRow(entry.ID, entry.FullPath, entry.EntryGUID, entry.EntryType.ToString());
            }

            // The entry information is returned even when nothing was written, which is the case
            // for a listing opened for reading.
            return new EntryInformation82(entry.FullPath, entry.ID, this.Repository, this.Server, new Guid(entry.EntryGUID));
        }

        public EntryInformation82 AddEntry(LFEntryListing listing, int row, IEnumerable<LFColumnType> additionalColumnsToAdd, HashSet<string> fieldsNameToAdd = null)
        {
            int entryId = (int)listing.GetDatumByColType(row, LFColumnType.Id);
            string entryGuid = listing.GetDatumByColTypeAsString(row, LFColumnType.Uuid);
            string entryParentPath = listing.GetDatumByColTypeAsString(row, LFColumnType.Path);
            string entryName = listing.GetDatumByColTypeAsString(row, LFColumnType.Name);
            // The separator is added only when the parent path lacks one; for example, parent
            // "\\A\\" and name "B" give "\\A\\B", and parent "\\A" gives the same result.
            string entryFullPath = entryParentPath;
            if (entryFullPath.EndsWith("\\"))
            {
                entryFullPath += entryName;
            }
            else
            {
                entryFullPath = String.Format("{0}\\{1}", entryParentPath, entryName);
            }
            LFEntryType entryType = (LFEntryType)listing.GetDatumByColType(row, LFColumnType.EntryType);
            if (this.writer != null)
            {
                List<Object> rowValues = new List<object>()
                {
                    entryId,
                    entryFullPath,
                    entryGuid,
                    entryType.ToString()
                };
                // Extra values are appended in the enumeration order of the arguments, which must
                // match the order of the additional columns given to CreateForWrite.
                if (additionalColumnsToAdd != null)
                {
                    foreach (LFColumnType columnType in additionalColumnsToAdd)
                    {
                        object columnValue = listing.GetDatumByColType(row, columnType);
                        // A missing value is replaced by the type's default so the CSV row keeps
                        // one cell per column.
                        if (columnValue is DBNull || columnValue == null)
                        {
                            columnValue = EntryListingColumnsUtil.GetDefaultColumnValue(columnType);
                        }
                        rowValues.Add(columnValue);
                    }
                }
                if (fieldsNameToAdd != null)
                {
                    foreach (string fieldName in fieldsNameToAdd)
                    {
                        object fieldValue = listing.GetDatumByField(row, fieldName);
                        rowValues.Add(fieldValue);
                    }
                }
                this.writer.WriteRow(rowValues.ToArray());
            }

            return new EntryInformation82(entryFullPath, entryId, this.Repository, this.Server, new Guid(entryGuid));
        }

        public EntryInformation82 AddEntry(int entryId, string fullPath, string entryGUID, LFEntryType entryType)
        {
            if (this.writer != null)
            {
                this.writer.WriteRow(entryId, fullPath, entryGUID, entryType.ToString());
            }

            return new EntryInformation82(fullPath, entryId, this.Repository, this.Server, new Guid(entryGUID));
        }

        public EntryInformation82 GetNextEntry()
        {
            if (this.reader != null)
            {
                
                WorkflowDataRow row = this.reader.GetNextRow();
                if (row != null && row.RowType == WorkflowDataRowType.Datum)
                {
                    return CreateEntry(row);
                }
            }

            return null;
        }
        #endregion

        #region Helpers
        private EntryInformation82 CreateEntry(WorkflowDataRow row)
        {
            // The extended entry is built from the whole row, so it can carry the additional
            // columns along with the fields set below.
            EntryInformation82 entry = new EntryInformation82.ExtendedEntryInformation82(row);
            // These casts assume the reader has typed the cells as CreateColumns declares: string,
            // int and Guid.
            entry.FullPath = (string)row[EntryFullPathColumn];
            entry.Id = (int)row[EntryIdColumn];
            entry.Guid = (Guid)row[GuidColumn];
            entry.Repository = this.Repository;
            entry.Server =  this.Server;
            return entry;
        }

        #endregion
    }
}
