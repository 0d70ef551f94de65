// Stands in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the runtime that holds services and
// loaded instances, the instance handle, the workflow events and WorkflowEnvironment.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime.Configuration;
using System.Workflow.Runtime.Hosting;
using System.Xml;

namespace System.Workflow.Runtime
{
    public enum WorkflowStatus { Running = 0, Completed = 1, Suspended = 2, Terminated = 3, Created = 4 }

    public class WorkflowEventArgs : EventArgs
    {
        internal WorkflowEventArgs(WorkflowInstance instance) { this.WorkflowInstance = instance; }
        public WorkflowInstance WorkflowInstance { get; }
    }

    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        internal WorkflowCompletedEventArgs(WorkflowInstance instance, Activity definition, Dictionary<string, object> outputs) : base(instance)
        {
            this.WorkflowDefinition = definition;
            this.OutputParameters = outputs;
        }

        public Dictionary<string, object> OutputParameters { get; }
        public Activity WorkflowDefinition { get; }
    }

    public class WorkflowTerminatedEventArgs : WorkflowEventArgs
    {
        internal WorkflowTerminatedEventArgs(WorkflowInstance instance, Exception exception) : base(instance) { this.Exception = exception; }
        public Exception Exception { get; }
    }

    public class WorkflowSuspendedEventArgs : WorkflowEventArgs
    {
        internal WorkflowSuspendedEventArgs(WorkflowInstance instance, string error) : base(instance) { this.Error = error; }
        public string Error { get; }
    }

    public sealed class ServicesExceptionNotHandledEventArgs : EventArgs
    {
        internal ServicesExceptionNotHandledEventArgs(Exception exception, Guid instanceId)
        {
            this.Exception = exception;
            this.WorkflowInstanceId = instanceId;
        }

        public Exception Exception { get; }
        public Guid WorkflowInstanceId { get; }
    }

    /// <summary>
    /// Only WorkflowInstanceId is offered here, while Windows Workflow Foundation 3's
    /// WorkflowEnvironment also exposes WorkBatch.
    /// </summary>
    public static class WorkflowEnvironment
    {
        /// <summary>The instance whose work runs on this thread.</summary>
        public static Guid WorkflowInstanceId =>
            WorkflowExecutor.CurrentInstanceId != Guid.Empty ? WorkflowExecutor.CurrentInstanceId : throw new InvalidOperationException("No workflow instance runs on this thread.");
    }

    /// <summary>Handle of one instance; each call goes to the loaded instance, loading it from persistence when needed.</summary>
    public sealed class WorkflowInstance
    {
        internal WorkflowInstance(WorkflowRuntime runtime, Guid instanceId)
        {
            this.WorkflowRuntime = runtime;
            this.InstanceId = instanceId;
        }

        public Guid InstanceId { get; }
        public WorkflowRuntime WorkflowRuntime { get; }

        /// <summary>
        /// This handle has no Unload, TryUnload or Abort, all of which Windows Workflow Foundation
        /// 3's WorkflowInstance provides.
        /// </summary>
        public void Start() => this.Call(e => e.Start());
        public void Load() => this.Call(e => { });
        public void Suspend(string error) => this.Call(e => e.Suspend(error));
        public void Resume() => this.Call(e => e.Resume());
        public void Terminate(string error) => this.Call(e => e.Terminate(new WorkflowTerminatedException(error)));
        public void ApplyWorkflowChanges(WorkflowChanges workflowChanges) => this.Call(e => e.ApplyChanges(workflowChanges));

        public Activity GetWorkflowDefinition()
        {
            Activity definition = null;
            this.Call(e => definition = e.GetDefinition());
            return definition;
        }

        public void EnqueueItem(IComparable queueName, object item, IPendingWork pendingWork, object workItem) =>
            this.Call(e => e.Enqueue(queueName, item, pendingWork, workItem, false));

        public void EnqueueItemOnIdle(IComparable queueName, object item, IPendingWork pendingWork, object workItem) =>
            this.Call(e => e.Enqueue(queueName, item, pendingWork, workItem, true));

        /// <summary>
        /// Runs the call on the loaded instance; an instance that unloaded meanwhile is loaded again (a few times: one
        /// just loaded with nothing to do idles, and may unload again, before the call gets to it).
        /// </summary>
        private void Call(Action<WorkflowExecutor> call)
        {
            for (int attempt = 0; ; attempt++)
            {
                WorkflowExecutor executor = this.WorkflowRuntime.GetExecutor(this.InstanceId);
                lock (executor.Sync)
                {
                    if (!executor.Finished || attempt > 9)
                    {
                        call(executor);
                        return;
                    }
                }
            }
        }

        public override bool Equals(object obj) => obj is WorkflowInstance other && other.InstanceId == this.InstanceId;
        public override int GetHashCode() => this.InstanceId.GetHashCode();
    }

    public class WorkflowRuntime : IServiceProvider, IDisposable
    {
        private readonly List<object> services = new List<object>();
        private readonly Dictionary<Guid, WorkflowExecutor> loaded = new Dictionary<Guid, WorkflowExecutor>();

        public WorkflowRuntime() { this.Name = "WorkflowRuntime"; }

        /// <summary>Takes name and services from the named WorkflowRuntimeSection of the configuration, when there is one.</summary>
        public WorkflowRuntime(string configSectionName)
        {
            if (configSectionName == null) throw new ArgumentNullException(nameof(configSectionName));
            this.Name = configSectionName;
            // In this stub, a name with no WorkflowRuntimeSection behind it quietly leaves the
            // runtime with no services. Windows Workflow Foundation 3 instead throws an
            // ArgumentException when it cannot find the named configuration section.
            if (ConfigurationManager.GetSection(configSectionName) is WorkflowRuntimeSection section) this.Configure(section);
        }

        public WorkflowRuntime(WorkflowRuntimeSection settings)
        {
            this.Name = "WorkflowRuntime";
            this.Configure(settings ?? throw new ArgumentNullException(nameof(settings)));
        }

        private void Configure(WorkflowRuntimeSection section)
        {
            if (!string.IsNullOrEmpty(section.Name)) this.Name = section.Name;
            foreach (WorkflowRuntimeServiceElement element in section.Services)
            {
                Type type = Type.GetType(element.Type, true);
                NameValueCollection parameters = element.Parameters;
                object service = type.GetConstructor(new[] { typeof(WorkflowRuntime), typeof(NameValueCollection) }) != null ? Activator.CreateInstance(type, this, parameters)
                    : type.GetConstructor(new[] { typeof(NameValueCollection) }) != null ? Activator.CreateInstance(type, parameters)
                    : type.GetConstructor(new[] { typeof(WorkflowRuntime) }) != null ? Activator.CreateInstance(type, this)
                    : Activator.CreateInstance(type);
                this.AddService(service);
            }
        }

        public string Name { get; set; }
        public bool IsStarted { get; private set; }

        public event EventHandler<WorkflowEventArgs> WorkflowCreated;
        public event EventHandler<WorkflowEventArgs> WorkflowStarted;
        public event EventHandler<WorkflowEventArgs> WorkflowIdled;
        public event EventHandler<WorkflowEventArgs> WorkflowLoaded;
        public event EventHandler<WorkflowEventArgs> WorkflowUnloaded;
        public event EventHandler<WorkflowEventArgs> WorkflowPersisted;
        public event EventHandler<WorkflowEventArgs> WorkflowResumed;
        public event EventHandler<WorkflowEventArgs> WorkflowAborted;
        public event EventHandler<WorkflowSuspendedEventArgs> WorkflowSuspended;
        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowTerminatedEventArgs> WorkflowTerminated;
        public event EventHandler<ServicesExceptionNotHandledEventArgs> ServicesExceptionNotHandled;

        internal void OnCreated(WorkflowInstance i) => this.Raise(this.WorkflowCreated, new WorkflowEventArgs(i));
        internal void OnStarted(WorkflowInstance i) => this.Raise(this.WorkflowStarted, new WorkflowEventArgs(i));
        internal void OnIdled(WorkflowInstance i) => this.Raise(this.WorkflowIdled, new WorkflowEventArgs(i));
        internal void OnLoaded(WorkflowInstance i) => this.Raise(this.WorkflowLoaded, new WorkflowEventArgs(i));
        internal void OnUnloaded(WorkflowInstance i) => this.Raise(this.WorkflowUnloaded, new WorkflowEventArgs(i));
        internal void OnPersisted(WorkflowInstance i) => this.Raise(this.WorkflowPersisted, new WorkflowEventArgs(i));
        internal void OnResumed(WorkflowInstance i) => this.Raise(this.WorkflowResumed, new WorkflowEventArgs(i));
        internal void OnAborted(WorkflowInstance i) => this.Raise(this.WorkflowAborted, new WorkflowEventArgs(i));
        internal void OnSuspended(WorkflowInstance i, string error) => this.Raise(this.WorkflowSuspended, new WorkflowSuspendedEventArgs(i, error));
        internal void OnCompleted(WorkflowCompletedEventArgs e) => this.Raise(this.WorkflowCompleted, e);
        internal void OnTerminated(WorkflowInstance i, Exception e) => this.Raise(this.WorkflowTerminated, new WorkflowTerminatedEventArgs(i, e));

        /// <summary>A handler that throws is reported through ServicesExceptionNotHandled instead of stopping the instance.</summary>
        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            try { handler?.Invoke(this, args); }
            catch (Exception e) { this.RaiseServicesExceptionNotHandled(e, (args as WorkflowEventArgs)?.WorkflowInstance.InstanceId ?? Guid.Empty); }
        }

        internal void RaiseServicesExceptionNotHandled(Exception exception, Guid instanceId) =>
            this.ServicesExceptionNotHandled?.Invoke(this, new ServicesExceptionNotHandledEventArgs(exception, instanceId));

        public void AddService(object service)
        {
            if (service == null) throw new ArgumentNullException(nameof(service));
            lock (this.services)
            {
                if (this.services.Contains(service)) throw new InvalidOperationException("The service has already been added.");
                this.services.Add(service);
            }
            if (service is WorkflowRuntimeService runtimeService)
            {
                runtimeService.SetRuntime(this);
                if (this.IsStarted)
                {
                    runtimeService.Start();
                    runtimeService.RaiseStarted();
                }
            }
        }

        public void RemoveService(object service)
        {
            if (service == null) throw new ArgumentNullException(nameof(service));
            lock (this.services)
            {
                if (!this.services.Remove(service)) throw new InvalidOperationException("The service was not added to this runtime.");
            }
            if (service is WorkflowRuntimeService runtimeService)
            {
                if (this.IsStarted)
                {
                    runtimeService.Stop();
                    runtimeService.RaiseStopped();
                }
                runtimeService.SetRuntime(null);
            }
        }

        public ReadOnlyCollection<object> GetAllServices(Type serviceType)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            lock (this.services) return this.services.FindAll(serviceType.IsInstanceOfType).AsReadOnly();
        }

        public ReadOnlyCollection<T> GetAllServices<T>() => new List<object>(this.GetAllServices(typeof(T))).ConvertAll(s => (T)s).AsReadOnly();

        public object GetService(Type serviceType)
        {
            ReadOnlyCollection<object> found = this.GetAllServices(serviceType);
            if (found.Count > 1) throw new InvalidOperationException("More than one service of type " + serviceType.FullName + " has been added.");
            return found.Count == 0 ? null : found[0];
        }

        public T GetService<T>() => (T)this.GetService(typeof(T));

        internal WorkflowPersistenceService PersistenceService => (WorkflowPersistenceService)this.GetService(typeof(WorkflowPersistenceService));

        /// <summary>Starts every service, then lets each react to the started runtime.</summary>
        public void StartRuntime()
        {
            if (this.IsStarted) return;
            // When no scheduler or commit-batch service has been added, none is supplied, and the
            // runtime has no Started event to raise. Windows Workflow Foundation 3's StartRuntime
            // adds default scheduler and commit-batch services when they are missing and raises
            // WorkflowRuntime.Started.
            var runtimeServices = this.GetAllServices<WorkflowRuntimeService>();
            foreach (WorkflowRuntimeService s in runtimeServices) s.Start();
            this.IsStarted = true;
            foreach (WorkflowRuntimeService s in runtimeServices) s.RaiseStarted();
        }

        /// <summary>Unloads the loaded instances (persisting them when a persistence service is present) and stops the services.</summary>
        public void StopRuntime()
        {
            if (!this.IsStarted) return;
            foreach (WorkflowExecutor executor in this.LoadedExecutors()) executor.UnloadOnStop();
            var runtimeServices = this.GetAllServices<WorkflowRuntimeService>();
            foreach (WorkflowRuntimeService s in runtimeServices) s.Stop();
            this.IsStarted = false;
            // The runtime has no Stopped event, whereas Windows Workflow Foundation 3 raises
            // WorkflowRuntime.Stopped when the runtime stops.
            foreach (WorkflowRuntimeService s in runtimeServices) s.RaiseStopped();
        }

        public void Dispose() => this.StopRuntime();

        public WorkflowInstance CreateWorkflow(Type workflowType) => this.CreateWorkflow(workflowType, null, Guid.NewGuid());

        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues) => this.CreateWorkflow(workflowType, namedArgumentValues, Guid.NewGuid());

        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues, Guid instanceId)
        {
            if (workflowType == null) throw new ArgumentNullException(nameof(workflowType));
            if (!typeof(Activity).IsAssignableFrom(workflowType)) throw new ArgumentException(workflowType.FullName + " is not an activity.", nameof(workflowType));
            return this.Create((Activity)Activator.CreateInstance(workflowType), namedArgumentValues, instanceId);
        }

        public WorkflowInstance CreateWorkflow(XmlReader workflowDefinitionReader) => this.CreateWorkflow(workflowDefinitionReader, null, null);

        /// <summary>Creates an instance from workflow markup; rule definitions are not supported, so rulesReader must be null.</summary>
        public WorkflowInstance CreateWorkflow(XmlReader workflowDefinitionReader, XmlReader rulesReader, Dictionary<string, object> namedArgumentValues)
        {
            if (workflowDefinitionReader == null) throw new ArgumentNullException(nameof(workflowDefinitionReader));
            if (rulesReader != null) throw new NotSupportedException("Rule definitions are not supported.");
            object root = new WorkflowMarkupSerializer().Deserialize(workflowDefinitionReader);
            return this.Create(root as Activity ?? throw new ArgumentException("The markup does not describe an activity."), namedArgumentValues, Guid.NewGuid());
        }

        private WorkflowInstance Create(Activity root, Dictionary<string, object> namedArgumentValues, Guid instanceId)
        {
            if (namedArgumentValues != null)
            {
                foreach (var pair in namedArgumentValues)
                {
                    PropertyInfo p = root.GetType().GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
                    if (p == null || p.GetSetMethod() == null)
                        throw new ArgumentException(root.GetType().FullName + " has no settable property '" + pair.Key + "'.", nameof(namedArgumentValues));
                    p.SetValue(root, pair.Value);
                }
            }
            if (!this.IsStarted) this.StartRuntime();
            lock (this.loaded)
            {
                if (this.loaded.ContainsKey(instanceId)) throw new InvalidOperationException("Instance " + instanceId + " is already loaded.");
            }
            return WorkflowExecutor.Create(this, root, instanceId).Instance;
        }

        public WorkflowInstance GetWorkflow(Guid instanceId)
        {
            if (instanceId == Guid.Empty) throw new ArgumentException("The instance id is empty.", nameof(instanceId));
            return this.GetExecutor(instanceId).Instance;
        }

        public ReadOnlyCollection<WorkflowInstance> GetLoadedWorkflows() => this.LoadedExecutors().ConvertAll(e => e.Instance).AsReadOnly();

        private List<WorkflowExecutor> LoadedExecutors()
        {
            lock (this.loaded) return new List<WorkflowExecutor>(this.loaded.Values);
        }

        /// <summary>The loaded instance, or the instance loaded from the persistence service.</summary>
        internal WorkflowExecutor GetExecutor(Guid instanceId)
        {
            WorkflowExecutor executor;
            lock (this.loaded)
            {
                if (this.loaded.TryGetValue(instanceId, out executor)) return executor;
                WorkflowPersistenceService persistence = this.PersistenceService;
                if (persistence == null) throw new InvalidOperationException("Workflow instance " + instanceId + " is not loaded and there is no persistence service.");
                if (!this.IsStarted) this.StartRuntime();
                Activity root;
                using (WorkflowExecutor.EnterInstance(instanceId)) root = persistence.LoadWorkflowInstanceState(instanceId);
                if (root == null) throw new InvalidOperationException("Workflow instance " + instanceId + " was not found in the persistence store.");
                executor = WorkflowExecutor.Load(this, root, instanceId);
            }
            executor.AfterLoad();
            return executor;
        }

        internal void Register(WorkflowExecutor executor)
        {
            lock (this.loaded) this.loaded[executor.InstanceId] = executor;
        }

        internal void Unregister(WorkflowExecutor executor)
        {
            lock (this.loaded)
            {
                if (this.loaded.TryGetValue(executor.InstanceId, out WorkflowExecutor current) && current == executor) this.loaded.Remove(executor.InstanceId);
            }
        }
    }
}
