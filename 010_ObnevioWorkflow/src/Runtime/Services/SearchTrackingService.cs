/*
 * Supplies the workflow runtime with one shared tracking profile and a SearchTrackingChannel for
 * each tracked instance, and writes instance errors straight to the search tracking database.
 * Every profile request returns the same static profile, whatever the instance, type or version
 * asked for. That profile subscribes to all activity statuses, all workflow events and all user
 * track points. Per-workflow settings, such as the tracking option flags and the delayed-writing
 * switch, are read from the server options for the workflow ID the runtime reports. The option
 * flags are cached and re-read only after a configurable interval.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime.Tracking;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Database;
namespace Obnevio.Workflow.Runtime.Services
{
    /// <summary>
    /// Database tracing for the Workflow Server.
    /// </summary>
    public class SearchTrackingService : TrackingService, ISearchTrackingService
    {
        /// <summary>
        /// Cached option flags, valid only after the first WorkflowTrackingOptions read. That first
        /// read always refreshes, because lastTrackingOptionsRefresh starts at DateTime.MinValue.
        /// </summary>
        private WorkflowTrackingOptionTypes trackingOptions = WorkflowTrackingOptionTypes.None;
        private DateTime lastTrackingOptionsRefresh = DateTime.MinValue;
        /// <summary>
        /// The one-minute start value is replaced on the first refresh by the
        /// TrackingOptionRefreshFrequency option, read as whole seconds.
        /// </summary>
        private TimeSpan trackingOptionsRefreshCooldown = TimeSpan.FromMinutes(1);
        private static TrackingProfile theProfile = null;

        #region Properties
        /// <summary>
        /// Gets the options that determine how the workflow will be traced.
        /// </summary>
        public WorkflowTrackingOptionTypes WorkflowTrackingOptions
        {
            get
            {
                // Re-reads only when the elapsed time is strictly greater than the cooldown. With
                // a frequency of 30, calls within 30 s of the last refresh return the cached
                // flags; with 0, nearly every call re-reads the options.
                if (DateTime.UtcNow - this.lastTrackingOptionsRefresh > this.trackingOptionsRefreshCooldown)
                {
                    OptionsSystem id = ServerApplication.GetOptions();
                    int workflowId = this.Runtime.GetWorkflowId();
                    trackingOptions = (WorkflowTrackingOptionTypes)id.GetWorkflowOption(workflowId, WorkflowServerOptionType.WorkflowTrackingOptions, true);
                    trackingOptionsRefreshCooldown = TimeSpan.FromSeconds((int)id.GetWorkflowOption(workflowId, WorkflowServerOptionType.TrackingOptionRefreshFrequency, true));
                    lastTrackingOptionsRefresh = DateTime.UtcNow;
                    // Logs the flags in hexadecimal, so a value of 26 appears as 1A.
                    WfLog.Trace("Workflow {0}:{1} tracking options: {2}", this.Runtime.Name, workflowId, ((int)trackingOptions).ToString("X"));
                }
                return this.trackingOptions;
            }
        }

        /// <summary>
        /// Returns true if the data records for this workflow should be written using a background thread.
        /// </summary>
        internal bool ShouldDelayWorkflowRecording(int? workflowId)
        {
            // A null ID falls back to this runtime's workflow ID; the option is read again on
            // every call, with no caching.
            if (!workflowId.HasValue) workflowId = this.Runtime.GetWorkflowId();
            return (bool)ServerApplication.GetOptions().GetWorkflowOption(workflowId.Value, WorkflowServerOptionType.UseDelayedTracingServiceWriting, true);
        }

        /// <summary>
        /// Returns the Workflow ID of this workflow instance.
        /// </summary>
        internal int WorkflowId
        {
            get { return this.Runtime.GetWorkflowId(); }
        }
        #endregion

        #region Service management
        /// <summary>
        /// Gets invoked when the service is started.
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();
        }
        #endregion

        #region Abstract Methods

        protected override TrackingProfile GetProfile(Guid workflowInstanceId)
        {
            return InternalGetProfile();
        }
        private TrackingProfile InternalGetProfile()
        {
            return CreateTrackingProfile();
        }

        protected override TrackingProfile GetProfile(Type workflowType, Version profileVersionId)
        {
            return InternalGetProfile();
        }

        protected override TrackingChannel GetTrackingChannel(TrackingParameters parameters)
        {
            // A null argument is rejected before any channel is created; otherwise each call gets
            // its own new channel holding a reference back to this service.
            if (parameters == null)
                throw WER.NewArgumentNullException("parameters");
            return InternalGetTrackingChannel(parameters);
        }

        /// <summary>
        /// Always returns true, because CreateTrackingProfile never returns null.
        /// </summary>
        protected override bool TryGetProfile(Type workflowType, out TrackingProfile profile)
        {
            profile = InternalGetProfile();
            return profile != null;
        }

        /// <summary>
        /// Hands back the same shared profile as every other overload, so a reload never changes
        /// what is tracked.
        /// </summary>
        protected override bool TryReloadProfile(Type workflowType, Guid workflowInstanceId, out TrackingProfile profile)
        {
            profile = InternalGetProfile();
            return profile != null;
        }

        #endregion

        #region Internal implementation methods
        private TrackingChannel InternalGetTrackingChannel(TrackingParameters parameters)
        {
            //return a new channel instance
            return new SearchTrackingChannel(parameters, this);
        }

        private static TrackingProfile CreateTrackingProfile()
        {
            // Built once and kept in a static field, so every service instance and every workflow
            // shares one profile object.
            if (theProfile != null)
                return theProfile;

            TrackingProfile profile = new TrackingProfile();

            ActivityTrackPoint activityTrackPoint = new ActivityTrackPoint();
            ActivityTrackingLocation trackingLocation = new ActivityTrackingLocation(typeof(Activity));
            trackingLocation.MatchDerivedTypes = true;
            // Adding every ActivityExecutionStatus value, together with MatchDerivedTypes on
            // typeof(Activity), tracks each state change of every activity type.
            foreach (ActivityExecutionStatus status in Enum.GetValues(typeof(ActivityExecutionStatus)) as ActivityExecutionStatus[])
            {
                trackingLocation.ExecutionStatusEvents.Add(status);
            }
            activityTrackPoint.MatchingLocations.Add(trackingLocation);
            profile.ActivityTrackPoints.Add(activityTrackPoint);
            profile.Version = new Version(1, 0, 0, 0);

            WorkflowTrackPoint workflowTrackPoint = new WorkflowTrackPoint();
            WorkflowTrackingLocation workflowTrackingLocation = new WorkflowTrackingLocation();
            foreach (TrackingWorkflowEvent trackingWorkflow in Enum.GetValues(typeof(TrackingWorkflowEvent)) as TrackingWorkflowEvent[])
            {
                workflowTrackingLocation.Events.Add(trackingWorkflow);
            }
            workflowTrackPoint.MatchingLocation = workflowTrackingLocation;
            profile.WorkflowTrackPoints.Add(workflowTrackPoint);

            UserTrackPoint userTrackPoint = new UserTrackPoint();
            UserTrackingLocation userTrackingLoc = new UserTrackingLocation();
            userTrackingLoc.ActivityType = typeof(Activity);
            userTrackingLoc.MatchDerivedActivityTypes = true;
            userTrackingLoc.MatchDerivedArgumentTypes = true;
            // Object as the argument type, with derived argument types matched, lets user tracking
            // data of any type through.
            userTrackingLoc.ArgumentType = typeof(object);

            userTrackPoint.MatchingLocations.Add(userTrackingLoc);
            profile.UserTrackPoints.Add(userTrackPoint);

            // The second null check keeps a profile that another caller stored in the meantime, so
            // the stored instance is the one returned.
            if (theProfile == null)
                theProfile = profile;
            return theProfile;
        }

        #endregion

        #region ISearchTrackingService
        void ISearchTrackingService.TrackInstanceError(Guid instanceId, String activityName, Type activityType, Exception exception, ActivityMessageType activityMessageType)
        {
            // Stays -1 if GetInternalId throws, so a logged WorkflowID of -1 marks a failed lookup
            // rather than a failed write.
            long workflowInternalId = -1;
            try
            {
                workflowInternalId = SearchTrackingDatabaseProvider.Instance.GetInternalId(instanceId, false);
                // Only positive internal IDs are written; an instance with no tracking record
                // produces no error row and no log entry.
                if (workflowInternalId > 0)
                {
                    SearchTrackingDatabaseProvider.Instance.RecordWorkflowException(workflowInternalId, DateTime.UtcNow, activityName, activityType, exception, activityMessageType);
                }
            }
            catch (Exception ex)
            {
                // Failures are tagged with the instance context and logged, never rethrown, so
                // error tracking does not interrupt the caller.
                ex.Data["WorkflowID"] = workflowInternalId;
                ex.Data["InstanceId"] = instanceId;
                ex.Data["ActivityName"] = activityName;
                ex.Data["Message"] = exception.Message;
                ex.Data["Type"] = activityMessageType.ToString();
                WfLog.HandleException(ex, WorkflowLogLevel.Runtime);
            }
        }
        #endregion
    }
}
