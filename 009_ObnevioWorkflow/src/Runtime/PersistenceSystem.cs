/*
 * Runs a background subsystem thread that waits until the database is reachable, starts every
 * persisted workflow runtime, then repeatedly fires expired workflow timers and retries pending
 * completion handlers. DoWork dispatches on the context's WorkLoopState: WaitingForDB leads to
 * WaitingForInitialLoad, the initial load runs through ProcessingInitialLoadItems to
 * WaitingForTimerStart, timer batches run through ProcessingTimerItems, and the thread then
 * settles in Idle. In Idle, completion retries and timer reloads each run once their Interval has
 * elapsed. The per-thread context carries the state, the work lists, progress and statistics from
 * one call to the next. Completion retries run on a thread-pool thread, and
 * LastCompletionThreadRunning stops a new batch being queued while one is still running.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Diagnostics;
using Obnevio.Workflow.ComponentModel.DataContracts;
namespace Obnevio.Workflow.Runtime
{
    [Subsystem(KnownSubsystemType.Startup)]
    [System.ComponentModel.DisplayName("Workflow instance persistence and timers")]
    public sealed class PersistenceSystem : ThreadedWorkflowSubsystem< PersistenceSystem.PersistenceSystemOptions, PersistenceSystem.PersistenceWorkThreadContext >, ISubsystemDisposable
    {
        #region WorkThreadContext
        /// <summary>
        /// Per-thread state handed to every DoWork call: the current WorkLoopState, the lists the
        /// initial-load and timer passes resume from, and performance items stored under the key
        /// constants below, which back StartTime, LastTimerLoad and LastCompletionLoad.
        /// </summary>
        public sealed class PersistenceWorkThreadContext : ThreadedSubsystemContext< PersistenceSystemOptions > 
        {
            internal const string StartTimeKey = "StartTime";
            internal const string LastTimerLoadKey = "LastTimerLoad";
            internal const string LastCompletionLoadKey = "LastCompletionLoad";
            internal const string RuntimesLoadedKey = "RuntimesLoaded";
            internal const string TimersLoadedKey = "TimerLoadedKey";

            private WorkLoopState workLoopState;

            public PersistenceWorkThreadContext( IWorkflowRuntimeHost host, PersistenceSystemOptions options )
                : base( host, options )
            {
                // Starts in WaitingForDB so the first DoWork passes only probe the database; going
                // through the WorkState setter also logs the transition.
                this.WorkState = WorkLoopState.WaitingForDB;

                // StartTime is stamped when the context is built, and both initial wait periods in
                // DoWork and CalculateSleepTime are measured from it.
                this.AddItem( new Statistic<DateTime>()
                {
                    Key = StartTimeKey,
                    Value = DateTime.UtcNow
                } );
                // MinValue stands for "no timer load yet"; ProcessTimers overwrites it each time
                // it fetches a timer list.
                this.AddItem( new Statistic<DateTime>()
                {
                    Key = LastTimerLoadKey,
                    Value = DateTime.MinValue
                } );
                this.AddItem(new Counter()
                {
                    Key = RuntimesLoadedKey,
                    Value = 0
                });
                // Accumulates the timer lateness values passed to SetTimerLoadedValue.
                this.AddItem(new TimerCounter()
                {
                    Key = TimersLoadedKey
                });
                // WorkItems holds ExpiredWorkflowTimer objects for timer passes and WorkItemIds
                // holds owner ids for the initial load. Processed entries are overwritten with
                // null or 0 rather than removed, so a later pass can walk the same list and skip
                // what is done.
                WorkItems = new List<object>();
                WorkItemIds = new List<int>();
            }

            public DateTime StartTime
            {
                get
                {
                    return this.GetStatistic<DateTime>( StartTimeKey );
                }
            }

            public DateTime LastTimerLoad
            {
                get
                {
                    return this.GetStatistic<DateTime>( LastTimerLoadKey );
                }
                set
                {
                    this.SetStatistic( LastTimerLoadKey, value );
                }
            }

            public DateTime LastCompletionLoad
            {
                get
                {
                    return this.GetStatistic<DateTime>( LastCompletionLoadKey );
                }
                set
                {
                    this.SetStatistic( LastCompletionLoadKey, value );
                }
            }

            /// <summary>
            /// Set just before a completion pass is queued and cleared in that pass's finally
            /// block; ProcessCompletionContexts returns early while it is true.
            /// </summary>
            public bool LastCompletionThreadRunning { get; set; }

            public List<Object> WorkItems { get; private set; }
            public List<int> WorkItemIds { get; private set; }

            /// <summary>
            /// Every assignment writes a "Work State" message, including assignments that repeat
            /// the current state.
            /// </summary>
            public WorkLoopState WorkState
            {
                get
                {
                    return this.workLoopState;
                }
                set
                {
                    workLoopState = value;
                    base.WriteMessage("Work State: {0}", value.GetEnumDisplayName());
                }
            }

            public void IncrementRuntimesLoaded()
            {
                base.IncrementCounter(RuntimesLoadedKey);
            }

            /// <summary>
            /// Adds the delay to the TimerCounter stored under TimersLoadedKey, and does nothing if
            /// no item with that key exists or it is of another type.
            /// </summary>
            public void SetTimerLoadedValue(TimeSpan delay)
            {
                SubsystemPerformanceItem item;

                if(this.PerformanceItems.TryGetValue(TimersLoadedKey, out item) && item is TimerCounter)
                {
                    (item as TimerCounter).AddTime(delay);
                }
            }

            /// <summary>
            /// Time until the next DoWork. In the two initial waiting states it is the time left
            /// until StartTime plus that wait; for example, 30 seconds after start with the default
            /// 2-minute InitialLoadWait it gives 90 seconds. The result turns negative once the
            /// wait has passed. Every other state sleeps for Options.Interval.
            /// </summary>
            public override TimeSpan CalculateSleepTime()
            {
                switch(this.WorkState)
                {
                    case WorkLoopState.WaitingForInitialLoad:
                        return (this.StartTime + this.Options.InitialLoadWait) - DateTime.UtcNow;
                   case WorkLoopState.WaitingForTimerStart:
                        return (this.StartTime + this.Options.InitialTimerWait) - DateTime.UtcNow;
                    case WorkLoopState.ProcessingInitialLoadItems:
                    case WorkLoopState.ProcessingTimerItems:
                    default:
                        return base.Options.Interval;
                }
            }
        }
        #endregion

        #region Options
        public sealed class PersistenceSystemOptions : ThreadedSubsystemOptions
        {
            public  PersistenceSystemOptions()
            {
                // Defaults: a 45-second work interval, a runtime load after 2 minutes, first
                // timers after 5 minutes, and int.MaxValue so one pass is in effect never capped.
                this.Interval = TimeSpan.FromSeconds(45);
                this.InitialLoadWait = TimeSpan.FromMinutes( 2 );
                this.InitialTimerWait = TimeSpan.FromMinutes( 5 );
                this.WorkThrottlingAmount = int.MaxValue;
                this.IncreasingDelayIdle = true;
            }

            //This amount of time to wait before trying to load any of the persisted runtimes
            public TimeSpan InitialLoadWait { get; set; }

            //The amount of time to wait before running timers for the first time
            public TimeSpan InitialTimerWait { get; set; }

            public bool IncreasingDelayIdle { get; set; }

            //This value is not actually used to throttle the reading of the timers. It does limit the number of timers
            //that a thread will process at a time.
            public int WorkThrottlingAmount { get; set; }
        }
        #endregion

        /// <summary>
        /// DoWork switches on these values; the declaration order is not the run order, because a
        /// context begins at WaitingForDB.
        /// </summary>
        public enum WorkLoopState
        {
            WaitingForInitialLoad,
            ProcessingInitialLoadItems,
            WaitingForTimerStart,
            ProcessingTimerItems,
            Idle,
            WaitingForDB,
            ProcessingCompletionTimerItems
        }

        private PersistenceSystemOptions options = new PersistenceSystemOptions();
        List< PersistenceWorkThreadContext > contexts = new List< PersistenceWorkThreadContext >();

        /// <summary>
        /// Key checked in exception.Data; an InvalidOperationException carrying it while a timer is
        /// being processed is dropped without logging.
        /// </summary>
        private const string WorkflowNotFoundData= "WorkflowNotFound";
        /// <summary>
        /// Error code used when a completion handler has kept failing beyond the configured retry
        /// window.
        /// </summary>
        private const int CompletionHandlerStuckErrorCode = 750;

        /// <summary>
        /// These fields suppress repeated errors. DoWork rethrows only when there is no previous
        /// error, when the message differs from the last one, or when more than three hours have
        /// passed since the last rethrow; otherwise the exception is swallowed.
        /// </summary>
        private Exception lastWorkError;
        DateTime timeOfLastError = DateTime.MinValue;
        TimeSpan errorSpamRate = TimeSpan.FromHours( 3 );

        /// <summary>
        /// An integer string sets the interval in seconds, so "30" gives 30 seconds; anything that
        /// does not parse, including null or empty, keeps the 45-second default.
        /// </summary>
        public override void Create(string configurationString)
        {
            int    interval;
            
            if(Int32.TryParse(configurationString, out interval))
            {
                options.Interval = TimeSpan.FromSeconds(interval);
            }
        }

        #region ISubsystemDisposable Members
        /// <summary>
        /// Only when the collection context includes DatabaseDisconnected, it forces a blocking
        /// full collection of every generation and then requests an optimized one; otherwise it
        /// does nothing.
        /// </summary>
        void ISubsystemDisposable.Dispose(SubsystemContextBase context, GCContext collectionContext)
        {
            if(collectionContext.HasLevel(GCLevels.DatabaseDisconnected))
            {
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized);
            }
        }
        #endregion

        protected override PersistenceSystem.PersistenceWorkThreadContext CreateContext(IWorkflowRuntimeHost runtimeHost, PersistenceSystem.PersistenceSystemOptions options)
        {
            return new PersistenceWorkThreadContext(runtimeHost, options);
        }

        protected override void DoWork(PersistenceSystem.PersistenceWorkThreadContext context)
        {
            DateTime now;

            // Captured once so that every comparison in this pass uses the same instant.
            now = DateTime.UtcNow;

            try
            {
                switch(context.WorkState)
                {
                    //Initial States
                    //=====================================================================
                    case WorkLoopState.WaitingForInitialLoad:
                        context.Status = "Initial wait for persisted runtime load.";
                        // The comparison is strict, so loading starts on the first pass after
                        // StartTime plus InitialLoadWait; until then only the status text changes.
                        if(context.StartTime + context.Options.InitialLoadWait < now)
                        {
                            // Still in WaitingForInitialLoad, so ProcessInitialLoad first builds
                            // the owner list.
                            ProcessInitialLoad(context);
                        }
                        break;
                    case WorkLoopState.ProcessingInitialLoadItems:
                        ProcessInitialLoad(context);
                        break;
                    case WorkLoopState.WaitingForTimerStart:
                        context.Status = "Initial wait for first timer load.";
                        if(context.StartTime + context.Options.InitialTimerWait < now)
                        {
                            // Still in WaitingForTimerStart, so ProcessTimers fetches the timers
                            // and measures their delay from the scheduled first-timer time.
                            ProcessTimers(context);
                        }
                        break;
                    case WorkLoopState.ProcessingTimerItems:
                        ProcessTimers(context);
                        break;

                    //Work States
                    //=====================================================================
                    case WorkLoopState.Idle:
                        // Completion retries and timer reloads are timed independently against the
                        // same Interval, so both may start in one pass.
                        if(context.LastCompletionLoad + context.Options.Interval < now)
                        {
                            // This only queues the work; the pass itself runs on a thread-pool
                            // thread, so this pass does not wait for it.
                            ProcessCompletionContexts(context);
                        }
                        if(context.LastTimerLoad + context.Options.Interval < now)
                        {
                            ProcessTimers(context);
                        }
                        break;
                    case WorkLoopState.WaitingForDB:
                        // The state stays WaitingForDB, and the test is repeated every Interval,
                        // until the connection test succeeds.
                        if(DbHelper.TestDbConnection(false))
                        {
                            context.WorkState = WorkLoopState.WaitingForInitialLoad;
                        }
                        break;
                }
                // A clean pass clears the suppression, so the next error is rethrown whatever its
                // message.
                lastWorkError = null;
            }
            catch(Exception exception)
            {
                // For example, the same message again one hour after a rethrow is swallowed, while
                // the same message four hours later, or a different message at any time, is
                // rethrown.
                if(lastWorkError == null ||
                   lastWorkError.Message != exception.Message ||
                   DateTime.UtcNow - this.timeOfLastError > errorSpamRate)
                {
                    timeOfLastError = DateTime.UtcNow;
                    lastWorkError = exception;
                    throw;
                }
            }
        }

        #region Misc
        protected override void InitializePerformanceItem(SubsystemPerformance performance)
        {}

        protected override void InitializeThread(Thread thread)
        {
            thread.Name = "Persistence";
        }

        #region State Processing
        /// <summary>
        /// Starts each persisted workflow runtime once, resuming across DoWork calls. On the call
        /// made in WaitingForInitialLoad it fetches all owner ids into WorkItemIds. Each call then
        /// walks the list from the start, skips zeroed entries, and starts at most
        /// WorkThrottlingAmount runtimes. 0 doubles as the done marker, so an owner id of 0 is
        /// never started.
        /// </summary>
        private void ProcessInitialLoad(PersistenceSystem.PersistenceWorkThreadContext context)
        {
            int loadedThisCycle = 0;
            int totalLoaded = 0;

            try
            {
                //Check to see if we need to build the run time table
                if(context.WorkState == WorkLoopState.WaitingForInitialLoad)
                {
                    List<int> ownerIds;
                    context.Status = "Processing initial runtimes to load.";
                    context.WorkItemIds.Clear();
                    ownerIds = new List<int>(ObnevioPersistenceService.GetAllWorkflowOwners());
                    context.WorkItemIds.AddRange(ownerIds.ToArray());
                    context.WorkState = WorkLoopState.ProcessingInitialLoadItems;
                    context.Progress = 0;
                    context.TotalProgress = context.WorkItemIds.Count;
                }

                // The loop stops at the end of the list, at the throttle, or on cancellation;
                // loadedThisCycle counts every entry visited, zeroed ones included, while
                // totalLoaded counts only runtimes started.
                for(int index = 0;index < context.WorkItemIds.Count && totalLoaded < context.Options.WorkThrottlingAmount && context.IsCanceled == false; index++)
                {
                    // Progress only moves forward, so revisiting zeroed entries on a later pass
                    // does not lower it.
                    if(context.Progress < loadedThisCycle + 1)
                    {
                        context.Progress = loadedThisCycle + 1;
                    }
                    context.Status = "Processing initial runtimes to load.";
                    int ownerId = context.WorkItemIds[index];
                    loadedThisCycle++;
                    if(ownerId == 0)
                        continue;

                    // The entry is zeroed before the start attempt, so a runtime whose start
                    // throws is not tried again by a later pass.
                    context.WorkItemIds[index] = 0; //null the item
                    context.IncrementRuntimesLoaded();
                    totalLoaded++;
                    try
                    {
                        context.Status = string.Format("Loading runtime {0}", ownerId);
                        context.Host.StartWorkflowRuntime(ownerId);
                    }
                    catch(Exception exception)
                    {
                        // A failure is logged for that owner only, and the loop goes on to the
                        // next id.
                        WfLog.HandleException(exception, "Runtime");
                        context.WriteMessage(exception.ToString());
                    }
                }
            }
            finally
            {
                // Another pass follows only if this one started something and stopped before the
                // end of the list. For example, with 10 owners and a throttle of 4: pass one
                // visits 4 (4 < 10, continue), pass two visits 8, and pass three starts the last 2
                // with 10 visited, so the state becomes WaitingForTimerStart. Because this runs in
                // finally, an exception while fetching owners also moves straight to
                // WaitingForTimerStart.
                bool itemsLoaded = totalLoaded > 0 && loadedThisCycle < context.WorkItemIds.Count;
                context.WorkState = itemsLoaded ? WorkLoopState.ProcessingInitialLoadItems : WorkLoopState.WaitingForTimerStart;
            }
        }

        /// <summary>
        /// Stamps LastCompletionLoad when the pass is queued, so Idle will not queue again within
        /// one Interval, then hands the context to the thread pool.
        /// </summary>
        private void ProcessCompletionContexts(PersistenceSystem.PersistenceWorkThreadContext context)
        {
            if(context.LastCompletionThreadRunning == true)
            {
                return;
            }

            context.LastCompletionLoad = DateTime.UtcNow;
            context.LastCompletionThreadRunning = true;

            ThreadPool.QueueUserWorkItem(ProcessCompletionContextsThread, context);
        }
        /// <summary>
        /// Retries each pending completion record. For each one it restores the saved handler
        /// state, runs the default handler again, and then takes one of three paths. On success it
        /// deletes the record. On failure it stores the new state with a later retry time. Once
        /// retries have gone on longer than the configured window, it deletes the record and
        /// reports the handler as stuck.
        /// </summary>
        private void ProcessCompletionContextsThread(object threadState)
        {
            PersistenceWorkThreadContext context;

            context = (PersistenceWorkThreadContext)threadState;

            // Returns without touching the database when the context is no longer running.
            if(context.Running == false)
            {
                return;
            }

            try
            {
                IEnumerable< InstanceCompletionData > data = null;

                using(PersistenceDBHelper db = new PersistenceDBHelper())
                {
                    // Fetches the records pending as of the current UTC time.
                    data = db.RetrievePendingCompletionData(DateTime.UtcNow);
                    OptionsSystem options = ServerApplication.GetOptions();
                    // Both settings are read once per pass and cast to int; the retry gap is in
                    // seconds and the window is in minutes.
                    int timeBetweenRetriesInSeconds = (int)options.GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.WorkflowCompletionRetryTimeInSeconds);
                    TimeSpan maxTimeInCompletionHandler = TimeSpan.FromMinutes((int)options.GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.WorkflowCompletionMaxRetryWindowInMinutes));
                    if(data != null)
                    {
                        foreach(InstanceCompletionData processData in data)
                        {
                            // The display name is filled in so that logged exceptions and the
                            // stuck-handler error can name the workflow.
                            processData.WorkflowName = ServerApplication.Instance.GetWorkflowDisplayName(processData.WorkflowID);

                            bool   completionFailed = false;
                            string reason = string.Empty;
                            byte[] handlerData = null;
                            long  completedSteps = 0;

                            try
                            {
                                byte[] contextState = db.GetCompletionContextState(processData.ID);

                                // A record with no saved state leaves completionFailed false and
                                // is therefore deleted below as a success.
                                if(contextState != null && contextState.Length > 0)
                                {
                                    WorkflowCompletionHandlerContext handlerContext = WorkflowCompletionHandlerContext.CreateContextForRetry(contextState);

                                    //DefaultCompletionHandler method 
                                    DefaultWorkflowCompletionHandler currentHandlerContext = DefaultWorkflowCompletionHandler.Create(handlerContext, null);
                                    currentHandlerContext.Execute();
                                    completionFailed = handlerContext.CompletionFailed;
                                    reason = handlerContext.FailReason;

                                    // Only on failure are the handler state and the completed step
                                    // count saved for the next retry.
                                    if(completionFailed)
                                    {
                                        handlerData = handlerContext.SaveToBinary();
                                        completedSteps = (long)handlerContext.CompletedSteps;
                                    }
                                }
                            }
                            catch(Exception handlerException)
                            {
                                // An exception counts as a failure with its message as the reason,
                                // while handlerData stays null and completedSteps stays 0.
                                handlerException.Data["InstanceID"] = processData.InstanceID;
                                handlerException.Data["WorkflowID"] = processData.WorkflowID;
                                handlerException.Data["WorkflowName"] = processData.WorkflowName;
                                WfLog.HandleException(handlerException);
                                completionFailed = true;
                                reason = handlerException.Message;
                            }
                            try
                            {
                                if(completionFailed == false)
                                {
                                    db.DeleteCompletionData(processData.ID);
                                }
                                else
                                {
                                    // For example, with a 60-minute window and a 300-second retry
                                    // gap, a record last tried 20 minutes ago is kept, and 20
                                    // minutes plus 300 seconds, that is 25 minutes, is passed on.
                                    TimeSpan totalTimeInCompletionHandlerRetries = DateTime.UtcNow - processData.LastTryTime;

                                    //Remove any data that has been completion handling for longer than the configured lifetime.
                                    if(totalTimeInCompletionHandlerRetries > maxTimeInCompletionHandler)
                                    {
                                        db.DeleteCompletionData(processData.ID);
                                        // The throw comes after the delete, so the stuck record is
                                        // already gone; the catch below only logs the error and
                                        // the loop moves on.
                                        throw WER.NewInvalidOperationException(CompletionHandlerStuckErrorCode, processData.InstanceID, processData.WorkflowName, reason);
                                    }
                                    else
                                    {
                                        db.UpdateCompletionContextForRetry(processData.ID, totalTimeInCompletionHandlerRetries.Add(TimeSpan.FromSeconds(timeBetweenRetriesInSeconds)), reason, completedSteps, handlerData);
                                    }
                                }
                            }
                            catch(Exception exception)
                            {
                                // Errors are logged per record with its ids, so one bad record
                                // does not stop the rest.
                                exception.Data["InstanceID"] = processData.InstanceID;
                                exception.Data["WorkflowID"] = processData.WorkflowID;
                                exception.Data["WorkflowName"] = processData.WorkflowName;
                                WfLog.HandleException(exception);
                            }
                        }
                    }
                }
            }
            catch(Exception exception)
            {
                WfLog.HandleException(exception);
            }
            finally
            {
                // Restamped at the end, so the next queued pass comes at least one Interval after
                // this pass finishes; clearing the flag then allows a new pass to be queued.
                context.LastCompletionLoad = DateTime.UtcNow;
                context.LastCompletionThreadRunning = false;
            }
        }

        /// <summary>
        /// Fires expired workflow timers in resumable batches. From Idle or WaitingForTimerStart it
        /// fetches all expired timers into WorkItems and moves to ProcessingTimerItems. Each call
        /// then walks the list, skips nulled entries, and loads each timer's workflow instance
        /// through the host. The same end-of-pass rule as the initial load decides between another
        /// ProcessingTimerItems pass and Idle.
        /// </summary>
        private void ProcessTimers(PersistenceSystem.PersistenceWorkThreadContext context)
        {
            // Returns with the state unchanged when the subsystem is stopping.
            if(context.Running == false)
            {
                return;
            }

            int   loadedThisCycle = 0;
            int   totalLoaded = 0;
            // Captured before the state changes below, because the first timer pass measures
            // lateness differently.
            bool  waitingToProcessTimersForFirstTime = context.WorkState == WorkLoopState.WaitingForTimerStart;
            try
            {
                //Check to see if we need to grab the work items for the first time
                if(context.WorkState == WorkLoopState.Idle || context.WorkState == WorkLoopState.WaitingForTimerStart)
                {
                    context.Status = "Retrieving Timers";
                    context.WorkItems.Clear();
                    foreach(ExpiredWorkflowTimer expiredTimer in ObnevioPersistenceService.GetAllExpiredTimers())
                    {
                        context.WorkItems.Add(expiredTimer);
                    }
                    context.WorkState = WorkLoopState.ProcessingTimerItems;
                    // Stamped at fetch time, so the Idle reload interval counts from when the list
                    // was read, not from when processing ended.
                    context.LastTimerLoad = DateTime.UtcNow;
                    context.Progress = 0;
                    context.TotalProgress = context.WorkItems.Count;
                    // A fresh list clears any earlier cancellation, so it is walked from the
                    // start.
                    context.IsCanceled = false;
                }

                for(int index = 0; index < context.WorkItems.Count && totalLoaded < context.Options.WorkThrottlingAmount && context.IsCanceled == false && context.Running; index++)
                {
                    context.Status = "Retrieving Timers";

                    Object item = context.WorkItems[index];
                    if(context.Progress < loadedThisCycle + 1)
                    {
                        context.Progress = loadedThisCycle + 1;
                    }
                    loadedThisCycle++;

                    if(item == null)
                        continue;

                    totalLoaded++;
                    // The entry is nulled before processing, so a timer that throws is not retried
                    // from this list.
                    context.WorkItems[index] = null;//null the item

                    ExpiredWorkflowTimer expiredTimer = (ExpiredWorkflowTimer)item;
                    try
                    {
                        // On the first pass lateness is measured from StartTime plus
                        // InitialTimerWait; afterwards it is measured from each timer's own
                        // ExpiredAtTime, so a timer that expired 10 seconds before this point adds
                        // 10 seconds.
                        if(waitingToProcessTimersForFirstTime)
                        {
                            DateTime startTime = context.StartTime + context.Options.InitialTimerWait;
                            context.SetTimerLoadedValue(DateTime.UtcNow - startTime);
                        }
                        else
                        {
                            context.SetTimerLoadedValue(DateTime.UtcNow - expiredTimer.ExpiredAtTime);
                        }
                        context.Status = string.Format("Processing timer. Instance={0} Runtime={1} ExpiredAt={2}", expiredTimer.InstanceId, expiredTimer.OwnerId, expiredTimer.ExpiredAtTime);
                        context.Host.GetWorkflowInstance(expiredTimer.OwnerId, expiredTimer.InstanceId, true);
                    }
                    catch(System.InvalidOperationException exception)
                    {
                        // A workflow that no longer exists is skipped silently; any other
                        // InvalidOperationException is logged.
                        if(exception.Data.Contains(WorkflowNotFoundData) == false)
                        {
                            ProcessTimerException(context, exception, expiredTimer);
                        }
                    }
                    catch(Exception exception)
                    {
                        ProcessTimerException(context, exception, expiredTimer);
                    }
                }
            }
            finally
            {
                // This follows the same rule as the initial load: another pass only if items were
                // processed and the walk stopped early. Otherwise, including after an exception,
                // the state returns to Idle.
                bool itemsProcessed = totalLoaded > 0 && loadedThisCycle < context.WorkItems.Count;
                context.WorkState = itemsProcessed ? WorkLoopState.ProcessingTimerItems : WorkLoopState.Idle;
            }
        }

        /// <summary>
        /// Logs through the no-event variant and writes the full exception to the context's
        /// messages; the loop then continues with the next timer.
        /// </summary>
        private void ProcessTimerException(PersistenceSystem.PersistenceWorkThreadContext context, Exception exception, ExpiredWorkflowTimer timer)
        {
            WfLog.HandleExceptionNoEvent(exception);
            context.WriteMessage(exception.ToString());
        }
        #endregion
        #endregion
    }
}
