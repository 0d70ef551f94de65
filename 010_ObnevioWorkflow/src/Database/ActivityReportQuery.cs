/*
 * Builds SQL text for the instance report, the activity report and the historic instance list,
 * runs it against the search database and maps each result row into data objects.
 * GetAllRunningActivities picks one of two grouped aggregate queries through
 * GenerateRunningActivitiesQuery, while GetHistoricInstanceData streams one row per instance from
 * GenerateGetHistoricInstanceDataQuery. Each public path first normalizes the date filters, then
 * builds the text, then binds parameters with postfix 1 through the base class, so the parameter
 * names written into the text must match the ones bound. Version filters are either joined against
 * the workflow table (value -1) or written into the text.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using System.ServiceModel.Channels;
using System.Workflow.Runtime;
using System.Text;


namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Row-level query helper for the reporting log view; query text is assembled with the base
    /// class append helpers and aliased WRL throughout.
    /// </summary>
    internal class ActivityReportQuery: SearchQueryBase
    {
        /// <summary>
        /// The queries below compare WRL.workflow_id with workflow_id_1, the same
        /// name-underscore-postfix form used for version_1, and postfix 1 is what each caller
        /// passes to ProcessInnerParameters.
        /// </summary>
        protected override string SearchIdParameterName
        {
            get
            {
                return "workflow_id";
            }
        }

        /// <summary>
        /// Returns one entry per workflow id and version, in the order of the query's order by
        /// clause; activityReport selects both the query shape and how the average column is
        /// treated.
        /// </summary>
        public List<RunningActivityFullData> GetAllRunningActivities(FilterOptions searchOptions, bool activityReport)
        {
            List<RunningActivityFullData> runningActivities = new List<RunningActivityFullData>();
            // Trim off milliseconds from FilterOptions start and end times to allow end time only filtering options.
            ProcessDateTimeFilterOptions(searchOptions);
            using (DbConnection sqlConnection = this.CreateSearchSqlConnection())
            {
                using (DbCommand command = sqlConnection.CreateCommand())
                {
                    StringBuilder query = new StringBuilder();
                    // Query text is fully built here, including any version literal, before
                    // parameters are bound below.
                    GenerateRunningActivitiesQuery(query, searchOptions, activityReport);
                    command.CommandText = query.ToString();
                    // Clearing the version after the text exists keeps the version clause in the
                    // SQL; it also leaves the caller's FilterOptions object with a null version
                    // afterwards.
                    searchOptions.WorkflowVersion = null;
                    ProcessInnerParameters(searchOptions, command, 1);
                    using (DbDataReader dataReader = CommandExecutor.ExecuteReader(command, false))
                    {
                        while (dataReader.Read())
                        {
                            // Column positions 0 to 9 follow the select lists of both report
                            // queries, so reordering a select list requires changing these
                            // indexes.
                            RunningActivityFullData activity = new RunningActivityFullData();
                            activity.Name = CommandReader.GetReaderString(dataReader, 0);
                            activity.Id = CommandReader.GetReaderInt32(dataReader, 1);
                            activity.Version = CommandReader.GetReaderInt32(dataReader, 2);
                            activity.Count = CommandReader.GetReaderInt32(dataReader, 3);
                            activity.ExecutingCount = CommandReader.GetReaderInt32(dataReader, 4);
                            activity.FinishedCount = CommandReader.GetReaderInt32(dataReader, 5);
                            activity.CanceledCount = CommandReader.GetReaderInt32(dataReader, 6);
                            // The count read from column 3 is replaced by the sum of the three
                            // status counts, so rows whose status fits none of the three sums are
                            // dropped from Count.
                            activity.Count = activity.ExecutingCount + activity.FinishedCount + activity.CanceledCount;

                            // The instance report's column 7 is a sum of durations, so dividing by
                            // the instance count yields the average; for example three instances
                            // with a summed duration of 0.6 give 0.2.
                            long totalProcessedInstances = activity.ExecutingCount + activity.FinishedCount + activity.CanceledCount;
                            // Avoid dividing by zero when no instances were counted, and leave the
                            // activity report's database average undivided.
                            if (totalProcessedInstances == 0 || activityReport)
                            {
                                // The activity report query already uses avg, so dividing by 1
                                // leaves it as returned; with no counted instances the sum is
                                // divided by 1 instead of zero.
                                totalProcessedInstances = 1;
                            }
                            if (CommandBuilder.UsingOracleDb)
                            {
                                // Oracle does not always return double after the aggregate calculations, this is a work around for all aggregates.
                                double rawAverage = (double)(Double)CommandReader.GetReaderDecimal(dataReader, 7);
                                // The Oracle branch passes true to the conversion and the other
                                // branch passes false, so both read the same three columns but
                                // convert them differently.
                                activity.AverageTime = DBUtility.ConvertDateDiffToTimespan(rawAverage / totalProcessedInstances, true);
                                activity.MaxTime = DBUtility.ConvertDateDiffToTimespan((Double)CommandReader.GetReaderDecimal(dataReader, 8), true);
                                activity.MinTime = DBUtility.ConvertDateDiffToTimespan((Double)CommandReader.GetReaderDecimal(dataReader, 9), true);
                            }
                            else
                            {
                                // Outside Oracle the aggregates are read directly as doubles from
                                // the float casts in the query.
                                double rawAverage = CommandReader.GetReaderDouble(dataReader, 7);
                                activity.AverageTime = DBUtility.ConvertDateDiffToTimespan(rawAverage / totalProcessedInstances, false);
                                activity.MaxTime = DBUtility.ConvertDateDiffToTimespan(CommandReader.GetReaderDouble(dataReader, 8), false);
                                activity.MinTime = DBUtility.ConvertDateDiffToTimespan(CommandReader.GetReaderDouble(dataReader, 9), false);
                            }
                            // Results are fully materialized before the connection is disposed,
                            // unlike GetHistoricInstanceData.
                            runningActivities.Add(activity);
                        }
                    }
                }
            }
            return runningActivities;
        }

        /// <summary>
        /// Being an iterator, none of this body runs until enumeration starts: the options lookup,
        /// the date trimming of searchOptions and the connection all happen on the first MoveNext,
        /// and the connection and reader stay open until enumeration ends or the enumerator is
        /// disposed.
        /// </summary>
        internal IEnumerable<WorkflowInstanceData> GetHistoricInstanceData(FilterOptions searchOptions)
        {
            OptionsSystem serverOptions = ServerApplication.GetOptions();
            // Caches the flags per workflow id so the options store is asked once per distinct
            // workflow rather than once per row.
            Dictionary<int, int> flagsMap = new Dictionary<int, int>();
            // Trim off milliseconds from FilterOptions start and end times to allow end time only filtering options.
            ProcessDateTimeFilterOptions(searchOptions);
            using (DbConnection connection = this.CreateSearchSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    StringBuilder query = new StringBuilder();
                    GenerateGetHistoricInstanceDataQuery(query, searchOptions);
                    command.CommandText = query.ToString();

                    // Binds workflow_id_1 and the other postfix-1 parameters that the generated
                    // text refers to, including version_1 when a positive version is chosen.
                    this.ProcessInnerParameters(searchOptions, command, 1);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(command, false))
                    {
                        while (reader.Read())
                        {
                            WorkflowInstanceData instance = new WorkflowInstanceData();
                            instance.WorkflowName = CommandReader.GetReaderString(reader, 0);
                            instance.WorkflowId = CommandReader.GetReaderInt32(reader, 1);
                            instance.InstanceId = CommandReader.GetReaderGuid(reader, 2);
                            instance.Version = CommandReader.GetReaderInt32(reader, 3);
                            instance.WorkflowRuleName = CommandReader.GetReaderString(reader, 4);
                            instance.InitiatorName = CommandReader.GetReaderString(reader, 5);
                            int historicalStatus;
                            byte? status = CommandReader.GetReaderByteNull(reader, 6);
                            // A null status is treated as value 0 before the cast to
                            // WorkflowStatusProxy.
                            historicalStatus = status ?? 0;
                            instance.InstanceStatus = (WorkflowStatusProxy)historicalStatus;
                            instance.StartTime = CommandReader.GetReaderDateTime(reader, 7);
                            // Instances with no end time get the current UTC time as their status
                            // time.
                            instance.StatusTime = CommandReader.GetReaderDateTimeNull(reader, 8) ?? DateTime.UtcNow;
                            // flags map contains lagacy flags for showing the instance report views. these flags are checked
                            // against when instances are refreshed and filtered.
                            int flags;
                            // The first row for a workflow fetches its flags and stores them;
                            // later rows with the same id reuse the stored value.
                            if (!flagsMap.TryGetValue(instance.WorkflowId, out flags))
                            {
                                flags = (int)serverOptions.GetWorkflowOption(instance.WorkflowId, WorkflowServerOptionType.WorkflowFlags, true);
                                flagsMap[instance.WorkflowId] = flags;
                            }
                            instance.Flags = flags;
                            // Each instance is handed out as soon as its row is read, so callers
                            // that stop early never read the remaining rows.
                            yield return instance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generates the the running activities query. This is the query that is run by the instance report and the activity report.
        /// </summary>
        /// <see cref="GenerateActivityReportQuery"/>
        /// <see cref="GenerateInstanceReportQuery"/>
        static void GenerateRunningActivitiesQuery(StringBuilder query, FilterOptions searchOptions, bool activityReport)
        {
            // The activity report and the instance report differ in which status values count as
            // executing and canceled and in whether column 7 is a sum or an average.
            if (activityReport)
            {
                GenerateActivityReportQuery(query, searchOptions);
                return;
            }
            GenerateInstanceReportQuery(query, searchOptions);
        }

        /// <summary>
        /// Generates a query used by the instance report.
        /// </summary>
        /// <remarks>
        /// This query selects all the workflow instances that are in the log tables that match the filters that are selected by the client and passed in with searchOptions. The result includes running, 
        /// paused, and finished instances.
        /// </remarks>
        /// <param name="query"> The StringBuilder containing the SQL Query.</param>
        /// <param name="searchOptions"> The search options which act as the constraints for the query.</param>
        /// <see cref="SearchQueryBase"/>
        static void GenerateInstanceReportQuery(StringBuilder query, FilterOptions searchOptions)
        {
            // Statuses 0, 2, 4, 5 and null count as executing here, status 1 as finished and
            // status 3 as canceled.
            query.Append("select WRL.workflow_name, WRL.workflow_id, WRL.version, " +
                            " count(WRL.rule_name) as rule_count, " +
                            " sum(case when WRL.status = 0 or WRL.status = 4 or WRL.Status = 5 or WRL.Status = 2 or WRL.status is null then 1 else 0 end) as executing_count, " +
                            " sum(case when WRL.status = 1 then 1 else 0 end) as finished_count, " +
                            " sum(case when WRL.status = 3 then 1 else 0 end) as canceled_count, ");

            // Running instances, those with an executing status, are measured up to the current
            // UTC time instead of their end time, so their durations grow while they run.
            if (CommandBuilder.UsingOracleDb)
            {
                // Oracle computes each interval with the get_seconds_from_interval function over
                // start_time and either end_time or the current UTC timestamp.
                query.Append(" sum(get_seconds_from_interval(start_time, (case when WRL.status = 0 or WRL.status = 4 or WRL.status = 5 or WRL.status = 2 or WRL.status is null then SYS_EXTRACT_UTC(SYSTIMESTAMP) else end_time end))) as average_time, " +
                             " max(get_seconds_from_interval(start_time, (case when WRL.status = 0 or WRL.status = 4 or WRL.status = 5 or WRL.status = 2 or WRL.status is null then SYS_EXTRACT_UTC(SYSTIMESTAMP) else end_time end))) as max_time, " +
                             " min(get_seconds_from_interval(start_time, (case when WRL.status = 0 or WRL.status = 4 or WRL.status = 5 or WRL.status = 2 or WRL.status is null then SYS_EXTRACT_UTC(SYSTIMESTAMP) else end_time end))) as min_time ");
            }
            else
            {
                // Outside Oracle the duration is the datetime difference cast to float;
                // average_time is a sum here and is divided by the count when rows are read.
                query.Append(" sum(cast(((case when WRL.status = 0 or WRL.status = 4 or WRL.Status = 5 or WRL.Status = 2 or WRL.status is null then getutcdate() else end_time end) - start_time) as float)) as average_time, " +
                             " max(cast(((case when WRL.status = 0 or WRL.status = 4 or WRL.Status = 5 or WRL.Status = 2 or WRL.status is null then getutcdate() else end_time end) - start_time) as float)) as max_time, " +
                             " min(cast(((case when WRL.status = 0 or WRL.status = 4 or WRL.Status = 5 or WRL.Status = 2 or WRL.status is null then getutcdate() else end_time end) - start_time) as float)) as min_time ");
            }

            // The WF alias joined below is only present when version -1 is chosen, matching the
            // condition that later refers to WF.current_ver.
            query.Append(" from workflow_reporting_log_view WRL ");

            // Version filter requires joining workflow (for latest checked in version).
            if (searchOptions.WorkflowVersion == -1)
                query.Append(" left join workflow WF " +
                             " on WRL.workflow_name = WF.name ");
            // Search tables are joined only when a repository or server filter is given, since the
            // SR alias is needed only by those two filters.
            if (!string.IsNullOrEmpty(searchOptions.Repository) || !string.IsNullOrEmpty(searchOptions.Server))
            {
                query.Append(" left join search_entry SE " +
                              " ON SE.search_id = WRL.report_id " +
                              " left join search_rep SR " +
                              " ON SR.repository_id = SE.repository_id ");
            }
            // Uses greater-than on workflow_id_1, so this query spans all workflows above the
            // bound value rather than a single one.
            query.Append(" where WRL.workflow_id >  " + CommandBuilder.CreateProcedureParameterName("workflow_id_1"));
            AppendLikeableStringParameter(query, searchOptions.WorkflowName, 1, "WRL", "workflow_name", "workflow_name", true);
            AppendStatusTimeQuery(query, searchOptions, 1, "WRL", "end_time", "status_time");
            AppendStartTimeQuery(query, searchOptions, 1, "WRL", "start_time", "start_time");
            // Repository and server filters reference the SR alias, which exists only when the
            // joins above were appended under the same condition.
            AppendLikeableStringParameter(query, searchOptions.Repository, 1, "SR", "repository_name", "repository_name", true);
            AppendLikeableStringParameter(query, searchOptions.Server, 1, "SR", "server_name", "server_name", true);
            // Version -1 keeps rows of the workflow's current version and rows with no matching
            // workflow record; a positive version is written into the text as a number, and zero
            // or null adds no version filter.
            if (searchOptions.WorkflowVersion == -1)
                query.Append(" and (WF.current_ver = WRL.version " +
                             " or WF.current_ver is null) ");
            else if (searchOptions.WorkflowVersion > 0)
                query.AppendFormat(" and WRL.version = {0} ", searchOptions.WorkflowVersion.Value);
            // Status filtering comes last among the where conditions and is wrapped in parentheses
            // by the helper so its OR terms stay grouped.
            AppendStatusParameter(query, searchOptions, "WRL");
            // Grouping by id, name and version yields one row per workflow version, which
            // GetAllRunningActivities reads in order.
            query.Append(" group by WRL.workflow_id, workflow_name, version ");
            query.Append(" order by WRL.workflow_id, version ");
        }

        /// <summary>
        /// Generates the query for the historic instances.
        /// </summary>
        /// <see cref="GetHistoricInstanceData"/>
        /// <param name="query">The stringbuilder containing the partially constructed query</param>
        /// <param name="searchOptions">Filter options.</param>
        static void GenerateGetHistoricInstanceDataQuery(StringBuilder query, FilterOptions searchOptions)
        {
            // Selects one row per logged instance with a constant zero idle_time column; the
            // reader uses columns 0 to 8 only.
            query.AppendLine("select WRL.workflow_name, WRL.workflow_id, WRL.instance_id, WRL.version, WRL.rule_name, WRL.initiator as user_name, WRL.status, WRL.start_time, WRL.end_time, 0 as idle_time ");
            query.Append(" from workflow_reporting_log_view WRL ");
            // The WF join is needed by AppendVersionParameter when version -1 is chosen.
            if (searchOptions.WorkflowVersion == -1)
                query.Append(" left join workflow WF " +
                             " on WRL.workflow_name = WF.name ");
            // Unlike the report queries this matches a single workflow id exactly.
            query.Append(" where WRL.workflow_id = " + CommandBuilder.CreateProcedureParameterName("workflow_id_1"));
            AppendLikeableStringParameter(query, searchOptions.WorkflowName, 1, "WRL", "workflow_name", "workflow_name", true);
            // Here a positive version is bound as parameter version_1 instead of a literal, and
            // version -1 requires the current version without the null allowance used by the
            // report queries.
            AppendVersionParameter(query, searchOptions, 1, "WRL");
            AppendStatusParameter(query, searchOptions, "WRL");
            // No group or order clause is added, so rows come back in the database's own order.
            AppendStatusTimeQuery(query, searchOptions, 1, "WRL", "end_time", "status_time");
            AppendStartTimeQuery(query, searchOptions, 1, "WRL", "start_time", "start_time");
        }

        /// <summary>
        ///  Generates the activity report query.
        /// </summary>
        /// <remarks>
        /// This query gets the number of a activities at each status for specified workflows at specified times.
        /// </remarks>
        static void GenerateActivityReportQuery(StringBuilder query, FilterOptions searchOptions)
        {
            // Running Activities.
            query.Append("select WRL.workflow_name, WRL.workflow_id, WRL.version, " +
                            " count(WRL.rule_name) as rule_count, " +
                            " sum(case when WRL.status = 0 or WRL.status is null then 1 else 0 end) as executing_count, " +
                            " sum(case when WRL.status = 1 then 1 else 0 end) as finished_count, " +
                            " sum(case when WRL.status = 2 then 1 else 0 end) as canceled_count, ");
            // Oracle and the other databases differ in the aggregate expressions and in the alias
            // syntax of the from clause.
            if (CommandBuilder.UsingOracleDb)
            {
                // Uses avg directly, which is why GetAllRunningActivities skips dividing by the
                // count for this report; durations use end_time only, with no current-time
                // substitute for running rows.
                query.Append(" avg(get_seconds_from_interval(start_time, end_time)) as average_time, " +
                             " max(get_seconds_from_interval(start_time, end_time)) as max_time, " +
                             " min(get_seconds_from_interval(start_time, end_time)) as min_time ");
                // Oracle does not accept the as keyword before a table alias, so this branch omits
                // it.
                query.Append(" from workflow_reporting_log_view WRL ");
                if (searchOptions.WorkflowVersion == -1)
                    query.Append(" left join workflow WF " +
                                 " on WRL.workflow_name = WF.name ");
            }
            else
            {
                // Averages the end-to-start difference cast to float; rows with a null end_time
                // yield null differences, which the aggregates skip.
                query.Append(" avg(cast((end_time - start_time) as float)) as average_time, " +
                             " max(cast((end_time - start_time) as float)) as max_time, " +
                             " min(cast((end_time - start_time) as float)) as min_time ");
                query.Append(" from workflow_reporting_log_view as WRL ");//MSSQL get upset if there is no space between the alias and the reference.
                if (searchOptions.WorkflowVersion == -1)
                    query.Append(" left join workflow WF " +
                                 " on WRL.workflow_name = WF.name ");
            }


            // Like the instance report this takes all workflow ids above workflow_id_1, but it
            // applies no workflow name, repository or server filter.
            query.Append(" where WRL.workflow_id >  " + CommandBuilder.CreateProcedureParameterName("workflow_id_1"));
            AppendStatusTimeQuery(query, searchOptions, 1, "WRL", "end_time", "status_time");
            AppendStartTimeQuery(query, searchOptions, 1, "WRL", "start_time", "start_time");
            //Workflow activity report has also a current version drop-down option, which queries based on the version given and as well as the "Current Version" option on the instances report.
            // Hence, both the above options need to be separately queried.
            if (searchOptions.WorkflowVersion == -1)
                query.Append(" and (WF.current_ver = WRL.version " +
                             " or WF.current_ver is null) ");
            else if (searchOptions.WorkflowVersion > 0)
                query.AppendFormat(" and WRL.version = {0} ", searchOptions.WorkflowVersion.Value);

            // Builds its own status clause rather than calling AppendStatusParameter, and its
            // executing mapping leaves out null statuses.
            if (searchOptions.Statuses != null && searchOptions.Statuses.Length > 0)
            {
                // The parentheses keep the OR terms from combining with the earlier AND
                // conditions; for example Finished and Canceled give " and ( WRL.status = 1 or
                // WRL.status = 3 ) ".
                query.Append(" and (");
                for (int i = 0; i < searchOptions.Statuses.Length; i++)
                {
                    // The or separator goes before every item after the first, whatever the item
                    // is.
                    if (i > 0)
                    {
                        query.Append(" or ");
                    }
                    switch (searchOptions.Statuses[i])
                    {
                        case WorkflowStatusProxy.Finished:
                            query.Append(" WRL.status = 1 ");
                            break;
                        case WorkflowStatusProxy.Canceled:
                            query.Append(" WRL.status = 3 ");
                            break;
                        case WorkflowStatusProxy.Executing:
                            // Executing expands to four status values joined by OR inside the
                            // surrounding parentheses.
                            query.Append(" WRL.status = 0 OR " + "WRL.Status = 2 OR " + "WRL.Status = 4 OR " + "WRL.Status = 5 ");
                            break;
                        default:
                            break;
                    }
                }
                query.Append(") ");
            }
            // One row per workflow id and version, ordered for the reader in
            // GetAllRunningActivities.
            query.Append(" group by WRL.workflow_id, workflow_name, version ");
            query.Append(" order by WRL.workflow_id, version ");
        }

        /// <summary>
        /// Avoid code repetion to generate query parameters; arguments based on status query member of FilterOptions.
        /// </summary>
        static void AppendStatusParameter(StringBuilder query, FilterOptions searchOptions, string tableAlias = "SIS")
        {
            // With no statuses selected nothing is appended, so all statuses are returned.
            if (searchOptions.Statuses != null && searchOptions.Statuses.Length > 0)
            {
                query.Append(" and (");
                for (int i = 0; i < searchOptions.Statuses.Length; i++)
                {
                    if (i > 0)
                    {
                        query.Append(" or ");
                    }
                    switch (searchOptions.Statuses[i])
                    {
                        case WorkflowStatusProxy.Finished:
                            // Finished maps to status 1 and Canceled to status 3 in this helper.
                            query.Append(" " + tableAlias + ".status = 1 ");
                            break;
                        case WorkflowStatusProxy.Canceled:
                            query.Append(" " + tableAlias + ".status = 3 ");
                            break;
                        case WorkflowStatusProxy.Executing:
                            // Executing covers statuses 0, 2, 4 and 5 and also null statuses,
                            // matching the executing count of the instance report query.
                            query.Append(" " + tableAlias + ".status = 0 OR " + tableAlias + ".status = 2 OR " + tableAlias + ".status = 4 OR " + tableAlias + ".status = 5 OR " + tableAlias + ".status is null ");
                            break;
                        default:
                            break;
                    }
                }
                // Closing the group keeps the OR terms from combining with the conditions appended
                // after it.
                query.Append(") ");
            }
        }

        /// <summary>
        /// Creates a query using the version filter chosen in the server pages.
        /// </summary>
        /// <param name="query">Stringbuilder containg the partially constructed query</param>
        /// <param name="searchOptions">Filters used in report generation.</param>
        /// <param name="postFix">Postfix attached to the version parameter name.</param>
        /// <param name="tableAlias">Alias of the table whose version column is filtered.</param>
        static void AppendVersionParameter(StringBuilder query, FilterOptions searchOptions, int postFix, string tableAlias = "SI")
        {
            // Version -1 relies on a WF alias already joined in the query; only the current
            // version is kept, with no allowance for a missing workflow record.
            if (searchOptions.WorkflowVersion == -1)
                query.Append(" and WF.current_ver = " + tableAlias + ".version ");
            else if (searchOptions.WorkflowVersion > 0)
            {
                // With postfix 1 the parameter is named version_1, which ProcessInnerParameters
                // must bind with the same postfix.
                string versionParamName = CommandBuilder.CreateProcedureParameterName(string.Format("{0}_{1}", "version", postFix));
                // Zero or null versions append nothing, leaving all versions included.
                query.Append(" and " + tableAlias + ".version = " + versionParamName);
            }
        }
    }
}
