/*
 * Keeps usage statistics for each subscriber thread and mirrors notification activity into Windows
 * performance counters. The static constructor registers a multi-instance counter category when
 * the machine lacks it. Each instance adds itself to a shared static list. Notification-thread
 * instances also open writable counters under their repository name, plus read-only MSMQ queue
 * counters. The Record and Track methods update the stat objects and counters as events arrive,
 * Trackers gives readers such as the stats thread a snapshot of the list, and Dispose takes the
 * instance off the list and releases its counters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.Messaging;
using System.Diagnostics;
using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Subscriber.Runtime.Commands;

namespace Obnevio.Workflow.Subscriber.Runtime
{
    /// <summary>
    /// The constructor makes each instance either an evaluator tracker or a notification tracker,
    /// and the other stat object stays null. The Track methods check for that null, so a call meant
    /// for the other kind does nothing.
    /// </summary>
    internal sealed class SubscriberUsageTracker : IDisposable
    {
        /// <summary>
        /// Runs once per process before first use. It creates the category with seventeen counters
        /// only when the category is absent, so an existing category is left as it is even if its
        /// counter set differs. If creation fails, the category stays missing and the instance
        /// constructor's counter opening then falls into its own catch.
        /// </summary>
        static SubscriberUsageTracker()
        {
            try
            {
                if (!PerformanceCounterCategory.Exists("Obnevio Workflow Subscriber"))
                {
                    // Eight running totals, eight per-second rates and one raw sequence value;
                    // these names must match the strings the constructor opens, or those counters
                    // fail to open.
                    var counters = new CounterCreationDataCollection();

                    counters.Add(new CounterCreationData(
                        "Entry Creations Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));
                    counters.Add(new CounterCreationData(
                        "Entry Changes Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));
                    counters.Add(new CounterCreationData(
                        "Entry Deletions Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));
                    counters.Add(new CounterCreationData(
                        "Entry Moves Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));
                    counters.Add(new CounterCreationData(
                        "Entry Copies Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));
                    counters.Add(new CounterCreationData(
                        "Entry Restores Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));
                    counters.Add(new CounterCreationData(
                        "Documents Signed Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));

                    counters.Add(new CounterCreationData(
                        "Notification Total",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));

                    // RateOfCountsPerSecond32 counters show the change per second between samples,
                    // so calling Increment on them produces a rate rather than a running count.
                    counters.Add(new CounterCreationData(
                        "Entry Creations Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Entry Changes Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Entry Deletions Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Entry Moves Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Entry Copies Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Entry Restores Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Documents Signed Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));
                    counters.Add(new CounterCreationData(
                        "Notification Rate",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.RateOfCountsPerSecond32));

                    // A plain NumberOfItems32 value that UpdateLastSequenceNumberCounter
                    // overwrites instead of incrementing.
                    counters.Add(new CounterCreationData(
                        "Latest Sequence Number",
                        String.Empty,
                        System.Diagnostics.PerformanceCounterType.NumberOfItems32));

                    // MultiInstance lets each repository open its own instance of every counter
                    // under the one category.
                    PerformanceCounterCategory.Create(
                        "Obnevio Workflow Subscriber",
                        "Performance data for the Obnevio Workflow Subscriber",
                        PerformanceCounterCategoryType.MultiInstance,
                        counters);
                }
            }
            catch
            {
                //	Could not create counters.  Likely this process 
                //	doesn't have permissions to create the counters.
            }
        }

        /// <summary>
        /// Samples each MSMQ queue counter once, keyed by the names given to
        /// SetMessageQueuesCounters. A counter that throws is left out of the result rather than
        /// reported as zero. Trackers built without a queue map return an empty dictionary.
        /// </summary>
        public Dictionary<string, float> GetCounterValues()
        {
            Dictionary<string, float> result = new Dictionary<string, float>();
            foreach (var kvp in this.queueCounters)
            {
                try
                {
                    result.Add(kvp.Key, kvp.Value.NextValue());
                }
                catch
                {
                    //	the host needs local machine permissions to see counter values
                }
            }
            return result;
        }

        #region private
        /// <summary>
        /// Every counter this instance opens, in opening order, so Dispose can release them; only
        /// the constructor and SetMessageQueuesCounters add to it.
        /// </summary>
        private List<IDisposable> disposeQueue = new List<IDisposable>();
        /// <summary>
        /// Maps each trigger to its counter. Both maps are filled only after all seventeen counters
        /// have opened, so a failure while opening leaves both maps empty and RecordEvent then
        /// skips the per-trigger counters.
        /// </summary>
        private Dictionary<CreationTriggers, PerformanceCounter>
                performanceCountersEventTotals = new Dictionary<CreationTriggers, PerformanceCounter>();
        private Dictionary<CreationTriggers, PerformanceCounter>
                performanceCountersEventRates = new Dictionary<CreationTriggers, PerformanceCounter>();
        /// <summary>
        /// MSMQ counters under keys such as MessagesInStartQueue; GetCounterValues reads them.
        /// </summary>
        Dictionary<string, PerformanceCounter> queueCounters = new Dictionary<string, PerformanceCounter>();
        #endregion

        /// <summary>
        /// isEvaluationThread picks which stat object exists. The instance joins the static list
        /// before any counter is opened, so Trackers shows it even if counter setup fails later.
        /// Only notification trackers open counters; evaluator trackers never touch the performance
        /// category.
        /// </summary>
        public SubscriberUsageTracker(bool isEvaluationThread, string repository = null, MessageQueueMap msmqMap = null)
        {
            if (repository != null)
            {
                this.repository = repository;
            }
            if (isEvaluationThread)
            {
                this.evaluatorStats = new SubscriberEvaluatorStatData();
            }
            else
            {
                this.notificationStats = new NotificationStatData();
            }

            // Takes a write lock because other threads may be copying the list through Trackers at
            // the same moment.
            using (new WriteLock(trackerLock))
            {
                trackers.Add(this);
            }

            if (!isEvaluationThread)
            {
                try
                {
                    // The repository name is the counter instance name, so trackers for different
                    // repositories write separate instances; trackers without a repository share
                    // the instance named by the empty string.
                    String id = this.Repository == null ? String.Empty : this.Repository;

                    // readOnly false opens the counter for writing. Each counter is queued for
                    // disposal as soon as it opens, so a later failure still leaves the earlier
                    // ones releasable.
                    entryCreationsTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Creations Total", id, false);
                    this.disposeQueue.Add(entryCreationsTotal);
                    entryChangesTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Changes Total", id, false);
                    this.disposeQueue.Add(entryChangesTotal);
                    entryCopiesTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Copies Total", id, false);
                    this.disposeQueue.Add(entryCopiesTotal);
                    entryDeletionsTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Deletions Total", id, false);
                    this.disposeQueue.Add(entryDeletionsTotal);
                    entryMovesTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Moves Total", id, false);
                    this.disposeQueue.Add(entryMovesTotal);
                    entryRestoresTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Restores Total", id, false);
                    this.disposeQueue.Add(entryRestoresTotal);
                    documentsSignedTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Documents Signed Total", id, false);
                    this.disposeQueue.Add(documentsSignedTotal);
                    notificationTotal = new PerformanceCounter("Obnevio Workflow Subscriber", "Notification Total", id, false);
                    this.disposeQueue.Add(notificationTotal);

                    entryCreationsRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Creations Rate", id, false);
                    this.disposeQueue.Add(entryCreationsRate);
                    entryChangesRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Changes Rate", id, false);
                    this.disposeQueue.Add(entryChangesRate);
                    entryCopiesRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Copies Rate", id, false);
                    this.disposeQueue.Add(entryCopiesRate);
                    entryDeletionsRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Deletions Rate", id, false);
                    this.disposeQueue.Add(entryDeletionsRate);
                    entryMovesRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Moves Rate", id, false);
                    this.disposeQueue.Add(entryMovesRate);
                    entryRestoresRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Entry Restores Rate", id, false);
                    this.disposeQueue.Add(entryRestoresRate);
                    documentsSignedRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Documents Signed Rate", id, false);
                    this.disposeQueue.Add(documentsSignedRate);
                    notificationRate = new PerformanceCounter("Obnevio Workflow Subscriber", "Notification Rate", id, false);
                    this.disposeQueue.Add(notificationRate);

                    latestSequenceNumber = new PerformanceCounter("Obnevio Workflow Subscriber", "Latest Sequence Number", id, false);
                    this.disposeQueue.Add(latestSequenceNumber);

                    // Example: RecordEvent(CreationTriggers.Create) finds entryCreationsTotal here
                    // and entryCreationsRate in the rate map; a trigger missing from both maps
                    // moves only the notification counters.
                    this.performanceCountersEventTotals[CreationTriggers.Create] = entryCreationsTotal;
                    this.performanceCountersEventTotals[CreationTriggers.EditCheckIn] = entryChangesTotal;
                    this.performanceCountersEventTotals[CreationTriggers.Copy] = entryCopiesTotal;
                    this.performanceCountersEventTotals[CreationTriggers.Delete] = entryDeletionsTotal;
                    this.performanceCountersEventTotals[CreationTriggers.Move] = entryMovesTotal;
                    this.performanceCountersEventTotals[CreationTriggers.Restore] = entryRestoresTotal;

                    this.performanceCountersEventTotals[CreationTriggers.DocumentSigned] = documentsSignedTotal;

                    this.performanceCountersEventRates[CreationTriggers.Create] = entryCreationsRate;
                    this.performanceCountersEventRates[CreationTriggers.EditCheckIn] = entryChangesRate;
                    this.performanceCountersEventRates[CreationTriggers.Copy] = entryCopiesRate;
                    this.performanceCountersEventRates[CreationTriggers.Delete] = entryDeletionsRate;
                    this.performanceCountersEventRates[CreationTriggers.Move] = entryMovesRate;
                    this.performanceCountersEventRates[CreationTriggers.Restore] = entryRestoresRate;
                    this.performanceCountersEventRates[CreationTriggers.DocumentSigned] = documentsSignedRate;

                    // Queue counters are added only when a queue map is passed in; the keys set
                    // here are the names GetCounterValues reports.
                    if (msmqMap != null)
                    {
                        SetMessageQueuesCounters(msmqMap.StartingRuleQueue, "MessagesInStartQueue", "BytesInStartQueue");
                        SetMessageQueuesCounters(msmqMap.WaitConditionQueue, "MessagesInWaitQueue", "BytesInWaitQueue");
                        SetMessageQueuesCounters(msmqMap.ParentWaitConditionQueue, "MessagesInParentQueue", "BytesInParentQueue");
                        SetMessageQueuesCounters(msmqMap.RetryQueue, "MessagesInRetryQueue", "BytesInRetryQueue");
                    }
                }
                catch
                {
                    //	Likely do not have permission to create counters. (Subscriber runs under 
                    //	network service account.
                }
            }
        }


        /// <summary>
        /// Opens read-only counters from the MSMQ Queue category for one queue. The instance name
        /// is the machine name, a backslash and the queue name, so queue q1 on machine M1 gives
        /// M1\q1. An exception here reaches the constructor's catch, and the queues after the
        /// failing one get no counters.
        /// </summary>
        private void SetMessageQueuesCounters(WFMessageQueue queue, string messagesInQueueName, string bytesInQueueName)
        {
            string instanceName = String.Format("{0}\\{1}", Environment.MachineName, queue.QueueName);

            PerformanceCounter messagesInQueueCounter = new PerformanceCounter("MSMQ Queue", "Messages in Queue", instanceName, true);
            PerformanceCounter bytesInQueueCounter = new PerformanceCounter("MSMQ Queue", "Bytes in Queue", instanceName, true);

            // Assigned through the indexer, so reusing a key replaces the earlier counter in the
            // map while both counters stay in disposeQueue.
            queueCounters[messagesInQueueName] = messagesInQueueCounter;
            queueCounters[bytesInQueueName] = bytesInQueueCounter;
            disposeQueue.Add(messagesInQueueCounter);
            disposeQueue.Add(bytesInQueueCounter);
        }


        #region PerformanceCounters

        //	Per Subscriber
        private PerformanceCounter notificationTotal = null;
        /// <summary>
        /// Writable per-repository counters. They stay null until the constructor opens them, and
        /// remain null on evaluator trackers or when opening fails. Every use either checks for
        /// null or goes through the trigger maps.
        /// </summary>
        private PerformanceCounter entryChangesTotal = null;
        private PerformanceCounter entryCreationsTotal = null;
        private PerformanceCounter entryDeletionsTotal = null;
        private PerformanceCounter entryMovesTotal = null;
        private PerformanceCounter entryCopiesTotal = null;
        private PerformanceCounter entryRestoresTotal = null;
        private PerformanceCounter documentsSignedTotal = null;

        private PerformanceCounter notificationRate = null;
        private PerformanceCounter entryChangesRate = null;
        private PerformanceCounter entryCreationsRate = null;
        private PerformanceCounter entryDeletionsRate = null;
        private PerformanceCounter entryMovesRate = null;
        private PerformanceCounter entryCopiesRate = null;
        private PerformanceCounter entryRestoresRate = null;
        private PerformanceCounter documentsSignedRate = null;

        private PerformanceCounter latestSequenceNumber = null;
        #endregion

        public string Repository
        {
            get { return this.repository; }
            set { this.repository = value; }
        }

        /// <summary>
        /// Returns the time of the last notification for notification trackers and
        /// DateTime.MinValue for evaluator trackers. Any assignment stores DateTime.UtcNow,
        /// whatever value is assigned.
        /// </summary>
        public DateTime LastActivity
        {
            get { if (this.notificationStats != null) return this.notificationStats.LastNotificationReceived; return DateTime.MinValue; }
            set { if (this.notificationStats != null) this.notificationStats.LastNotificationReceived = DateTime.UtcNow; }
        }


        /// <summary>
        /// Statistical data on utilization of the rule subscription
        /// </summary>
        public NotificationStatData Notifications { get { return this.notificationStats; } }

        /// <summary>
        /// Statistical data of an evaluator thread
        /// </summary>
        public SubscriberEvaluatorStatData Evaluators { get { return this.evaluatorStats; } }

        /// <summary>
        /// Copies the list under a read lock and returns the copy, so callers can enumerate it
        /// without holding the lock while other threads construct or dispose trackers.
        /// </summary>
        internal static List<SubscriberUsageTracker> Trackers
        {
            get
            {
                List<SubscriberUsageTracker> result;
                using (new ReadLock(trackerLock))
                {
                    result = new List<SubscriberUsageTracker>(trackers);
                }
                return result;
            }
        }

        /// <summary>
        /// Stamps the rule update time in UTC; has no effect on evaluator trackers.
        /// </summary>
        public void NotifyOfRuleUpdate()
        {
            if (this.notificationStats != null)
            {
                this.notificationStats.RuleUpdateTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Leaves the shared list first, so the stats thread stops reporting this tracker, then
        /// releases every counter in disposeQueue; one failing Dispose does not stop the rest.
        /// </summary>
        public void Dispose()
        {
            using (new WriteLock(trackerLock))
            {
                trackers.Remove(this);
            }

            foreach (IDisposable disposeme in this.disposeQueue)
            {
                try
                {
                    disposeme.Dispose();
                }
                catch
                {
                    //	Basically ignore if removing from performance monitor didn't work
                }
            }
        }

        /// <summary>
        /// Counts only in the stat data; no performance counter backs missed or filtered
        /// notification checks.
        /// </summary>
        public void TrackMissedEvent()
        {
            if (this.notificationStats != null) this.notificationStats.TotalMissedNotificationChecks++;
        }

        internal void TrackFilteredEvent()
        {
            if (this.notificationStats != null) this.notificationStats.TotalNotificationsFiltered++;
        }

        /// <summary>
        /// Records the sequence number in the stat data and on the Latest Sequence Number counter,
        /// but only on notification trackers; call UpdateLastSequenceNumberCounter directly to set
        /// the counter alone.
        /// </summary>
        public void TrackLastSequence(long lastSequence)
        {
            if (this.notificationStats != null)
            {
                this.notificationStats.LastEventProcessed = lastSequence;
                this.UpdateLastSequenceNumberCounter(lastSequence);
            }
        }

        /// <summary>
        /// Sets RawValue, which replaces the counter's value. Nothing is reported when the counter
        /// never opened or the write fails.
        /// </summary>
        public void UpdateLastSequenceNumberCounter(long lastSequence)
        {
            try
            {
                if (this.latestSequenceNumber != null) this.latestSequenceNumber.RawValue = lastSequence;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts one evaluation, and one satisfied evaluation when satisfied is true; works on
        /// evaluator trackers only.
        /// </summary>
        public void TrackEvaluated(bool satisfied)
        {
            if (this.evaluatorStats != null)
            {
                this.evaluatorStats.TotalEvaluated++;
                if (satisfied) this.evaluatorStats.TotalSatisfied++;
            }
        }

        /// <summary>
        /// Batch form: TrackEvaluated(10, 3) adds 10 evaluated and 3 satisfied in one call, using
        /// the counts exactly as given.
        /// </summary>
        public void TrackEvaluated(int numEvaluated, int numSatisfied)
        {
            if (this.evaluatorStats != null)
            {
                this.evaluatorStats.TotalEvaluated += numEvaluated;
                this.evaluatorStats.TotalSatisfied += numSatisfied;
            }
        }

        /// <summary>
        /// Increment counter that will be displayed in the subscriber's UI
        /// </summary>
        public void RecordEvent(CreationTriggers trigger)
        {
            // Notifications is non-null only on trackers built with isEvaluationThread false, so
            // this method expects a notification tracker.
            this.Notifications.RecordEvent(trigger);

            // A create event moves four counters: Notification Total and Rate, plus Entry
            // Creations Total and Rate. The catch keeps counter errors from reaching the caller
            // after the stat data has already recorded the event.
            try
            {
                if (this.notificationTotal != null) this.notificationTotal.Increment();
                if (this.notificationRate != null) this.notificationRate.Increment();

                PerformanceCounter perfCounter;
                if (this.performanceCountersEventTotals.TryGetValue(trigger, out perfCounter))
                {
                    perfCounter.Increment();
                }

                if (this.performanceCountersEventRates.TryGetValue(trigger, out perfCounter))
                {
                    perfCounter.Increment();
                }
            }
            catch
            {
                //	Basically ignore if events failed to register
            }
        }

        /// <summary>
        /// Shows the evaluator name for evaluator trackers and the repository for notification
        /// trackers; the repository can be null.
        /// </summary>
        public override string ToString()
        {
            if (this.evaluatorStats != null) return this.evaluatorStats.Evaluator;

            return this.repository;
        }
        #region private

        //	On construction the SubscriberUsageTracker will add itself to the 
        //	following collection.  This collection should be accessed for 
        //	update of statistical information.
        private static List<SubscriberUsageTracker> trackers = new List<SubscriberUsageTracker>();
        /// <summary>
        /// Guards the static list: the constructor and Dispose write to it, and Trackers reads it.
        /// </summary>
        private static ReaderWriterLockSlim trackerLock = new ReaderWriterLockSlim();

        //	The repository that this SubscriberUsage belongs to
        string repository;

        //	static statistics
        private SubscriberEvaluatorStatData evaluatorStats;
        /// <summary>
        /// The constructor sets exactly one of these two.
        /// </summary>
        private NotificationStatData notificationStats;
        #endregion

    }
}
