/*
 * Reads and writes persisted workflow data: instance state, completed scopes, expired timers,
 * owner ids, version flags and pending completion records. Each method opens its own connection
 * with CreateSqlConnection, has CommandBuilder build the command text, binds named parameters, and
 * either executes the command or maps reader columns by position. Those column positions must
 * match the queries CommandBuilder produces. Oracle and other databases take separate paths:
 * Oracle output GUIDs come back as raw bytes, Oracle instance state is written by a second
 * command, and Oracle completion state is stored as Base64 text. Some methods pass exceptions to
 * WfLog.HandleException and rethrow only when it returns true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using System.Workflow.Runtime.Hosting;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Builds on DbHelper for CreateSqlConnection and the ForSystemCalls flag. Some methods pass
    /// ForSystemCalls to CommandExecutor and others pass true directly, so the constructor choice
    /// affects only the first group.
    /// </summary>
    internal sealed class PersistenceDBHelper : DbHelper
    {
        public PersistenceDBHelper() { }

        /// <summary>
        /// Passes forSystemCalls to the base class. The reader methods that hand ForSystemCalls to
        /// CommandExecutor read it back from there.
        /// </summary>
        public PersistenceDBHelper(bool forSystemCalls) : base(forSystemCalls) { }

        /// <summary>
        /// This is an iterator, so the query runs only when enumeration starts. The connection,
        /// command and reader stay open until the loop finishes or the enumerator is disposed. Each
        /// row for owner workflowId yields one PersistedInstanceData, read from columns 0 to 9 by
        /// position.
        /// </summary>
        public IEnumerable<PersistedInstanceData> GetAllInstanceData(int workflowId)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildRetrieveAllInstanceData(command);
                    CommandBuilder.AddParameterValue(command, "owner_id", workflowId);
                    using (DbDataReader reader = CommandExecutor.ExecuteReader(command, this.ForSystemCalls))
                    {
                        while (reader.Read())
                        {
                            PersistedInstanceData data = new PersistedInstanceData();
                            data.InstanceId = CommandReader.GetReaderGuid(reader, 0).ToString();
                            // A null unlocked or blocked column reads as false, so a missing value
                            // counts as neither unlocked nor blocked.
                            data.Unlocked = CommandReader.GetReaderBooleanNull(reader, 1) ?? false;
                            data.Blocked = CommandReader.GetReaderBooleanNull(reader, 2) ?? false;
                            data.LastModified = CommandReader.GetReaderDateTime(reader, 3);
                            data.WorkflowId = CommandReader.GetReaderInt32(reader, 4);
                            // The display name is not part of the query result. Each row calls
                            // ServerApplication.Instance with the workflow id it just read.
                            data.WorkflowName = ServerApplication.Instance.GetWorkflowDisplayName(data.WorkflowId);
                            // A null next timer or lock time becomes DateTime.MaxValue, so a row
                            // without one sorts after every real timestamp.
                            data.NextTimer = CommandReader.GetReaderDateTimeNull(reader, 5) ?? DateTime.MaxValue;
                            data.LastLockedTime = CommandReader.GetReaderDateTimeNull(reader, 6) ?? DateTime.MaxValue;
                            data.WorkflowTypeName = CommandReader.GetReaderString(reader, 7);
                            data.Version = CommandReader.GetReaderInt32(reader, 8);
                            data.MustUpdate = CommandReader.GetReaderBoolean(reader, 9);
                            yield return data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This overload forwards with retryCount 0.
        /// </summary>
        internal bool TryRetrieveAnInstanceStateId(int ownerId, DateTime loadTime, out Guid instanceId)
        {
            return this.TryRetrieveAnInstanceStateId(ownerId, loadTime, 0, out instanceId);
        }

        /// <summary>
        /// The result comes back through two output parameters, found and instance_id, not a
        /// reader. It returns true with the id when found is set, and false with Guid.Empty
        /// otherwise.
        /// </summary>
        internal bool TryRetrieveAnInstanceStateId(int ownerId, DateTime loadTime, int retryCount, out Guid instanceId)
        {
            WfLog.TraceDatabase("Retrieving an instance state id for owner {0}", ownerId);

            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildRetrieveInstanceStateIdCommand(command);
                    CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                    CommandBuilder.AddParameterValue(command, "load_time", loadTime);

                    // Value is reset to null after binding, so any non-null value seen after
                    // execution was set by the database.
                    DbParameter instanceIdParameter = CommandBuilder.AddParameterValue(command, "instance_id", Guid.Empty, CommandBuilder.OracleProxyType.Guid);
                    instanceIdParameter.Direction = ParameterDirection.Output;
                    instanceIdParameter.Value = null;
                    // Other providers get explicit Guid and Boolean types, which lets the
                    // non-Oracle branch below cast the output values directly. Oracle keeps the
                    // proxy type given at binding.
                    if (!CommandBuilder.UsingOracleDb)
                    {
                        command.CreateParameter().DbType = DbType.Guid;
                        instanceIdParameter.DbType = DbType.Guid;
                    }

                    DbParameter foundParameter = CommandBuilder.AddParameterValue(command, "found", false);
                    foundParameter.Direction = ParameterDirection.Output;
                    foundParameter.Value = null;
                    if (!CommandBuilder.UsingOracleDb)
                    {
                        foundParameter.DbType = DbType.Boolean;
                    }

                    CommandExecutor.ExecuteNonQuery(command, true);
                    // On Oracle, found is converted with Convert.ToBoolean instead of cast, which
                    // accepts numeric or other convertible values. A null value means not found.
                    if (CommandBuilder.UsingOracleDb)
                    {
                        bool found = false;
                        object value = foundParameter.Value;
                        if (value != null)
                        {
                            found = Convert.ToBoolean(value);
                        }

                        if (found)
                        {
                            // The Oracle GUID arrives as raw bytes. new Guid(byte[]) needs exactly
                            // 16 bytes and throws ArgumentException otherwise. Null bytes with
                            // found set still return false.
                            byte[] oracleBytes = CommandReader.GetOracleBytes(instanceIdParameter);
                            if (oracleBytes != null)
                            {
                                instanceId = new Guid(oracleBytes);
                                return true;
                            }

                            instanceId = Guid.Empty;
                            return false;
                        }
                    }
                    else
                    {
                        // Both conditions must hold, a non-null value and true. Otherwise control
                        // falls through to the shared false return below.
                        if (foundParameter.Value != null && (bool)foundParameter.Value)
                        {
                            instanceId = (Guid)instanceIdParameter.Value;
                            return true;
                        }
                    }
                }
            }

            // Reached when nothing was found on either database path, including Oracle with found
            // false.
            instanceId = Guid.Empty;
            return false;
        }

        internal void InsertInstanceState(PersistWorkItem item, int ownerId)
        {
            // The default overload passes retryCount 5.
            this.InsertInstanceState(item, ownerId, 5);
        }

        /// <summary>
        /// Writes the instance row. On non-Oracle databases the state blob goes in the same call.
        /// On Oracle the first call carries no state, and a follow-up update stores it when result
        /// reports 1.
        /// </summary>
        internal void InsertInstanceState(PersistWorkItem item, int ownerId, int retryCount)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildPersistInstanceStateCommand(command);
                    CommandBuilder.AddParameterValue(command, "instance_id", item.InstanceId);
                    //If we are NOT using Oracle, then we will allow a null state
                    if (!(CommandBuilder.UsingOracleDb))
                        CommandBuilder.AddParameterValue(command, "state", item.SerializedActivity);
                    int version = 0;
                    int.TryParse(RegExUtility.Extract(item.ActivityVersion, @"Version=\d+\.\d+\.(\d+)", false), out version);
                    CommandBuilder.AddParameterValue(command, "status", item.Status);
                    CommandBuilder.AddParameterValue(command, "unlocked", item.Unlocked);
                    CommandBuilder.AddParameterValue(command, "blocked", item.Blocked);
                    CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                    CommandBuilder.AddParameterValue(command, "next_timer", item.NextTimer);
                    // The owned time is stamped with the current UTC time, not a time taken from
                    // the work item.
                    CommandBuilder.AddParameterValue(command, "last_owned_time", DateTime.UtcNow);
                    CommandBuilder.AddParameterValue(command, "workflow_type", item.ActivityVersion);
                    CommandBuilder.AddParameterValue(command, "version", version);
                    // Every persist binds must_update as false.
                    CommandBuilder.AddParameterValue(command, "must_update", false);

                    // Older databases we would return a value equal to 1
                    // new databases we do not return value and will return 0
                    // therefore, we capture the value of the db assuming 0
                    DbParameter result = command.CreateParameter();
                    result.DbType = System.Data.DbType.Int32;
                    result.Direction = System.Data.ParameterDirection.Output;
                    CommandBuilder.SetParameterName(result, "result");
                    command.Parameters.Add(result);

                    CommandExecutor.ExecuteNonQuery(command, true);
                    // Only Oracle checks result. When it equals 1, a second command on the same
                    // open connection writes SerializedActivity for this instance id.
                    if (CommandBuilder.UsingOracleDb && (int)result.Value == 1)
                    {
                        using (DbCommand updateCommand = connection.CreateCommand())
                        {
                            CommandBuilder.Persistence.BuildUpdateInstancePersistState(updateCommand);
                            DbParameter state = CommandBuilder.AddParameterValue(updateCommand, "state", item.SerializedActivity);
                            CommandBuilder.AddParameterValue(updateCommand, "instance_id", item.InstanceId);

                            CommandExecutor.ExecuteNonQuery(updateCommand, true);
                            // Avoid Oracle error: "ORA-01460: unimplemented or unreasonable conversion requested"
                            state.Value = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores a completed scope's serialized activity under its instance id, scope id and
        /// owner. Unlike instance state, the blob is bound the same way for every database.
        /// </summary>
        internal void InsertCompletedScope(Guid instanceId, Guid stateId, byte[] serializedActivity, int ownerId)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildPersistCompletedScopeCommand(command);
                    CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                    CommandBuilder.AddParameterValue(command, "scope_id", stateId);
                    CommandBuilder.AddParameterValue(command, "state", serializedActivity);
                    CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                    CommandExecutor.ExecuteNonQuery(command, true);
                }
            }
        }

        internal void UnlockInstanceState(Guid instanceId, int ownerId)
        {
            // Exceptions go to WfLog.HandleException and are rethrown only when it returns true.
            // Otherwise an unlock failure is swallowed and the method returns normally.
            try
            {
                using (DbConnection connection = this.CreateSqlConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        CommandBuilder.Persistence.BuildUnlockInstanceStateCommand(command);
                        CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                        CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                        CommandExecutor.ExecuteNonQuery(command, true);
                    }
                }
            }
            catch (Exception ex)
            {
                if (WfLog.HandleException(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the column 0 bytes of the first row for scopeId, or null when there is no row.
        /// An exception swallowed by HandleException also leaves null.
        /// </summary>
        internal byte[] RetrieveCompletedScope(Guid scopeId)
        {
            byte[] stateData = null;
            // The reader is declared outside the using blocks, so the finally block below is what
            // closes it on every path.
            DbDataReader reader = null;
            try
            {
                using (DbConnection connection = this.CreateSqlConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        CommandBuilder.Persistence.BuildRetrievePersistedScopeCommand(command);
                        CommandBuilder.AddParameterValue(command, "scope_id", scopeId);
                        reader = CommandExecutor.ExecuteReader(command, true);
                        if (reader.Read())
                        {
                            stateData = (byte[])CommandReader.GetReaderValue(reader, 0);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                if (WfLog.HandleException(ex))
                {
                    throw;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return stateData;
        }

        internal byte[] RetrieveInstanceState(Guid instanceId, int ownerId)
        {
            // The default overload passes retryCount 1.
            return this.RetrieveInstanceState(instanceId, ownerId, 1);
        }

        /// <summary>
        /// Retrieves the single serialized workflow instance with Id <c>instanceId</c> from the persistence database.
        /// </summary>
        /// <param name="instanceId">The persisted workflow instance to retrieve.</param>
        /// <returns>The byte[] serialization of the retrieved workflow instance.</returns>
        public byte[] GetInstanceStateForDownload(Guid instanceId)
        {
            // Binds only instance_id, with no owner and no output parameters, and returns null
            // when no row comes back. RetrieveInstanceState uses it as a fallback.
            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildRetrieveInstanceStateForDownloadCommand(command);
                    CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                    using (DbDataReader reader = CommandExecutor.ExecuteReader(command, this.ForSystemCalls))
                    {
                        if (reader.Read())
                        {
                            return (byte[])CommandReader.GetReaderValue(reader, 0);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Loads instance state through the owner-scoped query first and falls back to
        /// GetInstanceStateForDownload by id alone. If both return null it throws
        /// WorkflowNotPersistedException with message 519. An exception swallowed by
        /// HandleException also ends in that throw, because buffer stays null.
        /// </summary>
        public byte[] RetrieveInstanceState(Guid instanceId, int ownerId, int retryCount)
        {
            byte[] buffer = null;
            DbDataReader reader = null;

            try
            {
                WfLog.TraceDatabase("Retrieving workflow instance {0} for owner {1}", instanceId, ownerId);
                using(DbConnection connection = this.CreateSqlConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        CommandBuilder.Persistence.BuildRetrievePersistedInstanceStateCommand(command);
                        CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                        CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                        // The Int32 output parameter and the Oracle cursor are added after the
                        // input values and before execution, so the command is complete when
                        // ExecuteReader runs.
                        DbParameter result = command.CreateParameter();
                        result.DbType = (DbType.Int32);
                        result.Direction = (ParameterDirection.Output);
                        CommandBuilder.SetParameterName(result, "result");
                        command.Parameters.Add(result);
                        CommandBuilder.AddOracleCursor(command);
                        reader = CommandExecutor.ExecuteReader(command, this.ForSystemCalls);
                        if (reader.Read())
                        {
                            buffer = (byte[])CommandReader.GetReaderValue(reader, 0);
                        }
                    }

                    // The fallback opens a second connection while this one is still open inside
                    // the using block.
                    if (buffer == null)
                        buffer = this.GetInstanceStateForDownload(instanceId);
                }
            }
            catch (Exception ex)
            {
                if (WfLog.HandleException(ex))
                {
                    throw;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // Whether the query found nothing or an exception was swallowed, a null buffer reaches
            // this check and raises the persistence error instead of returning null.
            if (buffer == null)
            {
                throw new WorkflowNotPersistedException(WER.FormatErrorMessage(519, instanceId), instanceId, ownerId);
            }

            return buffer;
        }

        #region Metadata sync and helpers
        /// <summary>
        /// Returns the stored version and sets updateInstance from column 1. With no row it returns
        /// -1 and leaves updateInstance false.
        /// </summary>
        internal int RetrieveInstanceWorkflowVersion(Guid instanceId, out bool updateInstance)
        {
            updateInstance = false;
            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildRetrieveInstanceWorkflowVersionCommand(command);
                    CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                    using (DbDataReader reader = CommandExecutor.ExecuteReader(command, this.ForSystemCalls))
                    {
                        if (reader.Read())
                        {
                            int version = CommandReader.GetReaderInt32(reader, 0);
                            updateInstance = CommandReader.GetReaderBoolean(reader, 1);
                            return version;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Fills a list so the connection closes before the caller sees any ids. If HandleException
        /// swallows an exception, the owners read up to that point are returned.
        /// </summary>
        internal IEnumerable<int> GetAllWorkflowOwners()
        {
            List<int> owners = new List<int>();
            DbDataReader reader = null;
            try
            {
                using (DbConnection connection = this.CreateSqlConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        CommandBuilder.Persistence.BuildRetrieveAllWorkflowOwnersCommand(command);
                        reader = CommandExecutor.ExecuteReader(command, true);
                        while (reader.Read())
                        {
                            owners.Add(CommandReader.GetReaderInt32(reader, 0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (WfLog.HandleException(ex))
                {
                    throw;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return owners;
        }
        #endregion

        /// <summary>
        /// Collects every instance whose timer is due at the current UTC time, across all owners,
        /// into a list. A swallowed exception returns the items gathered before the failure.
        /// </summary>
        internal IList<ExpiredWorkflowTimer> RetrieveExpiredTimers()
        {
            List<ExpiredWorkflowTimer> expiredItems = new List<ExpiredWorkflowTimer>();
            DbDataReader reader = null;
            try
            {
                WfLog.TraceDatabase("Retrieving workflows with expired timers for all owners.");
                using (DbConnection connection = this.CreateSqlConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        CommandBuilder.Persistence.BuildRetrieveAllExpiredTimers(command);
                        CommandBuilder.AddParameterValue(command, "now", DateTime.UtcNow);
                        
                        reader = CommandExecutor.ExecuteReader(command, this.ForSystemCalls);
                        while (reader.Read())
                        {
                            Guid instanceId = CommandReader.GetReaderGuid(reader, 0);
                            int ownerId = CommandReader.GetReaderInt32(reader, 1);
                            // A null next timer becomes the current time, so that instance counts
                            // as due now.
                            DateTime nextTimer = CommandReader.GetReaderDateTimeNull(reader, 2) ?? DateTime.UtcNow;
                            var instanceData = new ExpiredWorkflowTimer(ownerId, instanceId, nextTimer);
                            expiredItems.Add(instanceData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // HandleException is called here with an extra true argument, and its result still
                // decides whether to rethrow.
                if (WfLog.HandleException(ex, true))
                {
                    throw;
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return expiredItems;
        }

        #region Maintenance Service Helpers
        /// <summary>
        /// Yields the ids of all persisted instances that belong to the given owner.
        /// </summary>
        internal IEnumerable<Guid> YieldAllInstanceIds(int ownerId)
        {
            // This is an iterator with try/finally and no catch. The query runs on the first
            // MoveNext, exceptions reach the caller, and the finally closes the reader when
            // enumeration ends or the enumerator is disposed, for example on a foreach break.
            DbDataReader reader = null;
            try
            {
                WfLog.TraceDatabase("Retrieving instances of the workflow {0}", ownerId);
                using (DbConnection connection = this.CreateSqlConnection())
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        CommandBuilder.Persistence.BuildRetrieveAllInstanceIdsForOwner(command);
                        CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                        reader = CommandExecutor.ExecuteReader(command, this.ForSystemCalls);
                        while (reader.Read())
                        {
                            yield return CommandReader.GetReaderGuid(reader, 0);
                        }
                    }
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Binds must_update to updateStatus for the owner's instances at the given version. The
        /// second ExecuteNonQuery argument is the negation of updateStatus: false when flagging and
        /// true when clearing.
        /// </summary>
        internal void FlagInstancesForUpdate(int ownerId, int version, bool updateStatus)
        {
            using (DbConnection connection = this.CreateSqlConnection())
            {
                using (DbCommand command = connection.CreateCommand())
                {
                    CommandBuilder.Persistence.BuildUpdatePersistedInstancesCommand(command);
                    CommandBuilder.AddParameterValue(command, "owner_id", ownerId);
                    CommandBuilder.AddParameterValue(command, "version", version);
                    CommandBuilder.AddParameterValue(command, "must_update", updateStatus);
                    CommandExecutor.ExecuteNonQuery(command, !updateStatus);
                }
            }
        }
        #endregion

        #region Completion context operations to access PendingWorkflowCompletions table
        /// <summary>
        /// Adds one pending completion record. The state bytes are encoded differently for Oracle
        /// than for other databases.
        /// </summary>
        internal void InsertCompletionContext(Guid instanceId, long status, DateTime completionTime, int workflowId, int workflowStatus, DateTime lastTryTime, string failReason, DateTime nextRun, byte[] state)
		{
			using (DbConnection connection = this.CreateSqlConnection())
			{
				using (DbCommand command = connection.CreateCommand())
				{
				    CommandBuilder.Persistence.BuildInsertCompletionContextCommand(command);
                    CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
					CommandBuilder.AddParameterValue(command, "status", status);
					CommandBuilder.AddParameterValue(command, "completion_time", completionTime);
					CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
					CommandBuilder.AddParameterValue(command, "completion_status", workflowStatus);
					CommandBuilder.AddParameterValue(command, "last_try_time", lastTryTime);
					CommandBuilder.AddParameterValue(command, "last_try_status", failReason);
					CommandBuilder.AddParameterValue(command, "next_try_time", nextRun);
                    
                    if (CommandBuilder.UsingOracleDb)
                    {
                        // Oracle stores state as Base64 text, and null state becomes an empty
                        // string. For example, bytes 01 02 03 become "AQID".
                        // GetCompletionContextState reverses this and turns empty text back into
                        // null.
                        String serializedState = (state != null) ? System.Convert.ToBase64String(state) : String.Empty;
                        CommandBuilder.AddParameterValue(command, "state", serializedState, CommandBuilder.OracleProxyType.EncodedString);
                    }
                    else
                    {
                        CommandBuilder.AddParameterValue(command, "state", state);
                    }
                                        
                    // Oracle inserts also declare an Int64 output parameter named id before
                    // execution.
                    if (CommandBuilder.UsingOracleDb)
					{
					    var parameterID = command.CreateParameter();
					    parameterID.DbType = System.Data.DbType.Int64;
					    parameterID.Direction = System.Data.ParameterDirection.Output;
					    CommandBuilder.SetParameterName(parameterID, "id");
					    command.Parameters.Add(parameterID);
					}
					// This uses the single-argument ExecuteNonQuery overload, unlike the
					// instance-state writes that pass true.
					CommandExecutor.ExecuteNonQuery(command);
				}
			}
		}

		/// <summary>
		/// Returns the completion records CommandBuilder selects as ready to run for timeFrame. The
		/// list is materialized before the connection closes, and each row is mapped by Read.
		/// </summary>
		internal IEnumerable<InstanceCompletionData> RetrievePendingCompletionData(DateTime timeFrame)
		{
			List<InstanceCompletionData> list = new List<InstanceCompletionData>();
			using (DbConnection connection = this.CreateSqlConnection())
			{
				using (DbCommand command = connection.CreateCommand())
				{
                    CommandBuilder.Persistence.BuildRetrieveInstanceCompletionContextsReadyToRun(command, false);
					CommandBuilder.AddParameterValue(command, "time_frame", timeFrame);
					using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
					{
						while (reader.Read())
						{
							var item = new InstanceCompletionData();
							Read(item, reader);
							list.Add(item);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Same as the overload above, but with no time_frame parameter.
		/// </summary>
		internal IEnumerable<InstanceCompletionData> RetrievePendingCompletionData()
		{
			List<InstanceCompletionData> list = new List<InstanceCompletionData>();
			using (DbConnection connection = this.CreateSqlConnection())
			{
				using (DbCommand command = connection.CreateCommand())
				{
				    CommandBuilder.Persistence.BuildRetrieveInstanceCompletionContexts(command, false);
					using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
					{
						while (reader.Read())
						{
							var item = new InstanceCompletionData();
							this.Read(item, reader);
							list.Add(item);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Deletes one completion record by its numeric id.
		/// </summary>
		internal void DeleteCompletionData(Int64 completionDataID)
		{
			using (DbConnection connection = this.CreateSqlConnection())
			{
				using (DbCommand command = connection.CreateCommand())
				{
                    CommandBuilder.Persistence.BuildDeleteInstanceCompletionContext(command);
					CommandBuilder.AddParameterValue(command, "instance_completion_id", completionDataID);
					CommandExecutor.ExecuteNonQuery(command);
				}
			}
		}

		/// <summary>
		/// Returns the stored state for one completion record, or null when there is no row. On
		/// Oracle, text that is null or empty also returns null, and anything else is decoded from
		/// Base64.
		/// </summary>
		internal byte[] GetCompletionContextState(Int64 completionDataID)
		{
			using (DbConnection connection = this.CreateSqlConnection())
			{
				using (DbCommand command = connection.CreateCommand())
				{
                    CommandBuilder.Persistence.BuildGetInstanceCompletionContextState(command);
					CommandBuilder.AddParameterValue(command, "instance_completion_id", completionDataID);
					using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
					{
						if (reader.Read())
                        {
                            if (CommandBuilder.UsingOracleDb)
                            {
                                String serializedState = CommandReader.GetReaderString(reader, 0);
                                if (String.IsNullOrEmpty(serializedState))
                                {
                                    return null;
                                }

                                byte[] state;
                                try
                                {
                                    // Invalid Base64 throws FormatException. The raw text is
                                    // attached as ex.Data["value"], the exception is logged, and
                                    // it is rethrown whatever HandleException returns.
                                    state = System.Convert.FromBase64String(serializedState);
                                }
                                catch (Exception ex)
                                {
                                    ex.Data["value"] = serializedState;
                                    WfLog.HandleException(ex);
                                    throw;
                                }
                                return state;
                            }

                            return (byte[])CommandReader.GetReaderValue(reader, 0);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Records a failed attempt: last try is now, with the message, new status and new state.
		/// The next try is now plus retrySpan, for example 10:00 UTC plus 15 minutes gives 10:15.
		/// UtcNow is read twice, so the gap between the two stored times can slightly exceed
		/// retrySpan.
		/// </summary>
		internal void UpdateCompletionContextForRetry(Int64 completionDataID, TimeSpan retrySpan, string message, Int64 newStatus, byte[] newState)
		{
			using (DbConnection connection = this.CreateSqlConnection())
			{
				using (DbCommand command = connection.CreateCommand())
				{
                    CommandBuilder.Persistence.BuildUpdateInstanceCompletionContext(command);
                    CommandBuilder.AddParameterValue(command, "last_try_time", DateTime.UtcNow);
					CommandBuilder.AddParameterValue(command, "last_try_status", message);
                    CommandBuilder.AddParameterValue(command, "next_try_time", DateTime.UtcNow.Add(retrySpan));
					CommandBuilder.AddParameterValue(command, "status", newStatus);

                    // The state encoding matches InsertCompletionContext, so
                    // GetCompletionContextState can decode rows written by either method.
                    if (CommandBuilder.UsingOracleDb)
                    {
                        String serializedState = (newState != null) ? System.Convert.ToBase64String(newState) : String.Empty;
                        CommandBuilder.AddParameterValue(command, "state", serializedState, CommandBuilder.OracleProxyType.EncodedString);
                    }
                    else
                    {
                        CommandBuilder.AddParameterValue(command, "state", newState);
                    }
					
                    CommandBuilder.AddParameterValue(command, "instance_completion_id", completionDataID);
					CommandExecutor.ExecuteNonQuery(command);
				}
			}
		}

		/// <summary>
		/// Maps columns 0 to 8 by position, so both completion queries must return columns in this
		/// order. Only LastTryStatus is read with the null-tolerant string reader.
		/// </summary>
		void Read(InstanceCompletionData data, DbDataReader reader)
		{
			data.ID = CommandReader.GetReaderInt64(reader, 0);
			data.InstanceID = CommandReader.GetReaderGuid(reader, 1);
			data.Status = CommandReader.GetReaderInt64(reader, 2);
			data.CompletionTime = CommandReader.GetReaderDateTime(reader, 3);
			data.WorkflowID = CommandReader.GetReaderInt32(reader, 4);
			data.WorkflowStatus = CommandReader.GetReaderInt32(reader, 5);
			data.LastTryTime = CommandReader.GetReaderDateTime(reader, 6);
			data.LastTryStatus = CommandReader.GetReaderStringNull(reader, 7);
			data.NextRun = CommandReader.GetReaderDateTime(reader, 8);
        }
        #endregion
    }    
}
