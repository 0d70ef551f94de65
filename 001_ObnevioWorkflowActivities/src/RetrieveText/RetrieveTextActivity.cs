/*
 * Builds the settings for a task that pulls text from a repository entry, then publishes the
 * task's output as a workflow token. GetTaskOptions collects the profile, the entry, a copy of the
 * activity options with token-resolved page ranges, and a file path of the form
 * "{QualifiedName}\TokenFile". ProcessResults looks for the text file at that same path, falls
 * back to a bare "TokenFile" path, and wraps the file in one file token or in one token per page.
 * The token "RetrieveTextActivity_TextToken" is set on every call, holding an empty string when
 * nothing was found.
 */
using System.Workflow.ComponentModel;
using System.Drawing.Design;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Design;
using System.ComponentModel.Design;
using Obnevio.Workflow.ComponentModel.IO;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.RetrieveText
{
    public sealed class RetrieveTextActivity : SingleEntryTaskObnevioActivityBase
    {
        #region Properties

        /// <summary>
        /// Typed view of OptionsBase; the cast throws InvalidCastException if OptionsBase holds
        /// some other type.
        /// </summary>
        public RetrieveTextOptions Options
        {
            get
            {
                return (RetrieveTextOptions)this.OptionsBase;
            }
            set
            {
                this.OptionsBase = value;
            }
        }

        #endregion

        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            // gather properties
            RetrieveTextTaskOptions taskOptions = new RetrieveTextTaskOptions();

            EntryInformation82 thisEntryInformation = GetEntryInformation(context);

            taskOptions.Profile = this.GetProfile(context);
            taskOptions.Entry = ConvertEntryInformationToTaskEntry(thisEntryInformation);
            // The page range resolved below is assigned on the object returned by Clone, not on
            // this.Options directly.
            taskOptions.Options = this.Options.Clone();

            // Resolve Tokens using the TokenService
            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            // Grab the page ranges and resolve the tokens on them.
            taskOptions.Options.PageRange = tokenService.ResolveTokens(this, taskOptions.Options.PageRange);
            
            // Verify the entry.
            ActivityUtils.VerifyEntry(thisEntryInformation, taskOptions.Profile.Profile.Repository, context);

            // Grab the filepath.
            WFFileInfo fileInfo = new WFFileInfo(string.Format("{0}\\TokenFile", context.Activity.QualifiedName), context.Activity);
            // ProcessResults checks this same qualified path first when it looks for the output
            // file.
            taskOptions.FilePath = fileInfo.FullName;

            return taskOptions;
        }
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // The empty string stays the token value whenever the task fails, the file is missing,
            // or the multi-valued result is null.
            object tokenValue = string.Empty;
            // Lets just build our token, no matter what the result is.
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            
            if (results.SuccessWithResults)
            {
                WFFileInfo fileInfo = new WFFileInfo(string.Format("{0}\\TokenFile", executionContext.Activity.QualifiedName), executionContext.Activity);
                if (!fileInfo.Exists) // Backwards compatibility, file may have been created from an earlier version of this module
                {
                    fileInfo = new WFFileInfo("TokenFile", executionContext.Activity);
                    if (!fileInfo.Exists)
                    {
                        // When neither file exists, the qualified path is restored so the warning
                        // below names that location.
                        fileInfo = new WFFileInfo(string.Format("{0}\\TokenFile", executionContext.Activity.QualifiedName), executionContext.Activity);
                    }
                }
                if (fileInfo.Exists)
                {
                    // With multi-valued tokens, each page becomes a token spanning its start and
                    // end positions in the one file. For example, pages (0,120) and (120,300) give
                    // two tokens on the same file.
                    if (Options.CreateMultiValuedToken)
                    {
                        RetrieveTextTaskResult retrieveResult = results.GetFirstResult<RetrieveTextTaskResult>();
                        if (retrieveResult != null)
                        {
                            List<WFFileToken> tokenList = new List<WFFileToken>();
                            foreach (RetrieveTextTaskResultPage page in retrieveResult.Pages)
                            {
                                tokenList.Add(new WFFileToken(fileInfo.FullName, page.StartPosition, page.EndPosition));
                            }
                            tokenValue = tokenList;
                        }
                    }
                    else
                    {
                        // A single token refers to the whole file.
                        tokenValue = new WFFileToken(fileInfo.FullName);
                    }
                }
                else
                {
                    TrackWarning(WER.NewInvalidOperationException(WFErr.FileNotFound, fileInfo.FullName));
                }
            }
            // Reached on every path, so the token is always set, even after failure.
            tokenService.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "RetrieveTextActivity_TextToken", tokenValue);
        }
    }
}
