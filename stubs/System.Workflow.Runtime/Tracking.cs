// Stands in for Windows Workflow Foundation 3 (System.Workflow.Runtime.Tracking): tracking services,
// channels, profiles and records. The runtime sends each channel the records that its profile matches.
using System.Collections.Generic;
using System.Workflow.ComponentModel;

namespace System.Workflow.Runtime.Tracking
{
    public enum TrackingWorkflowEvent { Created = 0, Completed = 1, Idle = 2, Suspended = 3, Resumed = 4, Persisted = 5, Unloaded = 6, Loaded = 7, Exception = 8, Terminated = 9, Aborted = 10, Changed = 11, Started = 12 }

    public abstract class TrackingService : Hosting.WorkflowRuntimeService
    {
        protected internal abstract TrackingChannel GetTrackingChannel(TrackingParameters parameters);
        protected internal abstract bool TryGetProfile(Type workflowType, out TrackingProfile profile);
        protected internal abstract TrackingProfile GetProfile(Type workflowType, Version profileVersionId);
        protected internal abstract TrackingProfile GetProfile(Guid workflowInstanceId);
        protected internal abstract bool TryReloadProfile(Type workflowType, Guid workflowInstanceId, out TrackingProfile profile);
    }

    public abstract class TrackingChannel
    {
        protected internal abstract void Send(TrackingRecord record);
        protected internal abstract void InstanceCompletedOrTerminated();
    }

    public sealed class TrackingParameters
    {
        public TrackingParameters(Guid instanceId, Type workflowType, Activity rootActivity, IList<string> callPath, Guid callerInstanceId, Guid contextGuid, Guid callerContextGuid, Guid callerParentContextGuid)
        {
            this.InstanceId = instanceId;
            this.WorkflowType = workflowType;
            this.RootActivity = rootActivity;
            this.CallPath = callPath;
            this.CallerInstanceId = callerInstanceId;
            this.ContextGuid = contextGuid;
            this.CallerContextGuid = callerContextGuid;
            this.CallerParentContextGuid = callerParentContextGuid;
        }

        public Guid InstanceId { get; }
        public Type WorkflowType { get; }
        public Activity RootActivity { get; }
        public IList<string> CallPath { get; }
        public Guid CallerInstanceId { get; }
        public Guid ContextGuid { get; }
        public Guid CallerContextGuid { get; }
        public Guid CallerParentContextGuid { get; }
    }

    public class TrackingProfile
    {
        public ActivityTrackPointCollection ActivityTrackPoints { get; } = new ActivityTrackPointCollection();
        public UserTrackPointCollection UserTrackPoints { get; } = new UserTrackPointCollection();
        public WorkflowTrackPointCollection WorkflowTrackPoints { get; } = new WorkflowTrackPointCollection();
        public Version Version { get; set; }

        /// <summary>
        /// Activity track points here match on activity type and execution status alone. In Windows
        /// Workflow Foundation 3, a track point also applies its ExcludedLocations and the
        /// Conditions of each location, and it copies its Annotations and Extracts into the records
        /// it sends. This stub has none of these, so a channel gets more records than WF3 would
        /// send, and their Annotations lists stay empty.
        /// </summary>
        internal bool Matches(Activity activity, ActivityExecutionStatus status) =>
            this.ActivityTrackPoints.Exists(p => p.MatchingLocations.Exists(l => l.Matches(activity.GetType()) && l.ExecutionStatusEvents.Contains(status)));

        /// <summary>
        /// User track points skip location Conditions and excluded locations here as well, which
        /// WF3 applies before a user record is sent.
        /// </summary>
        internal bool Matches(Activity activity, string key, object data) =>
            this.UserTrackPoints.Exists(p => p.MatchingLocations.Exists(l => l.Matches(activity.GetType(), key, data)));

        internal bool Matches(TrackingWorkflowEvent e) =>
            this.WorkflowTrackPoints.Exists(p => p.MatchingLocation != null && p.MatchingLocation.Events.Contains(e));
    }

    public class ActivityTrackPointCollection : List<ActivityTrackPoint> { }
    public class UserTrackPointCollection : List<UserTrackPoint> { }
    public class WorkflowTrackPointCollection : List<WorkflowTrackPoint> { }
    public class ActivityTrackingLocationCollection : List<ActivityTrackingLocation> { }
    public class UserTrackingLocationCollection : List<UserTrackingLocation> { }

    public sealed class ActivityTrackPoint
    {
        public ActivityTrackingLocationCollection MatchingLocations { get; } = new ActivityTrackingLocationCollection();
    }

    public sealed class UserTrackPoint
    {
        public UserTrackingLocationCollection MatchingLocations { get; } = new UserTrackingLocationCollection();
    }

    public sealed class WorkflowTrackPoint
    {
        public WorkflowTrackingLocation MatchingLocation { get; set; }
    }

    public sealed class ActivityTrackingLocation
    {
        public ActivityTrackingLocation() { }
        public ActivityTrackingLocation(Type activityType) { this.ActivityType = activityType; }

        public Type ActivityType { get; set; }
        public bool MatchDerivedTypes { get; set; }
        public IList<ActivityExecutionStatus> ExecutionStatusEvents { get; } = new List<ActivityExecutionStatus>();

        internal bool Matches(Type type) => this.ActivityType == null || type == this.ActivityType || this.MatchDerivedTypes && this.ActivityType.IsAssignableFrom(type);
    }

    public sealed class UserTrackingLocation
    {
        public Type ActivityType { get; set; }
        public bool MatchDerivedActivityTypes { get; set; }
        public Type ArgumentType { get; set; }
        public bool MatchDerivedArgumentTypes { get; set; }
        public string KeyName { get; set; }

