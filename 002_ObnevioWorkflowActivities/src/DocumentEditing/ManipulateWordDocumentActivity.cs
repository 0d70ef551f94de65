/*
 * Turns the activity's configured options into options for a Word document manipulation task, and
 * applies that task's results back to the workflow. GetTaskOptions works on Clone() results of the
 * configured manipulations and save options, and resolves tokens in them through
 * ProcessManipulations and ProcessSaveDocumentOptions. ProcessResults records the result file, may
 * copy it over the input document, and sets the "Email" token. GetTaskOptions clears that token
 * when SaveEmailToken is set, and ProcessResults sets it again afterwards.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow.Activities.DocumentEditing.Runtime;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>
    /// Manipulate Word Document Activity
    /// </summary>
    public class ManipulateWordDocumentActivity : DocumentEditingActivity
    {
        static ManipulateWordDocumentActivity()
        {
        }

        /// <summary>
        /// Gets or sets the options that hold the information needed for the activity operation
        /// </summary>
        public ManipulateWordDocumentActivityOptions Options
        {
            // The explicit cast throws InvalidCastException if OptionsBase holds any other options
            // type; a null OptionsBase passes through as null.
            get { return (ManipulateWordDocumentActivityOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        #region DocumentEditingActivity Members

        /// <summary>
        /// Gets the task options.
        /// </summary>
        protected override IDocumentTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            // One token service serves both jobs here: resolving tokens in option text and
            // clearing the Email token.
            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            // Get the directory of the process instance
            WFDirectoryInfo sourceDirectoryName = new WFDirectoryInfo(QualifiedName, context.Activity);

            ManipulateWordDocumentTaskOptions retVal = new ManipulateWordDocumentTaskOptions();

            retVal.IsDebugging = ActivityUtils.IsDebuggingEnabled(context);
            retVal.FileDirectory = sourceDirectoryName.FullName;
            // The process instance directory is passed along with the configured path, so the
            // input file is located from that same directory.
            retVal.InputDocument = GetInputFile(context, Options.FilePath, true, sourceDirectoryName);

            // ProcessManipulations assigns resolved values to the objects it is given and returns
            // that same instance, so it receives a Clone() rather than Options.Manipulations
            // itself.
            retVal.ManipulationOptions = ProcessManipulations(context, tokenService,
                 Options.Manipulations.Clone());

            retVal.SaveOptions = ProcessSaveDocumentOptions(context, tokenService,
                Options.SaveOptions.Clone());

            // The Email token is emptied before the task runs. ProcessResults then sets it from
            // the task's result, or leaves it empty.
            if (Options.SaveOptions.SaveEmailToken)
            {
                tokenService.SetTokenValue(context.Activity, "Email", String.Empty);
            }
            return retVal;
        }

        /// <summary>
        /// Processes the <see cref="TaskResults"/>.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            // Only a successful run with results reaches the overwrite and email-token steps; any
            // other outcome just empties the Email token when SaveEmailToken is set.
            if(results.SuccessWithResults)
            {
                ManipulateWordDocumentTaskResults manipulateResults = results.GetFirstResult<
                                ManipulateWordDocumentTaskResults>();

                // ResultFile is assigned first because the overwrite below copies from
                // ResultFile's WorkflowPath.
                ResultFile = manipulateResults.FileBookmark;
                if (Options.SaveOptions.OverwriteInputDocument)
                {
                    WorkflowFileData docToOverwrite = FilePath;
                    WorkflowFileData fileToOverwriteWith = ResultFile;
                    // The flag checks run in order, so a file flagged as both a local Windows file
                    // and a workflow attachment gets only the Windows warning. Only input files
                    // with neither flag are actually replaced.
                    if (docToOverwrite.Flags.HasFlag(WorkflowFileFlags.LocalWindowsFile))
                    {
                        TrackWarning(ActivityWarnings.WindowsFilesCanNotBeOverwritten);
                    }
                    else if (docToOverwrite.Flags.HasFlag(WorkflowFileFlags.WorkflowAttachment))
                    {
                        TrackWarning(ActivityWarnings.WorkflowAttachmentsCanNotBeOverwritten);
                    }
                    else
                    {
                        WFFileInfo localFileToOverwrite = new WFFileInfo(fileToOverwriteWith.WorkflowPath);
                        WFFileInfo docToOverwriteWFFileInfo = new WFFileInfo(docToOverwrite.WorkflowPath);
          
                        // Passing true lets the copy replace the existing input document at its
                        // full path.
                        localFileToOverwrite.CopyTo(docToOverwriteWFFileInfo.FullName, true);
                    }
                }
                // An Email token returned by the task takes precedence over everything else. When
                // it is null, the token is emptied only if SaveEmailToken is set; otherwise it is
                // left as it was.
                if(manipulateResults.EmailToken != null)
                {
                    tokenService.SetTokenValue(executionContext.Activity, "Email", manipulateResults.EmailToken);
                }
                else if (Options.SaveOptions.SaveEmailToken)
                {
                    tokenService.SetTokenValue(executionContext.Activity, "Email", String.Empty);
                }
            }
            else
            {
                if (Options.SaveOptions.SaveEmailToken)
                {
                    tokenService.SetTokenValue(executionContext.Activity, "Email", String.Empty);
                }
            }
        }

        #endregion

        private ManipulationOptions ProcessManipulations(ActivityExecutionContext context, 
            ITokenService tokenService, ManipulationOptions manipulationOptions)
        {
            // Tokens are resolved in both the find text and the replacement text of each
            // find/replace item.
            foreach (FindReplaceItemOption fri in manipulationOptions.FindReplaceOptions)
            {
                fri.OldValue = tokenService.ResolveTokens(context.Activity, fri.OldValue);
                fri.NewValue = tokenService.ResolveTokens(context.Activity, fri.NewValue);
            }

            foreach(MailMergeOptions mailMerge in manipulationOptions.MailMergeOptions)
            {
                // Resolves tokens in each simple merge item's field name, field value and field
                // option value.
                foreach(SimpleMergeItem item in mailMerge.SimpleMergeItems)
                {
                    item.FieldName = tokenService.ResolveTokens(context.Activity, item.FieldName);
                    item.FieldValue = tokenService.ResolveTokens(context.Activity, item.FieldValue);
                    item.FieldOptions.OptionValue = tokenService.ResolveTokens(context.Activity,
                        item.FieldOptions.OptionValue);
                }
                // Only merges that name a file property get their FileData and TableName filled
                // in. If that property holds no WorkflowFileData, FileData stays null and a
                // warning is tracked, but processing continues.
                if(!string.IsNullOrEmpty(mailMerge.FilePropertyName))
                {
                    DependencyProperty prop = DependencyProperty.FromName(
                        mailMerge.FilePropertyName, typeof(WorkflowFileData));
                    mailMerge.FileData = GetValue(prop) as WorkflowFileData;
                    if(mailMerge.FileData == null)
                    {
                        TrackWarning(WorkflowErrors.FailedToGetResults);
                    }
                    mailMerge.TableName = tokenService.ResolveTokens(context.Activity, mailMerge.TableName);
                }
            }
            return manipulationOptions;
        }

        private SaveDocumentOptions ProcessSaveDocumentOptions(ActivityExecutionContext context, ITokenService tokenService,                 
            SaveDocumentOptions saveOptions)
        {
            // FileName is the only save setting that gets token resolution here.
            saveOptions.FileName = tokenService.ResolveTokens(context.Activity, saveOptions.FileName);
            return saveOptions;
        }
    }
}
