/*
 * Builds the server task that exports repository entries into a briefcase (.lfb) file, then reads
 * that task's results back into the workflow. GetTaskOptions copies the published activity options
 * into an ExportBriefcaseTaskOptions: cipher, path, export flags and profile. It then fixes the
 * file extension, re-encrypts the cipher after resolving its tokens, and gathers entries both from
 * direct targets and from files that list entries. ProcessResults runs after the server finishes.
 * It reports warnings and, inside a StreamBriefcaseSequence, publishes an IsEmptyFile token on the
 * parent for the import step that follows.
 */
using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Briefcases.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using EntryInformation = Obnevio.Workflow.ComponentModel.EntryInformation82;

namespace Obnevio.Workflow.Activities.Briefcases
{
    public class ExportBriefcaseActivity : ProfileTaskObnevioActivityBase
    {
        public ExportBriefcaseActivityOptions Options
        {
            get { return (ExportBriefcaseActivityOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        // override IsLongRunning to determine if this activity is long running.
        protected override bool IsLongRunning
        {
            get
            {
                // Read from the server options on every access, so a change to that server setting
                // takes effect on the next run without editing the activity.
                return (bool)Obnevio.Workflow.ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ServerSystemMaintenance_ConsiderTaskLongRunning);
            }
        }

        // override the GetTaskOptions method to give the workflow runtime a ITaskOptions
        // object that describes what work this activity is going to do.
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            // level records the last step reached; the catch block below attaches it to any
            // exception, so a failure points to the step that threw.
            int level = 0;
            try
            {
                ITokenService tokenService = ActivityUtils.GetTokenService(context);
                level = 1;

                ExportBriefcaseActivityOptions activityOptions = this.Options;
                ExportBriefcaseTaskOptions options = new ExportBriefcaseTaskOptions();

                level = 2;
                options.BriefcaseCipher = activityOptions.BriefcaseCipher;

                level = 3;
                // The steps below reassign WorkflowPath on the cloned path held by the task
                // options, not on the activity's own ExportPath.
                options.ExportFilePath = activityOptions.ExportPath.Clone();

                level = 4;
                options.ExportOptions = activityOptions.ExportOptions;

                level = 5;
                options.Profile = GetProfile(context);

                level = 6;
                // Runs before the extension check, so the check and any appended extension apply
                // to the path as this call leaves it.
                WorkflowFileUtil.ProcessFileData(context, options.ExportFilePath, false, tokenService);

                // Validate the path is panning to save a .lfb
                level = 7;
                // The extension comparison ignores case, so "cases.LFB" is kept as is.
                WFFileInfo exportFilePathInfo = new WFFileInfo(options.ExportFilePath.WorkflowPath);
                level = 8;
                if (!string.Equals(exportFilePathInfo.Extension, ".lfb", StringComparison.OrdinalIgnoreCase))
                {
                    // Example: "out\cases" becomes "out\cases.lfb", and "out\cases.zip" becomes
                    // "out\cases.zip.lfb", because the suffix is appended rather than swapped in.
                    level = 9;
                    // if the user manually has it not end with .lfb add it for them.
                    options.ExportFilePath.WorkflowPath = options.ExportFilePath.WorkflowPath + ".lfb";
                }
                level = 10;

                // Skipped when no cipher is set, so the task then gets the null or empty value
                // copied above.
                if (!string.IsNullOrEmpty(options.BriefcaseCipher))
                {
                    level = 11;
                    SecureString cipher = new SecureString(options.BriefcaseCipher, supportLegacyDecryption: true);
                    // resolve tokens before decrypting the cipher
                    level = 12;
                    // The stored cipher is decrypted (legacy formats accepted), its plain text has
                    // tokens resolved, and the result is encrypted again. The task therefore
                    // receives a cipher holding the resolved value.
                    cipher = new SecureString(tokenService.ResolveTokens(context.Activity, cipher.Decrypt()));
                    level = 13;
                    options.BriefcaseCipher = cipher.Cipher;
                }

                level = 14;
                // Every entry, whether named directly or listed inside a file, is checked against
                // this profile's repository before it is added to the task.
                string profileRepositoryName = options.Profile.Profile.Repository;
                EntryInformationCollection outEntries = new EntryInformationCollection();
                List<WorkflowFileData> outFiles = new List<WorkflowFileData>();
                level = 15;
                // Fills outEntries with entries named by the targets and outFiles with files whose
                // contents list further entries.
                MultipleEntryTargetUtils.ProcessTargets(Options.Targets, context, outEntries, outFiles, null);

                level = 16;
                foreach (EntryInformation entry in outEntries)
                {
                    ActivityUtils.VerifyEntry(entry, profileRepositoryName, context);
                    options.Entries.Add(ActivityUtils.ConvertEntryInformationToTaskEntry(entry));
                }

                level = 17;
                foreach (WorkflowFileData fileData in outFiles)
                {
                    level = 18;
                    WFFileInfo fileInfo = new WFFileInfo(fileData.WorkflowPath);
                    // A listing file that is missing produces a tracked warning instead of an
                    // exception, so the export goes on with the remaining targets.
                    if (fileInfo.Exists)
                    {
                        level = 19;
                        // The file is reached through a Windows path reference that is disposed
                        // once its entries have been read.
                        using (WindowsFileRef file = fileInfo.GetWindowsFileReference())
                        {
                            foreach (EntryInformation entry in EntryListing.GetEntries(file.WindowsPath))
                            {
                                ActivityUtils.VerifyEntry(entry, options.Profile.Profile.Repository, context);
                                options.Entries.Add(ActivityUtils.ConvertEntryInformationToTaskEntry(entry));
                            }
                        }
                    }
                    else
                    {
                        level = 20;
                        this.TrackWarning(WER.NewInvalidOperationException(WorkflowErrors.FileNotFound, fileInfo.FullName));
                    }
                }
                level = 21;

                return options;
            }
            catch (Exception e)
            {
                // throw without an argument rethrows the same exception with its original stack
                // trace, now carrying the step number in Data.
                e.Data["level"] = level;
                throw;
            }
        }

        // override the ProcessResults method to look at the results after the workflow server has done the work
        // each workflow activity can implement a ProcessResults() function that lets them do something different
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            base.ProcessResults(executionContext, results);

            // Starts as true, so a run that returns no results is reported as an empty file.
            bool isEmptyFile = true;
            if (results.SuccessWithResults)
            {
                ExportBriefcaseTaskResult singleResult = results.GetFirstResult<ExportBriefcaseTaskResult>();
                isEmptyFile = singleResult.IsEmptyFile;

                if (singleResult.WarningCount > 0)
                {
                    // The warning count is formatted into the message; when the task also named a
                    // log file, the message is wrapped again to point to that log.
                    string warningMessage = string.Format(ActivityWarnings.ImportBriefcase_WarningMessage, singleResult.WarningCount);
                    if (!string.IsNullOrEmpty(singleResult.LogFileName))
                    {
                        warningMessage = string.Format(ActivityWarnings.Briefcase_LogMessage, warningMessage, singleResult.LogFileName);
                    }
                    this.TrackWarning(warningMessage);
                }
            }

            if (executionContext.Activity.Parent is StreamBriefcaseSequence)
            {
                // Expose if this briefcase exported entries
                ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
                // The token is set on the parent sequence rather than on this activity.
                // ImportBriefcaseActivity in the same sequence resolves it there and skips its
                // import when it reads true.
                tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager, executionContext.Activity.Parent, "IsEmptyFile", isEmptyFile);
            }
        }
    }
}
