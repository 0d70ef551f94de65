// Stands in for Windows Workflow Foundation 3 (System.Workflow.Activities): the sequence, parallel and
// if/else composites and the event-activity contract. Branch conditions are not supported, so an
// IfElseActivity runs its first branch (a branch without a condition is taken).
using System.Workflow.ComponentModel;

namespace System.Workflow.Activities
{
    public interface IEventActivity
    {
        IComparable QueueName { get; }
        void Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler);
        void Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler);
    }

    /// <summary>Runs the enabled children one after the other; closes when the last one has closed.</summary>
    public class SequenceActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public SequenceActivity() { }
        public SequenceActivity(string name) : base(name) { }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null) throw new ArgumentNullException(nameof(executionContext));
            return this.ExecuteNext(executionContext, 0);
        }

        private ActivityExecutionStatus ExecuteNext(ActivityExecutionContext executionContext, int index)
        {
            var children = this.EnabledActivities;
            if (index >= children.Count)
            {
                this.OnSequenceComplete(executionContext);
                return ActivityExecutionStatus.Closed;
            }
            children[index].RegisterForStatusChange(ClosedEvent, this);
            executionContext.ExecuteActivity(children[index]);
            return ActivityExecutionStatus.Executing;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            var context = (ActivityExecutionContext)sender;
            e.Activity.UnregisterForStatusChange(ClosedEvent, this);
            if (this.ExecutionStatus == ActivityExecutionStatus.Canceling || this.ExecutionStatus == ActivityExecutionStatus.Faulting)
            {
                context.CloseActivity();
                return;
            }
            if (this.ExecutionStatus == ActivityExecutionStatus.Executing
                && this.ExecuteNext(context, this.EnabledActivities.IndexOf(e.Activity) + 1) == ActivityExecutionStatus.Closed)
                context.CloseActivity();
        }

        /// <summary>Cancels the child that runs; stays canceling until it has closed.</summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in this.EnabledActivities)
            {
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(child);
                    return ActivityExecutionStatus.Canceling;
                }
                if (child.ExecutionStatus == ActivityExecutionStatus.Canceling || child.ExecutionStatus == ActivityExecutionStatus.Faulting)
                    return ActivityExecutionStatus.Canceling;
            }
            return ActivityExecutionStatus.Closed;
        }

        protected virtual void OnSequenceComplete(ActivityExecutionContext executionContext) { }
    }

    /// <summary>Starts all enabled children at once; closes when all have closed.</summary>
    public sealed class ParallelActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public ParallelActivity() { }
        public ParallelActivity(string name) : base(name) { }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null) throw new ArgumentNullException(nameof(executionContext));
            var children = this.EnabledActivities;
            foreach (Activity child in children)
            {
                child.RegisterForStatusChange(ClosedEvent, this);
                executionContext.ExecuteActivity(child);
            }
            return children.Count == 0 ? ActivityExecutionStatus.Closed : ActivityExecutionStatus.Executing;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            e.Activity.UnregisterForStatusChange(ClosedEvent, this);
            foreach (Activity child in this.EnabledActivities)
                if (child.ExecutionStatus != ActivityExecutionStatus.Initialized && child.ExecutionStatus != ActivityExecutionStatus.Closed) return;
            ((ActivityExecutionContext)sender).CloseActivity();
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            ActivityExecutionStatus status = ActivityExecutionStatus.Closed;
            foreach (Activity child in this.EnabledActivities)
            {
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing) executionContext.CancelActivity(child);
                if (child.ExecutionStatus != ActivityExecutionStatus.Initialized && child.ExecutionStatus != ActivityExecutionStatus.Closed) status = ActivityExecutionStatus.Canceling;
            }
            return status;
        }
    }

    /// <summary>Runs its first enabled branch and closes with it.</summary>
    public sealed class IfElseActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public IfElseActivity() { }
        public IfElseActivity(string name) : base(name) { }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (executionContext == null) throw new ArgumentNullException(nameof(executionContext));
            if (this.EnabledActivities.Count == 0) return ActivityExecutionStatus.Closed;
            Activity branch = this.EnabledActivities[0];
            branch.RegisterForStatusChange(ClosedEvent, this);
            executionContext.ExecuteActivity(branch);
            return ActivityExecutionStatus.Executing;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            e.Activity.UnregisterForStatusChange(ClosedEvent, this);
            ((ActivityExecutionContext)sender).CloseActivity();
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in this.EnabledActivities)
            {
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing) executionContext.CancelActivity(child);
                if (child.ExecutionStatus != ActivityExecutionStatus.Initialized && child.ExecutionStatus != ActivityExecutionStatus.Closed) return ActivityExecutionStatus.Canceling;
            }
            return ActivityExecutionStatus.Closed;
        }
    }
}
