/*
 * Applies one records-management action at run time to each repository entry listed in the task
 * options. OnExecute loads each entry by id, follows a shortcut to its target and dispatches by
 * entry type to the document, folder or series handler, each of which switches on the configured
 * action. Conditions that keep an action from applying, such as an ineligible entry or an
 * unparsable date, become warnings instead of exceptions. Adding and removing holds go through
 * PerformAddHoldAction and PerformDeleteFreezeAction, which all three entry types share.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.RepositoryAccess.Records;
using Obnevio.RepositoryAccess;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.RecordsManagement.RunTime
{
    /// <summary>
    /// The Records Management Task module
    /// </summary>
    public class RecordsManagementTaskModule : ObnevioTaskModuleImpl<RecordsManagementTaskOptions>
    {
        /// <summary>
        /// The records are the repository access library's entries: a COM-library connection is raised to it, as
        /// Version Control raises its connection.
        /// </summary>
        protected override void BeforeOpenConnection(ConnectionInfo connectionInformation)
        {
            // A request for version Lfso90 is raised to RepositoryAccess104 before the base opens
            // the connection; any other version passes through unchanged.
            if (connectionInformation.Version == LfsoVersion.Lfso90)
            {
                connectionInformation.Version = LfsoVersion.RepositoryAccess104;
            }
            base.BeforeOpenConnection(connectionInformation);
        }


        /// <inheritdoc />
        protected override void OnExecute(List<Object> results)
        {
            // With no action configured, the task finishes without loading any entry, even when
            // the entry list is empty.
            if (Options.Options.Action == RecordsManagementAction.None)
            {
                return;
            }

            // Reached only when an action is set; an empty entry list is then an error instead of
            // a silent no-op.
            if (Options.Entries.Count == 0)
            {
                throw WER.NewInvalidOperationException(WFErr.EntryNotFound);
            }

            // Entries are processed in list order, and there is no catch, so an exception from one
            // entry ends the loop and later entries are not touched.
            foreach (ObnevioTaskEntry entry in Options.Entries)
            {
                ILFEntry lfEntry = null;
                try
                {
                    // Fetched inside the try so the finally block disposes whatever entry was
                    // obtained, even when a handler throws.
                    lfEntry = Database.GetEntryById(entry.Id);
                    if (lfEntry.IsShortcut)
                    {
                        // The shortcut object is disposed as soon as its target is obtained; from
                        // here lfEntry is the target, which the finally block disposes.
                        ILFEntry lfEntryShortcut = lfEntry;
                        lfEntry = ((ILFShortcut)lfEntry).EntryReferenced;
                        lfEntryShortcut.Dispose();
                    }
                    LFEntryType type = lfEntry.EntryType;
                    // Entry types other than document, folder and series match no case, so they
                    // are skipped without a warning.
                    switch (type)
                    {
                        case LFEntryType.Document:
                            // Handlers receive both the entry, used for holds, and the typed
                            // backing object, used for record properties.
                            DocumentInfo docInfo = ((IBackingObject)lfEntry).BackingObject as DocumentInfo;
                            HandleRecordOptions(lfEntry, docInfo, Options);
                            break;
                        case LFEntryType.Folder:
                            FolderInfo _folderInfo = ((IBackingObject)lfEntry).BackingObject as FolderInfo;
                            HandleRecordFolderOptions(lfEntry, _folderInfo, Options);
                            break;
                        case LFEntryType.Series:
                            RecordSeriesInfo _recordSeriesInfo = ((IBackingObject)lfEntry).BackingObject as RecordSeriesInfo;
                            HandleRecordSeriesOptions(lfEntry, _recordSeriesInfo, Options);
                            break;
                    }
                }
                finally
                {
                    if (lfEntry != null)
                    {
                        lfEntry.Dispose();                       
                    }
                }
            }

        }

        /// <summary>
        /// Freeze actions apply to any document. Cutoff and UnCutoff check record state only when
        /// the document is already a record. Every other action first turns the document into a
        /// record and then edits its record properties.
        /// </summary>
        private void HandleRecordOptions(ILFEntry entry, DocumentInfo docInfo, RecordsManagementTaskOptions options)
        {
            switch (options.Options.Action)
            {
                case RecordsManagementAction.AddFreeze:
                    {
                        // Holds are placed regardless of whether the document is a record.
                        PerformAddHoldAction(entry, options.Options.FreezeOptions.AddFreezeOptions);
                    }
                    break;
                case RecordsManagementAction.DeleteFreeze:
                    {
                        PerformDeleteFreezeAction(entry, options.Options.FreezeOptions.RemoveFreezeOptions, docInfo.Name);
                    }
                    break;

                case RecordsManagementAction.Cutoff:
                    {
                        // Fetched before the IsRecord test, but its values are consulted only when
                        // the document is a record.
                        RecordProperties recordProperties = docInfo.GetRecordProperties();
                        // A record is cut off only when it is not yet cut off and is eligible, and
                        // each blocking condition adds a warning naming the document; a document
                        // that is not a record is cut off without these checks.
                        if (docInfo.IsRecord)
                        {
                            if (!recordProperties.IsCutoff)
                            {
                                if (recordProperties.IsEligibleForCutoff)
                                {
                                    docInfo.Cutoff();
                                }
                                else
                                {
                                    AddWarning(String.Format(ActivityWarnings.RecordsManagement_Cutoff_Ineligible, docInfo.Name));
                                }
                            }
                            else
                            {
                                AddWarning(String.Format(ActivityWarnings.RecordsManagement_Cutoff_HasAlreadyBeenCutOff, docInfo.Name));
                            }
                        }
                        else
                        {
                            docInfo.Cutoff();
                        }
                    }
                    break;
                case RecordsManagementAction.UnCutoff:
                    {
                        RecordProperties recordProperties = docInfo.GetRecordProperties();
                        // A record is uncut only if it is currently cut off, otherwise a warning
                        // is added; a non-record goes straight to UnCutoff.
                        if (docInfo.IsRecord)
                        {
                            if (recordProperties.IsCutoff)
                            {
                                docInfo.UnCutoff();
                            }
                            else
                            {
                                AddWarning(String.Format(ActivityWarnings.RecordsManagement_UnCutoff_NotCutoff, docInfo.Name));
                            }
                        }
                        else
                        {
                            docInfo.UnCutoff();
                        }
                    }
                    break;
                default:
                    {
                        //ensure the entry is a record before manipulating the record specific properties
                        if (!docInfo.IsRecord)
                        {
                            // SetRecord runs before the inner switch looks at the action, so it
                            // happens for every action that reaches this branch, including any
                            // that ends in the invalid-action warning.
                            docInfo.SetRecord();
                        }

                        // Read after SetRecord, so the properties belong to the document as a
                        // record.
                        RecordProperties recordProperties = docInfo.GetRecordProperties();
                        switch (options.Options.Action)
                        {
                            case RecordsManagementAction.SetRetentionSchedule:
                                {
                                    int scheduleId = Options.Options.RetentionScheduleOptions.Id;
                                    recordProperties.DispositionScheduleId = scheduleId;
                                    // Changes to record properties take effect only through Save.
                                    recordProperties.Save();
                                }
                                break;
                            case RecordsManagementAction.AssignCutoffInstruction:
                                {
                                    int instructionId = Options.Options.CutoffInstructionOptions.Id;
                                    recordProperties.CutoffCriterionId = instructionId;                                    
                                    recordProperties.Save();
                                }
                                break;

                            case RecordsManagementAction.SetFilingDate:
                                {
                                    // An empty or missing filing date leaves the document
                                    // unchanged and adds no warning.
                                    if (!String.IsNullOrEmpty(options.Options.FilingDate))
                                    {
                                        DateTime result;
                                        // DateTime.TryParse uses the current culture; a failed
                                        // parse adds a warning instead of throwing.
                                        if (DateTime.TryParse(options.Options.FilingDate, out result))
                                        {
                                            // Only the day is stored: a parsed value with a time
                                            // part is truncated to midnight of that day.
                                            recordProperties.FilingDate = result.Date;
                                            recordProperties.Save();
                                        }
                                        else
                                        {
                                            AddWarning(String.Format(ActivityWarnings.DateCouldNotBeParsed, options.Options.FilingDate));
                                        }
                                    }
                                }
                                break;
                            case RecordsManagementAction.SetEventDates:
                                {
                                    bool save = false;
                                    // Each date is handled on its own: a bad date adds a warning
                                    // while the good ones are still applied.
                                    foreach (RecordsManagementEventDate eventDate in Options.Options.EventDates)
                                    {
                                        DateTime result;
                                        if (DateTime.TryParse(eventDate.Date, out result))
                                        {
                                            // Any existing value for the event is removed before
                                            // the new date is set.
                                            recordProperties.RemoveEvent(eventDate.Id);
                                            recordProperties.SetEventDate(eventDate.Id, result.Date);
                                            save = true;
                                        }
                                        else
                                        {
                                            AddWarning(String.Format(ActivityWarnings.DateCouldNotBeParsed, eventDate.Date));
                                        }
                                    }
                                    // Saved once after the loop and only if at least one date
                                    // parsed, so a run with only bad dates writes nothing.
                                    if (save)
                                    {
                                        recordProperties.Save();
                                    }
                                }
                                break;
                            default:
                                // Any action with no case above gets a warning built from the
                                // action and the document name.
                                AddWarning(GenerateInvalidActionWarning(options.Options.Action, docInfo));
                                break;
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Follows the same structure as the document handler, except that record state is tested
        /// with IsRecordFolder and event dates are limited to events in the folder's cutoff
        /// instruction.
        /// </summary>
        private void HandleRecordFolderOptions(ILFEntry entry, FolderInfo folderInfo, RecordsManagementTaskOptions options)
        {
            switch (options.Options.Action)
            {
                case RecordsManagementAction.AddFreeze:
                    {
                        // As for documents, holds are placed whether or not the folder is a record
                        // folder.
                        PerformAddHoldAction(entry, options.Options.FreezeOptions.AddFreezeOptions);
                    }
                    break;
                case RecordsManagementAction.DeleteFreeze:
                    {
                        PerformDeleteFreezeAction(entry, options.Options.FreezeOptions.RemoveFreezeOptions, folderInfo.Name);
                    }
                    break;

                case RecordsManagementAction.Cutoff:
                    {
                        // Only an existing record folder is checked for earlier cutoff and
                        // eligibility; a plain folder is cut off directly.
                        if (folderInfo.IsRecordFolder)
                        {
                            var folderProperties = folderInfo.GetRFProperties();
                            if (!folderProperties.IsCutoff)
                            {
                                if (folderProperties.IsEligibleForCutoff)
                                {
                                    folderInfo.Cutoff();
                                }
                                else
                                {
                                    AddWarning(String.Format(ActivityWarnings.RecordsManagement_Cutoff_Ineligible, folderInfo.Name));
                                }
                            }
                            else
                            {
                                AddWarning(String.Format(ActivityWarnings.RecordsManagement_Cutoff_HasAlreadyBeenCutOff, folderInfo.Name));
                            }
                        }
                        else
                        {
                            folderInfo.Cutoff();
                        }
                    }
                    break;
                case RecordsManagementAction.UnCutoff:
                    {
                        // A record folder must be cut off to be uncut, otherwise a warning is
                        // added; a plain folder goes straight to UnCutoff.
                        if (folderInfo.IsRecordFolder)
                        {
                            var folderProperties = folderInfo.GetRFProperties();
                            if (folderProperties.IsCutoff)
                            {

                                {
                                    folderInfo.UnCutoff();
                                }
                            }
                            else
                            {
                                AddWarning(String.Format(ActivityWarnings.RecordsManagement_UnCutoff_NotCutoff, folderInfo.Name));
                            }
                        }
                        else
                        {
                            folderInfo.UnCutoff();
                        }
                    }
                    break;
                default:
                    {
                        //ensure the entry is a record folder before manipulating the record specific properties
                        if (!folderInfo.IsRecordFolder)
                        {
                            // Converted first, so the record-folder properties read next exist for
                            // every remaining action.
                            folderInfo.SetRecordFolder();
                        }

                        var folderProperties = folderInfo.GetRFProperties();
                        switch (options.Options.Action)
                        {


                            case RecordsManagementAction.SetFilingDate:
                                {
                                    if (!String.IsNullOrEmpty(options.Options.FilingDate))
                                    {
                                        DateTime result;
                                        if (DateTime.TryParse(options.Options.FilingDate, out result))
                                        {
                                            folderProperties.FilingDate = result.Date;
                                            folderProperties.Save();
                                        }
                                        else
                                        {
                                            AddWarning(String.Format(ActivityWarnings.DateCouldNotBeParsed, options.Options.FilingDate));
                                        }
                                    }
                                }
                                break;
                            case RecordsManagementAction.SetEventDates:
                                {
                                    // Event dates are set against the folder's cutoff instruction.
                                    // Without one, a warning is added and the return leaves the
                                    // whole handler at once, so no event is set and nothing is
                                    // saved.
                                    CutoffCriterionInfo criteria = folderProperties.GetCutoffCriterion();
                                    if (criteria == null)
                                    {
                                        AddWarning(String.Format(ActivityWarnings.RecordsManagement_SetEventDates_NoCutoff, folderInfo.Name));
                                        return;
                                    }
                                    bool save = false;
                                    foreach (RecordsManagementEventDate eventDate in Options.Options.EventDates)
                                    {
                                        // An event not in the instruction adds a warning naming
                                        // the event and the folder and is skipped; the other
                                        // events continue.
                                        if (criteria.ContainsEvent(eventDate.Id))
                                        {
                                            DateTime result;
                                            if (DateTime.TryParse(eventDate.Date, out result))
                                            {
                                                // As for documents, the old event value is removed,
                                                // only the day is stored, and a single Save follows
                                                // the loop only if something was set.
                                                folderProperties.RemoveEvent(eventDate.Id);
                                                folderProperties.SetEventDate(eventDate.Id, result.Date);
                                                save = true;
                                            }
                                            else
                                            {
                                                AddWarning(String.Format(ActivityWarnings.DateCouldNotBeParsed, eventDate.Date));
                                            }
                                        }
                                        else
                                        {
                                            AddWarning(String.Format(ActivityWarnings.RecordsManagement_SetEventDates_NotApplicable, eventDate.Name, folderInfo.Name));
                                        }
                                    }
                                    if (save)
                                    {
                                        folderProperties.Save();
                                    }
                                }
                                break;
                            case RecordsManagementAction.SetRetentionSchedule:
                                {
                                    // The schedule id comes from the module's Options, and the
                                    // change is persisted by Save.
                                    int scheduleId = Options.Options.RetentionScheduleOptions.Id;                                    
                                    folderProperties.DispositionScheduleId = scheduleId;
                                    folderProperties.Save();

                                }
                                break;
                            case RecordsManagementAction.AssignCutoffInstruction:
                                {
                                    int instructionId = Options.Options.CutoffInstructionOptions.Id;
                                    folderProperties.CutoffCriterionId = instructionId;
                                    folderProperties.Save();

                                }
                                break;
                            default:
                                AddWarning(GenerateInvalidActionWarning(options.Options.Action, folderInfo));
                                break;
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Series get no eligibility or record-state checks: Cutoff and UnCutoff are applied
        /// directly. SetFilingDate and SetEventDates have no case here, so they fall to the
        /// invalid-action warning.
        /// </summary>
        private void HandleRecordSeriesOptions(ILFEntry entry, RecordSeriesInfo seriesInfo, RecordsManagementTaskOptions options)
        {
            // Read before the switch, so it is fetched for every action, including those that
            // never use it.
            var seriesProperties = seriesInfo.GetSeriesProperties();
            switch (options.Options.Action)
            {
                case RecordsManagementAction.SetRetentionSchedule:
                    {
                        int scheduleId = Options.Options.RetentionScheduleOptions.Id;
                        seriesProperties.DispositionScheduleId = scheduleId;
                        seriesProperties.Save();

                    }
                    break;
                case RecordsManagementAction.AssignCutoffInstruction:
                    {
                        int instructionId = Options.Options.CutoffInstructionOptions.Id;
                        seriesProperties.CutoffCriterionId = instructionId;
                        seriesProperties.Save();

                    }
                    break;
                case RecordsManagementAction.Cutoff:
                    {
                        seriesInfo.Cutoff();
                    }
                    break;


                case RecordsManagementAction.AddFreeze:
                    {
                        PerformAddHoldAction(entry, options.Options.FreezeOptions.AddFreezeOptions);
                    }
                    break;
                case RecordsManagementAction.DeleteFreeze:
                    {
                        PerformDeleteFreezeAction(entry, options.Options.FreezeOptions.RemoveFreezeOptions, seriesInfo.Name);
                    }
                    break;

                case RecordsManagementAction.UnCutoff:
                    {
                        seriesInfo.UnCutoff();
                    }
                    break;
                default:
                    AddWarning(GenerateInvalidActionWarning(options.Options.Action, seriesInfo));
                    break;
            }

        }

        /// <summary>
        /// Removes either every hold on the entry or only the hold named by Reason. Outcomes that
        /// leave a hold in place or find nothing to remove become warnings, not errors.
        /// </summary>
        private void PerformDeleteFreezeAction(ILFEntry entry, RecordsManagementRemoveFreezeOptions unfreezeOptions, string entryName)
        {
            if (unfreezeOptions.DeleteAll)
            {
                // The names returned are inherited holds that stay on the entry; each adds a
                // warning, so two inherited holds give two warnings naming the hold and the entry.
                List<string> inheritedHolds = entry.DeleteAllHolds();
                if (inheritedHolds.Count > 0)
                {
                    foreach (string hold in inheritedHolds)
                    {
                        AddWarning(String.Format(ActivityWarnings.RecordsManagement_Unfreeze_AnInheritedHold, hold, entryName));
                    }
                }

            }
            else
            {
                try
                {
                    var result = entry.DeleteAHold(unfreezeOptions.Reason);
                    // Each listed failure result adds its own warning; any other result adds none.
                    switch (result)
                    {
                        case DeleteHoldResult.NullOrEmptyReason:
                            AddWarning(String.Format(ActivityWarnings.RecordsManagement_Unfreeze_ReasonNullOrEmpty, entryName));
                            break;
                        case DeleteHoldResult.EntryHasInheritedHold:
                            AddWarning(String.Format(ActivityWarnings.RecordsManagement_Unfreeze_AnInheritedHold, unfreezeOptions.Reason, entryName));
                            break;
                        case DeleteHoldResult.EntryDoesNotHaveHold:
                            AddWarning(String.Format(ActivityWarnings.RecordsManagement_Unfreeze_EntryDoesNotHaveTheHold, entryName, unfreezeOptions.Reason));
                            break;
                        case DeleteHoldResult.HoldDoesNotExist:
                            AddWarning(String.Format(ActivityWarnings.RecordsManagement_Unfreeze_HoldDoesNotExist, unfreezeOptions.Reason, entryName));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    bool throwException = true;
                    // Only a repository error with the freeze-not-found code is downgraded to a
                    // warning; every other exception is rethrown.
                    if (LFSOException.IsLFSOException(ex))
                    {
                        LFSOException lfsoException = new LFSOException(ex);
                        if (lfsoException.ErrorCode == (int)CrErrorEnum.LFCR_E_FREEZE_NOT_FOUND)
                        {
                            throwException = false;
                            AddWarning(String.Format(ActivityWarnings.RecordsManagement_Unfreeze_HoldDoesNotExistInRepo, unfreezeOptions.Reason, entryName));
                        }

                    }
                    if (throwException)
                    {
                        // Rethrows the original exception with its stack trace intact; the finally
                        // block in OnExecute still disposes the entry.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// AddHold reports whether it had to correct the due date, and in that case a warning is
        /// added; the hold itself is still placed.
        /// </summary>
        private void PerformAddHoldAction(ILFEntry entry, RecordsManagementAddFreezeOptions freezeOptions)
        {
            bool correctedDate = entry.AddHold(freezeOptions.Reason, freezeOptions.DueDate);
            if (correctedDate)
            {
                // The warning is built from an invalid-argument exception whose argument is the
                // due date read from the module's Options.
                AddWarning(WER.NewInvalidOperationException(WFErr.ArgumentInvalid,
                    new object[] { Options.Options.FreezeOptions.AddFreezeOptions.DueDate }));
            }
        }

        /// <summary>
        /// Maps the action to a warning format that takes the entry name, and actions without a
        /// message of their own use the generic one. For example, SetEventDates reaching the series
        /// handler gives the SetEventDate-specific text filled with the series name.
        /// </summary>
        private string GenerateInvalidActionWarning(RecordsManagementAction action, EntryInfo entryInfo)
        {
            string warning = string.Empty;
            switch (action)
            {
                case RecordsManagementAction.SetFilingDate:
                    warning = ActivityWarnings.RecordsManagement_InvalidAction_SetFilingDate;
                    break;
                case RecordsManagementAction.Cutoff:
                    warning = ActivityWarnings.RecordsManagement_InvalidAction_Cutoff;
                    break;
                case RecordsManagementAction.SetEventDates:
                    warning = ActivityWarnings.RecordsManagement_InvalidAction_SetEventDate;
                    break;
                case RecordsManagementAction.AssignCutoffInstruction:
                    warning = ActivityWarnings.RecordsManagement_InvalidAction_AssignCutoffInstruction;
                    break;
                default:
                    warning = ActivityWarnings.RecordsManagement_InvalidAction_Generic;
                    break;
            }
            return String.Format(warning, entryInfo.Name);
        }
    }
}
