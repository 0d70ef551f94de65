/*
 * Builds the SQL that reads the tracking tables, which are keyed by search_id. Lookups by
 * instance_id return that search_id, and the detail queries take it back as @internal_id or
 * @search_id. InstanceInfo is a single select of the instance with its starting entry, repository,
 * status, names and business-process columns, reused by the single-instance and children queries.
 * Every @ parameter must be bound on the command before it runs.
 */
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    public static partial class CommandBuilder
    {
        /// <summary>
        /// The tracking (search) tables: one search_instance row per workflow instance, its
        /// status, activities, entries, messages and parameters.
        /// </summary>
        public static class Tracking
        {
            /// <summary>
            /// Every join is a left join, so an instance missing its status, names or entry still
            /// comes back, with nulls in those columns. Keeping SE.is_starting_entry = 1 in the
            /// join condition rather than in a where clause keeps instances that have no starting
            /// entry, and SR joins through that entry's repository_id. The text ends in a space so
            /// the appended where clause joins on cleanly.
            /// </summary>
            const string InstanceInfo = "select SI.search_id, SI.instance_id, SI.parent_instance_id, IWN.workflow_name, IRN.rule_name, SI.version, IUN.user_name, SI.workflow_id, "
                + "SR.repository_name, SR.server_name, SE.entry_id, SE.entry_name, SE.entry_path, SE.entry_guid, SS.start_time, SS.status_time, SS.idle_time, SS.status, SS.has_errors, SS.has_warnings, SS.has_informations, "
                + "BPI.bpi_name, BPI.bpi_status from search_instance SI "
                + "left join search_entry SE on SI.search_id = SE.search_id and SE.is_starting_entry = 1 "
                + "left join search_status SS on SI.search_id = SS.search_id "
                + "left join search_rep SR on SR.repository_id = SE.repository_id "
                + "left join index_workflow_name IWN on SI.workflow_id = IWN.workflow_id "
                + "left join index_rule_name IRN on SI.workflow_rule = IRN.rule_name_id "
                + "left join index_user_name IUN on SI.workflow_user = IUN.user_name_id "
                + "left join bp_instance BPI on SI.search_id = BPI.bpi_id ";

            public static void BuildGetInternalSearchIdCommand(DbCommand command)
            {
                // Maps the instance id to the internal search_id, which
                // BuildRetrieveActivityDetailsCommand, BuildRetrieveEntryDetailsCommand and the
                // message queries expect as @internal_id.
                Text(command, "select search_id from search_instance where instance_id = @instance_id");
            }

            public static void BuildGetInstanceVersionCommand(DbCommand command)
            {
                // Reads the version that BuildUpdateWorkflowSearchInstanceVersionCommand writes.
                Text(command, "select version from search_instance where instance_id = @instance_id");
            }

            public static void BuildGetWorkflowIdFromInstanceIdCommand(DbCommand command)
            {
                Text(command, "select workflow_id, search_id from search_instance where instance_id = @instance_id");
            }

            public static void BuildGetWorkflowNamesCommand(DbCommand command)
            {
                Text(command, "select workflow_name from index_workflow_name order by workflow_name");
            }

            public static void BuildRetrieveInstanceInfoCommand(DbCommand command)
            {
                Text(command, InstanceInfo + "where SI.instance_id = @instance_id");
            }

            public static void BuildRetrieveChildrenInstanceInfoCommand(DbCommand command)
            {
                Text(command, InstanceInfo + "where SI.parent_instance_id = @parent_instance_id order by SI.search_id");
            }

            public static void BuildRetrieveAbbreviatedChildrenInstanceInfoCommand(DbCommand command)
            {
                // A lighter form of BuildRetrieveChildrenInstanceInfoCommand that returns only
                // search_id, instance_id and rule name, with the same parent filter and order.
                Text(command, "select SI.search_id, SI.instance_id, IRN.rule_name from search_instance SI left join index_rule_name IRN on SI.workflow_rule = IRN.rule_name_id where SI.parent_instance_id = @parent_instance_id order by SI.search_id");
            }

            /// <summary>
            /// The activities of an instance that have started and not closed.
            /// </summary>
            public static void BuildRetrieveExecutingActivitiesCommand(DbCommand command)
            {
                // Joins through search_instance so that it can take the instance id directly,
                // whereas the other activity reads need the search_id.
                Text(command, "select SA.activity_name from search_activity SA join search_instance SI on SI.search_id = SA.search_id where SI.instance_id = @instance_id and SA.close_status = 0 order by SA.activity_id");
            }

            public static void BuildRetrieveActivityDetailsCommand(DbCommand command)
            {
                Text(command, "select activity_name, activity_id, start_time, end_time, close_status, context_id, parent_context_id, work_time from search_activity where search_id = @internal_id order by activity_id");
            }

            public static void BuildRetrieveEntryDetailsCommand(DbCommand command)
            {
                Text(command, "select SE.activity_name, SE.is_starting_entry as is_Starting_Entry, SE.entry_id, SE.entry_path, SE.entry_name, SE.entry_guid, SR.repository_name, SR.server_name from search_entry SE left join search_rep SR on SR.repository_id = SE.repository_id where SE.search_id = @internal_id");
            }

            /// <summary>
            /// Error, warning and information messages: the message rows without a tracking key.
            /// </summary>
            public static void BuildRetrieveErrorDetailsCommand(DbCommand command)
            {
                // The tracking_key test splits search_activity_messages in two, so each row lands
                // in exactly one of this query and BuildRetrieveTrackDetailsCommand. The left join
                // keeps a message row whose message_id has no search_message text, returning a
                // null message.
                Text(command, "select SM.activity_name, SM.activity_message_type, SM.time, SMI.message from search_activity_messages SM left join search_message SMI on SM.message_id = SMI.message_id where SM.search_id = @internal_id and SM.tracking_key is null order by SM.time");
            }

            /// <summary>
            /// Tracked user data: the message rows with a tracking key.
            /// </summary>
            public static void BuildRetrieveTrackDetailsCommand(DbCommand command)
            {
                Text(command, "select SM.activity_name, SM.time, SM.tracking_key, SMI.message, SM.extension, SM.activity_id from search_activity_messages SM left join search_message SMI on SM.message_id = SMI.message_id where SM.search_id = @internal_id and SM.tracking_key is not null order by SM.time");
            }

            public static void RetrieveParameters(DbCommand command)
            {
                // Does the same read as RetrieveParametersFromLog but on search_parameters;
                // @direction chooses which stored parameter set comes back.
                Text(command, "select parameters from search_parameters where search_id = @search_id and direction = @direction");
            }

            public static void RetrieveParametersFromLog(DbCommand command)
            {
                Text(command, "select parameters from search_parameters_log where search_id = @search_id and direction = @direction");
            }
        }
    }
}
