using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Subscriber.Runtime.Commands;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// Provides configuration controls to the notification thread 
    /// </summary>
    public class NotificationThreadOptions
    {
        /// <summary>
        /// Creates a new notification thread options object with default settings.
        /// </summary>
        public NotificationThreadOptions()
        {
            // Defaults; NotificationWaitSeconds is read from the subscriber configuration when the
            // options object is created.
            ErrorRetrySleep = TimeSpan.FromSeconds(5);
            StallTimeout = TimeSpan.FromMinutes(1);
            QueueStartConditionItems = true;
            QueueParentConditionItems = true;
            QueueWaitConditionItems = true;
            NotificationWaitSeconds = TimeSpan.FromSeconds(ObnevioSubscriber82.Configuration.NotificationWaitSeconds);
            UserExclusionFilters = new List<StarFilter>();
        }

        /// <summary>
        /// The number of seconds to wait when polling the warehouse for events.
        /// </summary>
        public TimeSpan NotificationWaitSeconds { get; set; }

        /// <summary>
        /// The pause time between errors in the repository threads
        /// </summary>
        public TimeSpan ErrorRetrySleep { get; set; }

        /// <summary>
        /// Boolean switch allowing the threads to use stall detection and automatically recycle the thread
        /// </summary>
        public bool CheckForStalls { get => StallTimeout != TimeSpan.Zero; }

        /// <summary>
        /// The timeout allowable between attempts to connect to a repository.
        /// </summary>
        public TimeSpan StallTimeout { get; set; }

        /// <summary>
        /// Subscribes to notifications about wait conditions, and evaluates them 
        /// </summary>
        public bool QueueWaitConditionItems { get; set; }

        /// <summary>
        /// Subscribes to notifications about parent conditions and evaluates them
        /// </summary>
        public bool QueueParentConditionItems { get; set; }

        /// <summary>
        /// Evaluates and executes any starting rules that should be started.
        /// </summary>
        public bool QueueStartConditionItems { get; set; }

        /// <summary>
        /// Starting rules that match users starting with values that do not match any of the filtered values in this list will be ignored.
        /// 
        /// Current limitations:
        /// 1. Wild card characters cannot be embedded in the middle of a user name.
        /// 2. Inclusion filters are not supported.
        /// 3. Matches are case insensitive.
        /// </summary>
        public List<StarFilter> UserExclusionFilters { get; set; }
    }

    internal class ParentConditionManagerThread : EvaluationManagerThread
    {
        internal ParentConditionManagerThread(RepositoryContext context, int numberOfThreads, MessageQueueMap messageQueueMap) :
            base(context, messageQueueMap.ParentWaitConditionQueue, EvaluationTypes.ParentConditions)
        {
            CreateThreads(numberOfThreads);
            ExpectedThreadCount = numberOfThreads;
            // ArrivedTime must be read from messages because ParentConditionThread compares it
            // with the time of the cached evaluation.
            Queue.MessageReadPropertyFilter.ArrivedTime = true;
        }

        protected override bool SetWork(EvaluationWorkerThread workerThread, EvaluationItem notification)
        {
            ((ParentConditionThread)workerThread).SetWork(notification);

            return true;
        }

        protected override EvaluationWorkerThread CreateWorkerThread(RepositoryContext context, int threadId)
        {
            return new ParentConditionThread(context, this, threadId);
        }

        /// <summary>
        /// Searches for any recovery information before starting any normal work.
        /// </summary>
        protected override void BeforeWorkLoop()
        {
            try
            {
                // Work items left behind by a crash mid-evaluation are sent again at very high
                // priority, so they are handled before new messages in the queue.
                foreach (string recovery in Context.EnumerateRecoverData("ParentCondition"))
                {
                    using (System.Messaging.Message message = new System.Messaging.Message(recovery))
                    {
                        message.Label = "Recovered";
                        message.Priority = System.Messaging.MessagePriority.VeryHigh;
                        Context.MessageQueueMap.ParentWaitConditionQueue.Send(message);
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }

            // Recovered messages are queued before the base work loop starts taking messages.
            base.BeforeWorkLoop();
        }
    }

    internal class ParentConditionThread : EvaluationWorkerThread
    {
        internal ParentConditionThread(RepositoryContext context, EvaluationManagerThread manager, int threadId) :
            base(context, manager, threadId, EvaluationTypes.ParentConditions)
        {
        }


        protected override void DoWork(ConnectionInfo connectionInfo, EvaluationItem workItem)
        {
            // One recovery value per worker thread holds the message body being processed; it is
            // cleared in the finally block, so it survives only a crash.
            Context.WriteRecoveryData(string.Format("ParentCondition_{0}", WorkerThreadId), workItem.Message.Body as string);

            try
            {
                bool result = true;

                // May be null when the activity is no longer cached; kind then falls back to 0 and
                // the null data is passed on to the evaluators.
                LFActivityData data = Context.GetActivityData(workItem.SequenceNumber);

                HashSet<long> satisfiedRuleIds = new HashSet<long>();

                // Process wait conditions for the activity or entry in our queue;
                if (workItem.ParentCondition)
                {
                    int parentEntryId = workItem.ParentEntryId;
                    // If the parent entry isn't known, it was likely unable to be retrieved when the activity was processed.
                    // This could be the result of an authorization change or other repository mutation that occurred between the 
                    // primary activity and after the parent entry was modified.  As a result the processing for the current activity 
                    // was suppresed.  At this point the client may have rectified the problem and we attempt to connect to the server
                    // and retrieve that id of the parent of the entry being processed.
                    if (parentEntryId == -1 && !string.IsNullOrEmpty(workItem.ParentPath))
                    {
                        using (LFConnection connection = LFConnection.OpenConnection(connectionInfo, Context.LfsoVersion))
                        {
                            ILFEntry parent = null;
                            if (connection.Repository.TryGetEntryByPath(workItem.ParentPath, out parent))
                            {
                                parentEntryId = parent.ID;
                                parent.Dispose();
                            }
                        }
                    }

                    // Ids of zero or less, including an unresolved -1, skip evaluation entirely
                    // and the item counts as processed.
                    if (parentEntryId > 0)
                    {
                        Dictionary<int, List<WaitCondition>> conditions = new Dictionary<int, List<WaitCondition>>();
                        // This part is unusual, the LFWFGetWaitConditions returns results across entry types and isn't easy to set
                        // the entry type currently.  As a result this call can return up to 6 times as many results due to directories
                        // inheriting results from files and documents that have no relevancy.
                        // This horrid code skips redundant calls by recording the last evaulation time and the kind of the activity.
                        bool dirOnly = workItem.EntryType == LFEntryType.Folder || workItem.EntryType == LFEntryType.Document;
                        LFActivityType kind = data?.GetActivityType() ?? 0;
                        var lastProcessed = Context.GetParentConditionEvaluation(parentEntryId, dirOnly, kind);
                        // An evaluation of this folder that finished after this message arrived
                        // already saw the change, so this item is marked processed without another
                        // query.
                        if (lastProcessed != null && lastProcessed.EvaluationTime > workItem.Message.ArrivedTime)
                        {
                            WfLog.Trace("Skipped evaluation of event {0} due to the evaluation of entry id {1} at {2}", workItem.SequenceNumber, parentEntryId, lastProcessed.EvaluationTime.ToLocalTime());
                            workItem.Processed = true;
                            return;
                        }
                        else if (lastProcessed != null)
                        {
                            // An older evaluation entry is dropped so a failed or skipped
                            // re-evaluation cannot leave an out-of-date skip decision behind.
                            Context.ClearParentConditionEvaluation(parentEntryId, dirOnly, kind);
                        }

                        // The new cache item is made before the server query, so the evaluation
                        // time it records is no later than the query.
                        lastProcessed = new ParentConditionCacheItem(parentEntryId);

                        // Queries the server for pending parent conditions
                        using (RetrieveWaitConditionsCommand command = new RetrieveWaitConditionsCommand(ObnevioSubscriber82.Instance.SubscriberName, workItem.Repository, parentEntryId, dirOnly)
                        { QueueCommandForExecute = false })
                        {
                            command.Execute();

                            // A server error leaves the item unprocessed so it can be retried, and
                            // the early return skips caching.
                            if (command.Result != null && command.Result.Error != null)
                            {
                                workItem.Processed = false;
                                return;
                            }

                            // Conditions are grouped by the entry they wait on, so each entry gets
                            // one evaluator.
                            foreach (var condition in command.Conditions)
                            {
                                List<WaitCondition> list = null;
                                if (!conditions.TryGetValue(condition.EntryId, out list))
                                {
                                    list = new List<WaitCondition>();
                                    conditions[condition.EntryId] = list;
                                }

                                list.Add(condition);
                            }
                        }

                        // If the query returned any results, process those to see if the current activity evaluates any of the pending wait conditions
                        if (conditions.Count > 0)
                        {
                            // Reset before opening so that a failing OpenConnection leaves the
                            // flag false for the base thread to see.
                            ConnectionSuccessful = false;

                            using (LFConnection connection = LFConnection.OpenConnection(connectionInfo, Context.LfsoVersion))
                            {

                                ConnectionSuccessful = true;

                                LFActivity parent = connection.Repository.GetActivityFromData(data);

                                foreach (var entry in conditions)
                                {
                                    ParentConditionEvaluator evaluator = new ParentConditionEvaluator(connection, Profile, Tracker, entry.Key, entry.Value);

                                    evaluator.ParentEntryId = parentEntryId;
                                    evaluator.ParentActivity = parent;
                                    evaluator.PrimarySequenceNumber = workItem.SequenceNumber;
                                    evaluator.ActivityData = data;
                                    evaluator.TriggerEntry = workItem.EntryId;
                                    evaluator.RepositoryGuid = Context.RepositoryGuid;
                                    evaluator.TraceConditions = Context.TraceConditions;

                                    if (!evaluator.Run())
                                    {
                                        result = false;
                                    }

                                    foreach (var condition in evaluator.SatisfiedConditions)
                                    {
                                        // A condition already satisfied through another entry's
                                        // evaluator is not reported again for the same activity.
                                        if (satisfiedRuleIds.Add(condition.Item1.ConditionId))
                                        {
                                            condition.Item1.NotifyConditionSatisfied(condition.Item2, condition.Item3, condition.Item4);

                                        }
                                    }
                                }

                                // Caching is skipped when optimization is set to None; with
                                // SkipRuleAfterMatch, it is also skipped once any condition has
                                // been satisfied. A failed evaluation is never cached.
                                bool doCache = Context.ParentConditionOptimizationLevel != ParentConditionOptimizationLevel.None;
                                // If a condition is satisifed on the first activity, it is likely that the entry and the condition will be deleted.  Don't cache as an optimization
                                // unless we've not discovered any elligability on the first activity.
                                if (satisfiedRuleIds.Count > 0 && Context.ParentConditionOptimizationLevel.HasFlag(ParentConditionOptimizationLevel.SkipRuleAfterMatch))
                                {
                                    doCache = false;
                                }

                                if (doCache && result)
                                {
                                    Context.SetParentConditionEvaluation(parentEntryId, dirOnly, kind, lastProcessed);
                                }
                            }
                        }
                    }
                }

                // An evaluator that fails leaves the item unprocessed even when others succeeded.
                workItem.Processed = result;
            }
            finally
            {
                Context.ClearRecoveryData(string.Format("ParentCondition_{0}", WorkerThreadId));
            }
        }
    }
}
