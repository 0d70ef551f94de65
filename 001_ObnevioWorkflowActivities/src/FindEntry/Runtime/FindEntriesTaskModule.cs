/*
 * Finds a starting entry by ID or path, lists the contents of a related folder, and writes the
 * rows that pass a type filter to a listing file at the workflow path, then returns a result with
 * the row count. OnExecute runs the steps in order: SearchEntry resolves the start entry, and the
 * two Configure helpers fill one LFEntryListingParams with columns and matching workflow data
 * columns. ConfigureSoringOrder then adds the sort, SearchChildListing picks the folder and
 * requests its listing, and AddtoEntryListing copies the rows. The params must be complete before
 * SearchChildListing passes them to GetEntryListing. FindEntriesException and entry-not-found
 * errors become warnings instead of failures.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    public class FindEntriesTaskModule : ObnevioTaskModuleImpl<FindEntriesTaskOptions>
    {
        #region Public members
        /// <summary>
        /// Adds each sorting property in list order, as a column sort or a template-field sort
        /// chosen by its PropertyType; an item with any other PropertyType adds nothing.
        /// </summary>
        public static void ConfigureSoringOrder(LFEntryListingParams parameters, IList<SortingProperty> sortingProperties)
        {
            if (sortingProperties != null && sortingProperties.Count > 0)
            {
                foreach (SortingProperty sortProperty in  sortingProperties)
                {
                    switch (sortProperty.PropertyType)
                    {
                        case SortingPropertyType.Column:
                            parameters.AddColumnTypeToSortBy(sortProperty.Column, sortProperty.SortAscending);
                            break;
                        case SortingPropertyType.Field:
                            parameters.AddTemplateFieldToSortBy(sortProperty.Field.Field, sortProperty.SortAscending);
                            break;
                    }
                }
            }
            else
            {
                // A null or empty list falls back to sorting by Name ascending.
                parameters.AddColumnTypeToSortBy(LFColumnType.Name, true);
            }
        }
        #endregion

        #region Private members
        /// <summary>
        /// Row count passed to every GetEntryListing call in SearchChildListing.
        /// </summary>
        private const int RowsToPreload = 1000; 
        #endregion

        protected override void OnExecute(List<object> results)
        {
            try
            {
                String outputFile;
                // Only the Windows path string outlives this block; the file reference is disposed
                // as soon as the path is read.
                using (WindowsFileRef outputFileRef = new WFFileInfo(Options.WorkflowPath).GetWindowsFileReference())
                {
                    outputFile = outputFileRef.WindowsPath;
                }

                // Both handles start as null so the finally block disposes only those that were
                // obtained before a failure.
                ILFEntry searchEntry = null;
                LFEntryListing childListing = null;
                try
                {
                    searchEntry = SearchEntry(Options.Value, Options.FindById, Options.ResolveFindByShortcut);
                    // A null start entry ends the run with no listing file written and no result
                    // added.
                    if (searchEntry == null)
                    {
                        return;
                    }

                    // Configure listing params
                    WorkflowDataColumnCollection additionalWorkflowColumns;
                    LFEntryListingParams childListingQuery = Database.CreateEntryListingParams();
                    // The column step creates additionalWorkflowColumns and the field step appends
                    // to it, so the column step must run first.
                    IList<LFColumnType> additionalColumns = ConfigureListingColumnsPara(Options.ColumnOptions, childListingQuery, out additionalWorkflowColumns);
                    HashSet<String> fieldNames = ConfigureListingFieldPara(Options.FieldOptions, childListingQuery, additionalWorkflowColumns);

                    ConfigureSoringOrder(childListingQuery, Options.SortOptions.SortPriorityList);

                    bool rootFolerCase;
                    // rootFolerCase comes back true only when Siblings is requested for an entry
                    // that has no parent folder.
                    childListing = SearchChildListing(searchEntry, Options.ReturnOption, Options.Value, childListingQuery, out rootFolerCase);

                    int count;
                        
                    using (EntryListing listing = EntryListing.CreateForWrite(outputFile, Connection.DatabaseName, Connection.ServerName, null, additionalWorkflowColumns))
                    {
                        AddtoEntryListing(childListing, additionalColumns, fieldNames, listing, Options.Types, Options.ResolveDocumentShortcuts, Options.ResolveFolderShortcuts);
                        // In that case childListing is null, so no rows were copied, and the root
                        // folder becomes the only entry in the file.
                        if (rootFolerCase)
                        {
                            listing.AddEntry(Database.RootFolder);
                        }
                        count = listing.EntryCount;
                    }
                    FindEntriesTaskResult result = new FindEntriesTaskResult();
                    result.Count = count;
                    // The result reports the workflow path, not the Windows path that was written.
                    result.OutputFile = Options.WorkflowPath;
                    results.Add(result);
                }
                finally
                {
                    if (searchEntry != null)
                    {
                        searchEntry.Dispose();
                    }
                    if (childListing != null)
                    {
                        childListing.Dispose();
                    }
                }
            }
            catch (FindEntriesException e)
            {
                // These come from SearchEntry (bad ID, empty path, start entry not found); no
                // result is added.
                AddWarning(e);
            }
            catch (Exception e)
            {
                // Other repository errors coded entry-not-found also become warnings; any other
                // exception is rethrown with its stack intact.
                if (LFSOException.IsLFSOException(e))
                {
                    LFSOException lfsoException = new LFSOException(e);
                    switch (lfsoException.ErrorCode)
                    {
                        case (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND:
                            AddWarning(e);
                            return;
                        default:
                            break;
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Adds eight default columns, several of which AddtoEntryListing reads per row: entry
        /// type, link type and link target drive the filter and shortcut resolution, and ID and
        /// path feed its warnings. Each user-chosen column is then added to the query, returned,
        /// and paired with a workflow data column; the defaults get neither.
        /// </summary>
        private static IList<LFColumnType> ConfigureListingColumnsPara(AdditionalColumnOptions columnOptions, LFEntryListingParams listingOptions,
            out WorkflowDataColumnCollection additionalColumns)
        {
            List<LFColumnType> columns = new List<LFColumnType>();
            additionalColumns = new WorkflowDataColumnCollection();

            // Add the default columns to the query
            listingOptions.AddStandardColumn(LFColumnType.Name);
            listingOptions.AddStandardColumn(LFColumnType.Id);
            listingOptions.AddStandardColumn(LFColumnType.Owner);
            listingOptions.AddStandardColumn(LFColumnType.Path);
            listingOptions.AddStandardColumn(LFColumnType.CreatorSID);
            listingOptions.AddStandardColumn(LFColumnType.EntryType);
            listingOptions.AddStandardColumn(LFColumnType.LinkTo);
            listingOptions.AddStandardColumn(LFColumnType.LinkType);

            if (columnOptions != null && columnOptions.Count > 0)
            {
                foreach (var column in from columnValue in columnOptions.Columns
                                    select (LFColumnType)columnValue)
                {
                    columns.Add(column);
                    listingOptions.AddStandardColumn(column);
                    additionalColumns.Add(EntryListingColumnsUtil.CreateDataColumn(column));
                }
            }
            return columns;
        }

        /// <summary>
        /// For each selected field, ConvertToTokenInfo yields a token reference that becomes the
        /// template field column name, an entry in the returned set, and the name of a new workflow
        /// column typed from the field type. Query and output columns therefore match by name, and
        /// the set drops duplicate names.
        /// </summary>
        private static HashSet<String> ConfigureListingFieldPara(FieldsOptions fieldOptions, LFEntryListingParams listingOptions, WorkflowDataColumnCollection fieldColumns)
        {
            HashSet<String> result = new HashSet<string>();

            if (fieldOptions != null && fieldOptions.Count > 0)
            {
                foreach(var option in fieldOptions.Fields)
                {
                    Type dataType;
                    TokenMetaFlags convertFlags;
                    TokenMetaTypes type;
                    String token;
                    String tokenRef;
                    FieldsOptions.ConvertToTokenInfo(option, null, out dataType, out convertFlags, out type, out token, out tokenRef);

                    listingOptions.AddTemplateFieldColumn(tokenRef);
                    result.Add(tokenRef);
                    fieldColumns.Add(new WorkflowDataColumn(tokenRef, FieldTypeConverter.ToSystemType(option.FieldType), token, FieldTypeConverter.ToMetaType(option.FieldType)));
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the start entry and turns bad input or a missing entry into FindEntriesException,
        /// which OnExecute logs as a warning; other errors propagate. With findById, "42" looks up
        /// ID 42, while "0", "-3" or "abc" are rejected before any lookup. Without findById, any
        /// non-empty string is used as a path.
        /// </summary>
        private ILFEntry SearchEntry(String keyValue, bool findById, bool resolveFindByShortcut)
        {
            ILFEntry searchEntry;

            if (findById)
            {
                int searchId;
                if (Int32.TryParse(keyValue, out searchId) && searchId > 0)
                {
                    try
                    {
                        searchEntry = GetEntryById(searchId, false);
                    }
                    catch (Exception e)
                    {
                        if (LFSOException.IsLFSOException(e))
                        {
                            LFSOException lfsoException = new LFSOException(e);
                            switch (lfsoException.ErrorCode)
                            {
                                case (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND:
                                    // The original repository exception is kept as the inner
                                    // exception.
                                    throw new FindEntriesException(WER.FormatErrorMessage(WFErr.EntryWithIdNotFound, searchId), e);
                                default:
                                    break;
                            }
                        }
                        throw;
                    }
                }
                else
                {
                    throw new FindEntriesException(string.Format(ActivityWarnings.InvalidEntryId, keyValue));
                }
            }
            else if (!string.IsNullOrEmpty(keyValue))
            {
                try
                {
                    searchEntry = Database.GetEntryByPath(keyValue);
                }
                catch (Exception e)
                {
                    if (LFSOException.IsLFSOException(e))
                    {
                        LFSOException lfsoException = new LFSOException(e);
                        switch(lfsoException.ErrorCode)
                        {
                            case (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND:
                                throw new FindEntriesException(WER.FormatErrorMessage(WFErr.EntryWithNameNotFound, keyValue), e);
                            default:
                                break;
                        }
                    }
                    throw;
                }
            }
            else
            {
                throw new FindEntriesException(ActivityWarnings.InvalidEntryPath);
            }

            // When resolution is on, a shortcut is replaced by its target, so the target's folder
            // or parent is listed.
            if (resolveFindByShortcut && searchEntry.EntryType == LFEntryType.Shortcut)
            {
                searchEntry = ((ILFShortcut)searchEntry).EntryReferenced;
            }

            return searchEntry;
        }

        /// <summary>
        /// Picks the folder to list: the parent for the Siblings option, the containing folder for a
        /// document, or the folder or volume itself; any other entry type yields no listing.
        /// </summary>
        private LFEntryListing SearchChildListing(ILFEntry entry, FindEntriesReturnOptions returnOption, String keyValue, LFEntryListingParams childListingOptions, out bool rootFolderCase)
        {
            LFEntryListing childListing = null;
            rootFolderCase = false;
            // Siblings is tested before the entry type, so it applies to documents, folders and
            // shortcuts alike.
            if (returnOption == FindEntriesReturnOptions.Siblings)     
            {
                ILFFolder parentF = entry.ParentFolder;
                if (parentF != null)
                {
                    childListing = parentF.GetEntryListing(childListingOptions, RowsToPreload);
                }
                else
                {
                    rootFolderCase = true;
                }

            }
            else if (entry.EntryType == LFEntryType.Document)       // find entry returns a document
            {
                // A document has no children, so Children falls back to listing the document's
                // containing folder and records a tracking message.
                if (returnOption == FindEntriesReturnOptions.Children)
                {
                    AddMessage(WER.FormatTrackingMessage(WFErr.EntryTypeMismatch, keyValue));
                }
                ILFFolder parentF = entry.ParentFolder;
                childListing = parentF.GetEntryListing(childListingOptions, RowsToPreload);
                parentF.Dispose();
            }
            else if (entry.EntryType == LFEntryType.Folder || entry.EntryType == LFEntryType.Volume)                // find entry returns a folder
            {
                // The entry itself is not disposed here; OnExecute disposes searchEntry.
                ILFFolder resultF = (ILFFolder)entry;
                childListing = resultF.GetEntryListing(childListingOptions, RowsToPreload);
            }
            // Null means no rows; OnExecute still writes a listing file and adds a result.
            return childListing;
        }

        /// <summary>
        /// Walks the rows from 1 to RowCount. Documents are kept by the Documents flag, folders and
        /// volumes by the Folders flag, and shortcuts by the flag for their target type. A kept
        /// shortcut with resolution on is replaced by its target fetched by ID; otherwise the row
        /// is copied with the extra columns and fields. A row that throws is skipped with a
        /// warning, and the loop goes on.
        /// </summary>
        private void AddtoEntryListing(LFEntryListing childListing, IList<LFColumnType> additionalColumns, HashSet<String> fieldNames, EntryListing listing, FindEntriesTypeOptions entryTypes, bool resolveDocumentShortcuts, bool resolveFolderShortcuts)
        {
            if (childListing == null)
            {
                return;
            }
            for (int row = 1; row <= childListing.RowCount; row++)
            {
                LFEntryType entryType = (LFEntryType)childListing.GetDatumByColType(row, LFColumnType.EntryType);
                try
                {
                    if (entryType == LFEntryType.Document)
                    {
                        // The flags are tested bitwise, so entryTypes can combine options such as
                        // Documents | Folders.
                        if ((entryTypes & FindEntriesTypeOptions.Documents) == FindEntriesTypeOptions.Documents)
                        {
                            listing.AddEntry(childListing, row, additionalColumns, fieldNames);
                        }
                    }
                    else if (entryType == LFEntryType.Folder || entryType == LFEntryType.Volume)
                    {
                        if ((entryTypes & FindEntriesTypeOptions.Folders) == FindEntriesTypeOptions.Folders)
                        {
                            listing.AddEntry(childListing, row, additionalColumns, fieldNames);
                        }
                    }
                    else if (entryType == LFEntryType.Shortcut)
                    {
                        LFEntryType referenceType = (LFEntryType)childListing.GetDatumByColType(row, LFColumnType.LinkType);
                        // A shortcut whose target is neither a document nor a folder, or whose
                        // flag is off, is skipped without a warning.
                        if (referenceType == LFEntryType.Document && (entryTypes & FindEntriesTypeOptions.DocumentsShortcuts) == FindEntriesTypeOptions.DocumentsShortcuts)
                        {
                            if (resolveDocumentShortcuts)
                            {
                                int referenceId = (int)childListing.GetDatumByColType(row, LFColumnType.LinkTo);
                                // The target is written from the entry object, without the extra
                                // columns and field names that row copies pass.
                                using (ILFEntry referencedEntry = Database.GetEntryById(referenceId))
                                {
                                    listing.AddEntry(referencedEntry);
                                }
                            }
                            else
                            {
                                listing.AddEntry(childListing, row, additionalColumns, fieldNames);
                            }
                        }
                        else if (referenceType == LFEntryType.Folder && (entryTypes & FindEntriesTypeOptions.FoldersShortcuts) == FindEntriesTypeOptions.FoldersShortcuts)
                        {
                            if (resolveFolderShortcuts)
                            {
                                int referenceId = (int)childListing.GetDatumByColType(row, LFColumnType.LinkTo);
                                using (ILFEntry referencedEntry = Database.GetEntryById(referenceId))
                                {
                                    listing.AddEntry(referencedEntry);
                                }
                            }
                            else
                            {
                                listing.AddEntry(childListing, row, additionalColumns, fieldNames);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // ID and path are read from the failing row to tag the exception data, and the
                    // warning shows the entry name taken from the path.
                    String entryId = childListing.GetDatumByColTypeAsString(row, LFColumnType.Id);
                    String fullPath = childListing.GetDatumByColTypeAsString(row, LFColumnType.Path);
                    e.Data["Id"] = entryId;
                    e.Data["FullPath"] = fullPath;
                    Warnings.Add(WER.FormatTrackingMessage(WER.lf_TaskSkippedEntryWithInvalidDefinition, entryId, Obnevio.RepositoryAccess.EntryPath.ExtractName(fullPath)));
                    WfLog.HandleActivityWarning(e);
                }
            }
        }
	}
}
