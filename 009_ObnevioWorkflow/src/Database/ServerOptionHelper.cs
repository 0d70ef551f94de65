/*
 * Every public method runs one SQL statement on a fresh connection through Scalar, NonQuery or
 * ReadObjects. All three build their command with Command from alternating parameter names and
 * values. Option writes, subscriber adds and link adds use insert ... on conflict, so repeating a
 * call never duplicates rows. External objects are always selected with the fixed ObjectColumns
 * list, and object_value is appended as a sixth column only when asked for. ReadObjects uses the
 * column count to tell whether that value was loaded.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Reads and writes the server options, the workflow options and the external objects in the
    /// workflow database. Option values are stored as text under the option's row name.
    /// </summary>
    public class ServerOptionHelper : DbHelper
    {
        /// <summary>
        /// This order fixes indexes 0 to 4 read by ReadObjects; object_value, when selected, always
        /// comes last as index 5.
        /// </summary>
        private const string ObjectColumns = "object_id, object_name, object_type, description, object_options";

        public ServerOptionHelper()
            : base(true)
        {
        }

        /// <summary>The stored text of the server option, or null when it has none.</summary>
        public string GetServerOptionValue(string rowName)
        {
            // Scalar has already turned a NULL value into null, and a missing row also gives null,
            // so the cast never meets DBNull.
            return (string)this.Scalar("select option_value from server_option where option_name = @name", "name", rowName);
        }

        public void SetServerOptionValue(string rowName, string value)
        {
            // This is an upsert: an existing option_name row gets the new value and a missing one
            // is inserted, so there is always at most one row per name.
            this.NonQuery("insert into server_option (option_name, option_value) values (@name, @value) on conflict (option_name) do update set option_value = excluded.option_value",
                "name", rowName, "value", value);
        }

        /// <summary>The stored text of the workflow's option, or null when it has none.</summary>
        public string GetWorkflowOptionValue(int workflowId, string rowName)
        {
            return (string)this.Scalar("select option_value from workflow_option where workflow_id = @workflow_id and option_name = @name", "workflow_id", workflowId, "name", rowName);
        }

        public void SetWorkflowOptionValue(int workflowId, string rowName, string value)
        {
            // The conflict target is the pair of workflow and option name, so each workflow keeps
            // its own value for the same option.
            this.NonQuery("insert into workflow_option (workflow_id, option_name, option_value) values (@workflow_id, @name, @value) "
                + "on conflict (workflow_id, option_name) do update set option_value = excluded.option_value",
                "workflow_id", workflowId, "name", rowName, "value", value);
        }

        /// <summary>The external objects of the type, with their values when asked for.</summary>
        public List<ExternalObjectData> GetAllUserOptionsInfo(WorkflowExternalObjectType type, bool loadValues)
        {
            // With loadValues false, object_value is not selected, and each object comes back with
            // IsValueLoaded false and a null Value.
            return this.ReadObjects("select " + ObjectColumns + (loadValues ? ", object_value" : string.Empty) + " from external_object where object_type = @type order by object_id",
                "type", (int)type);
        }

        /// <summary>The external object of the id, or null.</summary>
        public ExternalObjectData GetExternalObject(int id, bool loadValue)
        {
            List<ExternalObjectData> found = this.ReadObjects("select " + ObjectColumns + (loadValue ? ", object_value" : string.Empty) + " from external_object where object_id = @id", "id", id);
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>The external object of the name and type, or null.</summary>
        public ExternalObjectData GetExternalObject(string name, WorkflowExternalObjectType type, bool loadValue)
        {
            // The name is compared case-insensitively, so when names differ only in case, ordering
            // by id makes the lowest id win.
            List<ExternalObjectData> found = this.ReadObjects("select " + ObjectColumns + (loadValue ? ", object_value" : string.Empty)
                + " from external_object where lower(object_name) = lower(@name) and object_type = @type order by object_id", "name", name, "type", (int)type);
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>Adds the object (an id of 0 or less) or changes it; gives its id.</summary>
        public int SetExternalObject(ExternalObjectData data, bool saveValue)
        {
            // An Id of 0 or less means a new row, and the id generated by returning object_id is
            // handed back.
            if (data.Id <= 0)
            {
                // With saveValue false the new row stores a null value, not data.Value.
                return Convert.ToInt32(this.Scalar("insert into external_object (object_name, object_type, description, object_value, object_options) values (@name, @type, @description, @value, @options) returning object_id",
                    "name", data.Name, "type", (int)data.Type, "description", data.Description, "value", saveValue ? data.Value : null, "options", (int)data.Options));
            }
            // Without saveValue, the set list leaves object_value out, so the stored value stays
            // as it was.
            this.NonQuery("update external_object set object_name = @name, object_type = @type, description = @description, object_options = @options"
                + (saveValue ? ", object_value = @value" : string.Empty) + " where object_id = @id",
                "name", data.Name, "type", (int)data.Type, "description", data.Description, "options", (int)data.Options, "value", data.Value, "id", data.Id);
            // The given id is returned even when no row has it and the update changed nothing.
            return data.Id;
        }

        public void SetExternalObjectValue(int id, string value)
        {
            this.NonQuery("update external_object set object_value = @value where object_id = @id", "value", value, "id", id);
        }

        public void DeleteExternalObject(int id)
        {
            this.NonQuery("delete from external_object where object_id = @id", "id", id);
        }

        /// <summary>
        /// Rows are mapped by position. A result of more than five columns means object_value was
        /// selected, so IsValueLoaded separates a value that was not loaded from a stored NULL
        /// value.
        /// </summary>
        private List<ExternalObjectData> ReadObjects(string sql, params object[] parameters)
        {
            List<ExternalObjectData> objects = new List<ExternalObjectData>();
            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = Command(connection, sql, parameters))
            using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
            {
                while (reader.Read())
                {
                    objects.Add(new ExternalObjectData
                    {
                        Id = CommandReader.GetReaderInt32(reader, 0),
                        Name = CommandReader.GetReaderString(reader, 1),
                        Type = (WorkflowExternalObjectType)CommandReader.GetReaderInt32(reader, 2),
                        Description = CommandReader.GetReaderStringNull(reader, 3),
                        Options = (WorkflowExternalObjectOptions)CommandReader.GetReaderInt32(reader, 4),
                        Value = reader.FieldCount > 5 ? CommandReader.GetReaderStringNull(reader, 5) : null,
                        IsValueLoaded = reader.FieldCount > 5
                    });
                }
            }
            return objects;
        }

        /// <summary>Registers the subscriber; false when it already was.</summary>
        public bool AddSubscriber(string name)
        {
            // When the name already exists, do nothing returns no row, so Scalar gives null and
            // the method gives false; a new row gives its id, which is not null, so the method
            // gives true.
            return this.Scalar("insert into subscriber (subscriber_name) values (@name) on conflict (subscriber_name) do nothing returning subscriber_id", "name", name) != null;
        }

        /// <summary>Removes the subscriber and its links.</summary>
        public void DeleteSubscriber(string name)
        {
            this.NonQuery("delete from subscriber where subscriber_name = @name", "name", name);
        }

        /// <summary>Links the subscriber, registering it first when it is not yet, to the connection.</summary>
        public void AddSubscriberLink(string name, int connectionId)
        {
            // Its result is ignored: whether or not the subscriber is new, its row now exists for
            // the select below to find.
            this.AddSubscriber(name);
            // The subscriber id is looked up by name inside the insert, and an existing link is
            // left alone rather than raising an error.
            this.NonQuery("insert into subscriber_link (subscriber_id, connection_id) select subscriber_id, @connection from subscriber where subscriber_name = @name on conflict do nothing",
                "connection", connectionId, "name", name);
        }

        public void DeleteSubscriberLink(string name, int connectionId)
        {
            // An unknown name makes the subquery empty, so nothing is deleted and no error is
            // raised.
            this.NonQuery("delete from subscriber_link where connection_id = @connection and subscriber_id in (select subscriber_id from subscriber where subscriber_name = @name)",
                "connection", connectionId, "name", name);
        }

        /// <summary>The links of the subscribers to the connection, or to any connection when it is null.</summary>
        public List<ObnevioSubscriberLinkData> GetSubscriberLinks(int? connectionId)
        {
            List<ObnevioSubscriberLinkData> links = new List<ObnevioSubscriberLinkData>();
            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = Command(connection, "select s.subscriber_name, l.connection_id from subscriber_link l join subscriber s on s.subscriber_id = l.subscriber_id "
                + "where cast(@connection as integer) is null or l.connection_id = cast(@connection as integer) order by 1, 2", new object[] { "connection", connectionId }))
            using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
            {
                while (reader.Read())
                {
                    links.Add(new ObnevioSubscriberLinkData { Name = CommandReader.GetReaderString(reader, 0), ConnectionId = CommandReader.GetReaderInt32(reader, 1) });
                }
            }
            return links;
        }

        /// <summary>The registered subscribers, all of them or those of the id or the name given.</summary>
        public List<ObnevioSubscriberData> GetSubscribers(int? id, string name)
        {
            List<ObnevioSubscriberData> subscribers = new List<ObnevioSubscriberData>();
            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = Command(connection, "select subscriber_name from subscriber where (cast(@id as integer) is null or subscriber_id = cast(@id as integer)) "
                + "and (cast(@name as text) is null or lower(subscriber_name) = lower(cast(@name as text))) order by 1", new object[] { "id", id, "name", name }))
            using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
            {
                while (reader.Read())
                {
                    subscribers.Add(new ObnevioSubscriberData { Name = CommandReader.GetReaderString(reader, 0) });
                }
            }
            return subscribers;
        }

        private object Scalar(string sql, params object[] parameters)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = Command(connection, sql, parameters))
            {
                object value = CommandExecutor.ExecuteScalar(command, true);
                // A NULL result becomes null, as does a statement that yields no row, so the
                // callers' casts and null tests never see DBNull.
                return value is DBNull ? null : value;
            }
        }

        private void NonQuery(string sql, params object[] parameters)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            using (DbCommand command = Command(connection, sql, parameters))
                CommandExecutor.ExecuteNonQuery(command, true);
        }

        private static DbCommand Command(DbConnection connection, string sql, object[] parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            // Parameters come as name and value pairs, so { "id", 5 } adds @id with 5; an odd
            // count makes parameters[i + 1] throw IndexOutOfRangeException.
            for (int i = 0; i < parameters.Length; i += 2)
                CommandBuilder.AddParameterValue(command, (string)parameters[i], parameters[i + 1]);
            return command;
        }
    }
}
