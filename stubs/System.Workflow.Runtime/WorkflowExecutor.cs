// Stands in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the engine of one instance. Work
// items (activity steps, listener calls) run in order on a thread-pool thread while the instance is locked;
// when none are left the instance is idle: due timers fire, the persistence service may unload it.
// It also keeps the instance's status in dependency properties of the root, for persistence.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime.Hosting;
using System.Workflow.Runtime.Tracking;

namespace System.Workflow.Runtime
{
    internal sealed class WorkflowExecutor : IWorkflowCoreRuntime
    {
        internal static readonly DependencyProperty WorkflowStatusProperty = DependencyProperty.Register("WorkflowStatus", typeof(WorkflowStatus), typeof(WorkflowExecutor), new PropertyMetadata(WorkflowStatus.Created));
        internal static readonly DependencyProperty IsBlockedProperty = DependencyProperty.Register("IsBlocked", typeof(bool), typeof(WorkflowExecutor));
        internal static readonly DependencyProperty SuspendOrTerminateInfoProperty = DependencyProperty.Register("SuspendOrTerminateInfo", typeof(string), typeof(WorkflowExecutor));

        [ThreadStatic] private static Guid currentId;

        private readonly WorkflowRuntime runtime;
        private readonly object sync = new object();
        private readonly Queue<Action> work = new Queue<Action>();
        private readonly List<KeyValuePair<IPendingWork, object>> pendingWork = new List<KeyValuePair<IPendingWork, object>>();
        private readonly List<Action> onIdle = new List<Action>();
        private readonly List<KeyValuePair<TrackingChannel, TrackingProfile>> channels = new List<KeyValuePair<TrackingChannel, TrackingProfile>>();
        private WorkflowQueuingService queuingService;
        private Timer timer;
        private bool pumping, persistRequested, rootClosed, terminateRequested, idlePending;
        private Exception rootFault, terminateReason;
        private string faultOrigin;
        private int eventOrder;

        private WorkflowExecutor(WorkflowRuntime runtime, Activity root, Guid instanceId)
        {
            this.runtime = runtime;
            this.InstanceId = instanceId;
            this.Instance = new WorkflowInstance(runtime, instanceId);
            this.Attach(root);
        }

        public Guid InstanceId { get; }
        internal WorkflowInstance Instance { get; }
        internal Activity Root { get; private set; }
        internal object Sync => this.sync;
        internal bool Finished { get; private set; }

        private WorkflowStatus Status
        {
            get => (WorkflowStatus)this.Root.GetValue(WorkflowStatusProperty);
            set => this.Root.SetValue(WorkflowStatusProperty, value);
        }

        /// <summary>The instance whose work runs on this thread, or Guid.Empty.</summary>
        internal static Guid CurrentInstanceId => currentId;

        /// <summary>Makes WorkflowEnvironment name this instance on the calling thread until disposed.</summary>
        internal static IDisposable EnterInstance(Guid instanceId) => new Scope(instanceId);

        private IDisposable Enter() => new Scope(this.InstanceId);

        private sealed class Scope : IDisposable
        {
            private readonly Guid savedId = currentId;

            internal Scope(Guid id) { currentId = id; }

            public void Dispose() => currentId = this.savedId;
        }

        private void Attach(Activity root)
        {
            if (this.Root != null) this.Root.coreRuntime = null;
            this.Root = root;
            root.coreRuntime = this;
            root.isContextActivity = true;
            this.queuingService = new WorkflowQueuingService(this);
        }

