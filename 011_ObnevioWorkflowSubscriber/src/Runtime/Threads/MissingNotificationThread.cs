/*
 * Runs a retry thread that reads sequence numbers of missed notifications from a retry queue,
 * fetches the matching repository activity, and inserts it into the notification queues through
 * NotificationThread.InsertActivityIntoQueues. An activity not yet found is re-sent up to two more
 * times, first with SecondAttempt and then with FinalAttempt. Errors that ShouldRetryLater accepts
 * re-send the entry with the Retry flag. While an entry is handled, its body is stored as recovery
 * data under "Retry" and cleared afterwards. CheckRecoveredData sends any leftover body back to
 * the queue when Run starts.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using System;
using System.Diagnostics;
using System.Messaging;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    internal class MissingNotificationThread : ThreadBase
    {
        internal MissingNotificationThread(RepositoryContext context, MessageQueueMap map, SubscriberUsageTracker tracker)
        {
            this.context = context;
            IsBackground = true;
            Name = string.Format("{0} Notification Retry Thread", context.Profile.Repository);
            queue = map.CreateRetryQueue();
            messageQueueMap = map;
            this.tracker = tracker;
        }

        private Exception lastObnevioException = null;
        private string description = string.Empty;
        private WFMessageQueue queue;
        private MessageQueueMap messageQueueMap;
        private RepositoryContext context;
        private SubscriberUsageTracker tracker;

        /// <summary>
        /// Rebuilds the queue from the map when none exists or the current one reports Recreate.
        /// </summary>
        private WFMessageQueue RetryQueue
        {
            get
            {
                if (queue == null || queue.Recreate)
                {
                    if (queue != null)
                        queue.Dispose();
                    queue = messageQueueMap.CreateRetryQueue();
                }

                return queue;
            }
        }

        /// <summary>
        /// Logs an error only when its text differs, ignoring case, from the last one logged here.
        /// </summary>
        internal void NotifyOfObnevioConnectionException(Exception error)
        {
            if (lastObnevioException == null || !string.Equals(error.Message, lastObnevioException.Message, StringComparison.OrdinalIgnoreCase))
            {
                lastObnevioException = error;
                WfLog.HandleException(error);
            }
        }

        /// <summary>
        /// Each pass starts one receive if none is pending and waits at most 50 ms for it. A
        /// receive still pending after that is kept and checked on later passes, with a stop wait
        /// of up to 5 seconds between them. After a handled message, the loop tries the next one at
        /// once.
        /// </summary>
        protected override void Run(object state)
        {
            Exception lastException = null;
            CheckRecoveredData();
            var receiveNextImmediately = false;
            IAsyncResult receiveResult = null;
            while (!StopRequested)
            {
                try
                {
                    do
                    {
                        receiveNextImmediately = false;
                        if (receiveResult == null)
                        {
                            receiveResult = RetryQueue.BeginReceive();
                            WaitForOtherEvent(receiveResult.AsyncWaitHandle, TimeSpan.FromMilliseconds(50), false);
                        }

                        if (receiveResult.IsCompleted)
                        {
                            using (Message message = queue.EndReceive(receiveResult))
                            {
                                receiveResult = null;
                                receiveNextImmediately = true;
                                message.Formatter = MessageQueueMap.Formatter;
                                var missedNotification = new MissingNotification(message);
                                context.WriteRecoveryData("Retry", missedNotification.Body);

                                // Entries younger than five seconds are sent back unchanged and
                                // the batch ends, so they are looked at again after the 5-second
                                // wait.
                                if (missedNotification.Timestamp.AddSeconds(5) > DateTime.UtcNow)
                                {
                                    // event was just entered into queue
                                    context.ClearRecoveryData("Retry");
                                    RetryQueue.Send(message);
                                    break;
                                }

                                // if it returns False the notification is queued for another attempt
                                if (!ProcessMissedNotification(missedNotification) || missedNotification.HasFlag(MissingNotificationFlags.Retry))
                                {
                                    var retry = missedNotification.HasFlag(MissingNotificationFlags.Retry);
                                    var followedByCreateEvent = missedNotification.HasFlag(MissingNotificationFlags.FollowedByCreateEvent);
                                    var flags = MissingNotificationFlags.None;
                                    if (retry)
                                        flags = missedNotification.Flags;
                                    else if (followedByCreateEvent)
                                        flags = MissingNotificationFlags.FollowedByCreateEvent;

                                    bool requeue = true;
                                    if (!retry)
                                    {
                                        if (missedNotification.HasFlag(MissingNotificationFlags.FinalAttempt))
                                            requeue = false;
                                        else if (missedNotification.HasFlag(MissingNotificationFlags.SecondAttempt))
                                            flags |= MissingNotificationFlags.FinalAttempt;
                                        else
                                            flags |= MissingNotificationFlags.SecondAttempt;
                                    }

                                    if (requeue)
                                    {
                                        var body = MissingNotification.CreateBody(missedNotification.SequenceNumber, flags);
                                        RetryQueue.Send(body, missedNotification.SequenceNumber.ToString());
                                    }
                                }
                                // Cleared only after the entry is handled or re-sent, so if the
                                // process ends in between, the entry is left for
                                // CheckRecoveredData.
                                context.ClearRecoveryData("Retry");
                            }
                        }

                    } while (receiveNextImmediately && !StopRequested);

                    // On stop, the queue is closed before the final wait.
                    if (StopRequested)
                        queue.Close();
                    WaitForStopEvent(TimeSpan.FromSeconds(5), false);
                }
                catch (Exception error)
                {
                    // A failed receive or send discards the pending receive, so the next pass
                    // starts a fresh one; each distinct error text is logged once.
                    receiveResult = null;
                    if (lastException == null || !string.Equals(error.Message, lastException.Message, StringComparison.OrdinalIgnoreCase))
                    {
                        lastException = error;
                        WfLog.HandleException(error);
                        SetDescription(error.Message);
                    }
                }
            }

        }

        protected override void Dispose(bool disposing)
        {
            queue.Dispose();
            tracker = null;
            messageQueueMap = null;
            context = null;
            lastObnevioException = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Re-sends at high priority a body left in recovery data by an interrupted run, rebuilt
        /// with its flags and with DateTime.MinValue as the third argument, then clears the data. A
        /// failure is only logged, and the data stays for the next start.
        /// </summary>
        private void CheckRecoveredData()
        {
            try
            {
                var data = context.ReadRecoveryData("Retry");
                if (!string.IsNullOrEmpty(data))
                {
                    MissingNotification notification = new MissingNotification(data);
                    var body = MissingNotification.CreateBody(notification.SequenceNumber, notification.Flags, DateTime.MinValue);
                    using (Message message = new Message(body, MessageQueueMap.Formatter))
                    {
                        message.Label = notification.SequenceNumber.ToString();
                        message.Priority = MessagePriority.High;
                        RetryQueue.Send(message);
                    }
                    context.ClearRecoveryData("Retry");
                }
            }
            catch (Exception error)
            {
                WfLog.HandleException(error);
            }
        }

        /// <summary>
        /// Returns true when the entry is finished with: the activity was found and inserted, the
        /// final attempt was reached, the error was not retryable, or a temporary error occurred
        /// (flagged Retry for the caller). Returns false only when the activity is missing, or
        /// error code 1043 occurs, before the final attempt.
        /// </summary>
        private bool ProcessMissedNotification(MissingNotification notification)
        {
            try
            {
                // Retry is cleared first, so it ends up set only when this attempt hits a
                // temporary error.
                notification.SetFlag(MissingNotificationFlags.Retry, false);
                using (var connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(context.Profile.ToConnectionInfo(), context.LfsoVersion))
                {
                    // Asks for the activity range from the sequence number to itself, which is a
                    // single entry.
                    var activities = connection.Repository.GetActivities(notification.SequenceNumber, notification.SequenceNumber);
                    LFActivity activity = activities.Next;
                    if (activity != null)
                        NotificationThread.InsertActivityIntoQueues(activity, context, messageQueueMap, tracker, context.NotificationThread.Options);
                    else
                        return notification.HasFlag(MissingNotificationFlags.FinalAttempt);
                }
            }
            catch (COMException error)
            {
                if (Obnevio.Connection.LFSOException.IsLFSOException(error))
                {
                    var obnevioError = new Obnevio.Connection.LFSOException(error);
                    if (ConditionEvaluatorBase.ShouldRetryLater(obnevioError))
                    {
                        NotifyOfObnevioConnectionException(obnevioError);
                        notification.SetFlag(MissingNotificationFlags.Retry, true);
                    }
                    else if (obnevioError.ErrorCode == 1043)
                    {
                        return notification.HasFlag(MissingNotificationFlags.FinalAttempt);
                    }
                }
                WfLog.Trace(error);
            }
            catch (Exception error)
            {
                WfLog.Trace(error);
            }

            return true;
        }

        /// <summary>
        /// Keeps the last error text as this thread's description and traces the change.
        /// </summary>
        private void SetDescription(string value)
        {
            description = value;
            WfLog.TraceVerbose("{0}'s description is set to: {1}", Name, value); ;
        }
    }
}
