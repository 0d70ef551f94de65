// Stands in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel): ActivityExecutionContext and
// its manager. Executing, canceling, faulting and closing follow the WF state machine; the work itself is
// queued on the instance's scheduler (the runtime's WorkflowExecutor, through IWorkflowCoreRuntime).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("System.Workflow.Runtime")]

namespace System.Workflow.ComponentModel
{
    /// <summary>What the activity tree needs from the engine that runs it.</summary>
    internal interface IWorkflowCoreRuntime : IServiceProvider
    {
        Guid InstanceId { get; }
        void Schedule(Action work);
        object GetService(Activity activity, Type serviceType);
        void ActivityStatusChanged(Activity activity);
        void Track(Activity activity, string key, object data);
        void PersistOnClose(Activity activity);
        void RootClosed(Exception fault);
        void Terminate(Exception reason);
    }

    public sealed class ActivityExecutionContext : IServiceProvider, IDisposable
    {
        public static readonly DependencyProperty CurrentExceptionProperty = DependencyProperty.Register("CurrentException", typeof(Exception), typeof(ActivityExecutionContext), new PropertyMetadata(DependencyPropertyOptions.NonSerialized));

        private readonly IWorkflowCoreRuntime core;

        internal ActivityExecutionContext(Activity activity)
        {
            this.Activity = activity ?? throw new ArgumentNullException(nameof(activity));
            this.core = activity.CoreRuntime ?? throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' is not part of a running workflow.");
        }

        public Activity Activity { get; }

        public Guid ContextGuid => (Guid)this.Activity.ContextActivity.GetValue(Activity.ActivityContextGuidProperty);

        public ActivityExecutionContextManager ExecutionContextManager => new ActivityExecutionContextManager(this);

        public T GetService<T>() => (T)this.GetService(typeof(T));

        public object GetService(Type serviceType)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            return this.core.GetService(this.Activity, serviceType);
        }

        public void TrackData(object userData) => this.TrackData(null, userData);

        public void TrackData(string userDataKey, object userData) => this.core.Track(this.Activity, userDataKey, userData);

