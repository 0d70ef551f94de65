using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using CommonWorkflowSR = Obnevio.Workflow.CommonWorkflowSR;
using System.Linq;

namespace Obnevio.Workflow.Subscriber.Runtime.Evaluators
{
    using Obnevio.Connection;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.Objects;
    using Obnevio.Workflow.Objects.Diagnostics;

    /// <summary>
    /// Provides a base class with common functions for parent or child condition evaluators.
    /// </summary>
    internal abstract class ConditionEvaluatorBase
    {
        /// <summary>
        /// Errors to ignore and simply retry later.
        /// </summary>
        internal static bool ShouldRetryLater(LFSOException error)
        {
            // Codes in this set are treated as transient, so the caller leaves the work for a
            // later retry instead of failing it. Any code not listed here is not retried.
            return error.ErrorCode == (int)LfsoErrorEnum.BadResponse ||
                    error.ErrorCode == (int)LfsoErrorEnum.CouldNotConnect ||
                    error.ErrorCode == (int)LfsoErrorEnum.NoResponse ||
                    error.ErrorCode == (int)LfsoErrorEnum.OperationTimedOut ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_REQUEST_TIMEOUT ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_DBCONN ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_HTTP_ERROR ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_INVALID_HTTP_RESPONSE || 
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_NO_SPACE ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_BUSY ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_SESSION_TERMINATED ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_SQL_CONNECT ||
                    error.ErrorCode == (int)CrErrorEnum.LFCR_E_DATABASE;
        }

        /// <summary>
        /// Gets or sets the ObneVio activity data that caused the Workflow Server Subscriber to trigger evaluation of an entry.
        /// This property might be <c>null</c> if the Workflow Server Subscriber supports a version of ObneVio that does not stored activity data.
        /// </summary>
        public Obnevio.Connection.Lfso.LFActivityData ActivityData { get; set; }

        /// <summary>
        /// Gets or sets whether the Subscriber should ignore delete events.
        /// </summary>
        public bool DoNotTriggerDeletions
        {
            get { return doNotTriggerDeletions; }
            set { doNotTriggerDeletions = value; }
        }
        private bool doNotTriggerDeletions;
        private bool allTriggersAreChange;
        /// <summary>
        /// Each tuple holds the satisfied condition, the user name, the user SID and the activity
        /// sequence number, in that order, as captured from the entry event at the moment of
        /// satisfaction.
        /// </summary>
        private List<Tuple<WaitCondition, string, string, long>> satisfiedConditions = new List<Tuple<WaitCondition, string, string, long>>();
        /// <summary>
        /// A value of -1 means no trigger entry is known. SetEntryActivity only looks an entry up
        /// by this id when it is greater than zero or differs from the loaded entry's id.
        /// </summary>
        private int triggerEntry = -1;
        /// <summary>
        /// Defaults to true, so non-satisfied evaluations also load the entry activity unless a
        /// caller turns this off.
        /// </summary>
        private bool trace = true;

        /// <summary>
        /// When set, traces all Non-Satisfields whenever any Satisfield is evaluated for any condition type
        /// </summary>
        public bool TraceConditions
        {
            get { return trace; }
            set { trace = value; }
        }

        /// <summary>
        /// Returns the entry Id that the activity occurred on from the query notification.
        /// </summary>
        /// <remarks>If Subscriber does not provide the entry Id -1 is returned.</remarks>        
        public int TriggerEntry
        {
            get { return triggerEntry; }
            set { triggerEntry = value; }
        }

        /// <devdocs>
        /// Queue all conditions instead
        /// of a specific subset, since
        /// the one that triggered this
        /// need not be of high priority.
        /// </devdocs>
        public bool AllTriggersAreChange
        {
            get { return allTriggersAreChange; }
            set { allTriggersAreChange = value; }
        } 

        /// <summary>
        /// The repository ID containing the document.
        /// </summary>
        public string RepositoryGuid { get; set; }

