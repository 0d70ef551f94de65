/*
 * Runs a repository entry lookup as a workflow task. It copies the activity's search, filter,
 * column, field and sort settings into a task-options object and hands that to the search service.
 * It then either waits while the task is pending or processes the results returned with the call.
 * ProcessResults stores the output file as the activity's entry data, tracks a message that
 * depends on the count and publishes the count as tokens. The same ISearchService from the
 * execution context is used both to run the task and as the task service.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Workflow.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.FindEntry
{
    public class FindEntriesTaskActivity : ProfileTaskGenericActivityBase
    {
        public FindEntriesOptions Options
        {
            get { return (FindEntriesOptions)OptionsBase; }
            set { OptionsBase = value; }
        }

        /// <summary>
        /// Reads the dependency property that ProcessResults fills with the result file.
        /// </summary>
        public WorkflowFileData OutputEntries
        {
            get { return (WorkflowFileData)GetValue(WorkflowFileData.WorkflowFileDataProperty); }
        }

        internal FindEntriesTaskOptions CreateTaskOptions(ActivityExecutionContext executionContext, FindEntriesOptions options, Activity activity, ITokenService tokenService)
        {
            var taskOption = new FindEntriesTaskOptions();
            taskOption.Profile = GetProfile(executionContext);

            taskOption.FindById = options.Search.FindById;
            // Only one of EntryID or Path becomes the lookup value, chosen by FindById; for
            // example, with FindById false the Path text is sent.
            taskOption.Value = options.Search.FindById ? options.Search.EntryID : options.Search.Path;
            // Returning Children turns shortcut resolution on regardless of the ResolveShortcut
            // setting.
            taskOption.ResolveFindByShortcut = options.Search.ResolveShortcut || options.Search.ReturnOption == FindEntriesReturnOptions.Children;
            taskOption.ReturnOption = options.Search.ReturnOption;

            taskOption.ColumnOptions = options.ColumnOptions.Clone();
            taskOption.FieldOptions = options.FieldOptions.Clone();
            taskOption.SortOptions = options.SortingOptions.Clone();
            taskOption.Types = options.FilterOptions.Types;
            taskOption.ResolveDocumentShortcuts = options.FilterOptions.ResolveDocumentShortcuts;
            taskOption.ResolveFolderShortcuts = options.FilterOptions.ResolveFolderShortcuts;

            // Tokens are resolved only in the lookup value, and only after it has been chosen;
            // without a token service the raw value is sent.
            if (tokenService != null)
            {
                taskOption.Value = tokenService.ResolveTokens(activity, taskOption.Value);
            }

            // The workflow path is built from the activity's Name plus ".xml" together with the
            // executing activity.
            WFFileInfo xmlFile = new WFFileInfo(this.Name + ".xml", activity);
            taskOption.WorkflowPath = xmlFile.FullName;

            return taskOption;
        }

        protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            ISearchService service = ActivityUtils.GetService<ISearchService>(executionContext);
            // Works on a clone of the configured options rather than on Options itself.
            FindEntriesOptions options = this.Options.Clone();
            // Without the search service the activity tracks a warning, unsubscribes itself and
            // closes instead of raising an error.
            if (service == null || options == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, new object[] { "ISearchService" }));
                this.Unsubscribe(executionContext, this);
                return ActivityExecutionStatus.Closed;
            }
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            var taskActivity = CreateTaskOptions(executionContext, options, executionContext.Activity, tokenService);
            var executeTaskResult = service.Execute(this.CreateExecuteOptions(executionContext), taskActivity);
            // The task token is kept whether the task runs now or stays pending.
            this.TaskToken = executeTaskResult.TaskToken;
            // A pending task leaves the activity Executing; otherwise the results returned with
            // the call are processed at once.
            if (executeTaskResult.Status == ExecuteTaskStatus.Pending)
            {
                return ActivityExecutionStatus.Executing;
            }
            return ProcessTaskDirectlyExecutedEvent(executionContext, executeTaskResult.DirectExecuteResults);
        }

        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions executeTaskOptions = base.CreateExecuteOptions(context);
            // Replaces the base setting with a server-wide option, cast straight to bool.
            executeTaskOptions.NeverExecuteDirectly = (bool)ServerApplication.GetOptions().GetServerOption((WorkflowServerOptionType)219);
            return executeTaskOptions;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Errors in these results are not escalated as critical.
            results.ThrowCriticalError = false;
            // count stays 0 when the task failed or gave no first result, so those cases publish 0
            // to the tokens.
            int count = 0;
            if (results.SuccessWithResults)
            {
                FindEntriesTaskResult firstResult = results.GetFirstResult<FindEntriesTaskResult>();
                if (firstResult != null)
                {
                    WorkflowFileData data = new WorkflowFileData(firstResult.OutputFile, WorkflowFileFlags.AllowChangeable);
                    SetValue(WorkflowFileData.WorkflowFileDataProperty, data);
                    count = firstResult.Count;
                }
                // A successful task with no first result still reaches this switch with count 0
                // and tracks the no-entry message.
                switch (count)
                {
                    case 0:
                        this.TrackInformation(ActivityWarnings.FindEntriesActivity_Track_NoEntry);
                        break;

                    case 1:
                        this.TrackInformation(ActivityWarnings.FindEntriesActivity_Track_OneEntry);
                        break;

                    default:
                        // For example, count 5 formats the many-entries message with 5.
                        this.TrackInformation(String.Format(ActivityWarnings.FindEntriesActivity_Track_MoreThanOneEntry, count));
                        break;
                }
            }
            var tokenService = ActivityUtils.GetTokenService(executionContext);
            // Both token names receive the same count, and they are written even when the search
            // failed.
            if (tokenService != null)
            {
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, executionContext.Activity, "ResultsCount", count);
                tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, executionContext.Activity, "EntriesFoundCountToken", count);
            }
        }

        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            // This is the same ISearchService that OnExecuteTask calls.
            return ActivityUtils.GetService<ISearchService>(context);
        }
    }
}
