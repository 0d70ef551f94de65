using System;
using System.Collections.Generic;
using System.Threading;
using Obnevio.Workflow.Runtime;
using System.DirectoryServices;
using Obnevio.Workflow.Common;
using System.ComponentModel;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Database;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Utilities;
using Obnevio.Workflow.Runtime.Timers.Commands;
using Obnevio.Workflow.Runtime.Timers;
using Obnevio.Workflow.Connection;
using Obnevio.Project.TaskScheduler;
using Obnevio.Workflow.ComponentModel.DataContracts;



namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Runtime System component that initializes timers for the server process.
    /// </summary>
    [DisplayName("System Timers")]
    public class TimerSystem : Subsystem, ITimerPersistenceService
    {
        private List<TimerActionScheduler> schedulers = new List<TimerActionScheduler>();
        private ReaderWriterLockSlim schedulerLock = new ReaderWriterLockSlim();
        private List<WorkflowServerTimerData> timers = new List<WorkflowServerTimerData>();
        private bool isInitialized = false;

        private ITimerActionFactory factory = new DefaultTimerActionFactory();

        /// <summary>
        /// Sets the TimerActionFactory.
        /// </summary>
        /// <param name="factory">The factory to use.</param>
        public void SetTimerActionFactory(ITimerActionFactory factory)
        {
            if (factory == null)
            {
                throw WER.NewArgumentNullException("factory");
            }
            this.factory = factory;
        }

        /// <summary>
        /// Updates an existing timer based on the timer data passed in. Any updated settings will be persisted and take effect immediately.
        /// </summary>
        /// <param name="updatedTimer">The timer data.</param>
        public void UpdateTimer(WorkflowServerTimerData updatedTimer)
        {
            // Loading the cache first means the scheduler lookup below finds the timers even if no
            // one has read them yet.
            this.InitializeTimers(true);

            // save changes to DB
            using (TimerDBHelper helper = new TimerDBHelper())
            {
                helper.UpdateTimer(updatedTimer);
            }

            // update existing schedulers with new info
            using (new WriteLock(this.schedulerLock))
            {
                // Only the first cached entry with a matching id is updated, and the method
                // returns there. An id that is not in the cache is still written to the database
                // but never reaches a scheduler until the cache is rebuilt.
                foreach (WorkflowServerTimerData data in this.timers)
                {
                    // does this timer exist in our cache?
                    if (data.TimerId == updatedTimer.TimerId)
                    {
                        // update timer flag + timer options
                        data.TimerFlags = updatedTimer.TimerFlags;
                        data.TimerOptions = updatedTimer.TimerOptions;

                        // update the scheduler to use the new options
                        foreach (TimerActionScheduler scheduler in this.schedulers)
                        {
                            // Schedulers are matched to their timer by reference, since each
                            // scheduler's state object is the same instance as its cache entry.
                            // Putting a copy into the cache would break this match.
                            if (object.ReferenceEquals(scheduler.PersistenceServiceState, data))
                            {
                                this.factory.UpdateActions(scheduler, data);
                                return;
                            }
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Triggers a timer to run.
        /// </summary>
        /// <param name="timerID">The ID of the timer to run.</param>
        public void TriggerTimer(int timerID)
        {
            // An unknown timer id is ignored silently.
            this.InitializeTimers(true);

            using (new WriteLock(this.schedulerLock))
            {
                foreach (WorkflowServerTimerData data in this.timers)
                {
                    if (data.TimerId == timerID)
                    {
                        foreach (TimerActionScheduler scheduler in this.schedulers)
                        {
                            if (object.ReferenceEquals(scheduler.PersistenceServiceState, data))
                            {
                                // The actions run on the calling thread while the write lock is
                                // held, so other timer calls block until they finish.
                                scheduler.RunActions(DateTime.Now);
                                return;
                            }
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Get all timers as WorkflowServerTimerData.
        /// </summary>
        /// <returns>All the timers.</returns>
        public List<WorkflowServerTimerData> GetAllTimers()
        {
            return InitializeTimers(true);
        }

        /// <summary>
        /// Get all timers as WorkflowServerTimerData that the client can understand.
        /// </summary>
        /// <returns>All the timers.</returns>
        public List<WorkflowServerTimerData> GetAllTimers(WcfClientVersion clientVersionFilter)
        {
            // The returned list is a copy, but the timer objects in it are the cached instances.
            // Timers reported as Unknown below are replaced by copies, so the shared cache keeps its types.
            var allTimers = InitializeTimers(true);

            // Fix timer types for older clients that don't understand them
            for (int i = 0; i < allTimers.Count; i++)
            {
                var timer = allTimers[i];
                // Timer types not listed in the switch are always reported as Unknown, whatever
                // the client version.
                var replaceTimerTypeWithUnknown = true;
                switch (timer.TimerType)
                {
                    case WorkflowServerTimerType.DefaultProcessNotification:
                        // A type is shown only to clients at or above the version that introduced
                        // it; older clients get Unknown.
                        replaceTimerTypeWithUnknown
                            = clientVersionFilter < WcfClientVersion.LF10_0; // WcfClientVersion.LF10_0 = 9000
                        break;

                    case WorkflowServerTimerType.PrimaryDatabaseCleanup:
                        replaceTimerTypeWithUnknown
                            = clientVersionFilter < WcfClientVersion.LF10_2; // WcfClientVersion.LF10_2 = 9020
                        break;

                    case WorkflowServerTimerType.TerminationEmails:
                        replaceTimerTypeWithUnknown
                            = clientVersionFilter < WcfClientVersion.LF10_4; // WcfClientVersion.LF10_4 = 9100
                        break;
                }

                if (replaceTimerTypeWithUnknown)
                {
                    var copy = CopyTimer(timer);
                    copy.TimerType = WorkflowServerTimerType.Unknown;
                    allTimers[i] = copy;
                }
            }

            return allTimers;
        }

        private static WorkflowServerTimerData CopyTimer(WorkflowServerTimerData source)
        {
            WorkflowServerTimerData copy = new WorkflowServerTimerData();
            copy.TimerId = source.TimerId;
            copy.TimerFlags = source.TimerFlags;
            copy.TimerName = source.TimerName;
            copy.TimerType = source.TimerType;
            copy.TimerTypeRaw = source.TimerTypeRaw;
            copy.TimerOptions = source.TimerOptions;
            copy.LastRun = source.LastRun;
            copy.LastRunInMillseconds = source.LastRunInMillseconds;
            copy.LastRunResult = source.LastRunResult;
            copy.NextRun = source.NextRun;
            return copy;
        }

        /// <summary>
        /// Get the timer data value with the given ID.
        /// </summary>
        /// <param name="timerId">The ID of the timer to get the data for.</param>
        /// <returns>Returns null if no timer with the ID exists.</returns>
        public WorkflowServerTimerData GetTimer(int timerId)
        {
            // Returns the cached instance itself, so changes to the result affect the cache.
            var allTimers = this.InitializeTimers(true);
            foreach (var timer in allTimers)
            {
                if (timer.TimerId == timerId)
                {
                    return timer;
                }
            }
            return null;
        }

        /// <summary>
        /// Invoked during startup.
        /// </summary>
        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            base.Start(workflowRuntimeHost);
            // Errors are not thrown here, so startup goes on with whatever schedulers could be
            // built.
            this.InitializeTimers(false);

            // now start all timer action schedulers
            foreach (TimerActionScheduler scheduler in this.schedulers)
            {
                scheduler.Start();
            }
        }

        /// <summary>
        /// Invoked during stop.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// Invoked when the service is going to stop.
        /// </summary>
        public override void NotifyStopping()
        {
            base.NotifyStopping();

            // A read lock is enough because stopping schedulers does not change the list.
            using (new ReadLock(this.schedulerLock))
            {
                // now stop all timer action schedulers
                foreach (TimerActionScheduler scheduler in this.schedulers)
                {
                    scheduler.Stop();
                }
            }
        }

        /// <summary>
        /// The throwErrors argument is not used, and the dictionary is always returned empty.
        /// </summary>
        private Dictionary<WorkflowServerTimerType, WorkflowServerTimerData> Initialize(bool throwErrors)
        {
            var timers = new Dictionary<WorkflowServerTimerType, WorkflowServerTimerData>();

            ServerApplication.GetOptions();
            return timers;
        }

        /// <summary>
        /// Uses double-checked locking. The read lock serves the common case where the cache is
        /// already built. The database load happens outside any lock, and the flag is checked again
        /// under the write lock so that only one thread builds the schedulers. Callers always
        /// receive a new list, never the cache list itself.
        /// </summary>
        private List<WorkflowServerTimerData> InitializeTimers(bool throwErrors)
        {
            //try to return a copy of the cached timers with a read lock
            //if they timers have not been previously initialized, the rest of this function will run instead
            using (new ReadLock(this.schedulerLock))
            {
                if (this.isInitialized)
                {
                    return new List<WorkflowServerTimerData>(this.timers);
                }
            }

            using (TimerDBHelper helper = new TimerDBHelper())
            {
                // load all timer data from DB
                List<WorkflowServerTimerData> preloadedTimers = new List<WorkflowServerTimerData>(helper.GetAllTimers(false));

                using (new WriteLock(this.schedulerLock))
                {
                    // check again if they were initialized before this thread got the lock
                    // then update cache of timers and refresh schedulers
                    if (this.isInitialized)
                    {
                        // Another thread finished building while this one was loading, so the
                        // freshly loaded data is discarded.
                        return new List<WorkflowServerTimerData>(this.timers);
                    }
                    else
                    {
                        // stop all existing timers
                        foreach (TimerActionScheduler action in this.schedulers)
                        {
                            action.Stop();
                            action.Dispose();
                        }
                        this.schedulers.Clear();

                        // transfers the last run values to the preloaded timers
                        // (this is in case DBTimer was initialized prior to when they were set)
                        foreach (WorkflowServerTimerData cachedTimer in this.timers)
                        {
                            foreach (WorkflowServerTimerData preloadedTimer in preloadedTimers)
                            {
                                if (preloadedTimer.TimerId == cachedTimer.TimerId)
                                {
                                    preloadedTimer.LastRun = cachedTimer.LastRun;
                                    preloadedTimer.LastRunInMillseconds = cachedTimer.LastRunInMillseconds;
                                    preloadedTimer.LastRunResult = cachedTimer.LastRunResult;

                                    break;
                                }
                            }
                        }

                        // Look through the existing timer data
                        //   See if there are any default timers that don't already exist
                        //   If there are missing default timers, add them.
                        InitializeDefaultTimers(preloadedTimers, helper);

                        // set timers cache to LoadAllTimers
                        this.timers.Clear();
                        this.timers = preloadedTimers;

                        foreach (WorkflowServerTimerData data in this.timers)
                        {
                            TimerActionScheduler scheduler = new TimerActionScheduler(data.TimerName);
                            scheduler.PersistenceServiceState = data;
                            scheduler.PersistenceService = this;
                            scheduler.Actions.AddRange(this.factory.CreateActions(data));

                            // Each timer gets exactly one scheduler, which holds its cache entry
                            // as state and this service for persistence.
                            scheduler.RunActionsInIsolation = true;

                            this.schedulers.Add(scheduler);
                        }

                        this.isInitialized = true;

                        return new List<WorkflowServerTimerData>(this.timers);
                    }
                }
            }
        }

        /// <summary>
        /// For every timer type that has no row yet, creates and stores a default timer. A failure
        /// for one type is logged with the type attached, and the remaining types still proceed.
        /// Types without a case in the switch, such as Unknown, are skipped because data stays
        /// null.
        /// </summary>
        private static void InitializeDefaultTimers(List<WorkflowServerTimerData> timerData, TimerDBHelper helper)
        {
            OptionsSystem options = ServerApplication.GetOptions();

            HashSet<WorkflowServerTimerType> existingTimerTypes = new HashSet<WorkflowServerTimerType>();
            foreach (WorkflowServerTimerData data in timerData)
            {
                existingTimerTypes.Add(data.TimerType);
            }
            foreach (WorkflowServerTimerType type in
              Enum.GetValues(typeof(WorkflowServerTimerType)))
            {
                // Look through the existing timer data
                //   See if there are any default timers that don't already exist
                //   If there are missing default timers, add them.
                if (!existingTimerTypes.Contains(type))
                {
                    // This is an uninitialized default timer. Create it         
                    WorkflowServerTimerData data = null;
                    try
                    {
                        switch (type)
                        {
                            case WorkflowServerTimerType.DefaultProcessNotification:
                                data = CreateNotificationTimer(options);
                                break;
                            case WorkflowServerTimerType.PrimaryDatabaseCleanup:
                                data = CreatePrimaryDatabaseCleanupTimer(options);
                                break;
                            case WorkflowServerTimerType.TerminationEmails:
                                data = CreateTerminatedWorkflowTimer(options);
                                break;
                        }
                        if (data != null)
                        {
                            // The row is inserted before it is added to the list, so a failed
                            // insert leaves the timer out of the cache.
                            helper.InsertTimer(data);
                            timerData.Add(data);
                        }
                    }
                    catch (Exception e)
                    {
                        e.Data["TimerType"] = type;
                        WfLog.HandleException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Create the default notification timer.
        /// </summary>
        /// <returns>The default notification timer.</returns>
        private static WorkflowServerTimerData CreateNotificationTimer(OptionsSystem options)
        {
            WorkflowServerTimerData data = new WorkflowServerTimerData();
            // Fixed ids 1, 2 and 3 are used for the three default timer types.
            data.TimerId = 1; // TimerData.NOTIFICATIONTIMER_ID
            data.TimerFlags = WorkflowServerTimerFlags.LegacyMixedModeOn;
            data.TimerName = "$CR_WorkflowNotificationTimer";
            data.TimerType = WorkflowServerTimerType.DefaultProcessNotification;

            TimerSegmentCollection collection = new TimerSegmentCollection();
            TimerSegment segment = new TimerSegment();
            // Set the timer segment to run at 8am
            segment.StartAt = TimeSpan.FromHours(8);
            segment.EndAt = TimeSpan.FromHours(8);
            // Runs every 60 minutes
            segment.Interval = TimeSpan.FromHours(1);
            segment.DaysOfTheWeek = TimerDays.Sunday | TimerDays.Monday | TimerDays.Tuesday | TimerDays.Wednesday | TimerDays.Thursday | TimerDays.Friday | TimerDays.Saturday;
            collection.Add(segment);
            WorkflowServerTimerXmlDocument timerXmlDocument = new WorkflowServerTimerXmlDocument();
            timerXmlDocument.Segments.Add(segment);
            // Only the XML options are stored; the separate collection is not used afterwards.
            data.TimerOptions = timerXmlDocument.SaveXml();

            return data;
        }

        /// <summary>
        /// Create the default primary database cleanup timer.
        /// </summary>
        /// <returns>The default primary database cleanup timer.</returns>
        private static WorkflowServerTimerData CreatePrimaryDatabaseCleanupTimer(OptionsSystem options)
        {
            // (By default, the Primary Database Cleanup Timer will be off unless legacy mixed mode has been turned on)
            bool legacyMixedModeEnabled = (bool)options.GetServerOption(WorkflowServerOptionType.AllowV8ClientCompatibility);
            WorkflowServerTimerFlags timerFlags = WorkflowServerTimerFlags.None;
            if (legacyMixedModeEnabled)
            {
                // Gives Enabled when the option is true and None otherwise.
                timerFlags |= WorkflowServerTimerFlags.Enabled;
            }

            WorkflowServerTimerData data = new WorkflowServerTimerData();
            data.TimerId = 2; // TimerData.WORKFLOW_V8_DATABASE_TIMER_ID
            data.TimerFlags = timerFlags;
            data.TimerName = "$CR_PrimaryDatabaseCleanupTimer";
            data.TimerType = WorkflowServerTimerType.PrimaryDatabaseCleanup;

            TimerSegmentCollection collection = new TimerSegmentCollection();
            TimerSegment segment = new TimerSegment();
            // Set the timer segment to run at 2am
            segment.StartAt = TimeSpan.FromHours(2);
            // 15 minute timer
            segment.EndAt = TimeSpan.FromHours(2.25);
            // Runs every 60 minutes
            segment.Interval = TimeSpan.FromHours(1);
            segment.DaysOfTheWeek = TimerDays.Sunday | TimerDays.Monday | TimerDays.Tuesday | TimerDays.Wednesday | TimerDays.Thursday | TimerDays.Friday | TimerDays.Saturday;
            collection.Add(segment);
            WorkflowServerTimerXmlDocument timerXmlDocument = new WorkflowServerTimerXmlDocument();
            timerXmlDocument.Segments.Add(segment);
            data.TimerOptions = timerXmlDocument.SaveXml();

            return data;
        }

        /// <summary>
        /// Create the default terminated workflow timer.
        /// </summary>
        /// <param name="options">The server options.</param>
        /// <returns>The default terminated workflow timer.</returns>
        private static WorkflowServerTimerData CreateTerminatedWorkflowTimer(OptionsSystem options)
        {
            WorkflowServerTimerData data = new WorkflowServerTimerData();
            data.TimerId = 3; // TimerData.TERMINATED_WORKFLOW_TIMER_ID
            data.TimerFlags = WorkflowServerTimerFlags.Enabled;
            data.TimerName = "$CR_TerminatedWorkflowNotificationTimer";
            data.TimerType = WorkflowServerTimerType.TerminationEmails;

            TimerSegmentCollection collection = new TimerSegmentCollection();
            TimerSegment segment = new TimerSegment();
            // Set the timer segment to run at 6am
            segment.StartAt = TimeSpan.FromHours(6);
            segment.EndAt = TimeSpan.FromHours(6);
            // Runs every 60 minutes
            segment.Interval = TimeSpan.FromHours(1);
            segment.DaysOfTheWeek = TimerDays.Sunday | TimerDays.Monday | TimerDays.Tuesday | TimerDays.Wednesday | TimerDays.Thursday | TimerDays.Friday | TimerDays.Saturday;
            collection.Add(segment);
            WorkflowServerTimerXmlDocument timerXmlDocument = new WorkflowServerTimerXmlDocument();
            timerXmlDocument.Segments.Add(segment);
            data.TimerOptions = timerXmlDocument.SaveXml();

            return data;
        }

        #region ITimerPersistenceService Members

        /// <summary>
        /// userState must be the WorkflowServerTimerData set as the scheduler's state; any other
        /// object throws an InvalidCastException. The duration is measured from the start time to
        /// LastRunUTC, for example 10:00:00 to 10:00:02.5 gives 2500. It is null when there is no
        /// last run, and the result is persisted right away.
        /// </summary>
        void ITimerPersistenceService.RecordResults(DateTime startTimeUTC, TimerResultData results, object userState)
        {
            var timerData = ((WorkflowServerTimerData)userState);
            timerData.LastRun = results.LastRunUTC;
            if (results.LastRunUTC.HasValue)
            {
                timerData.LastRunInMillseconds = (long)(results.LastRunUTC.Value - startTimeUTC).TotalMilliseconds;
            }
            else
            {
                timerData.LastRunInMillseconds = null;
            }
            timerData.LastRunResult = results.LastRunMessage;
            using (TimerDBHelper DBHelper = new TimerDBHelper())
            {
                DBHelper.UpdateLastRunValues(timerData);
            }
        }

        TimerResultData ITimerPersistenceService.GetLastResults(object userState)
        {
            TimerResultData resultData = new TimerResultData();
            var timerData = ((WorkflowServerTimerData)userState);
            // Only the message and the time survive a restart, so the error is always null.
            resultData.LastRunError = null; // We don't persist exception details so there's no way to get error data at this point
            resultData.LastRunMessage = timerData.LastRunResult;
            resultData.LastRunUTC = timerData.LastRun;
            return resultData;
        }

        #endregion
    }
}