        internal static WorkflowExecutor Create(WorkflowRuntime runtime, Activity root, Guid instanceId)
        {
            root.SetValue(Activity.WorkflowInstanceIdProperty, instanceId);
            root.SetValue(Activity.ActivityContextGuidProperty, Guid.NewGuid());
            root.SetValue(TimerEventSubscriptionCollection.TimerCollectionProperty, new TimerEventSubscriptionCollection());
            var executor = new WorkflowExecutor(runtime, root, instanceId);
            lock (executor.sync)
            {
                using (executor.Enter())
                {
                    executor.Status = WorkflowStatus.Created;
                    InitializeProperties(root);
                    root.OnActivityExecutionContextLoad(executor);
                    root.Initialize(executor);
                    runtime.Register(executor);
                    executor.OpenChannels();
                    executor.Track(TrackingWorkflowEvent.Created, null);
                    runtime.OnCreated(executor.Instance);
                }
            }
            return executor;
        }

        /// <summary>Calls the action for the context activity and for the activities of all execution contexts below it.</summary>
        private void ForEachContext(Activity context, Action<Activity> action)
        {
            action(context);
            var pending = new Stack<Activity>();
            pending.Push(context);
            while (pending.Count > 0)
                if (pending.Pop() is CompositeActivity composite)
                {
                    foreach (Activity child in composite.Activities) pending.Push(child);
                    foreach (Activity copy in composite.dynamicActivities.ToArray()) this.ForEachContext(copy, action);
                }
        }

        private static void InitializeProperties(Activity activity)
        {
            activity.InitializePropertiesInternal();
            if (activity is CompositeActivity composite)
                foreach (Activity child in composite.Activities) InitializeProperties(child);
        }

        internal static WorkflowExecutor Load(WorkflowRuntime runtime, Activity root, Guid instanceId)
        {
            var executor = new WorkflowExecutor(runtime, root, instanceId);
            runtime.Register(executor);
            return executor;
        }

        /// <summary>Raises the load notifications and resumes a running instance (its due timers fire on the first idle).</summary>
        internal void AfterLoad()
        {
            lock (this.sync)
            {
                using (this.Enter())
                {
                    this.ForEachContext(this.Root, a => a.OnActivityExecutionContextLoad(this));
                    this.OpenChannels();
                    this.Track(TrackingWorkflowEvent.Loaded, null);
                    this.runtime.OnLoaded(this.Instance);
                    this.idlePending = true;
                    if (this.Status == WorkflowStatus.Running) this.PumpAsync();
                }
            }
        }

        private void OpenChannels()
        {
            this.channels.Clear();
            foreach (TrackingService service in this.runtime.GetAllServices<TrackingService>())
            {
                try
                {
                    if (!service.TryGetProfile(this.Root.GetType(), out TrackingProfile profile) || profile == null) continue;
                    var parameters = new TrackingParameters(this.InstanceId, this.Root.GetType(), this.Root, new List<string>(), Guid.Empty,
                        (Guid)this.Root.GetValue(Activity.ActivityContextGuidProperty), Guid.Empty, Guid.Empty);
                    TrackingChannel channel = service.GetTrackingChannel(parameters);
                    if (channel != null) this.channels.Add(new KeyValuePair<TrackingChannel, TrackingProfile>(channel, profile));
                }
                catch (Exception e) { this.runtime.RaiseServicesExceptionNotHandled(e, this.InstanceId); }
            }
        }

        private void Send(Func<TrackingProfile, bool> matches, Func<int, TrackingRecord> record)
        {
            foreach (var pair in this.channels.ToArray())
            {
                if (!matches(pair.Value)) continue;
                try { pair.Key.Send(record(Interlocked.Increment(ref this.eventOrder))); }
                catch (Exception e) { this.runtime.RaiseServicesExceptionNotHandled(e, this.InstanceId); }
            }
        }

        private void Track(TrackingWorkflowEvent e, EventArgs args) =>
            this.Send(p => p.Matches(e), order => new WorkflowTrackingRecord(e, DateTime.UtcNow, order, args));

        private static Guid ContextGuidOf(Activity contextActivity) => (Guid)contextActivity.GetValue(Activity.ActivityContextGuidProperty);

        private static Guid ParentContextGuidOf(Activity contextActivity) =>
            contextActivity.Parent == null ? Guid.Empty : ContextGuidOf(contextActivity.Parent.ContextActivity);

