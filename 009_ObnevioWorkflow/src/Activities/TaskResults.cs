using System;
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime.Systems.Delegator;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// The result an executor returns for a task.
    /// </summary>
    public interface ITaskResult : IResult
    {
    }

    /// <summary>
    /// A task's result objects with the warnings and messages the task gave, or the error that
    /// stopped it and whether it is to be tried again.
    /// </summary>
    [Serializable]
    public class TaskResult : WorkResult, ITaskResult
    {
        private readonly List<object> warnings = new List<object>();
        private readonly List<string> messages = new List<string>();

        public List<object> Warnings
        {
            get { return this.warnings; }
        }

        public List<string> Messages
        {
            get { return this.messages; }
        }

        public void AddWarning(object warning)
        {
            this.warnings.Add(warning);
        }

        public void AddWarnings(IEnumerable<object> warnings)
        {
            this.warnings.AddRange(warnings);
        }

        public void AddMessage(string message)
        {
            this.messages.Add(message);
        }
    }

    /// <summary>
    /// How a submitted task went: run at once (its result in DirectExecuteResults) or queued, to
    /// come back later on the workflow queue named by its token. The other names are the queued
    /// state under the names the activities use for it.
    /// </summary>
    public enum ExecuteTaskStatus
    {
        Executed,
        Queued,
        Pending = Queued,
        Executing = Queued,
        Started = Queued,
        Submitted = Queued,
        Async = Queued,
        SentToTaskService = Queued,
        TaskCreated = Queued,
        WillCompleteAsynchronously = Queued
    }

    public class ExecuteTaskResult
    {
        public Guid TaskToken { get; set; }

        public ExecuteTaskStatus Status { get; set; }

        public TaskResult DirectExecuteResults { get; set; }
    }

    /// <summary>
    /// How an activity wants its task run.
    /// </summary>
    [Serializable]
    public class ExecuteTaskOptions
    {
        public Guid InstanceId { get; set; }

        public string ActivityName { get; set; }

        /// <summary>Names the workflow queue the result of a queued task is delivered to.</summary>
        public Guid TaskToken { get; set; }

        /// <summary>Always queue the task, even when it could run at once.</summary>
        public bool NeverExecuteDirectly { get; set; }

        /// <summary>
        /// Return the critical error of a task run at once to the activity rather than queueing
        /// the task to be tried again.
        /// </summary>
        public bool ReturnDirectlyExecutedCriticalErrors { get; set; }

        /// <summary>Called with the error of a task run at once before it is queued to be tried again.</summary>
        [NonSerialized]
        private Action<Exception> beforeRetryErrorCallback;

        public Action<Exception> BeforeRetryErrorCallback
        {
            get { return this.beforeRetryErrorCallback; }
            set { this.beforeRetryErrorCallback = value; }
        }
    }

    /// <summary>
    /// A task's result as the activity processes it. The activity closes after ProcessResults
    /// unless ProcessResults leaves ExecutionStatus at Executing.
    /// </summary>
    public class TaskResults
    {
        private List<object> resultObjects = new List<object>();

        public TaskResults()
        {
            this.ExecutionStatus = ActivityExecutionStatus.Closed;
            this.ThrowCriticalError = true;
        }

        public TaskResults(TaskResult result, bool directlyExecuted)
            : this()
        {
            this.DirectlyExecuted = directlyExecuted;
            if (result != null)
            {
                this.resultObjects.AddRange(result.Results);
                this.CriticalError = result.CriticalError;
                this.Result = result;
            }
        }

        /// <summary>The executor's result, when there was one.</summary>
        public TaskResult Result { get; private set; }

        public bool DirectlyExecuted { get; set; }

        /// <summary>Set once the activity has stopped listening for the task and closed.</summary>
        internal bool CleanedUp { get; set; }

        public Exception CriticalError { get; set; }

        /// <summary>Whether the activity raises the critical error once the results are processed.</summary>
        public bool ThrowCriticalError { get; set; }

        public ActivityExecutionStatus ExecutionStatus { get; set; }

        public bool CloseActivity
        {
            get { return this.ExecutionStatus == ActivityExecutionStatus.Closed; }
            set { this.ExecutionStatus = value ? ActivityExecutionStatus.Closed : ActivityExecutionStatus.Executing; }
        }

        public List<object> ResultObjects
        {
            get { return this.resultObjects; }
        }

        public int ResultCount
        {
            get { return this.resultObjects.Count; }
        }

        public bool SuccessWithResults
        {
            get { return this.CriticalError == null && this.resultObjects.Count > 0; }
        }

        /// <summary>The first result object of type T, or default(T).</summary>
        public T GetFirstResult<T>()
        {
            foreach (object result in this.resultObjects)
            {
                if (result is T)
                    return (T)result;
            }
            return default(T);
        }
    }

    /// <summary>
    /// The service an activity submits its tasks to.
    /// </summary>
    public interface ITaskServiceBase
    {
        ExecuteTaskResult Execute(ExecuteTaskOptions executeOptions, Obnevio.Workflow.ComponentModel.ITaskOptionsSerialize taskOptions);

        /// <summary>Sends data to the running task of the token.</summary>
        void SendTaskData(Guid taskToken, string requestId, object data);
    }
}
