/*
 * Receives tracking records from a workflow runtime instance and writes them through
 * SearchTrackingDatabaseProvider.Instance, against a database id for the instance that
 * InternalWorkflowId creates the first time it is read. Send dispatches each record by its runtime
 * type. Activity records produce executing, closed and cancelled activity rows, and workflow
 * records produce status changes. User records are routed by their UserDataKey to entry, info,
 * warning, work-time, parameter or message handlers. Three per-channel dictionaries carry state
 * between calls: cached activity ids and summed work times, both keyed by
 * "ContextGuid|QualifiedName", and exceptions already recorded per activity name and minute;
 * lastStatus holds the status last written and is passed as the previous status to each status
 * write.
 */
using System;
using System.Collections.Generic;
using System.Workflow.Runtime.Tracking;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Database;
using System.Workflow.ComponentModel;
using Obnevio.Connection;
using System.IdentityModel.Tokens;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;

namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// This tracking channel is used to process the events recieved from the WorkflowInstance and deliver that data to
    /// the SearchTrackingService.
    /// </summary>
    internal class SearchTrackingChannel : TrackingChannel
    {
        /// <summary>
        /// Tracking parameters of the instance this channel serves; they supply the instance and
        /// caller ids, the workflow type whose assembly version is stored, and the root activity
        /// used to resolve activity types for exceptions.
        /// </summary>
        private TrackingParameters parameters;
        /// <summary>
        /// Database id of the instance row; it stays null until InternalWorkflowId inserts the row.
        /// </summary>
        private long? internalWorkflowId;
        private SearchTrackingService trackingService;
        /// <summary>
        /// Exception messages already written, keyed by activity name (the empty string for
        /// workflow-level terminations), each holding the minute and message text.
        /// ShouldProcessException reads it to drop repeats within one minute, and
        /// InstanceCompletedOrTerminated empties it.
        /// </summary>
        private RecordedExceptionsCache recordedExceptions = new RecordedExceptionsCache();

        /// <summary>
        /// Work time totals summed from {23} user records under the "ContextGuid|QualifiedName"
        /// key; an entry is read and removed when the matching activity closes or is cancelled.
        /// </summary>
        private WorkTimesCache workTimes = new WorkTimesCache();
        /// <summary>
        /// Database activity ids returned when an activity starts, under the same key, so close,
        /// cancel and message records for that context can point at its row; when no id is cached
        /// those calls pass -1.
        /// </summary>
        private ActivityIdCache activityIdCache = new ActivityIdCache();
        /// <summary>
        /// Status most recently written; it is passed as the previous status to each
        /// RecordWorkflowStatus call and is null until the first status change.
        /// </summary>
        private WorkflowStatusProxy? lastStatus;

        public SearchTrackingChannel(TrackingParameters parameters, SearchTrackingService trackingService)
        {
            this.parameters = parameters;
            this.trackingService = trackingService;
        }

        /// <summary>
        /// Inserts the instance row on first read and returns the stored id after that. The
        /// unlocked HasValue test avoids the lock once the id exists, and the second test inside
        /// the lock stops two concurrent first reads from both inserting a row. Every Record and
        /// Update call in this class passes this id, so whichever record arrives first creates the
        /// row.
        /// </summary>
        internal long InternalWorkflowId
        {
            get
            {
                if (!this.internalWorkflowId.HasValue)
                {
                    lock (this)
                        if (!this.internalWorkflowId.HasValue)
                            this.CreateWorkflowInstance();
                }
                return this.internalWorkflowId.Value;
            }
        }

        internal SearchTrackingService TrackingService
        {
            get
            {
                return trackingService;
            }
        }

        /// <summary>
        /// Runs when the instance finishes; clearing the exception history means the duplicate
        /// filter keeps no entries beyond the instance's lifetime.
        /// </summary>
        protected override void InstanceCompletedOrTerminated()
        {
            if (this.recordedExceptions != null)
                this.recordedExceptions.Clear();
        }




        /// <summary>
        /// Tests the activity type first, then user, then workflow; a record of any other type is
        /// ignored without error, while a null record throws.
        /// </summary>
        protected override void Send(TrackingRecord record)
        {
            if (record == null)
                throw WER.NewArgumentNullException("record");

            ActivityTrackingRecord atr = record as ActivityTrackingRecord;
            if (atr != null)
            {
                ProcessActivityRecord(atr);

                return;
            }

            UserTrackingRecord utr = record as UserTrackingRecord;
            if (utr != null)
            {
                ProcessUserRecord(utr);

                return;
            }

            WorkflowTrackingRecord wtr = record as WorkflowTrackingRecord;
            if (wtr != null)
            {
                // State machine workflow records.
                // Note: Workflow records can come before user records. Example: When loading a completed workflow for the first time the service will send the workflow completed event before user events are processed.
                ProcessWorkflowTrackingRecord(wtr);

                return;
            }
        }


        private void CreateWorkflowInstance()
        {
            int searchWorkflowTypeId = this.trackingService.WorkflowId;
            Guid callerInstanceId = this.parameters.CallerInstanceId;
            int buildVersion = this.parameters.WorkflowType.Assembly.GetName().Version.Build;

            this.internalWorkflowId = SearchTrackingDatabaseProvider.Instance.InsertWorkflowInstance(this.parameters.InstanceId, callerInstanceId, searchWorkflowTypeId, buildVersion);
        }


        #region Activity Events

        /// <summary>
        /// Only the Executing, Closed and Canceling statuses write anything; other statuses such as
        /// Initialized or Faulting fall through the switch.
        /// </summary>
        protected virtual void ProcessActivityRecord(ActivityTrackingRecord activityRecord)
        {

            switch (activityRecord.ExecutionStatus)
            {
                case ActivityExecutionStatus.Executing:
                    // Activities whose type is in the Obnevio.Workflow.DynamicallyGenerated
                    // namespace get no row and no cached id on start; a later close or cancel for
                    // them is still written, with activity id -1.
                    if (activityRecord.ActivityType.FullName.StartsWith("Obnevio.Workflow.DynamicallyGenerated."))
                        return;
                    long activityId = ProcessExecutingActivityRecord(activityRecord);
                    // A context guid g and activity sendMail give the key "g|sendMail". The same
                    // format is built in every handler that reads or fills the caches, so it must
                    // change everywhere at once or lookups stop matching.
                    string cacheKey = string.Format("{0}|{1}", activityRecord.ContextGuid, activityRecord.QualifiedName);
                    // Indexer assignment replaces an id left under the same key by an earlier run,
                    // where Add would throw.
                    activityIdCache[cacheKey] = activityId;
                    break;
                case ActivityExecutionStatus.Closed:
                    ProcessClosedActivityRecord(activityRecord);
                    break;
                case ActivityExecutionStatus.Canceling:
                    ProcessCancelledActivityRecord(activityRecord);
                    break;
            }
        }

        private long ProcessExecutingActivityRecord(ActivityTrackingRecord activityRecord)
        {
            // The event time is converted to UTC before it is stored; the returned id identifies
            // the new activity row.
            return SearchTrackingDatabaseProvider.Instance.RecordExecutingActivity(this.InternalWorkflowId, activityRecord.QualifiedName, activityRecord.ActivityType.FullName, activityRecord.ContextGuid, activityRecord.ParentContextGuid, activityRecord.EventDateTime.ToUniversalTime());
        }

        /// <summary>
        /// Writes an activity's close with the id cached when it started and any work time reported
        /// for it, removing both cache entries so a later run in the same context starts clean.
        /// Without a cached id the row gets -1; without reported work time the work time is null
        /// rather than zero.
        /// </summary>
        private void ProcessClosedActivityRecord(ActivityTrackingRecord activityRecord)
        {

            TimeSpan? workTime = null;

            string cacheKey = string.Format("{0}|{1}", activityRecord.ContextGuid, activityRecord.QualifiedName);

            long activityId;
            if (activityIdCache.TryGetValue(cacheKey, out activityId))
                activityIdCache.Remove(cacheKey);
            else
                activityId = -1; //use the default value

            TimeSpan tsWorkTime;
            if (workTimes.TryGetValue(cacheKey, out tsWorkTime))
            {
                workTime = tsWorkTime;
                //remove cache value before proccessing to avoid potential concurrency issues
                workTimes.Remove(cacheKey);
            }


            DateTime eventTime = activityRecord.EventDateTime.ToUniversalTime();
            string activityName = activityRecord.QualifiedName;
            Guid contextGuid = activityRecord.ContextGuid;
            SearchTrackingDatabaseProvider.Instance.RecordClosedActivity(this.InternalWorkflowId, activityName, contextGuid, eventTime, workTime, activityId);
        }

        /// <summary>
        /// Returns and removes the summed work time for a key; when none was reported it returns
        /// TimeSpan.Zero, where the close handler passes null instead.
        /// </summary>
        protected virtual TimeSpan GetActivityWorkTime(string key)
        {
            TimeSpan activityWorkTime;
            if (workTimes.TryGetValue(key, out activityWorkTime))
            {
                workTimes.Remove(key);
                return activityWorkTime;
            }
            return TimeSpan.Zero;
        }


        /// <summary>
        /// Writes a cancelled activity with its cached id or -1. Cached work time is removed but
        /// not passed on, so time reported for a cancelled activity is not stored. The termination
        /// handler also calls this with records it builds, which carry only a name, a context guid
        /// and the current time.
        /// </summary>
        private void ProcessCancelledActivityRecord(ActivityTrackingRecord activityRecord)
        {
            long activityId;

            string cacheKey = string.Format("{0}|{1}", activityRecord.ContextGuid, activityRecord.QualifiedName);
            if (activityIdCache.TryGetValue(cacheKey, out activityId))
            {
                activityIdCache.Remove(cacheKey);
            }
            else
            {
                activityId = -1; // Use default value.
            }

            TimeSpan workTime;
            if (workTimes.TryGetValue(cacheKey, out workTime))
            {
                workTimes.Remove(cacheKey);
            }

            DateTime eventTime = activityRecord.EventDateTime.ToUniversalTime();
            string activityName = activityRecord.QualifiedName;
            Guid contextGuid = activityRecord.ContextGuid;

            SearchTrackingDatabaseProvider.Instance.RecordCancelledActivity(this.InternalWorkflowId, activityName, contextGuid, eventTime, activityId);
        }
        #endregion

        #region Workflow Events
        /// <summary>
        /// Loaded and Resumed are both stored as Executing, and Terminated and Aborted share one
        /// handler; Unloaded, Changed, Created, Persisted and any other event write nothing.
        /// </summary>
        protected virtual void ProcessWorkflowTrackingRecord(WorkflowTrackingRecord workflowRecord)
        {

            switch (workflowRecord.TrackingWorkflowEvent)
            {
                case TrackingWorkflowEvent.Resumed:
                case TrackingWorkflowEvent.Loaded:
                    ProcessExecutingWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Suspended:
                    ProcessSuspendedWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Completed:
                    ProcessCompletedWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Terminated:
                case TrackingWorkflowEvent.Aborted:
                    ProcessTerminatedWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Exception:
                    ProcessExceptionWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Started:

                    // Started is handled only when the service does not ask to delay recording;
                    // then the instance row is created now, otherwise it waits for the first
                    // record that needs the id.
                    if (!this.trackingService.ShouldDelayWorkflowRecording(null))
                        ProcessCreatedWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Idle:
                    ProcessIdleWorkflowRecord(workflowRecord);
                    break;
                case TrackingWorkflowEvent.Unloaded:
                case TrackingWorkflowEvent.Changed:
                case TrackingWorkflowEvent.Created:
                case TrackingWorkflowEvent.Persisted:
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles Terminated and Aborted. The status defaults to Aborted, but a termination
        /// message starting with "~completed~" is treated as a completion: the prefix is stripped
        /// and the rest stored as a warning, so "~completed~done early" stores Completed with the
        /// warning "done early". Any other non-empty message is stored as an error at most once per
        /// minute. Afterwards each activity the database still lists as executing is cancelled, and
        /// then the final status is written.
        /// </summary>
        private void ProcessTerminatedWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {
            SearchTrackingDatabaseProvider provider = SearchTrackingDatabaseProvider.Instance;
            TrackingWorkflowTerminatedEventArgs args = workflowRecord.EventArgs as TrackingWorkflowTerminatedEventArgs;
            WorkflowStatusProxy status = WorkflowStatusProxy.Aborted;


            // Missing event args or a missing exception give an empty message, which skips both
            // exception writes but still cancels the open activities and records the status.
            string message = (args == null || args.Exception == null) ? string.Empty : args.Exception.Message;
            if (message != null && message.StartsWith("~completed~"))
            {
                message = message.Substring("~completed~".Length);
                status = WorkflowStatusProxy.Completed;
            }
            if (string.IsNullOrEmpty(message) == false)
            {
                if (status == WorkflowStatusProxy.Completed)
                {
                    provider.RecordWorkflowException(
                            this.InternalWorkflowId,
                            workflowRecord.EventDateTime.ToUniversalTime(),
                            parameters.WorkflowType.Name,
                            parameters.WorkflowType,
                            message,
                            ActivityMessageType.Warning
                        );
                }
                else if (this.ShouldProcessException(string.Empty, workflowRecord.EventDateTime, message))
                {
                    // The empty activity name puts all workflow-level terminations under one
                    // duplicate-filter key; here the whole exception is stored, while the
                    // completed case above stores only the stripped text.
                    provider.RecordWorkflowException(
                           this.InternalWorkflowId,
                           workflowRecord.EventDateTime.ToUniversalTime(),
                           parameters.WorkflowType.Name,
                           parameters.WorkflowType,
                           args.Exception,
                           ActivityMessageType.Error
                       );

                }
            }

            //Close all activities with status Executing or Initialized
            try
            {
                // Cancelling through ProcessCancelledActivityRecord also clears the cached ids and
                // work times of these activities. A failure while reading or cancelling is logged
                // as a warning and swallowed, so the status below is still written.
                foreach (KeyValuePair<string, Guid> activityInfo in provider.GetExecutingActivities(parameters.InstanceId))
                {
                    ActivityTrackingRecord record = new ActivityTrackingRecord();
                    record.QualifiedName = activityInfo.Key;
                    record.ContextGuid = activityInfo.Value;
                    // The cancellation time is the current UTC time, not the time of the
                    // termination event.
                    record.EventDateTime = DateTime.UtcNow;

                    this.ProcessCancelledActivityRecord(record);
                }

            }
            catch (Exception ex)
            {
                WfLog.HandleActivityWarning(ex);
            }
            // The previous status is passed before it is replaced, so the provider receives the
            // transition from the last stored status.
            provider.RecordWorkflowStatus(this.InternalWorkflowId, workflowRecord.EventDateTime.ToUniversalTime(), status, this.lastStatus);
            this.lastStatus = status;
        }

        /// <summary>
        /// Writes Suspended against the previous status and keeps it for the next transition.
        /// </summary>
        private void ProcessSuspendedWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {
            SearchTrackingDatabaseProvider.Instance.RecordWorkflowStatus(
                this.InternalWorkflowId,
                workflowRecord.EventDateTime.ToUniversalTime(),
                WorkflowStatusProxy.Suspended,
                this.lastStatus
            );

            this.lastStatus = WorkflowStatusProxy.Suspended;
        }

        /// <summary>
        /// Both Resumed and Loaded arrive here, so an instance loaded again from persistence is
        /// stored as Executing.
        /// </summary>
        private void ProcessExecutingWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {
            SearchTrackingDatabaseProvider.Instance.RecordWorkflowStatus(
                this.InternalWorkflowId,
                workflowRecord.EventDateTime.ToUniversalTime(),
                WorkflowStatusProxy.Executing,
                this.lastStatus
            );

            this.lastStatus = WorkflowStatusProxy.Executing;
        }

        /// <summary>
        /// Reading InternalWorkflowId inserts the instance row if needed; the value is not used. No
        /// status row is written here, so Created only shows up as the previous status of the next
        /// status write.
        /// </summary>
        private void ProcessCreatedWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {
            //Makes sure the workflow instance has been inserted.
            long workflowId = this.InternalWorkflowId;

            this.lastStatus = WorkflowStatusProxy.Created;
        }

        /// <summary>
        /// Although this is not a probable scenario, this method will only record a unique exception once per minute.
        /// This should only occur where an exception is thrown in an activity's Execute method, and it is not done within the 
        /// try block of an ExceptionFaultActivity.
        /// </summary>
        private void ProcessExceptionWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {

            Exception ex = null;
            string activityName = string.Empty;
            Type activityType = null;

            // With no exception args, or args without an exception, nothing is written. A message
            // already seen for the same activity path in the same minute returns before the
            // activity type is looked up.
            TrackingWorkflowExceptionEventArgs args = workflowRecord.EventArgs as TrackingWorkflowExceptionEventArgs;
            if (args != null)
            {
                activityName = args.OriginalActivityPath;
                if (args.Exception != null)
                {
                    ex = args.Exception;
                    if (!this.ShouldProcessException(args.OriginalActivityPath, workflowRecord.EventDateTime, ex.Message))
                        return;
                }
                if (this.parameters.RootActivity != null)
                {
                    // The type comes from looking up the original activity path under the root
                    // activity; if the root is missing or the name is not found, the type stays
                    // null.
                    Activity activity = this.parameters.RootActivity.GetActivityByName(activityName);
                    if (activity != null)
                        activityType = activity.GetType();
                }
            }
            if (ex == null)
                return;
            // Exceptions that LFSOException.IsLFSOException recognises are wrapped in a new
            // LFSOException, so the wrapper is what gets the context data, the log entry and the
            // stored row.
            if (LFSOException.IsLFSOException(ex))
                ex = new LFSOException(ex);

            #region AddErrorData
            // Context goes into the exception's Data dictionary before logging, so the error log
            // sees the activity name, type and instance id; existing entries under these keys are
            // overwritten.
            ex.Data["ActivityName"] = activityName;
            ex.Data["ActivityType"] = activityType;
            ex.Data["InstanceId"] = this.parameters.InstanceId;
            #endregion
            WfLog.HandleActivityError(ex);
            

            SearchTrackingDatabaseProvider.Instance.RecordWorkflowException(
                   this.InternalWorkflowId,
                   workflowRecord.EventDateTime.ToUniversalTime(),
                   activityName,
                   activityType,
                   ex,
                   ActivityMessageType.Error
               );

        }

        /// <summary>
        /// Returns true and remembers the message when this activity name has no entry with the
        /// same message in the same minute, otherwise false. Times are cut to the minute, so the
        /// same message at 10:15:02 and 10:15:59 counts once, while one at 10:16:00 is recorded
        /// again. DateTime equality compares ticks only, so the Kind of the incoming time plays no
        /// part. The lists only grow until the instance completes or terminates.
        /// </summary>
        private bool ShouldProcessException(string activityName, DateTime time, string message)
        {
            DateTime minuteOfException = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0); //Create a new time with seconds and milli-seconds zeroed.
            if (this.recordedExceptions.ContainsKey(activityName))
            {
                foreach (ErrorInfo info in recordedExceptions[activityName])
                    if ((info.Time == minuteOfException) && (info.Message == message))
                        return false;
            }
            else
            {
                // The first message for a name creates its list; the message itself is added below
                // in both branches.
                recordedExceptions.Add(activityName, new List<ErrorInfo>());
            }

            ErrorInfo newInfo = new ErrorInfo();
            newInfo.Time = minuteOfException;
            newInfo.Message = message;
            recordedExceptions[activityName].Add(newInfo);
            return true;
        }

        /// <summary>
        /// Writes Completed against the previous status; a termination carrying the completed
        /// prefix reaches the same status through the termination handler instead.
        /// </summary>
        private void ProcessCompletedWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {
            SearchTrackingDatabaseProvider.Instance.RecordWorkflowStatus(
                this.InternalWorkflowId,
                workflowRecord.EventDateTime.ToUniversalTime(),
                WorkflowStatusProxy.Completed,
                this.lastStatus
            );

            this.lastStatus = WorkflowStatusProxy.Completed;
        }

        /// <summary>
        /// Idle is stored as its own status and becomes the previous status for the next
        /// transition.
        /// </summary>
        private void ProcessIdleWorkflowRecord(WorkflowTrackingRecord workflowRecord)
        {
            SearchTrackingDatabaseProvider.Instance.RecordWorkflowStatus(
                   this.InternalWorkflowId,
                   workflowRecord.EventDateTime.ToUniversalTime(),
                   WorkflowStatusProxy.Idle,
                   this.lastStatus
               );
            this.lastStatus = WorkflowStatusProxy.Idle;
        }

        #endregion

        #region user events
        /// <summary>
        /// Keys wrapped in braces, such as {12} or {30}, are first offered to ProcessUserData. Keys
        /// it does not handle, such as {30} to {33}, and all keys without braces go to the activity
        /// message handler.
        /// </summary>
        private void ProcessUserRecord(UserTrackingRecord userRecord)
        {
            if (RegExUtility.IsMatch(userRecord.UserDataKey, @"^{.*}$", false))
            {
                if (ProcessUserData(userRecord))
                    return;
            }

            ProcessActivityMessageEvent(userRecord);
        }

        /// <summary>
        /// Returns true for each key it names, even when a tracking option switches the write off,
        /// so those records never reach the message handler; only unknown keys return false. {10},
        /// {23} and {40} are handled whatever the options; each other key is tied to one option
        /// flag.
        /// </summary>
        private bool ProcessUserData(UserTrackingRecord userRecord)
        {
            switch (userRecord.UserDataKey)
            {
                case "{12}":
                    if (this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.StartingEntries))
                        ProcessEntryEvent(userRecord, true);
                    break;
                case "{11}":
                    if (this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.AllOtherEntries))
                        ProcessEntryEvent(userRecord, false);
                    break;
                case "{10}":
                    ProcessWorkflowInfoEvent(userRecord);
                    break;
                case "{20}":
                    // {20}, {21} and {22} share one handler, which reads the key again to choose
                    // error, warning or plain message.
                    if (this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.ActivityErrors))
                        ProcessWorkflowWarningEvent(userRecord);
                    break;
                case "{21}":
                    if (this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.ActivityWarnings))
                        ProcessWorkflowWarningEvent(userRecord);
                    break;
                case "{22}":
                    if (this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.ActivityMessages))
                        ProcessWorkflowWarningEvent(userRecord);
                    break;
                case "{23}":
                    {

                        //Record a running total of the amount of time spent in this particular activity and all related tasks
                        object userData = userRecord.UserData;
                        // Reports for one activity context are summed: 2 s and then 3 s leave 5 s
                        // under the key until the activity closes. A TimeSpan is used as is, a
                        // long is read as ticks, and any other data is ignored.
                        string cacheKey = string.Format("{0}|{1}", userRecord.ContextGuid, userRecord.QualifiedName);


                        TimeSpan? newWorkTime = new Nullable<TimeSpan>();
                        if (userData is TimeSpan)
                        {
                            newWorkTime = (TimeSpan)userData;
                        }
                        else if (userData is long)
                        {
                            newWorkTime = TimeSpan.FromTicks((long)userData);
                        }

                        if (newWorkTime != null)
                        {
                            TimeSpan temp;
                            if (workTimes.TryGetValue(cacheKey, out temp))
                            {
                                newWorkTime = newWorkTime + temp;
                            }

                            // Indexer assignment adds the first total or replaces the running one.
                            workTimes[cacheKey] = newWorkTime.Value;
                        }
                    }

                    break;
                case "{40}":
                    {
                        var value = userRecord.UserData;
                        // The payload is passed on unchanged as input parameters; its shape is
                        // left to the provider.
                        this.ProcessWorkflowParameters(value, true);
                        break;
                    }
                default:
                    return false;//Lets the default portion of ProcessUserRecord execute.
            }

            return true;
        }

        private void ProcessWorkflowParameters(object value, bool inputParameters)
        {
            SearchTrackingDatabaseProvider.Instance.RecordWorkflowParameters(this.InternalWorkflowId, value, inputParameters, false);
        }

        /// <summary>
        /// The key sets the message type: {21} is a warning, {20} an error, and {22} or anything
        /// else is unspecified and skips logging. Logging and storing are separate steps. An
        /// Exception payload is logged as error or warning with context in its Data, while other
        /// data is turned into text and logged only for errors. Every key then stores one row: the
        /// exception itself when present, otherwise its text.
        /// </summary>
        private void ProcessWorkflowWarningEvent(UserTrackingRecord userRecord)
        {
            ActivityMessageType messageType;
            bool log = true;
            switch (userRecord.UserDataKey)
            {
                case "{21}":
                    messageType = ActivityMessageType.Warning;
                    break;
                case "{20}":
                    messageType = ActivityMessageType.Error;
                    break;
                case "{22}":
                default:
                    log = false;
                    messageType = ActivityMessageType.Unspecified;
                    break;
            }
            bool isError = userRecord.UserDataKey == "{20}";


            SearchTrackingDatabaseProvider provider = SearchTrackingDatabaseProvider.Instance;

            if (log)
            {
                // The payload exception is annotated in place, so the added Data entries are still
                // on it when the same object is stored below.
                Exception exceptionWithErrorInformation = userRecord.UserData as Exception;
                if (exceptionWithErrorInformation != null)
                {
                    exceptionWithErrorInformation.Data["ActivityName"] = userRecord.QualifiedName;
                    exceptionWithErrorInformation.Data["ActivityType"] = userRecord.ActivityType.AssemblyQualifiedName;
                    exceptionWithErrorInformation.Data["InstanceId"] = this.parameters.InstanceId;
                    if (isError)
                        WfLog.HandleActivityError(exceptionWithErrorInformation);
                    else
                        WfLog.HandleActivityWarning(exceptionWithErrorInformation);

                    
                }
                else//Exception not given. This means we are logging a Message.
                {
                  
                    string details;
                    try
                    {
                        // If the conversion throws, the failure is logged and its message is used
                        // as the details.
                        details = Convert.ToString(userRecord.UserData);

                    }
                    catch (Exception ex)
                    {
                        WfLog.HandleActivityError(ex);
                        details = ex.Message;
                    }
                    // Wrapping the text in an exception lets it carry the same context keys into
                    // the error log.
                    Exception ex2 = new Exception(details);
                    ex2.Data["ActivityName"] = userRecord.QualifiedName;
                    ex2.Data["ActivityType"] = userRecord.ActivityType.AssemblyQualifiedName;
                    ex2.Data["InstanceId"] = this.parameters.InstanceId;

                    if (isError) 
                        WfLog.HandleActivityError(ex2);
                    
                }
                
            }


            // The stored row matches the logging branch: an exception is passed whole, anything
            // else as its string form, with the message type chosen above.
            if (userRecord.UserData is Exception)
            {
                provider.RecordWorkflowException(
                       this.InternalWorkflowId,
                       userRecord.EventDateTime.ToUniversalTime(),
                       userRecord.QualifiedName,
                       userRecord.ActivityType,
                       userRecord.UserData as Exception,
                       messageType
                   );
            }
            else
            {
                string details = string.Empty;
                try
                {
                    details = Convert.ToString(userRecord.UserData);

                }
                catch (Exception ex)
                {
                    WfLog.HandleActivityError(ex);
                    details = ex.Message;
                }
                provider.RecordWorkflowException(
                        this.InternalWorkflowId,
                        userRecord.EventDateTime.ToUniversalTime(),
                        userRecord.QualifiedName,
                        userRecord.ActivityType,
                        details,
                        messageType
                    );
            }


        }
        /// <summary>
        /// Reads instance details from either of two payload types. WorkflowInstanceInformation
        /// gives rule name and user from its Parameters dictionary plus the version.
        /// ObnevioWorkflowInformation also gives the workflow id and the parent id. With neither,
        /// the defaults are written: empty rule name, null user, zero version and id, and
        /// Guid.Empty.
        /// </summary>
        private void ProcessWorkflowInfoEvent(UserTrackingRecord userRecord)
        {
            WorkflowInstanceInformation info = userRecord.UserData as WorkflowInstanceInformation;
            string ruleName = string.Empty;
            string user = null;
            int workflowVersion = 0;
            int workflowId = 0;
            Guid parentWorkflowId = Guid.Empty;
            if (info != null)
            {
                if (info.Parameters.ContainsKey("RuleName"))
                    ruleName = info.Parameters["RuleName"] as string;
                if (info.Parameters.ContainsKey("User"))
                    user = info.Parameters["User"] as string;
                

                workflowVersion = info.Version;
            }
            else
            {
                ObnevioWorkflowInformation lInfo = userRecord.UserData as ObnevioWorkflowInformation;
                if (lInfo != null)
                {
                    ruleName = lInfo.RuleName;
                    user = lInfo.User;
                    workflowVersion = lInfo.Version;
                    workflowId = lInfo.WorkflowId;
                    if (lInfo.ParentWorkflowId.HasValue)
                        parentWorkflowId = lInfo.ParentWorkflowId.Value;
                }
            }
            SearchTrackingDatabaseProvider.Instance.UpdateWorkflowInformation(this.InternalWorkflowId, ruleName, user, workflowVersion, workflowId, parentWorkflowId, userRecord.EventDateTime.ToUniversalTime());
            //Note: rule execution does not log the workflow status changing (it just changes it from null to true)
            //So althought the workflow started logging fine, it may not fire off the status change event unless
            //some activity runs.
            this.lastStatus = WorkflowStatusProxy.Executing;

            //This is a fake 'activity'. So we can have cancel all 'activities' on exit and have a root in the event log item
            long activityId = SearchTrackingDatabaseProvider.Instance.RecordExecutingActivity(this.InternalWorkflowId, userRecord.QualifiedName, userRecord.ActivityType.FullName, userRecord.ContextGuid, userRecord.ParentContextGuid, userRecord.EventDateTime.ToUniversalTime());
            // Caching the id under this record's context key lets later messages, and a close or
            // cancel of that context, refer to this row.
            string cacheKey = string.Format("{0}|{1}", userRecord.ContextGuid, userRecord.QualifiedName);
            activityIdCache[cacheKey] = activityId;
        }

        /// <summary>
        /// Stores an entry only when the payload is an EntryInformation82 with a non-zero Id and a
        /// non-blank FullPath; any other payload is ignored. startingEntry is true for {12} records
        /// and false for {11}.
        /// </summary>
        private void ProcessEntryEvent(UserTrackingRecord userRecord, bool startingEntry)
        {
            if (!(userRecord.UserData is EntryInformation82))
            {
                return;
            }

            EntryInformation82 entryInfo = (EntryInformation82)userRecord.UserData;
            if (entryInfo.Id == 0)
            {
                // 0: Do not log entry
                return;
            }

            if (string.IsNullOrWhiteSpace(entryInfo.FullPath))
            {
                // This can occur if the service does not have permission to view the entry.
                // We cannot log a hyperlink to the entry. 
                return;
            }

            SearchTrackingDatabaseProvider.Instance.RecordEntry(this.InternalWorkflowId, userRecord.QualifiedName, userRecord.ActivityType, entryInfo, startingEntry);
        }

        /// <summary>
        /// Stores a message row for user records that ProcessUserData did not take. {30} and {33}
        /// carry a Pair of condition and value and depend on ActivityTasks, {31} and {32} on
        /// Conditions, and every other key on Tokens. A ConditionTrackData payload supplies Name
        /// and Trace instead. Otherwise the payload's string form is used, unless the Pair already
        /// gave a value. If the conversion throws, it is traced and the record is dropped.
        /// </summary>
        protected virtual void ProcessActivityMessageEvent(UserTrackingRecord userRecord)
        {
            SearchTrackingDatabaseProvider provider = SearchTrackingDatabaseProvider.Instance;


            string resultValue = string.Empty;
            string resultCondition = null;
            bool trackRecord = true;
            bool convertToString = true;

            switch (userRecord.UserDataKey)
            {
                case "{30}":
                case "{33}":
                    trackRecord = this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.ActivityTasks);
                    Obnevio.Collections.Pair<string, string> result = userRecord.UserData as Obnevio.Collections.Pair<string, string>;
                    // A {30} or {33} record without a Pair payload is dropped, whatever the option
                    // says.
                    if (result == null)
                        return;
                    resultCondition = result.First;
                    resultValue = result.Second;
                    convertToString = false;
                    break;
                case "{31}":
                case "{32}":
                    trackRecord = this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.Conditions);
                    break;
                default:
                    trackRecord = this.trackingService.WorkflowTrackingOptions.HasFlag(WorkflowTrackingOptionTypes.Tokens);
                    break;
            }

            if (trackRecord)
            {

                if (userRecord.UserData is ConditionTrackData)
                {
                    ConditionTrackData dictionaryEntry = (ConditionTrackData)userRecord.UserData;
                    resultValue = dictionaryEntry.Trace;
                    resultCondition = dictionaryEntry.Name;
                }
                else if (string.IsNullOrEmpty(resultValue) && convertToString)
                {
                    try
                    {
                        resultValue = Convert.ToString(userRecord.UserData);
                    }
                    catch (Exception ex)
                    {
                        WfLog.Trace(ex);
                        return;
                    }
                }

                Guid contextGuid = userRecord.ContextGuid;
                string userKey = userRecord.UserDataKey;
                DateTime eventTime = userRecord.EventDateTime.ToUniversalTime();
                string cacheKey = string.Format("{0}|{1}", contextGuid, userRecord.QualifiedName);
                long activityId;
                // A message links to its activity row only while that id is cached, that is
                // between the activity's start and its close or cancel; otherwise -1 is stored.
                if (!activityIdCache.TryGetValue(cacheKey, out activityId))
                    activityId = -1;

                provider.RecordActivityMessage(
                        this.InternalWorkflowId, userRecord.QualifiedName, contextGuid, userKey, resultValue, resultCondition, eventTime, true, activityId,false
                    );

            }
        }

        /// <summary>
        /// One recorded exception: the minute it fell in and its message, compared by
        /// ShouldProcessException.
        /// </summary>
        private struct ErrorInfo
        {
            public DateTime Time { get; set; }
            public string Message { get; set; }
        }


        #endregion

        #region Helper Classes
        /// <summary>
        /// Named dictionary types for the three per-channel caches; they add no behaviour to
        /// Dictionary.
        /// </summary>
        private class RecordedExceptionsCache : Dictionary<string, List<ErrorInfo>> { }
        private class WorkTimesCache : Dictionary<string, TimeSpan> { }
        private class ActivityIdCache : Dictionary<string, long> { }

        /// <summary>
        /// Adds to SimpleWorkTimeTrace the managed id of the thread that constructs it and two
        /// performance counter time fields, which the constructor does not set. Creating the
        /// performance counter is wrapped so that any failure is ignored.
        /// </summary>
        private class ComplexWorkTimeTrace : SimpleWorkTimeTrace
        {
            public ComplexWorkTimeTrace()
                : base()
            {
                //To get a native OS thread id
                AppDomain.GetCurrentThreadId();

                //To get a managed thread id
                this.ManagedThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

                try
                {
                    //Use this PerfromanceCounter to retrieve a native thread ID
                    PerformanceCounter perfCounter = new PerformanceCounter("Threading", "", true);
                }
                catch
                {
                }

            }

            public int ManagedThreadId { get; set; }
            public long StartPerfCounterTime { get; set; }
            public long EndPerfCounterTime { get; set; }
        }
        /// <summary>
        /// Holds a single work time value.
        /// </summary>
        private class SimpleWorkTimeTrace
        {
            public TimeSpan WorkTime { get; set; }
        }




        #endregion
    }
}
