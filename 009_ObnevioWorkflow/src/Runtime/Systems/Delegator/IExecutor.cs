using System;
using System.Collections.Generic;
using System.Workflow.Runtime;
using Obnevio.Workflow.Configuration;

namespace Obnevio.Workflow.Runtime.Systems.Delegator
{
    /// <summary>
    /// A runtime that hands work to executors.
    /// </summary>
    public interface IRuntime
    {
        string Name { get; }
    }

    /// <summary>
    /// Runs one kind of work for a runtime, and adds the services the workflows use to submit it.
    /// </summary>
    public interface IExecutor
    {
        void Initialize(IRuntime runtime, TaskExecutorElement configuration);

        IResult Execute(object options, SubsystemContextBase statusContext);

        void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime);

        void NotifyWorkflowRuntimeDeleted(WorkflowRuntime runtime);

        bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType);

        void PerformMaintenance(SubsystemContextBase subsystemContext, GCContext collectionContext);
    }

    /// <summary>
    /// The outcome of one execution: its results, or the error that stopped it and whether and
    /// when it is to be tried again.
    /// </summary>
    public interface IResult
    {
        object[] Results { get; }

        Exception CriticalError { get; }

        bool Retry { get; }

        /// <summary>Time to wait before the next try; null for the runtime's default.</summary>
        TimeSpan? NextRetryAttempt { get; }

        /// <summary>Most tries after the first; 0 for the runtime's default.</summary>
        int MaxRetryCount { get; }
    }

    public class WorkResult : IResult
    {
        private object[] results = new object[0];

        public object[] Results
        {
            get { return this.results; }
        }

        public Exception CriticalError { get; set; }

        public bool Retry { get; set; }

        public TimeSpan? NextRetryAttempt { get; set; }

        public int MaxRetryCount { get; set; }

        public bool HasResult
        {
            get { return this.results.Length > 0; }
        }

        public void SetResult(object[] results)
        {
            this.results = results ?? new object[0];
        }

        public void SetResult(object result)
        {
            this.results = new object[] { result };
        }

        public object GetResult(int index)
        {
            return this.results[index];
        }
    }
}
