/*
 * Stores and reads workflow wait conditions and the entries linked to them. Every method follows
 * one pattern: it creates a DbCommand on the connection opened in the constructor, lets
 * Database.CommandBuilder.WaitConditions fill in the command, binds named parameters, and runs it
 * through Database.CommandExecutor. Rows that describe whole conditions go through ReadCondition,
 * which maps fixed column positions onto SubscriberCondition objects. The helper owns its
 * connection until Dispose, so callers create one per operation inside a using block. Before a
 * repository name is bound, three of the methods upper-case it when the Oracle driver is in use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Obnevio.Workflow.Runtime
{
    class SubscriberConditionHelper : Database.DbHelper
    {
        /// <summary>
        /// Every command in this class is created on this connection. Dispose sets it to null, so a
        /// helper must not be used after it is disposed.
        /// </summary>
        DbConnection connection;

        public SubscriberConditionHelper()
        {
            // The connection comes from the DbHelper base class, and each helper instance gets its
            // own.
            connection = CreateSqlConnection();
        }

        /// <summary>
        /// Deletes a single condition by its id. systemCall is passed straight to the executor and
        /// defaults to true.
        /// </summary>
        public void Remove(long conditionId, bool systemCall = true)
        {
            using (DbCommand query = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildDeleteConditionCommand(query);

                Database.CommandBuilder.AddParameterValue(query, "condition_id", conditionId);

                Database.CommandExecutor.ExecuteNonQuery(query, systemCall);
            }
        }

        /// <summary>
        /// Deletes every condition that belongs to one instance of one workflow. The service calls
        /// this when an instance terminates, aborts or completes, and always as a system call.
        /// </summary>
        public void Remove(Guid instanceId, int workflowId)
        {
            using (DbCommand exec = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildDeleteWorkflowConditionsCommand(exec);

                Database.CommandBuilder.AddParameterValue(exec, "instance_id", instanceId);
                Database.CommandBuilder.AddParameterValue(exec, "workflow_id", workflowId);

                Database.CommandExecutor.ExecuteNonQuery(exec, true);
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the condition id matches
        /// nothing.
        /// workflowId is the condition's workflow, 0 when nothing matches.
        /// </summary>
        public string RetrieveConditionXml(long conditionId, out int workflowId, bool systemCall = false)
        {
            // Sets the out value first so it is assigned even when no row matches.
            workflowId = 0;
            List<ComponentModel.DataContracts.SubscriberCondition> conditions = new List<ComponentModel.DataContracts.SubscriberCondition>();

            using (DbCommand q = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildGetConditionXmlCommand(q);
                Database.CommandBuilder.AddParameterValue(q, "condition_id", conditionId);
                using (DbDataReader reader = Database.CommandExecutor.ExecuteReader(q, systemCall))
                {
                    // Only the first row is read. Column 0 holds the condition XML and column 1
                    // holds the workflow id.
                    if (reader.Read())
                    {
                        workflowId = Database.CommandReader.GetReaderInt32(reader, 1);
                        return Database.CommandReader.GetReaderString(reader, 0);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Loads all conditions for a workflow without their XML, because loadValues is false.
        /// Duplicate condition ids are dropped and the first row wins: rows with ids 5, 5, 7 give a
        /// list of conditions 5 and 7.
        /// </summary>
        public List<ComponentModel.DataContracts.SubscriberCondition> RetrieveConditions(int workflowId, bool systemCall = false)
        {
            List<ComponentModel.DataContracts.SubscriberCondition> conditions = new List<ComponentModel.DataContracts.SubscriberCondition>();

            HashSet<long> seenConditions = new HashSet<long>();

            using (DbCommand q = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildGetWorkflowConditionsFromWorkflowCommand(q);
                Database.CommandBuilder.AddParameterValue(q, "workflow_id", workflowId);

                using (DbDataReader reader = Database.CommandExecutor.ExecuteReader(q, systemCall))
                {
                    while (reader.Read())
                    {
                        ComponentModel.DataContracts.SubscriberCondition con = ReadCondition(reader, false);

                        // A null result means ReadCondition could not read the id column, so that
                        // row is skipped instead of ending the whole read.
                        if (con != null && seenConditions.Add(con.ConditionId))
                        {
                            conditions.Add(con);
                        }
                    }
                }
            }

            return conditions;
        }

        /// <summary>
        /// Shortcut overload: no XML values, runs as a system call, and does not check against the
        /// primary entry.
        /// </summary>
        public List<ComponentModel.DataContracts.SubscriberCondition> RetrieveConditions(int entryId, string repository)
        {
            return RetrieveConditions(entryId, repository, false, true, false);
        }

        /// <summary>
        /// Loads the conditions linked to an entry. Unlike the workflow overload, it does not drop
        /// duplicate condition ids. The XML is read only when loadValues is true, and
        /// checkAgainstPrimaryEntry is passed to the command builder.
        /// </summary>
        public List<ComponentModel.DataContracts.SubscriberCondition> RetrieveConditions(int entryId, string repository, bool loadValues, bool isSystemCall, bool checkAgainstPrimaryEntry)
        {
            // Repository names are stored in uppercase for the Oracle driver, so the name is
            // upper-cased here before it is bound.
            if (Database.CommandBuilder.UsingOracleDb && !string.IsNullOrEmpty(repository))
            {
                repository = repository.ToUpperInvariant();
            }

            try
            {
                List<ComponentModel.DataContracts.SubscriberCondition> conditions = new List<ComponentModel.DataContracts.SubscriberCondition>();
                using (DbCommand query = connection.CreateCommand())
                {
                    Database.CommandBuilder.WaitConditions.BuildGetWorkflowConditionCommand(query, loadValues, checkAgainstPrimaryEntry);

                    Database.CommandBuilder.AddParameterValue(query, "entry_id", entryId);
                    Database.CommandBuilder.AddParameterValue(query, "repository", repository);
                    // The cursor parameter is added only for the loadValues form of the command.
                    if (loadValues)
                    {
                        Database.CommandBuilder.AddOracleCursor(query);
                    }

                    using (DbDataReader reader = Database.CommandExecutor.ExecuteReader(query, isSystemCall))
                    {
                        while (reader.Read())
                        {
                            ComponentModel.DataContracts.SubscriberCondition con = ReadCondition(reader, loadValues);
                            if (con != null)
                            {
                                conditions.Add(con);
                            }
                        }
                    }
                }

                return conditions;
            }
            catch(Exception ex)
            {
                // Adds the inputs to the exception's Data so they show up where it is logged. The
                // bare throw keeps the original stack trace.
                ex.Data["EntryId"] = entryId;
                ex.Data["Repository"] = repository;
                ex.Data["LoadValues"] = loadValues;
                ex.Data["CheckAgainstPrimaryEntry"] = checkAgainstPrimaryEntry;
                throw;
            }
        }

        /// <summary>
        /// Retrieve the workflow and queue that a condition satisfies
        /// </summary>
        /// <param name="conditionId">The id of the condition</param>
        /// <param name="instanceId">When the method returns, a workflow instance id that should be notified</param>
        /// <param name="queueId">When the method returns, a queue id</param>
        /// <returns>Returns true if conditionId exists and is associated with an active workflow</returns>
        internal bool RetrieveWorkflowQueue(long conditionId, out Guid instanceId, out Guid queueId)
        {
            // Both ids start as Guid.Empty and stay that way when no row matches, in which case
            // the method returns false.
            instanceId = Guid.Empty;
            queueId = Guid.Empty;

            using (DbCommand q = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildGetConditionQueueCommand(q);
                Database.CommandBuilder.AddParameterValue(q, "condition_id", conditionId);

                using (DbDataReader reader = Database.CommandExecutor.ExecuteReader(q, true))
                {
                    if (reader.Read())
                    {
                        // Column 0 is the instance that owns the condition, and column 1 is the
                        // queue guid that the service turns into a QueueName.
                        instanceId = Database.CommandReader.GetReaderGuid(reader, 0);
                        queueId = Database.CommandReader.GetReaderGuid(reader, 1);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Retrieves wait condition ids and their associated information for conditions subject to being notified about an entry's deletion.
        /// </summary>
        internal IEnumerable<WaitConditionEntry> RetrieveConditionsToProcessForDeletedEntry(int entryId, string repository, int workflowId)
        {
            // repository names are stored in uppercase for the oracle driver
            if (Database.CommandBuilder.UsingOracleDb && !string.IsNullOrEmpty(repository))
            {
                repository = repository.ToUpperInvariant();
            }

            // The rows are copied into a list, so the reader and command are closed before the
            // caller starts enumerating.
            List<WaitConditionEntry> conditions = new List<WaitConditionEntry>();

            using (DbCommand query = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildRetrieveConditionsToProcessForDeletedEntryCommand(query);

                Database.CommandBuilder.AddParameterValue(query, "entry_id", entryId);
                Database.CommandBuilder.AddParameterValue(query, "repository", repository);
                Database.CommandBuilder.AddParameterValue(query, "workflow_id", workflowId);

                using (DbDataReader reader = Database.CommandExecutor.ExecuteReader(query, true))
                {
                    while (reader.Read())
                    {
                        WaitConditionEntry entry = new WaitConditionEntry();
                        // Column 0 is the instance id, column 1 is the queue guid, and column 2 is
                        // the link type, cast to WaitConditionEntryType.
                        entry.InstanceId = Database.CommandReader.GetReaderGuid(reader, 0);
                        entry.QueueName = Database.CommandReader.GetReaderGuid(reader, 1);
                        entry.EntryType = (WaitConditionEntryType)Database.CommandReader.GetReaderInt32(reader, 2);
                        conditions.Add(entry);
                    }
                }
            }

            return conditions;
        }

        /// <summary>
        /// Inserts a condition and returns the id that the database generated. That id is read back
        /// through an output parameter. The method returns 0 when the parameter stays null, and the
        /// service treats 0 as no condition created.
        /// </summary>
        public long Create(Guid instanceId, int workflowId, Guid queueId, string condition, string activityName, int primaryEntryId, SubscriberConditionType conditionType)
        {
            long conditionId = 0;
            using (DbCommand insert = connection.CreateCommand())
            {
                // condition_id is a primary key to a oracle sequence on insert.
                // The insert returns a value which is set as an output parameter.
                insert.CommandType = CommandType.Text;
                Database.CommandBuilder.WaitConditions.BuildInsertConditionCommand(insert);

                Database.CommandBuilder.AddParameterValue(insert, "instance_id", instanceId);
                Database.CommandBuilder.AddParameterValue(insert, "workflow_id", workflowId);
                Database.CommandBuilder.AddParameterValue(insert, "queue", queueId);
                Database.CommandBuilder.AddParameterValue(insert, "primary_entry", primaryEntryId);
                // The condition type is bound as a short.
                Database.CommandBuilder.AddParameterValue(insert, "condition_type", (short)conditionType);
                Database.CommandBuilder.AddParameterValue(insert, "condition", condition);
                Database.CommandBuilder.AddParameterValue(insert, "activity_name", activityName);

                // The output parameter is added after the input values and receives the new
                // condition_id once the command runs.
                DbParameter p = insert.CreateParameter();
                p.DbType = DbType.Int64;
                p.Direction = ParameterDirection.Output;
                Database.CommandBuilder.SetParameterName(p, "condition_id");
                p.Value = null;
                insert.Parameters.Add(p);

                Database.CommandExecutor.ExecuteNonQuery(insert, true);

                // Convert.ToInt64 accepts whichever numeric type the provider returns for the
                // output value.
                if (p.Value != null)
                {
                    conditionId = Convert.ToInt64(p.Value);
                }
            }

            return conditionId;
        }

        /// <summary>
        /// Writes one link between a condition and an entry. entryType holds the int value of a
        /// WaitConditionEntryType: Primary, Referenced or Parent.
        /// </summary>
        public void AddEntryToCondition(long conditionId, int entryId, string repository, int entryType)
        {
            // repository names are stored in uppercase for the oracle driver
            if (Database.CommandBuilder.UsingOracleDb && !string.IsNullOrEmpty(repository))
            {
                repository = repository.ToUpperInvariant();
            }

            using (DbCommand exec = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildInsertEntryLinkCommand(exec);

                Database.CommandBuilder.AddParameterValue(exec, "entry_id", entryId);
                Database.CommandBuilder.AddParameterValue(exec, "repository", repository);
                Database.CommandBuilder.AddParameterValue(exec, "condition_id", conditionId);
                Database.CommandBuilder.AddParameterValue(exec, "type", entryType);

                Database.CommandExecutor.ExecuteNonQuery(exec, true);
            }
        }

        /// <summary>
        /// Maps one row to a SubscriberCondition using columns 0–8, plus column 9 when loadValues
        /// is true. Every select command whose rows pass through here must use this column layout.
        /// </summary>
        ComponentModel.DataContracts.SubscriberCondition ReadCondition(DbDataReader reader, bool loadValues)
        {
            // NOTE: all column ordinals must be identical for SubscriberCondition select commands
            ComponentModel.DataContracts.SubscriberCondition sc = new ComponentModel.DataContracts.SubscriberCondition();

            // Only the id read is guarded. On failure the reader's state and the raw column value
            // are logged, and null is returned so the caller skips the row. Errors in the later
            // columns still propagate.
            try
            {
                sc.ConditionId = Database.CommandReader.GetReaderInt64(reader, 0);
            }
            catch (Exception ex)
            {
                ex.Data["HasRows"] = reader.HasRows;
                ex.Data["FieldCount"] = reader.FieldCount;
                ex.Data["Records"] = reader.RecordsAffected;
                ex.Data["ActualValue"] = Database.CommandReader.GetReaderValue(reader, 0);
                ex.Data["Depth"] = reader.Depth;
                WfLog.HandleExceptionNoEvent(ex);
                return null;
            }
            sc.WorkflowInstanceId = Database.CommandReader.GetReaderGuid(reader, 1);
            sc.WorkflowId = Database.CommandReader.GetReaderInt32(reader, 2);
            sc.SubscriptionId = Database.CommandReader.GetReaderGuid(reader, 3);
            sc.ConditionCreatedTime = Database.CommandReader.GetReaderDateTime(reader, 4);
            sc.ActivityName = Database.CommandReader.GetReaderString(reader, 5);
            sc.EntryId = Database.CommandReader.GetReaderInt32(reader, 6);
            sc.Repository = Database.CommandReader.GetReaderString(reader, 7);
            sc.ConditionHint = Database.CommandReader.GetReaderInt32(reader, 8);
            // Column 9 exists only in the commands built with loadValues, so it must not be read
            // otherwise.
            if (loadValues)
            {
                sc.ConditionXml = Database.CommandReader.GetReaderString(reader, 9);
            }

            return sc;
        }

        /// <summary>
        /// Returns true when the scalar result is above zero. A null scalar converts to 0 and gives
        /// false.
        /// </summary>
        public bool HasWaitConditions()
        {
            using (DbCommand q = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildCheckIfHasWaitConditionsCommand(q);
                return Convert.ToInt32(Database.CommandExecutor.ExecuteScalar(q, true)) > 0;
            }
        }

        /// <summary>
        /// Binds the condition id together with the old and new parent entry ids. How the entry
        /// links change is up to the built command.
        /// </summary>
        public void NotifyEntryMoved(long conditionId, int oldParentId, int newParentId)
        {
            using (DbCommand q = connection.CreateCommand())
            {
                Database.CommandBuilder.WaitConditions.BuildChangeEntryParentCommand(q);

                Database.CommandBuilder.AddParameterValue(q, "new_parent_id", newParentId);
                Database.CommandBuilder.AddParameterValue(q, "condition_id", conditionId);
                Database.CommandBuilder.AddParameterValue(q, "old_parent_id", oldParentId);

                Database.CommandExecutor.ExecuteNonQuery(q, true);
            }
        }

        /// <summary>
        /// The base class is disposed first, then the connection. The null check lets Dispose be
        /// called more than once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }
    }
}
