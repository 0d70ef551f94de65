/*
 * Keeps one repository's notification listener alive on a background thread and turns each
 * repository activity into evaluation messages on message queues. Run reconnects after any
 * failure. Each connection resolves a starting activity sequence number (ASN), catches up on
 * activities missed while disconnected or after a database reset, and then waits on the
 * notification manager in timed intervals. The lastASN value is handed from one method to the next
 * and mirrored into the context's stored sequence number. When an incoming notification is ahead
 * of it, the gap is filled by reading activities from the database and posting retry messages for
 * the numbers that were skipped. InsertActivityIntoQueues maps one activity to starting-rule,
 * wait-condition and parent-condition messages, and is static so it can be called without a thread
 * instance. A static ExceptionCache, shared by all instances, throttles repeated error logging per
 * key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// Owns one repository's listening loop, its usage tracker and its queue map until it is
    /// disposed.
    /// </summary>
    internal class NotificationThread : ThreadBase
    {
        public NotificationThread(RepositoryContext context, Obnevio.Connection.ConnectionProfile profile,
          MessageQueueMap messageQueues, NotificationThreadOptions options)
        {
            // The tracker is created before options are applied, and it reads the repository from
            // the context's profile rather than from the profile parameter.
            this.tracker = new SubscriberUsageTracker(false, context.Profile.Repository, messageQueues);

            // A null options argument keeps the default instance created by the field initializer,
            // so options is not null after construction.
            if (options != null)
            {
                this.options = options;
            }

            this.context = context;
            this.Name = string.Format("{0} Notification Thread", profile.Repository);
            this.map = messageQueues;
            // As a background thread it does not keep the process alive on its own.
            this.IsBackground = true;
        }

        public SubscriberUsageTracker Tracker { get { return tracker; } }

        /// <summary>
        /// Replacing the options takes effect at their next read, for example the wait timeout at
        /// the next ListenToObnevio call or the stall check on the next loop pass.
        /// </summary>
        public NotificationThreadOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        public Obnevio.Connection.ConnectionProfile Profile
        {
            get { return this.context.Profile; }
        }

        public MessageQueueMap MessageQueues
        {
            get { return this.map; }
        }

        /// <summary>
        /// Cleans up any resource allocated ,inclduing shutting down the thread
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The tracker is disposed before the references are cleared and before the base class
            // shuts the thread down.
            if (tracker != null)
            {
                tracker.Dispose();
            }

            context = null;
            map = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// ListenToNotifications normally returns only once a stop is requested, so each pass of
        /// this loop after the first one is a reconnect following an exception.
        /// </summary>
        protected override void Run(object state)
        {
            while (!this.StopRequested)
            {
                try
                {
                    ListenToNotifications();

                    // reset the exception count after a successful iteration
                    exceptionCache.Reset("Run");
                }
                catch (Exception e)
                {
                    if (!StopRequested)
                    {
                        // Server, repository, user, thread name and the last ASN reached are
                        // attached to the exception so the log shows which connection failed.
                        var curProfile = this.Profile;

                        if (curProfile != null)
                        {
                            e.Data["Server"] = curProfile.Server;
                            e.Data["Repository"] = curProfile.Repository;
                            e.Data["User"] = curProfile.User;
                        }

                        e.Data["Thread"] = this.Name;
                        e.Data["LastASN"] = this.theLastASN;

                        // increments the error count and logs the exception if it should be logged
                        if (exceptionCache.AddException("Run", e))
                        {
                            WfLog.HandleException(e);
                        }

                        // The message stays on the tracker until the next successful connection
                        // clears it.
                        this.SetTrackerError(e.Message);

                        WfLog.Trace("Restarting Connection in 5 Seconds");
                        // The pause before reconnecting is taken from options.ErrorRetrySleep.
                        Thread.Sleep(options.ErrorRetrySleep);
                    }
                    else
                    {
                        e.Data["StopRequested"] = this.StopRequested;
                        WfLog.Trace(e);
                    }
                }
            }
        }

        /// <summary>
        /// Written only by the listening loop and read by Run's exception handler, so a failure
        /// report carries the sequence number that had been reached.
        /// </summary>
        private long theLastASN = -1;

        /// <summary>
        /// Opens a fresh connection, catches up from the stored ASN and then listens until a stop
        /// is requested. Any exception propagates to Run, and the finally block still logs how far
        /// processing got.
        /// </summary>
        private void ListenToNotifications()
        {
            var profile = this.Profile;
            var info = profile.ToConnectionInfo();
            // Each connection attempt gets a new random instance id.
            info.SetInstanceId(Guid.NewGuid().ToString());

            long lastASN = -1;

            try
            {
                using (var connection = LFConnection.OpenConnection(info, this.context.LfsoVersion))
                {
                    // clear the error message and set the connected status
                    this.SetTrackerError(null);

                    // TerminateOnClose is set on the connection before any repository calls are
                    // made.
                    connection.TerminateOnClose = true;
                    var database = connection.Repository;

                    lastASN = this.RetrieveInitialASN(database);
                    // An ASN of -1 means there is no starting point, so catch-up is skipped and
                    // the first notification received is accepted as the baseline.
                    if (lastASN != -1)
                    {
                        // The reset check runs before the gap check, so a stored ASN that is ahead
                        // of the database is pulled back before missed activities are read.
                        lastASN = this.CheckForNewDatabase(database, lastASN);
                        lastASN = this.CheckForMissedNotifications(database, lastASN);

                        WfLog.Log(String.Format("Repository {0}'s last activity sequence number after processing missed notifications is {1}", profile.Repository, lastASN));
                    }

                    lastASN = this.ListenToObnevio(database, lastASN);
                }
            }
            finally
            {
                WfLog.Log(String.Format("Repository {0}'s last activity sequence number after processing {1}", profile.Repository, lastASN));
            }
        }

        /// <summary>
        /// Waits for notifications in slices of NotificationWaitSeconds until a stop is requested
        /// and returns the last ASN fully queued. A notification whose number is at or below
        /// lastASN (when lastASN is not -1) matches neither branch and is dropped.
        /// </summary>
        private long ListenToObnevio(LFDatabase database, long lastASN)
        {
            using (var manager = SubscribeToNotificationManager(database))
            {
                var timeout = options.NotificationWaitSeconds;
                var timer = new Stopwatch();

                // wait for notifications during the configured intervals
                while (!this.StopRequested)
                {
                    // Each wait publishes the current ASN, both for Run's error data and to the
                    // tracker.
                    Interlocked.Exchange(ref this.theLastASN, lastASN);
                    this.tracker.TrackLastSequence(lastASN);

                    var startUTCTime = DateTime.UtcNow;

                    timer.Start();

                    WfLog.Trace("Waiting for notification. Time: {0} Time(UTC): {1} Last ASN: {2} Last Received: {3} Last Received(UTC): {4}",
                        DateTime.Now, DateTime.UtcNow, lastASN, tracker.LastActivity, tracker.LastActivity.ToUniversalTime());

                    //look for any notifications pending within a timeout period
                    using (LFNotification notification = manager.WaitGetNotification((int)timeout.TotalMilliseconds))
                    {
                        // Ticks counted up to here are time spent blocked in the wait. The total
                        // taken at timer.Stop below also includes processing and the stall check.
                        // Both values are in Stopwatch ticks.
                        var idleTicks = timer.ElapsedTicks;

                        var endUTCTime = DateTime.UtcNow;

                        WfLog.Trace("Waiting for notification ended. Timeout: {5} Time: {0} Time(UTC): {1} Last ASN: {2} Last Received: {3} Last Received(UTC): {4} Current ASN: {6}",
                            DateTime.Now, DateTime.UtcNow, lastASN, tracker.LastActivity, tracker.LastActivity.ToUniversalTime(), notification == null, notification != null ? notification.SequenceNumber : -1);

                        // A null notification means the wait timed out. The loop then goes
                        // straight to the stall check.
                        if (notification != null && !this.StopRequested)
                        {
                            tracker.LastActivity = DateTime.UtcNow;

                            //Abort on sequence mismatch just in case there is a problem with the lastASN
                            //this will periodically force us to check the database for missed asn's.
                            if (lastASN != -1 &&
                                notification.SequenceNumber > lastASN + 1)
                            {
                                tracker.TrackMissedEvent();
                                lastASN = ReadMissedNotifications(database, lastASN, notification.SequenceNumber);
                                continue;
                            }
                            else if (lastASN == -1 || notification.SequenceNumber == lastASN + 1)
                            {
                                // This flag becomes true only after the queue insertion returns.
                                // If the insertion throws, lastASN is left unchanged and the
                                // exception ends the connection through Run.
                                var preSaveLastASN = false;

                                using (var activity = notification.Activity)
                                {
                                    try
                                    {
                                        // Insert an activtiy into the queue
                                        InsertActivityIntoQueues(activity, context, MessageQueues, tracker, options);
                                        preSaveLastASN = true;

                                        // If this update throws, the finally block has still
                                        // advanced lastASN, but the exception leaves the method
                                        // and the connection is reopened.
                                        context.UpdateLastSequenceNumber(activity.SequenceNumber);                                        
                                    }
                                    finally
                                    {
                                        // We want to save the last ASN we processed before attempting to save.
                                        // In the even that the Update activity fails the last ASN will have already
                                        // been saved so that it is not reprocessed in event this message fails indefinately.
                                        if (preSaveLastASN)
                                        {
                                            lastASN = notification.SequenceNumber;
                                        }
                                    }
                                }
                            }
                        }

                        // Check to make sure we are actually processing notifications
                        this.CheckForStalls(database, lastASN);

                        timer.Stop();

                        tracker.Notifications.IdleTicks += idleTicks;
                        tracker.Notifications.TotalTicks += timer.ElapsedTicks;

                        timer.Reset();
                    }
                }
            }

            return lastASN;
        }

        /// <summary>
        /// Connects to the repository's notification manager and subscribes to every listed
        /// notification category. A null entry is passed as the second argument of
        /// SubscribeNotification.
        /// </summary>
        private static LFNotificationManager SubscribeToNotificationManager(LFDatabase database)
        {
            var manager = database.GetNotificationManager();

            // connect to the notification manager
            try
            {
                manager.Connect();
            }
            catch (COMException e)
            {
                // This value is used in the error message only when the repository cannot report
                // its notification port.
                var notificationPort = 5051;

                try { notificationPort = database.GetNotificationPort(); }
                catch { }

                var notificationServiceError = unchecked((int)0x8004030CL);
                var generalFailure = unchecked((int)0x80004005L);

                // Only these two COM error codes are rethrown, wrapped as an
                // InvalidOperationException that names the port and the server.
                if (e.ErrorCode == notificationServiceError || e.ErrorCode == generalFailure)
                {
                    throw WER.NewInvalidOperationException(WFErr.NotificationPortProbablyFirewalled, e, notificationPort, database.ServerName);
                }
            }

            manager.SubscribeNotification(LFSubscriptionType.All,
                default(ILFEntry),
                LFNotificationSubscription.AllActivity |
                LFNotificationSubscription.AllLocks |
                LFNotificationSubscription.AllPublicationActivity |
                LFNotificationSubscription.UserConnect |
                LFNotificationSubscription.AutomationEvents |
                LFNotificationSubscription.ProcessLifecycleEvents,
                LFNotificationFlags.None);

            return manager;
        }

        /// <summary>
        /// Detects a database that was recreated. If the stored ASN is larger than the first
        /// activity returned by GetActivities(-1, 0), processing restarts from that activity.
        /// Example: stored 5000 and first activity 12 gives 12, which is also saved to the context.
        /// Any error is logged and the input ASN is returned unchanged.
        /// </summary>
        private long CheckForNewDatabase(LFDatabase database, long lastASN)
        {
            try
            {
                using (var stream = database.GetActivities(-1, 0))
                {
                    var empty = stream.Eof;

                    if (!empty)
                    {
                        using (var firstActivity = stream.Next)
                        {
                            if (lastASN > firstActivity.SequenceNumber)
                            {
                                WfLog.Log(String.Format(
                                    "Database reset detected for '{0}@{1}'. Last database sequence number was {2} and the last processed sequence number is {3}. Processing will begin at '{2}'.",
                                    database.DatabaseName, database.ServerName, firstActivity.SequenceNumber, lastASN));

                                lastASN = firstActivity.SequenceNumber;
                                context.UpdateLastSequenceNumber(lastASN);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WfLog.HandleException(e);
            }

            return lastASN;
        }

        /// <summary>
        /// Compares the stored ASN with the first activity returned by GetActivities(-1, lastASN).
        /// A larger number means activities were missed and are read in. A smaller number is
        /// treated as a reset. An equal number, or an empty stream, leaves the ASN as it is. Unlike
        /// CheckForNewDatabase, exceptions here propagate to the caller.
        /// </summary>
        private long CheckForMissedNotifications(LFDatabase database, long lastASN)
        {
            using (var stream = database.GetActivities(-1, lastASN))
            {
                {
                    var empty = stream.Eof;

                    if (!empty)
                    {
                        using (var firstActivity = stream.Next)
                        {
                            if (firstActivity != null && firstActivity.SequenceNumber > lastASN)
                            {
                                tracker.TrackMissedEvent();
                                lastASN = ReadMissedNotifications(database, lastASN, firstActivity.SequenceNumber);
                            }
                            else if (firstActivity != null && firstActivity.SequenceNumber < lastASN)
                            {
                                WfLog.Log(String.Format(
                                    "Database reset detected for '{0}@{1}'. Last database sequence number was {2} and the last processed sequence number is {3}. Processing will begin at '{2}'.",
                                    database.DatabaseName, database.ServerName, firstActivity.SequenceNumber, lastASN));

                                // On a reset the new starting point is saved and every queue is
                                // purged, so messages keyed to the old sequence numbers are not
                                // evaluated.
                                context.UpdateLastSequenceNumber(firstActivity.SequenceNumber);
                                this.MessageQueues.PurgeAll();

                                lastASN = firstActivity.SequenceNumber;
                            }
                        }
                    }
                }
            }

            return lastASN;
        }

        /// <summary>
        /// Guards against a connection that stays open but no longer delivers notifications. At
        /// most once per StallTimeout it asks the database whether an activity exists beyond
        /// lastASN.
        /// </summary>
        private void CheckForStalls(LFDatabase database, long lastASN)
        {
            // The connection to the Obnevio server can become stale and not send notifications.
            if (options.CheckForStalls && !StopRequested)
            {
                var timeSinceLastNotification = DateTime.UtcNow - tracker.LastActivity;

                // check for a stall if the stall timeout has passed since we last processed a notification
                if (timeSinceLastNotification > options.StallTimeout)
                {
                    // The activity time is reset before the query, so the next stall check waits
                    // another full StallTimeout even when this one finds nothing.
                    tracker.LastActivity = DateTime.UtcNow;

                    WfLog.Trace("Checking for stalled notifications");

                    // With no ASN baseline there is nothing to compare against, so the database
                    // query is skipped.
                    if (lastASN != -1)
                    {
                        using (var stream = database.GetActivities(-1, lastASN))
                        {
                            var empty = stream.Eof;
                            if (!empty)
                            {
                                using (var firstActivity = stream.Next)
                                {
                                    // if we find an activtiy after the last ASN, the connection is stale
                                    // otherwise the notifications are not stalled and we continue to wait for them
                                    if (firstActivity.SequenceNumber > lastASN)
                                    {
                                        tracker.Notifications.TotalStalledNotificationChecks++;
                                        WfLog.Trace("Notifications stalled, Last ASN = {0} Current ASN = {1}", lastASN, firstActivity.SequenceNumber);
                                        // Throwing ends the current connection. Run then logs the
                                        // error, sleeps and reconnects, and the catch-up steps on
                                        // the new connection pick up the activities that were not
                                        // notified.
                                        throw new COMException("No response received from the server. [780S]");
                                    }
                                }
                            }

                            WfLog.Trace("Notifications are not stalled");
                        }
                    }
                }
            }
        }

        private long RetrieveInitialASN(LFDatabase database)
        {
            return this.context.RetrieveInitialASN();
        }

        /// <summary>
        /// Reads activities from lastASN + 1 onward, queues each one and stores its number, and
        /// returns the last number queued. The loop stops early when a stop is requested, so the
        /// return value can be below the end of the stream.
        /// </summary>
        private long ReadMissedNotifications(LFDatabase database, long lastASN, long expectedASN)
        {
            using (var stream = database.GetActivities(lastASN + 1, -1))
            {
                while (!stream.Eof && !this.StopRequested)
                {
                    using (var activity = stream.Next)
                    {
                        if (activity != null)
                        {
                            InsertActivityIntoQueues(activity, context, MessageQueues, tracker, options);
                            context.UpdateLastSequenceNumber(activity.SequenceNumber);

                            // We are behind in notifications so track them in the retry queue.
                            // Others notifications will pick up notifications that we are behind on.
                            // Checking forward will allow us to meet back up if notifications where lost
                            // or put in out of order.
                            if (activity.SequenceNumber != lastASN + 1)
                            {
                                MissingNotificationFlags flags = MissingNotificationFlags.None;
                                if (activity.Type == LFActivityType.CreateEntry)
                                {
                                    flags = MissingNotificationFlags.FollowedByCreateEvent;
                                }

                                for (long i = lastASN + 1; i < activity.SequenceNumber; i++)
                                {
                                    try
                                    {
                                        tracker.Notifications.TotalMissedNotificationChecks++;
                                        this.context.MessageQueueMap.RetryQueue.Send(MissingNotification.CreateBody(i, flags), i.ToString());
                                    }
                                    catch (Exception e)
                                    {
                                        // A failed retry send is only traced, so the loop goes on
                                        // with the remaining numbers and the activity still counts
                                        // as processed.
                                        WfLog.Trace(e);
                                    }
                                }
                            }

                            lastASN = activity.SequenceNumber;
                            tracker.Notifications.LastEventProcessed = lastASN;
                            tracker.UpdateLastSequenceNumberCounter(lastASN);
                        }
                    }
                }
            }

            return lastASN;
        }

        /// <summary>
        /// Static, so error counts under keys such as "Run", "Start" and "Parent1" are shared by
        /// every NotificationThread and by every caller of InsertActivityIntoQueues.
        /// </summary>
        static ExceptionCache exceptionCache = new ExceptionCache();

        /// <summary>
        /// Turns one activity into evaluation messages. An activity whose user matches an exclusion
        /// filter, or whose kind is not handled, is skipped and nothing is queued. A failed send is
        /// logged through the throttle and not rethrown, so callers always treat the activity as
        /// processed.
        /// </summary>
        internal static void InsertActivityIntoQueues(LFActivity activity, RepositoryContext context, MessageQueueMap queues, SubscriberUsageTracker tracker,
            NotificationThreadOptions options)
        {
            var sequenceNumber = activity.SequenceNumber;
            var repository = context.Profile.Repository;
            var server = context.Profile.Server;
            var user = LFActivity.GetCachedUserName(activity);

            LFEntryType type;

            // check if we want to skip this notification and ignore it
            try
            {
                // A filter that throws is logged without an event and the activity is processed as
                // if it had not matched.
                if (options != null && options.UserExclusionFilters != null)
                {
                    foreach (var filter in options.UserExclusionFilters)
                    {
                        if (filter.MatchesFilter(user))
                        {
                            tracker.TrackFilteredEvent();
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WfLog.HandleExceptionNoEvent(e);
            }

            var startId = 0;

            // Hash sets drop duplicates, so a parent that is reached twice yields one message.
            var parentIds = new HashSet<int>();
            var parentPaths = new HashSet<string>();

            // All three evaluation kinds are enabled by default. The versioning branch is the only
            // one that narrows them.
            var evaluations = EvaluationTypes.StartingRules | EvaluationTypes.WaitConditions | EvaluationTypes.ParentConditions;

            var estimatedEvaluations = 0;

            if (activity.IsCopyEntry())
            {
                tracker.RecordEvent(CreationTriggers.EntryCopied);
                var copyEvent = (LFCopyEntryActivity)activity;
                startId = copyEvent.DestEntryID;
                type = copyEvent.EntryType;

                if (options.QueueParentConditionItems)
                {
                    parentPaths.Add(copyEvent.DestinationParentPath);

                    if (copyEvent.EntryType == LFEntryType.Folder || copyEvent.EntryType == LFEntryType.Shortcut)
                    {
                        parentIds.Add(copyEvent.DestEntryID);
                    }
                }
            }
            else if (activity.IsDeleteEntry())
            {
                tracker.RecordEvent(CreationTriggers.EntryDeleted);
                var deleteEvent = (LFDeleteEntryActivity)activity;
                startId = deleteEvent.EntryID;
                type = deleteEvent.EntryType;

                if (options.QueueParentConditionItems)
                {
                    parentPaths.Add(EntryInformation82.GetPath(deleteEvent.EntryPath));
                }
            }
            else if (activity.IsMoveEntry())
            {
                var copyEvent = (LFMoveEntryActivity)activity;
                startId = copyEvent.EntryID;
                type = copyEvent.EntryType;

                // For a rename only the destination parent path is added.
                if (options.QueueParentConditionItems)
                {
                    parentPaths.Add(copyEvent.DestinationParentPath);

                    if (!copyEvent.EntryWasRenamed)
                    {
                        parentPaths.Add(copyEvent.SourceParentPath);
                    }

                    // A moved folder or shortcut is also queued under its own id, so conditions
                    // that watch the item as a parent are evaluated too.
                    if (copyEvent.EntryType == LFEntryType.Folder || copyEvent.EntryType == LFEntryType.Shortcut)
                    {
                        parentIds.Add(copyEvent.EntryID);
                    }
                }

                if (copyEvent.EntryWasRenamed)
                {
                    tracker.RecordEvent(CreationTriggers.MetadataChanged);
                }
                else
                {
                    tracker.RecordEvent(CreationTriggers.EntryMoved);
                }
            }
            else if (activity.IsReleaseEntry())
            {
                var releaseEvent = (LFReleaseEntryActivity)activity;
                startId = releaseEvent.EntryID;
                type = releaseEvent.EntryType;

                if (options.QueueParentConditionItems)
                {
                    parentPaths.Add(EntryInformation82.GetPath(releaseEvent.EntryPath));

                    if (releaseEvent.EntryType == LFEntryType.Folder || releaseEvent.EntryType == LFEntryType.Shortcut)
                    {
                        parentIds.Add(releaseEvent.EntryID);
                    }
                }

                // A release that includes a create activity is recorded as a new entry, and any
                // other release as a metadata change.
                if (releaseEvent.HasActivity(LFActivityType.CreateEntry))
                {
                    tracker.RecordEvent(CreationTriggers.EntryCreated);
                }
                else
                {
                    tracker.RecordEvent(CreationTriggers.MetadataChanged);
                }
            }
            else if (activity.IsRestoreEntry())
            {
                tracker.RecordEvent(CreationTriggers.EntryRestored);
                var restoreEvent = (LFRestoreEntryActivity)activity;
                startId = restoreEvent.EntryID;
                type = restoreEvent.EntryType;

                if (options.QueueParentConditionItems)
                {
                    parentPaths.Add(EntryInformation82.GetPath(restoreEvent.EntryPath));
                }
            }
            else
            {
                switch (activity.Type)
                {
                    case LFActivityType.CreateAnnotation:
                        {
                            tracker.RecordEvent(CreationTriggers.AnnotationCreated);
                            var annotationEvent = (ILFEntryActivity)activity;
                            startId = annotationEvent.EntryId;
                            type = LFEntryType.None;

                            if (options.QueueParentConditionItems)
                            {
                                parentPaths.Add(EntryInformation82.GetPath(annotationEvent.EntryPath));
                            }
                            break;
                        }
                    // Template field value changes never produce messages.
                    case LFActivityType.SetTemplateFieldValue:
                        {
                            return;
                        }
                    case LFActivityType.Versioning:
                        {
                            var versionEvent = (LFVersioningActivity)activity;

                            // Only label-version actions go on. They are queued for wait and
                            // parent conditions but not for starting rules.
                            if (versionEvent.VersioningAction != LFVersioningActivityType.LabelVersion)
                            {
                                return;
                            }
                            evaluations = EvaluationTypes.WaitConditions | EvaluationTypes.ParentConditions;

                            if (options.QueueStartConditionItems && (evaluations & EvaluationTypes.StartingRules) == EvaluationTypes.StartingRules)
                            {
                                estimatedEvaluations--;
                            }
                            tracker.RecordEvent(CreationTriggers.MetadataChanged);
                            startId = versionEvent.EntryId;
                            type = LFEntryType.None;
                            break;
                        }
                    case LFActivityType.UserConnected:
                    case LFActivityType.UserDisconnected:
                    default:
                        {
                            // Other activties do not create tasks
                            return;
                        }
                }
            }

            // The estimate is one less than the number of parent messages. Example: a folder moved
            // between two different parents gives 2 paths plus 1 id, so 3 - 1 = 2. A document
            // deleted from one folder gives 1 - 1 = 0. When parent items are not queued, the value
            // set earlier is kept.
            if (options.QueueParentConditionItems && (evaluations & EvaluationTypes.ParentConditions) == EvaluationTypes.ParentConditions)
            {
                estimatedEvaluations = (parentPaths.Count + parentIds.Count) - 1;
            }

            //Keep a copy of the activity for all the evaluations
            var data = LFActivityData.Create(activity);

            // Activity data has been created, so add it to the context
            if (data != null)
            {
                // The activity data and the estimate are stored in the context only when a
                // snapshot could be created.
                context.SetActivityData(data, estimatedEvaluations);
            }

            // Keep a copy for each condition type
            if (options.QueueStartConditionItems &&
                (evaluations & EvaluationTypes.StartingRules) != EvaluationTypes.None)
            {
                using (var entryMessage = new System.Messaging.Message(
                    EvaluationItem.CreateMessageBody(sequenceNumber, repository, startId, type),
                    MessageQueueMap.Formatter))
                {
                    // The label is the entry id and sequence number, for example "42:1001".
                    entryMessage.Label = string.Format("{0}:{1}", startId, sequenceNumber);
                    // Send the entry onto the queue
                    try
                    {
                        queues.StartingRuleQueue.Send(entryMessage);
                        // Each successful send resets its key's error count, so logging starts
                        // again after a run of failures has ended.
                        exceptionCache.Reset("Start");
                    }
                    catch (Exception e)
                    {
                        if (exceptionCache.AddException("Start", e))
                        {
                            WfLog.HandleException(e);
                        }
                    }
                }
            }

            if (options.QueueWaitConditionItems &&
                (evaluations & EvaluationTypes.WaitConditions) != EvaluationTypes.None)
            {
                using (var entryMessage = new System.Messaging.Message(
                    EvaluationItem.CreateMessageBody(sequenceNumber, repository, startId, type),
                    MessageQueueMap.Formatter))
                {
                    entryMessage.Label = string.Format("{0}:{1}", startId, sequenceNumber);
                    // Send the entry onto the queue
                    try
                    {
                        queues.WaitConditionQueue.Send(entryMessage);
                        exceptionCache.Reset("Wait");
                    }
                    catch (Exception e)
                    {
                        if (exceptionCache.AddException("Wait", e))
                        {
                            WfLog.HandleException(e);
                        }
                    }
                }
            }

            // The counter runs across both parent loops, so the labels stay distinct within one
            // activity. Example: ids {7} and one path give "42:1001:1" and "42:1001:2".
            var i = 0;
            if (options.QueueParentConditionItems &&
                (evaluations & EvaluationTypes.ParentConditions) != EvaluationTypes.None)
            {
                foreach (var pId in parentIds)
                {
                    using (var parentMessage = new System.Messaging.Message(
                        EvaluationItem.CreateMessageBody(sequenceNumber, repository, startId, pId, type),
                        MessageQueueMap.Formatter))
                    {
                        parentMessage.Label = string.Format("{0}:{1}:{2}", startId, sequenceNumber, ++i);
                        // Send the entry onto the queue with the parent id as the key
                        try
                        {
                            queues.ParentWaitConditionQueue.Send(parentMessage);
                            exceptionCache.Reset("Parent1");
                        }
                        catch (Exception e)
                        {
                            if (exceptionCache.AddException("Parent1", e))
                            {
                                WfLog.HandleException(e);
                            }
                        }
                    }
                }

                foreach (var pPath in parentPaths)
                {
                    using (var parentMessage = new System.Messaging.Message(
                        EvaluationItem.CreateMessageBody(sequenceNumber, repository, startId, pPath, type),
                        MessageQueueMap.Formatter))
                    {
                        parentMessage.Label = string.Format("{0}:{1}:{2}", startId, sequenceNumber, ++i);
                        // Send the entry onto the queue with the parent path as the key
                        try
                        {
                            queues.ParentWaitConditionQueue.Send(parentMessage);
                            exceptionCache.Reset("Parent2");
                        }
                        catch (Exception e)
                        {
                            if (exceptionCache.AddException("Parent2", e))
                            {
                                WfLog.HandleException(e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing once the tracker is null. A null message marks the connection as healthy
        /// again.
        /// </summary>
        private void SetTrackerError(string error)
        {
            if (tracker != null)
            {
                tracker.Notifications.Error = error;
            }
        }

        private SubscriberUsageTracker tracker;
        private RepositoryContext context;
        private MessageQueueMap map;

        /// <summary>
        /// Initialized here so the thread has working options even when the constructor gets null.
        /// </summary>
        private NotificationThreadOptions options = new NotificationThreadOptions();
    }
}
