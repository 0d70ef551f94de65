/*
 * Builds a workflow report as an XML file download. Initialize resolves the workflow from an Id
 * or, failing that, a name, and reads the report type and date-range option. It picks the caller's
 * culture and time zone, falling back to the server's own, and checks view permission on the
 * resolved workflow. Execute dispatches on the report type, and each report runner computes a UTC
 * date range through CalculateDates. The runner then streams the database helper's XML into a
 * BinaryFileDownload, hands that download to the context and returns only its transfer id.
 */
using System;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.ComponentModel.Objects;
using System.Xml;
using System.Globalization;
using Obnevio.Workflow.ComponentModel;
using static Obnevio.Workflow.CommonWorkflowSR;

namespace Obnevio.Workflow.Operations.Report
{
    public class WorkflowReportOperation : WcfOperationBase
    {
        int reportType;
        int dateRangeOption;
        int workflowId;
        string workflowName;
        TimeZoneInfo localTimeZone;
        CultureInfo localCulture;
        Calendar calendar;
        DateTime startDate;
        DateTime endDate;

        protected override KnownOperation Operation{get { return KnownOperation.WorkflowReportRequest;}}

        public override void Initialize(WcfOperationContext context)
        {
            int? id = context.Parameters.GetNullableParameter<int>("Id");
            // An Id that is absent, zero or negative falls back to a name lookup. For example, Id
            // 0 with a name whose lookup yields 12 gives workflowId 12, while an empty name or a
            // lookup result of null or 0 throws.
            if (id == null || id <= 0)
            {
                workflowName = context.Parameters.GetNameParameter();
                if (!String.IsNullOrEmpty(workflowName))
                    id = ServerApplication.Instance.GetWorkflowId(workflowName);
                if (id == null || id <= 0)
                    throw WER.NewArgumentNullException("Id");
            }
            int? type = context.Parameters.GetNullableParameter<int>("Type");
            if (type == null)
                throw WER.NewArgumentNullException("Type");
            // Flag is optional, and 0 selects the today range in CalculateDates.
            dateRangeOption = context.Parameters.GetNullableParameter<int>("Flag") ?? 0;
            var timezone = context.Parameters.GetParameter<string>("TimeZone");
            int cultureId = context.Parameters.GetNullableParameter<int>("Culture") ?? CultureInfo.CurrentCulture.LCID;
            // An LCID that CultureInfo cannot build throws here, and the report then uses the
            // server's current culture instead of failing.
            try
            {
                localCulture = new CultureInfo(cultureId);
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
                localCulture = CultureInfo.CurrentCulture;
            }
            try
            {
                // The time zone arrives in TimeZoneInfo's serialized string form; a missing or
                // unparsable value falls back to the server's local zone.
                localTimeZone = !string.IsNullOrEmpty(timezone) ? TimeZoneInfo.FromSerializedString(timezone) : TimeZoneInfo.Local;
            }
            catch (Exception ex)
            {
                WfLog.Trace(ex);
                localTimeZone = TimeZoneInfo.Local;
            }
            // The culture's calendar drives the month and year ranges, while its FirstDayOfWeek
            // drives the week ranges.
            calendar = localCulture.Calendar;
            reportType = (int)type;
            workflowId = (int)id;
            // Permission is checked against the resolved id, so a name-based request is authorized
            // for the workflow it actually maps to.
            PermissionChecker.CheckPermissionToViewWorkflow(workflowId, context);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            if (reportType == 0)
                return RunStatusReport(context);
            if (reportType == 1)
                return RunUserBPReport(context);
            // Any report type other than 0 or 1 is refused, with the offending value attached to
            // the exception data.
            Exception ex = WER.NewNotSupportedException();
            ex.Data["ReportType"] = reportType;
            throw ex;
        }

        private WcfOperationResult RunUserBPReport(WcfOperationContext context)
        {
            // Dates are computed at execution time, so the reference day is the moment the report
            // runs, not when it was initialized.
            CalculateDates();
            BinaryFileDownload download = new BinaryFileDownload();
            // The helper, writer and stream are disposed innermost first, so the XML is completed
            // and flushed into the download before the stream closes.
            using (var stream = download.OpenStream())
            {
                using (XmlWriter writer = WorkflowStatusReportDataDocument.CreateWriteStream(stream.InnerStream))
                {
                    using (WorkflowReportDBHelper helper = new WorkflowReportDBHelper())
                    {
                        helper.GenerateBusinessProcessReportDocumentForWorkflow(writer, workflowId, startDate, endDate);
                    }
                }
            }
            //controls when we download the parameters. Since the file may be very big we dont want to submmit the parameters until we are done writing the file.
            context.PendingDownload = download;
            //the file binary data goes as an attachment so this result contains only the meta data.
            return WcfOperationResult.Create(download.TransferId);
        }

        private WcfOperationResult RunStatusReport(WcfOperationContext context)
        {
            CalculateDates();
            BinaryFileDownload download = new BinaryFileDownload();
            using (var stream = download.OpenStream())
            {
                using (XmlWriter writer = WorkflowStatusReportDataDocument.CreateWriteStream(stream.InnerStream))
                {
                    using (WorkflowReportDBHelper helper = new WorkflowReportDBHelper())
                    {
                        helper.GenerateStatusReportDocumentForWorkflow(writer, workflowId, startDate, endDate, true);
                    }
                }
            }
            //controls when we download the parameters. Since the file may be very big we dont want to submmit the parameters until we are done writing the file.
            context.PendingDownload = download;
            //the file binary data goes as an attachment so this result contains only the meta data.
            return WcfOperationResult.Create(download.TransferId);
        }

        private void CalculateDates()
        {
            // Now is taken in the caller's zone. For example, 23:30 UTC in a UTC+2 zone is 01:30
            // on the next local day, which becomes the reference day.
            DateTime today = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, localTimeZone);

            // get the user's first day of week
            DayOfWeek firstDayOfWeek = localCulture.DateTimeFormat.FirstDayOfWeek;

            switch (dateRangeOption)
            {
                // Option 0 and any unlisted value, such as 6, 7 or 8, fall back to the today
                // range.
                case 0:
                default:
                    {
                        Specialized.CacluateToday(today, out startDate, out endDate);
                        break;
                    }
                case 1:
                    {
                        Specialized.CacluateYesterday(today, out startDate, out endDate);
                        break;
                    }
                case 2:
                    {
                        Specialized.CalculateWeekToDate(today, firstDayOfWeek, out startDate, out endDate);
                        break;
                    }
                case 3:
                    {
                        Specialized.LastWeekToDate(today, firstDayOfWeek, out startDate, out endDate);
                        break;
                    }
                case 4:
                    {
                        Specialized.CalculateMonthToDate(today, calendar, out startDate, out endDate);
                        break;
                    }
                case 9:
                    {
                        Specialized.CalculateThisYear(today, calendar, out startDate, out endDate);
                        break;
                    }
                case 5:
                    {
                        Specialized.CalculateLastMonthToDate(today, calendar, out startDate, out endDate);
                        break;
                    }
            }
            // The computed bounds are local to the caller's zone and are converted back to UTC
            // before they reach the database helper.
            startDate = TimeZoneInfo.ConvertTimeToUtc(startDate, localTimeZone);
            endDate = TimeZoneInfo.ConvertTimeToUtc(endDate, localTimeZone);
        }

    }
}
