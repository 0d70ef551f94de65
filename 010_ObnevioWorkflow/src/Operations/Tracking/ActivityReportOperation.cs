/*
 * Builds a report of running workflow activities for the caller. Initialize resolves the filter
 * options in one of two ways. They come straight from the "Value" parameter, or they are replaced
 * by a saved filter's options when a filter id is present, either inside those options or as the
 * id parameter. It also resolves the caller's culture and time zone, falling back to the server's
 * current ones. Execute queries the running activities and drops those whose workflow the caller
 * may not view, then returns the list inline or as a staged binary download.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Threading;

namespace Obnevio.Workflow.Operations.Tracking
{
    /// <summary>
    /// Reports on the activity of all currently running workflows.
    /// </summary>
    internal sealed class ActivityReportOperation : WcfOperationBase
    {
        /// <summary>
        /// Passed to the query as its second argument; stays true when the "Flag" parameter is
        /// absent.
        /// </summary>
        private bool activityReport = true;
        private FilterOptions options;
        private TimeZoneInfo localTimeZone;
        private CultureInfo localCulture;

        protected override KnownOperation Operation
        {
            get
            {
                return KnownOperation.ActivityReport;
            }
        }

        public override void Initialize(WcfOperationContext context)
        {
            this.options = context.Parameters.GetParameter<FilterOptions>("Value");
            this.activityReport = context.Parameters.GetNullableParameter<bool>("Flag") ?? true;
            // Options carrying a FilterId point to a saved filter, so the stored options replace
            // what was sent; with no options at all, the request's id parameter is tried instead.
            if (this.options == null || this.options.FilterId.HasValue)
            {
                Guid? filterId = null;
                if (this.options != null)
                {
                    filterId = this.options.FilterId;
                }
                else
                {
                    filterId = context.Parameters.GetIdParameter<Guid>();
                }

                if (filterId.HasValue) // we only pass the filter id on the new-style queries.
                {
                    using (SearchFilterProvider filterProvider = new SearchFilterProvider())
                    {
                        Filter filter = filterProvider.GetFilter(filterId.Value);
                        this.options = filter.Options;
                    }
                }
            }

            string requestTimeZone = context.Parameters.GetParameter<string>("TimeZone");
            // Culture arrives as an LCID; an unknown value makes the CultureInfo constructor
            // throw, which is logged and replaced by the thread's current culture.
            int culture = context.Parameters.GetNullableParameter<int>("Culture") ?? CultureInfo.CurrentCulture.LCID;
            try
            {
                this.localCulture = new CultureInfo(culture);
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
                this.localCulture = CultureInfo.CurrentCulture;
            }

            try
            {
                // An empty string or a time zone string that fails to deserialize falls back to
                // the server's local zone.
                this.localTimeZone = string.IsNullOrEmpty(requestTimeZone) ? TimeZoneInfo.Local : TimeZoneInfo.FromSerializedString(requestTimeZone);
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
                this.localTimeZone = TimeZoneInfo.Local;
            }

            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            List<RunningActivityFullData> allRunningActivities = new List<RunningActivityFullData>();
            // With no options resolved (no Value and no usable id), the query is skipped and an
            // empty list goes through the rest of the method.
            if (this.options != null)
            {
                using (ActivityReportQuery rptQuery = new ActivityReportQuery())
                {
                    rptQuery.LocalDate = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, this.localTimeZone);
                    rptQuery.LocalCulture = this.localCulture;
                    rptQuery.TimeZone = this.localTimeZone;
                    allRunningActivities = rptQuery.GetAllRunningActivities(this.options, this.activityReport);
                }
            }

            IPrincipal currentPrinc = Thread.CurrentPrincipal;
            IPrincipal delegatedPrinc = PermissionChecker.GetPrincipalFromOperationContext(context);
            // Walks backwards so that RemoveAt does not shift the entries still to be checked.
            for (int i = allRunningActivities.Count - 1; i >= 0; i--)
            {
                if (!PermissionChecker.IsAuthorizedToViewWorkflow(allRunningActivities[i].Id, currentPrinc, delegatedPrinc))
                {
                    allRunningActivities.RemoveAt(i);
                }
            }

            // Older clients always get the list inline; newer ones get it inline only below 1000
            // entries, so 999 rows come back directly while 1000 rows come back as a transfer id.
            if (context.ClientVersion < WcfClientVersion.LF10_0 || allRunningActivities.Count < 1000)
            {
                return WcfOperationResult.Create(new RunningActivitiesResults(allRunningActivities));
            }
            RunningActivitiesResults running = new RunningActivitiesResults(allRunningActivities);
            BinaryFileDownload download = new BinaryFileDownload(running);
            context.PendingDownload = download;
            return WcfOperationResult.Create(context.PendingDownload.TransferId);
        }
    }
}
