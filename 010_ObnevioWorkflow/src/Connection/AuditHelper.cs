/*
 * Writes and reads the audit trail with parameterized SQL on the audit_event table through
 * DbHelper, CommandBuilder, CommandExecutor and CommandReader. AuditEvent either joins the
 * caller's transaction or uses a connection of its own. RunAuditSearch reads the matching rows
 * into AuditEventData objects. The columns and the int values of AuditEventType and
 * AuditObjectType must stay in step between the insert and the select.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Connection
{
    /// <summary>The audit events of the server's workflow and template operations, kept in the audit_event table.</summary>
    public static class AuditHelper
    {
        /// <summary>Records one event; with a transaction it is written (and rolled back) with that transaction's work.</summary>
        public static void AuditEvent(string userName, AuditEventType eventType, int objectId, string objectName, AuditObjectType objectType, int version, DbTransaction transaction)
        {
            // A connection is created only when no transaction is given. Otherwise the command
            // runs on the transaction's connection, which this method leaves open for the caller
            // because own stays null and nothing disposes it.
            using (DbHelper helper = new DbHelper(true))
            using (DbConnection own = transaction == null ? helper.CreateSqlConnection() : null)
            using (DbCommand command = (own ?? transaction.Connection).CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "insert into audit_event (event_time, user_name, event_type, object_id, object_name, object_type, object_version) "
                    + "values (@event_time, @user_name, @event_type, @object_id, @object_name, @object_type, @object_version)";
                // The event time comes from this process's clock in UTC, not from the database or
                // the caller.
                CommandBuilder.AddParameterValue(command, "event_time", DateTime.UtcNow);
                // A null name is stored as SQL NULL through DBNull.Value, and the enums are stored
                // as their int values.
                CommandBuilder.AddParameterValue(command, "user_name", (object)userName ?? DBNull.Value);
                CommandBuilder.AddParameterValue(command, "event_type", (int)eventType);
                CommandBuilder.AddParameterValue(command, "object_id", objectId);
                CommandBuilder.AddParameterValue(command, "object_name", (object)objectName ?? DBNull.Value);
                CommandBuilder.AddParameterValue(command, "object_type", (int)objectType);
                CommandBuilder.AddParameterValue(command, "object_version", version);
                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>The events on the filter's kinds of object, newest first.</summary>
        public static IEnumerable<AuditEventData> RunAuditSearch(AuditSearchFilter filter)
        {
            var results = new List<AuditEventData>();
            using (DbHelper helper = new DbHelper(true))
            using (DbConnection connection = helper.CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                // event_id breaks ties between events with the same time, so rows written in the
                // same instant still come out in a stable order.
                command.CommandText = "select event_time, user_name, event_type, object_id, object_name, object_type, object_version from audit_event "
                    + "where object_type = any(@object_types) order by event_time desc, event_id desc";
                // The object kinds are passed as one int array and matched with = any(...), so an
                // empty AuditedObjects list returns no rows, and a null filter throws before any
                // query runs.
                CommandBuilder.AddParameterValue(command, "object_types", filter.AuditedObjects.ConvertAll(type => (int)type).ToArray());
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    while (reader.Read())
                    {
                        // The reader ordinals follow the order of the select list, so reordering
                        // the columns requires changing these indexes.
                        results.Add(new AuditEventData
                        {
                            Time = reader.GetDateTime(0),
                            UserName = CommandReader.GetReaderStringNull(reader, 1),
                            EventType = (AuditEventType)CommandReader.GetReaderInt32(reader, 2),
                            ObjectId = CommandReader.GetReaderInt32(reader, 3),
                            ObjectName = CommandReader.GetReaderStringNull(reader, 4),
                            ObjectType = (AuditObjectType)CommandReader.GetReaderInt32(reader, 5),
                            Version = CommandReader.GetReaderInt32(reader, 6),
                        });
                    }
                }
            }
            // All rows are copied into a list before the reader and connection are disposed, so
            // callers can enumerate the result after the connection is gone.
            return results;
        }
    }
}
