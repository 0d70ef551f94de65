/*
 * Builds the server task that imports a briefcase file into a destination folder and volume, and
 * reads the task's results back. Inside a StreamBriefcaseSequence, GetTaskOptions first checks the
 * IsEmptyFile token that the export step set on the shared parent, and it produces no task when
 * that token says the file is empty. Otherwise it copies the options, resolves tokens in the
 * destination path, the volume search value and the cipher, and processes the import file.
 * ProcessResults records the parent folder, reports warnings, and publishes an
 * EntryPath_CreatedFolder token on this activity or on its parent.
 */
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Briefcases.Runtime;
using Obnevio.Workflow.ComponentModel;
using EntryInformation = Obnevio.Workflow.ComponentModel.EntryInformation82;

namespace Obnevio.Workflow.Activities.Briefcases
{
    public class ImportBriefcaseActivity : SingleEntryTaskObnevioActivityBase
    {
        internal const string ParentFolderPropertyName = "ParentFolder";
        /// <summary>
        /// Registered once in the static constructor; ParentFolder keeps its value through this
        /// dependency property, so it survives as workflow state after ProcessResults sets it.
        /// </summary>
        static DependencyProperty ParentFolderProperty;

        static ImportBriefcaseActivity()
        {
            ImportBriefcaseActivity.ParentFolderProperty =
                DependencyProperty.Register(ImportBriefcaseActivity.ParentFolderPropertyName, typeof(EntryInformation), typeof(ImportBriefcaseActivity));
        }

        // override IsLongRunning to determine if this activity is long running.
        protected override bool IsLongRunning
        {
            get
            {
                // Read from the server options on every access, so a change to that server setting
                // applies to the next run.
                return (bool)Obnevio.Workflow.ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ServerSystemMaintenance_ConsiderTaskLongRunning);
            }
        }

        public ImportBriefcaseOptions Options
        {
            get { return (ImportBriefcaseOptions)OptionsBase; }
            set { OptionsBase = value; }
        }
        
        public EntryInformation ParentFolder
        {
            get { return (EntryInformation)GetValue(ImportBriefcaseActivity.ParentFolderProperty); }
            set { SetValue(ImportBriefcaseActivity.ParentFolderProperty, value); }
        }

        // override the GetTaskOptions method to give the workflow runtime a ITaskOptions
        // object that describes what work this activity is going to do.
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            if (context.Activity.Parent is StreamBriefcaseSequence)
            {
                //If the briefcase was an empty file (0 bytes), then don't do anything
                string isEmptyFile = CommonWorkflowSR.Tokens.CreateActivityToken(context.Activity.Parent.QualifiedName, CommonWorkflowTokens.ResourceManager.GetString("IsEmptyFile", System.Globalization.CultureInfo.InvariantCulture), true);
                // The token refers to the parent sequence's IsEmptyFile value. An unresolved
                // value, an empty value or text that is not a boolean counts as not empty, and the
                // import goes ahead.
                string tokenResolvedValue = tokenService.ResolveTokens(context.Activity, isEmptyFile);
                bool isEmpty = false;
                if(!string.IsNullOrEmpty(tokenResolvedValue) &&
                   bool.TryParse(tokenResolvedValue, out isEmpty) &&
                   isEmpty)
                {
                    // We don't have anything to do, unsubscribe from the complete
                    Unsubscribe(context, this);

                    // Returning null after unsubscribing means no server task is built for this
                    // activity, because there is nothing to import.
                    return null;
                }
            }

            ImportBriefcaseOptions activityOptions = this.Options;
            ImportBriefcaseTaskOptions options = new ImportBriefcaseTaskOptions();

            options.BriefcaseCipher = activityOptions.BriefcaseCipher;
            // The path, volume and import file are cloned before tokens are resolved on them
            // below; the resolved text is written to the clones held by the task options.
            options.DestinationPath = activityOptions.DestinationPath.Clone();
            options.DestinationVolume = activityOptions.DestinationVolume.Clone();
            options.ImportPath = activityOptions.ImportPath.Clone();
            options.Profile = GetProfile(context);

            // resolve activity tokens used in paths
            options.DestinationPath.Path = tokenService.ResolveTokens(context.Activity, options.DestinationPath.Path);
            // Resolved against this activity, so tokens from earlier steps in the workflow are
            // available to both the folder path and the volume lookup.
            options.DestinationVolume.SearchValue = tokenService.ResolveTokens(context.Activity, options.DestinationVolume.SearchValue);

            if (!string.IsNullOrEmpty(options.BriefcaseCipher))
            {
                SecureString cipher = new SecureString(options.BriefcaseCipher, supportLegacyDecryption: true);
                // resolve tokens before decrypting the cipher
                string cipherText = tokenService.ResolveTokens(context.Activity, cipher.Decrypt());
                // The decrypted cipher text has its tokens resolved and is then encrypted again.
                // Legacy decryption is accepted only when reading the stored value.
                cipher = new SecureString(cipherText);
                options.BriefcaseCipher = cipher.Cipher;
            }

            // The import file is processed last, after every other option has been set.
            WorkflowFileUtil.ProcessFileData(context, options.ImportPath, false, tokenService);

            return options;
        }

        // override the ProcessResults method to look at the results after the workflow server has done the work
        // each workflow activity can implement a ProcessResults() function that lets them do something different
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // completedEntry stays false unless the task reports a newly created folder, so a run
            // without results publishes false.
            base.ProcessResults(executionContext, results);
            bool completedEntry = false;

            if (results.SuccessWithResults)
            {
                ImportBriefcaseTaskResult singleResult = results.GetFirstResult<ImportBriefcaseTaskResult>();
				// The resulting folder is stored on the dependency property and tracked as an
				// entry touched by this activity.
				this.ParentFolder = ActivityUtils.ConvertTaskEntryToEntryInformation(singleResult.ParentFolder);
				TrackEntry(this.ParentFolder);
                completedEntry = singleResult.CreatedNewFolder;

                // A warning is raised only when a folder was created and the path's validation
                // mode is CreateAndReport; other modes create folders without reporting it.
                if (singleResult.CreatedNewFolder && this.Options.DestinationPath.ValidateFolderStructure == EntryPathValidation.CreateAndReport)
				{
                    this.TrackWarning(WorkflowErrors.FailedToValidateFolderStructure_CreatedFolder);
				}

                if (singleResult.WarningCount > 0)
                {
                    // The warning count is formatted into the message and wrapped again with the
                    // log file name when the task supplied one.
                    string warningMessage = string.Format(ActivityWarnings.ImportBriefcase_WarningMessage, singleResult.WarningCount);
                    
                    if (!string.IsNullOrEmpty(singleResult.LogFileName))
                    {
                        warningMessage = string.Format(ActivityWarnings.Briefcase_LogMessage, warningMessage, singleResult.LogFileName);
                    }

                    this.TrackWarning(warningMessage);
                }
            }

            // Expose if this briefcase created a new folder
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // With PublishTokensOnParent set, the token is written on the parent activity instead,
            // so sibling activities can read it there.
            if (tokenService != null)
            {
				Activity activity = executionContext.Activity;

				if (this.Options.PublishTokensOnParent)
				{	
					activity = activity.Parent;
				}

                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, activity, "EntryPath_CreatedFolder", completedEntry);
            }
        }
    }
}
