/*
 * Builds workflow reporting data from database queries. GetTerminatedWorkflowsSinceTime takes a
 * flat row set in which one instance repeats once per error and groups it into WorkflowReport
 * objects by workflow id, each holding its terminated instances and their errors. The two Generate
 * methods stream rows straight into an XmlWriter. The business process report goes through
 * BusinessProcessDataReport with a message cache shared across all rows. The status report goes
 * through WorkflowStatusReportDataDocument after the date, hour and status of each row have been
 * normalized. Each method opens its own connection and a command built by
 * CommandBuilder.Reporting.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime.Timers.Commands;
using Obnevio.Workflow.Runtime.Timers.Commands.TerminationEmail;
using WfLog = Obnevio.Workflow.WfLog;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Returns WorkflowReport Classes
    /// </summary>
    internal class WorkflowReportDBHelper : DbHelper
    {
        /// <summary>
        /// Workflow Report Header
        /// </summary>
        private class WorkflowReportItem
        {
            /// <summary>
            /// Workflow Status
            /// </summary>
            public int Status { get; set; }
            /// <summary>
            /// User Name
            /// </summary>
            public string UserName { get; set; }
            /// <summary>
            /// Year
            /// </summary>
            public int Year { get; set; }
            /// <summary>
            /// DayOfYear
            /// </summary>
            public int DayOfYear { get; set; }
            /// <summary>
            /// Hour
            /// </summary>
            public int Hour { get; set; }
        }

        /// <summary>
        /// Returns Terminated Workflows Since Time
        /// </summary>
        /// <param name="lastRunTime"></param>
        /// <returns></returns>
        public IEnumerable<WorkflowReport> GetTerminatedWorkflowsSinceTime(DateTime lastRunTime)
        {
            // instances removes duplicate repeated rows by the id in column 0. reports gathers
            // those instances under their workflow id.
            var instances = new Dictionary<long, InstanceReport>();
            var reports = new Dictionary<int, WorkflowReport>();

            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Reporting.BuildGetTerminatedWorkflowsSinceTimeCommand(command);
                CommandBuilder.AddParameterValue(command, "last_run", lastRunTime);

                using (var reader = CommandExecutor.ExecuteReader(command, true))
                {
                    while (reader.Read())
                    {
                        // The first row for an id fills the instance and attaches it to its
                        // workflow's report. Later rows with the same id only add errors. For
                        // example, two rows for id 7 with activities A and B give one instance
                        // with two errors.
                        long id = CommandReader.GetReaderInt64(reader, 0);
                        InstanceReport instance;
                        if (!instances.TryGetValue(id, out instance))
                        {
                            instance = new InstanceReport();
                            instance.ID = id;
                            instances[id] = instance;
                            instance.InstanceID = CommandReader.GetReaderGuid(reader, 1);
                            instance.WorkflowID = CommandReader.GetReaderInt32(reader, 2);
                            instance.Version = CommandReader.GetReaderInt32(reader, 3);
                            instance.StartTime = CommandReader.GetReaderDateTime(reader, 4);
                            // A NULL end time is replaced by the current UTC time at the moment
                            // the row is read.
                            instance.EndTime = CommandReader.GetReaderDateTimeNull(reader, 5) ?? DateTime.UtcNow;
                            instance.UserName = CommandReader.GetReaderStringNull(reader, 6);
                            instance.RuleName = CommandReader.GetReaderStringNull(reader, 7);
                            instance.BPName = CommandReader.GetReaderStringNull(reader, 8);
                            instance.BPStatus = CommandReader.GetReaderStringNull(reader, 9);

                            WorkflowReport report;
                            if (!reports.TryGetValue(instance.WorkflowID, out report))
                            {
                                report = new WorkflowReport();
                                report.WorkflowID = instance.WorkflowID;
                                reports[instance.WorkflowID] = report;
                            }
                            report.TerminatedInstances.Add(instance);
                        }

                        // Columns 10 to 12 describe one error. A row whose activity name is null
                        // or empty adds nothing, so an instance can end up with no errors. A
                        // missing error time falls back to the instance end time.
                        string errorActivity = CommandReader.GetReaderStringNull(reader, 10);
                        if (!string.IsNullOrEmpty(errorActivity))
                        {
                            var error = new ErrorInfo()
                            {
                                ActivityName = errorActivity,
                                Error = CommandReader.GetReaderStringNull(reader, 11),
                                Time = CommandReader.GetReaderDateTimeNull(reader, 12) ?? instance.EndTime
                            };
                            instance.Errors.Add(error);
                        }
                    }
                }
            }

            // Returns the dictionary's value collection without copying it. With no matching rows
            // the collection is empty.
            return reports.Values;
        }


        /// <summary>
        /// Generates the Business Process Report on the given Workflow Id
        /// </summary>
        /// <param name="reportWriter"></param>
        /// <param name="workflowId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void GenerateBusinessProcessReportDocumentForWorkflow(XmlWriter reportWriter, int workflowId, DateTime startDate, DateTime endDate)
        {
            // Shared across all rows and filled by WriteDatabaseMessage. It is written once, after
            // the last row, in the finally block.
            var messageCache = new Dictionary<string, long>();

            // The opening element is written before the try, so the WriteEndElement in finally
            // always has an element to close.
            BusinessProcessDataReport.WriteStartElement(reportWriter, workflowId);
            try
            {
                using (DbConnection connection = CreateSqlConnection())
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Reporting.BuildBPReportCommand(command, true);

                    CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                    CommandBuilder.AddParameterValue(command, "start_time", startDate);
                    CommandBuilder.AddParameterValue(command, "end_time", endDate);

                    using (var reader = CommandExecutor.ExecuteReader(command, false))
                    {
                        while (reader.Read())
                        {
                            // A failure while reading or writing one row is traced with its
                            // message only, and the loop goes on with the next row.
                            try
                            {
                                // Columns 0 to 6 describe the instance, and NULL durations become
                                // 0. A null StepReportID means the row has no step, so columns 7
                                // to 22 are skipped. Participant columns 15 to 22 are read only
                                // when column 14 is not null. Display name and email are read only
                                // when an account name is present.
                                var item = new BusinessProcessDataReportItem()
                                {
                                    InstanceId = CommandReader.GetReaderGuid(reader, 0),
                                    InstanceStartDate = CommandReader.GetReaderDateTime(reader, 1),
                                    InstanceEndDate = CommandReader.GetReaderDateTimeNull(reader, 2),
                                    InstanceStatus = CommandReader.GetReaderString(reader, 3),
                                    InstanceName = CommandReader.GetReaderString(reader, 4),
                                    InstanceAvgDurationMS = CommandReader.GetReaderInt64Null(reader, 5) ?? 0,
                                    StepReportID = CommandReader.GetReaderStringNull(reader, 6)
                                };

                                if (item.StepReportID != null)
                                {
                                    item.StepName = CommandReader.GetReaderString(reader, 7);
                                    item.StepStartDate = CommandReader.GetReaderDateTime(reader, 8);
                                    item.StepEndDate = CommandReader.GetReaderDateTimeNull(reader, 9);
                                    item.StepAvgDurationMS = CommandReader.GetReaderInt64Null(reader, 10) ?? 0;
                                    item.StepDueDate = CommandReader.GetReaderDateTimeNull(reader, 11);
                                    item.Instructions = CommandReader.GetReaderString(reader, 12);
                                    item.Resolution = CommandReader.GetReaderString(reader, 13);
                                    item.ParticipantID = CommandReader.GetReaderInt64Null(reader, 14);
                                    if (item.ParticipantID.HasValue)
                                    {
                                        item.ParticipantStartTime = CommandReader.GetReaderDateTime(reader, 15);
                                        item.ParticipantEndTime = CommandReader.GetReaderDateTimeNull(reader, 16);
                                        item.DelegatedFrom = CommandReader.GetReaderInt64Null(reader, 17);
                                        item.DelegatedTo = CommandReader.GetReaderInt64Null(reader, 18);
                                        item.AccountName = CommandReader.GetReaderStringNull(reader, 19);
                                        if (item.AccountName != null)
                                        {
                                            item.DisplayName = CommandReader.GetReaderString(reader, 20);
                                            item.Email = CommandReader.GetReaderString(reader, 21);
                                        }
                                        item.RoleName = CommandReader.GetReaderStringNull(reader, 22);
                                    }
                                }
                                BusinessProcessDataReport.WriteDatabaseMessage(reportWriter, messageCache, item);
                            }
                            catch (Exception ex)
                            {
                                // In the case of an invalid item, just continue.
                                WfLog.TraceDatabase(ex.Message);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs even when the query throws, so the cache and the closing element are still
                // written. The exception still reaches the caller.
                BusinessProcessDataReport.WriteMessageCache(reportWriter, messageCache);
                reportWriter.WriteEndElement();
            }
        }


        public void GenerateStatusReportDocumentForWorkflow(XmlWriter reportWriter, int workflowId, DateTime startDate, DateTime? endDate, bool includeHours)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {


                // Whether endDate is set decides both how the command is built and whether
                // end_time is bound, so the two always agree.
                CommandBuilder.Reporting.BuildStatusReportCommand(command, true, true, endDate != null, includeHours);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(command, "start_time", startDate);
                if (endDate.HasValue)
                {
                    CommandBuilder.AddParameterValue(command, "end_time", endDate.Value);
                }

                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    while (reader.Read())
                    {
                        // Column 0 is not read here; the status is a byte in column 1.
                        int status = CommandReader.GetReaderByte(reader, 1);
                        string userName = CommandReader.GetReaderStringNull(reader, 2);
                        if (string.IsNullOrEmpty(userName))
                        {
                            userName = CommonWorkflowStrings.Unknown;
                        }
                        int hour = 0;
                        DateTime time;
                        // Other databases return column 3 as a yyyyMMdd string. With includeHours,
                        // column 5 is added as hours, so a value of 14 gives 14:00 on that day.
                        // Oracle returns one string formatted as yyyy/MM/dd, with " HH" appended
                        // when hours are included. Both branches read column 4 into hour.
                        if (!CommandBuilder.UsingOracleDb)
                        {
                            time = DateTime.ParseExact(CommandReader.GetReaderString(reader, 3),
                                    "yyyyMMdd", CultureInfo.InvariantCulture);
                            hour = CommandReader.GetReaderInt32(reader, 4);
                            if (includeHours)
                            {
                                int day = CommandReader.GetReaderInt32(reader, 5);
                                time = time.AddHours(day);
                            }
                            // SpecifyKind only marks the parsed time as UTC; the clock value is
                            // not shifted.
                            time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                        }
                        else
                        {
                            string date = CommandReader.GetReaderString(reader, 3), formatString = "yyyy/MM/dd";
                            if (includeHours)
                            {
                                formatString += " HH";
                            }
                            time = DateTime.ParseExact(date, formatString, CultureInfo.InvariantCulture);
                            hour = CommandReader.GetReaderInt32(reader, 4);
                            time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                        }

                        // Completed and Terminated keep their own code. Running, Suspended,
                        // Created and Aborted all become 100, and any other value passes through
                        // unchanged.
                        switch ((WorkflowStatusProxy)status)
                        {
                            case WorkflowStatusProxy.Completed:
                            case WorkflowStatusProxy.Terminated:
                                break;
                            case WorkflowStatusProxy.Running:
                            case WorkflowStatusProxy.Suspended:
                            case WorkflowStatusProxy.Created:
                            case WorkflowStatusProxy.Aborted:
                                status = 100;
                                break;
                        }

                        // Writes one item per row, with no grouping or totals in this method.
                        WorkflowStatusReportDataDocument.WriteItemToStream(reportWriter, workflowId, status, userName, time, hour);
                    }
                }
            }
        }


    }
}
