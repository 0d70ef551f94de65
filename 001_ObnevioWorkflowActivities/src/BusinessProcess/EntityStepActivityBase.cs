/*
 * Creates business process step tasks and waits on them, on top of CompositeTaskActivityBase with
 * an IObnevioTaskService and EntityStepTaskOptions. Its properties are thin wrappers over
 * dependency properties, including eight LookupTrustee slots that receive resolved trustees and
 * per-run EntityStepRuntimeData that OnClosed removes. The setup helpers fill task options:
 * ResolveParticipants adds participant entries, ResolveTokensInDueDate adds the due date and
 * SetEntityValues adds entity ids and flags. SetStepReference then records a StepReference naming
 * this activity. When the step changes later, SetDueDateOnStep and SetParticipantResults use that
 * reference's qualified name to find the activity in the root and write due date and participant
 * values into the token service, under invariant and per-culture localized names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Base class for activities that create and wait on business process tasks
    /// </summary>
    public abstract class EntityStepActivityBase : CompositeTaskActivityBase<IObnevioTaskService, EntityStepTaskOptions>
    {
        #region Member Variables and Constructor

        /// <summary>The name of the <see cref="Options"/> dependency property.</summary>
        public static string OptionsPropertyName = "Options";

        /// <summary>The name of the <see cref="ProfileId"/> dependency property.</summary>
        /// <remarks>Keep this for backwards compatibility.</remarks>
        public const string ProfileIdPropertyName = "ProfileId";

        /// <summary>The name of the <see cref="RuntimeData"/> dependency property.</summary>
        public const string RuntimeDataPropertyName = "RuntimeData";

        /// <summary>Backing store for <see cref="ProfileId"/></summary>
        [Obsolete("Keep this for backwards compatibility.")]
        public static DependencyProperty ProfileIdProperty = DependencyProperty.Register(EntityStepActivityBase.ProfileIdPropertyName, typeof(Guid), typeof(EntityStepActivityBase),
            new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>Backing store for <see cref="Options"/></summary>
        public static DependencyProperty OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(object), typeof(EntityStepActivityBase),
            new PropertyMetadata(DependencyPropertyOptions.Metadata));

        /// <summary>Backing store for <see cref="RuntimeData"/></summary>
        public static DependencyProperty RuntimeDataProperty = DependencyProperty.Register(RuntimeDataPropertyName, typeof(object), typeof(EntityStepActivityBase));

        /// <summary>
        /// The identifier for the step used to perform future operations on the step
        /// </summary>
        public BusinessProcessStepReference StepReference
        {
            get
            {
                // The value lives under a dependency property declared on
                // BusinessProcessStepReference, not on this class. Code that reads that property
                // from this activity gets the reference that SetStepReference stores.
                return (BusinessProcessStepReference)GetValue(BusinessProcessStepReference.StepReferenceProperty);
            }
            set
            {
                SetValue(BusinessProcessStepReference.StepReferenceProperty, value);
            }
        }

        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee", Id.Property_Trustee0Name, typeof(Resources))]
        [SRDescription("Trustee", Id.Property_Trustee0Description, typeof(Resources))]
        public LookupTrustee Trustee0
        {
            get
            {
                // Trustee0 to Trustee7 are stored under dependency properties owned by
                // LookupTrustee. SetParticipantResults finds a slot by the name
                // LookupTrustee.GetTrusteePropertyName returns for a participant's position, and
                // resolves it with DependencyProperty.FromName against LookupTrustee. So the order
                // of Options.Participants decides which slot receives which role's trustee.
                return (LookupTrustee)GetValue(LookupTrustee.Trustee0Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee0Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 2", Id.Property_Trustee1Name, typeof(Resources))]
        [SRDescription("Trustee 2", Id.Property_Trustee1Description, typeof(Resources))]
        public LookupTrustee Trustee1
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee1Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee1Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 3", Id.Property_Trustee2Name, typeof(Resources))]
        [SRDescription("Trustee 3", Id.Property_Trustee2Description, typeof(Resources))]
        public LookupTrustee Trustee2
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee2Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee2Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 4", Id.Property_Trustee3Name, typeof(Resources))]
        [SRDescription("Trustee 4", Id.Property_Trustee3Description, typeof(Resources))]
        public LookupTrustee Trustee3
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee3Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee3Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 5", Id.Property_Trustee4Name, typeof(Resources))]
        [SRDescription("Trustee 5", Id.Property_Trustee4Description, typeof(Resources))]
        public LookupTrustee Trustee4
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee4Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee4Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 6", Id.Property_Trustee5Name, typeof(Resources))]
        [SRDescription("Trustee 6", Id.Property_Trustee5Description, typeof(Resources))]
        public LookupTrustee Trustee5
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee5Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee5Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 7", Id.Property_Trustee6Name, typeof(Resources))]
        [SRDescription("Trustee 7", Id.Property_Trustee6Description, typeof(Resources))]
        public LookupTrustee Trustee6
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee6Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee6Property, value);
            }
        }
        /// <summary>
        /// Trustee as a result for a role
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(false)]
        [SRCategory("Role", Id.Category_Role, typeof(Resources))]
        [SRDisplayName("Trustee 8", Id.Property_Trustee7Name, typeof(Resources))]
        [SRDescription("Trustee 8", Id.Property_Trustee7Description, typeof(Resources))]
        public LookupTrustee Trustee7
        {
            get
            {
                return (LookupTrustee)GetValue(LookupTrustee.Trustee7Property);
            }
            set
            {
                SetValue(LookupTrustee.Trustee7Property, value);
            }
        }

        /// <summary>
        /// The profile where the step is stored
        /// </summary>
        [SRCategory(Id.Category_Options, typeof(Resources))]
        [SRDescription(Id.Property_ProfileDescription, typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [LookupAttachedProperty(WorkflowDesignerStrings.SelectConnectionProfileDialogPath, WorkflowDesignerStrings.SelectConnectionProfileDialogCaption)]
        [DesignOnly(false)]
        [SRDisplayName(Id.Property_Profile, typeof(Resources))]
        [Obsolete("Use ProfileId instead of ProfileIdString. This property is kept around for backwards compatibility. Use ProfileId instead. This property will be removed in a future release.")]
        public virtual Guid ProfileId
        {
            // GetProfile(context) passes this value on, so it picks the connection profile used
            // for the task.
            get { return ((Guid)GetValue(ProfileIdProperty)); }
            set { SetValue(ProfileIdProperty, value); }
        }

        /// <summary>
        /// Base options for task
        /// </summary>
        [SRCategory("Task", Id.Category_Task, typeof(Resources))]
        [SRDisplayName("Options", Id.Property_OptionsName, typeof(Resources))]
        [SRDescription("Options", Id.Property_OptionsDescription, typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(true)]
        protected object OptionsBase
        {
            get
            {
                // OptionsProperty is registered with type object, so any options type can be
                // stored here and callers cast the value on read.
                return GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        /// <summary>
        /// Runtimed data
        /// </summary>
        [SRCategory("Task", Id.Category_Task, typeof(Resources))]
        [SRDisplayName("Runtime Data", Id.Activity_Param_General_RuntimeData_Name, typeof(Resources))]
        [SRDescription("Runtime data.", Id.Activity_Param_General_RuntimeData_Desc, typeof(Resources))]
        [RefreshProperties(RefreshProperties.All)]
        [DesignOnly(true)]
        protected new EntityStepRuntimeData RuntimeData
        {
            get
            {
                // The new modifier hides the base class member of the same name, so reads through
                // this type use this class's RuntimeDataProperty, which OnClosed removes. A stored
                // value of another type makes this cast throw.
                return (EntityStepRuntimeData)GetValue(EntityStepActivityBase.RuntimeDataProperty);
            }
            set
            {
                SetValue(EntityStepActivityBase.RuntimeDataProperty, value);
            }
        }

        #endregion

        #region Constructors

        #endregion

        #region Overridden Properties

        /// <summary>
        /// Does this activity require long reunning state.
        /// </summary>
        protected override bool IsLongRunning
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Overridden Methods

        #region Resolution Methods

        /// <summary>
        /// Resolves the names of entity job participants using the activity business process role and user lookup logic
        /// </summary>
        protected virtual void ResolveParticipants(ActivityExecutionContext context, EntityStepTaskOptions taskOptions, BusinessProcessParticipantCollection participants, ITokenService tokens, Activity rootActivity, bool reportActivityFailure = true)
        {
            // A null rootActivity is filled from the context so callers may omit it. The root
            // supplies the Initiator value read for Initiator participants.
            if (rootActivity == null)
            {
                rootActivity = context.Activity.GetRootActivity();
            }

            // This flag gates only the warning for an unresolved FromActivity participant. The
            // missing-initiator warning below is tracked whatever its value.
            bool reportFailureWarning = reportActivityFailure;

            // get the role information for this process which was set by the parent activity (could be workflow or a subprocess)
            WorkflowProcessRoleCollection processRoles = (WorkflowProcessRoleCollection)context.GetAttachedPropertyContainer(WorkflowProcessRoleCollection.RolesCollectionProperty);
            // With no roles attached to the context, nothing is added to taskOptions.Participants,
            // even when participants are configured.
            if (processRoles == null || processRoles.Count == 0)
            {
                // there are no roles, so just exit, because nothing can be added
                return;
            }

            // for each participant, check the lookup rules...
            foreach (BusinessProcessParticipant participant in participants)
            {
                // Each participant is matched to its process role by InternalRoleId. Each branch
                // below then adds exactly one entry carrying that role's Id, so one entry is added
                // per configured participant even when resolution fails.
                WorkflowProcessRole pRole = processRoles.GetProperty(participant.InternalRoleId);
                if (participant.Method == ParticipantLookupMethod.Initiator)
                {
                    // The initiator is read from the root activity, not the executing one. It
                    // counts as present when it has a name or a SID; otherwise an entry with an
                    // empty name is added and a warning is tracked.
                    Initiator initiator = rootActivity.GetValue(Initiator.InitiatorProperty) as Initiator;
                    if (initiator != null && (!string.IsNullOrEmpty(initiator.Name) || !string.IsNullOrEmpty(initiator.SID)))
                    {
                        // The Initiator object itself is handed to the entry, while the other
                        // branches pass a LookupTrustee or a resolved string.
                        taskOptions.Participants.Add(new EntityStepTaskParticipant(initiator, participant, pRole.Id));
                    }
                    else
                    {
                        taskOptions.Participants.Add(new EntityStepTaskParticipant(string.Empty, participant, pRole.Id));
                        this.TrackWarning(WER.FormatTrackingMessage(WFErr.NoWorkflowInitiator));
                    }
                }
                else if (participant.Method == ParticipantLookupMethod.FromActivity)
                {
                    bool found = false;

                            // CustomTrusteeName is first looked up as a property registered on
                            // EntityStepActivity. Only if no such property exists is it looked up
                            // on LookupTrustee, which owns Trustee0 to Trustee7. If the name
                            // resolves on EntityStepActivity but holds a non-LookupTrustee value,
                            // the LookupTrustee lookup is not tried and the participant counts as
                            // not found.
                            DependencyProperty customSource = System.Workflow.ComponentModel.DependencyProperty.FromName(participant.CustomTrusteeName, typeof(EntityStepActivity));
                            if (customSource != null)
                            {
                                // The value is read from the executing activity, so a trustee slot
                                // filled earlier on this activity can feed a later participant.
                                object sourceObject = context.Activity.GetValue(customSource);
                                if (sourceObject is LookupTrustee)
                                {
                                    taskOptions.Participants.Add(new EntityStepTaskParticipant((LookupTrustee)sourceObject, participant, pRole.Id));
                                    found = true;
                                }
                            }
                            else
                            {
                                customSource = DependencyProperty.FromName(participant.CustomTrusteeName, typeof(LookupTrustee));
                                if (customSource != null)
                                {
                                    object sourceObject = context.Activity.GetValue(customSource);
                                    if (sourceObject is LookupTrustee)
                                    {
                                        taskOptions.Participants.Add(new EntityStepTaskParticipant((LookupTrustee)sourceObject, participant, pRole.Id));
                                        found = true;
                                    }
                                }
                            }
                            // An unresolved name still adds an entry with an empty name, keeping
                            // one entry per configured participant.
                            if (found == false)
                            {
                                taskOptions.Participants.Add(new EntityStepTaskParticipant(string.Empty, participant, pRole.Id));
                                if (reportFailureWarning)
                                {
                                    this.TrackWarning(WER.FormatTrackingMessage(WFErr.ParticipantCouldNotBeFoundFromValue, participant.CustomTrusteeName));
                                }
                            }
                }
                else
                {
                    // all other lookup types are custom and should support the tokenized syntax
                    taskOptions.Participants.Add(new EntityStepTaskParticipant(tokens.ResolveTokens(context.Activity, participant.CustomTrusteeName), participant, pRole.Id));
                }
            }
        }

        /// <summary>
        /// Resolves the tokens in the due date for the task.  And set the calculated due date into step, token and RuntimeData.
        /// </summary>
        protected virtual bool ResolveTokensInDueDate(EntityStepTaskOptions taskOptions, DueDateOptions dueDateOptions, ITokenService tokens, ActivityExecutionContext context, EntityStepRuntimeData runtimeData)
        {
            // To set the DueDate and DueDateBeginning token
            ITokenService tokenService = context.GetTokenService();
            // Returns true when the due date step finishes and false after any exception. The
            // exception is logged and tracked as a warning rather than rethrown, so the caller
            // decides what a failed due date means. The tokenService fetched above the try is not
            // covered by this handler.
            try
            {
                // With due dates disabled, taskOptions.DueDate keeps whatever it already held, and
                // the tokens below are set or cleared from that existing value.
                if (dueDateOptions.Enabled)
                {
                    IHolidayService holidayService = context.GetService<IHolidayService>();
                    // The tokens parameter resolves the due date expression, while the separate
                    // tokenService from the context receives the results. runtimeData.DueDate,
                    // stored on an earlier pass, is handed to GetExpiration together with the
                    // holiday service.
                    DurationInformationHelper.ExpirationFlags expirationFlags = DurationInformationHelper.ExpirationFlags.UseEndOfDayForDateOnly | DurationInformationHelper.ExpirationFlags.UseSpecifiedDateIfTimeOnly;        // This is the common behavior across all efforts
                    taskOptions.DueDate = dueDateOptions.DueDate.GetExpiration(tokens, holidayService, context.Activity, expirationFlags, runtimeData.DueDate);
                }

                // Set TokenService
                if (tokenService != null)
                {
                    // Store the duedate locally for future comparison in designer token calls
                    runtimeData.DueDate = taskOptions.DueDate;

                    // runtimeData.DueDate is only updated when a token service exists, so without
                    // one the stored value stays as it was before this call.
                    if (taskOptions.DueDate.HasValue)
                    {
                        // DueDateToken holds the value converted to local time, while
                        // IsOverDueToken wraps the unconverted value in a ConditionalDueDateToken.
                        tokenService.SetTokenValue(
                            Obnevio.Workflow.Resources.ResourceManager,
                            context.Activity,
                            "DueDateToken",
                            taskOptions.DueDate.Value.ToLocalTime());

                        tokenService.SetTokenValue(
                            Obnevio.Workflow.Resources.ResourceManager,
                            context.Activity,
                            "IsOverDueToken",
                            new ConditionalDueDateToken(taskOptions.DueDate.Value));
                    }
                    else
                    {
                        // clear tokenized values
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, context.Activity, "DueDateToken", string.Empty);
                        // Clearing writes an empty string and false, so a due date set on an
                        // earlier evaluation does not stay visible in tokens.
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, context.Activity, "IsOverDueToken", false);
                    }
                }
            }
            catch (Exception ex)
            {
                // The due date expression text is attached to the exception for the log.
                // dueDateOptions is checked for null here because a null options object throws
                // inside the try when Enabled is read and ends up in this handler.
                ex.Data["DueDate"] = (dueDateOptions != null && dueDateOptions.DueDate != null) ? dueDateOptions.DueDate.ToString() : string.Empty;
                // To reset the DueDate token in case of exception on exatracting due date value
                if (tokenService != null)
                {
                    // Both tokens are reset so a failed computation does not leave an earlier due
                    // date in the token values.
                    tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, context.Activity, "DueDateToken", string.Empty);
                    tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, context.Activity, "IsOverDueToken", false);
                }
                WfLog.HandleActivityError(ex);
                this.TrackWarning(ex);
                return false;
            }
            return true;
        }

        #endregion

        #region Task Setup Methods

        /// <summary>
        /// Sets the entity reference properties on the TaskOptions
        /// </summary>
        protected virtual void SetEntityValues(EntityStepTaskOptions options, ActivityExecutionContext context, Activity rootActivity)
        {
            // Entity ids come from the root activity's entity reference. Without a reference, the
            // options keep their existing EntityId and DatabaseEntityId.
            BusinessProcessEntityReference entityReference = (BusinessProcessEntityReference)rootActivity.GetValue(BusinessProcessEntityReference.EntityReferenceProperty);
            if (entityReference != null)
            {
                options.EntityId = entityReference.EntityId;
                options.DatabaseEntityId = entityReference.DatabaseId;
            }
            
            WorkflowBusinessProcessOptions bpOptions = rootActivity.GetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty) as WorkflowBusinessProcessOptions;
            if (bpOptions != null)
            {
                options.Flags = bpOptions.Flags;
            }
            else
            {
                // Without business process options on the root, notifications are suppressed by
                // default. When options are present, their flags are copied unchanged, whatever
                // they hold.
                options.Flags = WorkflowBusinessProcessFlags.SupressNotifications;
            }
        }

        /// <summary>
        /// Setups the runtime data for the task
        /// </summary>
        protected virtual void SetStepReference(EntityStepRuntimeData runtimeData, Activity rootActivity)
        {
            // update data which is only present on the step
            BusinessProcessStepReference stepReference = new BusinessProcessStepReference();
            // StepId and StartDate are copied from the runtime data, so they must be populated
            // before this call. QualifiedName is this activity's own name, which SetDueDateOnStep
            // and SetParticipantResults later use to find it again in the root.
            stepReference.StepId = runtimeData.StepId;
            stepReference.QualifiedName = QualifiedName;
            stepReference.StartTime = runtimeData.StartDate;

            // update from entity reference if present
            BusinessProcessEntityReference entityReference = (BusinessProcessEntityReference)rootActivity.GetValue(BusinessProcessEntityReference.EntityReferenceProperty);
            // The reference's ProfileId comes from the entity reference, not from this activity's
            // ProfileId property. Without an entity reference, the entity and profile fields are
            // left as the new reference's constructor sets them.
            if (entityReference != null)
            {
                stepReference.EntityId = entityReference.EntityId;
                stepReference.DatabaseId = entityReference.DatabaseId;
                stepReference.ProfileId = entityReference.ProfileId;
            }

            // set reference on this instance
            StepReference = stepReference;
        }

        #endregion

        #region Event Processing Methods

        /// <summary>
        /// Sets the underlying DueDate property value of the underlying activity
        /// </summary>
        protected virtual void SetDueDateOnStep(ActivityExecutionContext executionContext, ITokenService tokenService, DateTime? newDueDate, Activity rootActivity,
            BusinessProcessStepReference stepReference)
        {
            // Any exception is logged with the activity name, the step's qualified name and the
            // due date, then tracked as a warning and not rethrown.
            try
            {
                // have to get the step as it was configured at design time since the value may have changed
                Activity taskActivity = executionContext.Activity;
                // With a step reference, the target is looked up in the root by qualified name, so
                // the change lands on the step that built the reference rather than on whichever
                // activity is executing. A name that no longer resolves ends the call with nothing
                // changed.
                if (stepReference != null)
                {
                    taskActivity = rootActivity.GetActivityByName(stepReference.QualifiedName, false);
                    if (taskActivity == null)
                    {
                        return;
                    }
                }

                // If the located activity has no runtime data, or data of another type, only the
                // tokens are updated.
                EntityStepRuntimeData runtimeData = taskActivity.GetValue(EntityStepActivity.RuntimeDataProperty) as EntityStepRuntimeData;
                if (runtimeData != null)
                {
                    // Store the duedate locally for future comparison in designer token calls
                    runtimeData.DueDate = newDueDate;
                }

                // To set the DueDateToken
                if (tokenService != null)
                {
                    // This writes the same token pair as ResolveTokensInDueDate: local time in
                    // DueDateToken and the raw value in IsOverDueToken. Here the tokens go on the
                    // located step activity.
                    if (newDueDate.HasValue)
                    {
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, taskActivity, "DueDateToken", newDueDate.Value.ToLocalTime());

                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager,
                            taskActivity,
                            "IsOverDueToken",
                            new ConditionalDueDateToken(newDueDate.Value));
                    }
                    else
                    {
                        // clear tokenized values
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, taskActivity, "DueDateToken", string.Empty);
                        tokenService.SetTokenValue(Obnevio.Workflow.Resources.ResourceManager, taskActivity, "IsOverDueToken", false);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Data["Activity"] = executionContext.Activity.Name;
                ex.Data["StepReference"] = stepReference != null ? stepReference.QualifiedName : string.Empty;
                ex.Data["DueDate"] = newDueDate.HasValue ? newDueDate.ToString() : string.Empty;
                WfLog.HandleActivityError(ex);
                this.TrackWarning(ex);
            }
        }

        /// <summary>
        /// Assigns the tokens based on the selected participants
        /// </summary>
        protected virtual void SetParticipantResults(ActivityExecutionContext executionContext, ITokenService tokenService, BusinessProcessParticipantCollection participants,
            Dictionary<string, LookupTrustee> trusteeMap, Activity rootActivity, BusinessProcessStepReference stepReference)
        {
            // Without a token service, nothing is done, including the trustee property writes on
            // the activity.
            if (tokenService != null)
            {
                // have to get the step as it was configured at design time since the value may have changed
                Activity tokenActivity = executionContext.Activity;
                // As in SetDueDateOnStep, a step reference redirects the work to the activity
                // named in it. An unknown name returns without setting any token. The located
                // activity is cast to EntityStepActivity for the role map below.
                if (stepReference != null)
                {
                    tokenActivity = rootActivity.GetActivityByName(stepReference.QualifiedName, false);
                    if (tokenActivity == null)
                    {
                        return;
                    }
                }

                //Build a dictionary of role names to project context field names, selected during authoring
                Dictionary<string, string> rolePropertyMap = this.BuildRolePropertyMap((EntityStepActivity)tokenActivity);

                // assign tokens...
                CultureList cultureList = (CultureList)rootActivity.GetValue(CultureList.CultureListProperty);
                // rolePropertyMap, built just above from the located activity's configured
                // participants, maps each role name to the trustee slot for its position in that
                // list.
                foreach (BusinessProcessParticipant participant in participants)
                {
                    // trusteeMap is keyed by RoleName. A role missing from it, or mapped to null,
                    // gets all three of its tokens written as empty strings.
                    Obnevio.Workflow.Activities.LookupUser.Runtime.LookupTrustee si_AlternateTrustee = trusteeMap.ContainsKey(participant.RoleName) ? trusteeMap[participant.RoleName] : null;
                    if (si_AlternateTrustee != null)
                    {
                        // Name, email and account tokens are each written under the role name plus
                        // the token's resource text. For example, role Approver gives a name token
                        // called Approver, a space, then the ParticipantNameToken text, and the
                        // same pattern is repeated in every listed culture.
                        this.SetParticipantToken(tokenService, executionContext, tokenActivity, participant.RoleName, "ParticipantNameToken", Obnevio.Workflow.Resources.ParticipantNameToken, si_AlternateTrustee.DisplayName, cultureList, Obnevio.Workflow.Resources.ResourceManager);
                        this.SetParticipantToken(tokenService, executionContext, tokenActivity, participant.RoleName, "ParticipantEmailToken", Obnevio.Workflow.Resources.ParticipantEmailToken, si_AlternateTrustee.Email, cultureList, Obnevio.Workflow.Resources.ResourceManager);
                        this.SetParticipantToken(tokenService, executionContext, tokenActivity, participant.RoleName, "ParticipantAccountToken", Obnevio.Workflow.Resources.ParticipantAccountToken, si_AlternateTrustee.AccountName, cultureList, Obnevio.Workflow.Resources.ResourceManager);


                        // set values on the activity...
                        string customPropertyName;
                        // When the role has a slot, the slot property is set only if it has no
                        // binding, so a binding chosen at design time keeps feeding the slot.
                        if (rolePropertyMap.TryGetValue(participant.RoleName, out customPropertyName))
                        {
                            DependencyProperty customDependencyProperty = DependencyProperty.FromName(customPropertyName, typeof(LookupTrustee));
                            if (!tokenActivity.IsBindingSet(customDependencyProperty))
                            {
                                tokenActivity.SetValue(customDependencyProperty, si_AlternateTrustee);
                            }
                            // The output copy is written whether or not the slot is bound. For
                            // example, a slot named S gets its copy in the LookupTrustee property
                            // OutputS.
                            customDependencyProperty = DependencyProperty.FromName("Output" + customPropertyName, typeof(LookupTrustee));
                            tokenActivity.SetValue(customDependencyProperty, si_AlternateTrustee);
                        }
                        else
                        {
                            // A role that has a trustee but no slot in the map gets its name,
                            // email and account tokens written as empty strings.
                            this.MakeAllRoleTokensEmpty(tokenService, executionContext, participant.RoleName, tokenActivity);
                        }
                    }
                    else
                    {
                        this.MakeAllRoleTokensEmpty(tokenService, executionContext, participant.RoleName, tokenActivity);
                    }
                }
            }
        }

        /// <summary>
		/// Creates a dictionary of role names to project context field names
		/// </summary>
		/// <param name="activity">Entity step task activity</param>
		/// <returns>A dictionary of role names to project context field names</returns>
		private Dictionary<string, string> BuildRolePropertyMap(EntityStepActivity activity)
		{
			// Slots are assigned by position in Options.Participants: the first participant gets
			// GetTrusteePropertyName(0), the next 1, and so on. For roles A, B, A the indexer
			// overwrites, so A ends with slot 2 and B with slot 1, and slot 0 goes unused.
			Dictionary<string, string> result = new Dictionary<string, string>();

			int count = 0;
            foreach (BusinessProcessParticipant participant in activity.Options.Participants)
            {
                result[participant.RoleName] = LookupTrustee.GetTrusteePropertyName(count++);
			}

			return result;
		}

        /// <summary>
        /// Assigns empty values to all of the tokens for the specified role
        /// </summary>
        protected virtual void MakeAllRoleTokensEmpty(ITokenService tokenService, ActivityExecutionContext executionContext, string roleName, Activity tokenActivity)
        {
            // A null tokenActivity falls back to the executing activity. The culture list is read
            // from the executing activity's root either way.
            if (tokenActivity == null)
            {
                tokenActivity = executionContext.Activity;
            }

            Activity rootActivity = executionContext.Activity.GetRootActivity();
            CultureList cultureList = (CultureList)rootActivity.GetValue(CultureList.CultureListProperty);

                // Empty strings are written under the same names SetParticipantResults uses, so
                // earlier participant values for this role are overwritten.
                this.SetParticipantToken(tokenService, executionContext, tokenActivity, roleName, "ParticipantNameToken", Obnevio.Workflow.Resources.ParticipantNameToken, string.Empty, cultureList, Obnevio.Workflow.Resources.ResourceManager);
                this.SetParticipantToken(tokenService, executionContext, tokenActivity, roleName, "ParticipantEmailToken", Obnevio.Workflow.Resources.ParticipantEmailToken, string.Empty, cultureList, Obnevio.Workflow.Resources.ResourceManager);
                this.SetParticipantToken(tokenService, executionContext, tokenActivity, roleName, "ParticipantAccountToken", Obnevio.Workflow.Resources.ParticipantAccountToken, string.Empty, cultureList, Obnevio.Workflow.Resources.ResourceManager);

		}

        /// <summary>
        /// Sets a participant token
        /// </summary>
        protected virtual void SetParticipantToken(ITokenService tokenService, ActivityExecutionContext executionContext, Activity tokenActivity, string roleName, string valueName,
            string invariantName, object value, CultureList list, ResourceManager resourceManager)
        {
            // tokenService must not be null, since it is used immediately. The invariant name is
            // the role name, a space, then invariantName; for example, role Reviewer with
            // invariantName Email gives "Reviewer Email".
            string name = String.Format("{0} {1}", roleName, invariantName);
            tokenService.SetTokenValue(tokenActivity, name, value);

            if (list != null)
            {
                // For each listed culture, the valueName resource is looked up in that culture and
                // the same value is written under the role name plus the localized text, so a
                // token can be referenced in any listed language.
                foreach (string culture in list)
                {
                    // A bad culture name or failed lookup is reported through the diagnostic
                    // handler, with the culture, resource key and role attached. The loop then
                    // moves on, so one bad culture does not stop the others.
                    try
                    {
                        CultureInfo ci = new CultureInfo(culture);
                        name = String.Format("{0} {1}", roleName, resourceManager.GetString(valueName, ci));

                        if (name != null)
                        {
                            tokenService.SetTokenValue(tokenActivity, name, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data["Culture"] = culture;
                        ex.Data["Value"] = valueName;
                        ex.Data["Role"] = roleName;
                        ExceptionHandler.DiagnosticException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Records the custom tokens that have to be set in the token map, under the invariant name and
        /// under the localized name for each culture in the list.
        /// </summary>
        private void SetCustomTokens(Dictionary<string, object> customTokenMap, ActivityExecutionContext context, Activity tokenActivity, string invariantName, object value, CultureList list, ResourceManager resourceManager, string resourceName)
        {
            // Writes only into customTokenMap and never to the token service. Keys are the
            // activity name, an underscore, then the name; for example, activity Step1 and
            // invariantName Due give "Step1_Due".
            string name = string.Format("{0}_{1}", tokenActivity.Name, invariantName);
            customTokenMap[name] = value;

            if (list != null)
            {
                // Localized keys use resourceName looked up in each culture. Unlike
                // SetParticipantToken, a failure for a culture is dropped without any report, and
                // the remaining cultures are still processed.
                foreach (string culture in (List<string>)list)
                {
                    try
                    {
                        CultureInfo ci = new CultureInfo(culture);
                        name = string.Format("{0}_{1}", tokenActivity.Name, resourceManager.GetString(resourceName, ci));
                        if (name != null)
                        {
                            // An existing key is overwritten, so when two cultures share the same
                            // localized text the map keeps one entry holding the value.
                            customTokenMap[name] = value;
                        }
                    }
                    catch { }
                }
            }
        }

        #endregion

        #endregion

        #region Abstract protected methods


        #endregion

        #region Protected methods

        /// <summary>
        /// Executes the activity
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // Execution goes straight to ExecuteTask from the base class. In Windows Workflow, the
            // status returned decides whether the activity closes now or keeps running until a
            // later event closes it.
            return ExecuteTask(executionContext);
        }

        /// <summary>
        /// Gets the profile for this instance of the activity
        /// </summary>
        protected virtual ObnevioTaskProfile GetProfile(ActivityExecutionContext context)
        {
            // Reads the obsolete ProfileId property, so the profile id stored on this activity
            // picks the connection profile.
            return GetProfile(context, ProfileId);
        }

        /// <summary>
        /// Gets the  profile for this instance of the activity
        /// </summary>
        protected virtual ObnevioTaskProfile GetProfile(ActivityExecutionContext context, Guid profileId)
        {
            // The returned object pairs the id with whatever GetConnectionProfile returns for it
            // on this context.
            ObnevioTaskProfile taskProfile = new ObnevioTaskProfile();
            taskProfile.ProfileId = profileId;
            taskProfile.Profile = context.GetConnectionProfile(profileId);
            return taskProfile;
        }

        /// <summary>
        /// Called when the activity is closed through unloading or completion.
        /// </summary>
        /// <param name="provider">Current service provider.</param>
        protected override void OnClosed(IServiceProvider provider)
        {
            // RuntimeData is removed before the base close logic runs, so per-run step data is not
            // left among the activity's stored properties after it closes.
            this.RemoveProperty(RuntimeDataProperty);

            base.OnClosed(provider);
        }

        #endregion
    }   
}
