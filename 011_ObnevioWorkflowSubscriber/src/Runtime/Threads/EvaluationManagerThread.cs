/*
 * Runs a manager thread that reads messages from a message queue, wraps each one as a loaded
 * EvaluationItem in an in-memory pending list, and hands items to a pool of worker threads through
 * the subclass's SetWork. Messages come in two ways: through the queue's ReceiveCompleted event,
 * or by the Run loop polling its own outstanding receives. Both paths share openRequests and
 * requestInProgress under openRequestsLock, and whichever side removes a receive's key first takes
 * its message. Each Run pass collects finished workers, assigns work, then grows or shrinks the
 * pool toward ExpectedThreadCount. Unfinished items go back to the queue with an attempt count
 * kept in AppSpecific.
 */
using Obnevio.Connection.Lfso;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Messaging;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    /// <summary>
    /// Subclasses supply the worker type through CreateWorkerThread and decide in SetWork whether a
    /// worker accepts an item. The two virtual hooks run before each work loop and before each
    /// assignment round.
    /// </summary>
    internal abstract class EvaluationManagerThread : ThreadBase
    {
        internal EvaluationManagerThread(RepositoryContext context, MessageQueue queue, EvaluationTypes types)
        {
            this.context = context;
            this.evaluationTypes = types;
            IsBackground = true;
            Name = string.Format("{0} {1} Manager Thread", context.Profile.Repository, types);
            this.queue = queue;
            // RequeueItem counts attempts only while this read filter is on, because the count
            // lives in AppSpecific.
            this.queue.MessageReadPropertyFilter.AppSpecific = true;
            // Receives started with BeginReceive and no callback complete through this event, so
            // HandleMessageArrived runs outside the Run loop; this is why the dictionary and flag
            // below are guarded by a lock.
            this.queue.ReceiveCompleted += HandleMessageArrived;
        }

        private EvaluationTypes evaluationTypes = EvaluationTypes.StartingRules;
        private string description = string.Empty;
        private Exception lastObnevioException = null;
        private List<EvaluationWorkerThread> workerThreads = new List<EvaluationWorkerThread>();
        private AutoResetEvent wakeUpEvent = new AutoResetEvent(false);
        private MessageQueue queue;
        private bool requestInProgress = false;
        private ConcurrentQueue<EvaluationItem> pendingWork = new ConcurrentQueue<EvaluationItem>();
        /// <summary>
        /// Outstanding receives keyed by the GUID string passed as their async state, so the event
        /// handler and the polling loop can tell which side claimed each one.
        /// </summary>
        private Dictionary<string, IAsyncResult> openRequests = new Dictionary<string, IAsyncResult>();
        private RepositoryContext context;
        /// <summary>
        /// Null keeps the pool at its size at the start of each pass; a value makes
        /// PerformThreadOperations create or mark workers until the count matches.
        /// </summary>
        private int? expectedThreadCount = null;
        private int lastThreadId = 0;

        protected object openRequestsLock = new object();

        internal int? ExpectedThreadCount
        {
            get => expectedThreadCount;
            set => expectedThreadCount = value;
        }

        protected MessageQueue Queue => queue;

        protected RepositoryContext Context => context;

        /// <summary>
        /// Logs an error only when its message differs, ignoring case, from the last one logged
        /// here. The same connection failure reported by many workers therefore appears once, until
        /// a different error occurs.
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
        /// Ends the Run loop's wait of up to 500 ms early; workers call it when they finish, so
        /// their completion is collected without delay.
        /// </summary>
        internal void WakeUp()
        {
            if (!IsDisposed)
                wakeUpEvent.Set();
        }

        protected virtual void BeforeWorkLoop()
        {
        }

        /// <summary>
        /// Called on every pass that has at least one available worker, just before items are
        /// handed out, even when there is nothing to hand out.
        /// </summary>
        protected virtual void BeforeWorkAssignment()
        {
        }

        /// <summary>
        /// Returns true when the worker took the item. On false, the item goes back to pendingWork
        /// unless it is already marked Processed, in which case it is dropped.
        /// </summary>
        protected abstract bool SetWork(EvaluationWorkerThread workerThread, EvaluationItem notification);

        protected override void OnStop()
        {
            if (queue != null)
                queue.ReceiveCompleted -= HandleMessageArrived;
            base.OnStop();
        }

        /// <summary>
        /// The outer loop restarts the inner loop after any exception and drains pendingWork back
        /// to the queue after each exit; only StopRequested ends it.
        /// </summary>
        protected override void Run(object state)
        {
            Exception lastException = null;
            while (!StopRequested)
            {
                try
                {
                    BeforeWorkLoop();
                    while (!StopRequested)
                    {
                        // With no target, this is the count before this pass's removals, so a
                        // worker removed below is replaced by a new one; e.g. 4 workers with 1
                        // ready for removal leaves 3, which is below 4, so 1 is created.
                        int threadCount = expectedThreadCount.HasValue ? expectedThreadCount.GetValueOrDefault() : workerThreads.Count;
                        int busyThreadCount = 0;
                        var threadsThatCanStillWork = new List<EvaluationWorkerThread>();
                        var threadsToRemove = new List<EvaluationWorkerThread>();
                        foreach (EvaluationWorkerThread thread in workerThreads)
                        {
                            // A finished worker is collected first, which sets it Idle, so it can
                            // take new work in this same pass. Workers in any other state, such as
                            // PendingDestruction, are neither counted nor used.
                            if (thread.WorkerState == EvaulationWorkerState.Completed)
                            {
                                CompleteWorker(thread);
                                threadsThatCanStillWork.Add(thread);
                            }
                            else if (thread.WorkerState == EvaulationWorkerState.Idle)
                            {
                                // An idle worker whose destruction mark and deadline have both
                                // passed is removed instead of reused.
                                if (!thread.IsReadyForDestruction)
                                    threadsThatCanStillWork.Add(thread);
                                else
                                    threadsToRemove.Add(thread);
                            }
                            else if (thread.WorkerState == EvaulationWorkerState.Busy)
                                busyThreadCount++;
                        }

                        var isMessageAssigned = false;
                        if (threadsThatCanStillWork.Count > 0)
                        {
                            // Set pending work
                            List<EvaluationItem> itemsToAssign = new List<EvaluationItem>();
                            // Items already in memory come before reading the queue, and at most
                            // one item is taken per available worker; e.g. three free workers and
                            // five pending items leave two pending.
                            if (pendingWork.Count > 0)
                            {
                                for (int i = 0; i < threadsThatCanStillWork.Count && pendingWork.Count > 0; i++)
                                {
                                    if (pendingWork.TryDequeue(out var item))
                                        itemsToAssign.Add(item);
                                }
                            }
                            else
                            {
                                if (!requestInProgress)
                                {
                                    lock (openRequestsLock)
                                    {
                                        // The receive is recorded while the lock is held, so
                                        // HandleMessageArrived cannot see its completion before
                                        // the key is in openRequests.
                                        var asyncResult = queue.BeginReceive(MessageQueue.InfiniteTimeout, Guid.NewGuid().ToString());
                                        openRequests[asyncResult.AsyncState as string] = asyncResult;
                                        requestInProgress = true;
                                    }
                                }
                                else if (requestInProgress)
                                {
                                    // Polls over a snapshot, since the event handler may change
                                    // the dictionary in the meantime.
                                    List<KeyValuePair<string, IAsyncResult>> array;
                                    lock (openRequestsLock)
                                        array = new List<KeyValuePair<string, IAsyncResult>>(openRequests);

                                    foreach (var pair in array)
                                    {
                                        if (pair.Value.IsCompleted)
                                        {
                                            lock (openRequestsLock)
                                            {
                                                // Only the side whose Remove succeeds takes the
                                                // message, so this loop and the event handler do not
                                                // both wrap the same receive.
                                                if (openRequests.Remove(pair.Key))
                                                {
                                                    Message message = queue.EndReceive(pair.Value);
                                                    EvaluationItem item = new EvaluationItem(message);
                                                    item.Load();
                                                    // Items read here are only queued; they are handed
                                                    // out on a later pass, because itemsToAssign is
                                                    // already empty for this one.
                                                    pendingWork.Enqueue(item);
                                                }
                                            }
                                        }
                                    }

                                    lock (openRequestsLock)
                                        requestInProgress = openRequests.Count > 0;
                                }
                            }

                            // A worker is used up only when SetWork accepts, so a refused item is
                            // followed by the next item on the same worker. E.g. items A, B, C and
                            // workers W1, W2, W3 with B refused: A goes to W1, B goes back to
                            // pendingWork, C goes to W2, and W3 stays free.
                            var threadIndex = 0;
                            BeforeWorkAssignment();
                            var itemIndex = 0;
                            for (itemIndex = 0; threadIndex < threadsThatCanStillWork.Count && itemIndex < itemsToAssign.Count; itemIndex++)
                            {
                                EvaluationItem evaluationItem = itemsToAssign[itemIndex];
                                EvaluationWorkerThread thread = threadsThatCanStillWork[threadIndex];
                                if (SetWork(thread, evaluationItem))
                                {
                                    busyThreadCount++;
                                    isMessageAssigned = true;
                                    threadIndex++;
                                }
                                else if (!evaluationItem.Processed)
                                    pendingWork.Enqueue(evaluationItem);
                            }

                            for (int i = itemIndex; i < itemsToAssign.Count; i++)
                                pendingWork.Enqueue(itemsToAssign[i]);
                        }

                        // modify worker threads to match expected thread count
                        PerformThreadOperations(threadCount, threadsToRemove);

                        threadsThatCanStillWork = null;
                        threadsToRemove = null;

                        // Sleeps only when nothing was assigned, so a pass that placed work runs
                        // again at once to fill the remaining workers or collect results.
                        if (!isMessageAssigned)
                            wakeUpEvent.WaitOne(500, false);
                    }
                }
                catch (Exception error)
                {
                    // A failure that repeats with the same message text is logged and stored as
                    // the description only once, not on every restart.
                    if (lastException == null || !string.Equals(error.Message, lastException.Message, StringComparison.OrdinalIgnoreCase))
                    {
                        lastException = error;
                        WfLog.HandleException(error);
                        SetDescription(error.Message);
                    }
                }

                // After the loop ends, by stop or error, anything still in memory is sent back to
                // the queue at high priority so it is not lost; an item leaves memory once sent.
                try
                {
                    // Requeue work in modified priority
                    while (pendingWork.TryPeek(out var item))
                    {
                        // High priority lets a sent-back item come before ordinary queued messages
                        // when it is read again.
                        item.Message.Priority = MessagePriority.High;
                        RequeueItem(item);
                        // If the send throws, the catch ends this drain and the item stays at the
                        // head of pendingWork for the next one.
                        pendingWork.TryDequeue(out item);
                    }
                }
                catch (Exception error)
                {
                    WfLog.HandleException(error);
                }
            }
        }

        /// <summary>
        /// Workers already ready for destruction are removed before the count comparison, so they
        /// count as gone. E.g. target 3 with 5 workers, 1 of them already marked: removalCount 2
        /// drops to 1 for the marked one, then one more unmarked worker from the end of the list
        /// gets a one-minute deadline.
        /// </summary>
        private void PerformThreadOperations(int expectedThreadCount, List<EvaluationWorkerThread> threadsToRemove)
        {
            // Destroy the indirectly marked threads
            foreach (var thread in threadsToRemove)
            {
                if (workerThreads.Remove(thread))
                    ThreadPool.QueueUserWorkItem(StopThread, thread);
            }

            // Destroy/create the expected threads
            if (expectedThreadCount > workerThreads.Count)
            {
                int number = expectedThreadCount - workerThreads.Count;
                CreateThreads(number);
            }
            else if (expectedThreadCount == workerThreads.Count)
            {
                foreach (EvaluationWorkerThread worker in workerThreads)
                {
                    // When the pool already matches the target, earlier marks are cancelled on
                    // workers that have not been moved into the PendingDestruction state.
                    if (worker.PendingDestruction && worker.WorkerState != EvaulationWorkerState.PendingDestruction)
                    {
                        worker.PendingDestruction = false;
                        worker.DestructionTime = DateTime.MaxValue;
                    }
                }
            }
            else if (expectedThreadCount < workerThreads.Count)
            {
                int removalCount = workerThreads.Count - expectedThreadCount;
                foreach (EvaluationWorkerThread worker in workerThreads)
                {
                    if (worker.PendingDestruction)
                    {
                        removalCount--;
                        if (removalCount == 0)
                            break;
                    }
                }

                if (removalCount > 0)
                {
                    // select workers to destroy
                    for (var i = workerThreads.Count - 1; i >= 0; i--)
                    {
                        var thread = workerThreads[i];
                        if (!thread.PendingDestruction)
                        {
                            thread.PendingDestruction = true;
                            thread.DestructionTime = DateTime.UtcNow.AddMinutes(1);
                            removalCount--;
                            if (removalCount == 0)
                                break;
                        }
                    }
                }
            }
        }

        private void StopThread(object state)
        {
            try
            {
                ((EvaluationWorkerThread)state).Dispose();
            }
            catch (Exception error)
            {
                WfLog.Trace(error);
            }
        }

        protected void CreateThreads(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var thread = CreateWorkerThread(context, ++lastThreadId);
                thread.Start();
                workerThreads.Add(thread);
            }
        }

        protected abstract EvaluationWorkerThread CreateWorkerThread(RepositoryContext context, int threadId);

        /// <summary>
        /// By default, an item the worker did not mark Processed is sent back to the message queue
        /// and its attempt is counted; CompleteWorker disposes the item afterwards either way.
        /// </summary>
        protected virtual void ProcessCompletedItem(EvaluationWorkerThread workerThread, EvaluationItem workItem)
        {
            if (workItem != null && !workItem.Processed)
                RequeueItem(workItem);
        }

        /// <summary>
        /// Forgetting outstanding receives means a late completion finds no key and enqueues
        /// nothing. Every worker is then disposed on this thread before the base dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lastObnevioException = null;
            if (wakeUpEvent != null)
            {
                wakeUpEvent.Dispose();
                wakeUpEvent = null;
            }

            lock (openRequestsLock)
                openRequests.Clear();

            context = null;
            foreach (EvaluationWorkerThread evaluationWorker in workerThreads)
            {
                evaluationWorker.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Under the lock, claims the receive by its GUID key; a receive already claimed by Run's
        /// polling adds nothing. It keeps reading ahead while fewer than 5 items are buffered.
        /// Otherwise it clears requestInProgress, so Run starts the next receive once pendingWork
        /// is empty.
        /// </summary>
        private void HandleMessageArrived(object sender, ReceiveCompletedEventArgs e)
        {
            try
            {
                lock (openRequestsLock)
                {
                    var asyncId = e.AsyncResult.AsyncState.ToString();
                    if (openRequests.Remove(asyncId))
                    {
                        EvaluationItem item = new EvaluationItem(e.Message);
                        item.Load();
                        pendingWork.Enqueue(item);
                    }

                    if (pendingWork.Count < 5 && queue.CanRead)
                    {
                        var asyncResult = queue.BeginReceive(MessageQueue.InfiniteTimeout, Guid.NewGuid().ToString());
                        openRequests[asyncResult.AsyncState as string] = asyncResult;
                        requestInProgress = true;
                    }
                    else
                        requestInProgress = false;
                }
            }
            catch (Exception error)
            {
                if (!IsDisposed)
                    WfLog.HandleException(error);
            }

            // Wakes Run even after an error, so Run can assign what was queued or start a new
            // receive.
            WakeUp();
        }

        /// <summary>
        /// Takes the item back from the worker, which resets the worker to Idle, then lets
        /// ProcessCompletedItem handle it before disposing it. That order matters because the
        /// requeue sends the item's message.
        /// </summary>
        private void CompleteWorker(EvaluationWorkerThread workerThread)
        {
            EvaluationItem workItem = workerThread.CompleteWork();

            ProcessCompletedItem(workerThread, workItem);
            if (workItem != null)
                workItem.Dispose();
        }

        /// <summary>
        /// AppSpecific counts attempts: each send-back adds one, and once the count passes 50 the
        /// message is not sent. E.g. a message read with AppSpecific 50 becomes 51 and is dropped;
        /// with the read filter off, or if the increment throws, the count stays 0 and the message
        /// is always sent.
        /// </summary>
        private void RequeueItem(EvaluationItem item)
        {
            int currentAttemptCount = 0;
            try
            {
                if (queue.MessageReadPropertyFilter.AppSpecific)
                {
                    var message = item.Message;
                    message.AppSpecific = ++(message.AppSpecific);
                    currentAttemptCount = message.AppSpecific;
                }
            }
            catch (Exception error)
            {
                WfLog.Trace(error);
            }

            if (currentAttemptCount <= 50)
                queue.Send(item.Message);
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
