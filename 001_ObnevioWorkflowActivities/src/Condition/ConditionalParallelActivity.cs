/*
 * Evaluates a condition for every enabled branch in one condition-service task, then starts, side
 * by side, each branch whose result (after negation) is true. GetTaskOptions gathers each branch's
 * condition keyed by its qualified name, and Execute sends them off through ExecuteTask.
 * ProcessResults reads the results, tracks each trace and starts the winning branches. It keeps
 * the activity open by leaving results.ExecutionStatus at Executing. OnEvent then closes the
 * activity once no branch is still running. The proxy class is the designer's view of the same
 * activity: parallel children with a minimum of one branch.
 */
using Obnevio.Workflow.Activities.Condition.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Runtime;
using System;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// Evaluates if/else branches against a condition including (&lt;, &gt;, =, !=, functions, dates, datetime, text)
    /// </summary>
    public class ConditionalParallelActivity : CompositeTaskActivityBase<IConditionService, ConditionalTaskOptions>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        /// <summary>
        /// Conditional parallel is not a long running activity
        /// </summary>
        protected override bool IsLongRunning => false;        

        /// <summary>
        /// ActivityExecutionStatus changed event handler
        /// </summary>
        /// <param name="sender">the source object, must be an ActivityExecutionContext</param>
        /// <param name="e">ActivityExecutionStatusChangedEventArgs</param>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            // Runs each time a started branch closes. The registration made in ProcessResults is
            // removed first, so one branch never reports twice.
            ActivityExecutionContext contextSender = sender as ActivityExecutionContext;

            ActivityExecutionContextManager manager = contextSender.ExecutionContextManager;
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            bool shouldCloseActivity = true;
            // A branch whose condition was false was never started and stays Initialized, so it
            // counts as finished. For example, with branches A (ran), B (false) and C (ran): when
            // A closes, C is still Executing and nothing happens; when C closes, every branch is
            // Closed or Initialized and the activity closes.
            foreach (Activity child in EnabledActivities)
            {
                shouldCloseActivity = shouldCloseActivity && (child.ExecutionStatus == ActivityExecutionStatus.Closed || child.ExecutionStatus == ActivityExecutionStatus.Initialized);
                if (!shouldCloseActivity)
                    break;
            }

            if (shouldCloseActivity)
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
            return ExecuteTask(executionContext);
        }

        /// <summary>
        /// Sets up ConditionalTaskOptions
        /// </summary>
        /// <param name="context"></param>
        protected override ConditionalTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            var options = new ConditionalTaskOptions();
            options.ActivityType = GetType().Name;

            var root = ActivityUtils.GetRootActivity(context.Activity) as ComponentModel.IConditionBindResolver;
            // Only branches with a condition are sent for evaluation. A branch with no condition
            // is missing from the results and runs unconditionally in ProcessResults.
            foreach (Activity child in EnabledActivities)
            {
                var condition = (WorkflowActivityCondition)child.GetValue(WorkflowActivityCondition.ConditionProperty);
                if (condition != null)
                {
                    // The key must be the child's QualifiedName, because ProcessResults looks up
                    // results and traces by that same name.
                    options.Conditions[child.QualifiedName] = condition.CloneForTaskEvaluation(context, root);
                }
            }
            return options;
        }

        /// <summary>
        /// Cancel the task and child activity
        /// </summary>
        /// <param name="executionContext"></param>
        /// <returns></returns>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            // The base call cancels the condition task. The loop below handles any branches that
            // were already started.
            var result = base.Cancel(executionContext);

            // Cancel all enabled child activities if they are active in some fashion
            var enabledChildren = EnabledActivities;
            var allChildrenIdleOrClosed = true;
            // Every child is checked with no early exit, because several branches can be running
            // at once.
            for (int i = 0; i < enabledChildren.Count; i++)
            {
                var child = enabledChildren[i];
                if (child.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(child);
                    allChildrenIdleOrClosed = false;
                }
                else if (child.ExecutionStatus == ActivityExecutionStatus.Canceling || child.ExecutionStatus == ActivityExecutionStatus.Faulting)
                {
                    allChildrenIdleOrClosed = false;
                }
            }

            // Reporting Canceling makes the runtime wait until every running, canceling or
            // faulting branch has closed.
            if (!allChildrenIdleOrClosed)
            {
                result = ActivityExecutionStatus.Canceling;
            }

            return result;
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
                var taskResult = results.GetFirstResult<ConditionalTaskResult>();
                foreach (Activity child in EnabledActivities)
                {
                    WorkflowActivityCondition condition = (WorkflowActivityCondition)child.GetValue(WorkflowActivityCondition.ConditionProperty);
                    // The default true only lasts when the condition is null, since the &&
                    // short-circuits before TryGetValue. If a condition exists but its name has no
                    // result, TryGetValue sets the out value to false and the branch is skipped.
                    // For example, a result of false with IsNegated set becomes true, so the
                    // branch runs.
                    bool conditionResult = true;
                    if (condition != null
                        && taskResult.Results.TryGetValue(child.QualifiedName, out conditionResult)
                        && condition.IsNegated)
                    {
                        conditionResult = !conditionResult;
                    }

                    // Tracking happens only for branches that came back with a trace. The true and
                    // false outcomes are logged under different tracking keys.
                    if (taskResult.Traces.TryGetValue(child.QualifiedName, out string trace))
                    {
                        var trackData = new ConditionTrackData(conditionResult, child.QualifiedName, trace);
                        if (conditionResult)
                        {
                            TrackData("{32}", trackData);
                        }
                        else
                        {
                            TrackData("{31}", trackData);
                        }
                    }

                    if (conditionResult)
                    {
                        // The listener is registered before ExecuteActivity so the branch's close
                        // is sure to reach OnEvent.
                        child.RegisterForStatusChange(Activity.ClosedEvent, this);
                        executionContext.ExecuteActivity(child);
                        executeChildActivities = true;
                        // Leaving the status at Executing keeps this activity open until OnEvent
                        // sees every started branch close.
                        results.ExecutionStatus = ActivityExecutionStatus.Executing;
                    }
                }
            }

            // When no branch starts (all false, or the task did not succeed with results), the
            // activity is cleaned up and closed at once.
            if (!executeChildActivities)
            {
                CleanupAndCloseActivity(executionContext, results);
            }
        }
    }

    /// <summary>
    ///     Conditional parallel activity proxy.
    /// </summary>
    [ComponentModel.ProxyForAttribute(typeof(ConditionalParallelActivity))]
    [SRDisplayNameAttribute("ConditionalParallelActivity_Name")]
    [SRDescriptionAttribute("ConditionalParallelActivity_Desc")]
    [CommonWorkflowCategoryAttribute("CategoryFlowControl")]
    [System.ComponentModel.DefaultProperty("ProfileId")]
    [SRBitmapAttribute("parallelConditional")]
    [Obnevio.ComponentModel.HelpTopic("Conditional Parallel")]
    [ComponentModel.ActivityUIAttribute(typeof(Obnevio.Workflow.UI.HorizontalCompositeActivityUI))]
    [ComponentModel.CombinedPropertiesSummary("ProfileId")]
    public class ConditionalParallelActivityProxy : ProfileCompositeActivityProxy
    {
        public ConditionalParallelActivityProxy()
        {
            // Only branch proxies can be children. A new activity starts with two branches and may
            // never drop below one.
            AddAllowedChildType(typeof(ConditionalParallelBranchProxy));
            AddInitialChildActivity(typeof(ConditionalParallelBranchProxy), 2);
            MinimumChildCount = 1;
        }

        /// <summary>
        /// Execution style
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override Workflow.ComponentModel.ChildrenExecutionStyle ExecutionStyle
        {
            get
            {
                return Obnevio.Workflow.ComponentModel.ChildrenExecutionStyle.Parallel;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override bool AtLeastOneChildWillRun
        {
            get
            {
                // Returns true only if some enabled branch has no condition. Such a branch always
                // runs at runtime, because its condition result defaults to true. Two branches
                // that both have conditions give false.
                foreach (ConditionalParallelBranchProxy child in EnabledChildren)
                {
                    if (child.Condition == null)
                        return true;
                }

                return false;
            }
        }

        public override void Publish(Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
            // Before publishing, the activity's profile is written into the condition of every
            // child, enabled or not.
            foreach (ConditionalParallelBranchProxy child in this.Children)
            {
                ComponentModel.ActivityConditionUtil.SetConditionProfile(child.Condition, this.ProfileId);
            }

            base.Publish(publisher);
        }

        protected override void OnChildPropertyChanged(Workflow.ComponentModel.IActivityProxyEx child, Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnChildPropertyChanged(child, e);

            // AtLeastOneChildWillRun depends on the children's conditions, so a condition change
            // refreshes the other validation errors.
            if (e.PropertyName == "Condition")
            {
                RefreshOtherValidationErrors();
            }
        }

        protected override void PublishProfileId(Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
        }
    }
}
