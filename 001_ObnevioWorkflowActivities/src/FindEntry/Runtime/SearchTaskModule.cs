/*
 * Runs a repository search for a workflow task, writes each matching entry into an entry listing
 * file, and reports the count and the first entry's details as a SearchTaskResult. OnExecute
 * resolves the output file and builds search options from either the advanced query or the plain
 * query. It then fills one set of listing parameters through ConfigureColumns, ConfigureFields and
 * ConfigureSoringOrder, and the data column collection created by ConfigureColumns must exist
 * before ConfigureFields appends to it. RunSearch walks the result rows and hands each to
 * ProcessResult, which resolves shortcuts through a single-entry listing when asked and captures
 * extra column and field values only for the first entry added.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.ComponentModel.Data;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    public class SearchTaskModule : ObnevioTaskModuleImpl<SearchTaskOptions>
    {
        /// <summary>
        /// Progress object created once with the module and passed to every search this module
        /// instance runs.
        /// </summary>
        private Obnevio.Connection.Lfso.LFSearchProgress progress = new Obnevio.Connection.Lfso.LFSearchProgress();

        /// <summary>
        /// This method retrieves the sorting properties criteria
        /// and adds the sorting options.
        /// </summary>
        public static void ConfigureSoringOrder(Obnevio.Connection.Lfso.LFSearchListingParams parameters, IList<SortingProperty> sortingProperties)
        {
            // Properties are handed to the parameters in list order; a property whose type is
            // neither Column nor Field matches no case and is skipped without error.
            foreach (SortingProperty property in sortingProperties)
            {
                switch (property.PropertyType)
                {
                    case SortingPropertyType.Column:
                        {
                            parameters.AddColumnTypeToSortBy(property.Column, property.SortAscending);
                            break;
                        }
                    case SortingPropertyType.Field:
                        {
                            // Field properties sort by the template field name held in the nested
                            // Field object.
                            parameters.AddTemplateFieldToSortBy(property.Field.Field, property.SortAscending);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds the search, runs it into the listing file and appends one SearchTaskResult to
        /// results at the very end; an exception thrown outside the per-row handling, such as a
        /// failure creating the folder or running the search, leaves results unchanged.
        /// </summary>
        protected override void OnExecute(List<Object> results)
        {
            // Make sure the output directory is created, if not already.
            WFFileInfo fi = new WFFileInfo(Options.WorkflowPath);
            String outputFile;
            // The workflow path is resolved to a local Windows path, which is kept in outputFile
            // for opening the listing; the file reference itself is disposed as soon as the folder
            // exists.
            using (WindowsFileRef wfFileRef = fi.GetWindowsFileReference())
            {
                outputFile = wfFileRef.WindowsPath;

                String path = System.IO.Path.GetDirectoryName( outputFile );
                // GetDirectoryName returns null for a root path such as C:\, and then there is no
                // folder to create.
                if ( path != null &&  !System.IO.Directory.Exists(path) )
                    System.IO.Directory.CreateDirectory(path);
            }

            SearchTaskResult result = new SearchTaskResult();
            // The result records the workflow path as given in the options, not the resolved
            // Windows path held in outputFile.
            result.OutputFile = Options.WorkflowPath;

            var searchOptions = new Obnevio.Connection.Lfso.LFSearchOptions();
            // A non-null QueryParams selects the advanced layout and its query text; Options.Query
            // is used only when QueryParams is null.
            if (Options.QueryParams != null)
            {
                searchOptions.Command = Options.QueryParams.Query;

                if (Options.QueryParams.FuzzySearch)
                {
                    // With UsePercentageOfWord set the fuzzy type is Percentage, otherwise
                    // LetterNumber.
                    searchOptions.FuzzyLevel = Options.QueryParams.UsePercentageOfWord ? Obnevio.Connection.Lfso.LFFuzzyType.Percentage : Obnevio.Connection.Lfso.LFFuzzyType.LetterNumber;
                    // The fuzzy value depends on the chosen type. With Percentage a value of 80
                    // means a percentage of the word; with LetterNumber, 2 means two letters.
                    searchOptions.FuzzyValue = (searchOptions.FuzzyLevel == Obnevio.Connection.Lfso.LFFuzzyType.Percentage) ? Options.QueryParams.FuzzySearchPercentageOfWord
                                                : Options.QueryParams.FuzzySearchNumberOfLetters;
                }
                else
                {
                    searchOptions.FuzzyLevel = Obnevio.Connection.Lfso.LFFuzzyType.None;
                }

                // Only the three listed combinations set a collation; any other value leaves
                // ComparisonCollation as the new LFSearchOptions object holds it.
                switch (Options.QueryParams.CaseAccentSensitivityType)
                {
                    case AdvancedQuery.CaseAccentSensitivity.CaseInsensitiveAccentInsensitive:
                        searchOptions.ComparisonCollation = "CI,AI";
                        break;
                    case AdvancedQuery.CaseAccentSensitivity.CaseInsensitiveAccentSensitive:
                        searchOptions.ComparisonCollation = "CI,AS";
                        break;
                    case AdvancedQuery.CaseAccentSensitivity.CaseSensitiveAccentSensitive:
                        searchOptions.ComparisonCollation = "CS,AS";
                        break;
                }

                searchOptions.EnableStemming = Options.QueryParams.IncludeVariationsOfRoot;
            }
            else
                searchOptions.Command = Options.Query;

            // IncludeShortcuts returns false for every command, so this option is always off;
            // shortcuts are handled per row through the LinkTo column when ResolveShortcuts is
            // set.
            searchOptions.IncludeShortcuts = this.IncludeShortcuts(searchOptions.Command);
            // RowsToReturn is also the cap checked in RunSearch: a positive value such as 5 stops
            // after five rows, while 0 (all rows) or the default -1 sets no cap in that loop.
            searchOptions.ResultCount = Options.RowsToReturn;

            // The listing parameters live until the search and all listing writes that use them
            // have finished.
            using (Obnevio.Connection.Lfso.LFSearchListingParams parameters = Database.CreateSearchListingParams())
            {
                WorkflowDataColumnCollection dataColumnCollection;
                // Order matters: ConfigureColumns creates dataColumnCollection holding the extra
                // columns, ConfigureFields then appends the field columns to that same collection,
                // and only after both is the listing file created with it.
                var columns = ConfigureColumns(parameters, out dataColumnCollection);
                var tokenNames = this.ConfigureFields(parameters, dataColumnCollection);

                ConfigureSoringOrder(parameters, Options.SortOptions.SortPriorityList);

                // The listing is opened for writing at the resolved Windows path with the
                // connection's database and server names, and is disposed before the result is
                // added.
                using (EntryListing listing = EntryListing.CreateForWrite(outputFile
                    , Connection.DatabaseName
                    , Connection.ServerName
                    , null
                    , dataColumnCollection))
                {
                    RunSearch(result, searchOptions, listing, parameters, columns, tokenNames);
                }
            }

            results.Add(result);
        }

        /// <summary>
        /// Adds one template field column per configured field, named by the token name from
        /// ConvertToTokenInfo, and appends a matching typed data column; with no field options the
        /// returned set is empty and nothing is added.
        /// </summary>
        private HashSet<string>
            ConfigureFields(Obnevio.Connection.Lfso.LFSearchListingParams parameters, WorkflowDataColumnCollection dataColumnCollection)
        {
            HashSet<string> tokenNames = new HashSet<string>();
            if (Options.FieldOptions != null && Options.FieldOptions.Count > 0)
            {
                foreach (FieldNameInformation information in Options.FieldOptions.Fields)
                {
                    Type fieldType;
                    TokenMetaFlags metaFlags = TokenMetaFlags.NoFlags;
                    TokenMetaTypes metaType;
                    string displayType;
                    string tokenName;
                    // The token name from this conversion, not information.Field, names both the
                    // search column and the data column.
                    RetrieveFieldValue.UI.FieldsOptions
                        .ConvertToTokenInfo(information, null, out fieldType, out metaFlags, out metaType, out displayType, out tokenName);

                    parameters.AddTemplateFieldColumn(tokenName);
                    tokenNames.Add(tokenName);

                    dataColumnCollection.Add(
                        new WorkflowDataColumn(tokenName,
                            FieldTypeConverter.ToSystemType(information.FieldType), displayType,
                            Obnevio.Workflow.ComponentModel.FieldTypeConverter.ToMetaType(information.FieldType)));
                }
            }

            return tokenNames;
        }

        /// <summary>
        /// Requests the fixed columns that ProcessResult reads directly (Id, Name, Path, Uuid,
        /// EntryType and LinkTo), which stay out of the data column collection; only the
        /// user-chosen extra columns go into that collection and into the returned list.
        /// </summary>
        private List<Obnevio.Connection.Lfso.LFColumnType> ConfigureColumns(Obnevio.Connection.Lfso.LFSearchListingParams parameters, out WorkflowDataColumnCollection dataColumnCollection)
        {
            dataColumnCollection = new WorkflowDataColumnCollection();
            List<Obnevio.Connection.Lfso.LFColumnType> columns = new List<Obnevio.Connection.Lfso.LFColumnType>();

            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Id);
            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Name);
            // Path is requested unless the advanced query asks to exclude it; a plain query, with
            // null QueryParams, always includes it.
            if (Options.QueryParams == null || !Options.QueryParams.ExcludePathColumn)
            {
                parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Path);
            }
            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Uuid);
            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.EntryType);
            // LinkTo is needed only to find a shortcut's target, which ProcessResult does only
            // when ResolveShortcuts is set.
            if (Options.ResolveShortcuts)
            {
                parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.LinkTo);
            }

            if (Options.ColumnOptions != null && Options.ColumnOptions.Count > 0)
            {
                foreach (int i in Options.ColumnOptions.Columns)
                {
                    // Column options are stored as integers and cast straight to LFColumnType.
                    Obnevio.Connection.Lfso.LFColumnType columType = (Obnevio.Connection.Lfso.LFColumnType)i;
                    parameters.AddStandardColumn(columType);
                    dataColumnCollection.Add(EntryListingColumnsUtil.CreateDataColumn(columType));
                    columns.Add(columType);
                }
            }
            return columns;
        }

        /// <summary>
        /// Same fixed and extra columns as the search overload, for the single-entry listing used
        /// when resolving a shortcut; it omits LinkTo and builds no data column collection.
        /// </summary>
        private List<Obnevio.Connection.Lfso.LFColumnType> ConfigureColumns(Obnevio.Connection.Lfso.LFEntryListingParams parameters)
        {
            List<Obnevio.Connection.Lfso.LFColumnType> columns = new List<Obnevio.Connection.Lfso.LFColumnType>();

            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Id);
            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Name);
            if (Options.QueryParams == null || !Options.QueryParams.ExcludePathColumn)
            {
                parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Path);
            }
            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.Uuid);
            parameters.AddStandardColumn(Obnevio.Connection.Lfso.LFColumnType.EntryType);

            if (Options.ColumnOptions != null && Options.ColumnOptions.Count > 0)
            {
                foreach (int i in Options.ColumnOptions.Columns)
                {
                    Obnevio.Connection.Lfso.LFColumnType columType = (Obnevio.Connection.Lfso.LFColumnType)i;
                    parameters.AddStandardColumn(columType);
                    columns.Add(columType);
                }
            }
            return columns;
        }

        /// <summary>
        /// Entry-listing variant of ConfigureFields: it uses the raw field name rather than a
        /// converted token name and keeps names in a list.
        /// </summary>
        private List<String> ConfigureFields(Obnevio.Connection.Lfso.LFEntryListingParams parameters)
        {
            List<String> tokenNames = new List<String>();
            if (Options.FieldOptions != null && Options.FieldOptions.Count > 0)
            {
                foreach (FieldNameInformation information in Options.FieldOptions.Fields)
                {
                    parameters.AddTemplateFieldColumn(information.Field);
                    tokenNames.Add(information.Field);
                }
            }
            return tokenNames;
        }

        /// <summary>
        /// Returns false whatever the command holds.
        /// </summary>
        private bool IncludeShortcuts(string command)
        {
            return false;
        }

        /// <summary>
        /// This method runs the search and adds the retrieved entries to the Entry Listing.
        /// </summary>
        /// <param name="result"> The result of the search </param>
        /// <param name="searchOptions"> The search options </param>
        /// <param name="listing"> The entry listing to add the entries to </param>
        private void RunSearch(SearchTaskResult result, Obnevio.Connection.Lfso.LFSearchOptions searchOptions, EntryListing listing, Obnevio.Connection.Lfso.LFSearchListingParams parameters, 
            IList<Obnevio.Connection.Lfso.LFColumnType> additionalColumns, HashSet<string> fieldNames)
        {
            // The date format is set on the options before they are passed to RunSearchListing.
            searchOptions.SetDateFormatToLocalFormat();
            using (Obnevio.Connection.Lfso.LFSearchResultListing searchResults = Database.RunSearchListing(searchOptions, this.progress, parameters))
            {
                // Result rows are 1-based, so i runs from 1 to RowCount inclusive. Each row counts
                // toward the cap whether or not it was added: with ResultCount 3 and 10 rows, rows
                // 1 to 3 are processed and the loop stops after row 3 even if one of them failed.
                for (int i = 1; i <= searchResults.RowCount; i++)
                {
                    this.ProcessResult(result, listing, searchResults, i, additionalColumns, fieldNames);

                    // break if max results is reached
                    if (searchOptions.ResultCount > 0 && i >= searchOptions.ResultCount)
                        break;
                }

                // Count comes from the listing's own entry count, so rows that ProcessResult
                // skipped are not counted.
                result.Count = listing.EntryCount;
            }
        }

        /// <summary>
        /// This method adds the retrieved entry to the Tokens and Entry Listing.
        /// </summary> 
        /// <param name="result"> The result of the search </param>
        /// <param name="listing"> The entry listing to add the entries to </param>
        /// <param name="searchResults"> Result of the search </param>
        private bool ProcessResult(SearchTaskResult result, EntryListing listing, Obnevio.Connection.Lfso.LFSearchResultListing searchResults, int i, IList<Obnevio.Connection.Lfso.LFColumnType> additionalColumns, HashSet<string> fieldNames)
        {
            // Identity values start as placeholders so the outer catch can attach whatever was
            // read before a failure; entryId stays -1 when the id was never converted.
            int entryId = -1;
            String entryName = null;
            String fullPath = null;
            String guid = null;
            try
            {
                EntryInformation82 firstEntry = null;
                var value = searchResults.GetDatumByColType(i, Obnevio.Connection.Lfso.LFColumnType.Id);
                try
                {
                    // Convert.ToInt32 turns a null datum into 0; a value that cannot be cast ends
                    // the row with a warning and false, while a format or overflow error falls
                    // through to the outer catch.
                    entryId = Convert.ToInt32(value);
                }
                catch (InvalidCastException)
                {
                    this.AddWarning(String.Format("The entryId could not be parsed: {0}", value));
                    return false;
                }
                entryName = searchResults.GetDatumByColTypeAsString(i, Obnevio.Connection.Lfso.LFColumnType.Name);
                fullPath = searchResults.GetDatumByColTypeAsString(i, Obnevio.Connection.Lfso.LFColumnType.Path);
                guid = searchResults.GetDatumByColTypeAsString(i, Obnevio.Connection.Lfso.LFColumnType.Uuid);
                var type = Obnevio.Connection.Lfso.LFEntryType.None;
                try
                {
                    value = searchResults.GetDatumByColType(i, Obnevio.Connection.Lfso.LFColumnType.EntryType);
                    // A null entry type leaves type at None, and so does a failed cast after its
                    // warning, so such rows are added as ordinary entries rather than treated as
                    // shortcuts.
                    if (value != null) type = (Obnevio.Connection.Lfso.LFEntryType)value;
                }
                catch (InvalidCastException)
                {
                    this.AddWarning(String.Format("The entryType could not be parsed: {0}", value));
                }
                //Resolve shortcut if shortcut columns are added.
                if (type == Obnevio.Connection.Lfso.LFEntryType.Shortcut && Options.ResolveShortcuts)
                {
                    // The target id comes from the LinkTo column, which ConfigureColumns adds only
                    // when ResolveShortcuts is set, as this branch also requires.
                    int targetId = (int)searchResults.GetDatumByColType(i, Obnevio.Connection.Lfso.LFColumnType.LinkTo);
                    // A separate entry-listing parameter set is built with the same columns,
                    // fields and sort order, so the target row is requested with the same data as
                    // a search row.
                    Obnevio.Connection.Lfso.LFEntryListingParams parameters = Database.CreateEntryListingParams();
                    this.ConfigureColumns(parameters);
                    this.ConfigureFields(parameters);
                    FindEntriesTaskModule.ConfigureSoringOrder(parameters, Options.SortOptions.SortPriorityList);
                    using (Obnevio.Connection.Lfso.LFEntryListing singleEntryListing = Database.GetSingleEntryListing(targetId, parameters))
                    {
                        // The target listing holds a single row, so its row 1 is written to the
                        // output in place of the shortcut itself.
                        firstEntry = listing.AddEntry(singleEntryListing, 1, additionalColumns, fieldNames);

                        // Extra column and field values are captured only while no first entry has
                        // been recorded, that is for the first row added.
                        if (result.FirstEntry == null)
                        {
                            this.SetAdditionalColumnData(result, i, singleEntryListing, additionalColumns, fieldNames);
                        }
                    }
                }
                else
                {
                    firstEntry = listing.AddEntry(searchResults, i, additionalColumns, fieldNames);
                    if (result.FirstEntry == null)
                    {
                        this.SetAdditionalColumnData(result, i, searchResults, additionalColumns, fieldNames);
                    }
                }

                // Update the session data.

                if (result.FirstEntry == null)
                {
                    // FirstEntry is set after SetAdditionalColumnData, so the null checks above
                    // still see null while the first row is handled.
                    result.FirstEntry = firstEntry;
                }
            }
            catch (Exception ex)
            {
                // Reformat exception and log full exception stack.
                ex.Data["EntryId"] = entryId;
                ex.Data["EntryName"] = entryName;
                ex.Data["EntryPath"] = fullPath;
                ex.Data["EntryGuid"] = guid;
                this.AddWarning(ex);
            }
            // True is returned both for an added row and for one that failed inside the outer try,
            // where the warning carries the entry's id, name, path and guid; only an id that
            // cannot be cast gives false.
            return true;
        }

        /// <summary>
        /// Copies the first entry's extra column values and field values into the result, reading
        /// the given row of whichever listing supplied the entry.
        /// </summary>
        private void SetAdditionalColumnData(SearchTaskResult result, int row, Obnevio.Connection.Lfso.LFEntryListing listing, IList<Obnevio.Connection.Lfso.LFColumnType> additionalColumns, HashSet<string> fieldNames)
        {
            if (additionalColumns != null)
            {
                foreach (Obnevio.Connection.Lfso.LFColumnType column in additionalColumns)
                {
                    object objValue = listing.GetDatumByColType(row, column);
                    // Empty cells, whether DBNull or null, are replaced by the column type's
                    // default, so each extra column always yields a value.
                    if (objValue is DBNull || objValue == null)
                    {
                        objValue = EntryListingColumnsUtil.GetDefaultColumnValue(column);
                    }

                    result.AdditionalColumns.Add(new AdditionalColumnData(column, objValue));
                }
            }

            if (fieldNames != null && Options.FieldOptions != null)
            {
                foreach (FieldNameInformation fieldNameInformation in Options.FieldOptions.Fields)
                {
                    // Only fields present in fieldNames are read; in the search path that set
                    // holds token names from ConvertToTokenInfo, so a field is read only when its
                    // name matches one of them.
                    if (fieldNames.Contains(fieldNameInformation.Field))
                    {
                        object fieldValue = listing.GetDatumByField(row, fieldNameInformation.Field);
                        List<String> data = new List<String>();
                        // ConvertFieldValue fills data with string forms of the value, using the
                        // field type mapped to its LFSO type.
                        RetrieveFieldValueTaskModule.ConvertFieldValue(fieldValue, FieldTypeConverter.ToLfsoType(fieldNameInformation.FieldType), data);
                        RetrieveFieldValueData fieldData = new RetrieveFieldValueData(fieldNameInformation.Field, data.ToArray(), fieldNameInformation.FieldType);
                        fieldData.Data = data.ToArray();

                        result.FieldsData.Add(fieldData);
                    }
                }
            }
        }
    }
}
