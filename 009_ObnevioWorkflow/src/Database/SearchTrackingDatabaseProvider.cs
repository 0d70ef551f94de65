using System;
using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Writes the tracking (search) tables: one search_instance row per workflow instance with its
    /// status, activities, entries, messages and parameters. When an instance ends, its rows are
    /// copied to the "_log" (archive) tables, where the completion handler adds what it tracks
    /// afterwards. Times are UTC.
    /// </summary>
    public sealed class SearchTrackingDatabaseProvider
    {
        private static readonly SearchTrackingDatabaseProvider instance = new SearchTrackingDatabaseProvider();
        private static readonly string[] ArchivedTables = { "search_instance", "search_status", "search_activity", "search_entry", "search_activity_messages", "search_parameters" };

        private readonly Dictionary<Guid, long> internalIds = new Dictionary<Guid, long>();

        private SearchTrackingDatabaseProvider()
        {
        }

        public static SearchTrackingDatabaseProvider Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Creates the instance's row (or finds the one it has) and its status row; gives its search id.
        /// </summary>
        public long InsertWorkflowInstance(Guid instanceId, Guid callerInstanceId, int workflowId, int version)
        {
            long searchId = Convert.ToInt64(Scalar("insert into search_instance (instance_id, parent_instance_id, workflow_id, version) values (@instance_id, @parent_instance_id, @workflow_id, @version) "
                + "on conflict (instance_id) do update set version = search_instance.version returning search_id",
                "instance_id", instanceId, "parent_instance_id", NullIfEmpty(callerInstanceId), "workflow_id", workflowId, "version", version));
            NonQuery("insert into search_status (search_id, start_time, status_time, status) values (@search_id, @time, @time, @status) on conflict (search_id) do nothing",
                "search_id", searchId, "time", DateTime.UtcNow, "status", (short)WorkflowStatusProxy.Created);
            lock (this.internalIds)
                this.internalIds[instanceId] = searchId;
            return searchId;
        }

        /// <summary>
        /// The search id of the instance, or -1 when it has none. With useCache, an id found
        /// before is given without asking the database.
        /// </summary>
        public long GetInternalId(Guid instanceId, bool useCache)
        {
            long searchId;
            if (useCache)
            {
                lock (this.internalIds)
                {
                    if (this.internalIds.TryGetValue(instanceId, out searchId))
                        return searchId;
                }
            }
            object value = Scalar("select search_id from search_instance where instance_id = @instance_id", "instance_id", instanceId);
            searchId = value == null ? -1 : Convert.ToInt64(value);
            if (searchId >= 0)
            {
                lock (this.internalIds)
                    this.internalIds[instanceId] = searchId;
            }
            return searchId;
        }

        /// <summary>The search id of an archived instance, or null.</summary>
        public long? GetInternalIdFromLog(Guid instanceId)
        {
            object value = Scalar("select search_id from search_instance_log where instance_id = @instance_id", "instance_id", instanceId);
            return value == null ? (long?)null : Convert.ToInt64(value);
        }

        public long RecordExecutingActivity(long searchId, string activityName, string activityType, Guid contextGuid, Guid parentContextGuid, DateTime time)
        {
            return Convert.ToInt64(Scalar("insert into search_activity (search_id, activity_name, activity_type, context_id, parent_context_id, start_time) "
                + "values (@search_id, @activity_name, @activity_type, @context_id, @parent_context_id, @time) returning activity_id",
                "search_id", searchId, "activity_name", activityName, "activity_type", activityType, "context_id", contextGuid, "parent_context_id", parentContextGuid, "time", time));
        }

        /// <summary>
        /// Closes the activity's row: the one of the id, or with -1 the last open one of its name
        /// and context. The work time is stored in ticks.
        /// </summary>
        public void RecordClosedActivity(long searchId, string activityName, Guid contextGuid, DateTime time, TimeSpan? workTime, long activityId)
        {
            EndActivity(searchId, activityName, contextGuid, time, workTime.HasValue ? (object)workTime.Value.Ticks : null, activityId, 1);
        }

        public void RecordCancelledActivity(long searchId, string activityName, Guid contextGuid, DateTime time, long activityId)
        {
            EndActivity(searchId, activityName, contextGuid, time, null, activityId, 2);
        }

        /// <summary>The name and context of each activity of the instance that has not closed.</summary>
        public IEnumerable<KeyValuePair<string, Guid>> GetExecutingActivities(Guid instanceId)
        {
            List<KeyValuePair<string, Guid>> activities = new List<KeyValuePair<string, Guid>>();
            Read("select SA.activity_name, SA.context_id from search_activity SA join search_instance SI on SI.search_id = SA.search_id where SI.instance_id = @instance_id and SA.close_status = 0 order by SA.activity_id",
                reader => activities.Add(new KeyValuePair<string, Guid>(reader.GetString(0), reader.IsDBNull(1) ? Guid.Empty : reader.GetGuid(1))),
                "instance_id", instanceId);
            return activities;
        }

        /// <summary>
        /// Sets the instance's status. Time spent idle (the status before was Idle) is added to
        /// its idle time; an instance that ends is archived.
        /// </summary>
        public void RecordWorkflowStatus(long searchId, DateTime time, WorkflowStatusProxy status, WorkflowStatusProxy? lastStatus)
        {
            NonQuery("update search_status set idle_time = idle_time + case when @was_idle and status_time is not null then greatest(0, (extract(epoch from (@time - status_time)) * 1000)::bigint) else 0 end, "
                + "status = @status, status_time = @time where search_id = @search_id",
                "was_idle", lastStatus == WorkflowStatusProxy.Idle, "time", time, "status", (short)status, "search_id", searchId);
            if (status == WorkflowStatusProxy.Completed || status == WorkflowStatusProxy.Terminated || status == WorkflowStatusProxy.Aborted)
                Archive(searchId);
        }

        public void RecordWorkflowException(long searchId, DateTime time, string activityName, Type activityType, Exception exception, ActivityMessageType messageType)
        {
            RecordWorkflowException(searchId, time, activityName, activityType, exception == null ? string.Empty : exception.Message, messageType);
        }

        /// <summary>
        /// Records an error, warning or information message of an activity and marks the instance
        /// as having one.
        /// </summary>
        public void RecordWorkflowException(long searchId, DateTime time, string activityName, Type activityType, string message, ActivityMessageType messageType)
        {
            using (DbConnection connection = Connect())
            {
                long messageId = InsertMessage(connection, message, false);
                NonQuery(connection, "insert into search_activity_messages (search_id, activity_id, activity_name, activity_message_type, time, message_id) "
                    + "values (@search_id, (select max(activity_id) from search_activity where search_id = @search_id and activity_name = @activity_name), @activity_name, @type, @time, @message_id)",
                    "search_id", searchId, "activity_name", activityName, "type", (short)messageType, "time", time, "message_id", messageId);
                string flag = messageType == ActivityMessageType.Error ? "has_errors" : messageType == ActivityMessageType.Warning ? "has_warnings" : "has_informations";
                NonQuery(connection, "update search_status set " + flag + " = true where search_id = @search_id", "search_id", searchId);
            }
        }

        /// <summary>
        /// Records tracked data under its key, with the condition or extension beside it, in the
        /// live or the archived messages. The row belongs to the activity of the id, or with -1 to
        /// the last one of its name and context. With cacheMessage, a message text already stored
        /// is shared. Gives the activity id the row belongs to, or -1.
        /// </summary>
        public long RecordActivityMessage(long searchId, string activityName, Guid contextGuid, string key, string value, string extension, DateTime time, bool cacheMessage, long activityId, bool toLog)
        {
            using (DbConnection connection = Connect())
            {
                if (activityId < 0)
                {
                    object found = Scalar(connection, "select max(activity_id) from search_activity" + (toLog ? "_log" : string.Empty)
                        + " where search_id = @search_id and activity_name = @activity_name and context_id = @context_id",
                        "search_id", searchId, "activity_name", activityName, "context_id", contextGuid);
                    activityId = found == null ? -1 : Convert.ToInt64(found);
                }
                long messageId = InsertMessage(connection, value, cacheMessage);
                NonQuery(connection, "insert into search_activity_messages" + (toLog ? "_log" : string.Empty) + " (search_id, activity_id, activity_name, activity_message_type, time, tracking_key, message_id, extension) "
                    + "values (@search_id, @activity_id, @activity_name, @type, @time, @key, @message_id, @extension)",
                    "search_id", searchId, "activity_id", activityId < 0 ? null : (object)activityId, "activity_name", activityName, "type", (short)ActivityMessageType.Unspecified,
                    "time", time, "key", key, "message_id", messageId, "extension", extension);
                return activityId;
            }
        }

        /// <summary>
        /// Stores the instance's input or output parameters, in the live or the archived table.
        /// </summary>
        public void RecordWorkflowParameters(long searchId, object value, bool inputParameters, bool toLog)
        {
            NonQuery("insert into search_parameters" + (toLog ? "_log" : string.Empty) + " (search_id, direction, parameters) values (@search_id, @direction, @parameters) "
                + "on conflict (search_id, direction) do update set parameters = excluded.parameters",
                "search_id", searchId, "direction", (short)(inputParameters ? 0 : 1), "parameters", Convert.ToString(value));
        }

        /// <summary>The output parameters of an ended (archived) instance.</summary>
        public void RecordWorkflowParameters(long searchId, string outputXml)
        {
            RecordWorkflowParameters(searchId, outputXml, false, true);
        }

        /// <summary>
        /// The starting rule, user, version, workflow and parent of the instance, from the
        /// information the workflow tracks when it starts; the instance is executing from then on.
        /// </summary>
        public void UpdateWorkflowInformation(long searchId, string ruleName, string user, int workflowVersion, int workflowId, Guid parentWorkflowId, DateTime time)
        {
            using (DbConnection connection = Connect())
            {
                object ruleId = string.IsNullOrEmpty(ruleName) ? null : Scalar(connection, "insert into index_rule_name (rule_name) values (@name) on conflict (rule_name) do update set rule_name = excluded.rule_name returning rule_name_id", "name", ruleName);
                object userId = string.IsNullOrEmpty(user) ? null : Scalar(connection, "insert into index_user_name (user_name) values (@name) on conflict (user_name) do update set user_name = excluded.user_name returning user_name_id", "name", user);
                NonQuery(connection, "update search_instance set workflow_rule = coalesce(@rule_id, workflow_rule), workflow_user = coalesce(@user_id, workflow_user), version = @version, "
                    + "workflow_id = case when @workflow_id > 0 then @workflow_id else workflow_id end, parent_instance_id = coalesce(parent_instance_id, @parent_instance_id) where search_id = @search_id",
                    "rule_id", ruleId, "user_id", userId, "version", workflowVersion, "workflow_id", workflowId, "parent_instance_id", NullIfEmpty(parentWorkflowId), "search_id", searchId);
                NonQuery(connection, "update search_status set status = @status, status_time = @time where search_id = @search_id",
                    "status", (short)WorkflowStatusProxy.Executing, "time", time, "search_id", searchId);
            }
        }

        /// <summary>
        /// Records an entry an activity worked on, or the instance's starting entry, with the
        /// repository it is in.
        /// </summary>
        public void RecordEntry(long searchId, string activityName, Type activityType, EntryInformation82 entry, bool startingEntry)
        {
            using (DbConnection connection = Connect())
            {
                object repositoryId = Scalar(connection, "insert into search_rep (repository_name, server_name) values (@repository, @server) "
                    + "on conflict (repository_name, server_name) do update set server_name = excluded.server_name returning repository_id",
                    "repository", entry.Repository ?? string.Empty, "server", entry.Server ?? string.Empty);
                NonQuery(connection, "insert into search_entry (search_id, activity_name, is_starting_entry, entry_id, entry_name, entry_path, entry_guid, repository_id) "
                    + "values (@search_id, @activity_name, @starting, @entry_id, @entry_name, @entry_path, @entry_guid, @repository_id)",
                    "search_id", searchId, "activity_name", activityName, "starting", (short)(startingEntry ? 1 : 0), "entry_id", entry.Id,
                    "entry_name", EntryInformation82.GetName(entry.FullPath), "entry_path", EntryInformation82.GetPath(entry.FullPath), "entry_guid", entry.Guid.ToString(), "repository_id", repositoryId);
            }
        }

        /// <summary>Ends an instance that could not be loaded as completed, with the details as a warning.</summary>
        public void SetWorkflowCompleted(Guid instanceId, string details)
        {
            SetWorkflowEnded(instanceId, details, WorkflowStatusProxy.Completed, ActivityMessageType.Warning);
        }

        /// <summary>Ends an instance that could not be loaded as terminated, with the details as an error.</summary>
        public void SetWorkflowTerminated(Guid instanceId, string details)
        {
            SetWorkflowEnded(instanceId, details, WorkflowStatusProxy.Terminated, ActivityMessageType.Error);
        }

        /// <summary>Removes the archived instances that ended more than the days ago.</summary>
        public static void CleanupTrackingArchive(int olderThanDays, TimeSpan timeout, bool systemCall)
        {
            CleanupTrackingArchiveEx(olderThanDays, timeout, int.MaxValue, systemCall);
        }

        /// <summary>The same, chunkSize instances at a time.</summary>
        public static void CleanupTrackingArchiveEx(int olderThanDays, TimeSpan timeout, int chunkSize, bool systemCall)
        {
            Cleanup("_log", olderThanDays, timeout, chunkSize, systemCall);
        }

        /// <summary>
        /// Removes the ended instances that ended more than the days ago from the live tables the
        /// reports read.
        /// </summary>
        public static void CleanupReportingArchive(int olderThanDays, TimeSpan timeout, bool systemCall)
        {
            CleanupReportingArchiveEx(olderThanDays, timeout, int.MaxValue, systemCall);
        }

        public static void CleanupReportingArchiveEx(int olderThanDays, TimeSpan timeout, int chunkSize, bool systemCall)
        {
            Cleanup(string.Empty, olderThanDays, timeout, chunkSize, systemCall);
        }

        /// <summary>Removes the stored message texts that no message row refers to.</summary>
        public static void CleanupMessageTable(TimeSpan timeout, bool systemCall)
        {
            using (DbConnection connection = Connect())
            using (DbCommand command = Command(connection, "delete from search_message M where not exists (select 1 from search_activity_messages A where A.message_id = M.message_id) "
                + "and not exists (select 1 from search_activity_messages_log L where L.message_id = M.message_id)"))
            {
                command.CommandTimeout = (int)timeout.TotalSeconds;
                CommandExecutor.ExecuteNonQuery(command, systemCall);
            }
        }

        private void SetWorkflowEnded(Guid instanceId, string details, WorkflowStatusProxy status, ActivityMessageType messageType)
        {
            long searchId = GetInternalId(instanceId, true);
            if (searchId < 0)
                return;
            if (!string.IsNullOrEmpty(details))
                RecordWorkflowException(searchId, DateTime.UtcNow, string.Empty, null, details, messageType);
            RecordWorkflowStatus(searchId, DateTime.UtcNow, status, null);
        }

        private void EndActivity(long searchId, string activityName, Guid contextGuid, DateTime time, object workTime, long activityId, short closeStatus)
        {
            string where = activityId >= 0 ? "activity_id = @activity_id"
                : "activity_id = (select max(activity_id) from search_activity where search_id = @search_id and activity_name = @activity_name and context_id = @context_id and close_status = 0)";
            NonQuery("update search_activity set end_time = @time, close_status = @close_status, work_time = coalesce(@work_time, work_time) where " + where,
                "time", time, "close_status", closeStatus, "work_time", workTime, "activity_id", activityId, "search_id", searchId, "activity_name", activityName, "context_id", contextGuid);
        }

        /// <summary>Copies the instance's rows to the archive tables, replacing an earlier copy.</summary>
        private static void Archive(long searchId)
        {
            using (DbConnection connection = Connect())
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string table in ArchivedTables)
                    {
                        using (DbCommand command = Command(connection, "delete from " + table + "_log where search_id = @search_id; insert into " + table + "_log select * from " + table + " where search_id = @search_id",
                            "search_id", searchId))
                        {
                            command.Transaction = transaction;
                            CommandExecutor.ExecuteNonQuery(command, true);
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        private static void Cleanup(string suffix, int olderThanDays, TimeSpan timeout, int chunkSize, bool systemCall)
        {
            using (DbConnection connection = Connect())
            {
                int removed;
                do
                {
                    string ended = "select search_id from search_status" + suffix + " where status in (" + (int)WorkflowStatusProxy.Completed + ", " + (int)WorkflowStatusProxy.Terminated + ", "
                        + (int)WorkflowStatusProxy.Aborted + ") and status_time < @before order by search_id limit @chunk";
                    string sql = "create temporary table if not exists cleanup_ids (search_id bigint); delete from cleanup_ids; insert into cleanup_ids " + ended + ";";
                    foreach (string table in ArchivedTables)
                        sql += " delete from " + table + suffix + " where search_id in (select search_id from cleanup_ids);";
                    sql += " select count(*) from cleanup_ids";
                    using (DbCommand command = Command(connection, sql, "before", DateTime.UtcNow.AddDays(-olderThanDays), "chunk", chunkSize))
                    {
                        command.CommandTimeout = (int)timeout.TotalSeconds;
                        removed = Convert.ToInt32(CommandExecutor.ExecuteScalar(command, systemCall));
                    }
                }
                while (removed > 0 && removed >= chunkSize);
            }
        }

        /// <summary>The id of a new message row, or with cacheMessage of the row already holding the text.</summary>
        private static long InsertMessage(DbConnection connection, string message, bool cacheMessage)
        {
            if (cacheMessage)
            {
                object found = Scalar(connection, "select min(message_id) from search_message where message = @message", "message", message);
                if (found != null)
                    return Convert.ToInt64(found);
            }
            return Convert.ToInt64(Scalar(connection, "insert into search_message (message) values (@message) returning message_id", "message", message));
        }

        private static object NullIfEmpty(Guid value)
        {
            return value == Guid.Empty ? null : (object)value;
        }

        private static DbConnection Connect()
        {
            using (DbHelper helper = new DbHelper(true))
                return helper.CreateSearchSqlConnection();
        }

        private static DbCommand Command(DbConnection connection, string sql, params object[] parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i += 2)
                CommandBuilder.AddParameterValue(command, (string)parameters[i], parameters[i + 1]);
            return command;
        }

        private static void NonQuery(string sql, params object[] parameters)
        {
            using (DbConnection connection = Connect())
                NonQuery(connection, sql, parameters);
        }

        private static void NonQuery(DbConnection connection, string sql, params object[] parameters)
        {
            using (DbCommand command = Command(connection, sql, parameters))
                CommandExecutor.ExecuteNonQuery(command, true);
        }

        private static object Scalar(string sql, params object[] parameters)
        {
            using (DbConnection connection = Connect())
                return Scalar(connection, sql, parameters);
        }

        /// <summary>The first column of the first row; null for no row or a null value.</summary>
        private static object Scalar(DbConnection connection, string sql, params object[] parameters)
        {
            using (DbCommand command = Command(connection, sql, parameters))
            {
                object value = CommandExecutor.ExecuteScalar(command, true);
                return value is DBNull ? null : value;
            }
        }

        private static void Read(string sql, Action<DbDataReader> row, params object[] parameters)
        {
            using (DbConnection connection = Connect())
            using (DbCommand command = Command(connection, sql, parameters))
            using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
            {
                while (reader.Read())
                    row(reader);
            }
        }
    }
}
