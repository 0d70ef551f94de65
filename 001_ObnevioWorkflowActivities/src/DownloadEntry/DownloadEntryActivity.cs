/*
 * Runs the download of one entry as a workflow task. OnExecuteTask looks up the download service
 * and the token service, and CreateTask resolves tokens in the options object returned by
 * Options.Clone(). CreateTask then normalizes the file name and output path, bundles them with the
 * connection profile and entry into DownloadEntryTaskOptions, and hands them to the service. A
 * pending result leaves the activity executing under the stored TaskToken, while a direct result
 * is processed at once. ProcessResults then exposes the produced file through WorkflowFile.
 */
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.DownloadEntry.Runtime;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Connection;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.DownloadEntry
{
    /// <summary>
    /// This activities enables users to download a single Entry file.
    /// </summary>
    public class DownloadEntryActivity : SingleEntryTaskGenericActivityBase
    {
        #region Constructors
        public DownloadEntryActivity()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Typed view of OptionsBase; the getter casts, so OptionsBase must hold an
        /// ExportedEntryOptions or null.
        /// </summary>
        public ExportedEntryOptions Options
        {
            get
            {
                return (ExportedEntryOptions)OptionsBase;
            }
            set
            {
                OptionsBase = value;
            }
        }

        /// <summary>
        /// Stored as a workflow dependency property under WorkflowFileDataProperty, so it is read
        /// and written through GetValue and SetValue rather than a field; ProcessResults is what
        /// fills it.
        /// </summary>
        public WorkflowFileData WorkflowFile
        {
            get
            {
                return (WorkflowFileData)GetValue(WorkflowFileData.WorkflowFileDataProperty);
            }
            set
            {
                SetValue(WorkflowFileData.WorkflowFileDataProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Works on the object returned by Options.Clone(), so the token resolution in CreateTask
        /// writes into that object rather than into the configured Options. If the download
        /// service, the token service or the options is missing, a warning built from
        /// FailedToFindService and the download service's type name is tracked, and the activity
        /// closes without downloading.
        /// </summary>
        protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            IDownloadEntryService service = ActivityUtils.GetService<IDownloadEntryService>(executionContext);
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            ExportedEntryOptions options = Options.Clone();
            if (service != null && options != null && tokenService != null)
            {
                return CreateTask(executionContext, service, tokenService, options);
            }
            else
            {
                TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, typeof(IDownloadEntryService).Name));
                return ActivityExecutionStatus.Closed;
            }
        }

        protected ActivityExecutionStatus CreateTask(ActivityExecutionContext executionContext, IDownloadEntryService service, 
            ITokenService tokenService, ExportedEntryOptions options)
        {
            // Captured before OutputPath is token-resolved. The resolved value is what gets made
            // absolute and stored at the end.
            string outputPath = options.OutputPath;
            var entry = GetEntryInformation(executionContext);
            var connectionProfile = ActivityUtils.GetConnectionProfile(executionContext, this.ProfileId);

            // The localized entry-name and entry-ID tokens are built only when an entry is known.
            // This map is passed only when resolving Name; with no entry it stays null.
            Dictionary<string, object> localizedTokenToValueMap = null;
            if (entry != null)
            {
                localizedTokenToValueMap = new Dictionary<string, object>();
                WorkflowTokenManager.SetLocalizedTokensToCustomTokenMap(executionContext.Activity, CommonWorkflowTokens.ResourceManager, "AttachedEntryNameToken", entry.Name, localizedTokenToValueMap);
                WorkflowTokenManager.SetLocalizedTokensToCustomTokenMap(executionContext.Activity, CommonWorkflowTokens.ResourceManager, "AttachedEntryIDToken", entry.Id, localizedTokenToValueMap);
            }

            outputPath = options.OutputPath = tokenService.ResolveTokens(this, options.OutputPath);
            options.Name = tokenService.ResolveTokens(this, localizedTokenToValueMap, options.Name, true);
            options.PageRangeFilter = tokenService.ResolveTokens(this, options.PageRangeFilter);
            options.ExcludeFilter = tokenService.ResolveTokens(this, options.ExcludeFilter);
            options.IncludeFilter = tokenService.ResolveTokens(this, options.IncludeFilter);
            // The password is held encrypted, so it is decrypted first, then token-resolved, and
            // the result is assigned back to Value.
            if (options.PDFPassword != null)
            {
                options.PDFPassword.Value = tokenService.ResolveTokens(this, options.PDFPassword.Decrypt());
            }

            // validate the entry name
            if(!WFPath.IsValidFileName(options.Name))
            {
                // An invalid resolved name is passed through MakeValidFileName instead of failing
                // the activity.
                options.Name = WFPath.MakeValidFileName(options.Name);
            }

            //validate the path
            if (!string.IsNullOrEmpty(outputPath))
            {
                // A non-empty path is made absolute relative to this activity and its deletion
                // mark is cleared. An empty path skips both steps and is stored empty.
                outputPath = WFPath.CreateAbsolutePath(this, outputPath);
                WFPath.ClearDeletionMark(outputPath);
            }
            options.OutputPath = outputPath;

            // resolve watermark tokens if includeCustomizeWatermark is true 
            if (options.IncludeCustomizeWaterMark)
            {
                // Watermark, header and footer texts are token-resolved only when the custom
                // watermark is enabled; otherwise they are passed on as configured.
                options.WatermarkExportProperty.WatermarkText = tokenService.ResolveTokens(this, options.WatermarkExportProperty.WatermarkText);
                options.WatermarkExportProperty.HeaderText = tokenService.ResolveTokens(this, options.WatermarkExportProperty.HeaderText);
                options.WatermarkExportProperty.FooterText = tokenService.ResolveTokens(this, options.WatermarkExportProperty.FooterText);
            }

            DownloadEntryTaskOptions downloadEntryTaskOptions = new DownloadEntryTaskOptions();
            // A non-null ConnectionManager.CreateWithSSL overrides the profile's own UseSSL
            // setting.
            downloadEntryTaskOptions.UseSSLForProfile = ConnectionManager.CreateWithSSL ?? connectionProfile.UseSSL;
            downloadEntryTaskOptions.ConnectionProfile = connectionProfile;
            downloadEntryTaskOptions.EntryInformation = entry;
            downloadEntryTaskOptions.Options = options;
            downloadEntryTaskOptions.DownloadEntryDestination = options.OutputPath;
            // The returned TaskToken is kept on the activity. A Pending status returns Executing
            // so the activity stays open; any other status hands DirectExecuteResults to
            // ProcessTaskDirectlyExecutedEvent and returns its status.
            ExecuteTaskResult result = service.Execute(CreateExecuteOptions(executionContext), downloadEntryTaskOptions);
            TaskToken = result.TaskToken;
            if (result.Status == ExecuteTaskStatus.Pending)
                return ActivityExecutionStatus.Executing;
            return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions options = base.CreateExecuteOptions(context);
            // The server option RunDownloadActivitiesAsTasks becomes NeverExecuteDirectly on the
            // options that CreateTask passes to service.Execute. The cast requires the option to
            // hold a bool.
            options.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunDownloadActivitiesAsTasks);
            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // WorkflowFile is set only when the results succeed with content, and then to the
            // first WorkflowFileData among them; otherwise its earlier value stays.
            if (results.SuccessWithResults)
            {
                WorkflowFile = results.GetFirstResult<WorkflowFileData>();
            }
        }

        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            // Returns the same IDownloadEntryService type that OnExecuteTask uses to start the
            // task.
            return ActivityUtils.GetService<IDownloadEntryService>(context);
        }
    }
}
