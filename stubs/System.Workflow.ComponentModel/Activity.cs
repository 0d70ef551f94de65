// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): the activity tree,
// execution status, status-change listeners and the activities of this assembly.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;

namespace System.Workflow.ComponentModel
{
    public enum ActivityExecutionStatus { Initialized = 0, Executing = 1, Canceling = 2, Closed = 3, Compensating = 4, Faulting = 5 }

    public enum ActivityExecutionResult { None = 0, Succeeded = 1, Canceled = 2, Compensated = 3, Faulted = 4, Uninitialized = 5 }

    public interface IActivityEventListener<T> where T : EventArgs
    {
        void OnEvent(object sender, T e);
    }

    public interface ICompensatableActivity
    {
        ActivityExecutionStatus Compensate(ActivityExecutionContext executionContext);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PersistOnCloseAttribute : Attribute
    {
    }

    [Serializable]
    public class QueueEventArgs : EventArgs
    {
        internal QueueEventArgs(IComparable queueName) { this.QueueName = queueName; }
        public IComparable QueueName { get; }
    }

    public sealed class ActivityExecutionStatusChangedEventArgs : EventArgs
    {
        internal ActivityExecutionStatusChangedEventArgs(ActivityExecutionStatus status, ActivityExecutionResult result, Activity activity)
        {
            this.ExecutionStatus = status;
            this.ExecutionResult = result;
            this.Activity = activity;
        }

        public ActivityExecutionStatus ExecutionStatus { get; }
        public ActivityExecutionResult ExecutionResult { get; }
        public Activity Activity { get; }
    }

