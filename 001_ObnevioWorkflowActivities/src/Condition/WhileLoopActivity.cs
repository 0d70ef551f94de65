/*
 * Runs a while loop at workflow runtime: a condition is evaluated through a task service, and
 * while the outcome calls for it, the first enabled child activity runs again. Execute resets the
 * iteration state and either evaluates first (ShouldExecute, then ProcessResults) or runs the
 * child first. Each time the child closes, OnEvent counts the iteration and calls ShouldExecute,
 * which applies the repetition limit before starting a new evaluation. ProcessResults reads the
 * result under the empty key that GetTaskOptions used, applies negation and the loop-while-true or
 * loop-until choice, and then either runs the child again or closes the loop. The iteration count
 * lives in RuntimeData, which OnClosed removes.
 */
using Obnevio.DocumentServices;
using Obnevio.Workflow.Activities.Condition.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Condition
{
    /// <summary>
    /// Implements the runtime for the While Loop.
    /// </summary>
    public class WhileLoopActivity : CompositeTaskActivityBase<IConditionService, ConditionalTaskOptions>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        #region Constants
        public const string ConditionPropertyName = "Condition";
        public const string AdvancedOptionsPropertyName = "AdvancedOptions";
        public const string OptionsPropertyName = "Options";
        public const string RuntimeDataPropertyName = "RuntimeData";

        #endregion        
        #region Public Fields
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(WhileLoopOptions), typeof(WhileLoopActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        /// <summary>
        /// Holds per-run state such as the iteration count and whether the invalid-limit warning
        /// was given; Execute recreates it and OnClosed removes it.
        /// </summary>
        public static DependencyProperty RuntimeDataProperty = DependencyProperty.Register(RuntimeDataPropertyName, typeof(WhileLoopRuntimeData), typeof(WhileLoopActivity));
        #endregion

        #region Constructors
        static WhileLoopActivity()
        {
        }
        #endregion

        #region Public Properties
        public WorkflowActivityCondition Condition
        {
            get { return (WorkflowActivityCondition)GetValue(WorkflowActivityCondition.ConditionProperty); }
            set { SetValue(WorkflowActivityCondition.ConditionProperty, value); }
        }

        public WhileLoopOptions Options
        {
            get { return (WhileLoopOptions)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public WhileLoopRuntimeData RuntimeData
        {
            get { return (WhileLoopRuntimeData)GetValue(RuntimeDataProperty); }
            set { SetValue(RuntimeDataProperty, value); }
        }

        /// <see cref="AdvancedLoopOptions"/>
        public AdvancedLoopOptions AdvancedOptions
        {
            get { return (AdvancedLoopOptions)GetValue(AdvancedLoopOptions.AdvancedLoopOptionsProperty); }
            set { SetValue(AdvancedLoopOptions.AdvancedLoopOptionsProperty, value); }
        }
        #endregion

        #region Protected Properties
        protected override bool IsLongRunning
        {
            get { return false; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Callback for IActivityEventListener. Close the previously executing activity and continue looping.
        /// </summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            // The sender is this loop's execution context; the child that just closed is
            // e.Activity.
            ActivityExecutionContext context = sender as ActivityExecutionContext;
            ActivityExecutionContextManager manager = context.ExecutionContextManager;

            // Counted before the limit check, so after the first body run of a zero-based loop the
            // count is 1.
            RuntimeData.Iteration++;

            // Remove event handler and close the previous activity.
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            // The child's context is completed before the next iteration, which creates a fresh
            // context for the same child in ExecuteIteration.
            manager.CompleteExecutionContext(manager.GetExecutionContext(e.Activity));

            // Set iteration token.
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            tokenService.SetTokenValue(Resources.ResourceManager, this, "IterationToken", RuntimeData.Iteration);

            // Handle looping logic.
            ActivityExecutionStatus status = this.ShouldExecute(context, RuntimeData.Iteration);
            // Closed means no new evaluation was started, because the limit was reached or the
            // loop is no longer executing; otherwise ProcessResults continues when the evaluation
            // returns.
            if (status == ActivityExecutionStatus.Closed)
            {
                context.CloseActivity();
            }
        }
        #endregion

        #region Internal or Protected Methods
        public ActivityExecutionStatus ShouldExecute(ActivityExecutionContext context, int iteration)
        {
            // Stays Closed unless a new condition evaluation is started.
            ActivityExecutionStatus result = ActivityExecutionStatus.Closed;

            bool maximumIterationBreach = false;
            WhileLoopOptions options = this.Options;
            int maximumIterations = 10000;
            bool maxIterationsEnabled = (options != null) && options.MaxIterationsEnabled;

            WhileLoopRuntimeData runtimeData = this.RuntimeData;
            // Once an invalid own limit has been reported, later checks skip it and fall back to
            // the server limit, so the warning is tracked once per run.
            if(runtimeData != null && runtimeData.InvalidLimitWarningShown)
            {
                maxIterationsEnabled = false;
            }

            if (maxIterationsEnabled)
            {
                // Resolve any tokens defined in the activity options.
                ITokenService tokenService = ActivityUtils.GetTokenService(context);
                string resolvedMaxIterationsString = tokenService.ResolveTokens(context.Activity, options.MaxIterations);

                // Validate the resolved maximum iteration count.
                if (!(Int32.TryParse(resolvedMaxIterationsString, out maximumIterations) && (maximumIterations > 0)))
                {
                    TrackWarning(WER.NewArgumentException(WorkflowAdapterEnum.WhileLoopInvalidLimit, "MaxIterations", options.MaxIterations, Resources.WhileLoopActivity_AdvancedOptions_RepetitionLimit));
                    maxIterationsEnabled = false;
                    if (runtimeData != null)
                    {
                        runtimeData.InvalidLimitWarningShown = true;
                    }
                }
            }

            // Remembers whether the activity's own limit is in force, which decides between an
            // information entry and a warning when it is reached.
            bool ownLimitApplies = maxIterationsEnabled;
            if (!maxIterationsEnabled)
            {
                // Without a valid own limit, the server-wide infinite loop protection decides
                // whether any limit applies and supplies the maximum.
                Obnevio.Workflow.Runtime.OptionsSystem opt = ServerApplication.GetOptions();
                maxIterationsEnabled = (bool)opt.GetServerOption(WorkflowServerOptionType.ServerInfiniteLoopProtectionEnabled);
                if (maxIterationsEnabled)
                {
                    maximumIterations = (int)opt.GetServerOption(WorkflowServerOptionType.ServerInfiniteLoopProtectionMaxIterations);
                }
            }

            if (maxIterationsEnabled)
            {
                // One-based loops subtract 1 so both numberings allow the same number of runs.
                // With a limit of 3, a zero-based loop checks iteration 3 after the third run and
                // stops; a one-based loop checks 4 minus 1 and also stops.
                maximumIterationBreach = ((iteration - ((options != null && options.OneBasedIteration) ? 1 : 0)) >= maximumIterations);
                if (maximumIterationBreach)
                {
                    // Reaching the activity's own limit is an expected end and is only recorded as
                    // information; hitting the server limit is tracked as a warning.
                    if (ownLimitApplies)
                    {
                        this.TrackInformation(WER.NewException(WorkflowAdapterEnum.MaxIterationsReached, this.Name, iteration, maximumIterations).Message);
                    }
                    else
                    {
                        this.TrackWarning(WER.NewException(WorkflowAdapterEnum.MaxIterationsReachedRuntime, this.Name, iteration, maximumIterations));
                    }
                }
            }

            // No evaluation starts once the limit is breached or when the loop is no longer
            // executing, for example while canceling; the Closed result then ends the loop.
            if (!maximumIterationBreach && this.ExecutionStatus == ActivityExecutionStatus.Executing)
            {
                result = this.ExecuteTask(context);
            }

            return result;
        }

        /// <summary>
        /// Returns Executing while a child runs, and Closed when there is no enabled child, in
        /// which case nothing is registered.
        /// </summary>
        protected internal virtual ActivityExecutionStatus ExecuteIteration(ActivityExecutionContext context)
        {
            ActivityExecutionStatus result = ActivityExecutionStatus.Closed;

            // Execute the first enabled child activity
            ReadOnlyCollection<Activity> enabledActivities = this.EnabledActivities;
            if (enabledActivities.Count > 0)
            {
                Activity activity = enabledActivities[0];
                // Each iteration gets its own execution context for the child; OnEvent completes
                // it when the child closes.
                ActivityExecutionContext activityContext = context.ExecutionContextManager.CreateExecutionContext(activity);

                // listen for when the child completes and close it
                activityContext.Activity.RegisterForStatusChange(Activity.ClosedEvent, this);
                activityContext.ExecuteActivity(activityContext.Activity);
                result = ActivityExecutionStatus.Executing;
            }

            return result;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // A failed evaluation leaves this false, so the loop is cleaned up and closed.
            bool continueLooping = false;
            if (results.SuccessWithResults)
            {
                WhileLoopOptions options = Options;
                bool loopWhileTrue = true;
                if (options != null)
                {
                    loopWhileTrue = options.LoopWhileTrue;
                }

                ConditionalTaskResult condResult = results.GetFirstResult<ConditionalTaskResult>();
                // Only one result is expected, under the empty key set in GetTaskOptions.
                bool result = condResult.Results[string.Empty];

                // Handle negation
                if (Condition.IsNegated)
                {
                    result = !result;
                }

                // Track traces from condition evaluation.
                string traces;
                if (condResult.Traces.TryGetValue(string.Empty, out traces))
                {
                    // The traces are tracked under one of two markers, chosen by the result after
                    // negation.
                    this.TrackData(result ? "{32}" : "{31}", traces);
                }

                // Loop-while-true continues on a true result; otherwise the loop runs until the
                // condition becomes true.
                if (loopWhileTrue)
                {
                    continueLooping = result;
                }
                else
                {
                    continueLooping = !result;
                }
            }

            if (continueLooping)
            {
                // Executing keeps the activity open until the child closes and OnEvent takes over.
                results.ExecutionStatus = ExecuteIteration(executionContext);
            }
            else
            {
                CleanupAndCloseActivity(executionContext, results);
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ActivityExecutionStatus status = ActivityExecutionStatus.Closed;
            WhileLoopOptions options = Options;

            // A new RuntimeData per run resets the iteration count and the invalid-limit flag;
            // one-based loops start counting at 1.
            RuntimeData = new WhileLoopRuntimeData();
            if (options != null)
            {
                if (options.OneBasedIteration)
                {
                    RuntimeData.Iteration = 1;
                }
            }

            // Set iteration token.
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            tokenService.SetTokenValue(Resources.ResourceManager, this, "IterationToken", RuntimeData.Iteration);

            // Get looping options
            LoopCheckType checkType = (options == null) ? LoopCheckType.CheckBefore : options.CheckType;

            // Only execute if we have an enabled child (defensive).
            if (EnabledActivities.Count > 0)
            {
                if (checkType == LoopCheckType.CheckBefore)
                {
                    // Passing 0 makes the first limit test use 0, or -1 in one-based loops, which
                    // stays below any limit of 1 or more.
                    status = ShouldExecute(executionContext, iteration: 0);
                }
                else
                {
                    status = ExecuteIteration(executionContext);
                }
            }

            return status;
        }

        protected override void OnClosed(IServiceProvider provider)
        {
            // Remove any properties that have been added (namely WhileLoopRuntimeData)
            RemoveProperty(WhileLoopActivity.RuntimeDataProperty);

            base.OnClosed(provider);
        }

        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            // Base cancellation runs first; with no enabled child or no open context for it, its
            // result is returned unchanged.
            ActivityExecutionStatus result = base.Cancel(executionContext);

            // This activity will only have one child
            ReadOnlyCollection<Activity> enabledActivities = EnabledActivities;
            if (enabledActivities.Count == 0)
            {
                return result;
            }
            Activity child = EnabledActivities[0];
            ActivityExecutionContext childContext = executionContext.ExecutionContextManager.GetExecutionContext(child);
            if (childContext == null)
            {
                return result;
            }
            // Only a running child is canceled, but once a child context exists the loop reports
            // Canceling either way.
            if (childContext.Activity.ExecutionStatus == ActivityExecutionStatus.Executing)
            {
                childContext.CancelActivity(childContext.Activity);
            }

            return ActivityExecutionStatus.Canceling;
        }

        protected override ConditionalTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            // Clone the condition to serialize to the service
            IConditionBindResolver condResolver = ActivityUtils.GetRootActivity(context.Activity) as IConditionBindResolver;
            // The condition is cloned for the service with the root activity as bind resolver,
            // which is null when the root does not implement IConditionBindResolver.
            CompositeActivityCondition serializedCondition = this.Condition.CloneForTaskEvaluation(context, condResolver);

            // Create task options
            ConditionalTaskOptions result = new ConditionalTaskOptions();
            result.ActivityType = this.GetType().FullName;
            // ActivityType holds the runtime type's full name, so a subclass reports its own name.
            result.Conditions[string.Empty] = serializedCondition;

            return result;
        }
        #endregion
    }
}
