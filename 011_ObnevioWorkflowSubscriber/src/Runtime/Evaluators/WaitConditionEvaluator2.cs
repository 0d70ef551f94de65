/*
 * Evaluates a set of wait conditions against one repository activity and returns the sequence
 * number it handled. Run uses the activity already on the work item, or reads the single activity
 * at that sequence number, and wraps it in an ObnevioEntryEvent that is disposed when processing
 * ends. ProcessItem maps the activity kind to a CreationTriggers value, then either evaluates the
 * conditions, notifies them of a deletion, or leaves them alone. It records on the work item
 * whether the item is finished or should be retried, based on the kind of exception caught.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Diagnostics;
using Obnevio.Workflow.Runtime;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.Subscriber.Runtime.Evaluators
{
    internal class WaitConditionEvaluator2 : ConditionEvaluatorBase
    {
        private ConnectionProfile profile;
        private LFConnection connection;
        private EvaluationItem workItem;
        /// <summary>
        /// A private copy of the caller's conditions, so clearing it after a deletion does not
        /// touch the caller's sequence.
        /// </summary>
        private List<WaitCondition> conditions;
        private SubscriberUsageTracker usageTracker;

        /// <summary>
        /// Defaults to true and is passed straight to EvaluateConditions on each evaluation.
        /// </summary>
        private bool autoSatisfy = true;
        /// <summary>
        /// When set to false wait conditions will not automatically satisfy wait conditions.
        /// </summary>
        public bool AutoSatisfy
        {
            get { return autoSatisfy; }
            set { autoSatisfy = value; }
        }

        internal WaitConditionEvaluator2(LFConnection connection, ConnectionProfile profile, EvaluationItem workItem, SubscriberUsageTracker usageTracker,
            IEnumerable<WaitCondition> conditions)
        {
            this.connection = connection;
            this.profile = profile;
            this.workItem = workItem;
            this.usageTracker = usageTracker;
            this.conditions = new List<WaitCondition>(conditions);
        }

        internal long Run()
        {
            // A caller may already have set the activity. If not, it is read from the repository
            // as the one-item range from SequenceNumber to SequenceNumber.
            if (workItem.Activity == null)
            {
                using (LFActivityStream stream = connection.Repository.GetActivities(workItem.SequenceNumber, workItem.SequenceNumber))
                {
                    workItem.Activity = stream.Next;
                    if (workItem.Activity == null)
                    {
                        // No activity exists at that sequence number, so the number is returned
                        // without setting Processed.
                        return workItem.SequenceNumber;
                    }
                }
            }

            ObnevioEntryEvent entryEvent = new ObnevioEntryEvent(workItem.Activity, connection, profile);
            try
            {
                // The property cache is flagged before ProcessItem runs so that every condition
                // evaluated for this event sees the same setting.
                CacheHelper.SetFolderEventFlag(entryEvent.PropertyCache, AllTriggersAreChange);
                return ProcessItem(entryEvent, workItem);
            }
            finally
            {
                if (entryEvent != null)
                {
                    entryEvent.Dispose();
                }
            }
        }

        private long ProcessItem(ObnevioEntryEvent entryEvent, EvaluationItem item)
        {
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                LFActivity activity = entryEvent.Activity;

                // Zero means no recognised trigger. For example, an activity kind not matched
                // below leaves 0 and is evaluated only when AllTriggersAreChange is set.
                CreationTriggers triggers = 0;
                if (activity.IsReleaseEntry())
                {
                    LFReleaseEntryActivity releaseActivity = (LFReleaseEntryActivity)activity;
                    // A release that includes versioning counts as a check-in. CheckedIn is not in
                    // the list tested below, so such releases are evaluated only when
                    // AllTriggersAreChange is set.
                    if (releaseActivity.HasActivity(LFActivityType.Versioning))
                    {
                        triggers = CreationTriggers.DocumentCheckedIn;
                    }
                    else
                    {
                        triggers = CreationTriggers.DocumentModified;
                    }
                }
                else if (activity.IsMoveEntry())
                {
                    triggers = CreationTriggers.DocumentModified;
                    // Errors while notifying conditions of the move are traced and swallowed, so
                    // the move is still evaluated as a modification.
                    try
                    {
                        LFMoveEntryActivity moveActivity = (LFMoveEntryActivity)activity;
                        foreach (WaitCondition condition in conditions)
                        {
                            condition.NotifyEntryMoved(moveActivity.SourceParentID, moveActivity.DestParentID);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        WfLog.Trace(ex);
                    }
                }
                else if (activity.IsDeleteEntry())
                {
                    triggers = CreationTriggers.DocumentDeleted;
                }
                else if (activity.Type == LFActivityType.CreateAnnotation || activity.Type == LFActivityType.ModifyAnnotation)
                {
                    triggers = CreationTriggers.DocumentAnnotationModified;
                }
                else if (activity.Type == LFActivityType.AssignTag)
                {
                    triggers = CreationTriggers.DocumentTagApplied;
                }

                // Example: a tag assignment sets DocumentTagApplied, passes this test, is not a
                // deletion and so goes to EvaluateConditions.
                if (triggers == CreationTriggers.DocumentModified
                    || triggers == CreationTriggers.DocumentDeleted
                    || triggers == CreationTriggers.DocumentAnnotationModified
                    || triggers == CreationTriggers.DocumentTagApplied
                    || this.AllTriggersAreChange)
                {

                    // A deletion is evaluated like any other change only when AllTriggersAreChange
                    // is set. Otherwise, unless DoNotTriggerDeletions is set, each condition is
                    // told of the deletion and the list is emptied.
                    if (triggers != CreationTriggers.DocumentDeleted || AllTriggersAreChange)
                    {

                        TraceContentType traceContentType = TraceConditions ? TraceContentType.AllConditionContent : TraceContentType.Summary;

                        EvaluateConditions(conditions, entryEvent, usageTracker, traceContentType, AutoSatisfy, this);
                    }
                    else if (!DoNotTriggerDeletions)
                    {
                        //if the document has been deleted immediately trigger any wait conditions
                        //that are set to look for document deletion
                        foreach (var condition in conditions)
                        {
                            condition.NotifyEntryDeleted(entryEvent.UserName, entryEvent.UserSid, entryEvent.SequenceNumber);
                        }
                        conditions.Clear();
                    }
                }
                // Reached only when nothing above threw.
                item.Processed = true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COM errors recognised as LFSO errors are wrapped so ShouldRetryLater can decide.
                // Processed false leaves the item to be retried, while other COM errors mark it
                // finished.
                if (LFSOException.IsLFSOException(ex))
                {
                    LFSOException lfsoEx = new LFSOException(ex);
                    item.Processed = !ConditionEvaluatorBase.ShouldRetryLater(lfsoEx);
                }
                else
                {
                    item.Processed = true;
                }
                WfLog.HandleException(ex);
            }
            catch (LFSOException ex)
            {
                WfLog.HandleException(ex);
                item.Processed = !ConditionEvaluatorBase.ShouldRetryLater(ex);
            }
            catch (System.Exception ex)
            {
                item.Processed = true;
                WfLog.HandleException(ex);
            }
            // The entry event's sequence number is returned whether processing succeeded, failed
            // or was left for retry.
            return entryEvent.SequenceNumber;
        }
    }
}
