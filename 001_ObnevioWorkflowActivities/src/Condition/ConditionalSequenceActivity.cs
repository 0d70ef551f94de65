using Obnevio.Workflow.Activities.Condition.Runtime;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// ConditionalSequenceActivity executes branches in sequence.
    /// </summary>
    public class ConditionalSequenceActivity : CompositeTaskActivityBase<IConditionService, ConditionalTaskOptions>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        protected override bool IsLongRunning => false;

        /// <summary>
        /// ActivityExecutionStatus changed event handler
        /// </summary>
        /// <param name="sender">the source object, must be an ActivityExecutionContext</param>
        /// <param name="e">ActivityExecutionStatusChangedEventArgs</param>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            // Each closed child starts the next enabled child; the last one closes this activity.
            ActivityExecutionContext contextSender = sender as ActivityExecutionContext;

            ActivityExecutionContextManager manager = contextSender.ExecutionContextManager;
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            int nextIndex = EnabledActivities.IndexOf(e.Activity) + 1;
            if (ExecutionStatus == ActivityExecutionStatus.Executing && nextIndex > 0 && nextIndex < EnabledActivities.Count)
            {
                Activity nextChild = EnabledActivities[nextIndex];
                nextChild.RegisterForStatusChange(Activity.ClosedEvent, this);
                contextSender.ExecuteActivity(nextChild);
                return;
            }
            contextSender.CloseActivity();
        }

        /// <summary>
        /// Action for dispatching tasks, see remarks for more detail.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <returns></returns>
        /// <remarks>
        /// Step 1: Dispatch the needed tasks (<see cref="ExecuteTask"/>)
        /// Step 2: process each results once complete <see cref="OnTaskCompleted"/>
        /// </remarks>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            WorkflowActivityCondition condition = (WorkflowActivityCondition)GetValue(WorkflowActivityCondition.ConditionProperty);
            // With no condition the activity closes at once without starting a task and without
            // running its children.
            if (condition == null)
                return ActivityExecutionStatus.Closed;

            return ExecuteTask(executionContext);
        }

        /// <summary>
        /// Sets up ConditionalTaskOptions
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        protected override ConditionalTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            var options = new ConditionalTaskOptions();
            options.ActivityType = GetType().Name;
            var root = ActivityUtils.GetRootActivity(context.Activity) as ComponentModel.IConditionBindResolver;

            WorkflowActivityCondition condition = (WorkflowActivityCondition)GetValue(WorkflowActivityCondition.ConditionProperty);
            if (condition != null)
            {
                options.Conditions[QualifiedName] = condition.CloneForTaskEvaluation(context, root);
                // The single condition is the only entry in the evaluation order.
                options.OrderOfEvaluation.Add(QualifiedName);
            }
            return options;
        }

        /// <summary>
        /// Evaluate the results and process the child activities
        /// </summary>
        /// <param name="results"></param>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            bool executeChildActivities = false;

            if (results.SuccessWithResults)
            {
                WorkflowActivityCondition condition = (WorkflowActivityCondition)GetValue(WorkflowActivityCondition.ConditionProperty);
                ConditionalTaskResult taskResult = results.GetFirstResult<ConditionalTaskResult>();
                // Defaults to true, so a missing result for this activity runs the children.
                bool conditionResult = true;
                // The condition is read again here; Execute closes early when it is null, so only
                // a non-null condition gets this far.
                if (taskResult.Results.TryGetValue(QualifiedName, out conditionResult) && condition.IsNegated)
                {
                    conditionResult = !conditionResult;
                }

                if (taskResult.Traces.TryGetValue(QualifiedName, out string trace))
                {
                    TrackData(conditionResult ? "{32}" : "{31}", trace);
                }

                if (conditionResult)
                {
                    // retrieving if child activities
                    ReadOnlyCollection<Activity> childActivities = EnabledActivities;
                    // A true condition with no enabled children falls through to close the
                    // activity directly.
                    if (childActivities.Count > 0)
                    {
                        Activity firstChild = childActivities[0];
                        firstChild.RegisterForStatusChange(Activity.ClosedEvent, this);
                        executionContext.ExecuteActivity(firstChild);
                        executeChildActivities = true;
                        // Keeps the activity open until the last child closes and OnEvent closes
                        // it.
                        results.ExecutionStatus = ActivityExecutionStatus.Executing;
                    }
                }
            }

            if (!executeChildActivities)
            {
                CleanupAndCloseActivity(executionContext, results);
            }
        }

        /// <summary>
        /// Here we cancell the task and child activity, if they
        /// are not already complete/canceled. 
        /// </summary>
        /// <param name="executionContext"></param>
        /// <returns></returns>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            // base cancel will cancel the task
            var result = base.Cancel(executionContext);

            // Cancel all enabled child activities if they are active in some fashion
            var enabledChildren = EnabledActivities;
            var allChildrenIdleOrClosed = true;
            for (int i = 0; i < enabledChildren.Count; i++)
            {
                var child = enabledChildren[i];
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(child);
                    allChildrenIdleOrClosed = false;
                    // Children run one at a time, so at most one can be active; the loop
                    // stops at the first one found.
                    break;
                }
                else if (child.ExecutionStatus == ActivityExecutionStatus.Canceling || child.ExecutionStatus == ActivityExecutionStatus.Faulting)
                {
                    allChildrenIdleOrClosed = false;
                    break;
                }
            }

            // Reports Canceling while a child is still active so the activity does not close
            // before it.
            if (!allChildrenIdleOrClosed)
            {
                result = ActivityExecutionStatus.Canceling;
            }

            return result;
        }
    }
}