        void IWorkflowCoreRuntime.ActivityStatusChanged(Activity activity)
        {
            if (activity.ExecutionStatus == ActivityExecutionStatus.Faulting && this.faultOrigin == null) this.faultOrigin = activity.QualifiedName;
            Activity context = activity.ContextActivity;
            this.Send(p => p.Matches(activity, activity.ExecutionStatus), order => new ActivityTrackingRecord(activity.GetType(), activity.QualifiedName,
                ContextGuidOf(context), ParentContextGuidOf(context), activity.ExecutionStatus, DateTime.UtcNow, order, null));
        }

        void IWorkflowCoreRuntime.Track(Activity activity, string key, object data)
        {
            Activity context = activity.ContextActivity;
            this.Send(p => p.Matches(activity, key, data), order => new UserTrackingRecord(activity.GetType(), activity.QualifiedName,
                ContextGuidOf(context), ParentContextGuidOf(context), DateTime.UtcNow, order, key, data));
        }

        public void Schedule(Action item) => this.work.Enqueue(item);

        object IWorkflowCoreRuntime.GetService(Activity activity, Type serviceType) => ((IServiceProvider)this).GetService(serviceType);

        object IServiceProvider.GetService(Type serviceType) =>
            serviceType == typeof(WorkflowQueuingService) ? this.queuingService : this.runtime.GetService(serviceType);

        void IWorkflowCoreRuntime.PersistOnClose(Activity activity) => this.persistRequested = true;

        void IWorkflowCoreRuntime.RootClosed(Exception fault)
        {
            this.rootClosed = true;
            this.rootFault = fault;
        }

        void IWorkflowCoreRuntime.Terminate(Exception reason) => this.Terminate(reason);

        internal void Start()
        {
            lock (this.sync)
            {
                if (this.Status != WorkflowStatus.Created) throw new InvalidOperationException("Workflow instance " + this.InstanceId + " has already been started.");
                using (this.Enter())
                {
                    this.Status = WorkflowStatus.Running;
                    this.Track(TrackingWorkflowEvent.Started, null);
                    this.runtime.OnStarted(this.Instance);
                    new ActivityExecutionContext(this.Root).ExecuteActivity(this.Root);
                }
                this.PumpAsync();
            }
        }

        /// <summary>
        /// Instance work always goes to the thread pool here. WF3 hands it to the runtime's
        /// WorkflowSchedulerService, so a ManualWorkflowSchedulerService added to the runtime has
        /// no effect on when this stub runs work.
        /// </summary>
        private void PumpAsync() => ThreadPool.QueueUserWorkItem(_ => this.Pump());

        /// <summary>Runs work items until none are left, then completes, terminates or idles the instance.</summary>
        private void Pump()
        {
            lock (this.sync)
            {
                if (this.pumping || this.Finished) return;
                this.pumping = true;
                try
                {
                    using (this.Enter())
                    {
                        while (true)
                        {
                            while (!this.terminateRequested && this.Status == WorkflowStatus.Running && this.work.Count > 0)
                            {
                                this.idlePending = true;
                                try { this.work.Dequeue()(); }
                                catch (Exception e) { this.Terminate(e); }
                                if (this.persistRequested && !this.terminateRequested && !this.rootClosed)
                                {
                                    this.persistRequested = false;
                                    if (!this.Persist(false)) return;
                                }
                            }
                            if (this.terminateRequested)
                            {
                                this.FinishTerminated(this.terminateReason);
                                return;
                            }
                            if (this.rootClosed)
                            {
                                if (this.rootFault != null) this.FinishTerminated(this.rootFault);
                                else this.FinishCompleted();
                                return;
                            }
                            if (this.persistRequested)
                            {
                                this.persistRequested = false;
                                if (!this.Persist(false)) return;
                            }
                            if (this.Status != WorkflowStatus.Running) return;
                            if (this.onIdle.Count > 0 || this.FireDueTimers())
                            {
                                foreach (Action a in this.onIdle.ToArray()) a();
                                this.onIdle.Clear();
                                continue;
                            }
                            if (!this.idlePending)
                            {
                                this.ArmTimer();
                                return;
                            }
                            this.Idle();
                            if (this.work.Count == 0 || this.Finished) return;
                        }
                    }
                }
                catch (Exception e) { this.runtime.RaiseServicesExceptionNotHandled(e, this.InstanceId); }
                finally { this.pumping = false; }
            }
        }

