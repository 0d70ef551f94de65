/*
 * Runs a routing decision: it evaluates branch conditions through a condition task, runs the first
 * branch that comes out true, and closes when that branch closes. Execute closes at once with no
 * enabled branches. If the first branch has no condition, Execute runs it directly. Otherwise it
 * starts the task, whose options GetTaskOptions builds from the branch conditions in order.
 * ProcessResults maps the task's per-branch results back by qualified name and applies negation.
 * It picks one branch, records tracking data, and either closes or stays Executing. The status
 * listener is what closes the activity after the chosen branch finishes, and Cancel keeps the
 * activity in Canceling while a branch still winds down.
 */
namespace Obnevio.Workflow.Activities.Condition
{
    using Obnevio.Workflow.Activities.Condition.Runtime;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.Runtime;
    using System.Workflow.ComponentModel;

    public class RoutingDecisionActivity : CompositeTaskActivityBase<IConditionService, ConditionalTaskOptions>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        protected override bool IsLongRunning
        {
            get { return false; }
        }

        #region IActivityEventListener<ActivityExecutionStatusChangedEventArgs> Members

        /// <summary>
        /// Called when a branch registered in Execute or ProcessResults closes. Unregistering first
        /// stops later closes of that branch from reaching this listener. This activity then
        /// closes, so it finishes when its one chosen branch does.
        /// </summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            ActivityExecutionContextManager contextManager = context.ExecutionContextManager;
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            context.CloseActivity();
        }

        #endregion

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // With no enabled branches there is nothing to route, so the activity closes at once
            // without starting a task.
            System.Collections.ObjectModel.ReadOnlyCollection<Activity> branches = EnabledActivities;
            if (branches.Count > 0)
            {
                WorkflowActivityCondition condition = (WorkflowActivityCondition)branches[0].GetValue(WorkflowActivityCondition.ConditionProperty);
                // A first branch with no condition is the catch-all with nothing ahead of it, so
                // it runs directly and no condition task is started.
                if (condition == null)
                {
                    // Registers before executing, as in ProcessResults, so this activity closes with the branch.
                    branches[0].RegisterForStatusChange(Activity.ClosedEvent, this);
                    executionContext.ExecuteActivity(branches[0]);
                    return ActivityExecutionStatus.Executing;
                }
                // Conditioned branches go through the base task path, for which GetTaskOptions
                // supplies the conditions and ProcessResults handles the TaskResults.
                return ExecuteTask(executionContext);
            }
            return ActivityExecutionStatus.Closed;
        }

        protected override ConditionalTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            ConditionalTaskOptions taskOptions = new ConditionalTaskOptions();
            // Uses the runtime type name, so a derived activity reports its own name.
            taskOptions.ActivityType = base.GetType().Name;

            // If the root activity does not implement IConditionBindResolver, null is passed to
            // each clone.
            IConditionBindResolver bindResolver = ActivityUtils.GetRootActivity(context.Activity) as IConditionBindResolver;
            taskOptions.ShortCircuited = true;
            foreach (Activity branch in this.EnabledActivities)
            {
                WorkflowActivityCondition condition = (WorkflowActivityCondition)branch.GetValue(WorkflowActivityCondition.ConditionProperty);
                // Collection stops at the first branch without a condition, which is the
                // catch-all; branches after it are never sent for evaluation. Example: A(cond),
                // B(cond), C(none), D(cond) yield conditions and order for A and B only.
                if (condition == null)
                {
                    break;
                }
                // Keys are branch qualified names, and ProcessResults reads results and traces
                // back by the same keys.
                taskOptions.Conditions[branch.QualifiedName] = condition.CloneForTaskEvaluation(context, bindResolver);
                taskOptions.OrderOfEvaluation.Add(branch.QualifiedName);
            }
            return taskOptions;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            bool atLeastOneTrue = false;
            if (results.SuccessWithResults)
            {
                ConditionalTaskResult result = results.GetFirstResult<ConditionalTaskResult>();
                foreach (Activity branch in EnabledActivities)
                {
                    WorkflowActivityCondition condition = (WorkflowActivityCondition)branch.GetValue(WorkflowActivityCondition.ConditionProperty);
                    bool isTrue = true; // the activity without a condition will always be true at end of the chain
                    // When a conditioned branch has no entry in Results, TryGetValue resets isTrue
                    // to false, so that branch is skipped. Negation flips only a result that was
                    // found. Example: a found true with IsNegated becomes false.
                    if ((condition != null) && (result.Results.TryGetValue(branch.QualifiedName, out isTrue)) && condition.IsNegated)
                    {
                        isTrue = !isTrue;
                    }
                    // Only the first true branch in enabled order runs; the break leaves every
                    // later branch idle even if its condition also held.
                    if (isTrue)
                    {
                        // Registering before ExecuteActivity lets OnEvent close this activity when
                        // the chosen branch closes.
                        branch.RegisterForStatusChange(Activity.ClosedEvent, this);
                        executionContext.ExecuteActivity(branch);
                        atLeastOneTrue = true;
                        break;
                    }
                }

                // A second pass repeats the same truth calculation for tracking, so each branch
                // that has a trace gets a record, chosen or not.
                foreach (Activity branch in EnabledActivities)
                {
                    WorkflowActivityCondition condition = (WorkflowActivityCondition)branch.GetValue(WorkflowActivityCondition.ConditionProperty);
                    bool isTrue = true; // the activity without a condition will always be true at end of the chain
                    if ((condition != null) && (result.Results.TryGetValue(branch.QualifiedName, out isTrue)) && condition.IsNegated)
                    {
                        isTrue = !isTrue;
                    }
                    string trace;
                    if (result.Traces.TryGetValue(branch.QualifiedName, out trace))
                    {
                        ConditionTrackData trackData = new ConditionTrackData(isTrue, branch.QualifiedName, trace);
                        // One track key marks a true branch and another a false one; both carry
                        // the branch name and its trace text.
                        TrackData(isTrue ? "{32}" : "{31}", trackData);
                    }
                }
            }
            // Nothing ran, either because the task had no successful results or because every
            // condition was false with no catch-all, so the activity closes now. Otherwise it
            // stays Executing until OnEvent sees the branch close.
            if (!atLeastOneTrue)
            {
                CleanupAndCloseActivity(executionContext, results);
            }
            else
            {
                results.ExecutionStatus = ActivityExecutionStatus.Executing;
            }
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            // The base cancel runs first, and its status is returned only when no branch still
            // needs to wind down.
            ActivityExecutionStatus status = base.Cancel(executionContext);

            System.Collections.ObjectModel.ReadOnlyCollection<Activity> branches = this.EnabledActivities;
            bool allComplete = true;
            for (int i = 0; i < branches.Count; i++)
            {
                Activity branch = branches[i];
                // Only the first executing branch found is cancelled, and Canceling is returned
                // instead of the base status.
                if (branch.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(branch);
                    allComplete = false;
                    break;
                }
                // A branch already Canceling or Faulting also keeps this activity in Canceling.
                if ((branch.ExecutionStatus == ActivityExecutionStatus.Canceling) || (branch.ExecutionStatus == ActivityExecutionStatus.Faulting))
                {
                    allComplete = false;
                    break;
                }
            }
            if (!allComplete)
            {
                return ActivityExecutionStatus.Canceling;
            }
            else
            {
                return status;
            }
        }
    }
}
