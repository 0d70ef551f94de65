using System;
using System.Collections.Generic;
using System.Globalization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>The server's reports over its tracking (<see cref="WorkflowDatabase.Reporting"/>).</summary>
    public class WorkflowReporting
    {
        private readonly WorkflowConnection connection;

        internal WorkflowReporting(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The server's report of the workflows whose instances the criteria find (its activity report
        /// operation RetrieveActivityReportData, in this user's time zone and culture): one line per workflow version, by
        /// workflow id, those after the criteria's SearchId. activityReport chooses the server's
        /// activity report counting, else its instance report counting.
        /// </summary>
        public List<RunningActivitiesResult> CreateActivityReport(SearchFilterOptions options, bool activityReport)
        {
            OperationCommand command = new OperationCommand(KnownOperation.RetrieveActivityReportData);
            command.SetParameter("Value", options.ToFilterOptions());
            command.SetParameter("Flag", activityReport);
            command.SetParameter("TimeZone", TimeZoneInfo.Local.ToSerializedString());
            command.SetParameter("Culture", CultureInfo.CurrentCulture.LCID);
            OperationResult result = this.connection.ExecuteCommand(command);
            List<RunningActivityFullData> found;
            if (result == null)
            {
                found = new List<RunningActivityFullData>();
            }
            else if (result.PendingDownload.HasValue)
            {
                found = this.connection.TransferItems<RunningActivityFullData>(new ItemData { TransferId = result.PendingDownload.Value });
            }
            else
            {
                found = (RunningActivitiesResults)result.Value ?? new List<RunningActivityFullData>();
            }
            return found.ConvertAll(data => new RunningActivitiesResult(data));
        }
    }
}