        private void Idle()
        {
            this.idlePending = false;
            this.Root.SetValue(IsBlockedProperty, true);
            this.Track(TrackingWorkflowEvent.Idle, null);
            this.runtime.OnIdled(this.Instance);
            if (this.work.Count > 0 || this.Status != WorkflowStatus.Running) return;
            this.ArmTimer();
            WorkflowPersistenceService persistence = this.runtime.PersistenceService;
            if (persistence != null && persistence.UnloadOnIdle(this.Root) && this.Persist(true)) this.Unload();
        }

        /// <summary>Puts the SubscriptionId of every expired timer into the timer's queue; true when any fired.</summary>
        private bool FireDueTimers()
        {
            var timers = (TimerEventSubscriptionCollection)this.Root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
            bool fired = false;
            while (timers?.Peek() is TimerEventSubscription due && due.ExpiresAtUtc <= DateTime.UtcNow)
            {
                timers.Remove(due);
                if (this.queuingService.Exists(due.QueueName)) this.queuingService.GetWorkflowQueue(due.QueueName).Enqueue(due.SubscriptionId);
                fired = true;
            }
            return fired;
        }

        private void ArmTimer()
        {
            this.timer?.Dispose();
            this.timer = null;
            var timers = (TimerEventSubscriptionCollection)this.Root.GetValue(TimerEventSubscriptionCollection.TimerCollectionProperty);
            if (!(timers?.Peek() is TimerEventSubscription next)) return;
            double ms = Math.Max(0, Math.Min((next.ExpiresAtUtc - DateTime.UtcNow).TotalMilliseconds, int.MaxValue));
            // Due timers are awaited with a System.Threading.Timer in this stub. WF3 asks the
            // WorkflowSchedulerService to call back at the expiry time.
            this.timer = new Timer(_ => this.Pump(), null, (long)ms, Timeout.Infinite);
        }

        /// <summary>Saves the instance through the persistence service; a failure aborts the instance.</summary>
        private bool Persist(bool unlock)
        {
            WorkflowPersistenceService persistence = this.runtime.PersistenceService;
            var batch = this.pendingWork.ToArray();
            this.pendingWork.Clear();
            if (persistence == null)
            {
                Commit(batch);
                return true;
            }
            this.Root.SetValue(IsBlockedProperty, this.work.Count == 0 && !this.rootClosed);
            try
            {
                persistence.SaveWorkflowInstanceState(this.Root, unlock);
            }
            catch (Exception e)
            {
                foreach (var item in batch) item.Key.Complete(false, new[] { item.Value });
                this.runtime.RaiseServicesExceptionNotHandled(e, this.InstanceId);
                this.Track(TrackingWorkflowEvent.Aborted, null);
                this.End();
                this.runtime.OnAborted(this.Instance);
                return false;
            }
            Commit(batch);
            this.Track(TrackingWorkflowEvent.Persisted, null);
            this.runtime.OnPersisted(this.Instance);
            return true;
        }

        /// <summary>
        /// Pending work is committed item by item against whatever Transaction.Current is. WF3
        /// commits the whole batch in one transaction through the WorkflowCommitWorkBatchService.
        /// </summary>
        private static void Commit(KeyValuePair<IPendingWork, object>[] batch)
        {
            foreach (var item in batch)
            {
                ICollection items = new[] { item.Value };
                if (item.Key.MustCommit(items)) item.Key.Commit(System.Transactions.Transaction.Current, items);
                item.Key.Complete(true, items);
            }
        }

