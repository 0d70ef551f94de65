/*
 * Runs a records-management task at workflow run time. GetTaskOptions builds the task options from
 * a copy of the configured Options, the profile, and entries read from the Entries dependency
 * property, then resolves tokens in the copied options. GetEntriesToProcess turns whatever object
 * Entries holds into a list of task entries. When nothing is bound, it falls back to the entry
 * attached to the workflow's root activity.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    public class RecordsManagementActivity : ProfileTaskObnevioActivityBase
    {
        #region Constructor
        /// <summary>
        /// Registers Entries once for the type, before any instance exists, typed as object so it
        /// can carry each of the binding shapes that GetEntriesToProcess accepts.
        /// </summary>
        static RecordsManagementActivity()
        {
            EntriesProperty = DependencyProperty.Register(EntriesPropertyName, typeof(object), typeof(RecordsManagementActivity));
        }

        public RecordsManagementActivity()
        { }
        #endregion

        /// <summary>
        /// Typed view over OptionsBase; the getter throws InvalidCastException if OptionsBase holds
        /// some other options type.
        /// </summary>
        public RecordsManagementOptions Options
        {
            get { return (RecordsManagementOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        #region DP Registration
        private const string EntriesPropertyName = "Entries";
        public static DependencyProperty EntriesProperty;
        /// <summary>
        /// Its value may be a WorkflowFileData, an EntryInformationCollection, a single
        /// EntryInformation82 or null, and GetEntriesToProcess handles each of these differently.
        /// </summary>
        private object Entries
        {
            get { return (object)GetValue(EntriesProperty); }
            set { this.SetValue(EntriesProperty, value); }
        }
        
        #endregion

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext executionContext)
        {
            RecordsManagementTaskOptions options = new RecordsManagementTaskOptions();

            // Token resolution below writes into this clone through options.Options, not into the
            // Options property itself.
            options.Options = Options.Clone() as RecordsManagementOptions;
            options.Profile = GetProfile(executionContext);

            options.Entries = GetEntriesToProcess(executionContext, Entries);


            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            ResolveOptionTokens(tokenService, options.Options);

            return options;
        }

        /// <summary>
        /// Returns an empty list when binding is of a type not handled below, or when it is null,
        /// unbound and the workflow has no root activity.
        /// </summary>
        private IList<ObnevioTaskEntry> GetEntriesToProcess(ActivityExecutionContext executionContext, object binding)
        {
            IList<ObnevioTaskEntry> tEntries = new List<ObnevioTaskEntry>();
            // A WorkflowFileData yields entries only when it is flagged as the current file and
            // that file exists; the listing is read from the file's Windows path while the using
            // block holds the reference open.
            if (binding is WorkflowFileData)//legacy
            {
                WorkflowFileData workflowFile = (WorkflowFileData)binding;
                if (workflowFile.HasFlag(WorkflowFileFlags.CurrentFile))
                {
                    WFFileInfo fileInfo = new WFFileInfo(workflowFile.WorkflowPath);
                    if (fileInfo.Exists)
                    {
                        using (WindowsFileRef reference = fileInfo.GetWindowsFileReference())
                        {
                            foreach (EntryInformation82 info in EntryListing.GetEntries(reference.WindowsPath))
                            {
                                tEntries.Add(ActivityUtils.ConvertEntryInformationToTaskEntry(info));
                            }
                        }
                    }
                }
            }
            else if (binding is EntryInformationCollection)
            {
                foreach (var info in (binding as EntryInformationCollection))
                {
                    tEntries.Add(ActivityUtils.ConvertEntryInformationToTaskEntry(info));
                }
            }
            else if (binding is EntryInformation82)
            {
                tEntries.Add(ActivityUtils.ConvertEntryInformationToTaskEntry(binding as EntryInformation82));
            }
            else if (binding == null)
            {
                // A null value with a binding set means the bound source supplied nothing, which
                // is an error; only an unbound property falls back to the root activity's entry.
                var isBindingSet = this.IsBindingSet(EntriesProperty);

                if (isBindingSet)
                {
                    throw WER.NewInvalidOperationException(WFE_STRC.Text.RECORDS_MANAGMENT_CANT_ACCESS_ENTRIES);
                }

                var rootActivity = ActivityUtils.GetRootActivity(executionContext.Activity);

                if (rootActivity != null)
                {
                    var info = (EntryInformation82)rootActivity.GetValue(EntryInformation82.EntryInformationProperty);

                    // With a root activity but no entry attached to it, there is nothing to
                    // process, so this throws instead of returning an empty list.
                    if (info == null)
                    {
                        throw WER.NewInvalidOperationException(WFE_STRC.Text.No_data_is_associated_with_this_workflow);
                    }
                    tEntries.Add(ActivityUtils.ConvertEntryInformationToTaskEntry(info));
                }
            }

            return tEntries;
        }
        private void ResolveOptionTokens(ITokenService tokenService, RecordsManagementOptions options)
        {
            // Only the strings used by the selected action are resolved; with SetFilingDate, for
            // example, only FilingDate changes, and freeze reasons and event dates keep their raw
            // tokens. Any other action resolves nothing.
            switch (options.Action)
            {
                case RecordsManagementAction.AddFreeze:
                    var freeze = options.FreezeOptions.AddFreezeOptions;
                    freeze.Reason = tokenService.ResolveTokens(this, freeze.Reason);
                    freeze.DueDate = tokenService.ResolveTokens(this, freeze.DueDate);
                    break;
                case RecordsManagementAction.DeleteFreeze:
                    var option = options.FreezeOptions.RemoveFreezeOptions;
                    option.Reason = tokenService.ResolveTokens(this, option.Reason);
                    break;
                case RecordsManagementAction.SetEventDates:
                    foreach (var eventDate in options.EventDates)
                    {
                        eventDate.Date = tokenService.ResolveTokens(this, eventDate.Date);
                    }
                    break;
                case RecordsManagementAction.SetFilingDate:
                    options.FilingDate = tokenService.ResolveTokens(this, options.FilingDate);
                    break;
                default:
                    break;
            }
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {

        }
    }
}