        /// <summary>Starts a child of this context's activity (or the activity of a new context itself).</summary>
        public void ExecuteActivity(Activity activity)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (activity.parent != this.Activity && activity != this.Activity)
                throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' is not a child of '" + this.Activity.QualifiedName + "'.");
            if (activity.ExecutionStatus != ActivityExecutionStatus.Initialized)
                throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' cannot execute from status " + activity.ExecutionStatus + ".");
            activity.SetStatus(ActivityExecutionStatus.Executing, ActivityExecutionResult.None);
            this.core.Schedule(() => Run(activity, c => activity.Execute(c)));
        }

        public void CancelActivity(Activity activity)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (activity.ExecutionStatus != ActivityExecutionStatus.Executing)
                throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' cannot be canceled from status " + activity.ExecutionStatus + ".");
            activity.SetStatus(ActivityExecutionStatus.Canceling, ActivityExecutionResult.None);
            this.core.Schedule(() => Run(activity, c => activity.Cancel(c)));
        }

        /// <summary>Closes this context's activity; a faulted close carries the fault to the parent.</summary>
        public void CloseActivity()
        {
            Activity activity = this.Activity;
            ActivityExecutionResult result;
            switch (activity.ExecutionStatus)
            {
                case ActivityExecutionStatus.Executing: result = ActivityExecutionResult.Succeeded; break;
                case ActivityExecutionStatus.Canceling: result = ActivityExecutionResult.Canceled; break;
                case ActivityExecutionStatus.Faulting: result = ActivityExecutionResult.Faulted; break;
                case ActivityExecutionStatus.Compensating: result = ActivityExecutionResult.Compensated; break;
                default: throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' cannot close from status " + activity.ExecutionStatus + ".");
            }
            if (activity is CompositeActivity composite)
            {
                foreach (Activity child in composite.Activities)
                    if (child.ExecutionStatus != ActivityExecutionStatus.Initialized && child.ExecutionStatus != ActivityExecutionStatus.Closed)
                        throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' cannot close while child '" + child.QualifiedName + "' is " + child.ExecutionStatus + ".");
                lock (composite.dynamicActivities)
                    if (composite.dynamicActivities.Count > 0)
                        throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' cannot close while it has open execution contexts.");
            }
            Exception fault = result == ActivityExecutionResult.Faulted ? (Exception)activity.GetValue(CurrentExceptionProperty) : null;
            // A fault handler of the fault's type among the children runs first; it closes this activity, the fault handled.
            FaultHandlerActivity handler = fault == null ? null : FaultHandlerActivity.For(activity, fault);
            if (handler != null)
            {
                handler.Initialize(this.core);
                this.ExecuteActivity(handler);
                return;
            }
            activity.RemoveProperty(CurrentExceptionProperty);
            activity.Uninitialize(this.core);
            activity.OnClosedInternal(this.core);
            activity.SetStatus(ActivityExecutionStatus.Closed, result);
            if (activity.GetType().IsDefined(typeof(PersistOnCloseAttribute), true)) this.core.PersistOnClose(activity);
            if (activity.parent == null) this.core.RootClosed(fault);
            else if (fault != null) Fault(activity.parent, fault);
        }

        /// <summary>Terminates the instance from inside an activity; throws so that the caller stops.</summary>
        private void TerminateWorkflowInstance(Exception e)
        {
            this.core.Terminate(e);
            throw e;
        }

        /// <summary>
        /// Does nothing in this stub. In WF3, using a context after it is disposed throws
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose() { }

        /// <summary>Runs one step of an activity; an exception faults the activity (or terminates the instance).</summary>
        internal static void Run(Activity activity, Func<ActivityExecutionContext, ActivityExecutionStatus> step)
        {
            ActivityExecutionContext context = new ActivityExecutionContext(activity);
            try
            {
                ActivityExecutionStatus status = step(context);
                if (status == ActivityExecutionStatus.Closed && activity.ExecutionStatus != ActivityExecutionStatus.Closed
                    && activity.ExecutionStatus != ActivityExecutionStatus.Initialized)
                    context.CloseActivity();
            }
            catch (Exception e)
            {
                if (e is WorkflowTerminatedException) context.core.Terminate(e);
                else Fault(activity, e);
            }
        }

        /// <summary>Puts the activity into Faulting and lets it handle the fault; a closed activity passes it on.</summary>
        internal static void Fault(Activity activity, Exception e)
        {
            IWorkflowCoreRuntime core = activity.CoreRuntime;
            switch (activity.ExecutionStatus)
            {
                case ActivityExecutionStatus.Closed:
                case ActivityExecutionStatus.Initialized:
                    if (activity.parent == null) core.RootClosed(e);
                    else Fault(activity.parent, e);
                    return;
                case ActivityExecutionStatus.Faulting:
                    if (activity.GetValue(CurrentExceptionProperty) == null) activity.SetValue(CurrentExceptionProperty, e);
                    try { new ActivityExecutionContext(activity).CloseActivity(); }
                    catch (InvalidOperationException) { }
                    return;
            }
            activity.SetValue(CurrentExceptionProperty, e);
            activity.SetStatus(ActivityExecutionStatus.Faulting, ActivityExecutionResult.None);
            core.Schedule(() =>
            {
                if (activity.ExecutionStatus == ActivityExecutionStatus.Faulting)
                    Run(activity, c => activity.HandleFault(c, (Exception)activity.GetValue(CurrentExceptionProperty)));
            });
        }
    }

    /// <summary>Creates and completes the execution contexts in which copies of a composite's children run.</summary>
    public sealed class ActivityExecutionContextManager
    {
        private readonly ActivityExecutionContext owner;

        internal ActivityExecutionContextManager(ActivityExecutionContext owner) { this.owner = owner; }

        private CompositeActivity Composite => this.owner.Activity as CompositeActivity
            ?? throw new InvalidOperationException("Only a composite activity has child execution contexts.");

        public ReadOnlyCollection<ActivityExecutionContext> ExecutionContexts
        {
            get
            {
                var list = this.Composite.dynamicActivities;
                lock (list) return list.ConvertAll(a => new ActivityExecutionContext(a)).AsReadOnly();
            }
        }

        /// <summary>Copies a child of the composite into a new context and initializes the copy.</summary>
        public ActivityExecutionContext CreateExecutionContext(Activity activity)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            CompositeActivity composite = this.Composite;
            if (activity.parent != composite)
                throw new InvalidOperationException("Activity '" + activity.QualifiedName + "' is not a child of '" + composite.QualifiedName + "'.");
            Activity copy = activity.Clone();
            copy.parent = composite;
            copy.isContextActivity = true;
            copy.SetValue(Activity.ActivityContextGuidProperty, Guid.NewGuid());
            lock (composite.dynamicActivities) composite.dynamicActivities.Add(copy);
            IServiceProvider provider = composite.CoreRuntime;
            copy.OnActivityExecutionContextLoad(provider);
            copy.Initialize(provider);
            return new ActivityExecutionContext(copy);
        }

        public ActivityExecutionContext GetExecutionContext(Activity activity)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            var list = this.Composite.dynamicActivities;
            Activity found;
            lock (list) found = list.Find(a => a == activity) ?? list.Find(a => a.QualifiedName == activity.QualifiedName);
            return found == null ? null : new ActivityExecutionContext(found);
        }

        public void CompleteExecutionContext(ActivityExecutionContext childContext) => this.CompleteExecutionContext(childContext, false);

        public void CompleteExecutionContext(ActivityExecutionContext childContext, bool forcePersist)
        {
            if (childContext == null) throw new ArgumentNullException(nameof(childContext));
            Activity copy = childContext.Activity;
            if (copy.ExecutionStatus != ActivityExecutionStatus.Closed && copy.ExecutionStatus != ActivityExecutionStatus.Initialized)
                throw new InvalidOperationException("The context of '" + copy.QualifiedName + "' cannot complete while it is " + copy.ExecutionStatus + ".");
            var list = this.Composite.dynamicActivities;
            lock (list)
            {
                if (!list.Remove(copy)) throw new ArgumentException("The context does not belong to this manager.", nameof(childContext));
            }
            copy.OnActivityExecutionContextUnload(this.Composite.CoreRuntime);
            if (forcePersist) this.Composite.CoreRuntime.PersistOnClose(copy);
        }
    }
}