        private void End()
        {
            this.timer?.Dispose();
            this.timer = null;
            this.work.Clear();
            this.Finished = true;
            this.runtime.Unregister(this);
        }

        private void Unload()
        {
            this.ForEachContext(this.Root, a => a.OnActivityExecutionContextUnload(this));
            this.End();
            this.Track(TrackingWorkflowEvent.Unloaded, null);
            this.runtime.OnUnloaded(this.Instance);
        }

        /// <summary>Called by StopRuntime: a loaded instance is persisted and unloaded, or dropped without persistence.</summary>
        internal void UnloadOnStop()
        {
            lock (this.sync)
            {
                if (this.Finished) return;
                using (this.Enter())
                {
                    if (this.runtime.PersistenceService == null || this.Persist(true)) this.Unload();
                }
            }
        }

        private void FinishCompleted()
        {
            this.Status = WorkflowStatus.Completed;
            // Tracking hears of the end before the final save, whose completion handler reads the ended instance's tracking.
            this.Track(TrackingWorkflowEvent.Completed, null);
            if (!this.Persist(true)) return;
            var outputs = new Dictionary<string, object>();
            foreach (PropertyInfo p in this.Root.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0 || p.DeclaringType.Assembly.GetName().Name.StartsWith("System.Workflow.", StringComparison.Ordinal)) continue;
                try { outputs[p.Name] = p.GetValue(this.Root); }
                catch (TargetInvocationException) { }
            }
            this.CloseChannels();
            this.End();
            this.runtime.OnCompleted(new WorkflowCompletedEventArgs(this.Instance, this.Root, outputs));
        }

        private void FinishTerminated(Exception reason)
        {
            this.work.Clear();
            this.Status = WorkflowStatus.Terminated;
            this.Root.SetValue(SuspendOrTerminateInfoProperty, reason.Message);
            if (!(reason is WorkflowTerminatedException))
            {
                Activity context = this.Root;
                this.Track(TrackingWorkflowEvent.Exception, new TrackingWorkflowExceptionEventArgs(reason, this.Root.QualifiedName, this.faultOrigin, ContextGuidOf(context), Guid.Empty));
            }
            this.Track(TrackingWorkflowEvent.Terminated, new TrackingWorkflowTerminatedEventArgs(reason));
            if (!this.Persist(true)) return;
            this.CloseChannels();
            this.End();
            this.runtime.OnTerminated(this.Instance, reason);
        }

        private void CloseChannels()
        {
            foreach (var pair in this.channels.ToArray())
            {
                try { pair.Key.InstanceCompletedOrTerminated(); }
                catch (Exception e) { this.runtime.RaiseServicesExceptionNotHandled(e, this.InstanceId); }
            }
        }

        /// <summary>From inside the instance the termination waits for the current step; otherwise it happens now.</summary>
        internal void Terminate(Exception reason)
        {
            lock (this.sync)
            {
                this.ThrowIfEnded();
                if (this.pumping)
                {
                    if (!this.terminateRequested)
                    {
                        this.terminateRequested = true;
                        this.terminateReason = reason;
                        this.work.Clear();
                    }
                    return;
                }
                using (this.Enter()) this.FinishTerminated(reason);
            }
        }

        private void ThrowIfEnded()
        {
            WorkflowStatus status = this.Status;
            if (this.Finished || status == WorkflowStatus.Completed || status == WorkflowStatus.Terminated)
                throw new InvalidOperationException("Workflow instance " + this.InstanceId + " is no longer running.");
        }

        internal void Suspend(string error)
        {
            lock (this.sync)
            {
                this.ThrowIfEnded();
                if (this.Status == WorkflowStatus.Suspended) return;
                using (this.Enter())
                {
                    this.Status = WorkflowStatus.Suspended;
                    this.Root.SetValue(SuspendOrTerminateInfoProperty, error);
                    this.Track(TrackingWorkflowEvent.Suspended, new TrackingWorkflowSuspendedEventArgs(error));
                    this.runtime.OnSuspended(this.Instance, error);
                    if (this.pumping) this.persistRequested = true;
                    else this.Persist(false);
                }
            }
        }