    [Serializable]
    public sealed class WorkflowTerminatedException : Exception
    {
        public WorkflowTerminatedException() : base("The workflow was terminated.") { }
        public WorkflowTerminatedException(string message) : base(message) { }
        public WorkflowTerminatedException(string message, Exception exception) : base(message, exception) { }
        private WorkflowTerminatedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public class Activity : DependencyObject
    {
        public static readonly DependencyProperty ActivityContextGuidProperty = DependencyProperty.RegisterAttached("ActivityContextGuid", typeof(Guid), typeof(Activity), new PropertyMetadata(Guid.Empty));
        public static readonly DependencyProperty StatusChangedEvent = DependencyProperty.Register("StatusChanged", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));
        public static readonly DependencyProperty CancelingEvent = DependencyProperty.Register("Canceling", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));
        public static readonly DependencyProperty FaultingEvent = DependencyProperty.Register("Faulting", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));
        public static readonly DependencyProperty ClosedEvent = DependencyProperty.Register("Closed", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));
        public static readonly DependencyProperty ExecutingEvent = DependencyProperty.Register("Executing", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));
        public static readonly DependencyProperty CompensatingEvent = DependencyProperty.Register("Compensating", typeof(EventHandler<ActivityExecutionStatusChangedEventArgs>), typeof(Activity));
        internal static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(Activity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        internal static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(Activity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        internal static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(Activity), new PropertyMetadata(true, DependencyPropertyOptions.Metadata));
        internal static readonly DependencyProperty WorkflowInstanceIdProperty = DependencyProperty.Register("WorkflowInstanceId", typeof(Guid), typeof(Activity));

        internal CompositeActivity parent;
        internal bool isContextActivity;
        private ActivityExecutionStatus executionStatus;
        private ActivityExecutionResult executionResult;
        private readonly Dictionary<DependencyProperty, List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>> statusListeners =
            new Dictionary<DependencyProperty, List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>>();

        /// <summary>The engine that runs the instance; set on the root by the runtime, never persisted.</summary>
        [NonSerialized]
        internal IWorkflowCoreRuntime coreRuntime;

        public Activity() { }
        public Activity(string name) { this.Name = name; }

        public CompositeActivity Parent => this.parent;

        public string Name
        {
            get => (string)this.GetValue(NameProperty);
            set => this.SetValue(NameProperty, value);
        }

        /// <summary>
        /// Always the plain Name in this stub. In WF3, an activity inside a locked custom composite
        /// gets a name that is qualified by its enclosing activity.
        /// </summary>
        public string QualifiedName => this.Name;

        public string Description
        {
            get => (string)this.GetValue(DescriptionProperty);
            set => this.SetValue(DescriptionProperty, value);
        }

        public bool Enabled
        {
            get => (bool)this.GetValue(EnabledProperty);
            set => this.SetValue(EnabledProperty, value);
        }

        public ActivityExecutionStatus ExecutionStatus => this.executionStatus;

        public ActivityExecutionResult ExecutionResult => this.executionResult;

        /// <summary>True for activities that run in an execution context created by an ActivityExecutionContextManager.</summary>
        public bool IsDynamicActivity
        {
            get
            {
                for (Activity a = this; a != null; a = a.parent)
                    if (a.isContextActivity && a.parent != null) return true;
                return false;
            }
        }

        protected Guid WorkflowInstanceId => (Guid)this.RootActivity.GetValue(WorkflowInstanceIdProperty);

        internal Activity RootActivity
        {
            get
            {
                Activity a = this;
                while (a.parent != null) a = a.parent;
                return a;
            }
        }

        internal IWorkflowCoreRuntime CoreRuntime => this.RootActivity.coreRuntime;

        internal override bool IsRunning => this.CoreRuntime != null;

        /// <summary>The root of the execution context that the activity runs in: the workflow root or a dynamic copy.</summary>
        internal Activity ContextActivity
        {
            get
            {
                Activity a = this;
                while (!a.isContextActivity && a.parent != null) a = a.parent;
                return a;
            }
        }

        protected internal virtual void Initialize(IServiceProvider provider) { }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext) => ActivityExecutionStatus.Closed;

        protected internal virtual ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext) => ActivityExecutionStatus.Closed;

        protected internal virtual ActivityExecutionStatus HandleFault(ActivityExecutionContext executionContext, Exception exception) => ActivityExecutionStatus.Closed;

        protected virtual void OnClosed(IServiceProvider provider) { }

        protected internal virtual void Uninitialize(IServiceProvider provider) { }

        protected internal virtual void OnActivityExecutionContextLoad(IServiceProvider provider) { }

        protected internal virtual void OnActivityExecutionContextUnload(IServiceProvider provider) { }

        internal void OnClosedInternal(IServiceProvider provider) => this.OnClosed(provider);

        protected void TrackData(object userData) => this.TrackData(null, userData);

        protected void TrackData(string userDataKey, object userData)
        {
            IWorkflowCoreRuntime core = this.CoreRuntime;
            if (core == null) throw new InvalidOperationException("TrackData can only be called while the workflow runs.");
            core.Track(this, userDataKey, userData);
        }

        public void RegisterForStatusChange(DependencyProperty dependencyProp, IActivityEventListener<ActivityExecutionStatusChangedEventArgs> activityStatusChangeListener)
        {
            if (dependencyProp == null) throw new ArgumentNullException(nameof(dependencyProp));
            if (activityStatusChangeListener == null) throw new ArgumentNullException(nameof(activityStatusChangeListener));
            lock (this.statusListeners)
            {
                if (!this.statusListeners.TryGetValue(dependencyProp, out var list)) this.statusListeners[dependencyProp] = list = new List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>();
                list.Add(activityStatusChangeListener);
            }
        }

        public void UnregisterForStatusChange(DependencyProperty dependencyProp, IActivityEventListener<ActivityExecutionStatusChangedEventArgs> activityStatusChangeListener)
        {
            if (dependencyProp == null) throw new ArgumentNullException(nameof(dependencyProp));
            lock (this.statusListeners)
            {
                if (this.statusListeners.TryGetValue(dependencyProp, out var list)) list.Remove(activityStatusChangeListener);
            }
        }

        /// <summary>Sets the status, records it with the engine and queues the listeners of the matching event.</summary>
        internal void SetStatus(ActivityExecutionStatus status, ActivityExecutionResult result)
        {
            this.executionStatus = status;
            this.executionResult = result;
            IWorkflowCoreRuntime core = this.CoreRuntime;
            core?.ActivityStatusChanged(this);
            DependencyProperty evt = status == ActivityExecutionStatus.Executing ? ExecutingEvent
                : status == ActivityExecutionStatus.Canceling ? CancelingEvent
                : status == ActivityExecutionStatus.Closed ? ClosedEvent
                : status == ActivityExecutionStatus.Faulting ? FaultingEvent
                : status == ActivityExecutionStatus.Compensating ? CompensatingEvent : null;
            var listeners = new List<IActivityEventListener<ActivityExecutionStatusChangedEventArgs>>();
            lock (this.statusListeners)
            {
                foreach (var key in new[] { evt, StatusChangedEvent })
                    if (key != null && this.statusListeners.TryGetValue(key, out var list)) listeners.AddRange(list);
            }
            if (core == null) return;
            var args = new ActivityExecutionStatusChangedEventArgs(status, result, this);
            foreach (var listener in listeners)
            {
                Activity receiver = listener as Activity ?? this;
                core.Schedule(() => ActivityExecutionContext.Run(receiver, c =>
                {
                    listener.OnEvent(c, args);
                    return receiver.ExecutionStatus;
                }));
            }
        }

        public Activity GetActivityByName(string activityQualifiedName) => this.GetActivityByName(activityQualifiedName, false);

        /// <summary>Looks in this activity's tree first; unless told otherwise, then in the trees of its ancestors, nearest first.</summary>
        public Activity GetActivityByName(string activityQualifiedName, bool withinThisActivityOnly)
        {
            if (activityQualifiedName == null) throw new ArgumentNullException(nameof(activityQualifiedName));
            return withinThisActivityOnly ? FindInTree(this, activityQualifiedName) : FindNearest(this, activityQualifiedName);
        }

        internal static Activity FindNearest(Activity start, string name)
        {
            for (Activity a = start; a != null; a = a.parent)
            {
                Activity found = FindInTree(a, name);
                if (found != null) return found;
            }
            return null;
        }

        internal static Activity FindInTree(Activity activity, string name)
        {
            if (activity.QualifiedName == name) return activity;
            if (activity is CompositeActivity composite)
            {
                foreach (Activity child in composite.Activities)
                {
                    Activity found = FindInTree(child, name);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>Deep copy of this activity and its subtree; references to activities outside it stay shared.</summary>
        public Activity Clone() => ActivitySerializer.Clone(this);

        public void Save(Stream stream) => ActivitySerializer.Save(this, stream);

        public static Activity Load(Stream stream, Activity outerActivity) => ActivitySerializer.Load(stream, outerActivity);

        public override string ToString() => this.QualifiedName + " [" + this.GetType().FullName + "]";
    }

    public class CompositeActivity : Activity
    {
        private readonly ActivityCollection activities;
        internal readonly List<Activity> dynamicActivities = new List<Activity>();

        public CompositeActivity() { this.activities = new ActivityCollection(this); }
        public CompositeActivity(string name) : base(name) { this.activities = new ActivityCollection(this); }
        public CompositeActivity(IEnumerable<Activity> children) : this()
        {
            foreach (Activity child in children) this.activities.Add(child);
        }

        public ActivityCollection Activities => this.activities;

        /// <summary>The enabled children that run in turn; fault handlers run only on a fault.</summary>
        public ReadOnlyCollection<Activity> EnabledActivities => new List<Activity>(this.activities).FindAll(a => a.Enabled && !(a is FaultHandlerActivity)).AsReadOnly();

        /// <summary>The copies of the given child that run in execution contexts of this activity.</summary>
        protected Activity[] GetDynamicActivities(Activity activity)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            lock (this.dynamicActivities) return this.dynamicActivities.FindAll(a => a.QualifiedName == activity.QualifiedName).ToArray();
        }

        protected internal override void Initialize(IServiceProvider provider)
        {
            foreach (Activity child in this.EnabledActivities) child.Initialize(provider);
        }

        /// <summary>Uninitializes the children that never ran; the others were uninitialized when they closed.</summary>
        protected internal override void Uninitialize(IServiceProvider provider)
        {
            foreach (Activity child in this.EnabledActivities)
                if (child.ExecutionStatus == ActivityExecutionStatus.Initialized) child.Uninitialize(provider);
            base.Uninitialize(provider);
        }

        protected internal override void OnActivityExecutionContextLoad(IServiceProvider provider)
        {
            foreach (Activity child in this.EnabledActivities) child.OnActivityExecutionContextLoad(provider);
        }

        protected internal override void OnActivityExecutionContextUnload(IServiceProvider provider)
        {
            foreach (Activity child in this.EnabledActivities) child.OnActivityExecutionContextUnload(provider);
        }

        /// <summary>Cancels what still runs and stays faulting until it has closed.</summary>
        protected internal override ActivityExecutionStatus HandleFault(ActivityExecutionContext executionContext, Exception exception)
        {
            ActivityExecutionStatus status = this.Cancel(executionContext);
            return status == ActivityExecutionStatus.Canceling ? ActivityExecutionStatus.Faulting : status;
        }

        protected internal virtual void OnActivityChangeAdd(ActivityExecutionContext executionContext, Activity addedActivity) { }

        protected internal virtual void OnActivityChangeRemove(ActivityExecutionContext executionContext, Activity removedActivity) { }

        protected internal virtual void OnWorkflowChangesCompleted(ActivityExecutionContext rootContext) { }
    }

    /// <summary>Runs its activities in turn when its parent handles a fault of FaultType; the parent then closes with the fault handled.</summary>
    public sealed class FaultHandlerActivity : CompositeActivity, IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public Type FaultType { get; set; }

        /// <summary>The fault this handler handles (its parent's), kept once it runs.</summary>
        public Exception Fault { get; private set; }

        /// <summary>The first enabled handler of the fault's type among the activity's children that has not run; null for none.</summary>
        internal static FaultHandlerActivity For(Activity activity, Exception fault)
        {
            // Here a handler is looked up among the faulted activity's direct children. In WF3,
            // fault handlers sit inside a FaultHandlersActivity child of the activity instead.
            if (activity is CompositeActivity composite)
                foreach (Activity child in composite.Activities)
                    if (child is FaultHandlerActivity handler && handler.Enabled && handler.ExecutionStatus == ActivityExecutionStatus.Initialized
                        && handler.FaultType != null && handler.FaultType.IsInstanceOfType(fault))
                        return handler;
            return null;
        }

        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            this.Fault = (Exception)this.parent.GetValue(ActivityExecutionContext.CurrentExceptionProperty);
            return this.ExecuteNext(executionContext, 0);
        }

        private ActivityExecutionStatus ExecuteNext(ActivityExecutionContext executionContext, int index)
        {
            if (index >= this.EnabledActivities.Count)
            {
                executionContext.CloseActivity();
                this.parent.RemoveProperty(ActivityExecutionContext.CurrentExceptionProperty);
                new ActivityExecutionContext(this.parent).CloseActivity();
                return ActivityExecutionStatus.Closed;
            }
            this.EnabledActivities[index].RegisterForStatusChange(ClosedEvent, this);
            executionContext.ExecuteActivity(this.EnabledActivities[index]);
            return ActivityExecutionStatus.Executing;
        }

        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            e.Activity.UnregisterForStatusChange(ClosedEvent, this);
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            if (this.ExecutionStatus != ActivityExecutionStatus.Executing) context.CloseActivity();
            else this.ExecuteNext(context, this.EnabledActivities.IndexOf(e.Activity) + 1);
        }
    }

    /// <summary>Children of a composite activity; adding sets the child's parent.</summary>
    [Serializable]
    public sealed class ActivityCollection : Collection<Activity>
    {
        private readonly CompositeActivity owner;

        public ActivityCollection(Activity owner) { this.owner = (CompositeActivity)owner; }

        public Activity this[string key] => new List<Activity>(this).Find(a => a.QualifiedName == key);

        /// <summary>Removes the children that match; gives how many.</summary>
        public int RemoveAll(Predicate<Activity> match)
        {
            int removed = 0;
            for (int i = this.Count - 1; i >= 0; i--)
            {
                if (match(this[i]))
                {
                    this.RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }

        /// <summary>
        /// This stub accepts a new child at any time. WF3 throws InvalidOperationException when the
        /// children of a running workflow are changed outside WorkflowChanges.
        /// </summary>
        protected override void InsertItem(int index, Activity item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            base.InsertItem(index, item);
            item.parent = this.owner;
        }

        protected override void SetItem(int index, Activity item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            this[index].parent = null;
            base.SetItem(index, item);
            item.parent = this.owner;
        }

        protected override void RemoveItem(int index)
        {
            this[index].parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Activity item in this) item.parent = null;
            base.ClearItems();
        }
    }

    /// <summary>Throws Fault, or a new exception of FaultType, which faults the enclosing activities.</summary>
    public sealed class ThrowActivity : Activity
    {
        public static readonly DependencyProperty FaultProperty = DependencyProperty.Register("Fault", typeof(Exception), typeof(ThrowActivity));
        public static readonly DependencyProperty FaultTypeProperty = DependencyProperty.Register("FaultType", typeof(Type), typeof(ThrowActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));

        public ThrowActivity() { }
        public ThrowActivity(string name) : base(name) { }

        public Exception Fault
        {
            get => (Exception)this.GetValue(FaultProperty);
            set => this.SetValue(FaultProperty, value);
        }

        public Type FaultType
        {
            get => (Type)this.GetValue(FaultTypeProperty);
            set => this.SetValue(FaultTypeProperty, value);
        }

        protected internal sealed override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            if (this.Fault != null) throw this.Fault;
            if (this.FaultType == null) throw new InvalidOperationException("ThrowActivity '" + this.QualifiedName + "' has neither Fault nor FaultType.");
            throw (Exception)Activator.CreateInstance(this.FaultType);
        }
    }

    /// <summary>An editable copy of a running workflow; WorkflowInstance.ApplyWorkflowChanges puts it in place.</summary>
    public sealed class WorkflowChanges
    {
        public WorkflowChanges(Activity rootActivity)
        {
            if (rootActivity == null) throw new ArgumentNullException(nameof(rootActivity));
            if (!(rootActivity is CompositeActivity) || rootActivity.parent != null)
                throw new ArgumentException("Workflow changes need the root composite activity.", nameof(rootActivity));
            this.TransientWorkflow = (CompositeActivity)rootActivity.Clone();
        }

        public CompositeActivity TransientWorkflow { get; }
    }
}
