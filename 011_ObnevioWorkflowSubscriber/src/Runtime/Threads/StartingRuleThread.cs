/*
 * A worker thread that evaluates one notification against the starting rules the manager hands it.
 * DoWork opens a repository connection, builds a StartingRuleEvaluator from the activity data,
 * rules and tracker, and runs it. If it fails with LFSO error code 1043, the sequence number is
 * sent to a retry queue as a MissingNotification instead of the error being rethrown. Other errors
 * propagate to the base thread.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// Thread for evaluating started entry notifications against workflow conditions.
    /// </summary>
    internal sealed class StartingRuleThread : EvaluationWorkerThread
    {
        /// <summary>
        /// Created on the first 1043 error, recreated when its Recreate flag is set, and closed and
        /// released in OnStop.
        /// </summary>
        private WFMessageQueue retryQueue;
        private List<ConditionStartingRule> startingRules = new List<ConditionStartingRule>();

        internal StartingRuleThread(RepositoryContext context, EvaluationManagerThread manager, int threadId)
            : base(context, manager, threadId, EvaluationTypes.StartingRules)
        {
        }

        /// <summary>
        /// Sets the work assignment.  This method does not block and is called by the processing thread.
        /// </summary>
        internal void SetWork(EvaluationItem notification, List<ConditionStartingRule> startingRules)
        {
            // The rules are stored first so the list belonging to this notification is in place
            // when the notification is handed on.
            this.startingRules = startingRules;
            this.SetWork(notification);
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (retryQueue != null)
            {
                retryQueue.Close();
                retryQueue.Dispose();
                retryQueue = null;
            }
        }
        protected override void DoWork(ConnectionInfo connectionInfo, EvaluationItem workItem)
        {
            try
            {
                using (LFConnection connection = LFConnection.OpenConnection(connectionInfo, Context.LfsoVersion))
                {
                    LFActivityData activityData = this.Context.GetActivityData(workItem.SequenceNumber);

                    StartingRuleEvaluator evaluator = new StartingRuleEvaluator(
                        connection,
                        this.Profile,
                        workItem,
                        startingRules,
                        this.Tracker);

                    evaluator.ActivityData = activityData;
                    evaluator.RepositoryGuid = this.Context.RepositoryGuid;
                    evaluator.TraceConditions = this.Context.TraceConditions;
                    evaluator.Run();
                }
            }
            catch (Exception e)
            {
                bool throwException = true;
                if (e is LFSOException || LFSOException.IsLFSOException(e))
                {
                    // Normalises the error, either reusing an existing LFSOException or wrapping
                    // the recognised COM error.
                    LFSOException lfsoE = e as LFSOException ?? new LFSOException(e);
                    if (lfsoE.ErrorCode == 1043)
                    {
                        try
                        {
                            // Cleared before sending, so a failure to queue the retry is only
                            // traced and the original error is not rethrown.
                            throwException = false;
                            object body = MissingNotification.CreateBody(workItem.SequenceNumber, MissingNotificationFlags.None, null);
                            if (this.retryQueue == null || this.retryQueue.Recreate)
                            {
                                if (this.retryQueue != null)
                                {
                                    this.retryQueue.Dispose();
                                }
                                this.retryQueue = Context.MessageQueueMap.CreateRetryQueue();
                            }
                            // The message label is the sequence number as text.
                            this.retryQueue.Send(body, workItem.SequenceNumber.ToString());

                        }
                        catch (Exception ex)
                        {
                            WfLog.Trace(ex);
                        }
                    }
                }

                if (throwException)
                {
                    // A bare rethrow keeps the original stack trace.
                    throw;
                }
            }
        }
    }
}
