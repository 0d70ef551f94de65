using System;
using System.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.DownloadEntry.Runtime
{
    /// <summary>
    /// A task executor for executing a
    /// <see cref="T:Obnevio.Workflow.Activities.DownloadEntry.Runtime.DownloadEntryTaskOptions" />.
    /// </summary>
    public class DownloadEntryTaskExecutor : CallActivityProcessorTaskExecutor
    {
        /// <summary>
        /// Identifies this executor as the external processor process for downloading an entry.
        /// </summary>
        protected override Obnevio.Workflow.Activities.ExternalProcessorProcess Process
        {
            get
            {
                return ExternalProcessorProcess.DownloadEntry;
            }
        }

        /// <summary>
        /// Notification method called when the task executor is added to a workflow runtime.
        /// </summary>
        /// <remarks>
        /// If you override this method, you must invoke the
        /// <see langword="base" /> class's  <see cref="M:Obnevio.Workflow.Runtime.Systems.Tasks.TaskExecutorBase.NotifyWorkflowRuntimeAdded(System.Workflow.Runtime.WorkflowRuntime)" /> method.
        /// </remarks>
        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // The task service is registered before the base notification so it exists when base
            // setup runs.
            runtime.AddService(new DownloadEntryTaskService(this.Runtime, TaskType));
            base.NotifyWorkflowRuntimeAdded(runtime);
        }

        /// <summary>
        /// Adds a service that is required by task execution.
        /// </summary>
        /// <returns>
        /// Returns <see langword="true" /> if the service of the specified type has been added to the <paramref name="runtime" />, <see langword="false" /> otherwise.
        /// </returns>
        /// <remarks>
        /// <para>This method is called if an
        /// exception of type
        /// <see cref="T:Obnevio.Workflow.Runtime.Systems.Tasks.TaskServiceMissingException" />
        /// is thrown by the <see cref="M:Obnevio.Workflow.Runtime.Systems.Tasks.TaskExecutor.TryExecute(Obnevio.Workflow.Runtime.Systems.Tasks.TaskExecutionState@,System.Object)" /> method, indicating that execution failed because a required task service was not available.</para>
        /// <para>The <paramref name="taskServiceType" /> parameter indicates the type of missing service that must be added to the <paramref name="runtime" /> for the executor to run successfully. This method
        /// should add a service of the specified type if possible. Consider the following
        /// when handling the missing service:</para>
        /// <list type="bullet">
        /// <item>If the <c>HandleMissingTaskService</c> method
        /// returns <see langword="true" />, the <c>TryExecute</c> method will perform another
        /// attempt to execute the task. Different services maybe requested after each attempt,
        /// so multiple calls to this method may occur.</item>
        /// <item>If the
        /// <c>TryExecute</c> method is used to run the executor asynchronously, it may be possible
        /// for services to become disposed while the task is executing. In this scenario the
        /// contents of the task may not work correctly and finishing will not be notified
        /// until the task completes. Task developers should consider this possibility and
        /// attempt to mitigate the potential impact.</item>
        /// </list>
        /// </remarks>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // Covers the service interface and any type derived from it. Each call adds a new
            // service instance, and returning true makes TryExecute try again.
            if (typeof(IDownloadEntryService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new DownloadEntryTaskService(this.Runtime, TaskType));
                return true;
            }
            // Other missing services are not handled here, so execution is reported as unable to
            // continue.
            return false;
        }
    }
}
