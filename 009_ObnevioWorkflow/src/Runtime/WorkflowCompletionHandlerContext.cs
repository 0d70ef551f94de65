/*
 * Carries the state of one workflow instance's completion handling: which workflow ended, how it
 * ended, and which post-completion steps have run or failed. A constructor captures the instance
 * facts. Handlers then call HasRunStep to skip finished work, MarkStepCompleted or
 * MarkCompletionFailed to record outcomes, and CheckDebugFlags to stop on purpose at a chosen
 * step. SaveToBinary turns the context into compressed bytes, and CreateContextForRetry rebuilds
 * it for another attempt, keeping the step masks but clearing the failure record. Property values
 * read from the root activity are cached by property name, so later steps can read them without
 * the activity.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Context object to track workflow completion.
    /// </summary>
    [Serializable]
    public class WorkflowCompletionHandlerContext
    {
        /// <summary>
        /// This class tracks extended attributes that other workflows or published code can set.  This allows us to persist information that we can't predict.
        /// </summary>
        [Serializable]
        public class TrackedItem
        {
            /// <summary>
            /// Plain holder for one key, data and extension string triple kept in TrackedItems;
            /// CheckDebugFlags builds one with the step name as its Extension.
            /// </summary>
            public TrackedItem() {; }
            private string key;
            public string Key { get { return this.key; } set { this.key = value; } }
            private string data;
            public string Data { get { return this.data; } set { this.data = value; } }
            private string extension;
            public string Extension { get { return this.extension; } set { this.extension = value; } }
        }


        /// <summary>
        /// Bitmask tracking which steps are completed and which are failing.
        /// </summary>
        [FlagsAttribute]
        [Serializable]
        public enum CompletionSteps : Int64
        {
            /// <summary>
            /// Each step owns one bit, so a mask can hold any mix of steps; None is zero, and
            /// HasRunStep(None) is true for every mask because HasFlag of zero always holds.
            /// </summary>
            None = 0,
            BusinessProcessCompletion = 0x0001,
            BusinessProcessCompletionDB = 0x0002,
            BusinessProcessCompletionLF = 0x0004,
            TrackOutputParameters = 0x0008,
            TrackTokens = 0x0010,
            PerformInstanceCallback = 0x0020,
            PerformInstanceQueueCleanup = 0x0040,
            SendTerminationEmail = 0x0080,
        }


        /// <summary>
        /// Default constructor.
        /// </summary>
        public WorkflowCompletionHandlerContext()
        {
        }

        /// <summary>
        /// Takes the workflow name from the root activity and the id and display name from the
        /// runtime, then hands off to the field-based constructor; both arguments are dereferenced,
        /// so neither may be null.
        /// </summary>
        public WorkflowCompletionHandlerContext(System.Workflow.ComponentModel.Activity rootActivity, Guid instanceId, System.Workflow.Runtime.WorkflowStatus status, System.Workflow.Runtime.WorkflowRuntime persistenceRuntime, string terminateOrSuspendMessage)
            : this(instanceId, status, terminateOrSuspendMessage, rootActivity.Name, persistenceRuntime.GetWorkflowId(), persistenceRuntime.GetDisplayName())
        {
        }

        public WorkflowCompletionHandlerContext(Guid instanceId, System.Workflow.Runtime.WorkflowStatus status, string terminateOrSuspendMessage, string workflowName, int workflowId, string workflowDisplayName)
        {
            this.workflowName = workflowName;
            // Abnormal if any suspend or terminate message was supplied or the status is
            // Terminated; for example, Completed with message "x" counts as abnormal, and
            // Completed with a null message does not.
            this.endedAbnormally = terminateOrSuspendMessage != null || status == System.Workflow.Runtime.WorkflowStatus.Terminated;
            this.timestamp = DateTime.UtcNow;
            this.instanceId = instanceId;
            // Stored as an int and cast back to WorkflowStatus by the Status property.
            this.status = (int)status;
            this.suspendOrTerminateMessage = terminateOrSuspendMessage;
            this.workflowId = workflowId;
            this.workflowDisplayName = workflowDisplayName;
            // Both ids start at zero until a caller assigns them through their setters.
            this.InternalSearchId = 0;
            this.RootActivityId = 0;
            this.completionFailed = false;
        }

        /// <summary>
        /// Steps that have completed.
        /// </summary>
        public CompletionSteps CompletedSteps
        {
            get
            {
                // Bits set by MarkStepCompleted; CreateContextForRetry keeps this mask as saved,
                // so a retry can use HasRunStep to skip steps already done.
                return this.completionSteps;
            }
        }

        /// <summary>
        /// Why the workflow completion fialed.
        /// </summary>
        public string FailReason
        {
            get
            {
                // Joins every recorded reason with "; " and keeps at most the first 3700
                // characters; reasons "a" and "b" give "a; b", and no reasons give an empty
                // string.
                string value = string.Join("; ", this.failingReasons);
                if (value.Length > 3700)
                {
                    value = value.Substring(0, 3700);
                }
                return value;
            }
        }

        /// <summary>
        /// True to indicate this is a retry attempt of a previous failed attempt.
        /// </summary>
        public bool IsRetryAttempt
        {
            get { return this.isRetryAttempt; }
            set { this.isRetryAttempt = value; }
        }

        /// <summary>
        /// Indicates whether or not the completion failed.
        /// </summary>
        public bool CompletionFailed
        {
            get
            {
                // Set by MarkCompletionFailed and cleared only by the constructor or
                // CreateContextForRetry; MarkStepCompleted does not reset it.
                return this.completionFailed;
            }
        }

        /// <summary>
        /// Name of the workflow that ended.
        /// </summary>
        public string WorkflowName
        {
            get
            {
                return workflowName;
            }
        }

        /// <summary>
        /// Indiciates whether the workflow ended abnormally.
        /// </summary>
        public bool EndedAbnormally
        {
            get
            {
                return this.endedAbnormally;
            }
        }

        /// <summary>
        /// Timestamp of the context creation.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                return this.timestamp;
            }
        }

        /// <summary>
        /// Instance identifier of the workflow.
        /// </summary>
        public Guid InstanceId
        {
            get
            {
                return this.instanceId;
            }
        }

        /// <summary>
        /// Ending status of the workflow
        /// </summary>
        public System.Workflow.Runtime.WorkflowStatus Status
        {
            get
            {
                return (System.Workflow.Runtime.WorkflowStatus)this.status;
            }
            set
            {
                // Only the stored status changes; EndedAbnormally keeps the value computed at
                // construction.
                this.status = (int)value;
            }
        }

        /// <summary>
        /// Message associated with the suspend/terminate operation.
        /// </summary>
        public string SuspendOrTerminateMessage
        {
            get
            {
                return this.suspendOrTerminateMessage;
            }
            set
            {
                this.suspendOrTerminateMessage = value;
            }
        }

        /// <summary>
        /// Name of the workflow.
        /// </summary>
        public string WorkflowDisplayName
        {
            get
            {
                return this.workflowDisplayName;
            }
        }

        /// <summary>
        /// Workflow identifier.
        /// </summary>
        public int WorkflowId
        {
            get
            {
                return this.workflowId;
            }
        }

        /// <summary>
        /// Internal search identifier value.
        /// </summary>
        public Int64 InternalSearchId
        {
            get
            {
                return this.internalSearchID;
            }
            set
            {
                this.internalSearchID = value;
            }
        }

        /// <summary>
        /// Root Activity Id value.
        /// </summary>
        public Int64 RootActivityId
        {
            get
            {
                return this.rootActivityID;
            }
            set
            {
                this.rootActivityID = value;
            }
        }

        /// <summary>
        /// XML document of the serialized workflow parameters.
        /// </summary>
        public string WorkflowParametersXML
        {
            get
            {
                return this.workflowParametersXML;
            }
            set
            {
                this.workflowParametersXML = value;
            }
        }

        /// <summary>
        /// Average duration of the workflow in MS.
        /// </summary>
        public Int64 AvgBPDurationMS
        {
            get
            {
                return this.averageBPDuration;
            }
            set
            {
                this.averageBPDuration = value;
            }
        }

        public CompletionSteps DebugModeFlags
        {
            // Steps at which CheckDebugFlags aborts with OperationCanceledException; the backing
            // field is marked [NonSerialized].
            get { return this.debugModeFlags; }
            set { this.debugModeFlags = value; }
        }

        public bool SendTerminationEmail
        {
            get { return this.sendTerminationEmail; }
            set { this.sendTerminationEmail = value; }
        }

        public bool IncludeTokensInEmail
        {
            get { return this.includeTokensInEmail; }
            set { this.includeTokensInEmail = value; }
        }

        /// <summary>
        /// Returns the live list, so callers add items to it directly, as CheckDebugFlags does.
        /// </summary>
        public List<TrackedItem> TrackedItems
        {
            get { return this.trackedItems; }
        }

        /// <summary>
        /// Inverse of SaveToBinary: decompresses and deserializes the bytes, then marks the result
        /// as a retry and clears the failure reasons and the failed flag; the completed and failing
        /// step masks are left as saved.
        /// </summary>
        public static WorkflowCompletionHandlerContext CreateContextForRetry(byte[] state)
        {
            using (MemoryStream contextStream = new MemoryStream(state))
            {
                var context = BinarySerialize.DeserializeCompressedMemoryStream<WorkflowCompletionHandlerContext>(contextStream);
                context.IsRetryAttempt = true;
                context.failingReasons.Clear();
                context.completionFailed = false;
                return context;
            }
        }

        public byte[] SaveToBinary()
        {
            // Produces the byte array that CreateContextForRetry expects.
            using (MemoryStream workflowContextStream = BinarySerialize.SerializeToCompressedMemoryStream(this))
            {
                return workflowContextStream.ToArray();
            }
        }

        public object GetWorkflowProperty(DependencyProperty property)
        {
            object value;
            // Lookup is by the property's Name, so two properties with the same name share one
            // slot; returns null when nothing was cached.
            if (this.workflowProperties.TryGetValue(property.Name, out value))
            {
                return value;
            }
            return null;
        }

        public T GetWorkflowProperty<T>(DependencyProperty property) where T : class
        {
            object value;
            if (this.workflowProperties.TryGetValue(property.Name, out value))
            {
                // Returns null both when nothing was cached and when the cached value is not a T.
                return value as T;
            }
            return default(T);
        }

        public object SetWorkflowProperty(DependencyProperty property, System.Workflow.ComponentModel.Activity rootActivity)
        {
            // Reads the current value from the root activity and caches it only when it is
            // non-null, so a null read leaves any earlier cached value in place; the return value
            // is the fresh read, not the cache.
            object value = rootActivity.GetValue(property);
            if( value != null )
                this.workflowProperties[property.Name] = value;
            return value;
        }

        /// <summary>
        /// Returns true if the specified step has been executed.
        /// </summary>
        /// <param name="step">Step executed.</param>
        /// <returns>True if the step has executed, otherwise false.</returns>
        public bool HasRunStep(CompletionSteps step)
        {
            // True only when every bit of step is set; a combined mask such as TrackTokens |
            // TrackOutputParameters needs both steps completed.
            return this.completionSteps.HasFlag(step);
        }

        /// <summary>
        /// Mark the specified step as completed.
        /// </summary>
        /// <param name="step">Step that was completed.</param>
        public void MarkStepCompleted(CompletionSteps step)
        {
            this.completionSteps |= step;
            // Clearing the failing bit lets a step that failed earlier count as done;
            // completionFailed and the recorded reasons are not touched.
            this.failingSteps &= ~step;
        }

        /// <summary>
        /// Mark the specified step as failed.
        /// </summary>
        /// <param name="step">Step that failing.</param>
        public void MarkCompletionFailed(CompletionSteps step, string failingReason = null)
        {
            // Any step failure sets the overall failed flag; a null or empty reason records the
            // step without adding text to FailReason.
            this.completionFailed = true;
            this.failingSteps |= step;
            if (!string.IsNullOrEmpty(failingReason))
            {
                this.failingReasons.Add(failingReason);
            }
        }

        internal void CheckDebugFlags(CompletionSteps step)
        {
            // Does nothing for None or for steps not in debugModeFlags; otherwise the method
            // always ends by throwing OperationCanceledException.
            if (step != CompletionSteps.None && this.debugModeFlags.HasFlag(step))
            {
                // The flag is consumed and a tracked item added only while completion has not
                // failed; after a failure the flag stays set, so the same step throws again on the
                // next check.
                if (!this.completionFailed)
                {
                    debugModeFlags &= ~step;
                    // Example: with flags TrackTokens | SendTerminationEmail and step TrackTokens,
                    // only SendTerminationEmail stays set, an item with Extension "TrackTokens" is
                    // added, and the exception is thrown.
                    TrackedItem ti = new TrackedItem();
                    ti.Data = "true";
                    ti.Key = "{30}";
                    ti.Extension = step.ToString();
                    // Tells the proxy to reset the debug flags after we are complete.
                    trackedItems.Add(ti);
                }
                throw new OperationCanceledException("The debug flag has been tripped for " + step.ToString());
            }
        }

        /// <summary>
        /// Created with each instance, so TrackedItems is not null for a constructed context.
        /// </summary>
        private List<TrackedItem> trackedItems = new List<TrackedItem>();
        private CompletionSteps completionSteps;
        /// <summary>
        /// Bits set by MarkCompletionFailed and cleared again by MarkStepCompleted for the same
        /// step.
        /// </summary>
        private CompletionSteps failingSteps;
        private bool completionFailed;
        /// <summary>
        /// Filled by MarkCompletionFailed, joined by FailReason, and emptied by
        /// CreateContextForRetry.
        /// </summary>
        private List<string> failingReasons = new List<string>();
        private string workflowName;
        private bool endedAbnormally;
        private DateTime timestamp;
        private Guid instanceId;
        private int status;
        private string suspendOrTerminateMessage;
        private int workflowId;
        private string workflowDisplayName;
        private long internalSearchID;
        private long rootActivityID;
        private string workflowParametersXML;
        private long averageBPDuration;
        private bool isRetryAttempt;
        // Public, in-memory flags.
        [NonSerialized]
        private CompletionSteps debugModeFlags;
        /// <summary>
        /// Keyed by DependencyProperty.Name and filled by SetWorkflowProperty; it carries no
        /// [NonSerialized] mark, unlike the two flags around it.
        /// </summary>
        Dictionary<string, object> workflowProperties = new Dictionary<string, object>();
        /// <summary>
        /// Only sendTerminationEmail is marked here; includeTokensInEmail below has no such mark.
        /// </summary>
        [NonSerialized]
        private bool sendTerminationEmail;
        private bool includeTokensInEmail;

    }
}
