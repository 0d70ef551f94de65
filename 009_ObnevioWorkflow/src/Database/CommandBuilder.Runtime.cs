/*
 * Builds the SQL text of the runtime tables (instance queues, timers, wait conditions and their
 * entry links, group routing, user parameters and saved search filters) into a caller's DbCommand.
 * Each builder only sets the text through Text; the caller then adds the @name parameters with
 * AddParameterValue and runs the command. Times are set inside the SQL with UTCDateFunction, so
 * they come from the database's clock in UTC. Inserts that end in "returning" give back the
 * generated key as a one-row, one-column result.
 */
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    public static partial class CommandBuilder
    {
        /// <summary>
        /// Queues that workflow instances wait on.
        /// </summary>
        public static class InstanceQueues
        {
            /// <summary>
            /// The text ends with a space so that a "where" clause can be appended directly. The
            /// data column, when wanted, comes last, so the other columns keep their positions:
            /// with includeData false there are nine columns, and with true data is the tenth, at
            /// index 9.
            /// </summary>
            static string Select(bool includeData)
            {
                return "select id, workflow_id, instance_id, queue_name, activity_name, created, queue_type, expiration_time, flags" + (includeData ? ", data" : "") + " from instance_queue ";
            }

            public static void BuildInsertInstanceQueue(DbCommand command)
            {
                // The created column is not a parameter. It is filled by the database's current
                // UTC time, so the caller binds eight parameters and reads the new id from the
                // single returned row.
                Text(command, "insert into instance_queue (workflow_id, instance_id, queue_name, activity_name, created, queue_type, expiration_time, flags, data) values (@workflow_id, @instance_id, @queue_name, @activity_name, " + UTCDateFunction + ", @queue_type, @expiration_time, @flags, @data) returning id");
            }

            public static void BuildDeleteInstanceQueue(DbCommand command)
            {
                Text(command, "delete from instance_queue where id = @id");
            }

            public static void BuildDeleteInstanceQueueForInstanceId(DbCommand command)
            {
                Text(command, "delete from instance_queue where instance_id = @instance_id");
            }

            public static void BuildGetInstanceQueue(DbCommand command, bool includeData)
            {
                Text(command, Select(includeData) + "where id = @id");
            }

            public static void BuildGetInstanceQueuesForInstanceId(DbCommand command, bool includeData)
            {
                // Ordering by id gives a repeatable order for the queues of one instance.
                Text(command, Select(includeData) + "where instance_id = @instance_id order by id");
            }

            public static void BuildGetInstanceQueuesForWorkflowId(DbCommand command, bool includeData)
            {
                Text(command, Select(includeData) + "where workflow_id = @workflow_id order by id");
            }
        }

        /// <summary>
        /// The server's timers (maintenance and notification).
        /// </summary>
        public static class Timers
        {
            public static void BuildGetAllTimers(DbCommand command)
            {
                // The last_run fields may be null for a timer that has not run yet; they are set
                // only by BuildUpdateTimerRun.
                Text(command, "select timer_id, timer_type, timer_name, timer_flags, timer_options, last_run, last_run_ms, last_run_msg from timer order by timer_id");
            }

            public static void BuildInsertNotificationTimer(DbCommand command)
            {
                Text(command, "insert into timer (timer_type, timer_name, timer_flags, timer_options) values (@timer_type, @timer_name, @timer_flags, @timer_options) returning timer_id");
            }

            public static void BuildUpdateTimer(DbCommand command)
            {
                // Leaves the last_run fields alone, so changing a timer's settings does not clear
                // its run history.
                Text(command, "update timer set timer_flags = @timer_flags, timer_options = @timer_options where timer_id = @timer_id");
            }

            public static void BuildUpdateTimerRun(DbCommand command)
            {
                Text(command, "update timer set last_run = @last_run, last_run_ms = @last_run_ms, last_run_msg = @last_run_msg where timer_id = @timer_id");
            }
        }

        /// <summary>
        /// Conditions that waiting instances registered on repository entries, and the entries
        /// each one is linked to.
        /// </summary>
        public static class WaitConditions
        {
            static string Select(bool loadValues)
            {
                // The inner join returns one row per linked entry. A condition linked to two
                // entries appears twice, and a condition with no wait_condition_entry row does not
                // appear at all. The condition column is last for the same reason as in the queue
                // Select.
                return "select C.condition_id, C.instance_id, C.workflow_id, C.queue, C.created, C.activity_name, E.entry_id, E.repository, C.condition_type" + (loadValues ? ", C.condition" : "")
                    + " from wait_condition C join wait_condition_entry E on E.condition_id = C.condition_id ";
            }

            public static void BuildInsertConditionCommand(DbCommand command)
            {
                // primary_entry is stored on the condition itself. The entries it waits on are
                // added separately with BuildInsertEntryLinkCommand, using the returned
                // condition_id.
                Text(command, "insert into wait_condition (instance_id, workflow_id, queue, primary_entry, condition_type, condition, activity_name, created) values (@instance_id, @workflow_id, @queue, @primary_entry, @condition_type, @condition, @activity_name, " + UTCDateFunction + ") returning condition_id");
            }

            public static void BuildInsertEntryLinkCommand(DbCommand command)
            {
                Text(command, "insert into wait_condition_entry (condition_id, entry_id, repository, type) values (@condition_id, @entry_id, @repository, @type)");
            }

            public static void BuildDeleteConditionCommand(DbCommand command)
            {
                // Two statements in one text. The links are removed first so that no link row is
                // left referring to a removed condition.
                Text(command, "delete from wait_condition_entry where condition_id = @condition_id; delete from wait_condition where condition_id = @condition_id");
            }

            public static void BuildDeleteWorkflowConditionsCommand(DbCommand command)
            {
                // The order matters. The subquery finds the links through wait_condition, so
                // running the second delete first would leave those links behind.
                Text(command, "delete from wait_condition_entry where condition_id in (select condition_id from wait_condition where instance_id = @instance_id and workflow_id = @workflow_id); "
                    + "delete from wait_condition where instance_id = @instance_id and workflow_id = @workflow_id");
            }

            public static void BuildGetConditionQueueCommand(DbCommand command)
            {
                Text(command, "select instance_id, queue from wait_condition where condition_id = @condition_id");
            }

            public static void BuildGetConditionXmlCommand(DbCommand command)
            {
                Text(command, "select condition, workflow_id from wait_condition where condition_id = @condition_id");
            }

            /// <summary>
            /// The conditions linked to an entry; with checkAgainstPrimaryEntry only those whose
            /// primary entry it is.
            /// </summary>
            public static void BuildGetWorkflowConditionCommand(DbCommand command, bool loadValues, bool checkAgainstPrimaryEntry)
            {
                // Example: an entry linked to conditions 5 and 8, where only 8 names it as
                // primary_entry, gives both rows without checkAgainstPrimaryEntry and only
                // condition 8 with it.
                Text(command, Select(loadValues) + "where E.entry_id = @entry_id and E.repository = @repository" + (checkAgainstPrimaryEntry ? " and C.primary_entry = E.entry_id" : "") + " order by C.condition_id");
            }

            public static void BuildGetWorkflowConditionsFromWorkflowCommand(DbCommand command)
            {
                Text(command, Select(true) + "where C.workflow_id = @workflow_id order by C.condition_id");
            }

            public static void BuildRetrieveConditionsToProcessForDeletedEntryCommand(DbCommand command)
            {
                // Limited to one workflow. E.type tells the caller how each condition was linked
                // to the deleted entry.
                Text(command, "select C.instance_id, C.queue, E.type from wait_condition C join wait_condition_entry E on E.condition_id = C.condition_id where E.entry_id = @entry_id and E.repository = @repository and C.workflow_id = @workflow_id");
            }

            public static void BuildCheckIfHasWaitConditionsCommand(DbCommand command)
            {
                // Counts every condition of every instance; PostgreSQL returns count(*) as a
                // bigint.
                Text(command, "select count(*) from wait_condition");
            }

            public static void BuildChangeEntryParentCommand(DbCommand command)
            {
                // Only the links of that condition that point to the old parent move. The
                // repository column is left unchanged.
                Text(command, "update wait_condition_entry set entry_id = @new_parent_id where condition_id = @condition_id and entry_id = @old_parent_id");
            }
        }

        /// <summary>
        /// Round-robin routing: the trustee a group subscription last routed to.
        /// </summary>
        public static class GroupRouting
        {
            public static void BuildRetrieveGroupRoutingItemCommand(DbCommand command)
            {
                // The routing_id column is bound from @subscription_id. No row means the
                // subscription has not routed to anyone in the group yet, and the caller then uses
                // the insert builder rather than the update builder.
                Text(command, "select routing_id, group_id, trustee, last_updated from group_routing where routing_id = @subscription_id and group_id = @group_id");
            }

            public static void BuildInsertGroupRoutingItemCommand(DbCommand command)
            {
                Text(command, "insert into group_routing (routing_id, group_id, trustee, last_updated) values (@subscription_id, @group_id, @trustee_id, " + UTCDateFunction + ")");
            }

            public static void BuildUpdateGroupRoutingItemCommand(DbCommand command)
            {
                // Both the trustee and last_updated change together, so last_updated tells when
                // the round-robin position last moved.
                Text(command, "update group_routing set trustee = @trustee_id, last_updated = " + UTCDateFunction + " where routing_id = @subscription_id and group_id = @group_id");
            }
        }

        /// <summary>
        /// Parameters kept for directory users, by provider.
        /// </summary>
        public static class ExternalObjects
        {
            public static void BuildGetUserFolderCommand(DbCommand command)
            {
                // Binds the parameter type as @type, while the setter binds @parameter_type.
                Text(command, "select parameter_value from user_parameter where trustee_id = @trustee_id and parameter_type = @type and provider_type = @provider_type");
            }

            public static void BuildSetUserParameterCommand(DbCommand command)
            {
                // An upsert: a second value for the same trustee, provider and parameter type
                // replaces the stored value (excluded is the row that was proposed). PostgreSQL
                // needs a unique index on those three columns for this conflict target.
                Text(command, "insert into user_parameter (trustee_id, provider_type, parameter_type, parameter_value) values (@trustee_id, @provider_type, @parameter_type, @parameter_value) "
                    + "on conflict (trustee_id, provider_type, parameter_type) do update set parameter_value = excluded.parameter_value");
            }
        }

        /// <summary>
        /// Saved search filters.
        /// </summary>
        public static class SearchFilters
        {
            public static void BuildGetAllFilters(DbCommand command)
            {
                Text(command, "select filter_id, filter_name, author_id, author_name, is_public, filter_options from search_filter order by filter_name");
            }

            public static void BuildGetUserFiltersCommand(DbCommand command)
            {
                // A user sees their own filters plus every filter with a nonzero is_public, sorted
                // by name.
                Text(command, "select filter_id, filter_name, author_id, author_name, is_public, filter_options from search_filter where author_id = @author_id or is_public <> 0 order by filter_name");
            }

            public static void BuildGetFilterCommand(DbCommand command)
            {
                Text(command, "select filter_id, filter_name, author_id, author_name, is_public, filter_options from search_filter where filter_id = @id");
            }

            public static void BuildInsertFilterCommand(DbCommand command)
            {
                // The filter_id is supplied by the caller and not generated, so nothing is
                // returned.
                Text(command, "insert into search_filter (filter_id, filter_name, author_id, author_name, is_public, filter_options) values (@filter_id, @filter_name, @author_id, @author_name, @is_public, @filter_options)");
            }

            public static void BuildRemoveFilterCommand(DbCommand command)
            {
                Text(command, "delete from search_filter where filter_id = @id");
            }
        }
    }
}
