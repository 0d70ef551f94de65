/*
 * Manager and worker threads for wait-condition evaluation. Before its loop, the manager resends
 * recovered wait-condition data to the parent wait-condition queue at very high priority. Each of
 * its workers reads one notification at a time. A worker writes the message body as recovery data
 * under its thread id before processing and clears it afterwards. DoWork asks the server for the
 * entry's wait conditions, and only when some exist does it open a connection, rebuild the
 * activity from stored data and run WaitConditionEvaluator2.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Subscriber.Runtime.Commands;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using System;
using System.Messaging;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// Thread for managing wait condition evaluation
    /// </summary>
    internal class WaitConditionManagerThread2 : EvaluationManagerThread
    {
        /// <summary>
        /// Creates a WaitConditionManager.
        /// </summary>
        internal WaitConditionManagerThread2(RepositoryContext context, int numberOfThreads, MessageQueueMap messageQueueMap)
            : base(context, messageQueueMap.WaitConditionQueue, EvaluationTypes.WaitConditions)
        {
            this.CreateThreads(numberOfThreads);
            this.ExpectedThreadCount = numberOfThreads;
        }

        protected override bool SetWork(EvaluationWorkerThread workerThread, EvaluationItem notification)
        {
            ((WaitConditionThread)workerThread).SetWork(notification);
            return true;
        }

        /// <summary>
        /// Creates a specific EvaluationWorkerThread.
        /// </summary>
        protected override EvaluationWorkerThread CreateWorkerThread(RepositoryContext context, int threadId)
        {
            var w = new WaitConditionThread(context, this, threadId);
            // Each worker created here is limited to one notification per read.
            w.ReadMultipleNotifications = false;
            return w;
        }

        protected override void BeforeWorkLoop()
        {
            try
            {
                // Any failure while resending is logged and startup continues with the base loop.
                foreach (var item in Context.EnumerateRecoverData("WaitCondition"))
                {
                    using (var m = new Message(item))
                    {
                        // The label marks the message as recovered, and MSMQ delivers
                        // higher-priority messages ahead of normal ones.
                        m.Label = "Recovered";
                        m.Priority = MessagePriority.VeryHigh;
                        Context.MessageQueueMap.ParentWaitConditionQueue.Send(m);
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleException(ex);
            }

            base.BeforeWorkLoop();
        }
    }

    internal class WaitConditionThread : EvaluationWorkerThread
    {
        internal WaitConditionThread(RepositoryContext context, EvaluationManagerThread manager, int threadId)
            : base(context, manager, threadId, EvaluationTypes.WaitConditions)
        {
        }

        public bool ReadMultipleNotifications
        {
            get { return readMultipleNotifications; }
            set { readMultipleNotifications = value; }
        }
        private bool readMultipleNotifications = false;

        /// <summary>
        /// Set to the evaluator's result, or to the item's own sequence number when no conditions
        /// exist. It is left unchanged when the server reported an error.
        /// </summary>
        public long LastSequenceNumber { get; set; }

        protected override void DoWork(Obnevio.Connection.ConnectionInfo connectionInfo, EvaluationItem workItem)
        {
            // Written before any work, so an interruption leaves the body available as recovery
            // data.
            Context.WriteRecoveryData(string.Format("WaitCondition_{0}", this.WorkerThreadId), workItem.Message.Body as string);
            try
            {
                LFActivityData activityData = Context.GetActivityData(workItem.SequenceNumber);

                using (RetrieveWaitConditionsCommand cmd = new RetrieveWaitConditionsCommand(
                    ObnevioSubscriber82.Instance.SubscriberName,
                    workItem.Repository,
                    workItem.EntryId,
                    false))
                {
                    cmd.QueueCommandForExecute = false;
                    cmd.Execute();

                    if (cmd.Conditions.Count > 0)
                    {
                        // Cleared before opening, so it stays false if OpenConnection throws.
                        this.ConnectionSuccessful = false;
                        using (var connection = LFConnection.OpenConnection(connectionInfo, Context.LfsoVersion))
                        {
                            this.ConnectionSuccessful = true;
                            // Setting the activity here lets the evaluator's Run skip its own
                            // repository read.
                            workItem.Activity = connection.Repository.GetActivityFromData(activityData);
                            try
                            {
                                WaitConditionEvaluator2 evaluator = new WaitConditionEvaluator2(
                                    connection,
                                    this.Profile,
                                    workItem,
                                    this.Tracker,
                                    cmd.Conditions);

                                evaluator.ActivityData = activityData;
                                evaluator.PrimarySequenceNumber = workItem.SequenceNumber;
                                evaluator.RepositoryGuid = this.Context.RepositoryGuid;
                                evaluator.TraceConditions = this.Context.TraceConditions;
                                this.LastSequenceNumber = evaluator.Run();
                            }
                            finally
                            {
                                //we have to dispose the activity because we created it
                                if (workItem.Activity != null)
                                {
                                    // The evaluator disposes only its entry event, so the activity
                                    // created here is disposed here.
                                    workItem.Activity.Dispose();
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty list plus an error leaves the item unprocessed for retry. An
                        // empty list without an error finishes the item with no actions.
                        if (cmd.Result != null && cmd.Result.Error != null)
                        {
                            //there was an error during the command execution
                            //typically indicates a LFSO error occured, might be something wrong on server
                            //so try again
                            workItem.Processed = false;
                        }
                        else
                        {
                            //the wait conditions for this workflow were not found
                            //dont process any actions
                            workItem.Processed = true;
                            this.LastSequenceNumber = workItem.SequenceNumber;
                        }
                    }
                }
            }
            finally
            {
                // Cleared in finally, so recovery data is removed even when processing throws.
                Context.ClearRecoveryData(string.Format("WaitCondition_{0}", this.WorkerThreadId));
            }
        }
    }
}
