/*
 * Runs web tasks and registers the web task service with each workflow runtime. Execute handles
 * only HttpWebRequestTaskOptions: it builds a new WebRequestService per call that shares the
 * executor's single MimeMap, sends the request, copies its warnings, translates any critical error
 * into retry settings and attaches the results. Any other option type yields an empty TaskResult.
 */
using System;
using System.Workflow.Runtime;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;

using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Web.Runtime
{
    /// <summary>
    /// An executor used to run Web tasks
    /// </summary>
    public class WebTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
    {
        private MimeMap mimeMap = new MimeMap();

        /// <summary>
        /// Handles the missing task service.
        /// </summary>
        /// <param name="runtime">The runtime.</param>
        /// <param name="taskServiceType">Type of the task service.</param>
        /// <returns>true when the service type is a web task service</returns>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // Creates the service on demand only for service types compatible with
            // IWebTaskService; returning false leaves other types to other handlers.
            if (typeof(IWebTaskService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new WebTaskService(this.Runtime, this.TaskType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// When notified of the workflow runtime added.
        /// </summary>
        /// <param name="runtime">Workflow runtime that was added.</param>
        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            runtime.AddService(new WebTaskService(this.Runtime, this.TaskType));
        }

        /// <summary>
        /// Executes the specified options.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="status">The status.</param>
        /// <returns>
        /// Result of web task.
        /// </returns>
        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {
            TaskResult result = new TaskResult();

            // Collect and persist results
            if (options is HttpWebRequestTaskOptions)
            {
                HttpWebRequestTaskOptions requestOptions = options as HttpWebRequestTaskOptions;

                // The parameterless constructor leaves isTest false, so files go through the
                // workflow file layer.
                IWebRequestService requestService = new WebRequestService() { Options = requestOptions, MimeMap = this.mimeMap };
                requestService.SendWebRequest();

                HttpWebRequestTaskResults requestResults = requestService.Results;
                // Warnings are copied before the critical error is handled, so an error reported
                // as a warning comes last.
                foreach (object warning in requestService.Warnings)
                {
                    result.AddWarning(warning);
                }                

                ProcessCriticalError(result, requestService);
                // Return results
                result.SetResult(requestResults);
            }

            return result;
        }

        /// <summary>
        /// ThrowAnError makes the exception the task's critical error, ReportAWarning adds it as a
        /// warning, and any other option records neither. The retry flag is always copied, while a
        /// zero duration or count leaves the result's own value.
        /// </summary>
        private static void ProcessCriticalError(TaskResult result, IWebRequestService webRequestService)
        {
            if (webRequestService.CriticalError != null)
            {
                var error = webRequestService.CriticalError;
                var exception = error.Item1;

                if (error.Item2.ReportingOption == HttpExceptionReportingOption.ThrowAnError)
                {
                    result.CriticalError = exception;
                }
                else if(error.Item2.ReportingOption == HttpExceptionReportingOption.ReportAWarning)
                {
                    result.AddWarning(exception);
                }

                if (error.Item2 != null)
                {
                    result.Retry = error.Item2.ShouldRetry;

                    if (error.Item2.RetryDurationInSeconds > 0)
                    {
                        result.NextRetryAttempt = TimeSpan.FromSeconds(error.Item2.RetryDurationInSeconds);
                    }

                    if (error.Item2.MaxRetryCount > 0)
                    {
                        result.MaxRetryCount = error.Item2.MaxRetryCount;
                    }
                }
            }
        }
    }
}
