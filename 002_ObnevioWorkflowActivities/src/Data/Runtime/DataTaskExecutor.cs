/*
 * Task executor for data activities. It registers a DataTaskService with the workflow runtime and
 * rewrites the optional additional-results path to a local file path before execution. It then
 * runs the query either in this process through InProcessDataExecutor or, when the server is set
 * to use external worker processes, through the base class.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Workflow.Runtime;
using System;
namespace Obnevio.Workflow.Activities.Data.Runtime
{
    public class DataTaskExecutor : CallActivityProcessorTaskExecutor
    {
        /// <summary>
        /// Gets the bool indicating whether data queries should run in process
        /// </summary>
        protected bool RunInProcess
        {
            get
            {
                // Read from the server options on each access, so a change to that option affects
                // the next Execute call.
                bool externalWorkers = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.ExternalWorkerProcess);

                return !externalWorkers;
            }
        }

        /// <summary>
        /// This allows for glue processor overrides.
        /// </summary>
        protected override ExternalProcessorProcess Process
        {
            get { return ExternalProcessorProcess.Data; }
        }

        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // The same service is also created on demand in HandleMissingTaskService if the
            // runtime asks for it first.
            runtime.AddService(new DataTaskService(Runtime, TaskType));
        }

        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // Returning true tells the caller that the requested service type is now available.
            if (typeof(IDataService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new DataTaskService(Runtime, TaskType));
                return true;
            }
            return false;
        }

        protected override void ProcessOptions(ITaskOptionsSerialize options, FileContext context)
        {
            if (options is DataTaskOptions)
            {
                DataTaskOptions dataOptions = (DataTaskOptions) options;
                string additionalResult = dataOptions.AdditionalResultPath;
                if (!string.IsNullOrEmpty(additionalResult))
                {
                    // The stored path is replaced by the local Windows path of the file, and the
                    // file reference is disposed once the path has been read.
                    WFFileInfo wfi = new WFFileInfo(additionalResult);
                    using (WindowsFileRef localFile = wfi.GetWindowsFileReference())
                    {
                        dataOptions.AdditionalResultPath = localFile.WindowsPath;
                    }
                }

            }
            base.ProcessOptions(options, context);
        }

        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {

            if (RunInProcess)
            {
                TaskResult result = new TaskResult();
                try
                {
                    DataTaskOptions dataOptions = (DataTaskOptions)options;

                    // The executor keeps this same options object, so the path rewrite done by
                    // ProcessOptions below is still seen when it runs.
                    InProcessDataExecutor executor = new InProcessDataExecutor(dataOptions);
                    FileContext filecontext = new FileContext();
                    InitializeTaskFiles(status, options, filecontext);
                    ProcessOptions(options, filecontext);
                    executor.Execute();
                    object resultObject = null;
                    // No data is passed back in the result; the query output is in the files named
                    // by the options.
                    result.SetResult(resultObject);
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed cast of the options, is returned as a
                    // critical error rather than thrown.
                    result.CriticalError = ex;
                }
                return result;
            }
            else
            {
                return base.Execute(options, status);
            }
        }
    }
}
