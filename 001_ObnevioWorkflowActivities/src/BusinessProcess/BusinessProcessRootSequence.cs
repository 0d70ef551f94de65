/*
 * Runs a business process instance as a workflow activity. It first creates a process entity
 * through the task service, then runs its first enabled child, and when that child closes it sends
 * an update that sets the final milestone and closes the entity. GetTaskOptions builds the create
 * request from the root workflow's process options. ProcessResults stores the returned entity
 * reference and starts the child, OnEvent reacts to the child's close through ExecuteClosingEvent
 * and GetCompletedOptions, and Cancel decides when canceling can finish. The per-run flags in
 * RuntimeData coordinate these steps, because each task may finish directly or later through an
 * asynchronous result.
 */
using System;
using System.Collections.ObjectModel;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;
using Obnevio.Workflow.Activities;
using System.ComponentModel;
using Obnevio.ComponentModel;
using System.Windows.Forms.Design;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.RepositoryAccess;
using CWSR = Obnevio.Workflow.CommonWorkflowSR;
using CWST = Obnevio.Workflow.CommonWorkflowTokens;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class BusinessProcessRootSequence : CompositeTaskActivityBase<IObnevioTaskService, CreateEntityTaskOptions>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>, ICompensatableActivity
    {
        public const string RuntimeDataPropertyName = "RuntimeData";
        /// <summary>
        /// Registered with type object, so the stored value is only cast to
        /// BusinessProcessSequenceRuntimeData when it is read through RuntimeData.
        /// </summary>
        public static DependencyProperty RuntimeDataProperty;
        static BusinessProcessRootSequence()
        {
            RuntimeDataProperty = DependencyProperty.Register(RuntimeDataPropertyName, typeof(object), typeof(BusinessProcessRootSequence));
        }

        /// <summary>
        /// Uses the same property key that ProcessResults sets on the root workflow; GetTaskOptions
        /// reads that key on the root as the parent entity, before this activity has stored its
        /// own.
        /// </summary>
        public BusinessProcessEntityReference Entity { get { return (BusinessProcessEntityReference)GetValue(BusinessProcessEntityReference.EntityReferenceProperty); } set { SetValue(BusinessProcessEntityReference.EntityReferenceProperty, value); } }
        /// <summary>
        /// Per-run state, created fresh in GetTaskOptions and removed in OnClosed, so it is null
        /// before the create request is built and after the activity closes.
        /// </summary>
        protected BusinessProcessSequenceRuntimeData RuntimeData { get { return (BusinessProcessSequenceRuntimeData)GetValue(RuntimeDataProperty); } set { SetValue(RuntimeDataProperty, value); } }

        /// <summary>
        /// False means ExecuteClosingEvent sets NeverExecuteDirectly to false, so the task service
        /// may run the completion update directly.
        /// </summary>
        protected override bool IsLongRunning
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Called when the child started in ProcessResults closes. If a completion update is
        /// already pending, it returns and leaves the close to ProcessResults. Otherwise, while
        /// this activity is still Executing, it sends the completion update. If that update
        /// finishes at once (Closed), or the activity is no longer Executing (for example
        /// Canceling), it cancels any outstanding task, drops the task subscription and closes the
        /// activity, except when Faulting.
        /// </summary>
        public void OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext executionContext = sender as ActivityExecutionContext;
            // Unregistering first keeps a later close event of the same child from reaching this
            // handler again.
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);

            var runtimeData = this.RuntimeData;
            if (runtimeData != null)
            {
                runtimeData.ChildRunning = false;
                // The pending update's result arrives through ProcessResults, which clears this
                // flag and, with ChildRunning now false, closes the activity.
                if (runtimeData.CancelTaskRunning)
                {
                    return;
                }
            }

            bool wasExecuting = (executionContext.Activity.ExecutionStatus == ActivityExecutionStatus.Executing);
            bool cleanup = true;
            if (wasExecuting)
            {


                var status = ExecuteClosingEvent(executionContext);
                // Executing means the update will complete asynchronously, so cleanup waits for
                // its result.
                cleanup = (status == ActivityExecutionStatus.Closed);
            }

            if (cleanup)
            {
                CancelTask(executionContext);
                this.Unsubscribe(executionContext, this);

                if (executionContext.Activity.ExecutionStatus != ActivityExecutionStatus.Faulting)
                {
                    executionContext.CloseActivity();
                }
            }
        }

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {

            return this.ExecuteTask(executionContext);
        }
        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            var options = base.CreateExecuteOptions(context);
            // Applies to every execute options this activity builds, including the completion
            // update sent in ExecuteClosingEvent.
            options.ReturnDirectlyExecutedCriticalErrors = true;

            return options;
        }

        /// <summary>
        /// Wraps the connection profile for profileId together with the id; both the create and the
        /// completion request use it.
        /// </summary>
        protected virtual ObnevioTaskProfile GetProfile(ActivityExecutionContext context, Guid profileId)
        {
            var profile = new ObnevioTaskProfile();
            profile.ProfileId = profileId;
            profile.Profile = context.GetConnectionProfile(profileId);
            return profile;
        }



        /// <summary>
        /// Builds the create-entity request from the root workflow's
        /// WorkflowBusinessProcessOptions. As a side effect it replaces RuntimeData with fresh
        /// state marked as the initial run, which ProcessResults and Cancel depend on.
        /// </summary>
        protected override CreateEntityTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {


            Activity workflow = context.Activity.GetRootActivity();
            var rootOptions = (WorkflowBusinessProcessOptions)workflow.GetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty);
            var runtimeData = new BusinessProcessSequenceRuntimeData();
            this.RuntimeData = runtimeData;
            runtimeData.InitialTaskRun = true;
            CreateEntityTaskOptions options = new CreateEntityTaskOptions();
            ITokenService tokenService = context.GetTokenService();
            // NoActivitiesToExecute tells the create request that no child will run, and the
            // milestone choice below depends on the same check.
            bool enabledActivitiesExist = (EnabledActivities.Count > 0);
            options.NoActivitiesToExecute = (enabledActivitiesExist == false);

            // With children, the starting milestone applies. With none, the instance is finished
            // as soon as it is created, so the completed milestone is set at creation. Example: no
            // enabled children and only SetCompletedMilestone set gives SetStatus true with the
            // resolved completed milestone.
            if (enabledActivitiesExist && rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.SetStartingMilestone))
            {

                string milestoneValue = tokenService.ResolveTokens(context.Activity, rootOptions.StartingMilestone);
                options.SetStatus = true;
                options.Status = milestoneValue;

            }
            else if (!enabledActivitiesExist && rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.SetCompletedMilestone))
            {

                string milestoneValue = tokenService.ResolveTokens(context.Activity, rootOptions.CompletedMilestone);
                options.SetStatus = true;
                options.Status = milestoneValue;
            }
            else
            {
                options.SetStatus = false;
            }

            options.Flags = rootOptions.Flags;
            options.SourceId = this.WorkflowInstanceId.ToString();

            var initiator = workflow.GetValue(Initiator.InitiatorProperty) as Initiator;
            if (initiator != null)
            {
                options.SubmitterName = initiator.Name;
                options.SubmitterSID = initiator.SID;
            }

            ObnevioWorkflowInformation obnevioWorkflowInformation = (ObnevioWorkflowInformation)workflow.GetValue(ObnevioWorkflowInformation.WorkflowInformationProperty);
            options.Definition = new BusinessProcessDefinition();
            // The name comes from the workflow information when it is set.
            options.Definition.Name = obnevioWorkflowInformation?.DisplayName;
            options.Definition.Id = rootOptions.LfProcessId;
            if (obnevioWorkflowInformation != null)
            {
                options.Definition.DatabaseId = obnevioWorkflowInformation.WorkflowId;
                options.Definition.Version = obnevioWorkflowInformation.Version;
            }

            options.InstanceId = this.WorkflowInstanceId;

            // The default name is the display name, a dash and the local time; with no workflow
            // information the name starts with the separator.
            var fallbackEntityName = string.Format("{0} - {1}", obnevioWorkflowInformation?.DisplayName, DateTime.Now);
            if (rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.CustomInstanceName))
            {
                fallbackEntityName = tokenService.ResolveTokens(context.Activity, rootOptions.CustomInstanceName);
            }

            // if custom instance name is null or empty use the default name
            if (string.IsNullOrWhiteSpace(fallbackEntityName))
            {
                // A blank custom name falls back to the default name and records a warning instead
                // of failing.
                fallbackEntityName = string.Format("{0} - {1}", obnevioWorkflowInformation?.DisplayName, DateTime.Now);
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.NewNameWasBlank));
            }

            // Slashes become dashes, so "Order 1/2" becomes "Order 1-2"; a null name stays null.
            options.EntityName = fallbackEntityName?.Replace("/", "-");

            // A reference already stored on the root workflow is taken as the parent entity;
            // ProcessResults later overwrites it with this instance's entity.
            var parentEntity = (BusinessProcessEntityReference)workflow.GetValue(BusinessProcessEntityReference.EntityReferenceProperty);
            if (parentEntity != null)
            {
                options.ParentDatabaseId = parentEntity.DatabaseId;
                options.ParentEntityId = parentEntity.EntityId;
            }

            // new Guid throws if ConnectionProfileId is null or not a valid GUID string.
            options.Profile = this.GetProfile(context, new Guid(rootOptions.ConnectionProfileId));

            if (rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.LinkInstanceToEntry))
            {
                EntryInformation82 associatedEntry = (EntryInformation82)workflow.GetValue(EntryInformation82.EntryInformationProperty);
                if (associatedEntry != null)
                {
                    // The entry is verified against the profile's repository before it is linked
                    // to the new instance.
                    ActivityUtils.VerifyEntry(associatedEntry, options.Profile.Profile.Repository, context);
                    if (options.AssociatedEntries == null)
                    {
                        options.AssociatedEntries = new EntryInformationCollection();
                    }

                    options.AssociatedEntries.Add(associatedEntry);
                }
            }

            // Trimming happens last so custom names and milestone values are covered: names are
            // cut to 255 characters and status to 64.
            options.EntityName = CWSR.TrimStringToLength(options.EntityName, 255);
            options.Status = CWSR.TrimStringToLength(options.Status, 64);

            return options;
        }


        /// <summary>
        /// Builds the update that closes the process entity. It returns null when the create step
        /// produced no positive database id, which ExecuteClosingEvent treats as nothing to update.
        /// A canceling activity gets the canceled milestone when that flag is set; otherwise the
        /// completed milestone applies if its flag is set. Without the matching flag no status is
        /// sent.
        /// </summary>
        protected virtual UpdateEntityTaskOptions GetCompletedOptions(ActivityExecutionContext context)
        {

            Activity workflow = context.Activity.GetRootActivity();
            var rootOptions = (WorkflowBusinessProcessOptions)workflow.GetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty);
            var isCancel = this.ExecutionStatus == ActivityExecutionStatus.Canceling;
            var runtimeData = this.RuntimeData;
            if (runtimeData != null && runtimeData.DatabaseId <= 0)
            {

                return null;

            }
            UpdateEntityTaskOptions options = new UpdateEntityTaskOptions();
            options.WorkflowId = workflow.GetWorkflowId();
            options.Flags = rootOptions.Flags;
            options.Profile = this.GetProfile(context, new Guid(rootOptions.ConnectionProfileId));
            options.EntityId = runtimeData.EntityId;
            options.DatabaseId = runtimeData.DatabaseId;
            ITokenService tokenService = context.GetTokenService();

            if (isCancel)
            {
                if (rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.SetCanceledMilestone))
                {
                    options.SetStatus = true;
                    options.Status = tokenService.ResolveTokens(context.Activity, rootOptions.CanceledMilestone);
                }
            }
            else if (rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.SetCompletedMilestone))
            {
                options.SetStatus = true;
                options.Status = tokenService.ResolveTokens(context.Activity, rootOptions.CompletedMilestone);
            }

            // Closing the entity is requested in both the canceled and the completed case.
            options.CloseEntity = true;
            if (rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.LinkInstanceToEntry))
            {
                // DeleteEntityFromClientOnCompletion only takes effect when the instance is linked
                // to an entry; otherwise it keeps its default.
                options.DeleteEntityFromClientOnCompletion = rootOptions.Flags.HasFlag(WorkflowBusinessProcessFlags.DeleteEntityFromClientOnCompletion);
            }

            options.Status = CWSR.TrimStringToLength(options.Status, 64);

            return options;
        }

        /// <summary>
        /// Handles the results of both tasks this activity sends. The first successful result is
        /// the created entity. Its ids go into RuntimeData, the reference is stored on this
        /// activity and on the root workflow, the start tokens are set, and the first enabled child
        /// is started. A later result with CancelTaskRunning set is the completion update, and
        /// handling it clears the flag. Every other path closes the activity unless a child is
        /// still running.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults context)
        {
            BusinessProcessSequenceRuntimeData runtimeData = this.RuntimeData;
            bool cleanup = true;
            if (context.SuccessWithResults && runtimeData != null)
            {
                if (runtimeData.InitialTaskRun)
                {
                    runtimeData.InitialTaskRun = false;
                    var result = context.GetFirstResult<CreateEntityTaskResult>();
                    runtimeData.EntityId = result.Reference.EntityId;
                    runtimeData.DatabaseId = result.Reference.DatabaseId;
                    this.Entity = result.Reference;
                    Activity activity = executionContext.Activity.GetRootActivity();
                    activity.SetValue(BusinessProcessEntityReference.EntityReferenceProperty, Entity);
                    ITokenService tokenService = executionContext.GetTokenService();
                    // The starting and current status tokens both take the status the entity was
                    // created with.
                    tokenService.SetTokenValue(CWST.ResourceManager, "StartingStatusToken", Entity.EntityStatus);
                    tokenService.SetTokenValue(CWST.ResourceManager, "StartingInstanceNameToken", Entity.EntityName);
                    tokenService.SetTokenValue(CWST.ResourceManager, "ProcessIdToken", Entity.EntityId);
                    tokenService.SetTokenValue(CWST.ResourceManager, "CurrentStatusToken", Entity.EntityStatus);
                    ReadOnlyCollection<Activity> activities = this.EnabledActivities;
                    // Only the first enabled child is started; when it closes, OnEvent moves on to
                    // the completion update rather than to another child.
                    if (activities.Count > 0 && executionContext.Activity.ExecutionStatus == ActivityExecutionStatus.Executing)
                    {
                        runtimeData.ChildRunning = true;
                        activities[0].RegisterForStatusChange(Activity.ClosedEvent, this);
                        executionContext.ExecuteActivity(activities[0]);
                        cleanup = false;
                        // The results report Executing while the child runs, instead of a closed
                        // status.
                        context.ExecutionStatus = ActivityExecutionStatus.Executing;
                    }
                }
                else if (runtimeData.CancelTaskRunning)
                {
                    runtimeData.CancelTaskRunning = false;
                }
            }

            if (cleanup)
            {
                // A running child closes the activity later through OnEvent, so the activity is
                // not closed here.
                if (runtimeData != null && runtimeData.ChildRunning)
                {
                    return;
                }
                CleanupAndCloseActivity(executionContext, context);
            }
        }
        /// <summary>
        /// Cancels the first enabled child that is still Executing, and does not finish while any
        /// child is Executing, Canceling or Faulting. The outstanding task is canceled only when no
        /// create run or completion update is in progress. If that happened and no child needs to
        /// finish, Cancel returns Closed at once. Example: a cancel that arrives while the create
        /// task is still outstanding (InitialTaskRun true) skips CancelTask and returns Canceling.
        /// When the activity is faulting, it returns Closed or Faulting instead.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            var runtimeData = this.RuntimeData;
            ReadOnlyCollection<Activity> activities = this.EnabledActivities;
            bool closing = true;
            // The loop stops at the first busy child; children after it are not checked.
            for (int i = 0; i < activities.Count; i++)
            {
                var activity = activities[i];
                if (activity.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(activity);
                    closing = false;
                    break;
                }
                else if (activity.ExecutionStatus == ActivityExecutionStatus.Canceling || activity.ExecutionStatus == ActivityExecutionStatus.Faulting)
                {
                    closing = false;
                    break;
                }

            }

            bool faulting = (executionContext.Activity.ExecutionStatus == ActivityExecutionStatus.Faulting);
            // Null RuntimeData means no create request was built, so no pending task blocks
            // CancelTask.
            var runCancelExecuting = runtimeData == null || (runtimeData.InitialTaskRun == false && runtimeData.CancelTaskRunning == false);
            if (runCancelExecuting)
            {
                CancelTask(executionContext);
                this.Unsubscribe(executionContext, this);
            }
            if (runCancelExecuting && closing)
            {
                return ActivityExecutionStatus.Closed;
            }
            else
            {
                if (faulting)
                {
                    if (!closing)
                    {
                        return ActivityExecutionStatus.Faulting;
                    }
                    return ActivityExecutionStatus.Closed;
                }
                else
                {
                    return ActivityExecutionStatus.Canceling;
                }
            }

        }

        /// <summary>
        /// Sends the completion update after the child closes. It subscribes before sending, and
        /// OnEvent or Cancel unsubscribe later. An asynchronous run stores the task token, sets
        /// CancelTaskRunning and returns Executing. A direct run is processed immediately and its
        /// status is returned. With no task service it records a warning and returns Closed, so the
        /// activity still closes.
        /// </summary>
        protected virtual ActivityExecutionStatus ExecuteClosingEvent(ActivityExecutionContext executionContext)
        {
            ITaskServiceBase taskService = GetTaskService(executionContext);
            if (taskService != null)
            {
                this.Subscribe(executionContext, this);

                var options = GetCompletedOptions(executionContext);

                if (options == null)
                {

                    // No entity was created, so there is nothing to close and the activity can
                    // close right away.
                    return ActivityExecutionStatus.Closed;
                }

                ExecuteTaskOptions executeOptions = CreateExecuteOptions(executionContext);
                executeOptions.NeverExecuteDirectly = IsLongRunning;
                ExecuteTaskResult result = taskService.Execute(executeOptions, options);

                if (result.Status == ExecuteTaskStatus.WillCompleteAsynchronously)
                {
                    this.TaskToken = result.TaskToken;
                    this.RuntimeData.CancelTaskRunning = true;
                    return ActivityExecutionStatus.Executing;
                }
                else
                {
                    return this.ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
                }

            }
            TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, typeof(IObnevioTaskService).Name));
            return ActivityExecutionStatus.Closed;
        }

        protected override void OnClosed(IServiceProvider provider)
        {
            // Removes the per-run state once the activity has closed, before the base close
            // handling runs.
            this.RemoveProperty(RuntimeDataProperty);
            base.OnClosed(provider);
        }

        ActivityExecutionStatus ICompensatableActivity.Compensate(ActivityExecutionContext executionContext)
        {
            // Compensation does nothing to the created entity and reports Closed at once.
            return ActivityExecutionStatus.Closed;
        }
    }
}
