using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Activities.DownloadEDoc;

namespace Obnevio.Workflow.Activities.DownloadEDoc
{
    /// <summary>
    /// The DownloadEDocActivity is a task activity that downloads an electronic 
    /// document from a Obnevio entry.
    /// </summary>
    public sealed class DownloadEDocActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Get the object representing the resulting file
        /// </summary>
        public FileBookmark ResultFile
        {
            get
            {
                // The value is stored in the shared WorkflowFileData dependency property, not in a
                // field, so it takes part in workflow activity state.
                return (FileBookmark)GetValue(WorkflowFileData.WorkflowFileDataProperty);
            }
            set
            {
                SetValue(WorkflowFileData.WorkflowFileDataProperty, value);
            }
        }

        /// <summary>
        /// Gets the task options for this task.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            DownloadEDocTaskOptions retVal = new DownloadEDocTaskOptions();

            //get the entry information for this activity.
            EntryInformation82 entry = this.GetEntryInformation(context);

            //get the task entry object from the entry information object
            retVal.Entry = this.ConvertEntryInformationToTaskEntry(entry);

            //get the profile
            retVal.Profile = this.GetProfile(context);
            // Verification happens after the profile is resolved because it compares the entry
            // with the profile's repository.
            ActivityUtils.VerifyEntry(entry, retVal.Profile.Profile.Repository, context);

            // The file directory is scoped to this activity's qualified name. Separate activities
            // therefore write into separate workflow storage folders.
            WFDirectoryInfo directory = new WFDirectoryInfo(QualifiedName, context.Activity);
            retVal.FileDirectory = directory.FullName;

            return retVal;
        }

        /// <summary>
        /// Reverses ConvertEntryInformationToTaskEntry. The Guid constructor throws on an EntryGuid
        /// that is not a valid GUID string.
        /// </summary>
        private EntryInformation82 ConvertToEntryInformation(ObnevioTaskEntry entry)
        {
            EntryInformation82 retVal = new EntryInformation82();
            retVal.FullPath = entry.FullPath;
            retVal.Guid = new System.Guid(entry.EntryGuid);
            retVal.Id = entry.Id;
            retVal.Repository = entry.Repository;
            retVal.Server = entry.Server;

            return retVal;
        }

        /// <summary> Handles the task results.</summary>
        ///   <param name="executionContext">The context in which the activity will execute.</param>
        ///   <param name="results">The ResultEventArgs</param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService svc = ActivityUtils.GetTokenService(executionContext);
            bool downloadSuccess = false;

            // Only the first DownloadEDocTaskResult is used. Any further results are ignored.
            if (results.SuccessWithResults)
            {
                DownloadEDocTaskResult downloadResult = results.GetFirstResult<DownloadEDocTaskResult>();

                if (downloadResult != null)
                {
                    // ResultFile is set even when no document was found, so it may point at the
                    // module's dummy file path.
                    this.ResultFile = downloadResult.FileBookmark;

                    //check if file was downloaded
                    if (downloadResult.FileBookmark != null && downloadResult.EdocFound)
                    {
                        downloadSuccess = true;
                        // Null fields become empty strings, so the string tokens are never null
                        // after a successful download.
                        svc.SetTokenValue(this, "FileName", downloadResult.FileBookmark.FileName ?? String.Empty);
                        svc.SetTokenValue(this, "Extension", downloadResult.FileBookmark.Extension ?? String.Empty);
                        svc.SetTokenValue(this, "Mimetype", downloadResult.FileBookmark.MimeType ?? String.Empty);
                        svc.SetTokenValue(this, "HasElectronicDocument", true);
                    }
                }
            }

            // Every failure path, including no results, a missing result, or no document, resets
            // all four tokens. Values left over from an earlier run in a loop cannot leak through.
            if (!downloadSuccess)
            {
                svc.SetTokenValue(this, "FileName", string.Empty);
                svc.SetTokenValue(this, "Extension", string.Empty);
                svc.SetTokenValue(this, "Mimetype", string.Empty);
                svc.SetTokenValue(this, "HasElectronicDocument", false);
            }
        }
    }
}