        internal bool Matches(Type activityType, string key, object data)
        {
            if (this.KeyName != null && this.KeyName != key) return false;
            if (this.ActivityType != null && activityType != this.ActivityType && !(this.MatchDerivedActivityTypes && this.ActivityType.IsAssignableFrom(activityType))) return false;
            if (this.ArgumentType == null || data == null) return true;
            return data.GetType() == this.ArgumentType || this.MatchDerivedArgumentTypes && this.ArgumentType.IsInstanceOfType(data);
        }
    }

    public sealed class WorkflowTrackingLocation
    {
        public IList<TrackingWorkflowEvent> Events { get; } = new List<TrackingWorkflowEvent>();
    }

    public class TrackingAnnotationCollection : List<string> { }

    public abstract class TrackingRecord
    {
        public abstract DateTime EventDateTime { get; set; }
        public abstract int EventOrder { get; set; }
        public abstract EventArgs EventArgs { get; set; }
        public abstract TrackingAnnotationCollection Annotations { get; }
    }

    public class ActivityTrackingRecord : TrackingRecord
    {
        private readonly TrackingAnnotationCollection annotations = new TrackingAnnotationCollection();

        public ActivityTrackingRecord() { }

        public ActivityTrackingRecord(Type activityType, string qualifiedName, Guid contextGuid, Guid parentContextGuid, ActivityExecutionStatus executionStatus, DateTime eventDateTime, int eventOrder, EventArgs eventArgs)
        {
            this.ActivityType = activityType;
            this.QualifiedName = qualifiedName;
            this.ContextGuid = contextGuid;
            this.ParentContextGuid = parentContextGuid;
            this.ExecutionStatus = executionStatus;
            this.EventDateTime = eventDateTime;
            this.EventOrder = eventOrder;
            this.EventArgs = eventArgs;
        }

        public string QualifiedName { get; set; }
        public Guid ContextGuid { get; set; }
        public Guid ParentContextGuid { get; set; }
        public Type ActivityType { get; set; }
        public ActivityExecutionStatus ExecutionStatus { get; set; }
        public override DateTime EventDateTime { get; set; }
        public override int EventOrder { get; set; }
        public override EventArgs EventArgs { get; set; }
        public override TrackingAnnotationCollection Annotations => this.annotations;
    }

    public class UserTrackingRecord : TrackingRecord
    {
        private readonly TrackingAnnotationCollection annotations = new TrackingAnnotationCollection();

        public UserTrackingRecord() { }

        public UserTrackingRecord(Type activityType, string qualifiedName, Guid contextGuid, Guid parentContextGuid, DateTime eventDateTime, int eventOrder, string userDataKey, object userData)
        {
            this.ActivityType = activityType;
            this.QualifiedName = qualifiedName;
            this.ContextGuid = contextGuid;
            this.ParentContextGuid = parentContextGuid;
            this.EventDateTime = eventDateTime;
            this.EventOrder = eventOrder;
            this.UserDataKey = userDataKey;
            this.UserData = userData;
        }

        public string QualifiedName { get; set; }
        public Guid ContextGuid { get; set; }
        public Guid ParentContextGuid { get; set; }
        public Type ActivityType { get; set; }
        public string UserDataKey { get; set; }
        public object UserData { get; set; }
        public override DateTime EventDateTime { get; set; }
        public override int EventOrder { get; set; }
        public override EventArgs EventArgs { get; set; }
        public override TrackingAnnotationCollection Annotations => this.annotations;
    }

    public class WorkflowTrackingRecord : TrackingRecord
    {
        private readonly TrackingAnnotationCollection annotations = new TrackingAnnotationCollection();

        public WorkflowTrackingRecord() { }

        public WorkflowTrackingRecord(TrackingWorkflowEvent trackingWorkflowEvent, DateTime eventDateTime, int eventOrder, EventArgs eventArgs)
        {
            this.TrackingWorkflowEvent = trackingWorkflowEvent;
            this.EventDateTime = eventDateTime;
            this.EventOrder = eventOrder;
            this.EventArgs = eventArgs;
        }

        public TrackingWorkflowEvent TrackingWorkflowEvent { get; set; }
        public override DateTime EventDateTime { get; set; }
        public override int EventOrder { get; set; }
        public override EventArgs EventArgs { get; set; }
        public override TrackingAnnotationCollection Annotations => this.annotations;
    }

    public class TrackingWorkflowTerminatedEventArgs : EventArgs
    {
        internal TrackingWorkflowTerminatedEventArgs(Exception exception) { this.Exception = exception; }
        public Exception Exception { get; }
    }

    public class TrackingWorkflowSuspendedEventArgs : EventArgs
    {
        internal TrackingWorkflowSuspendedEventArgs(string error) { this.Error = error; }
        public string Error { get; }
    }

    public class TrackingWorkflowExceptionEventArgs : EventArgs
    {
        internal TrackingWorkflowExceptionEventArgs(Exception exception, string currentActivityPath, string originalActivityPath, Guid contextGuid, Guid parentContextGuid)
        {
            this.Exception = exception;
            this.CurrentActivityPath = currentActivityPath;
            this.OriginalActivityPath = originalActivityPath;
            this.ContextGuid = contextGuid;
            this.ParentContextGuid = parentContextGuid;
        }

        public Exception Exception { get; }
        public string CurrentActivityPath { get; }
        public string OriginalActivityPath { get; }
        public Guid ContextGuid { get; }
        public Guid ParentContextGuid { get; }
    }
}