        /// <summary>
        /// Returns the Lf activity sequence number for triggering the evaluation
        /// </summary>
        public long PrimarySequenceNumber { get; set; }


        /// <summary>
        /// Collection of SatisfiedEntries({WaitCondition, strUserName,strUserSid}) for later notifications
        /// </summary>
        internal List<Tuple<WaitCondition, string, string, long>> SatisfiedConditions { get { return satisfiedConditions; } }

        /// <summary>
        /// Returns the activity sequence number to use in generating conditional log items.
        /// </summary>
        protected virtual long GetActivitySequenceNumber(Obnevio.Workflow.Runtime.ObnevioEntryEvent entryEvent)
        {
            return entryEvent.SequenceNumber;
        }

        /// <summary>
        /// Gets the user to use for generating conditional log items.
        /// </summary>       
        protected virtual string GetActivityUser(Obnevio.Workflow.Runtime.ObnevioEntryEvent entryEvent)
        {
            return entryEvent.UserName;
        }

        /// <summary>
        /// Gets the sid to use for generating conditional log items.
        /// </summary> 
        protected virtual string GetActivityUserSID(Obnevio.Workflow.Runtime.ObnevioEntryEvent entryEvent)
        {
            return entryEvent.UserSid;
        }

        /// <summary>
        /// Gets the specified activity in the event query notification does not contain the user e.g. obnevio 8.0
        /// </summary>
        protected static Obnevio.Connection.Lfso.LFActivity GetActivity(long sequenceNumber, Obnevio.Connection.Lfso.LFConnection connection)
        {
            // Asking for the range from sequenceNumber to sequenceNumber gives at most one
            // activity. The stream is disposed before the method returns.
            using (Obnevio.Connection.Lfso.LFActivityStream activities = connection.Repository.GetActivities(sequenceNumber, sequenceNumber))
            {
                if (!activities.Eof)
                {
                    return activities.Next;
                }
            }
            // Null means no activity exists at that sequence number. Callers go on to the next way
            // of finding the activity.
            return null;
        }

        /// <summary>
        /// Should the trace be logged for only satisfied conditions etc...
        /// </summary>
        protected virtual bool TraceLog(Obnevio.Workflow.Runtime.ObnevioEntryEvent entryEvent, bool isSatisfied)
        {
            // By default every evaluation is logged, satisfied or not. Override to filter which
            // results produce a ConditionLog.
            return true;
        }

