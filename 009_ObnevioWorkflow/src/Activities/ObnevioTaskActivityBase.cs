using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// A task activity that runs with one of the workflow's connection profiles, named by
    /// <see cref="ProfileId"/>, and submits its task itself (<see cref="OnExecuteTask"/>).
    /// </summary>
    public abstract class ProfileTaskGenericActivityBase : TaskActivityBase
    {
        public static readonly DependencyProperty ProfileIdProperty = DependencyProperty.Register("ProfileId", typeof(Guid), typeof(ProfileTaskGenericActivityBase));

        public static readonly DependencyProperty OptionsBaseProperty = DependencyProperty.Register("OptionsBase", typeof(object), typeof(ProfileTaskGenericActivityBase));

        public static readonly DependencyProperty PerformanceOptionsBaseProperty = DependencyProperty.Register("PerformanceOptionsBase", typeof(object), typeof(ProfileTaskGenericActivityBase));

        public static readonly DependencyProperty RuntimeDataBaseProperty = DependencyProperty.Register("RuntimeDataBase", typeof(object), typeof(ProfileTaskGenericActivityBase));

        public Guid ProfileId
        {
            get { return (Guid)(this.GetValue(ProfileIdProperty) ?? Guid.Empty); }
            set { this.SetValue(ProfileIdProperty, value); }
        }

        /// <summary>The activity's options; each activity gives them their type.</summary>
        public object OptionsBase
        {
            get { return this.GetValue(OptionsBaseProperty); }
            set { this.SetValue(OptionsBaseProperty, value); }
        }

        /// <summary>The activity's performance options (what it logs); each activity gives them their type.</summary>
        public object PerformanceOptionsBase
        {
            get { return this.GetValue(PerformanceOptionsBaseProperty); }
            set { this.SetValue(PerformanceOptionsBaseProperty, value); }
        }

        /// <summary>What the activity keeps between submitting its task and processing its results.</summary>
        protected object RuntimeDataBase
        {
            get { return this.GetValue(RuntimeDataBaseProperty); }
            set { this.SetValue(RuntimeDataBaseProperty, value); }
        }

        protected override ActivityExecutionStatus ExecuteTask(ActivityExecutionContext executionContext)
        {
            return this.OnExecuteTask(executionContext);
        }

        protected abstract ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext);

        /// <summary>
        /// Submits the options' task to the activity's task service; without the service the
        /// activity closes with a warning.
        /// </summary>
        protected ActivityExecutionStatus SubmitTask(ActivityExecutionContext executionContext, ITaskOptionsSerialize options)
        {
            ITaskServiceBase service = this.GetTaskService(executionContext);
            if (service == null)
            {
                this.TrackWarning(WER.NewInvalidOperationException(WFErr.FailedToFindService, typeof(IObnevioTaskService).Name));
                return ActivityExecutionStatus.Closed;
            }
            ExecuteTaskResult result = service.Execute(this.CreateExecuteOptions(executionContext), options);
            this.TaskToken = result.TaskToken;
            if (result.Status == ExecuteTaskStatus.Queued)
                return ActivityExecutionStatus.Executing;
            return this.ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
        }

        protected ObnevioTaskProfile GetProfile(ActivityExecutionContext context)
        {
            return this.GetProfile(context, this.ProfileId);
        }

        /// <summary>The task profile of the workflow's connection profile of the id (its Profile null when the workflow has none).</summary>
        protected ObnevioTaskProfile GetProfile(ActivityExecutionContext context, Guid profileId)
        {
            return new ObnevioTaskProfile { ProfileId = profileId, Profile = context.GetConnectionProfile(profileId) };
        }

        protected ObnevioTaskEntry ConvertEntryInformationToTaskEntry(EntryInformation82 entry)
        {
            return ActivityUtils.ConvertEntryInformationToTaskEntry(entry);
        }

        protected static EntryInformation82 ConvertTaskEntryToEntryInformation(ObnevioTaskEntry entry)
        {
            return ActivityUtils.ConvertTaskEntryToEntryInformation(entry);
        }

        /// <summary>
        /// The entry of the property: the bound one, else (unbound) the workflow's starting entry.
        /// A binding that gives none, or no starting entry, is an error when its flag says so, and
        /// null otherwise.
        /// </summary>
        internal EntryInformation82 GetEntry(ActivityExecutionContext context, DependencyProperty property, bool throwOnNullBound, bool throwOnNullStarting)
        {
            EntryInformation82 entry = (EntryInformation82)this.GetValue(property);
            if (entry != null)
                return entry;
            if (this.IsBindingSet(property))
            {
                if (throwOnNullBound)
                    throw WER.NewInvalidOperationException(WFErr.ActivityBoundEntryNotFound, this.QualifiedName, property.Name);
                return null;
            }
            entry = (EntryInformation82)ActivityUtils.GetRootActivity(context.Activity).GetValue(EntryInformation82.EntryInformationProperty);
            if (entry == null && throwOnNullStarting)
                throw WER.NewInvalidOperationException(WFErr.NoEntrySpecified);
            return entry;
        }

        /// <summary>The workflow's starting entry; null when it has none.</summary>
        protected EntryInformation82 GetStartingEntry(ActivityExecutionContext context)
        {
            return (EntryInformation82)ActivityUtils.GetRootActivity(context.Activity).GetValue(EntryInformation82.EntryInformationProperty);
        }
    }

    /// <summary>
    /// A task activity on one entry (<see cref="EntryInformation"/>, else the workflow's starting
    /// entry) that submits its task itself.
    /// </summary>
    public abstract class SingleEntryTaskGenericActivityBase : ProfileTaskGenericActivityBase
    {
        public EntryInformation82 EntryInformation
        {
            get { return (EntryInformation82)this.GetValue(EntryInformation82.EntryInformationProperty); }
            set { this.SetValue(EntryInformation82.EntryInformationProperty, value); }
        }

        /// <summary>Whether a bound entry that is null is an error.</summary>
        protected virtual bool ThrowErrorOnNullBoundEntry
        {
            get { return true; }
        }

        /// <summary>Whether an unbound entry without a starting entry is an error.</summary>
        protected virtual bool ThrowErrorOnNullStartingEntry
        {
            get { return true; }
        }

        protected virtual EntryInformation82 GetEntryInformation(ActivityExecutionContext context)
        {
            return this.GetEntry(context, EntryInformation82.EntryInformationProperty, this.ThrowErrorOnNullBoundEntry, this.ThrowErrorOnNullStartingEntry);
        }
    }

    /// <summary>
    /// A task activity whose task (<see cref="IObnevioTaskOptions"/>) the repository task service
    /// runs with one of the workflow's connection profiles.
    /// </summary>
    public abstract class ProfileTaskObnevioActivityBase : ProfileTaskGenericActivityBase
    {
        /// <summary>
        /// The activity's options, for derived activities that keep them in the base's property: the same
        /// property as OptionsBase, which the others read (a proxy publishes either kind to their Options).
        /// </summary>
        public static readonly DependencyProperty OptionsProperty = OptionsBaseProperty;

        /// <summary>The task to run; null runs none.</summary>
        protected abstract IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context);

        /// <summary>Whether the task of these options is submitted; the activity closes without it otherwise.</summary>
        protected virtual bool OnBeforeExecuteTask(IObnevioTaskOptions options)
        {
            return options != null;
        }

        protected override ITaskServiceBase GetTaskService(ActivityExecutionContext context)
        {
            return ActivityUtils.GetService<IObnevioTaskService>(context);
        }

        protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            IObnevioTaskOptions options = this.GetTaskOptions(executionContext);
            return this.OnBeforeExecuteTask(options) ? this.SubmitTask(executionContext, options) : ActivityExecutionStatus.Closed;
        }
    }

    /// <summary>
    /// A repository task activity on one entry: the one bound to <see cref="EntryInformation"/>,
    /// else the workflow's starting entry.
    /// </summary>
    public abstract class SingleEntryTaskObnevioActivityBase : ProfileTaskObnevioActivityBase
    {
        public EntryInformation82 EntryInformation
        {
            get { return (EntryInformation82)this.GetValue(EntryInformation82.EntryInformationProperty); }
            set { this.SetValue(EntryInformation82.EntryInformationProperty, value); }
        }

        protected virtual EntryInformation82 GetEntryInformation(ActivityExecutionContext context)
        {
            return this.GetEntryInformation(context, true);
        }

        /// <summary>The entry of the activity; null rather than an error when it has none and throwOnError is false.</summary>
        protected EntryInformation82 GetEntryInformation(ActivityExecutionContext context, bool throwOnError)
        {
            return this.GetEntry(context, EntryInformation82.EntryInformationProperty, throwOnError, throwOnError);
        }
    }

    /// <summary>A repository task activity on two entries: its entry and a target entry, found alike.</summary>
    public abstract class DoubleEntryTaskActivityBase : SingleEntryTaskObnevioActivityBase
    {
        public EntryInformation82 TargetEntry
        {
            get { return (EntryInformation82)this.GetValue(EntryInformation82.TargetEntryProperty); }
            set { this.SetValue(EntryInformation82.TargetEntryProperty, value); }
        }

        protected virtual EntryInformation82 GetTargetEntry(ActivityExecutionContext context)
        {
            return this.GetEntry(context, EntryInformation82.TargetEntryProperty, true, true);
        }
    }
}
