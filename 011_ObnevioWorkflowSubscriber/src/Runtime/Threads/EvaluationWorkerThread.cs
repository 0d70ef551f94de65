/*
 * Runs one worker that waits until its manager hands it an EvaluationItem through SetWork, then
 * performs the subclass's DoWork on that item against a connection built from the repository
 * profile. SetWork makes the state Busy, the end or failure of the work makes it Completed, and
 * the manager's CompleteWork returns it to Idle. The manager reads WorkerState to decide what to
 * do with the worker. A failing call is retried every 30 seconds until one succeeds or stop is
 * requested. Processing time, total time, errors and the last sequence number are recorded on a
 * usage tracker.
 */
using System;
using System.Threading;
using Obnevio.Connection;

namespace Obnevio.Workflow.Subscriber.Runtime.Threads
{
    internal abstract class EvaluationWorkerThread : ThreadBase
    {
        private EvaluationTypes types = EvaluationTypes.StartingRules;
        private EvaluationItem workItem;
        private EvaulationWorkerState workerState;
        private Exception error;

        private AutoResetEvent waitEvent = new AutoResetEvent(false);
        private SubscriberUsageTracker tracker = new SubscriberUsageTracker(true, null, null);
        private TimeSpan reconnectCooldown = TimeSpan.FromSeconds(30);

        private EvaluationManagerThread manager;
        private ConnectionProfile profile;
        private int threadId;
        private RepositoryContext context;
        private bool pendingDestruction = false;
        private DateTime destructionTime = DateTime.MaxValue;
        private bool connectionSuccessful;

        internal EvaluationWorkerThread(RepositoryContext context, EvaluationManagerThread manager, int threadId, EvaluationTypes types)
        {
            tracker.Repository = context.Profile.Repository;
            this.context = context;
            this.manager = manager;
            this.threadId = threadId;
            this.types = types;
            profile = context.Profile;
            Name = string.Format("{0} {1} Worker Thread {2}", profile.Repository, this.types, threadId);
            IsBackground = true;
            tracker.Evaluators.Evaluator = string.Format("{0} {1}", this.types, threadId);
        }

        public EvaluationTypes WorkerType => types;

        public bool PendingDestruction
        {
            get => pendingDestruction;
            set => pendingDestruction = value;
        }

        public DateTime DestructionTime
        {
            get => destructionTime;
            set => destructionTime = value;
        }

        /// <summary>
        /// A marked worker is removable only once it is not Busy and more than a minute has passed
        /// since it was marked or last given work, because SetWork moves the deadline.
        /// </summary>
        public bool IsReadyForDestruction => pendingDestruction && DateTime.UtcNow > destructionTime && workerState != EvaulationWorkerState.Busy;

        public EvaulationWorkerState WorkerState => workerState;

        public RepositoryContext Context => context;

        public ConnectionProfile Profile => profile;

        public Exception Error => error;

        public SubscriberUsageTracker Tracker => tracker;

        public int WorkerThreadId => threadId;

        internal bool ConnectionSuccessful
        {
            get => connectionSuccessful;
            set => connectionSuccessful = value;
        }

        /// <summary>
        /// Hands the finished item back and returns the worker to Idle, so the manager can give it
        /// new work in the same pass.
        /// </summary>
        internal EvaluationItem CompleteWork()
        {
            EvaluationItem returnValue = workItem;
            this.workItem = returnValue;
            workerState = EvaulationWorkerState.Idle;
            return returnValue;
        }

        /// <summary>
        /// The manager neither counts nor uses a worker in this state, and does not cancel its mark
        /// when the pool matches its target.
        /// </summary>
        internal void MarkForDestruction()
        {
            workerState = EvaulationWorkerState.PendingDestruction;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (tracker != null)
                tracker.Dispose();
            if (waitEvent != null)
                waitEvent.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subclass work for one item; any exception it throws makes the base retry the same item
        /// after the cooldown.
        /// </summary>
        protected abstract void DoWork(Obnevio.Connection.ConnectionInfo connectionInfo, EvaluationItem workItem);

        /// <summary>
        /// The deadline of a marked worker moves one minute past this call. The event is signalled
        /// last, so Run sees Busy when it wakes.
        /// </summary>
        protected internal void SetWork(EvaluationItem notification)
        {
            this.error = null;
            this.workItem = notification;
            this.workerState = EvaulationWorkerState.Busy;
            if (PendingDestruction)
                destructionTime = DateTime.UtcNow.AddMinutes(1);
            waitEvent.Set();
        }

        /// <summary>
        /// Each pass runs the item if Busy, tells the manager, then waits for the next signal.
        /// ProcessingTicks covers only the work, while TotalTicks also includes the wait that
        /// follows. An exception escaping here marks the worker Completed so the manager collects
        /// its item.
        /// </summary>
        protected override void Run(object state)
        {
            while (!StopRequested)
            {
                try
                {
                    tracker.Evaluators.Error = null;
                    DateTime beginning = DateTime.UtcNow;
                    if (WorkerState == EvaulationWorkerState.Busy)
                    {
                        error = null;
                        DoWork();
                        tracker.Evaluators.ProcessingTicks += (DateTime.UtcNow - beginning).Ticks;
                        manager.WakeUp();
                    }

                    WaitForOtherEvent(waitEvent);
                    tracker.Evaluators.TotalTicks += (DateTime.UtcNow - beginning).Ticks;
                }
                catch (Exception error)
                {
                    tracker.Evaluators.Error = error.Message;
                    this.error = error;
                    workerState = EvaulationWorkerState.Completed;
                }
            }
        }

        protected override void OnStop()
        {
            // Releases the wait so the thread rechecks StopRequested.
            waitEvent.Set();
        }

        /// <summary>
        /// connectionSuccessful is set before each call and cleared on failure, so
        /// CheckForTermination is on for the first call ever and for any call after a failure. Only
        /// a new error text is passed to the manager. The state becomes Completed on every exit,
        /// including when stop ends the retries without success.
        /// </summary>
        protected virtual void DoWork()
        {
            try
            {
                var connectionInfo = profile.ToConnectionInfo();
                Exception lastException = null;
                do
                {
                    bool wait = false;
                    try
                    {
                        connectionInfo.CheckForTermination = !connectionSuccessful;
                        ConnectionSuccessful = true;
                        DoWork(connectionInfo, workItem);
                        TrackSequenceNumber();
                    }
                    catch (Exception error)
                    {
                        wait = true;
                        ConnectionSuccessful = false;
                        if (lastException == null || !string.Equals(error.Message, lastException.Message, StringComparison.OrdinalIgnoreCase))
                        {
                            lastException = error;
                            manager.NotifyOfObnevioConnectionException(error);
                        }
                    }

                    if (wait)
                        Thread.Sleep(reconnectCooldown);
                } while (!connectionSuccessful && !StopRequested);
            }
            finally
            {
                workerState = EvaulationWorkerState.Completed;
            }
        }

        /// <summary>
        /// Records the sequence number only after a successful call; an error here goes to the
        /// diagnostic handler and does not fail the item.
        /// </summary>
        private void TrackSequenceNumber()
        {
            try
            {
                if (tracker != null && tracker.Evaluators != null && workItem != null)
                {
                    tracker.Evaluators.LastSequenceNumber = workItem.SequenceNumber;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.DiagnosticException(e);
            }
        }
    }
}
