using System;
using System.Workflow.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Configuration;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Runtime.Systems.Tasks
{
    /// <summary>
    /// What a running task knows of where it comes from, and the data sent to it while it runs.
    /// </summary>
    public class TaskExecutorContext : SubsystemContextBase
    {
        public Guid InstanceId { get; set; }

        public int WorkflowId { get; set; }

        public string WorkflowName { get; set; }

        public string ActivityName { get; set; }

        public Guid TaskToken { get; set; }

        /// <summary>Raised when the workflow sends data to the running task.</summary>
        public event EventHandler<TaskDataEventArgs> DataReceived;

        internal void OnDataReceived(string correlationId, object data)
        {
            EventHandler<TaskDataEventArgs> handler = this.DataReceived;
            if (handler != null)
                handler(this, new TaskDataEventArgs(correlationId, data));
        }
    }

    public class TaskDataEventArgs : EventArgs
    {
        public TaskDataEventArgs(string correlationId, object data)
        {
            this.CorrelationId = correlationId;
            this.Data = data;
        }

        public string CorrelationId { get; private set; }

        public object Data { get; private set; }
    }

    /// <summary>
    /// Base of the executors of one task type, with options of type T.
    /// </summary>
    public abstract class TaskExecutorBase<T> : IExecutor
    {
        private ITaskRuntime runtime;
        private TaskExecutorElement configuration;

        protected ITaskRuntime Runtime
        {
            get { return this.runtime; }
        }

        /// <summary>The task type this executor is configured for.</summary>
        protected virtual string TaskType
        {
            get { return this.configuration != null ? this.configuration.TaskType : null; }
        }

        public void Initialize(IRuntime runtime, TaskExecutorElement configuration)
        {
            this.runtime = runtime as ITaskRuntime;
            this.configuration = configuration;
        }

        public IResult Execute(object options, SubsystemContextBase statusContext)
        {
            return this.Execute((T)options, (TaskExecutorContext)statusContext);
        }

        protected abstract ITaskResult Execute(T options, TaskExecutorContext status);

        public virtual void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
        }

        public virtual void NotifyWorkflowRuntimeDeleted(WorkflowRuntime runtime)
        {
        }

        public virtual bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            return false;
        }

        public virtual void PerformMaintenance(SubsystemContextBase subsystemContext, GCContext collectionContext)
        {
        }
    }
}
