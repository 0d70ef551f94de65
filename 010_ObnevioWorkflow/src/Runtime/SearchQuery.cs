/*
 * Searches stored workflow instances and reads their details from the search and tracking tables,
 * on either SQL Server or Oracle. RunSearch validates the filter, then RunSearchInternal builds
 * one SQL text with GenerateSearchQuery, binds its values through ProcessParameters, and maps
 * every row with ReadFilterResult. GenerateSearchQuery fills in a missing ArchiveStatus on the
 * caller's FilterOptions, and ProcessParameters uses that value to bind the parameter sets for
 * exactly the halves that were written, so the two must run in that order on the same options. The
 * retrieval methods each open their own connection, resolve an instance id to its workflow id and
 * search id where needed, and map reader rows into data contracts.
 */
using System.Text;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Obnevio.Collections;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime.Searching;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Search queries and instance lookups against the tracking database; ProcessParameters is
    /// overridden so that the values it binds follow the halves that GenerateSearchQuery writes.
    /// </summary>
    internal class SearchQuery : SearchQueryBase
    {
        #region Public Methods

        #region Search
        /// <summary>
        /// Returns one page of matches, filled by RunSearchInternal and returned after the
        /// connection is disposed. On SQL Server the page holds at most PageSize rows, or 50 when
        /// PageSize is below 1. The caller's FilterOptions may come back with ArchiveStatus set,
        /// because query generation fills it in when it is null.
        /// </summary>
        internal List<FilterResult> RunSearch(FilterOptions searchOptions)
        {
            var results = new List<FilterResult>();
            ValidateInput(searchOptions);
            // Each public method opens and disposes its own connection, so nothing is shared
            // between calls.
            using (var connection = CreateSearchSqlConnection())
            {
                return RunSearchInternal(connection, searchOptions, results);
            }
        }
        #endregion

        #region Instance Information Retrieval
        /// <summary>
        /// Returns the string in column 0 of the first row from the first source that has one,
        /// trying in turn the running tracking tables (only when workflowIsRunning), the log
        /// tables, then the search tables. workflowId is -1 when the instance id is unknown or its
        /// workflow id column is null. The method returns null when no source yields a row.
        /// </summary>
        internal string GetInstanceParameters(Guid instanceId, bool retrieveInputParameters, bool workflowIsRunning, out int workflowId)
        {
            // The directions to get parameters are 0 and 1 for Input and Output parameters, respectively
            int directionInt = retrieveInputParameters ? 0 : 1;
            // Set before any lookup, so the out value is defined on every return path, including
            // the final null.
            workflowId = -1;
            using (var connection = CreateSearchSqlConnection())
            {
                // First is the workflow id and Second the search id that keys every parameter
                // query below; null means the instance id has no row.
                var workflowAndSearchId = GetWorkflowAndSearchId(connection, instanceId);
                if (workflowAndSearchId != null)
                {
                    workflowId = workflowAndSearchId.First;

                    // attempt to load parameters from the runtime tracking tables.
                    if (workflowIsRunning)
                    {
                        // Reached only for running instances; a miss here falls through to the log
                        // lookup instead of returning.
                        using (var command = connection.CreateCommand())
                        {
                            CommandBuilder.Tracking.RetrieveParameters(command);
                            CommandBuilder.AddParameterValue(command, "search_id", workflowAndSearchId.Second);
                            CommandBuilder.AddParameterValue(command, "direction", directionInt);
                            using (var reader = CommandExecutor.ExecuteReader(command))
                            {
                                if (reader.Read())
                                {
                                    // Only the first row's first column is used; any further rows
                                    // are ignored.
                                    return reader.GetString(0);
                                }
                            }
                        }
                    }

                    // attempt to load parameters from the log tables.
                    using (var command = connection.CreateCommand())
                    {
                        // Each source gets a fresh command with the same two parameters, so
                        // nothing bound for an earlier query carries over.
                        CommandBuilder.Tracking.RetrieveParametersFromLog(command);
                        CommandBuilder.AddParameterValue(command, "search_id", workflowAndSearchId.Second);
                        CommandBuilder.AddParameterValue(command, "direction", directionInt);
                        using (var reader = CommandExecutor.ExecuteReader(command))
                        {
                            if (reader.Read())
                            {
                                return reader.GetString(0);
                            }
                        }
                    }

                    // attempt to load parameters from the search tables, which contain the most recent parameters
                    // for both running and completed instances.
                    // Note: there is a possibility of the search data being out of date, in which case the parameters
                    // we get from the SQL may actually be older than the parameters from the searching service.
                    using (var command = connection.CreateCommand())
                    {
                        // sql for search tables is exactly the same as sql for running tables; the source tables are different, though.
                        CommandBuilder.Tracking.RetrieveParameters(command);
                        CommandBuilder.AddParameterValue(command, "search_id", workflowAndSearchId.Second);
                        CommandBuilder.AddParameterValue(command, "direction", directionInt);
                        using (var reader = CommandExecutor.ExecuteReader(command))
                        {
                            if (reader.Read())
                            {
                                return reader.GetString(0);
                            }
                        }
                    }

                }
            }

            // Reached when the instance id is unknown or none of the sources returned a row.
            return null;
        }

        /// <summary>
        /// Looks up the instance, then loads activity rows and/or data items by its search id on
        /// the same connection. A list that was not requested stays null rather than empty. Returns
        /// null when the instance id has no row, so a caller can tell "not found" apart from
        /// "nothing requested".
        /// </summary>
        internal WorkflowDetails TryRetrieveWorkflowDetails(Guid instanceId, bool retrieveActivityDetails, bool retrieveMessages)
        {
            using (var connection = CreateSearchSqlConnection())
            {
                var workflowAndSearchId = GetWorkflowAndSearchId(connection, instanceId);
                List<ActivityDetail> activities = null;
                List<DataItem> dataItems = null;
                if (workflowAndSearchId != null)
                {
                    if (retrieveActivityDetails)
                    {
                        // Both detail loaders take the search id (Second), which their commands
                        // bind as internal_id.
                        activities = GetActivityDetails(connection, workflowAndSearchId.Second);
                    }
                    if (retrieveMessages)
                    {
                        dataItems = GetDataItems(connection, workflowAndSearchId.Second);
                    }

                    return new WorkflowDetails(workflowAndSearchId.First, activities, dataItems);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the single info row for the instance through GetFilterResults and returns its
        /// instance data, or null when no row matched.
        /// </summary>
        internal WorkflowInstanceData RetrieveInstanceData(Guid instanceId)
        {
            using (var connection = CreateSearchSqlConnection())
            {
                var results = GetFilterResults(connection, instanceId);
                if (results != null)
                {
                    return results.InstanceData;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps each child row with ReadFilterResult, which looks columns up by name, so the
        /// children query must select all of them. Results keep the order in which the reader
        /// yields them; a parent with no children gives an empty list.
        /// </summary>
        internal IEnumerable<WorkflowInstanceData> RetrieveChildrenInstanceData(Guid parentInstanceId)
        {
            var returnedResults = new List<WorkflowInstanceData>();
            using (var connection = CreateSearchSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Tracking.BuildRetrieveChildrenInstanceInfoCommand(command);
                    CommandBuilder.AddParameterValue(command, "parent_instance_id", parentInstanceId);
                    CommandBuilder.AddOracleCursor(command);

                    using (var reader = CommandExecutor.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            FilterResult instanceData = this.ReadFilterResult(reader);
                            if (instanceData != null)
                            {
                                WorkflowInstanceData result = instanceData.InstanceData;
                                if (result != null)
                                {
                                    returnedResults.Add(result);
                                }
                            }
                        }
                    }
                }
            }
            return returnedResults;
        }

        /// <summary>
        /// Lighter variant that reads columns by position: index 0 is the search id, 1 the instance
        /// id and 2 the rule name. Only the instance id and the rule name reach the result.
        /// </summary>
        internal IEnumerable<ShortWorkflowInstanceData> RetrieveShortChildrenInstanceData(Guid parentInstanceId)
        {
            var returnedResults = new List<ShortWorkflowInstanceData>();
            using (var connection = CreateSearchSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Tracking.BuildRetrieveAbbreviatedChildrenInstanceInfoCommand(command);
                    CommandBuilder.AddParameterValue(command, "parent_instance_id", parentInstanceId);

                    using (var reader = CommandExecutor.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            //// There's no internal id field, so the search id should be at index 0
                            CommandReader.GetReaderInt64(reader, 0);
                            // Columns are taken by ordinal, so this depends on the select order of
                            // the abbreviated command, not on column names.
                            Guid instanceId = CommandReader.GetReaderGuid(reader, 1);
                            string workflowRuleName = CommandReader.GetReaderString(reader, 2);

                            returnedResults.Add(new ShortWorkflowInstanceData()
                            {
                                InstanceId = instanceId,
                                WorkflowRuleName = workflowRuleName
                            });
                        }
                    }
                }
            }
            return returnedResults;
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// Binds values for half 1 (active tables) and/or half 2 (log tables) under the same
        /// ArchiveStatus tests that GenerateSearchQuery used to write those halves, so every
        /// parameter name ending in _1 or _2 in the text gets a value. With Both, both sets are
        /// bound; if ArchiveStatus were still null, nothing would be bound, which is why this runs
        /// after query generation.
        /// </summary>
        protected override void ProcessParameters(Obnevio.Workflow.ComponentModel.DataContracts.FilterOptions searchOptions, System.Data.Common.DbCommand command)
        {
            if ((searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Active) || (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)) {
                ProcessInnerParameters(searchOptions, command, 1);
            }
            if ((searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Archived) || (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)) {
                ProcessInnerParameters(searchOptions, command, 2);
            }
        }

        /// <summary>
        /// Writes one half of the search: a select over the search tables whose names end in append
        /// (empty for active, "_log" for archived), joined to the name indexes, status, starting
        /// entry, repository and business process rows, followed by one "and" condition for each
        /// filter that is set. num (1 or 2) suffixes every parameter name so that both halves can
        /// share one command, and it also chooses the closing text.
        /// </summary>
        private static void GenerateInnerSearchQuery(Obnevio.Workflow.ComponentModel.DataContracts.FilterOptions searchOptions, System.Text.StringBuilder query, string append, int num)
        {
            var pageSize = searchOptions.PageSize;
            // Page sizes of zero or below fall back to 50; for example, PageSize 0 yields "top 50"
            // on SQL Server.
            if (pageSize < 1)
            {
                pageSize = 50;
            }

            if (CommandBuilder.UsingOracleDb)
            {
                // On Oracle no row limit is written here; the half is only wrapped in a subselect,
                // which is closed at the end of this method.
                query.Append("select * from (select ");
            }
            else
            {
                // SQL Server limits rows with "top n". Combined with "order by search_id" and
                // "SI.search_id > @search_id_n", this gives keyset paging: the caller passes the
                // last id it saw to get the next page. As on Oracle, the half is wrapped in a
                // subselect, so that its "order by" stands inside it and a union may follow.
                query.Append("select * from (select top ");
                query.Append(pageSize.ToString());
                query.Append(" ");
            }
            // Left joins keep instances that lack a status, starting entry, repository or business
            // process row, leaving those columns null. search_rep, the index tables and
            // bp_instance carry no suffix and are shared by both halves. ReadFilterResult later
            // reads each selected column by name.
            query.Append(" SI.search_id, instance_id, parent_instance_id, IWN.workflow_name, IRN.rule_name, version, IUN.user_name, SI.workflow_id, "
 + " repository_name, server_name, entry_id, entry_name, entry_path, entry_guid, "
 + " start_time, status_time, idle_time, status, has_errors, has_warnings, has_informations, "
 + " BPI.bpi_name, BPI.bpi_status, BPI.bpi_due_date "
 + " from search_instance" + append + " SI "
 + " left join search_entry" + append + " SE "
 + " on SI.search_id = SE.search_id and SE.is_starting_entry = 1 "
 + " left join search_status" + append + " SS "
 + " on SI.search_id = SS.search_id "
 + " left join search_rep SR "
 + " on SR.repository_id = SE.repository_id "
 + " left join index_workflow_name IWN "
 + " on SI.workflow_id = IWN.workflow_id "
 + " left join index_rule_name IRN "
 + " on SI.workflow_rule = IRN.rule_name_id "
 + " left join index_user_name IUN "
 + " on SI.workflow_user = IUN.user_name_id "
 + " left join bp_instance BPI "
 + " on SI.search_id = BPI.bpi_id ");
            query.Append(@" where SI.search_id > ");
            // The id floor is bound separately for each half, as search_id_1 or search_id_2.
            query.Append(CommandBuilder.CreateProcedureParameterName("search_id_" + num.ToString()));

            // Only flags that are true add a test, and these are joined by OR inside one
            // parenthesis; flags that are false or null add nothing. For example, HasErrors true,
            // HasWarnings false and HasInformations true give " and ( SS.has_errors = has_errors_n
            // OR SS.has_informations = has_informations_n ) ".
            if (searchOptions.HasErrors != null || searchOptions.HasWarnings != null || searchOptions.HasInformations != null)
            {
                var hasErrors = searchOptions.HasErrors.GetValueOrDefault(false);
                var hasWarnings = searchOptions.HasWarnings.GetValueOrDefault(false);
                var hasInformations = searchOptions.HasInformations.GetValueOrDefault(false);

                // When every given flag is false the whole group is skipped, so no empty
                // parentheses are written.
                if (hasErrors || hasWarnings || hasInformations)
                {
                    query.Append(" and ( ");
                    if (hasErrors)
                    {
                        query.Append(" SS.has_errors = ");
                        query.Append(CommandBuilder.CreateProcedureParameterName("has_errors_" + num.ToString()));
                    }
                    if (hasWarnings)
                    {
                        // The OR is written only when an earlier term exists, which keeps the
                        // group valid for any combination of flags.
                        if (hasErrors)
                        {
                            query.Append(" OR ");
                        }
                        query.Append(" SS.has_warnings = ");
                        query.Append(CommandBuilder.CreateProcedureParameterName("has_warnings_" + num.ToString()));
                    }
                    if (hasInformations)
                    {
                        if (hasErrors || hasWarnings)
                        {
                            query.Append(" OR ");
                        }
                        query.Append(" SS.has_informations = ");
                        query.Append(CommandBuilder.CreateProcedureParameterName("has_informations_" + num.ToString()));
                    }
                    query.Append(" ) ");
                }
            }

            // string parameters
            AppendLikeableStringParameter(query, searchOptions.WorkflowName, num, "IWN",  "workflow_name", "workflow_name");
            AppendLikeableStringParameter(query, searchOptions.WorkflowRule, num, "IRN", "rule_name", "workflow_rule");
            AppendLikeableStringParameter(query, searchOptions.WorkflowUser, num, "IUN", "user_name", "workflow_user");
            // A version of -1 is treated like no version and adds no filter.
            if (searchOptions.WorkflowVersion != null && (int)searchOptions.WorkflowVersion != -1)
            {
                query.Append(@" and SI.version = ");
                query.Append(CommandBuilder.CreateProcedureParameterName("version_" + num.ToString()));
            }

            // status (note: one or more can be specified; this must be checked)
            if (searchOptions.Statuses != null && searchOptions.Statuses.Length != 0)
            {
                // Statuses are ORed inside one parenthesis so that the group combines with the
                // other conditions by AND; an empty array adds no condition.
                query.Append(" and (");
                for (int i = 0; i < searchOptions.Statuses.Length; i++)
                {
                    if (i > 0)
                    {
                        query.Append(" or ");
                    }

                    WorkflowStatusProxy status = searchOptions.Statuses[i];
                    // StopPending is not compared by its own enum value; it expands to the three
                    // raw codes 0, 5 and 4. Every other status is written as its integer value
                    // directly into the SQL rather than as a bound parameter.
                    if (status == WorkflowStatusProxy.StopPending)
                    {
                        query.Append(" SS.status = 0 or SS.status = 5 or SS.status = 4");
                    }
                    else
                    {
                        query.Append(" SS.status = " + (int)searchOptions.Statuses[i]);
                    }
                }
                query.Append(") ");
            }

            // Both time filters use the SS alias. ProcessDateTimeFilterOptions has already run by
            // the time this text is built.
            AppendStatusTimeQuery(query, searchOptions, num, "SS", "status_time", "status_time");
            AppendStartTimeQuery(query, searchOptions, num, "SS", "start_time", "start_time");

            // activity name (the activity has to at least have started execution)
            if (!String.IsNullOrEmpty(searchOptions.ActivityName))
            {
                // The instance matches when any row of this half's activity table matches the
                // name. append keeps the subquery on the same table set as the outer select.
                query.Append(" and SI.search_id in " + " (select SA.search_id " + " from search_activity" + append + " SA" + " where ");
                // Passes false here because this condition comes directly after "where".
                AppendLikeableStringParameter(query, searchOptions.ActivityName, num, "SA", "activity_name", "activity_name", false);
                if (searchOptions.OnlySearchExecutingActivities)
                {
                    // With OnlySearchExecutingActivities, the match is further limited to activity
                    // rows whose close_status is 0.
                    query.Append(" and SA.close_status = 0) ");
                }
                else
                {
                    query.Append(") ");
                }
            }

            // Entry id range, Entry path, Entry name, Repository, and Server
            if (searchOptions.MinEntryId != null && searchOptions.MaxEntryId != null ||
                !string.IsNullOrEmpty(searchOptions.EntryPath) || !string.IsNullOrEmpty(searchOptions.EntryName) ||
                !string.IsNullOrEmpty(searchOptions.Repository) || !string.IsNullOrEmpty(searchOptions.Server))
            {
                // One subquery holds all entry-based filters, so a single entry row joined to its
                // repository must satisfy all of them at once. The entry id range applies only
                // when both MinEntryId and MaxEntryId are set; a single bound is ignored.
                query.Append(" and SI.search_id in ");
                query.Append(" (select SE2.search_id ");
                query.Append(" from search_entry" + append + " SE2");
                query.Append(" inner join search_rep SR2 ");
                query.Append(" on SE2.repository_id = SR2.repository_id ");
                // "entry_id > 0" opens the where clause so that every later condition can begin
                // with "and", and it also excludes entry ids of zero or below.
                query.Append(" where SE2.entry_id > 0");

                if (searchOptions.MinEntryId != null && searchOptions.MaxEntryId != null)
                {
                    query.Append(" and SE2.entry_id between ");
                    query.Append(CommandBuilder.CreateProcedureParameterName("min_entry_id_" + num.ToString()));
                    query.Append(" and ");
                    query.Append(CommandBuilder.CreateProcedureParameterName("max_entry_id_" + num.ToString()));
                    // Each entry filter may restrict the match to the starting entry;
                    // AppendStartingEntryCondition writes that clause at most once.
                    AppendStartingEntryCondition(query, searchOptions.EntryIdOnlyForStartingEntry);
                }
                if (!string.IsNullOrEmpty(searchOptions.EntryPath))
                {
                    AppendLikeableStringParameter(query, searchOptions.EntryPath, num, "SE2", "entry_path", "entry_path");
                    AppendStartingEntryCondition(query, searchOptions.EntryPathOnlyForStartingEntry);
                }
                if (!string.IsNullOrEmpty(searchOptions.EntryName))
                {
                    AppendLikeableStringParameter(query, searchOptions.EntryName, num, "SE2", "entry_name", "entry_name");
                    AppendStartingEntryCondition(query, searchOptions.EntryNameOnlyForStartingEntry);
                }
                AppendLikeableStringParameter(query, searchOptions.Repository, num, "SR2", "repository_name", "repository_name");
                AppendLikeableStringParameter(query, searchOptions.Server, num, "SR2", "server_name", "server_name");

                query.Append(" ) ");
            }

            // UserData name and value
            if (!string.IsNullOrEmpty(searchOptions.UserDataName) ||
                !string.IsNullOrEmpty(searchOptions.UserDataValue))
            {
                // Matches message rows by tracking key and/or message text; the left join keeps
                // tracking keys that have no message row.
                query.Append(" and SI.search_id in ");
                query.Append(" (select SM.search_id ");
                query.Append(" from search_activity_messages" + append + " SM");
                query.Append(" left join search_message SMI ");
                query.Append(" on SM.message_id = SMI.message_id ");
                query.Append(" where ");
                if (!string.IsNullOrEmpty(searchOptions.UserDataName))
                {
                    // The name is compared with like directly after "where".
                    query.Append("SM.tracking_key like ");
                    query.Append(CommandBuilder.CreateProcedureParameterName("user_data_name_" + num.ToString()));
                }
                // True only when a name condition has already been written, so the value condition
                // must be joined to it with "and"; when only a value is given, it follows "where"
                // directly.
                bool andRequired = !string.IsNullOrEmpty(searchOptions.UserDataName) && !string.IsNullOrEmpty(searchOptions.UserDataValue);
                AppendLikeableStringParameter(query, searchOptions.UserDataValue, num, "SMI", "message", "user_data_value", andRequired);

                query.Append(" ) ");
            }

            // append all search for BPI
            BusinessProcessSearchQueryHelper.AppendBusinessProcessQueries(query, searchOptions, num);

            // closing parens, if necessary
            if (num == 1)
            {
                // The closing text must come after every condition, including the business process
                // ones. On SQL Server, half 1 orders by search_id inside its subselect so that top
                // keeps the lowest ids above the floor, and names the subselect h1; on Oracle only
                // the parenthesis is closed.
                if (!CommandBuilder.UsingOracleDb)
                {
                    query.Append(" order by search_id asc) h1 ");
                }
                else
                {
                    query.Append(")");
                }
            }
            else if (num == 2)
            {
                // On Oracle, half 2 closes its subselect and orders by the first selected column,
                // search_id, which with Both sorts the whole union inside the outer select. On SQL
                // Server it mirrors half 1, using the alias h2.
                if (CommandBuilder.UsingOracleDb)
                {
                    query.Append(") order by 1 asc ");
                }
                else
                {
                    query.Append(" order by search_id asc) h2 ");
                }
            }
        }

        /// <summary>
        /// Appends the starting entry restriction unless that exact text is already in the builder.
        /// GenerateSearchQuery gives each half a fresh StringBuilder, so the check sees only the
        /// current half: when entry id and path both ask for it, the clause appears once per half.
        /// </summary>
        private static void AppendStartingEntryCondition(StringBuilder query, bool startingEntryOnly)
        {
            if (startingEntryOnly && !query.ToString().Contains(" and SE2.is_starting_entry = 1 "))
            {
                query.Append(" and SE2.is_starting_entry = 1 ");
            }
        }

        /// <summary>
        /// Settles the archive scope, normalizes the date filters, then writes either one half or
        /// both halves joined by "union all" inside an outer select that limits and orders the
        /// combined rows. It sets searchOptions.ArchiveStatus when that is null, which changes the
        /// caller's object, and ProcessParameters later reads the value.
        /// </summary>
        private void GenerateSearchQuery(Obnevio.Workflow.ComponentModel.DataContracts.FilterOptions searchOptions, System.Text.StringBuilder query)
        {
            var pageSize = searchOptions.PageSize;
            if (pageSize < 1)
            {
                pageSize = 50;
            }

            // For example, Completed together with Idle gives Both; only Completed or Faulted
            // gives Archived; only Idle, Running, Suspended or StopPending gives Active. No
            // statuses at all, or only other statuses, leaves the value null for the default
            // below.
            if (searchOptions.ArchiveStatus == null)
            {
                // if we are searching for completed and faulted instances, we should only search the primary table
                // because those instances should not be archived
                bool completedOrFaulted = searchOptions.Statuses != null &&
                    (searchOptions.Statuses.Contains(WorkflowStatusProxy.Completed) || searchOptions.Statuses.Contains(WorkflowStatusProxy.Faulted));

                bool runningOrSuspended = searchOptions.Statuses != null &&
                    (searchOptions.Statuses.Contains(WorkflowStatusProxy.Idle) ||
                    searchOptions.Statuses.Contains(WorkflowStatusProxy.Running) ||
                    searchOptions.Statuses.Contains(WorkflowStatusProxy.Suspended) ||
                    searchOptions.Statuses.Contains(WorkflowStatusProxy.StopPending));

                if (completedOrFaulted && runningOrSuspended)
                {
                    // ArchiveStatus with Completed or Faulted instance statuses require Both Active and Archived, since the Archived ones may have been ended in Active table
                    searchOptions.ArchiveStatus = Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both;
                }
                else if (completedOrFaulted)
                {
                    // ArchiveStatus only has Completed or Faulted instance statuses, so we could only search Archived table
                    searchOptions.ArchiveStatus = Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Archived;
                }
                else if (runningOrSuspended)
                {
                    // default to Active if the only statuses specified are Idle, Running or Suspended (since we know these instances are not archived)
                    searchOptions.ArchiveStatus = Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Active;
                }
            }

            // at this point the search options archive status can only be Both, Active, or Archived
            // if the archive status is missing, we should default to Both (since we don't know which instances have completed/faulted)
            if (searchOptions.ArchiveStatus == null)
            {
                searchOptions.ArchiveStatus = Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both;
            }

            // Date filters are normalized before any text is built, since both halves read them;
            // the business process dates follow, with this instance passed in.
            ProcessDateTimeFilterOptions(searchOptions);

            // Process BPI-specific date times
            BusinessProcessSearchQueryHelper.ProcessDateTimeFilterOptions(searchOptions.BusinessProcess, this);

            // With Both, an outer select wraps the union. For example, on SQL Server with PageSize
            // 50, each half returns at most 50 rows above its floor, the union holds up to 100,
            // and the outer "top 50 ... order by search_id asc" keeps the 50 lowest ids.
            if (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)
            {
                if (CommandBuilder.UsingOracleDb)
                {
                    query.Append("select * from ( ");
                }
                else
                {
                    query.Append("select top ");
                    query.Append(pageSize.ToString());
                    query.Append(" * from ( ");
                }
            }

            if (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Active || searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)
            {
                // Each half is built in its own StringBuilder, so the text check in
                // AppendStartingEntryCondition stays within that half.
                var innerQuery = new System.Text.StringBuilder();
                GenerateInnerSearchQuery(searchOptions, innerQuery, string.Empty, 1);
                query.Append(innerQuery);
            }

            if (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)
            {
                // "union all" appends the archived half's rows without a duplicate check.
                query.Append(" union all ");
            }

            if (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Archived || searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)
            {
                var innerQuery = new System.Text.StringBuilder();
                // The archived half reads the _log tables and uses parameter suffix 2.
                GenerateInnerSearchQuery(searchOptions, innerQuery, "_log", 2);
                query.Append(innerQuery);
            }

            if (searchOptions.ArchiveStatus == Obnevio.Workflow.ComponentModel.DataContracts.ArchiveStatus.Both)
            {
                query.Append(") t ");

                // Oracle limits the outer select with rownum; the union inside has already been
                // ordered by its first column, so the rows kept are those with the lowest search
                // ids.
                if (CommandBuilder.UsingOracleDb)
                {
                    query.Append(" where rownum <= ");
                    query.Append(pageSize.ToString());
                }

                // Results come back in ascending search_id, which lets a caller pass the last id
                // it received as the next floor.
                query.Append(" order by search_id asc ");
            }
        }

        /// <summary>
        /// Returns the instance's workflow id and search id from the first row only, or null when
        /// no row matches; a null workflow id column becomes -1.
        /// </summary>
        private Pair<int, long> GetWorkflowAndSearchId(DbConnection connection, Guid instanceId)
        {
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildGetWorkflowIdFromInstanceIdCommand(command);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);

                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    if (reader.Read())
                    {
                        var workflowId = CommandReader.GetReaderInt32Null(reader, 0) ?? -1;
                        var searchId = CommandReader.GetReaderInt64(reader, 1);

                        return new Pair<int, long>(workflowId, searchId);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads at most one info row for the instance and sets the view URL from the row's
        /// workflow name and instance id, plus the business process URLs when HasFlag(2L) holds.
        /// Returns null when there is no row.
        /// </summary>
        private Obnevio.Workflow.ComponentModel.DataContracts.FilterResult GetFilterResults(DbConnection connection, Guid instanceId)
        {
            var returnedResult = default(Obnevio.Workflow.ComponentModel.DataContracts.FilterResult);
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildRetrieveInstanceInfoCommand(command);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                CommandBuilder.AddOracleCursor(command);

                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    if (reader.Read())
                    {
                        returnedResult = this.ReadFilterResult(reader);
                    }
                }
            }

            if (returnedResult != null)
            {
                returnedResult.InstanceData.WorkflowViewUrl = ServerApplication.GetUrlToInstance(returnedResult.InstanceData.WorkflowName, returnedResult.InstanceData.InstanceId);

                // certain workflow instances have associated business process information
                if (returnedResult.InstanceData.HasFlag(2L))
                {
                    returnedResult.InstanceData.BPViewUrl = ServerApplication.GetUrlToBPInstance(returnedResult.InstanceData.WorkflowName, returnedResult.InstanceData.InstanceId, false);
                    returnedResult.InstanceData.FullscreenBPViewUrl = ServerApplication.GetUrlToBPInstance(returnedResult.InstanceData.WorkflowName, returnedResult.InstanceData.InstanceId, true);
                }
            }

            return returnedResult;
        }

        /// <summary>
        /// Maps every activity row for the search id in the reader's order; an instance with no
        /// activity rows yields an empty list.
        /// </summary>
        private List<ActivityDetail> GetActivityDetails(DbConnection connection, long internalId)
        {
            var activities = new List<ActivityDetail>();
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildRetrieveActivityDetailsCommand(command);
                CommandBuilder.AddParameterValue(command, "internal_id", internalId);
                CommandBuilder.AddOracleCursor(command);

                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        var activity = this.ReadActivityDetail(reader);
                        activities.Add(activity);
                    }
                }
            }

            return activities;
        }

        /// <summary>
        /// Collects data items in three passes and returns them in that order, not merged by time:
        /// entry rows, then error, warning and information rows, then track messages. The first two
        /// passes reuse one command, so the 300-second timeout set here applies to both; the track
        /// query uses a new command with its default timeout.
        /// </summary>
        private List<Obnevio.Workflow.ComponentModel.DataContracts.DataItem> GetDataItems(DbConnection connection, long internalId)
        {
            var dataItems = new List<Obnevio.Workflow.ComponentModel.DataContracts.DataItem>();

            using (var command = connection.CreateCommand())
            {
                // start/current entries
                CommandBuilder.Tracking.BuildRetrieveEntryDetailsCommand(command);
                CommandBuilder.AddParameterValue(command, "internal_id", internalId);
                CommandBuilder.AddOracleCursor(command);
                command.CommandTimeout = 300;

                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        var dataItem = this.ReadEntryItem(reader);
                        dataItems.Add(dataItem);
                    }
                }

                // exceptions (logs get filtered by the data store)
                CommandBuilder.Tracking.BuildRetrieveErrorDetailsCommand(command);
                // Clears the parameters left over from the entry query before internal_id and the
                // cursor are bound again.
                command.Parameters.Clear();
                CommandBuilder.AddParameterValue(command, "internal_id", internalId);
                CommandBuilder.AddOracleCursor(command);

                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        var dataItem = this.ReadExceptionItem(reader);
                        dataItems.Add(dataItem);
                    }
                }
            }

            // track messages
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildRetrieveTrackDetailsCommand(command);
                CommandBuilder.AddParameterValue(command, "internal_id", internalId);
                CommandBuilder.AddOracleCursor(command);

                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        var dataItem = this.ReadTrackItem(reader);
                        dataItems.Add(dataItem);
                    }
                }
            }

            return dataItems;
        }

        /// <summary>
        /// Maps one search row into a FilterResult by column name, so any query passed here must
        /// select each of these columns. Null columns become defaults: an empty guid for the
        /// parent, 0 for the ids, version and idle time, false for the message flags, and Suspended
        /// for a missing status.
        /// </summary>
        private Obnevio.Workflow.ComponentModel.DataContracts.FilterResult ReadFilterResult(DbDataReader reader)
        {
            var result = new Obnevio.Workflow.ComponentModel.DataContracts.FilterResult();
            result.InstanceData = new WorkflowInstanceData();

            int ordinal = reader.GetOrdinal("search_id");
            result.Id = CommandReader.GetReaderInt64(reader, ordinal);
            // TrackingId and Id hold the same search id.
            result.InstanceData.TrackingId = result.Id;

            ordinal = reader.GetOrdinal("instance_id");
            result.InstanceData.InstanceId = CommandReader.GetReaderGuid(reader, ordinal);

            ordinal = reader.GetOrdinal("parent_instance_id");
            result.InstanceData.ParentInstanceId = CommandReader.GetReaderGuidNull(reader, ordinal) ?? Guid.Empty;

            ordinal = reader.GetOrdinal("workflow_name");
            result.InstanceData.WorkflowName = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("rule_name");
            result.InstanceData.WorkflowRuleName = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("user_name");
            result.InstanceData.InitiatorName = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("workflow_id");
            result.InstanceData.WorkflowId = CommandReader.GetReaderInt32Null(reader, ordinal) ?? 0;

            ordinal = reader.GetOrdinal("repository_name");
            result.InstanceData.StartingEntryRepository = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("server_name");
            result.InstanceData.StartingEntryServer = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("entry_id");
            result.InstanceData.StartingEntryId = CommandReader.GetReaderInt32Null(reader, ordinal) ?? 0;

            ordinal = reader.GetOrdinal("entry_name");
            result.InstanceData.StartingEntryName = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("entry_path");
            result.InstanceData.StartingEntryPath = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("entry_guid");
            // entry_guid is stored as text and parsed with the Guid constructor, which throws on
            // text that is not a GUID; a null leaves the default.
            if (!reader.IsDBNull(ordinal))
            {
                result.InstanceData.StartingEntryGuid = new Guid(CommandReader.GetReaderString(reader, ordinal));
            }

            ordinal = reader.GetOrdinal("start_time");
            // When start_time is null, the property is left untouched rather than set to MinValue.
            if (!reader.IsDBNull(ordinal))
            {
                result.InstanceData.StartTime = CommandReader.GetReaderDateTimeNull(reader, ordinal) ?? DateTime.MinValue;
            }

            ordinal = reader.GetOrdinal("status_time");
            if (!reader.IsDBNull(ordinal))
            {
                result.InstanceData.StatusTime = CommandReader.GetReaderDateTimeNull(reader, ordinal) ?? DateTime.MinValue;
            }

            ordinal = reader.GetOrdinal("idle_time");
            result.InstanceData.IdleMilliseconds = CommandReader.GetReaderInt64Null(reader, ordinal) ?? 0;

            ordinal = reader.GetOrdinal("status");
            result.InstanceData.InstanceStatus = (WorkflowStatusProxy)(CommandReader.GetReaderByteNull(reader, ordinal) ?? (byte)WorkflowStatusProxy.Suspended);

            ordinal = reader.GetOrdinal("has_errors");
            result.InstanceData.HasErrorMessages = CommandReader.GetReaderBooleanNull(reader, ordinal) ?? false;

            ordinal = reader.GetOrdinal("has_warnings");
            result.InstanceData.HasWarningMessages = CommandReader.GetReaderBooleanNull(reader, ordinal) ?? false;

            ordinal = reader.GetOrdinal("has_informations");
            result.InstanceData.HasInformationMessages = CommandReader.GetReaderBooleanNull(reader, ordinal) ?? false;

            ordinal = reader.GetOrdinal("version");
            result.InstanceData.Version = CommandReader.GetReaderInt32Null(reader, ordinal) ?? 0;

            // Flags come from the server options for this row's workflow id, one lookup per row,
            // and feed the HasFlag test below.
            result.InstanceData.Flags = (int)Obnevio.Workflow.ServerApplication.GetOptions().GetWorkflowOption(result.InstanceData.WorkflowId, WorkflowServerOptionType.WorkflowFlags, true);

            // BPI specific property
            ordinal = reader.GetOrdinal("bpi_name");
            result.InstanceData.InstanceName = CommandReader.GetReaderStringNull(reader, ordinal);

            // BPI specific property
            ordinal = reader.GetOrdinal("bpi_status");
            result.InstanceData.ProcessStatus = CommandReader.GetReaderStringNull(reader, ordinal);

            result.InstanceData.WorkflowViewUrl = Obnevio.Workflow.ServerApplication.GetUrlToInstance(result.InstanceData.WorkflowName, result.InstanceData.InstanceId);
            // The business process view URLs are filled only when HasFlag(2L) holds; otherwise
            // they stay unset.
            if (result.InstanceData.HasFlag(2L))
            {
                result.InstanceData.BPViewUrl = Obnevio.Workflow.ServerApplication.GetUrlToBPInstance(result.InstanceData.WorkflowName, result.InstanceData.InstanceId, false);
                result.InstanceData.FullscreenBPViewUrl = Obnevio.Workflow.ServerApplication.GetUrlToBPInstance(result.InstanceData.WorkflowName, result.InstanceData.InstanceId, true);
            }

            return result;
        }

        /// <summary>
        /// Maps one activity row. A null end_time becomes the current UTC time, so an activity that
        /// is still running shows an end of "now".
        /// </summary>
        private ActivityDetail ReadActivityDetail(DbDataReader reader)
        {
            var result = new ActivityDetail();

            int ordinal = reader.GetOrdinal("activity_name");
            result.Name = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("activity_id");
            result.ActivityId = CommandReader.GetReaderInt64(reader, ordinal);

            ordinal = reader.GetOrdinal("start_time");
            result.StartTime = CommandReader.GetReaderDateTime(reader, ordinal);

            ordinal = reader.GetOrdinal("end_time");
            result.EndTime = CommandReader.GetReaderDateTimeNull(reader, ordinal) ?? DateTime.UtcNow;

            ordinal = reader.GetOrdinal("close_status");
            result.ActivityStatusFlag = CommandReader.GetReaderByte(reader, ordinal);

            ordinal = reader.GetOrdinal("context_id");
            result.ContextId = CommandReader.GetReaderGuid(reader, ordinal);

            ordinal = reader.GetOrdinal("parent_context_id");
            result.ParentContextId = CommandReader.GetReaderGuid(reader, ordinal);

            ordinal = reader.GetOrdinal("work_time");
            object workTime = CommandReader.GetReaderValue(reader, ordinal);
            // work_time is optional: when it is null or DBNull, WorkTime keeps its default.
            if ((workTime != null) && !(workTime is DBNull))
            {
                var milliseconds = Convert.ToInt64(workTime);
                result.WorkTime = TimeSpan.FromTicks(milliseconds);
            }

            return result;
        }

        /// <summary>
        /// Builds a data item for one entry row, whose Value is the entry information serialized
        /// under the name EntryInformation. The item is named HistoryEntry unless the row is the
        /// starting entry.
        /// </summary>
        private Obnevio.Workflow.ComponentModel.DataContracts.DataItem ReadEntryItem(DbDataReader reader)
        {
            var result = new Obnevio.Workflow.ComponentModel.DataContracts.DataItem();
            result.Name = Properties.Resources.HistoryEntry;
            ////  EntryInformation is an internal class, which will conflict with the serialization; create an EntryInformation82
            ////  to avoid serialization problems with the client.
            var entryInformation = new EntryInformation82();

            int ordinal = reader.GetOrdinal("activity_name");
            result.Activity = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("is_Starting_Entry");
            if (CommandReader.GetReaderBoolean(reader, ordinal))
            {
                result.Name = Properties.Resources.StartingHistoryEntry;
            }

            ordinal = reader.GetOrdinal("entry_id");
            entryInformation.Id = CommandReader.GetReaderInt32(reader, ordinal);

            ordinal = reader.GetOrdinal("entry_path");
            var path = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("entry_name");
            var name = CommandReader.GetReaderString(reader, ordinal);

            // Joins path and name with exactly one backslash; for example, path \Docs and name A
            // give \Docs\A, while path \ gives \A.
            if (path.EndsWith(@"\"))
            {
                entryInformation.FullPath = path + name;
            }
            else
            {
                entryInformation.FullPath = string.Format(@"{0}\{1}", path, name);
            }

            ordinal = reader.GetOrdinal("entry_guid");
            Guid entryGuid;
            // Text that does not parse leaves the Guid unset instead of throwing.
            if (Guid.TryParse(CommandReader.GetReaderString(reader, ordinal), out entryGuid))
            {
                entryInformation.Guid = entryGuid;
            }

            ordinal = reader.GetOrdinal("repository_name");
            entryInformation.Repository = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("server_name");
            entryInformation.Server = CommandReader.GetReaderString(reader, ordinal);

            result.Value = Obnevio.Serialization.ObjectSerializer.Instance.Serialize(entryInformation, "EntryInformation");

            return result;
        }

        /// <summary>
        /// Names the item by message type: 1 is an error, 2 a warning, and any other value an
        /// information message.
        /// </summary>
        private Obnevio.Workflow.ComponentModel.DataContracts.DataItem ReadExceptionItem(DbDataReader reader)
        {
            var result = new Obnevio.Workflow.ComponentModel.DataContracts.DataItem();

            int ordinal = reader.GetOrdinal("activity_name");
            result.Activity = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("activity_message_type");
            ////  Iterate through the enum, which was unavailable in this library
            switch (CommandReader.GetReaderByte(reader, ordinal))
            {
                case 0x01:
                    result.Name = Properties.Resources.ActivityError;
                    break;
                case 0x02:
                    result.Name = Properties.Resources.ActivityWarning;
                    break;
                default:
                    result.Name = Properties.Resources.ActivityInformation;
                    break;
            }

            ordinal = reader.GetOrdinal("time");
            result.Time = CommandReader.GetReaderDateTime(reader, ordinal);

            ordinal = reader.GetOrdinal("message");
            result.Value = CommandReader.GetReaderString(reader, ordinal);

            return result;
        }

        /// <summary>
        /// Maps one track message; the tracking key becomes the item's name and the message its
        /// value.
        /// </summary>
        private Obnevio.Workflow.ComponentModel.DataContracts.DataItem ReadTrackItem(DbDataReader reader)
        {
            var result = new Obnevio.Workflow.ComponentModel.DataContracts.DataItem();

            int ordinal = reader.GetOrdinal("activity_name");
            result.Activity = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("time");
            result.Time = CommandReader.GetReaderDateTime(reader, ordinal);

            ordinal = reader.GetOrdinal("tracking_key");
            result.Name = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("message");
            result.Value = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("extension");
            result.Extension = CommandReader.GetReaderString(reader, ordinal);

            ordinal = reader.GetOrdinal("activity_id");
            result.ActivityId = CommandReader.GetReaderInt64(reader, ordinal);

            return result;
        }

        /// <summary>
        /// Fills the given list from a single command. The query text is built first, because
        /// GenerateSearchQuery settles ArchiveStatus; the parameters are bound next, because
        /// ProcessParameters chooses its sets by that value.
        /// </summary>
        private List<Obnevio.Workflow.ComponentModel.DataContracts.FilterResult> RunSearchInternal(DbConnection connection, FilterOptions searchOptions, List<FilterResult> results)
        {
            using (var command = connection.CreateCommand())
            {
                // Oracle binds by position unless told otherwise, and the parameters are added in
                // the order ProcessParameters uses, which need not match their order in the text.
                CommandBuilder.SetOracleToBindByName(command);

                var query = new StringBuilder();
                GenerateSearchQuery(searchOptions, query);
                command.CommandText = query.ToString();
                this.ProcessParameters(searchOptions, command);
                command.CommandTimeout = 300;

                // This read should be enclosed in a transaction
                using (var reader = CommandExecutor.ExecuteReaderTx(command))
                {
                    // Every returned row is mapped; ReadFilterResult resolves each column through
                    // GetOrdinal on every row.
                    while (reader.Read())
                    {
                        var instanceData = this.ReadFilterResult(reader);
                        if (instanceData != null)
                        {
                            results.Add(instanceData);
                        }
                    }
                }

                return results;
            }
        }
        #endregion
    }
}
