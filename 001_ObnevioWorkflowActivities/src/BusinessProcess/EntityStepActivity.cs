/*
 * Runs one business-process step as a composite workflow activity that exchanges two rounds of
 * requests with a task service. GetTaskOptions builds the opening request (phase 0), and
 * GetCompletedOptions builds the closing request (completion or canceling phase).
 * EntityStepRuntimeData is kept in a dependency property and carries state between the rounds.
 * InitialTaskRun marks the opening round, StepId and StartDate come back in its results, and
 * ChildRunning and CancelTaskRunning track the first child and an in-flight closing task. After
 * the opening round, ProcessResults publishes participant tokens and trustee properties, records
 * the step in the root's ActiveStepCollection and may start the first enabled child; OnEvent
 * catches that child's close and sends the closing request through ExecuteClosingEvent. Cancel
 * cancels a running child and the task, and OnClosed drops the runtime data.
 */
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Security.Permissions;
using System.Security.Principal;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Listens for the Closed event of its own first enabled child, so the step ends only after
    /// that child completes. IsLongRunning is false, so the task service may execute requests
    /// directly and hand back results at once instead of starting them asynchronously.
    /// </summary>
    public class EntityStepActivity : CompositeTaskActivityBase<IObnevioTaskService, EntityStepTaskOptions>, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        #region Public Fields

        /// <summary>
        /// Identifies the connection profile sent with both requests. It is registered with the
        /// Metadata option in the static constructor, so, like Options, it is part of the activity
        /// definition rather than a value bound or changed while the workflow runs.
        /// </summary>
        public static System.Workflow.ComponentModel.DependencyProperty ProfileIdProperty;
        public const string ProfileIdPropertyName = "ProfileId";
        public static System.Workflow.ComponentModel.DependencyProperty OptionsProperty;
        /// <summary>
        /// Unlike the other two names this is a static field, not a const. The static constructor
        /// assigns it before registering OptionsProperty, because the registration reads it.
        /// </summary>
        public static string OptionsPropertyName;
        /// <summary>
        /// Holds the EntityStepRuntimeData of the current run. It is registered without the
        /// Metadata option, so it is ordinary per-instance state that GetTaskOptions replaces on
        /// each run and OnClosed removes.
        /// </summary>
        public static System.Workflow.ComponentModel.DependencyProperty RuntimeDataProperty;
        public const string RuntimeDataPropertyName = "RuntimeData";

        static EntityStepActivity()
        {
            OptionsPropertyName = "Options";
            // Options is registered before ProfileIdProperty only because OptionsPropertyName has
            // just been assigned; the order among the three registrations has no other effect in
            // this class.
            OptionsProperty = System.Workflow.ComponentModel.DependencyProperty.Register(OptionsPropertyName, typeof(EntityStepActivityOptions), typeof(EntityStepActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));
            ProfileIdProperty = System.Workflow.ComponentModel.DependencyProperty.Register(EntityStepActivity.ProfileIdPropertyName, typeof(Guid), typeof(EntityStepActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));
            RuntimeDataProperty = System.Workflow.ComponentModel.DependencyProperty.Register(RuntimeDataPropertyName, typeof(object), typeof(EntityStepActivity));
        }

        #endregion Public Fields

        #region Public Constructors

        public EntityStepActivity()
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Stored under the property declared on BusinessProcessStepReference, not under one of
        /// this class. ProcessResults fills it through SetStepReference as soon as the opening
        /// request returns a step id.
        /// </summary>
        public BusinessProcessStepReference StepReference
        {
            get
            {
                return (BusinessProcessStepReference)this.GetValue(BusinessProcessStepReference.StepReferenceProperty);
            }

            set
            {
                this.SetValue(BusinessProcessStepReference.StepReferenceProperty, value);
            }
        }

        /// <summary>
        /// Reads prefer the output trustee that ProcessResults writes, and fall back to the input
        /// trustee, which may be data-bound. Writes go only to the input property, so once
        /// OutputTrustee0 is set, a value written here is hidden from the getter. Trustee1 to
        /// Trustee7 follow the same pattern with their own index.
        /// </summary>
        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee0
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee0;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee0Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee0Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee1
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee1;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee1Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee1Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee2
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee2;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee2Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee2Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee3
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee3;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee3Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee3Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee4
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee4;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee4Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee4Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee5
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee5;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee5Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee5Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee6
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee6;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee6Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee6Property, value);
            }
        }

        public Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee Trustee7
        {
            get
            {
                Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee outputTrustee = this.OutputTrustee7;
                if (outputTrustee != null)
                {
                    return outputTrustee;
                }
                else
                {
                    return (LookupTrustee)this.GetValue(LookupTrustee.Trustee7Property);
                }
            }
            set
            {
                this.SetValue(LookupTrustee.Trustee7Property, value);
            }
        }

        /// <summary>
        /// ProcessResults always overwrites output slots 0 to 7 after the opening round. It fills
        /// them in the order of participants that came back with a trustee, whether or not the
        /// matching input trustee is bound.
        /// </summary>
        public LookupTrustee OutputTrustee0
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee0Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee0Property, value);
            }
        }

        public LookupTrustee OutputTrustee1
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee1Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee1Property, value);
            }
        }

        public LookupTrustee OutputTrustee2
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee2Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee2Property, value);
            }
        }

        public LookupTrustee OutputTrustee3
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee3Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee3Property, value);
            }
        }

        public LookupTrustee OutputTrustee4
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee4Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee4Property, value);
            }
        }

        public LookupTrustee OutputTrustee5
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee5Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee5Property, value);
            }
        }

        public LookupTrustee OutputTrustee6
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee6Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee6Property, value);
            }
        }

        public LookupTrustee OutputTrustee7
        {
            get
            {
                return (LookupTrustee)this.GetValue(LookupTrustee.OutputTrustee7Property);
            }
            set
            {
                this.SetValue(LookupTrustee.OutputTrustee7Property, value);
            }
        }

        /// <summary>
        /// Read by GetProfile(context), so an override changes the profile sent with both the
        /// opening and the closing request.
        /// </summary>
        public virtual Guid ProfileId
        {
            get
            {
                return (Guid)GetValue(EntityStepActivity.ProfileIdProperty);
            }
            set
            {
                SetValue(EntityStepActivity.ProfileIdProperty, value);
            }
        }

        public EntityStepActivityOptions Options
        {
            get
            {
                return (EntityStepActivityOptions)GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        #endregion Public Properties

        #region Protected Properties

        /// <summary>
        /// Null before the first GetTaskOptions call and after OnClosed; ProcessResults, Cancel and
        /// OnEvent each test for null before using it.
        /// </summary>
        protected EntityStepRuntimeData RuntimeData
        {
            get
            {
                return (EntityStepRuntimeData)GetValue(RuntimeDataProperty);
            }
            set
            {
                SetValue(RuntimeDataProperty, value);
            }
        }

        /// <summary>
        /// Read by ExecuteClosingEvent as NeverExecuteDirectly. False lets the service run the
        /// closing request inline and return its results straight away.
        /// </summary>
        protected override bool IsLongRunning
        {
            get
            {
                return false;
            }
        }

        #endregion Protected Properties

        #region Public Methods

        /// <summary>
        /// Called when the first enabled child, registered in ProcessResults, closes. The sender is
        /// cast to the execution context that is then used to run the closing request and to close
        /// this activity.
        /// </summary>
        public void OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            ActivityExecutionContextManager manager = context.ExecutionContextManager;
            // The registration is removed before anything else, so this handler acts once for each
            // registration made in ProcessResults.
            e.Activity.UnregisterForStatusChange(ClosedEvent, this);
            EntityStepRuntimeData runtimeData = RuntimeData;
            if (runtimeData != null)
            {
                runtimeData.ChildRunning = false;
                // A closing request is already in flight, so closing is left to ProcessResults
                // when its results arrive. Closing here as well would end the activity twice.
                if (runtimeData.CancelTaskRunning)
                    return;
            }

            // When the activity is no longer executing, for example while canceling, the closing
            // request is skipped, and the code goes straight to cancelling the task and closing.
            bool isExecuting = (context.Activity.ExecutionStatus == ActivityExecutionStatus.Executing);
            bool activityClosed = true;
            if (isExecuting)
            {
                ActivityExecutionStatus status = ExecuteClosingEvent(context);
                // Executing means the closing request was started asynchronously. The activity
                // then stays open until that request's results reach ProcessResults.
                activityClosed = status == ActivityExecutionStatus.Closed;
            }

            if (activityClosed)
            {
                CancelTask(context);
                Unsubscribe(context, this);
                // CloseActivity is not called while the activity is faulting; that state is left
                // to the fault handling path, which Cancel answers with Closed or Faulting.
                if (context.Activity.ExecutionStatus != ActivityExecutionStatus.Faulting)
                    context.CloseActivity();
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Builds the opening (phase 0) request and replaces the runtime data with a fresh instance
        /// that has InitialTaskRun set, so ProcessResults treats the next results as the opening
        /// round. Returns null when no positive database entity id is known. By then the runtime
        /// data, due-date tokens and reporting id token have already been set.
        /// </summary>
        protected override EntityStepTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            EntityStepActivityOptions options = Options.Clone();
            EntityStepRuntimeData runtimeData = new EntityStepRuntimeData();
            RuntimeData = runtimeData;
            runtimeData.InitialTaskRun = true;

            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            EntityStepTaskOptions taskOptions = new EntityStepTaskOptions();
            taskOptions.ActivityName = this.QualifiedName;
            taskOptions.Phase = 0;
            taskOptions.Profile = GetProfile(context);
            // Must run before the custom token map is built, because it fills runtimeData.DueDate,
            // which the branches below read. If there is no token service, or the due-date
            // calculation throws, DueDate stays null and the empty-value branch is taken.
            ResolveTokensInDueDate(taskOptions, options, tokenService, context, runtimeData);

            Activity root = ActivityUtils.GetRootActivity(context.Activity);
            CultureList cultures = (CultureList)root.GetValue(CultureList.CultureListProperty);
            // Custom tokens are keyed case-insensitively as '<activity name>_<token name>'. Each
            // is stored once under the invariant resource text and once for each listed culture.
            // Only the instructions resolution below uses this map.
            Dictionary<String, Object> customTokenMap = new Dictionary<String, Object>(StringComparer.OrdinalIgnoreCase);
            if (runtimeData.DueDate.HasValue)
            {
                // The due date is shown in local time. IsOverDue is evaluated once, when the
                // request is built: a due date one hour in the past gives true here, even though
                // the published IsOverDue token holds a ConditionalDueDateToken object instead.
                SetCustomTokens(customTokenMap, context, Resources.DueDateToken, runtimeData.DueDate.Value.ToLocalTime(), cultures, Resources.ResourceManager, "DueDateToken");
                SetCustomTokens(customTokenMap, context, Resources.IsOverDueToken, DateTime.UtcNow > runtimeData.DueDate.Value, cultures, Resources.ResourceManager, "IsOverDueToken");
            }
            else
            {
                SetCustomTokens(customTokenMap, context, Resources.DueDateToken, String.Empty, cultures, Resources.ResourceManager, "DueDateToken");
                SetCustomTokens(customTokenMap, context, Resources.IsOverDueToken, false, cultures, Resources.ResourceManager, "IsOverDueToken");
            }

            // Only the instructions see the custom token map. The step name and reporting id below
            // are resolved with the standard tokens alone.
            taskOptions.Instructions = tokenService.ResolveTokens(context.Activity, customTokenMap, options.Instructions.Instructions, true);
            // The reporting options are cloned before their step name and reporting id are
            // overwritten with resolved text, so Options keeps the unresolved token text for the
            // closing round.
            taskOptions.ReportingOptions = options.ReportingOptions.Clone();
            taskOptions.ReportingOptions.StepName = tokenService.ResolveTokens(context.Activity, taskOptions.ReportingOptions.StepName);
            taskOptions.ReportingOptions.ReportingId = tokenService.ResolveTokens(context.Activity, taskOptions.ReportingOptions.ReportingId);

            // Fills EntityId, DatabaseEntityId and Flags from the root activity. DatabaseEntityId
            // is tested at the end of this method to decide whether a request is returned at all.
            SetEntityValues(taskOptions, context);

            ResolveParticipants(taskOptions, options, tokenService, context);

            runtimeData.SetParentStep(context, taskOptions);

            // Length limits are 3700 for the instructions, 255 for the step name and 64 for the
            // reporting id. GetCompletedOptions applies the same limits to the closing request.
            taskOptions.Instructions = CommonWorkflowSR.TrimStringToLength(taskOptions.Instructions, 3700);
            taskOptions.ReportingOptions.StepName = CommonWorkflowSR.TrimStringToLength(taskOptions.ReportingOptions.StepName, 255);

            const int maxReportingIdLength = 64;
            // Example: a resolved reporting id of 70 characters raises a warning quoting its first
            // 64 characters, and the next statement then cuts it to those 64.
            if (taskOptions.ReportingOptions.ReportingId.Length > maxReportingIdLength)
            {
                this.TrackWarning(WER.FormatTrackingMessage(WFErr.BusinessProcessActivity_Warning_ReportingIdTooLong, maxReportingIdLength, CommonWorkflowSR.TrimStringToLength(taskOptions.ReportingOptions.ReportingId, maxReportingIdLength)));
            }
            taskOptions.ReportingOptions.ReportingId = CommonWorkflowSR.TrimStringToLength(taskOptions.ReportingOptions.ReportingId, maxReportingIdLength);

            // Kept in the runtime data so that the closing request reuses the exact trimmed step
            // name and reporting id of the opening request instead of resolving their tokens
            // again.
            runtimeData.StepName = taskOptions.ReportingOptions.StepName;
            runtimeData.ReportingId = taskOptions.ReportingOptions.ReportingId;

            // Publishes the final, trimmed reporting id as a token on this activity.
            tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "StepReportingIdToken", taskOptions.ReportingOptions.ReportingId);

            // We no longer allow the validation of the entity id anywhere but at runtime.
            if (taskOptions.DatabaseEntityId <= 0)
            {
                // The runtime data and tokens set above stay in place; a null result means no
                // request is built for this run.
                TrackWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                return null;
            }

            return taskOptions;
        }

        #endregion Protected Methods


        /// <summary>
        /// Adds one EntityStepTaskParticipant for each configured participant, each tied to the
        /// process role found by its InternalRoleId. Nothing is added when the root carries no
        /// process roles. A participant that cannot be resolved is still added, with an empty
        /// trustee name and a tracked warning, so the request lists every configured participant.
        /// </summary>
        private void ResolveParticipants(EntityStepTaskOptions taskOptions, EntityStepActivityOptions activityOptions, ITokenService tokens, ActivityExecutionContext context)
        {
            Activity root = ActivityUtils.GetRootActivity(context.Activity);
            WorkflowProcessRoleCollection processRoles = (WorkflowProcessRoleCollection)ActivityUtils.GetAttachedPropertyContainer(context, WorkflowProcessRoleCollection.RolesCollectionProperty);
            if (processRoles == null || processRoles.Count == 0)
            {
                return;
            }

            foreach (BusinessProcessParticipant participant in activityOptions.Participants)
            {
                WorkflowProcessRole workflowRole = processRoles.GetProperty(participant.InternalRoleId);


                if (participant.Method == ParticipantLookupMethod.Initiator)
                {
                    Initiator initiator = root.GetValue(Initiator.InitiatorProperty) as Initiator;
                    // An initiator counts only when it has a name or a SID; otherwise the
                    // participant is added with an empty name and a warning is tracked.
                    if (initiator != null && (!string.IsNullOrEmpty(initiator.Name) || !string.IsNullOrEmpty(initiator.SID)))
                    {
                        taskOptions.Participants.Add(new EntityStepTaskParticipant(initiator, participant, workflowRole.Id));
                    }
                    else
                    {
                        taskOptions.Participants.Add(new EntityStepTaskParticipant(string.Empty, participant, workflowRole.Id));
                        this.TrackWarning(WER.FormatTrackingMessage(WFErr.NoWorkflowInitiator));
                    }
                }
                else if (participant.Method == ParticipantLookupMethod.FromActivity)
                {
                    bool trusteeSet = false;
                    // The name is looked up first as a property of this class, then as one
                    // registered on LookupTrustee, where Trustee0 to Trustee7 and their output
                    // slots live. If the name is found on this class but the value is not a
                    // LookupTrustee, the second lookup is not tried.
                    DependencyProperty prop = DependencyProperty.FromName(participant.CustomTrusteeName, typeof(EntityStepActivity));
                    if (prop != null)
                    {
                        // The value is read from this activity, so a bound or output trustee such
                        // as Trustee2 is taken as it stands when the request is built.
                        object value = context.Activity.GetValue(prop);
                        if (value is LookupTrustee)
                        {
                            taskOptions.Participants.Add(new EntityStepTaskParticipant((LookupTrustee)value, participant, workflowRole.Id));
                            trusteeSet = true;
                        }
                    }
                    else
                    {
                        prop = DependencyProperty.FromName(participant.CustomTrusteeName, typeof(LookupTrustee));
                        if (prop != null)
                        {
                            object value = context.Activity.GetValue(prop);
                            if (value is LookupTrustee)
                            {
                                taskOptions.Participants.Add(new EntityStepTaskParticipant((LookupTrustee)value, participant, workflowRole.Id));
                                trusteeSet = true;
                            }
                        }
                    }

                    if (!trusteeSet)
                    {
                        taskOptions.Participants.Add(new EntityStepTaskParticipant(string.Empty, participant, workflowRole.Id));
                        this.TrackWarning(WER.FormatTrackingMessage(WFErr.ParticipantCouldNotBeFoundFromValue, participant.CustomTrusteeName));
                    }
                }
                else
                {
                    // Any other lookup method treats CustomTrusteeName as text containing tokens
                    // and passes the resolved string as the trustee.
                    taskOptions.Participants.Add(new EntityStepTaskParticipant(tokens.ResolveTokens(context.Activity, participant.CustomTrusteeName), participant, workflowRole.Id));
                }
            }
        }

        /// <summary>
        /// Computes the due date when due dates are enabled, and publishes the DueDate and
        /// IsOverDue tokens. Errors are logged and tracked as warnings rather than rethrown, so the
        /// step still runs, without a due date. The tokens parameter feeds the duration
        /// calculation, and tokenService is fetched again here for setting tokens.
        /// </summary>
        private void ResolveTokensInDueDate(EntityStepTaskOptions taskOptions, EntityStepActivityOptions activityOptions, ITokenService tokens, ActivityExecutionContext context, EntityStepRuntimeData runtimeData)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            try
            {
                DueDateOptions dueDateOptions = activityOptions.DueDate;
                if (dueDateOptions.Enabled)
                {
                    IHolidayService holidayService = ActivityUtils.GetService<IHolidayService>(context);
                    // Only enabled due-date options produce a due date; otherwise
                    // taskOptions.DueDate is left untouched and the empty tokens below are set.
                    taskOptions.DueDate = DurationInformationHelper.GetExpiration(dueDateOptions.DueDate, tokens, holidayService, context.Activity, DurationInformationHelper.ExpirationFlags.UseEndOfDayForDateOnly);
                }

                // The due date is copied into the runtime data only when a token service exists.
                // Without one, GetTaskOptions and the closing round see no due date even if one
                // was computed.
                if (tokenService != null)
                {
                    runtimeData.DueDate = taskOptions.DueDate;
                    if (taskOptions.DueDate.HasValue)
                    {
                        tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "DueDateToken", taskOptions.DueDate.Value.ToLocalTime());
                        // IsOverDue is stored as a ConditionalDueDateToken object holding the due
                        // date rather than as a fixed bool, unlike the request-time bool that
                        // GetTaskOptions puts in its custom token map.
                        tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "IsOverDueToken", new ConditionalDueDateToken(taskOptions.DueDate.Value));
                    }
                    else
                    {
                        tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "DueDateToken", String.Empty);
                        tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "IsOverDueToken", false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Set the DueDate value as data on the exception.
                ex.Data["DueDate"] = (activityOptions.DueDate != null && activityOptions.DueDate.DueDate != null ? activityOptions.DueDate.DueDate.ToString() : string.Empty);

                // Both tokens are reset to empty values, so no due date from an earlier run
                // remains after a failed calculation.
                if (tokenService != null)
                {
                    tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "DueDateToken", String.Empty);
                    tokenService.SetTokenValue(Resources.ResourceManager, context.Activity, "IsOverDueToken", false);
                }

                // The exception is logged and tracked as a warning but not rethrown;
                // GetTaskOptions carries on with runtimeData.DueDate unset.
                WfLog.HandleActivityError(ex);
                this.TrackWarning(ex);
            }
        }

        /// <summary>
        /// Copies the entity ids from the root's entity reference and the business-process flags
        /// onto a request. Both the opening and the closing request go through it.
        /// </summary>
        private void SetEntityValues(EntityStepTaskOptions options, ActivityExecutionContext context)
        {
            Activity root = ActivityUtils.GetRootActivity(context.Activity);

            BusinessProcessEntityReference entityReference = (BusinessProcessEntityReference)root.GetValue(BusinessProcessEntityReference.EntityReferenceProperty);
            // Without an entity reference the ids keep their defaults, and GetTaskOptions then
            // returns null because DatabaseEntityId is not positive.
            if (entityReference != null)
            {
                options.EntityId = entityReference.EntityId;
                options.DatabaseEntityId = entityReference.DatabaseId;
            }

            WorkflowBusinessProcessOptions businessProcessOptions = root.GetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty) as WorkflowBusinessProcessOptions;
            if (businessProcessOptions != null)
            {
                options.Flags = businessProcessOptions.Flags;
            }
            else
            {
                // Default to flag cancel activity upon task expiration true
                options.Flags = WorkflowBusinessProcessFlags.CancelActivityUponTaskExpiration;
            }
        }

        /// <summary>
        /// Builds the closing request for ExecuteClosingEvent from the runtime data saved during
        /// the opening round. The phase is Canceling while the activity is being cancelled,
        /// otherwise Completion. Returns null when no positive step id was recorded, and then no
        /// closing request is sent.
        /// </summary>
        protected virtual EntityStepTaskOptions GetCompletedOptions(ActivityExecutionContext context)
        {
            bool canceled = this.ExecutionStatus == ActivityExecutionStatus.Canceling;
            EntityStepActivityOptions options = this.Options;
            EntityStepRuntimeData data = this.RuntimeData;

            if (data != null && data.StepId <= 0)
                return null;

            // EndDate is stamped with the current UTC time. It decides below whether the overdue
            // resolution applies.
            data.EndDate = DateTime.UtcNow;

            EntityStepTaskOptions taskOptions = new EntityStepTaskOptions();
            taskOptions.Phase = canceled ? EntityStepTaskOptions.Phase_Canceling : EntityStepTaskOptions.Phase_Completion;
            taskOptions.Profile = GetProfile(context);
            SetEntityValues(taskOptions, context);
            taskOptions.StepId = data.StepId;
            taskOptions.StartDate = data.StartDate;
            taskOptions.ReportingOptions = options.ReportingOptions.Clone();
            taskOptions.ReportingOptions.StepName = data.StepName;
            taskOptions.ReportingOptions.ReportingId = data.ReportingId;

            taskOptions.DueDate = data.DueDate;

            ITokenService tokens = ActivityUtils.GetTokenService(context);
            // Example: with DueDate 10:00 UTC, EndDate 10:05 UTC and a non-empty
            // OverDueResolution, that text is chosen. An empty OverDueResolution, or an end at or
            // before the due date, selects Resolution.
            if (data.DueDate.HasValue && !string.IsNullOrEmpty(options.Instructions.OverDueResolution) && data.DueDate < data.EndDate)
                taskOptions.Instructions = tokens.ResolveTokens(context.Activity, options.Instructions.OverDueResolution);
            else
                taskOptions.Instructions = tokens.ResolveTokens(context.Activity, options.Instructions.Resolution);
            taskOptions.SubstepDuration = data.GetChildDurations();

            data.SetParentStep(context, taskOptions);

            taskOptions.Instructions = CommonWorkflowSR.TrimStringToLength(taskOptions.Instructions, 3700);
            taskOptions.ReportingOptions.StepName = CommonWorkflowSR.TrimStringToLength(taskOptions.ReportingOptions.StepName, 255);
            // The same limits as the opening request (3700, 255, 64), but the reporting id is cut
            // without a warning here.
            taskOptions.ReportingOptions.ReportingId = CommonWorkflowSR.TrimStringToLength(taskOptions.ReportingOptions.ReportingId, 64);

            return taskOptions;
        }

        /// <summary>
        /// Handles the results of both rounds, and InitialTaskRun tells them apart. The opening
        /// round records the step, publishes participant data and may start the first child. A
        /// later round clears CancelTaskRunning and publishes the resolution. The activity is
        /// closed here unless a child was started or is still running.
        /// </summary>
        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults context)
        {
            ITokenService tokens = ActivityUtils.GetTokenService(executionContext);
            EntityStepRuntimeData data = this.RuntimeData;

            bool closeActivity = true;
            if (context.SuccessWithResults)
            {
                // Only the first EntityStepTaskResults entry is used.
                EntityStepTaskResults results = context.GetFirstResult<EntityStepTaskResults>();
                if (data != null)
                {
                    bool initialTaskRun = data.InitialTaskRun;
                    if (initialTaskRun)
                    {
                        // Cleared first, so any later results, such as those of the closing
                        // request, go down the other branches.
                        data.InitialTaskRun = false;

                        data.StepId = results.StepId;
                        data.StartDate = results.StartTime;

                        var enabledActivities = EnabledActivities;
                        var root = ActivityUtils.GetRootActivity(executionContext.Activity);
                        // The new step id is tracked as text formatted in invariant culture.
                        TrackData("{24}", data.StepId.ToString(CultureInfo.InvariantCulture));

                        // The collection is created on first use and kept on the root, so every
                        // EntityStepActivity under that root adds and removes its steps in the
                        // same place.
                        ActiveStepCollection activeSteps = root.GetValue(ActiveStepCollection.ActiveStepsProperty) as ActiveStepCollection;
                        if (activeSteps == null)
                        {
                            activeSteps = new ActiveStepCollection();
                            root.SetValue(ActiveStepCollection.ActiveStepsProperty, activeSteps);
                        }

                        SetStepReference(data, root);
                        activeSteps.AddStep(data.StepId, data.ParentStepId, data.StartDate, data.ReportingId);

                        if (tokens != null)
                        {
                            CultureList cultures = (CultureList)root.GetValue(CultureList.CultureListProperty);
                            // Counts only participants that came back with a trustee, and picks
                            // the trustee slot for each. Example: with three participants where
                            // only the first and third have trustees, they fill slots 0 and 1.
                            int act = 0;
                            foreach (BusinessProcessParticipant participant in Options.Participants)
                            {
                                // Trustees are matched to participants by RoleName. A role missing
                                // from the results has its tokens set empty instead.
                                LookupTrustee trustee = (results.Trustees.ContainsKey(participant.RoleName) ? results.Trustees[participant.RoleName] : null);
                                if (trustee != null)
                                {
                                    SetParticipantToken(tokens, executionContext, participant.RoleName, "ParticipantNameToken", Resources.ParticipantNameToken, trustee.DisplayName, cultures, Resources.ResourceManager);
                                    SetParticipantToken(tokens, executionContext, participant.RoleName, "ParticipantEmailToken", Resources.ParticipantEmailToken, trustee.Email, cultures, Resources.ResourceManager);
                                    SetParticipantToken(tokens, executionContext, participant.RoleName, "ParticipantAccountToken", Resources.ParticipantAccountToken, trustee.AccountName, cultures, Resources.ResourceManager);

                                    // Only the first eight matched participants fill trustee
                                    // properties, indexes 0 to 7; later ones still get their name,
                                    // email and account tokens.
                                    if (act < 8)
                                    {
                                        string trusteeOutputPropertyName = LookupTrustee.GetTrusteePropertyName(act);
                                        DependencyProperty dependency = DependencyProperty.FromName(trusteeOutputPropertyName, typeof(LookupTrustee));
                                        // An input trustee that is bound to other data is left
                                        // alone; the output slot below is written in every case.
                                        if (!IsBindingSet(dependency))
                                            SetValue(dependency, trustee);

                                        trusteeOutputPropertyName = LookupTrustee.GetOutputTrusteePropertyName(act++);
                                        dependency = DependencyProperty.FromName(trusteeOutputPropertyName, typeof(LookupTrustee));
                                        SetValue(dependency, trustee);
                                    }
                                }
                                else
                                {
                                    MakeAllRoleTokensEmpty(tokens, executionContext, participant.RoleName);
                                }
                            }
                        }

                        // Only the first enabled child is run, and only while this activity is
                        // still executing. ChildRunning stays true until OnEvent clears it, so
                        // other results that arrive meanwhile do not close the activity.
                        if (enabledActivities.Count > 0 && executionContext.Activity.ExecutionStatus == ActivityExecutionStatus.Executing)
                        {
                            data.ChildRunning = true;

                            // Track any child activities running as substeps of the business process.
                            enabledActivities[0].RegisterForStatusChange(Activity.ClosedEvent, this);
                            executionContext.ExecuteActivity(enabledActivities[0]);
                            closeActivity = false;
                            // The task result is marked Executing to match the child that is now
                            // running.
                            context.ExecutionStatus = ActivityExecutionStatus.Executing;
                        }
                    }
                    else if (data.CancelTaskRunning)
                        data.CancelTaskRunning = false;

                    // The Instructions token is resolved from the original instructions without
                    // the custom due-date map used for the request.
                    if (initialTaskRun)
                        tokens.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "InstructionsToken", tokens.ResolveTokens(executionContext.Activity, Options.Instructions.Instructions));

                    // For a closing round, IsOverDue and the resolution are worked out from the
                    // task end time. If the results carry no end time, the current time is used.
                    if (!initialTaskRun)
                    {
                        if (data.DueDate.HasValue)
                        {
                            // Example: with a due time of 10:00 and an end exactly at 10:00, the
                            // step counts as overdue here because the test is >=. A blank
                            // OverDueResolution falls back to Resolution.
                            DateTime End = (results.EndTime > DateTime.MinValue ? results.EndTime : DateTime.UtcNow);
                            tokens.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "IsOverDueToken", End >= data.DueDate.Value);
                            String resolution = (End >= data.DueDate.Value ?
                                (String.IsNullOrWhiteSpace(this.Options.Instructions.OverDueResolution) ? tokens.ResolveTokens(executionContext.Activity, this.Options.Instructions.Resolution) : tokens.ResolveTokens(executionContext.Activity, this.Options.Instructions.OverDueResolution)) :
                                tokens.ResolveTokens(executionContext.Activity, this.Options.Instructions.Resolution));
                            tokens.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "ResolutionToken", resolution);
                        }
                    }
                    // Without a due date, the resolution token is simply the resolved Resolution
                    // text.
                    if (!initialTaskRun && !data.DueDate.HasValue)
                    {
                        tokens.SetTokenValue(Resources.ResourceManager, executionContext.Activity, "ResolutionToken", tokens.ResolveTokens(executionContext.Activity, this.Options.Instructions.Resolution));
                    }

                }
            }

            // No step was recorded (no runtime data, or a non-positive step id), so every
            // participant's name, email and account tokens are set empty.
            if (data == null || data.StepId <= 0)
            {
                if (tokens != null)
                {
                    foreach (BusinessProcessParticipant participant in Options.Participants)
                    {
                        MakeAllRoleTokensEmpty(tokens, executionContext, participant.RoleName);
                    }
                }
            }

            if (closeActivity)
            {
                // A child started earlier is still running; OnEvent finishes the step when that
                // child closes.
                if (data != null && data.ChildRunning)
                    return;

                Activity root = ActivityUtils.GetRootActivity(executionContext.Activity);

                // The step is removed from the root's active steps before cleanup and close.
                ActiveStepCollection activeSteps = root.GetValue(ActiveStepCollection.ActiveStepsProperty) as ActiveStepCollection;
                if (activeSteps != null)
                {
                    bool removed = activeSteps.RemoveStep(data.StepId);
                }
                CleanupAndCloseActivity(executionContext, context);
            }
        }

        /// <summary>
        /// Publishes where this step lives: its qualified name, step id and start time. The entity,
        /// database and profile ids are added from the root's entity reference when there is one.
        /// </summary>
        private void SetStepReference(EntityStepRuntimeData runtimeData, Activity rootActivity)
        {
            BusinessProcessStepReference stepReference = new BusinessProcessStepReference();
            stepReference.QualifiedName = this.QualifiedName;
            stepReference.StepId = runtimeData.StepId;
            stepReference.StartTime = runtimeData.StartDate;

            BusinessProcessEntityReference entityReference = (BusinessProcessEntityReference)rootActivity.GetValue(BusinessProcessEntityReference.EntityReferenceProperty);
            if (entityReference != null)
            {
                stepReference.EntityId = entityReference.EntityId;
                stepReference.DatabaseId = entityReference.DatabaseId;
                stepReference.ProfileId = entityReference.ProfileId;
            }

            this.StepReference = stepReference;
        }

        /// <summary>
        /// Uses the cultures listed on the root, so the localized token names are emptied as well
        /// as the invariant ones.
        /// </summary>
        private void MakeAllRoleTokensEmpty(ITokenService tokenService, ActivityExecutionContext executionContext, string roleName)
        {
            // Make all the residual LookupTrustee Tokens for this role name equal to the empty string
            Activity root = ActivityUtils.GetRootActivity(executionContext.Activity);
            var list = (CultureList)root.GetValue(CultureList.CultureListProperty);

            SetParticipantToken(tokenService, executionContext, roleName, "ParticipantNameToken", Resources.ParticipantNameToken, string.Empty, list, Resources.ResourceManager);
            SetParticipantToken(tokenService, executionContext, roleName, "ParticipantEmailToken", Resources.ParticipantEmailToken, string.Empty, list, Resources.ResourceManager);
            SetParticipantToken(tokenService, executionContext, roleName, "ParticipantAccountToken", Resources.ParticipantAccountToken, string.Empty, list, Resources.ResourceManager);
        }

        /// <summary>
        /// Sets a role token under '&lt;role&gt; &lt;invariant name&gt;', then again under
        /// '&lt;role&gt; &lt;localized name&gt;' for each listed culture, always with the same
        /// value. For example, role Approver with two cultures writes up to three names, fewer when
        /// the names coincide. A culture that fails to load or look up is reported through
        /// DiagnosticException and skipped.
        /// </summary>
        void SetParticipantToken(ITokenService tokenService, ActivityExecutionContext executionContext, string roleName, string valueName, string invariantName, object value, CultureList list, ResourceManager resourceManager)
        {
            string customTokenName = string.Format("{0} {1}", roleName, invariantName);
            tokenService.SetTokenValue(executionContext.Activity, customTokenName, value);
            if (list != null)
            {
                foreach (string cultureName in list)
                {
                    try
                    {
                        CultureInfo culture = new CultureInfo(cultureName);
                        customTokenName = string.Format("{0} {1}", roleName, resourceManager.GetString(valueName, culture));
                        if (customTokenName != null)
                        {
                            tokenService.SetTokenValue(executionContext.Activity, customTokenName, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        Obnevio.ExceptionHandler.DiagnosticException(ex);
                    }
                }
            }

        }

        /// <summary>
        /// Follows the same scheme as SetParticipantToken, but writes into the case-insensitive map
        /// under '&lt;activity name&gt;_&lt;token name&gt;'. Names that differ only in case share
        /// one entry, and culture failures are ignored without any report.
        /// </summary>
        void SetCustomTokens(Dictionary<String, Object> customTokenMap, ActivityExecutionContext context, string invariantName, object value, CultureList list, ResourceManager resourceManager, string resourceName)
        {
            String customTokenName = string.Format("{0}_{1}", context.Activity.Name, invariantName);
            customTokenMap[customTokenName] = value;
            if (list != null)
            {
                foreach (string cultureName in list)
                {
                    try
                    {
                        CultureInfo culture = new CultureInfo(cultureName);
                        customTokenName = string.Format("{0}_{1}", context.Activity.Name, resourceManager.GetString(resourceName, culture));
                        if (customTokenName != null)
                        {
                            customTokenMap[customTokenName] = value;
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Cancels at most one child: the first one still executing is cancelled. A child that is
        /// already canceling, faulting or compensating also counts as waiting, and the scan stops
        /// there.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            EntityStepRuntimeData data = this.RuntimeData;

            ReadOnlyCollection<Activity> children = EnabledActivities;
            bool waiting = false;
            for (int i = 0; i < children.Count; i++)
            {
                Activity act = children[i];
                if (act.ExecutionStatus == ActivityExecutionStatus.Executing)
                {
                    executionContext.CancelActivity(act);
                    waiting = true;
                    break;
                }
                else if (act.ExecutionStatus == ActivityExecutionStatus.Canceling || act.ExecutionStatus == ActivityExecutionStatus.Faulting || act.ExecutionStatus == ActivityExecutionStatus.Compensating)
                {
                    waiting = true;
                    break;
                }
            }

            bool faulting = (executionContext.Activity.ExecutionStatus == ActivityExecutionStatus.Faulting);
            // The task is cancelled when there is no runtime data, or when the opening round is
            // done and no closing request is running. When the activity is faulting with no child
            // to wait for, the task is cancelled in every case.
            bool cancelTask = (data == null ? true : (!data.InitialTaskRun && !data.CancelTaskRunning));
            if (cancelTask || (faulting && !waiting))
            {
                CancelTask(executionContext);
                Unsubscribe(executionContext, this);
            }

            // Return values: faulting with nothing to wait for closes now; faulting with a child
            // still busy stays Faulting; a plain cancel always returns Canceling.
            if (faulting)
            {
                if (!waiting)
                {
                    return ActivityExecutionStatus.Closed;
                }
                else
                {
                    return ActivityExecutionStatus.Faulting;
                }
            }
            else
            {
                return ActivityExecutionStatus.Canceling;
            }
        }

        protected override ExecuteTaskOptions CreateExecuteOptions(ActivityExecutionContext context)
        {
            ExecuteTaskOptions options = base.CreateExecuteOptions(context);

            // Here we want to ensure that if we must turn this request into a service task, and
            // the service task successfully executes, but has critical errors,
            // we want the activity to:
            //  - fail and show in MCC as red if it failed
            //  - fail and show in workflow logs as failed if it failed.
            // We could not also do this if we wanted to represent it as a "success with critical errors"
            // back to the activity.  We must put it in the activity context or our code in ProcessResults
            // will not get it.
            options.ReturnDirectlyExecutedCriticalErrors = true;
            return options;
        }

        /// <summary>
        /// Sends the closing request once the child has finished. Subscribe is called first,
        /// pairing with the Unsubscribe calls in OnEvent and Cancel. It returns Closed when there
        /// is no step to close or no task service, Executing when the request was started
        /// asynchronously, and otherwise whatever processing the direct results yields.
        /// </summary>
        protected virtual ActivityExecutionStatus ExecuteClosingEvent(ActivityExecutionContext executionContext)
        {
            ITaskServiceBase service = GetTaskService(executionContext);
            if (service != null)
            {
                Subscribe(executionContext, this);
                EntityStepTaskOptions taskOptions = GetCompletedOptions(executionContext);
                if (taskOptions != null)
                {
                    ExecuteTaskOptions options = CreateExecuteOptions(executionContext);
                    options.NeverExecuteDirectly = IsLongRunning;
                    ExecuteTaskResult result = service.Execute(options, taskOptions);
                    if (result.Status == ExecuteTaskStatus.Started)
                    {
                        // Saves the token of the started task and sets CancelTaskRunning. That
                        // flag makes OnEvent and Cancel leave the task alone, and ProcessResults
                        // clears it when the results arrive.
                        this.TaskToken = result.TaskToken;
                        RuntimeData.CancelTaskRunning = true;
                        return ActivityExecutionStatus.Executing;
                    }
                    else
                    {
                        return ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
                    }
                }

                return ActivityExecutionStatus.Closed;
            }
            else
            {
                // Without the task service, only a warning is tracked and the activity is reported
                // Closed.
                const int wer = WER.Messages.NotAvailableOnServer;
                TrackWarning(WER.NewInvalidOperationException(wer, typeof(IObnevioTaskService).Name));
            }

            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Starts the opening round; GetTaskOptions is the override that supplies its request.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ExecuteTask(executionContext);
        }

        /// <summary>
        /// Wraps ProfileId together with its connection profile from ActivityUtils. Both rounds
        /// call it, so the opening and closing requests carry the same profile.
        /// </summary>
        protected virtual ObnevioTaskProfile GetProfile(ActivityExecutionContext context)
        {
            return GetProfile(context, this.ProfileId);
        }

        protected virtual ObnevioTaskProfile GetProfile(ActivityExecutionContext context, Guid profileId)
        {
            ObnevioTaskProfile profile = new ObnevioTaskProfile();
            profile.ProfileId = profileId;
            profile.Profile = ActivityUtils.GetConnectionProfile(context, profileId);
            return profile;
        }

        /// <summary>
        /// Removes the runtime data before the base close handling, so after close the activity
        /// holds no step id, dates or flags from this run.
        /// </summary>
        protected override void OnClosed(IServiceProvider provider)
        {
            RemoveProperty(RuntimeDataProperty);
            base.OnClosed(provider);
        }

        protected override ActivityExecutionStatus HandleFault(ActivityExecutionContext executionContext, Exception exception)
        {
            return base.HandleFault(executionContext, exception);
        }
    }
}