        internal void Resume()
        {
            lock (this.sync)
            {
                this.ThrowIfEnded();
                if (this.Status != WorkflowStatus.Suspended) return;
                using (this.Enter())
                {
                    this.Status = WorkflowStatus.Running;
                    this.Root.SetValue(SuspendOrTerminateInfoProperty, null);
                    this.Track(TrackingWorkflowEvent.Resumed, null);
                    this.runtime.OnResumed(this.Instance);
                    this.idlePending = true;
                }
                this.PumpAsync();
            }
        }

        /// <summary>Delivers an item to a queue of the instance, now or (onIdle) once the instance is idle.</summary>
        internal void Enqueue(IComparable queueName, object item, IPendingWork pendingWork, object workItem, bool onIdle)
        {
            lock (this.sync)
            {
                this.ThrowIfEnded();
                Action deliver = () =>
                {
                    this.queuingService.GetWorkflowQueue(queueName).Enqueue(item);
                    if (pendingWork != null) this.pendingWork.Add(new KeyValuePair<IPendingWork, object>(pendingWork, workItem));
                };
                if (onIdle && this.pumping) this.onIdle.Add(deliver);
                else deliver();
                if (!this.pumping) this.PumpAsync();
            }
        }

        internal Activity GetDefinition()
        {
            lock (this.sync) return this.Root.Clone();
        }

        /// <summary>Puts the edited copy in place of the running tree; activities new to it are initialized and announced to their parents.</summary>
        internal void ApplyChanges(WorkflowChanges changes)
        {
            // This stub does not validate the edited tree before putting it in place. In WF3,
            // applying invalid changes throws WorkflowValidationFailedException and leaves the
            // running tree as it was.
            if (changes == null) throw new ArgumentNullException(nameof(changes));
            lock (this.sync)
            {
                this.ThrowIfEnded();
                using (this.Enter())
                {
                    var before = new Dictionary<string, Activity>();
                    Collect(this.Root, before);
                    CompositeActivity root = changes.TransientWorkflow;
                    var after = new Dictionary<string, Activity>();
                    Collect(root, after);
                    this.Attach(root);
                    foreach (var pair in after)
                    {
                        Activity added = pair.Value;
                        if (before.ContainsKey(pair.Key) || added.Parent == null || !before.ContainsKey(added.Parent.QualifiedName ?? "")) continue;
                        InitializeProperties(added);
                        added.Initialize(this);
                        if (added.Parent.ExecutionStatus == ActivityExecutionStatus.Executing)
                            added.Parent.OnActivityChangeAdd(new ActivityExecutionContext(added.Parent), added);
                    }
                    foreach (var pair in before)
                    {
                        if (after.ContainsKey(pair.Key) || pair.Value.Parent == null) continue;
                        if (after.TryGetValue(pair.Value.Parent.QualifiedName ?? "", out Activity parent) && parent is CompositeActivity composite
                            && composite.ExecutionStatus == ActivityExecutionStatus.Executing)
                            composite.OnActivityChangeRemove(new ActivityExecutionContext(composite), pair.Value);
                    }
                    foreach (Activity a in after.Values)
                        if (a is CompositeActivity composite && composite.ExecutionStatus == ActivityExecutionStatus.Executing)
                            composite.OnWorkflowChangesCompleted(new ActivityExecutionContext(composite));
                    this.Track(TrackingWorkflowEvent.Changed, null);
                }
                if (!this.pumping && this.work.Count > 0) this.PumpAsync();
            }
        }

        private static void Collect(Activity activity, Dictionary<string, Activity> names)
        {
            if (activity.QualifiedName != null) names[activity.QualifiedName] = activity;
            if (activity is CompositeActivity composite)
                foreach (Activity child in composite.Activities) Collect(child, names);
        }
    }
}
