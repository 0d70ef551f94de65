/*
 * Sets the SQL text of a caller's DbCommand for persisted workflow instances, completed scopes and
 * the pending completion retry queue. A runtime takes an instance by setting unlocked to false,
 * either one at a time through BuildRetrieveInstanceStateIdCommand or directly through
 * BuildRetrievePersistedInstanceStateCommand, and gives it back through
 * BuildUnlockInstanceStateCommand. BuildPersistInstanceStateCommand writes or deletes the row
 * depending on the status. Pending completions are inserted, read when due, updated after each try
 * and deleted once handled.
 */
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    public static partial class CommandBuilder
    {
        /// <summary>
        /// Persisted workflow instances (instance_state), completed scopes and the queue of
        /// completions to retry (pending_completion). The owner of an instance is the id of the
        /// workflow whose runtime runs it; an instance is locked while a runtime holds it in
        /// memory (unlocked false).
        /// </summary>
        public static class Persistence
        {
            /// <summary>
            /// The state column is appended after this list only when includeState is set, so the
            /// ordinals of these columns stay the same either way.
            /// </summary>
            const string CompletionColumns = "instance_completion_id, instance_id, status, completion_time, workflow_id, completion_status, last_try_time, last_try_status, next_try_time";

            public static void BuildRetrieveAllInstanceData(DbCommand command)
            {
                // This returns every instance of the owner, locked or not, oldest modified first.
                Text(command, "select instance_id, unlocked, blocked, modified, owner_id, next_timer, locked_time, workflow_type, version, must_update from instance_state where owner_id = @owner_id order by modified");
            }

            /// <summary>
            /// Takes one runnable instance of the owner (unlocked, not blocked, not taken since
            /// load_time) and locks it; returns its id and found = true, or no row.
            /// </summary>
            public static void BuildRetrieveInstanceStateIdCommand(DbCommand command)
            {
                // The subquery picks the owner's least recently modified runnable row. "for update
                // skip locked" lets concurrent callers each take a different row instead of
                // waiting on the same one. Rows already stamped with this @load_time are excluded,
                // so repeated calls in one pass do not take a row twice. When nothing qualifies,
                // no row is updated and nothing is returned.
                Text(command, "update instance_state set unlocked = false, locked_time = @load_time where instance_id = (select instance_id from instance_state where owner_id = @owner_id and unlocked and not blocked and (locked_time is null or locked_time < @load_time) order by modified limit 1 for update skip locked) returning instance_id, true as found");
            }

            public static void BuildPersistInstanceStateCommand(DbCommand command)
            {
                // For @status 1 or 3, the CTE deletes the row and the insert's where clause
                // selects nothing, so the instance is removed. Any other status inserts the row
                // or, on conflict, overwrites it. locked_time is not in the update list, so it
                // keeps its value, and modified is set by the database.
                Text(command, "with finished as (delete from instance_state where instance_id = @instance_id and @status in (1, 3)) insert into instance_state (instance_id, state, status, unlocked, blocked, owner_id, next_timer, last_owned_time, workflow_type, version, must_update, modified) select @instance_id, @state, @status, @unlocked, @blocked, @owner_id, @next_timer, @last_owned_time, @workflow_type, @version, @must_update, " + UTCDateFunction + " where @status not in (1, 3) "
                    + "on conflict (instance_id) do update set state = excluded.state, status = excluded.status, unlocked = excluded.unlocked, blocked = excluded.blocked, owner_id = excluded.owner_id, next_timer = excluded.next_timer, last_owned_time = excluded.last_owned_time, workflow_type = excluded.workflow_type, version = excluded.version, must_update = excluded.must_update, modified = excluded.modified");
            }

            public static void BuildUpdateInstancePersistState(DbCommand command)
            {
                // Only state changes here; modified is left alone, so the ordering by modified in
                // the retrieve commands is not affected.
                Text(command, "update instance_state set state = @state where instance_id = @instance_id");
            }

            public static void BuildPersistCompletedScopeCommand(DbCommand command)
            {
                // The upsert is keyed on scope_id; on conflict instance_id is not overwritten, so
                // the row stays tied to its first instance.
                Text(command, "insert into completed_scope (scope_id, instance_id, state, owner_id, modified) values (@scope_id, @instance_id, @state, @owner_id, " + UTCDateFunction + ") on conflict (scope_id) do update set state = excluded.state, owner_id = excluded.owner_id, modified = excluded.modified");
            }

            public static void BuildUnlockInstanceStateCommand(DbCommand command)
            {
                // The owner must match, so a different owner's call changes nothing.
                Text(command, "update instance_state set unlocked = true where instance_id = @instance_id and owner_id = @owner_id");
            }

            public static void BuildRetrievePersistedScopeCommand(DbCommand command)
            {
                Text(command, "select state from completed_scope where scope_id = @scope_id");
            }

            public static void BuildRetrieveInstanceStateForDownloadCommand(DbCommand command)
            {
                Text(command, "select state from instance_state where instance_id = @instance_id");
            }

            /// <summary>
            /// Locks the owner's instance and returns its state.
            /// </summary>
            public static void BuildRetrievePersistedInstanceStateCommand(DbCommand command)
            {
                // Unlike BuildRetrieveInstanceStateIdCommand, this takes no runnable or blocked
                // check and stamps locked_time with database time. It returns no row when the id
                // and owner do not match.
                Text(command, "update instance_state set unlocked = false, locked_time = " + UTCDateFunction + " where instance_id = @instance_id and owner_id = @owner_id returning state, 0 as result");
            }

            public static void BuildRetrieveInstanceWorkflowVersionCommand(DbCommand command)
            {
                Text(command, "select version, must_update from instance_state where instance_id = @instance_id");
            }

            public static void BuildRetrieveAllWorkflowOwnersCommand(DbCommand command)
            {
                Text(command, "select distinct owner_id from instance_state where owner_id is not null order by owner_id");
            }

            /// <summary>
            /// Instances no runtime holds whose next timer is due.
            /// </summary>
            public static void BuildRetrieveAllExpiredTimers(DbCommand command)
            {
                // Rows with a null next_timer never match, because comparing null with @now is not
                // true; locked instances are skipped until they are unlocked.
                Text(command, "select instance_id, owner_id, next_timer from instance_state where unlocked and next_timer <= @now order by next_timer");
            }

            public static void BuildRetrieveAllInstanceIdsForOwner(DbCommand command)
            {
                Text(command, "select instance_id from instance_state where owner_id = @owner_id");
            }

            public static void BuildUpdatePersistedInstancesCommand(DbCommand command)
            {
                // This marks every instance of one owner and one workflow version at once.
                Text(command, "update instance_state set must_update = @must_update where owner_id = @owner_id and version = @version");
            }

            public static void BuildInsertCompletionContextCommand(DbCommand command)
            {
                // No conflict clause is used, so each call adds another queued completion, even
                // for the same instance.
                Text(command, "insert into pending_completion (instance_id, status, completion_time, workflow_id, completion_status, last_try_time, last_try_status, next_try_time, state) values (@instance_id, @status, @completion_time, @workflow_id, @completion_status, @last_try_time, @last_try_status, @next_try_time, @state)");
            }

            public static void BuildRetrieveInstanceCompletionContextsReadyToRun(DbCommand command, bool includeState)
            {
                // Rows with a null next_try_time are never returned here but are returned by
                // BuildRetrieveInstanceCompletionContexts.
                Text(command, "select " + CompletionColumns + (includeState ? ", state" : "") + " from pending_completion where next_try_time <= @time_frame order by next_try_time");
            }

            public static void BuildRetrieveInstanceCompletionContexts(DbCommand command, bool includeState)
            {
                Text(command, "select " + CompletionColumns + (includeState ? ", state" : "") + " from pending_completion order by next_try_time");
            }

            public static void BuildDeleteInstanceCompletionContext(DbCommand command)
            {
                Text(command, "delete from pending_completion where instance_completion_id = @instance_completion_id");
            }

            public static void BuildGetInstanceCompletionContextState(DbCommand command)
            {
                Text(command, "select state from pending_completion where instance_completion_id = @instance_completion_id");
            }

            public static void BuildUpdateInstanceCompletionContext(DbCommand command)
            {
                // Every retry field and the state are overwritten together, so the caller must
                // pass the current state even when only the timing changes.
                Text(command, "update pending_completion set last_try_time = @last_try_time, last_try_status = @last_try_status, next_try_time = @next_try_time, status = @status, state = @state where instance_completion_id = @instance_completion_id");
            }
        }
    }
}
