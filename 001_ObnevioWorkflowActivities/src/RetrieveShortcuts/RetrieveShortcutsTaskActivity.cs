/*
 * Runtime activity that lists the shortcuts of one entry. GetTaskOptions runs first. It resolves
 * the entry and profile, checks the entry against the profile's repository, and names a workflow
 * file after the activity for RetrieveShortcutsTaskModule to write the listing into.
 * ProcessResults then takes the module's RetrieveShortcutsTaskResult. It stores the file as
 * read-only workflow file data, writes a tracking message based on the count, and sets the
 * ResultsCount token.
 */
namespace Obnevio.Workflow.Activities.RetrieveShortcuts
{
    using System;
    using System.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel.IO;
    

    /// <summary>
    /// Implements a TaskObnevioActivityBase.
    /// </summary>
    public class RetrieveShortcutsTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Returns whatever ProcessResults stored under WorkflowFileDataProperty. It has no value
        /// before results have been processed.
        /// </summary>
        public WorkflowFileData OutputEntries
        {
            get { return (WorkflowFileData)GetValue(WorkflowFileData.WorkflowFileDataProperty); }
        }

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {

            RetrieveShortcutsTaskOptions options = new RetrieveShortcutsTaskOptions();

            // Define the entry for retrieving the documents.
            EntryInformation82 info = GetEntryInformation(context);
            options.Entry = this.ConvertEntryInformationToTaskEntry(info);
            options.Profile = GetProfile(context);
            // Runs after the profile is set, because the entry check needs the profile's
            // repository.
            ActivityUtils.VerifyEntry(info, options.Profile.Profile.Repository, context);

            // The file name is the activity name plus ".xml". The module resolves this path to a
            // Windows path and creates the listing there.
            WFFileInfo file = new WFFileInfo(this.Name + ".xml", context.Activity);
            options.WorkflowPath = file.FullName;

            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Stays 0 unless a successful result is found, so the token below is still set, to 0,
            // on failure or empty results.
            int count = 0;

            if (results.SuccessWithResults)
            {
                RetrieveShortcutsTaskResult result = results.GetFirstResult<RetrieveShortcutsTaskResult>();
                if (result != null)
                {
                    // Wraps the module's output path with the Backup and ReadOnly flags before
                    // OutputEntries exposes it.
                    WorkflowFileData outputFile = new WorkflowFileData(result.OutputFile, WorkflowFileFlags.Backup | WorkflowFileFlags.ReadOnly);
                    SetValue(WorkflowFileData.WorkflowFileDataProperty, outputFile);
                    count = result.Count;
                }

                // For example, a count of 3 takes the default case and formats the "more than one
                // entry" message with 3. The entry-finding messages are reused here.
                switch (count)
                {
                    case 0:
                        TrackInformation(ActivityWarnings.FindEntriesActivity_Track_NoEntry);
                        break;
                    case 1:
                        TrackInformation(ActivityWarnings.FindEntriesActivity_Track_OneEntry);
                        break;
                    default:
                        TrackInformation(String.Format(ActivityWarnings.FindEntriesActivity_Track_MoreThanOneEntry, count));
                        break;
                }
            }

            // Set whether or not the task succeeded, as long as a token service is available.
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            if (tokenService != null)
            {
                tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity,
                    "ResultsCount", count);
            }
        }
    }
}
