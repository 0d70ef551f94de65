using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Base of the workflow's activities: tracks the errors, warnings, information and entries of
    /// the activity under the keys the tracking service records ({20}, {21}, {22}, {11}).
    /// </summary>
    public abstract class ActivityBase : Activity
    {
        internal const string ErrorKey = "{20}";
        internal const string WarningKey = "{21}";
        internal const string InformationKey = "{22}";
        internal const string EntryKey = "{11}";

        protected ActivityBase()
        {
        }

        protected ActivityBase(string name)
            : base(name)
        {
        }

        protected void TrackError(Exception error)
        {
            this.TrackData(ErrorKey, error);
        }

        protected void TrackError(string error)
        {
            this.TrackData(ErrorKey, error);
        }

        protected void TrackWarning(Exception warning)
        {
            this.TrackData(WarningKey, warning);
        }

        protected void TrackWarning(string warning)
        {
            this.TrackData(WarningKey, warning);
        }

        protected void TrackInformation(string information)
        {
            this.TrackData(InformationKey, information);
        }

        protected void TrackEntry(EntryInformation82 entry)
        {
            this.TrackData(EntryKey, entry);
        }

        /// <summary>Puts the activity, its instance and its workflow into the error's data.</summary>
        protected void WriteDiagnosticDataToException(Exception error, ActivityExecutionContext context)
        {
            WriteStandardDiagnosticData(error, this, context);
        }

        public static void WriteStandardDiagnosticData(Exception error, Activity activity, ActivityExecutionContext context)
        {
            error.Data["ActivityName"] = activity.QualifiedName;
            error.Data["ActivityType"] = activity.GetType().FullName;
            error.Data["InstanceId"] = WorkflowEnvironment.WorkflowInstanceId;
            error.Data["WorkflowId"] = ActivityUtils.GetWorkflowId(activity);
        }
    }

    /// <summary>
    /// An activity that has its work done by a task: it submits the task to its task service,
    /// which runs it at once or queues it; the result of a queued task arrives on the workflow
    /// queue named by the task token. The activity closes once ProcessResults has seen the
    /// results, unless ProcessResults leaves them Executing.
    /// </summary>
    public abstract class TaskActivityBase : ActivityBase, IActivityEventListener<QueueEventArgs>
    {
        public static readonly DependencyProperty TaskTokenProperty = DependencyProperty.Register("TaskToken", typeof(Guid), typeof(TaskActivityBase));

        /// <summary>Names the workflow queue the task's result arrives on.</summary>
        public Guid TaskToken
        {
            get { return (Guid)(this.GetValue(TaskTokenProperty) ?? Guid.Empty); }
            set { this.SetValue(TaskTokenProperty, value); }
        }

        /// <summary>Whether the task is always queued rather than run at once.</summary>
        protected virtual bool IsLongRunning
        {
            get { return false; }
        }

        protected abstract ITaskServiceBase GetTaskService(ActivityExecutionContext context);

        /// <summary>Submits the task; Executing while the result is awaited.</summary>
        protected abstract ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext);

        /// <summary>Reads the task's results; the activity closes afterwards unless this leaves them Executing.</summary>
        protected virtual void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            this.Subscribe(executionContext, this);
            return this.ExecuteTask(executionContext);
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            this.CancelTask(executionContext);
            return ActivityExecutionStatus.Closed;
        }

        protected virtual ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            return TaskActivityCore.CreateExecuteOptions(this, this.TaskToken, this.IsLongRunning);
        }

        /// <summary>The queue of the task token (as an event activity, System.Workflow.Activities.IEventActivity, names it).</summary>
        public IComparable QueueName
        {
            get { return this.TaskToken; }
        }

        /// <summary>Listens on the task token's queue, giving the activity a token first if it has none.</summary>
        public virtual void Subscribe(ActivityExecutionContext context, IActivityEventListener<QueueEventArgs> listener)
        {
            if (this.TaskToken == Guid.Empty)
                this.TaskToken = Guid.NewGuid();
            TaskActivityCore.Subscribe(context, this.TaskToken, listener);
        }

        public virtual void Unsubscribe(ActivityExecutionContext context, IActivityEventListener<QueueEventArgs> listener)
        {
            ActivityUtils.DeleteWorkflowQueue(context, this.TaskToken, listener);
        }

        /// <summary>Stops waiting for the task: its result, when it comes, is not delivered.</summary>
        protected virtual void CancelTask(ActivityExecutionContext context)
        {
            this.Unsubscribe(context, this);
        }

        /// <summary>Processes the results of a task run at once; gives the activity's status.</summary>
        protected ActivityExecutionStatus ProcessTaskDirectlyExecutedEvent(ActivityExecutionContext context, TaskResult result)
        {
            return this.HandleResults(context, new TaskResults(result, true));
        }

        /// <summary>The result of a queued task has arrived.</summary>
        public virtual void OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            TaskResult result;
            if (this.ExecutionStatus == ActivityExecutionStatus.Executing && TaskActivityCore.TryDequeue(context, e.QueueName, out result))
                this.HandleResults(context, new TaskResults(result, false));
        }

        /// <summary>
        /// Stops listening and closes the activity, or raises the task's critical error when the
        /// results say so.
        /// </summary>
        protected void CleanupAndCloseActivity(ActivityExecutionContext context, TaskResults results)
        {
            results.CleanedUp = true;
            results.ExecutionStatus = ActivityExecutionStatus.Closed;
            this.Unsubscribe(context, this);
            TaskActivityCore.Close(context, results, this.TrackWarning);
        }

        private ActivityExecutionStatus HandleResults(ActivityExecutionContext context, TaskResults results)
        {
            TaskActivityCore.TrackMessages(results, this.TrackWarning, this.TrackWarning, this.TrackInformation);
            this.ProcessResults(context, results);
            if (results.ExecutionStatus == ActivityExecutionStatus.Closed && !results.CleanedUp)
                this.CleanupAndCloseActivity(context, results);
            return results.ExecutionStatus;
        }
    }

    /// <summary>
    /// A composite activity that has a task of TService, with options of TOptions, run before (or
    /// to decide) what its children do. Its results come as those of a <see cref="TaskActivityBase"/>.
    /// </summary>
    public abstract class CompositeTaskActivityBase<TService, TOptions> : CompositeActivity, IActivityEventListener<QueueEventArgs>
        where TService : class, ITaskServiceBase
        where TOptions : class, ITaskOptionsSerialize
    {
        public static readonly DependencyProperty TaskTokenProperty = DependencyProperty.Register("TaskToken", typeof(Guid), typeof(CompositeTaskActivityBase<TService, TOptions>));

        public Guid TaskToken
        {
            get { return (Guid)(this.GetValue(TaskTokenProperty) ?? Guid.Empty); }
            set { this.SetValue(TaskTokenProperty, value); }
        }

        protected virtual bool IsLongRunning
        {
            get { return false; }
        }

        protected abstract TOptions GetTaskOptions(ActivityExecutionContext context);

        protected abstract void ProcessResults(ActivityExecutionContext executionContext, TaskResults results);

        protected virtual ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return ActivityUtils.GetService<TService>(context);
        }

        protected virtual ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            return TaskActivityCore.CreateExecuteOptions(this, this.TaskToken, this.IsLongRunning);
        }

        /// <summary>
        /// Submits the task of the options; without the service the activity closes with a
        /// warning.
        /// </summary>
        protected virtual ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            ITaskServiceBase service = this.GetTaskService(executionContext);
            if (service == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, typeof(TService).Name));
                return ActivityExecutionStatus.Closed;
            }
            this.Subscribe(executionContext, this);
            ExecuteTaskResult result = service.Execute(this.CreateExecuteOptions(executionContext), this.GetTaskOptions(executionContext));
            this.TaskToken = result.TaskToken;
            if (result.Status == ExecuteTaskStatus.Queued)
                return ActivityExecutionStatus.Executing;
            return this.ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            this.CancelTask(executionContext);
            return ActivityExecutionStatus.Closed;
        }

        protected void Subscribe(ActivityExecutionContext context, IActivityEventListener<QueueEventArgs> listener)
        {
            if (this.TaskToken == Guid.Empty)
                this.TaskToken = Guid.NewGuid();
            TaskActivityCore.Subscribe(context, this.TaskToken, listener);
        }

        protected void Unsubscribe(ActivityExecutionContext context, IActivityEventListener<QueueEventArgs> listener)
        {
            ActivityUtils.DeleteWorkflowQueue(context, this.TaskToken, listener);
        }

        protected virtual void CancelTask(ActivityExecutionContext context)
        {
            this.Unsubscribe(context, this);
        }

        protected ActivityExecutionStatus ProcessTaskDirectlyExecutedEvent(ActivityExecutionContext context, TaskResult result)
        {
            return this.HandleResults(context, new TaskResults(result, true));
        }

        public virtual void OnEvent(object sender, QueueEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            TaskResult result;
            if (this.ExecutionStatus == ActivityExecutionStatus.Executing && TaskActivityCore.TryDequeue(context, e.QueueName, out result))
                this.HandleResults(context, new TaskResults(result, false));
        }

        protected void CleanupAndCloseActivity(ActivityExecutionContext context, TaskResults results)
        {
            results.CleanedUp = true;
            results.ExecutionStatus = ActivityExecutionStatus.Closed;
            this.Unsubscribe(context, this);
            TaskActivityCore.Close(context, results, this.TrackWarning);
        }

        protected void TrackError(Exception error)
        {
            this.TrackData(ActivityBase.ErrorKey, error);
        }

        protected void TrackWarning(Exception warning)
        {
            this.TrackData(ActivityBase.WarningKey, warning);
        }

        protected void TrackWarning(string warning)
        {
            this.TrackData(ActivityBase.WarningKey, warning);
        }

        protected void TrackInformation(string information)
        {
            this.TrackData(ActivityBase.InformationKey, information);
        }

        private ActivityExecutionStatus HandleResults(ActivityExecutionContext context, TaskResults results)
        {
            TaskActivityCore.TrackMessages(results, this.TrackWarning, this.TrackWarning, this.TrackInformation);
            this.ProcessResults(context, results);
            if (results.ExecutionStatus == ActivityExecutionStatus.Closed && !results.CleanedUp)
                this.CleanupAndCloseActivity(context, results);
            return results.ExecutionStatus;
        }
    }

    /// <summary>
    /// What the task activities share: their queue, their execute options, the messages of a
    /// result and closing.
    /// </summary>
    internal static class TaskActivityCore
    {
        public static ExecuteTaskOptions CreateExecuteOptions(Activity activity, Guid taskToken, bool longRunning)
        {
            return new ExecuteTaskOptions
            {
                InstanceId = WorkflowEnvironment.WorkflowInstanceId,
                ActivityName = activity.QualifiedName,
                TaskToken = taskToken,
                NeverExecuteDirectly = longRunning
            };
        }

        public static void Subscribe(ActivityExecutionContext context, Guid taskToken, IActivityEventListener<QueueEventArgs> listener)
        {
            WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(context, taskToken);
            queue.UnregisterForQueueItemAvailable(listener);
            queue.RegisterForQueueItemAvailable(listener);
        }

        public static bool TryDequeue(ActivityExecutionContext context, IComparable queueName, out TaskResult result)
        {
            WorkflowQueue queue = ActivityUtils.GetWorkflowQueue(context, queueName, false);
            result = queue != null && queue.Count > 0 ? queue.Dequeue() as TaskResult : null;
            return result != null;
        }

        public static void TrackMessages(TaskResults results, Action<Exception> exceptionWarning, Action<string> warning, Action<string> information)
        {
            if (results.Result == null)
                return;
            foreach (object item in results.Result.Warnings)
            {
                if (item is Exception)
                    exceptionWarning((Exception)item);
                else
                    warning(Convert.ToString(item));
            }
            foreach (string message in results.Result.Messages)
                information(message);
        }

        /// <summary>
        /// Raises the critical error when the results ask for it, else tracks it as a warning; then closes the activity that
        /// got its results from its queue (a task run at once closes by the status it returns).
        /// </summary>
        public static void Close(ActivityExecutionContext context, TaskResults results, Action<Exception> warning)
        {
            if (results.CriticalError != null && results.ThrowCriticalError)
                throw results.CriticalError;
            if (results.CriticalError != null)
                warning(results.CriticalError);
            if (!results.DirectlyExecuted)
                context.CloseActivity();
        }
    }
}