        /// <summary>
        /// Evaluate the given conditions, removing those satisfied.
        /// </summary>
        /// <param name="autoSatisfy">Does evaluation satisfy the condition or does the workflow 
        /// server manager need to take action as to whether the condition has been met</param>
        protected static void EvaluateConditions(ICollection<WaitCondition> conditions,
                                                    Obnevio.Workflow.Runtime.ObnevioEntryEvent entryEvent,
                                                    SubscriberUsageTracker tracker,
                                                    TraceContentType traceContentType,
                                                    bool autoSatisfy,
                                                    ConditionEvaluatorBase evaluator)
        {
            // Make sure we have the activity loaded
            if (conditions.Count > 0)
            {
                if (entryEvent.Activity != null)
                {
                    // A delete event skips EnsureEntryLoaded, because the entry no longer exists
                    // to load.
                    if (entryEvent.Activity.Type == Obnevio.Connection.Lfso.LFActivityType.DeleteEntry)
                    {
                        // Nothing else to do for delete events
                    }
                    else
                    {
                        // Make sure this has a valid entry loaded
                        entryEvent.EnsureEntryLoaded();
                    }
                }
            }

            // The thread name and managed id are combined, e.g. "Worker:12", so logs from unnamed
            // threads are still unique per thread.
            string threadName = string.Format("{0}:{1}", System.Threading.Thread.CurrentThread.Name, System.Threading.Thread.CurrentThread.ManagedThreadId);

            // Evaluate the conditions
            List<WaitCondition> conditionsCopy = new List<WaitCondition>(conditions);
            // Logs are collected across all conditions and sent as one batch after the loop.
            List<ConditionLog> conditionLogs = new List<ConditionLog>();
            // The loop walks a copy because satisfied or deleted conditions are removed from the
            // caller's collection during iteration.
            foreach (WaitCondition condition in conditionsCopy)
            {
                try
                {
                    Obnevio.Workflow.Runtime.WorkflowActivityCondition workflowCondition = null;

                    using (StringReader sr = new StringReader(condition.ConditionXml))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.IgnoreComments = true;
                        settings.IgnoreWhitespace = true;
                        // Character checking is off, so condition XML holding characters outside
                        // the XML character range still deserializes instead of throwing.
                        settings.CheckCharacters = false;
                        using (XmlReader reader = XmlReader.Create(sr, settings))
                        {
                            workflowCondition = ComponentModel.PropertySerializer.Deserialize<Obnevio.Workflow.Runtime.WorkflowActivityCondition>(reader, "WaitCondition");
                        }
                    }

                    Obnevio.Workflow.Runtime.IObnevioWaitCondition obnevioCondition = workflowCondition;
                    // A condition whose XML does not deserialize to a wait condition is skipped
                    // silently. It is neither evaluated nor logged.
                    if (obnevioCondition != null)
                    {
                        // Evaluate
                        Stopwatch sw = Stopwatch.StartNew();
                        // A fresh trace context is set before each evaluation, so the trace log
                        // generated afterwards describes only this condition.
                        Obnevio.Workflow.Runtime.CacheHelper.SetTraceContext(new Obnevio.Workflow.Runtime.ConditionTraceContext(), entryEvent.PropertyCache);
                        bool isSatisfied = obnevioCondition.Evaluate(entryEvent.Connection, obnevioCondition.InitialState, entryEvent.PropertyCache);
                        sw.Stop();
                        tracker.TrackEvaluated(isSatisfied);

                        // Satisfied, take necessary action
                        if (isSatisfied)
                        {
                            // The activity is loaded before the satisfaction is recorded, so later
                            // notifications can use the activity's data.
                            SetEntryActivity(entryEvent
                                             , evaluator
                                             );

                            // Every satisfied condition is recorded here even when autoSatisfy is
                            // false. The server side then decides about those.
                            evaluator.satisfiedConditions.Add(new Tuple<WaitCondition, string, string, long>(condition, entryEvent.UserName, entryEvent.UserSid, entryEvent.SequenceNumber));
                            if (autoSatisfy)
                            {
                                condition.NotifyConditionSatisfied(entryEvent.UserName, entryEvent.UserSid, entryEvent.SequenceNumber);
                            }
                            // A satisfied condition is removed from the caller's collection, so
                            // the caller keeps only the conditions still pending.
                            conditions.Remove(condition);
                        }
                        else if (evaluator.TraceConditions)
                        {
                            SetEntryActivity(entryEvent
                                            , evaluator
                                            );
                        }

                        // Generate the log
                        if (evaluator.TraceLog(entryEvent, isSatisfied))
                        {
                            // The trace is read back from the context set before Evaluate, so it
                            // reflects this condition's evaluation only.
                            string log = Obnevio.Workflow.Runtime.CacheHelper.GetTraceContext(entryEvent.PropertyCache).CurrentItem.GenerateTraceLog(0);

                            ConditionLog conditionLog = new ConditionLog();
                            conditionLog.IsSatisfied = isSatisfied;
                            conditionLog.ActivityName = condition.ActivityName;
                            conditionLog.InstanceId = condition.InstanceId.ToString();
                            conditionLog.EvaluationLog = log;
                            conditionLog.EvaluationTime = sw.Elapsed;
                            conditionLog.SequenceNumber = entryEvent.SequenceNumber;
                            conditionLog.ThreadId = threadName;

                            conditionLogs.Add(conditionLog);
                        }
                    }
                }
                catch (COMException ex)
                {
                    // If it's an SO exception, handle it specifically
                    if (LFSOException.IsLFSOException(ex))
                    {
                        LFSOException sox = new LFSOException(ex);
                        switch (sox.ErrorCode)
                        {
                            // An invalid entry id means the entry is gone. The condition is told
                            // so and dropped before the exception is rethrown.
                            case (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND: // invalid entry id       
                                condition.NotifyEntryDeleted();
                                conditions.Remove(condition);
                                break;
                        }
                    }

                    // Rethrow the exception                    
                    throw;
                }
            }


            // Send the condition logs to the server
            if (traceContentType != TraceContentType.None)
            {
                try
                {
                    if (conditionLogs.Count > 0)
                    {
                        // The logs are binary-serialized and compressed into a single buffer per
                        // event. The sequence number ties this buffer to the triggering activity.
                        using (MemoryStream ms = Serialization.BinarySerialize.SerializeToCompressedMemoryStream(conditionLogs))
                        {
                            byte[] buffer = ms.ToArray();

                            using (Runtime.Commands.LogSubscriberTraceCommand command = new Runtime.Commands.LogSubscriberTraceCommand(traceContentType, entryEvent.SequenceNumber, buffer, evaluator.RepositoryGuid))
                            {
                                // The local reference is cleared once the command holds the
                                // buffer. The command is started asynchronously and then disposed
                                // when the using block ends.
                                buffer = null;

                                command.BeginExecute(null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure to send trace logs is only traced. It never undoes or fails the
                    // condition evaluation already done.
                    WfLog.Trace(ex);
                }
            }
        }

        /// <summary>
        /// Makes sure the entry event has its activity loaded.
        /// </summary>
        private static void SetEntryActivity(Obnevio.Workflow.Runtime.ObnevioEntryEvent entryEvent, ConditionEvaluatorBase evaluator)
        {
            // The sources are tried in order: stored activity data, then the known sequence
            // number, then the entry's own activity stream. The first non-null result wins.
            if (entryEvent.Activity == null)
            {
                try
                {
                    // Attempt to get full activity from dta
                    if (evaluator.ActivityData != null)
                    {
                        entryEvent.Activity = entryEvent.Connection.Repository.GetActivityFromData(evaluator.ActivityData);
                        if (entryEvent.Activity != null)
                        {
                            return;
                        }
                    }

                    // Do we know the sequence number of the activity
                    if (evaluator.PrimarySequenceNumber > 0)
                    {
                        entryEvent.Activity = GetActivity(evaluator.PrimarySequenceNumber, entryEvent.Connection);
                        if (entryEvent.Activity != null)
                        {
                            return;
                        }
                    }

                    // Get it from the entry properties. Windows platform should have these, but can't if subscriber not active
                    Obnevio.Connection.Lfso.ILFEntry entry = entryEvent.Entry;
                    // The operator && binds tighter than ||, so this reads (entry null and trigger
                    // id positive) or (trigger id differs from entry.ID). A null entry with a
                    // trigger id of -1 or 0 therefore reaches entry.ID, and the exception this
                    // throws is swallowed by the catch below.
                    if (entry == null && evaluator.triggerEntry > 0 || evaluator.triggerEntry != entry.ID)
                    {

                        // Use the trigger entry id, rather than the one of the entry event
                        Obnevio.Connection.Lfso.ILFEntry actualEntry;
                        if (entryEvent.Connection.Repository.TryGetEntryById(evaluator.triggerEntry, out actualEntry))
                        {
                            entry = actualEntry;
                        }
                    }

                    if (entry != null)
                    {
                        using (Obnevio.Connection.Lfso.LFActivityStream activities = entry.GetActivities(false))
                        {
                            if (!activities.Eof)
                            {
                                // Only the first activity returned by the entry's stream is used.
                                entryEvent.Activity = activities.Next;
                            }
                        }
                    }
                }
                catch
                {
                }
            }

        }
    }
}
