/*
 * Finds one entry by positive ID or by path and can follow a shortcut to its target. It returns a
 * FindEntryTaskResult describing the entry, its parent folder, any requested standard columns and
 * any requested template field values. BeforeOpenConnection adjusts the connection version before
 * the base opens the connection, and OnExecute then does the lookup and builds the result.
 * Entry-not-found ends the run without a result and adds an optional warning, while other errors
 * propagate; the looked-up entry is disposed on exit.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    public sealed class FindEntryTaskModule : ObnevioTaskModuleImpl<FindEntryTaskOptions>
    {
        /// <summary>
        /// These hold plain values (path, server, repository, GUID, ID), not repository handles,
        /// and are copied into the result.
        /// </summary>
        private ObnevioTaskEntry outputEntry;
        private ObnevioTaskEntry parentEntry;

        protected override void BeforeOpenConnection(ConnectionInfo connectionInformation)
        {
            // Tasks saved with the legacy version number 900 are upgraded to the current version.
            if (connectionInformation.Version == LfsoVersion.Lfso90)             {
                connectionInformation.Version = LfsoVersion.RepositoryAccess104;
            }
            // The version is changed before the base call so that the connection opens with the
            // upgraded value.
            base.BeforeOpenConnection(connectionInformation);
        }

        protected override void OnExecute(List<object> results)
        {
            ILFEntry resultEntry = null;
            try
            {
                bool findById = Options.FindById;
                string keyValue = Options.Value;
                bool resolveShortcuts = Options.ResolveShortcuts;

                if (findById)
                {
                    int entryid;
                    // Only positive integers are accepted; for example "15" is looked up, while
                    // "0" or "x" throws FindEntryException.
                    if (Int32.TryParse(keyValue, out entryid) && entryid > 0)
                    {
                        resultEntry = GetEntryById(entryid, false);
                    }
                    else
                    {
                        throw new FindEntryException(string.Format(ActivityWarnings.InvalidEntryId, keyValue));
                    }
                }
                else if (!string.IsNullOrEmpty(keyValue))
                {
                    resultEntry = Database.GetEntryByPath(keyValue);
                }
                else
                {
                    throw new FindEntryException(ActivityWarnings.InvalidEntryPath);
                }

                // A null lookup result adds no result and no warning.
                if (resultEntry != null)
                {
                    if (resolveShortcuts && resultEntry.IsShortcut)
                    {
                        // From here on, resultEntry is the target, so the target is described and
                        // is the entry disposed in finally.
                        resultEntry = ((ILFShortcut)resultEntry).EntryReferenced;
                    }
                    outputEntry = new ObnevioTaskEntry();
                    outputEntry.FullPath = resultEntry.FullPath;
                    outputEntry.Server = Options.Profile.Profile.Server;
                    outputEntry.Repository = Options.Profile.Profile.Repository;
                    outputEntry.EntryGuid = resultEntry.EntryGUID;
                    outputEntry.Id = resultEntry.ID;
                    parentEntry = GetParentFolder(resultEntry);
                    FindEntryTaskResult result = new FindEntryTaskResult();
                    if (Options.ColumnOptions != null && Options.ColumnOptions.Count > 0)
                    {
                        // Requested columns come from a single-entry listing keyed by ID, so row 1
                        // is its only row.
                        LFEntryListingParams paras = Database.CreateEntryListingParams();
                        foreach (int columnValue in Options.ColumnOptions.Columns)
                        {
                            LFColumnType column = (LFColumnType)columnValue;
                            paras.AddStandardColumn(column);
                        }
                        using (LFEntryListing singleListing = Database.GetSingleEntryListing(resultEntry.ID, paras))
                        {
                            foreach (int columnValue in Options.ColumnOptions.Columns)
                            {
                                LFColumnType column = (LFColumnType)columnValue;
                                Object resultData = singleListing.GetDatumByColType(1, column);
                                // Null and DBNull are replaced by the column default, so every
                                // requested column appears in the result in the requested order.
                                if (resultData is System.DBNull || resultData == null)
                                {
                                    resultData = EntryListingColumnsUtil.GetDefaultColumnValue(column);
                                }
                                result.AdditionalColumns.Add(new AdditionalColumnData(column, resultData));
                            }
                        }
                    }
                    if (Options.FieldOptions != null && Options.FieldOptions.Count > 0)                     {
                        // The as-cast yields null for an entry without a template (a shortcut
                        // not resolved), which has no template name and no fields.
                        ILFHasTemplate templateEntry = resultEntry as ILFHasTemplate;
                        // The lookup set holds lowercase names, and these are what
                        // RetrieveFieldData receives.
                        HashSet<string> fields = new HashSet<string>();
                        foreach (FieldNameInformation fieldOption in Options.FieldOptions.Fields)
                        {
                            fields.Add(fieldOption.Field.ToLowerInvariant());
                        }

                        List<RetrieveFieldValueData> fieldData = new List<RetrieveFieldValueData>();
                        String templateName = string.Empty;
                        // Without a template, fieldData stays empty and the template name stays an
                        // empty string.
                        if (templateEntry != null)
                        {
                            using (LFFieldData lffielddata = templateEntry.PreloadFields())
                            {
                                fieldData = RetrieveFieldValueTaskModule.RetrieveFieldData(lffielddata, fields, out templateName);
                            }
                        }
                        result.TemplateName = templateName;

                        // To preserve the EntryListing behavior, we need to dedupe and also retrieve the display value of the field as the typed value as well.
                        var dedupedFields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach ( var fieldOption in Options.FieldOptions.Fields)
                        {
                            // Case-insensitive deduping keeps the first spelling, so "Amount" and
                            // "amount" yield one entry, and FieldName is overwritten with that
                            // spelling.
                            if (dedupedFields.Add(fieldOption.Field))
                            {
                                RetrieveFieldValueData value = RetrieveFieldValueTaskModule.GetFieldData(fieldData, fieldOption.Field);
                                // A field not found on the template is left out rather than added
                                // empty.
                                if (value != null)
                                {
                                    value.FieldName = fieldOption.Field;
                                    result.FieldDatas.Add(value);
                                }
                            }
                        }
                    }

                    result.OutputEntry = outputEntry;
                    result.ParentEntry = parentEntry;
                    results.Add(result);
                }
            }
            catch (Exception e)
            {
                if (LFSOException.IsLFSOException(e))
                {
                    LFSOException lfsoException = new LFSOException(e);
                    switch (lfsoException.ErrorCode)
                    {
                        case (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND:
                            // The default MessagesToLog includes LogEntryNotFound, so the warning
                            // is on unless the option was cleared.
                            if (Options.MessagesToLog.HasFlag(FindEntryMessagesToLog.LogEntryNotFound))
                            {
                                AddWarning(e);
                            }
                            return;
                        default:
                            break;
                    }
                }
                throw;
            }
            finally
            {
                if (resultEntry != null)
                {
                    resultEntry.Dispose();
                }
            }
        }

        /// <summary>
        /// Server and repository are filled in first. If reading the parent throws, the exception
        /// becomes a warning and the partly filled description is returned, so OnExecute still
        /// produces a result.
        /// </summary>
        private ObnevioTaskEntry GetParentFolder(ILFEntry entry)
        {
            ObnevioTaskEntry obnevioEntry = new ObnevioTaskEntry();
            obnevioEntry.Server = Options.Profile.Profile.Server;
            obnevioEntry.Repository = Options.Profile.Profile.Repository;
            try
            {
                ILFFolder parentFolder = entry.ParentFolder;
                obnevioEntry.FullPath = parentFolder.FullPath;
                obnevioEntry.EntryGuid = parentFolder.EntryGUID;
                obnevioEntry.Id = parentFolder.ID;
                return obnevioEntry;
            }
            catch (Exception exception)
            {
                Warnings.Add(exception);
            }
            return obnevioEntry;
        }
    }
}
