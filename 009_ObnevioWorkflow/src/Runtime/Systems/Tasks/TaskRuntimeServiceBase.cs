using System;
using System.Workflow.Runtime.Hosting;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Runtime.Systems.Tasks
{
    /// <summary>
    /// A runtime that runs the tasks workflows submit, through the executor registered for each
    /// task type.
    /// </summary>
    public interface ITaskRuntime : IRuntime
    {
        ExecuteTaskResult Execute(TaskRequest request);

        void SendTaskData(Guid taskToken, string requestId, object data);
    }

    /// <summary>
    /// One task submitted by an activity.
    /// </summary>
    public sealed class TaskRequest
    {
        public string TaskType { get; set; }

        public ExecuteTaskOptions ExecuteOptions { get; set; }

        public ITaskOptionsSerialize TaskOptions { get; set; }

        /// <summary>The workflow runtime that receives the result of a queued task.</summary>
        public System.Workflow.Runtime.WorkflowRuntime WorkflowRuntime { get; set; }

        public int WorkflowId { get; set; }

        public string WorkflowName { get; set; }
    }

    /// <summary>
    /// The service a workflow runtime holds for one task type: activities submit their tasks to
    /// it, and it passes them to the task runtime.
    /// </summary>
    public abstract class TaskRuntimeServiceBase : WorkflowRuntimeService, ITaskServiceBase
    {
        private readonly ITaskRuntime taskRuntime;

        protected TaskRuntimeServiceBase(ITaskRuntime runtime)
        {
            this.taskRuntime = runtime;
        }

        /// <summary>Name of the type of task this service handles.</summary>
        protected abstract string TaskType { get; }

        public ExecuteTaskResult Execute(ExecuteTaskOptions executeOptions, ITaskOptionsSerialize taskOptions)
        {
            IWorkflowRuntimeInfo info = this.Runtime as IWorkflowRuntimeInfo;
            return this.taskRuntime.Execute(new TaskRequest
            {
                TaskType = this.TaskType,
                ExecuteOptions = executeOptions,
                TaskOptions = taskOptions,
                WorkflowRuntime = this.Runtime,
                WorkflowId = info != null ? info.WorkflowId : 0,
                WorkflowName = info != null ? info.DisplayName : null
            });
        }

        public void SendTaskData(Guid taskToken, string requestId, object data)
        {
            this.taskRuntime.SendTaskData(taskToken, requestId, data);
        }
    }
}
