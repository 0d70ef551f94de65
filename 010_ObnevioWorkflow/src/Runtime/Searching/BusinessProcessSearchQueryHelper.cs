/*
 * Builds the business-process part of a search: a WHERE fragment that limits SI.search_id to
 * matching bp_instance ids, the parameter values that fragment refers to, and the date adjustments
 * applied before either. Every method reads the same BusinessProcessSearchData. The private Join
 * helpers look at which fields are filled to decide which of bp_instance, bp_step, bp_participant,
 * bp_role and bp_trustee are needed, and each returns whether it added a table. String filters are
 * bound under ConstructParam names built with the caller's postFix, while date bounds use fixed
 * names and are added only once per command.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Database;
using System;
using System.Data.Common;
using System.Text;


namespace Obnevio.Workflow.Runtime.Searching
{
    /// <summary>
    /// The helper methods for processing queries related to <see cref="BusinessProcessSearchData"/>
    /// </summary>
    internal static class BusinessProcessSearchQueryHelper
    {
        /// <summary>
        /// Shifts each of the four date ranges through the query's own adjustment. A null
        /// searchData leaves the query untouched.
        /// </summary>
        internal static void ProcessDateTimeFilterOptions(BusinessProcessSearchData searchData, SearchQueryBase query)
        {
            if (searchData != null)
            {
                SearchQueryBase.AdjustDateTime(query, searchData.StepDueDate);
                SearchQueryBase.AdjustDateTime(query, searchData.StepStartDate);
                SearchQueryBase.AdjustDateTime(query, searchData.StepEndDate);
                SearchQueryBase.AdjustDateTime(query, searchData.InstanceDueDate);
            }
        }

        /// <summary>
        /// Writes only the table list for the business-process filters into query, with no select
        /// or where clause. The three joins are chained so each one knows which aliases already
        /// exist. Nothing is appended when there is no business-process data, or when no filled
        /// field needs a table.
        /// </summary>
        internal static void AppendBusinessProcessJoins(StringBuilder query, FilterOptions searchOptions)
        {
            if (searchOptions.BusinessProcess != null)
            {
                var searchData = searchOptions.BusinessProcess;
                var joinedInstanceTable = JoinBPInstance(query, searchData);
                var joinedStepTable = JoinBPStep(query, searchData, joinedInstanceTable);
                // Passing both earlier results lets the participant join add bp_step itself when
                // no step field was set, since bp_participant is reached through BPS.
                JoinBPParticipant(query, searchData, joinedInstanceTable, joinedStepTable);
            }
        }

        /// <summary>
        /// Adds a value for each filter that AppendBusinessProcessQueries turns into a placeholder.
        /// String filters are named from a base name plus postFix, so both methods must see the
        /// same searchData and postFix.
        /// </summary>
        internal static void ProcessParameters(BusinessProcessSearchData searchData, DbCommand command, int postFix)
        {
            if (!string.IsNullOrWhiteSpace(searchData.Name))
            {
                // The base name bpi_name is the same one passed to AppendLikeableStringParameter
                // for the Name filter.
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bpi_name", postFix), SearchQueryBase.FuzzyIt(searchData.Name), CommandBuilder.OracleProxyType.Default);
            }
            if (!string.IsNullOrWhiteSpace(searchData.Status))
            {
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bpi_status", postFix), SearchQueryBase.FuzzyIt(searchData.Status), CommandBuilder.OracleProxyType.Default);
            }
            if (!string.IsNullOrWhiteSpace(searchData.StepName))
            {
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bps_name", postFix), SearchQueryBase.FuzzyIt(searchData.StepName), CommandBuilder.OracleProxyType.Default);
            }
            if (!string.IsNullOrWhiteSpace(searchData.StepResolution))
            {
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bps_resolution", postFix), SearchQueryBase.FuzzyIt(searchData.StepResolution), CommandBuilder.OracleProxyType.Default);
            }
            if (!string.IsNullOrWhiteSpace(searchData.StepInstructions))
            {
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bps_instructions", postFix), SearchQueryBase.FuzzyIt(searchData.StepInstructions), CommandBuilder.OracleProxyType.Default);
            }
            if (!string.IsNullOrWhiteSpace(searchData.ParticipantName))
            {
                // Only the account name is bound, because the participant filter compares both
                // bpt_account_name and bpt_display_name against this one parameter.
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bpt_account_name", postFix), SearchQueryBase.FuzzyIt(searchData.ParticipantName), CommandBuilder.OracleProxyType.Default);
            }
            if (!string.IsNullOrWhiteSpace(searchData.ParticipantRole))
            {
                CommandBuilder.AddParameterValue(command, SearchQueryBase.ConstructParam("bpr_name", postFix), SearchQueryBase.FuzzyIt(searchData.ParticipantRole), CommandBuilder.OracleProxyType.Default);
            }
            // Date bounds use fixed names with no postFix. When the command already holds a
            // parameter with the name from CreateParameterName, the existing value is kept and
            // this one is skipped, while AddParameterValue itself takes the bare name. A bound is
            // added only when it is non-null, so an open-ended range binds a single parameter.
            if (searchData.StepDueDate.MinTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("min_bps_due_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "min_bps_due_date", searchData.StepDueDate.MinTime, CommandBuilder.OracleProxyType.Default);
            }
            if (searchData.StepDueDate.MaxTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("max_bps_due_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "max_bps_due_date", searchData.StepDueDate.MaxTime, CommandBuilder.OracleProxyType.Default);
            }
            if (searchData.StepStartDate.MinTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("min_bps_start_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "min_bps_start_date", searchData.StepStartDate.MinTime, CommandBuilder.OracleProxyType.Default);
            }
            if (searchData.StepStartDate.MaxTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("max_bps_start_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "max_bps_start_date", searchData.StepStartDate.MaxTime, CommandBuilder.OracleProxyType.Default);
            }
            if (searchData.StepEndDate.MinTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("min_bps_end_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "min_bps_end_date", searchData.StepEndDate.MinTime, CommandBuilder.OracleProxyType.Default);
            }
            if (searchData.StepEndDate.MaxTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("max_bps_end_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "max_bps_end_date", searchData.StepEndDate.MaxTime, CommandBuilder.OracleProxyType.Default);
            }
            if (searchData.InstanceDueDate.MinTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("min_bpi_due_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "min_bpi_due_date", searchData.InstanceDueDate.MinTime, CommandBuilder.OracleProxyType.Default);
            }
            // Each of the four ranges follows this pattern, and a range with both ends null adds
            // nothing.
            if (searchData.InstanceDueDate.MaxTime != null)
            {
                var parameterName = CommandBuilder.CreateParameterName("max_bpi_due_date");
                if (!command.Parameters.Contains(parameterName))
                    CommandBuilder.AddParameterValue(command, "max_bpi_due_date", searchData.InstanceDueDate.MaxTime, CommandBuilder.OracleProxyType.Default);
            }
        }

        /// <summary>
        /// Appends a condition that limits SI.search_id to the instance ids selected by a subquery,
        /// which joins only the tables the filled fields need. Returns without changing query when
        /// there is no business-process data or when no filled field needs a table.
        /// </summary>
        internal static void AppendBusinessProcessQueries(StringBuilder query, FilterOptions searchOptions, int postFix)
        {
            var searchData = searchOptions.BusinessProcess;
            if (searchData == null)
            {
                return;
            }
            
            // The joins are first written into a scratch builder that is then thrown away; this
            // pass only finds out which tables are needed before the subquery's select column is
            // chosen.
            var commonTableCluster = new StringBuilder();
            var joinedInstanceTable = JoinBPInstance(commonTableCluster, searchData);
            var joinedStepTable = JoinBPStep(commonTableCluster, searchData, joinedInstanceTable);
            var joinParticipantTable = JoinBPParticipant(commonTableCluster, searchData, joinedInstanceTable, joinedStepTable);
            
            //In the event we didn't have any of these common queriable statements, 
            //then we should just skip this next portion and return
            //The reason being - it leads to strange results in the search.
            if (!joinedInstanceTable && !joinParticipantTable && !joinedStepTable)
            {
                return;
            }

            // Note that we can't just override the FROM clause because the Oracle version doesn't support clauses like "a inner join (b inner join c on b.id = c.id) on a.id = b.id" - WF-6791
            // A working version would be something like "SI.search_id IN (SELECT bpi.bpi_id FROM bp_instance BPI inner join bp_step BPS on BPI.bpi_id = BPS.bpi_id inner join bp_participant BPP on BPP.bps_id = BPS.bps_id where...)"
            // In the case that only the bp_instance is being searched, the bp_step is left joined
            // In the case that no bp_participant fields are being searched, the bp_participant is removed, thus end up with "IN (select BPI.bpi_id from bp_instance BPI inner join bp_step BPS on BPI.bpi_id = BPS.bpi_id where ...)" for example
            var whereClause = new StringBuilder();
            // The fragment starts with and, so the outer query must already have a where clause
            // and expose the SI alias.
            whereClause.Append(" and SI.search_id in ");
            // Selects from BPI when instance fields are searched, otherwise from BPS, whose bpi_id
            // holds the same instance id; for example, only StepName gives (select BPS.bpi_id from
            // bp_step BPS where ...).
            if (joinedInstanceTable)
                whereClause.Append(" (select BPI.bpi_id from ");
            else
                whereClause.Append(" (select BPS.bpi_id from ");
            
            // The join helpers run again on unchanged data, so they return the same flags as the
            // scratch pass, and this time they write the from list into the subquery.
            joinedInstanceTable = JoinBPInstance(whereClause, searchData);
            joinedStepTable = JoinBPStep(whereClause, searchData, joinedInstanceTable);
            joinParticipantTable = JoinBPParticipant(whereClause, searchData, joinedInstanceTable, joinedStepTable);

            whereClause.Append(" where ");

            // included records whether any condition has been written yet; each later condition
            // adds a leading and only when it is true, so the first one follows where directly.
            bool included = false;

            if (!string.IsNullOrWhiteSpace(searchData.Name))
            {
                // With Name and Status both set, Name goes in with included false and Status with
                // included true, so only the second gets a leading and.
                SearchQueryBase.AppendLikeableStringParameter(whereClause, searchData.Name, postFix, "BPI", "bpi_name", "bpi_name", included);
                included = true;
            }

            if (!string.IsNullOrWhiteSpace(searchData.Status))
            {
                SearchQueryBase.AppendLikeableStringParameter(whereClause, searchData.Status, postFix, "BPI", "bpi_status", "bpi_status", included);
                included = true;
            }

            if (!string.IsNullOrWhiteSpace(searchData.StepName))
            {
                SearchQueryBase.AppendLikeableStringParameter(whereClause, searchData.StepName, postFix, "BPS", "bps_name", "bps_name", included);
                included = true;
            }

            if (!string.IsNullOrWhiteSpace(searchData.StepResolution))
            {
                SearchQueryBase.AppendLikeableStringParameter(whereClause, searchData.StepResolution, postFix, "BPS", "bps_resolution", "bps_resolution", included);
                included = true;
            }

            if (!string.IsNullOrWhiteSpace(searchData.StepInstructions))
            {
                SearchQueryBase.AppendLikeableStringParameter(whereClause, searchData.StepInstructions, postFix, "BPS", "bps_instructions", "bps_instructions", included);
                included = true;
            }

            // The open-or-closed test stands alone only when no step overdue filter is set;
            // otherwise the overdue block below folds ActiveStep into its own condition.
            if (searchData.ActiveStep != null && searchData.IsStepOverdue == null)
            {
                if (included)
                    whereClause.Append(" and ");

                // An open step is one with no end date.
                if ((bool)searchData.ActiveStep)
                    whereClause.Append(" BPS.bps_end_date is null ");
                else
                    whereClause.Append(" BPS.bps_end_date is not null ");

                included = true;
            }

            // An instance is overdue when it is open and its due date has passed, or when it is
            // closed and its due date fell on or before its end date. For example, due on the 10th
            // and ended on the 12th is overdue; ended on the 9th is not. The current time is
            // CommandBuilder.UTCDateFunction, written straight into the SQL.
            if (searchData.IsInstanceOverdue != null)
            {
                if (included)
                    whereClause.Append(" and ");

                if ((bool)searchData.IsInstanceOverdue)
                    whereClause.AppendFormat("((BPI.bpi_end_date is null AND BPI.bpi_due_date <= {0}) OR (BPI.bpi_end_date is not null AND BPI.bpi_due_date <= BPI.bpi_end_date)) ", CommandBuilder.UTCDateFunction);
                else
                    whereClause.AppendFormat("((BPI.bpi_end_date is null AND BPI.bpi_due_date > {0}) OR (BPI.bpi_end_date is not null AND BPI.bpi_due_date > BPI.bpi_end_date)) ", CommandBuilder.UTCDateFunction);

                included = true;
            }

            // A due-date range other than AnyTime adds a bound test on BPI.bpi_due_date. Both
            // MinTime and MaxTime are passed here, while ProcessParameters binds only the non-null
            // ones.
            if (searchData.InstanceDueDate.Style != DateTimeStyle.AnyTime)
            {
                SearchQueryBase.AppendTimeQuery(whereClause, "BPI.bpi_due_date", "bpi_due_date", searchData.InstanceDueDate.MinTime, searchData.InstanceDueDate.MaxTime, included, false);
                included = true;
            }

            // Steps without a due date are excluded first, so they match neither the overdue nor
            // the on-time filter.
            if (searchData.IsStepOverdue != null)
            {
                if (included)
                    whereClause.Append(" and ");

                whereClause.AppendFormat(" bps.bps_due_date is not null and ");

                // When ActiveStep is also set, only the open or the closed half of the overdue
                // test is kept; for example, IsStepOverdue true with ActiveStep false keeps closed
                // steps whose due date is on or before their end date.
                if (searchData.ActiveStep != null)
                {
                    if ((bool) searchData.IsStepOverdue)
                    {
                        if ((bool) searchData.ActiveStep)
                            whereClause.AppendFormat(" BPS.bps_end_date is null AND BPS.bps_due_date <= {0} ", CommandBuilder.UTCDateFunction);
                        else
                            whereClause.AppendFormat(" BPS.bps_end_date is not null AND BPS.bps_due_date <= BPS.bps_end_date ", CommandBuilder.UTCDateFunction);
                    }
                    else
                    {
                        if ((bool)searchData.ActiveStep)
                            whereClause.AppendFormat(" BPS.bps_end_date is null AND BPS.bps_due_date > {0} ", CommandBuilder.UTCDateFunction);
                        else
                            whereClause.AppendFormat(" BPS.bps_end_date is not null AND BPS.bps_due_date > BPS.bps_end_date ", CommandBuilder.UTCDateFunction);
                    }
                }
                else
                {
                    // Without ActiveStep, both halves are combined with OR, in the same form as
                    // the instance overdue test.
                    if ((bool)searchData.IsStepOverdue)
                        whereClause.AppendFormat("((BPS.bps_end_date is null AND BPS.bps_due_date <= {0}) OR (BPS.bps_end_date is not null AND BPS.bps_due_date <= BPS.bps_end_date)) ", CommandBuilder.UTCDateFunction);
                    else
                        whereClause.AppendFormat("((BPS.bps_end_date is null AND BPS.bps_due_date > {0}) OR (BPS.bps_end_date is not null AND BPS.bps_due_date > BPS.bps_end_date)) ", CommandBuilder.UTCDateFunction);
                }

                included = true;
            }

            if (!string.IsNullOrWhiteSpace(searchData.ParticipantName))
            {
                // The participant test is built in its own builder so the account name and display
                // name comparisons can be wrapped in one bracketed OR. This keeps the OR from
                // binding loosely with the and-joined conditions around it.
                StringBuilder query2 = new StringBuilder();

                if (included)
                    query2.Append(" AND ");

                query2.Append(" ( ");
                // Both comparisons are written with included false because the leading AND was
                // already added above.
                SearchQueryBase.AppendLikeableStringParameter(query2, searchData.ParticipantName, postFix, "BPT", "bpt_account_name", "bpt_account_name", false);
                query2.Append(" OR ");
                // The display name is compared against the bpt_account_name parameter, so one
                // bound value serves both columns.
                SearchQueryBase.AppendLikeableStringParameter(query2, searchData.ParticipantName, postFix, "BPT", "bpt_display_name", "bpt_account_name", false);
                query2.Append(") ");

                whereClause.Append(query2);

                included = true;
            }

            // The role is matched through BPR, which JoinBPParticipant adds only when
            // ParticipantRole is set.
            if (!string.IsNullOrWhiteSpace(searchData.ParticipantRole))
            {
                SearchQueryBase.AppendLikeableStringParameter(whereClause, searchData.ParticipantRole, postFix, "BPR", "bpr_name", "bpr_name", included);
                included = true;
            }

            if (searchData.StepDueDate.Style != DateTimeStyle.AnyTime)
            {
                SearchQueryBase.AppendTimeQuery(whereClause, "BPS.bps_due_date", "bps_due_date", searchData.StepDueDate.MinTime, searchData.StepDueDate.MaxTime, included, false);
                included = true;
            }

            if (searchData.StepStartDate.Style != DateTimeStyle.AnyTime)
            {
                SearchQueryBase.AppendTimeQuery(whereClause, "BPS.bps_start_date", "bps_start_date", searchData.StepStartDate.MinTime, searchData.StepStartDate.MaxTime, included);
                included = true;
            }

            if (searchData.StepEndDate.Style != DateTimeStyle.AnyTime)
            {
                SearchQueryBase.AppendTimeQuery(whereClause, "BPS.bps_end_date", "bps_end_date", searchData.StepEndDate.MinTime, searchData.StepEndDate.MaxTime, included);
                included = true;
            }
            
            // Closes the subquery bracket. The where clause always has at least one condition
            // here, because a table is joined only when one of the fields that write a condition
            // is set.
            whereClause.Append(") ");

            // The finished fragment is added to query only at this point, so the early returns
            // leave query untouched.
            query.Append(whereClause);
        }
        
        /// <summary>
        /// Returns whether any instance-level field is set and, if so, writes bp_instance under the
        /// BPI alias as the first table.
        /// </summary>
        private static bool JoinBPInstance(StringBuilder query, BusinessProcessSearchData searchData)
        {
            if (!string.IsNullOrWhiteSpace(searchData.Name) ||
                !string.IsNullOrWhiteSpace(searchData.Status) ||
                searchData.InstanceDueDate.Style != DateTimeStyle.AnyTime ||
                searchData.IsInstanceOverdue != null)
            {
                query.Append(" bp_instance BPI");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any step field, including a set ActiveStep or IsStepOverdue, needs bp_step. It is
        /// left-joined to BPI when the instance table is present, and otherwise becomes the first
        /// table.
        /// </summary>
        private static bool JoinBPStep(StringBuilder query, BusinessProcessSearchData searchData, bool includedBPI)
        {
            if (searchData.StepDueDate.Style != DateTimeStyle.AnyTime ||
                !string.IsNullOrWhiteSpace(searchData.StepName) ||
                !string.IsNullOrWhiteSpace(searchData.StepResolution) ||
                !string.IsNullOrWhiteSpace(searchData.StepInstructions) ||
                 searchData.StepStartDate.Style != DateTimeStyle.AnyTime ||
                 searchData.StepEndDate.Style != DateTimeStyle.AnyTime ||
                (searchData.IsStepOverdue != null || searchData.ActiveStep != null))
            {
                if (includedBPI)
                    query.Append(" left join bp_step BPS on BPS.bpi_id = BPI.bpi_id ");
                else
                    query.Append(" bp_step BPS");
                return true;
            }

            return false;
        }

        /// <summary>
        /// bp_participant hangs off BPS, so when no step field added bp_step this method adds it,
        /// either joined to BPI or as the first table. The role and trustee tables are joined only
        /// for the field that needs each one; for example, only ParticipantRole gives bp_step BPS
        /// left join bp_participant BPP ... left join bp_role BPR ...
        /// </summary>
        private static bool JoinBPParticipant(StringBuilder query, BusinessProcessSearchData searchData, bool includedBPI, bool includedBPStep)
        {
            if (!string.IsNullOrWhiteSpace(searchData.ParticipantName) ||
                !string.IsNullOrWhiteSpace(searchData.ParticipantRole))
            {
                if (includedBPI && !includedBPStep)
                    query.Append(" left join bp_step BPS on BPS.bpi_id = BPI.bpi_id ");
                else if (!includedBPStep)
                    query.Append(" bp_step BPS ");
                query.Append(" left join bp_participant BPP on BPP.bps_id = BPS.bps_id ");
                if (!string.IsNullOrWhiteSpace(searchData.ParticipantRole))
                    query.Append(" left join bp_role BPR on BPR.bpr_id = BPP.bpr_id ");
                if (!string.IsNullOrWhiteSpace(searchData.ParticipantName))
                    query.Append(" left join bp_trustee BPT on BPT.bpt_id = BPP.bpt_id ");

                return true;
            }

            return false;
        }
    }
}
