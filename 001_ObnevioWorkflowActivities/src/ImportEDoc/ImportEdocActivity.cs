/*
 * Builds the runtime options for importing an electronic document into one entry. GetTaskOptions
 * takes the file from the FilePath dependency property, or from Options.FilePath when that is
 * null, and works on a clone. It turns an attachment reference into an absolute path and resolves
 * tokens in a fallback path. It then combines profile, entry, file and a copy of the advanced
 * options, and verifies the entry against the repository before returning. A running level counter
 * records the last step reached and is attached to any exception.
 */
using System;
using System.Linq;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.ImportEDoc
{
    /// <summary>
    /// Imports an electronic document from a file
    /// </summary>
    public class ImportEdocActivity : SingleEntryTaskObnevioActivityBase
    {
        public ImportEdocOptions Options
        {
            get { return (ImportEdocOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        public WorkflowFileData FilePath
        {
            get { return (WorkflowFileData)GetValue(WorkflowFileData.WorkflowFileDataProperty); }
        }

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            int level = 1;
            try
            {
                WorkflowFileData file = FilePath;
                level = 2;
                bool forceTokenResolve = false;
                if (file == null)
                {
                    forceTokenResolve = true;
                    level = 3;
                    // A null property falls back to the configured options path, and only that
                    // fallback path is marked for token resolution.
                    file = Options.FilePath;
                }
                level = 4;
                // The path rewrites below act on the result of Clone, not on the object held by
                // the property or by Options.
                file = file.Clone();
                level = 5;
                if (file.HasFlag(WorkflowFileFlags.AttachmentPath))
                {
                    level = 6;
                    string path = WorkflowFileDataExtensions.GetAttachmentPath(context, file.WorkflowPath);
                    level = 7;
                    file.WorkflowPath = path;
                    file.Flags = WorkflowFileFlags.AbsolutePath;
                    // The attachment has already become an absolute path, so token resolution is
                    // turned off even for a fallback path.
                    forceTokenResolve = false;
                }
                level = 8;
                if (forceTokenResolve)
                {
                    // Without a token service the path is kept exactly as written.
                    ITokenService tokenService = ActivityUtils.GetTokenService(context);
                    if (tokenService != null)
                    {
                        level = 9;
                        file.WorkflowPath = tokenService.ResolveTokens(context.Activity, file.WorkflowPath, ResolveTokenMethod.NoFormatting, false).ResultText;
                    }
                }


                level = 10;
                Runtime.ImportEdocTaskOptions taskOptions = new Runtime.ImportEdocTaskOptions();
                taskOptions.Profile = this.GetProfile(context);
                var entryInformation = GetEntryInformation(context);
                taskOptions.Entry = ConvertEntryInformationToTaskEntry(entryInformation);
                taskOptions.ElectronicDocument = file;
                level = 11;
                // A missing AdditionalOptions is replaced by a new AdvancedOptions, so the task
                // always carries one, with its OverrideAndDontWarn default.
                if (Options.AdditionalOptions != null)
                {
                    level = 12;
                    taskOptions.AdditionalOptions = Options.AdditionalOptions.Clone();
                    level = 13;
                }
                else
                {
                    taskOptions.AdditionalOptions = new AdvancedOptions();
                }
                level = 14;
                // Verification runs only after the whole options object is built; a failure here
                // carries level 14.
                ActivityUtils.VerifyEntry(entryInformation, taskOptions.Profile.Profile.Repository, context);
                level = 15;
                return taskOptions;
            }
            catch (Exception e)
            {
                // Example: if FilePath and Options.FilePath are both null, file.Clone throws with
                // level 4, while a null Options throws with level 3.
                e.Data["level"] = level;
                throw;
            }
        }
    }
}
