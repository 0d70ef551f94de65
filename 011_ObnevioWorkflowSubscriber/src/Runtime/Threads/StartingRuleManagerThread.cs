/*
 * Runs the starting-rule worker threads and keeps a shared list of starting rules current. A timer
 * calls RefreshRules every 30 seconds. UpdateRules runs a RetrieveStartingRulesCommand with the
 * last modification time, swaps a new list into startingRules under a write lock, and then
 * advances ruleRefreshTime. The manager keeps its own snapshot in activeRules. BeforeWorkLoop
 * blocks until a first list exists, and BeforeWorkAssignment re-clones whenever ruleRefreshTime
 * has moved past localRuleRefreshTime. Each worker receives its own copy of activeRules together
 * with its notification.
 */
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Subscriber.Runtime.Commands;
using Obnevio.Workflow.Subscriber.Runtime.Evaluators;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Messaging;
using System.Threading;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// Thread for managing starting rule evaluation
    /// </summary>
    internal sealed class StartingRuleManagerThread : EvaluationManagerThread
    {
        /// <summary>
        /// The latest list from the server. It is null until the first successful load and is
        /// replaced, never modified, under the write lock.
        /// </summary>
        private List<ConditionStartingRule> startingRules;

        /// <summary>
        /// The manager's snapshot handed out to workers. It is refreshed only by cloning
        /// startingRules.
        /// </summary>
        private List<ConditionStartingRule> activeRules;

        private ReaderWriterLockSlim ruleLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Used as both the timer's first delay and its period.
        /// </summary>
        private TimeSpan ruleRefreshCooldown = TimeSpan.FromSeconds(30);
        private Timer ruleRefreshTimer;
        /// <summary>
        /// MinValue until the first update. It is passed to the command as the time after which
        /// changed rules are wanted.
        /// </summary>
        private DateTime ruleRefreshTime = DateTime.MinValue;
        /// <summary>
        /// Zero while idle and one while a refresh runs, so that timer callbacks and BeforeWorkLoop
        /// never run UpdateRules at the same time.
        /// </summary>
        int ruleLockRefreshFlag;

        /// <summary>
        /// The last logged refresh error, kept so that repeats with the same message are not logged
        /// again.
        /// </summary>
        private Exception lastRuleRefreshError;

        /// <summary>
        /// Creates a StartingRuleManager.
        /// </summary>
        internal StartingRuleManagerThread(RepositoryContext context, int numberOfThreads, MessageQueueMap messageQueueMap)
            : base(context, messageQueueMap.StartingRuleQueue, EvaluationTypes.StartingRules)
        {
            this.CreateThreads(numberOfThreads);
            this.ExpectedThreadCount = numberOfThreads;
        }

        /// <summary>
        /// Returns a shallow copy taken under the read lock, so callers can iterate it while
        /// UpdateRules swaps in a new list. Returns null before the first load.
        /// </summary>
        public List<ConditionStartingRule> CloneLatestStartingRules()
        {
            this.ruleLock.EnterReadLock();
            try
            {
                if (startingRules != null)
                {
                    return new List<ConditionStartingRule>(startingRules);
                }
                return null;
            }
            finally
            {
                this.ruleLock.ExitReadLock();
            }
        }

        protected override void BeforeWorkLoop()
        {
            if (ruleRefreshTimer == null)
            {
                // The timer is created once. Its first tick comes only after 30 seconds, so the
                // loop below loads rules directly.
                ruleRefreshTimer = new Timer(RefreshRules, this, ruleRefreshCooldown, ruleRefreshCooldown);
            }
            bool needToLoadRules = activeRules == null;
            Exception previousError = null;
            bool loggedWaiting = false;
            // If RefreshRules returns at once because a timer refresh is already running, the
            // clone can still be null. The loop then waits 5 seconds, stopping early on a stop
            // request, and tries again.
            while (needToLoadRules && !this.StopRequested)
            {
                try
                {
                    RefreshRules(this);
                    // The time is read before cloning. UpdateRules stores the list before it
                    // advances the time, so an update that lands in between leaves an older local
                    // time and a later re-clone, never a missed update.
                    localRuleRefreshTime = ruleRefreshTime;
                    activeRules = CloneLatestStartingRules();
                    needToLoadRules = activeRules == null;
                    if (needToLoadRules)
                    {
                        if (!loggedWaiting)
                        {
                            WfLog.Log("Waiting for rules to be loaded.");
                            loggedWaiting = true;
                        }
                        this.WaitForStopEvent(TimeSpan.FromSeconds(5), false);
                    }
                }
                catch (Exception error)
                {
                    // Errors are logged only when the message differs, ignoring case, from the
                    // previous one.
                    if (previousError == null || !string.Equals(error.Message, previousError.Message, StringComparison.OrdinalIgnoreCase))
                    {
                        previousError = error;
                        WfLog.HandleException(error);
                    }
                }
            }
        }

        protected override void BeforeWorkAssignment()
        {
            // The shared time is read once, so the comparison and the stored value cannot differ.
            DateTime latestRuleTime = ruleRefreshTime;
            if (localRuleRefreshTime < latestRuleTime)
            {
                activeRules = CloneLatestStartingRules();
                localRuleRefreshTime = latestRuleTime;
            }
        }

        protected override bool SetWork(EvaluationWorkerThread workerThread, EvaluationItem notification)
        {
            ((StartingRuleThread)workerThread).SetWork(notification, new List<ConditionStartingRule>(this.activeRules));
            return true;
        }

        /// <summary>
        /// Creates a specific EvaluationWorkerThread.
        /// </summary>
        protected override EvaluationWorkerThread CreateWorkerThread(RepositoryContext context, int threadId)
        {
            return new StartingRuleThread(context, this, threadId);
        }

        /// <summary>
        /// Clears the rules, stops the refresh timer and disposes the lock.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The timer is disposed before the lists and lock are released.
            if (this.ruleRefreshTimer != null)
            {
                this.ruleRefreshTimer.Dispose();
            }
            if (this.startingRules != null)
            {
                this.startingRules.Clear();
            }
            this.activeRules = null;
            this.ruleLock.Dispose();
            this.lastRuleRefreshError = null;
            base.Dispose(disposing);
        }

        DateTime localRuleRefreshTime;

        private static void RefreshRules(object state)
        {
            var thread = (StartingRuleManagerThread)state;
            // Only a caller that moves the flag from 0 to 1 refreshes. A refresh that arrives
            // while another is running is skipped, not queued.
            if (Interlocked.CompareExchange(ref thread.ruleLockRefreshFlag, 1, 0) == 0)
            {
                try
                {
                    UpdateRules(thread);
                }
                catch (Exception error)
                {
                    Exception previousError = thread.lastRuleRefreshError;
                    try
                    {
                        if (previousError == null || !string.Equals(error.Message, previousError.Message, StringComparison.OrdinalIgnoreCase))
                        {
                            thread.lastRuleRefreshError = error;
                            WfLog.HandleException(error);
                        }
                    }
                    catch
                    {
                        //ignore logging exception to avoid causing timer restart cycle
                    }
                }
                finally
                {
                    // Decrementing from 1 should give 0. Any other result is forced back to 0 so
                    // later refreshes are not blocked for good.
                    int result = Interlocked.Decrement(ref thread.ruleLockRefreshFlag);
                    if (result != 0)
                    {
                        //this should not happen, but reset the flag to make sure rule refreshing
                        //does not stop
                        thread.ruleLockRefreshFlag = 0;
                    }
                }
            }
        }

        private static void UpdateRules(StartingRuleManagerThread thread)
        {
            // A per-check id that ties together the trace lines of one update.
            Guid activityId = Guid.NewGuid();
            WfLog.Trace("Beginning rule update check. Last Refresh Time: {0}. Context Id = {1}", thread.ruleRefreshTime, activityId);

            RetrieveStartingRulesCommand cmd = new RetrieveStartingRulesCommand(thread.ruleRefreshTime);
            try
            {
                // The command is polled every 250 ms with at most 300 seconds allowed. The
                // do-while always waits at least once, and a stop request ends the polling early.
                DateTime timeout = DateTime.UtcNow.AddSeconds(300);
                IAsyncResult result = cmd.BeginExecute(null);
                do
                {
                    thread.WaitForStopEvent(TimeSpan.FromMilliseconds(250), false);
                    if (DateTime.UtcNow > timeout)
                    {
                        throw WER.NewInvalidOperationException(WFErr.StartingRuleUpdateQueryTimedOut);
                    }
                } while (!result.IsCompleted && !thread.StopRequested);
                WfLog.Trace("Rule update call finished, processing results. Context Id = {0}", activityId);

                // After a stop request the command may not have completed. With no error and
                // IsCompleted false, nothing is changed.
                if (cmd.Result.Error != null)
                {
                    //There was an error during the last command execution
                    var exception = cmd.Result.Error;
                    WfLog.Trace("Rule update call error {0}. Context Id = {1}.", exception.Message, activityId);
                    WfLog.Trace(exception);

                    //put a tag in to tell outside code to restart the subscriber.
                    exception.Data["ServerError"] = true;
                    throw exception;
                }
                else if (cmd.Result.IsCompleted)
                {
                    // False means no rules changed since ruleRefreshTime, so the current list
                    // stays.
                    if (cmd.RetrievedNewRules)
                    {

                        // Only the list reference is swapped under the write lock, so a reader
                        // cloning it sees either the whole old list or the whole new one.
                        thread.ruleLock.EnterWriteLock();
                        List<ConditionStartingRule> oldRules = null;
                        try
                        {
                            oldRules = thread.startingRules;
                            thread.startingRules = cmd.StartingRules;
                            // oldRules is null before the first load.
                            WfLog.Log(string.Format("Updated starting rules. # of old rules {0}, # of new rules {1}", oldRules == null ? 0 : oldRules.Count, cmd.StartingRules.Count));
                        }
                        finally
                        {
                            thread.ruleLock.ExitWriteLock();
                        }
                    }
                    else
                    {
                        try
                        {
                            //notify tracker of rule refresh to measure update usage
                            WfLog.Trace("End rule update check - no update necessary. Last Refresh Time: {0}. Context Id = {1}", thread.ruleRefreshTime, activityId);

                            RepositoryContext context = thread.Context;
                            if (context != null && context.NotificationThread != null && context.NotificationThread.Tracker != null)
                            {
                                context.NotificationThread.Tracker.NotifyOfRuleUpdate();
                            }
                        }
                        catch
                        {
                            //ignore
                        }
                    }
                    // Advanced in both branches. The new time is the next request's starting point
                    // and is what makes BeforeWorkAssignment re-clone.
                    thread.ruleRefreshTime = cmd.LastRulesModifiedUTC;
                }
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Dispose();
                }
            }
        }
    }
}
