// Stands in for Windows Workflow Foundation 3 (System.Workflow.Runtime.Hosting): runtime services and the
// persistence service base with the default serialized form (activity tree, binary, gzip).
using System.IO;
using System.IO.Compression;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime.Hosting
{
    public enum WorkflowRuntimeServiceState { Stopped = 0, Starting = 1, Started = 2, Stopping = 3 }

    public abstract class WorkflowRuntimeService
    {
        protected WorkflowRuntime Runtime { get; private set; }

        protected WorkflowRuntimeServiceState State { get; private set; }

        internal void SetRuntime(WorkflowRuntime runtime) => this.Runtime = runtime;

        protected internal virtual void Start()
        {
            if (this.Runtime == null) throw new InvalidOperationException("The service has not been added to a workflow runtime.");
            this.State = WorkflowRuntimeServiceState.Started;
        }

        protected internal virtual void Stop() => this.State = WorkflowRuntimeServiceState.Stopped;

        protected virtual void OnStarted() { }

        protected virtual void OnStopped() { }

        internal void RaiseStarted() => this.OnStarted();

        internal void RaiseStopped() => this.OnStopped();

        protected void RaiseServicesExceptionNotHandledEvent(Exception exception, Guid instanceId) =>
            this.Runtime.RaiseServicesExceptionNotHandled(exception, instanceId);
    }

    /// <summary>Saves and loads instance state; the runtime calls it at persistence points, on idle and when it loads an instance.</summary>
    public abstract class WorkflowPersistenceService : WorkflowRuntimeService
    {
        protected internal abstract void SaveWorkflowInstanceState(Activity rootActivity, bool unlock);
        protected internal abstract void UnlockWorkflowInstanceState(Activity rootActivity);
        protected internal abstract Activity LoadWorkflowInstanceState(Guid instanceId);
        protected internal abstract void SaveCompletedContextActivity(Activity activity);
        protected internal abstract Activity LoadCompletedContextActivity(Guid scopeId, Activity outerActivity);
        protected internal abstract bool UnloadOnIdle(Activity activity);

        protected static byte[] GetDefaultSerializedForm(Activity activity)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new GZipStream(stream, CompressionMode.Compress, true)) activity.Save(zip);
                return stream.ToArray();
            }
        }

        protected static Activity RestoreFromDefaultSerializedForm(byte[] activityBytes, Activity outerActivity)
        {
            if (activityBytes == null) throw new ArgumentNullException(nameof(activityBytes));
            using (var zip = new GZipStream(new MemoryStream(activityBytes), CompressionMode.Decompress))
                return Activity.Load(zip, outerActivity);
        }

        protected internal static bool GetIsBlocked(Activity rootActivity) => (bool)rootActivity.GetValue(WorkflowExecutor.IsBlockedProperty);

        protected internal static string GetSuspendOrTerminateInfo(Activity rootActivity) => (string)rootActivity.GetValue(WorkflowExecutor.SuspendOrTerminateInfoProperty);

        protected internal static WorkflowStatus GetWorkflowStatus(Activity rootActivity) => (WorkflowStatus)rootActivity.GetValue(WorkflowExecutor.WorkflowStatusProperty);
    }
}
