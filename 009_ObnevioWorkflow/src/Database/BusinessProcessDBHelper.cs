/*
 * Stores and reads business-process tracking rows (instances, steps, participants, trustees,
 * roles, events, keyed data and activity links) by filling commands through CommandBuilder,
 * running them through CommandExecutor and mapping result columns by ordinal through
 * CommandReader. Methods come in two kinds: those that open a private connection from
 * CreateSqlConnection for a single command, and those that take a BusinessProcessTransaction and
 * enlist their command in its connection and transaction. The StartTransactionFor methods create
 * that transaction object, fill in InternalId, StepId or InstanceData, and dispose it if setup
 * throws; the enlisted methods later read those ids back from it. Trustee inserts share a static
 * MemoryCache keyed by the SID string and a static reader-writer lock, so that concurrent callers
 * resolve the same SID to a single row id.
 */
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;
using Obnevio.Workflow.Runtime.Caching;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.Caching;
using System.Security.Principal;
using System.Threading;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Accessor for the business-process tables. It implements IBusinessProcessDBAccessor through
    /// instance methods and adds static role helpers that work on a caller-owned DbTransaction.
    /// </summary>
    internal class BusinessProcessDBHelper : DbHelper, IBusinessProcessDBAccessor
    {
        /// <summary>
        /// In-memory copy of one trustee row, held in businessProcessCache under the trustee's SID
        /// string. Id is the row id that InsertBusinessProcessTrustee returns, and the other
        /// properties are compared against incoming details to decide whether the row must be
        /// rewritten.
        /// </summary>
        private class BusinessProcessUserCacheItem
        {
            /// <summary>
            /// The sid argument is not stored on the item; the SID exists only as the cache key
            /// under which the item is placed.
            /// </summary>
            public BusinessProcessUserCacheItem(int id, String sid, String accountName, String displayName, String email, long flags)
            {
                // An Id of -1 is used for an item created before its insert has returned a row id.
                Id = id;
                AccountName = accountName;
                DisplayName = displayName;
                Email = email;
                Flags = flags;
            }

            /// <summary>
            /// As written by InsertBusinessProcessTrustee, this is 1 for a group trustee and 0
            /// otherwise; FindTrusteeBySID loads it from column 5 of the trustee row.
            /// </summary>
            public long Flags
            {
                get;
                set;
            }

            public int Id
            {
                get;
                set;
            }

            public String AccountName
            {
                get;
                set;
            }

            public String DisplayName
            {
                get;
                set;
            }

            public String Email
            {
                get;
                set;
            }

            /// <summary>
            /// Returns true when any incoming detail differs from the cached copy. String.Equals
            /// treats two nulls as equal and compares ordinally, so a cached email of "a@x" against
            /// an incoming null counts as out of date, and a change in letter case alone also
            /// counts.
            /// </summary>
            internal bool IsOutOfDate(String accountName, String displayName, String email, long flags)
            {
                return !String.Equals(accountName, AccountName) || !String.Equals(displayName, DisplayName) || !String.Equals(email, Email) || flags != Flags;
            }
        }
        /// <summary>
        /// Process-wide cache shared by every instance of this class. Entries are added through the
        /// indexer, which sets no expiration, although MemoryCache can still trim entries under
        /// memory pressure; a trimmed entry is simply reloaded from the database on the next
        /// lookup.
        /// </summary>
        private static MemoryCache businessProcessCache = new MemoryCache("Business Process Cache");

        /// <summary>
        /// Serializes the trustee insertion path only; the first cache and database lookups in
        /// InsertBusinessProcessTrustee run without taking this lock.
        /// </summary>
        private static ReaderWriterLockSlim businessProcessUserLock = new ReaderWriterLockSlim();

        private static object insertBusinessProcessLock = new Object();

        /// <summary>
        /// Creates a command on the caller's connection and enlists it in the caller's transaction
        /// before delegating to the private overload. Only the command is disposed here; the
        /// connection and the transaction stay owned by the caller, who must commit or roll back.
        /// </summary>
        public static int InsertBusinessProcessRole(int workflowId, string name, int roleFlags, DbTransaction transaction)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                return InsertBusinessProcessRole(workflowId, name, roleFlags, command);
            }
        }

        /// <summary>
        /// Sends RoleId, IsActive and RoleFlags from roleData; WorkflowId and RoleName on the
        /// object are not written by this call.
        /// </summary>
        public static void UpdateBusinessProcessRole(BusinessProcessRoleData roleData, DbTransaction transaction, bool isSystemCall)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                UpdateBusinessProcessRole(roleData.RoleId, roleData.IsActive, roleData.RoleFlags, command, isSystemCall);
            }
        }

        /// <summary>
        /// Returning after the using block is fine because the private GetAllRoles fills a List
        /// completely before it returns, so nothing is read after the command has been disposed.
        /// </summary>
        public static IEnumerable<BusinessProcessRoleData> GetAllRoles(int workflowId, DbTransaction transaction, bool isSystemCall)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                return GetAllRoles(workflowId, command, isSystemCall);
            }
        }

        #region IBusinessProcessDBAccessor members

        /// <summary>
        /// Reads every row the notification query returns into a new list, on a private connection.
        /// The mapping depends on the exact column order 0 to 18 produced by
        /// BuildGetNotificationDataCommand; adding or moving a column there shifts every field
        /// after it.
        /// </summary>
        public List<StepNotificationData> GetNotificationData()
        {
            var result = new List<StepNotificationData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildGetNotificationDataCommand(command);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, false))
                {
                    while (reader.Read())
                    {
                        StepNotificationData entry = new StepNotificationData();
                        entry.InternalId = CommandReader.GetReaderInt64(reader, 0);
                        entry.WorkflowId = CommandReader.GetReaderInt32(reader, 1);
                        entry.ProcessName = CommandReader.GetReaderString(reader, 2);
                        entry.Status = CommandReader.GetReaderString(reader, 3);
                        entry.StepId = CommandReader.GetReaderInt64(reader, 4);
                        entry.StepName = CommandReader.GetReaderString(reader, 5);
                        entry.StartDate = CommandReader.GetReaderDateTime(reader, 6);
                        entry.DueDate = CommandReader.GetReaderDateTimeNull(reader, 7);
                        entry.Instructions = CommandReader.GetReaderString(reader, 8);
                        entry.StepReportingId = CommandReader.GetReaderString(reader, 9);
                        entry.RoleId = CommandReader.GetReaderInt32(reader, 10);
                        entry.RoleName = CommandReader.GetReaderString(reader, 11);
                        entry.RoleFlags = CommandReader.GetReaderInt32(reader, 12);
                        entry.TrusteeId = CommandReader.GetReaderInt32(reader, 13);
                        entry.AccountName = CommandReader.GetReaderString(reader, 14);
                        entry.DisplayName = CommandReader.GetReaderString(reader, 15);
                        entry.EmailAddress = CommandReader.GetReaderString(reader, 16);
                        // Columns 17 and 18 may be null, for example when a step row has no
                        // matching participant; both are then stored as 0 rather than left null.
                        entry.ParticipantId = (CommandReader.GetReaderInt64Null(reader, 17)) ?? 0;
                        entry.ParticipantFlags = (CommandReader.GetReaderInt32Null(reader, 18)) ?? 0;
                        result.Add(entry);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts a step row outside any BusinessProcessTransaction and returns the id the
        /// database hands back through the bps_id output parameter. A null dueDate, parentId or
        /// avgDurationInMs is sent as DBNull, and the method returns 0 when the output value comes
        /// back null.
        /// </summary>
        public long InsertBusinessProcessStep(long instanceId, string name, string reportId, DateTime? dueDate, string instructions, long? parentId, int flags, long? avgDurationInMs)
        {
            long retval = 0;
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildInsertBusinessProcessStepCommand(command);


                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);
                CommandBuilder.AddParameterValue(command, "bps_name", name);
                CommandBuilder.AddParameterValue(command, "bps_report_id", reportId);
                // A nullable value cannot be passed straight through, so a missing value is boxed
                // as DBNull.Value; the cast to object lets both branches of the conditional share
                // one type.
                CommandBuilder.AddParameterValue(command, "bps_due_date", dueDate.HasValue ? dueDate.Value : (object)DBNull.Value);
                CommandBuilder.AddParameterValue(command, "bps_parent_step_id", parentId.HasValue ? parentId.Value : (object)DBNull.Value);
                CommandBuilder.AddParameterValue(command, "bps_flags", flags);
                CommandBuilder.AddParameterValue(command, "bps_instructions", instructions);
                CommandBuilder.AddParameterValue(command, "bps_avg_duration_ms", avgDurationInMs.HasValue ? avgDurationInMs.Value : (object)DBNull.Value);

                // Output parameter for the generated step id. It is created and typed here rather
                // than through AddParameterValue because its direction must be Output and its type
                // Int64.
                DbParameter newStepId = command.CreateParameter();
                newStepId.DbType = DbType.Int64;
                newStepId.Direction = ParameterDirection.Output;
                CommandBuilder.SetParameterName(newStepId, "bps_id");
                newStepId.Value = 0;
                command.Parameters.Add(newStepId);

                CommandExecutor.ExecuteNonQuery(command, true);
                if (newStepId.Value != null)
                {
                    retval = Convert.ToInt64(newStepId.Value);
                }
            }

            return retval;
        }

        /// <summary>
        /// Ends the step identified by transaction.StepId inside the caller's transaction, so the
        /// transaction must come from StartTransactionForStepCreation or
        /// StartTransactionForStepUpdate for StepId to be set.
        /// </summary>
        public void CloseBusinessProcessStep(BusinessProcessTransaction transaction, DateTime endTime, TimeSpan duration, int flags, string resolution, long? avgDurationInMs)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildCloseBusinessProcessStepCommand(command);

                CommandBuilder.AddParameterValue(command, "bps_end_date", endTime);
                // TotalMilliseconds is cast to long, which drops any fraction: a duration of
                // 2.7505 seconds is stored as 2750 milliseconds.
                CommandBuilder.AddParameterValue(command, "bps_active_duration_ms", (long)duration.TotalMilliseconds);
                CommandBuilder.AddParameterValue(command, "bps_flags", flags);
                CommandBuilder.AddParameterValue(command, "bps_resolution", resolution);
                CommandBuilder.AddParameterValue(command, "bps_avg_duration_ms", avgDurationInMs.HasValue ? avgDurationInMs.Value : (object)DBNull.Value);
                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Sets bpp_end_time to the transaction's TimeStampUTC for the participants of
        /// transaction.StepId, using the same connection and transaction as the step close so both
        /// changes commit or roll back together.
        /// </summary>
        public void CloseBusinessProcessStepParticipants(BusinessProcessTransaction transaction)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildCloseBusinessProcessStepParticipantsCommand(command);
                CommandBuilder.AddParameterValue(command, "bpp_end_time", transaction.TimeStampUTC);
                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Resolves the workflow instance Guid to the database's internal id through an output
        /// parameter, on a private connection. The caller's isSystemCall flag is passed on to the
        /// executor; the result is -1 when the output comes back as DBNull.
        /// </summary>
        public long GetDatabaseIdForInstance(Guid instanceId, bool isSystemCall)
        {
            long retval = -1;
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Tracking.BuildGetInternalSearchIdCommand(command);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);

                DbParameter internalIdParameter = command.CreateParameter();
                CommandBuilder.SetParameterName(internalIdParameter, "search_id");
                internalIdParameter.Direction = ParameterDirection.Output;
                internalIdParameter.Value = null;
                internalIdParameter.Size = 64;
                command.Parameters.Add(internalIdParameter);

                CommandExecutor.ExecuteNonQuery(command, isSystemCall);

                if (internalIdParameter.Value != DBNull.Value)
                    retval = Convert.ToInt64(internalIdParameter.Value);
                //Else it will be -1 because the instance was never entered into the database.
            }

            return retval;
        }

        /// <summary>
        /// Builds a transaction object for creating a new instance. The internal-id lookup runs on
        /// the new connection before BeginTransaction, so that read is not part of the transaction;
        /// when the lookup yields DBNull, InternalId keeps whatever value the new object starts
        /// with.
        /// </summary>
        public BusinessProcessTransaction StartTransactionForInstanceCreation(Guid instanceId)
        {
            BusinessProcessTransaction transaction = new BusinessProcessTransaction();
            transaction.Accessor = this;
            transaction.Connection = CreateSqlConnection();
            try
            {
                using (DbCommand command = transaction.Connection.CreateCommand())
                {
                    CommandBuilder.Tracking.BuildGetInternalSearchIdCommand(command);
                    CommandBuilder.AddParameterValue(command, "instance_id", instanceId);

                    DbParameter internalIdParameter = command.CreateParameter();
                    CommandBuilder.SetParameterName(internalIdParameter, "search_id");
                    internalIdParameter.Direction = ParameterDirection.Output;
                    internalIdParameter.Value = null;
                    internalIdParameter.Size = 64;
                    command.Parameters.Add(internalIdParameter);

                    CommandExecutor.ExecuteNonQuery(command, true);

                    if (internalIdParameter.Value != DBNull.Value)
                        transaction.InternalId = Convert.ToInt64(internalIdParameter.Value);
                }

                // The transaction is started only after the lookup command has been disposed, on
                // the same connection, and every later enlisted call on this object uses it.
                transaction.Transaction = transaction.Connection.BeginTransaction();
            }
            catch
            {
                // Any failure during setup disposes the half-built transaction object, and with it
                // the connection it holds, before the exception is rethrown with its original
                // stack.
                transaction.Dispose();
                throw;
            }
            return transaction;
        }

        /// <summary>
        /// Builds a transaction object for updating an existing instance. The instance row is read
        /// into InstanceData before the transaction begins; if no row matches, InstanceData is left
        /// unset but InternalId is still assigned, so callers cannot rely on InstanceData being
        /// present.
        /// </summary>
        public BusinessProcessTransaction StartTransactionForInstanceUpdate(long internalId)
        {
            BusinessProcessTransaction transaction = new BusinessProcessTransaction();
            transaction.Accessor = this;
            transaction.Connection = CreateSqlConnection();
            try
            {
                using (DbCommand command = transaction.Connection.CreateCommand())
                {
                    CommandBuilder.BusinessProcess.BuildLookupInstanceByInstanceIdCommand(command);
                    CommandBuilder.AddParameterValue(command, "bpi_id", internalId);

                    using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                    {
                        if (reader.Read())
                        {
                            // ReadInstanceFromReader expects the nine-column layout also used by
                            // GetInstance, since both run BuildLookupInstanceByInstanceIdCommand.
                            transaction.InstanceData = ReadInstanceFromReader(reader);
                        }
                    }
                }

                transaction.InternalId = internalId;
                transaction.Transaction = transaction.Connection.BeginTransaction();
            }
            catch
            {
                transaction.Dispose();
                throw;
            }

            return transaction;
        }

        /// <summary>
        /// Builds a transaction object for a new step and inserts the step row inside that
        /// transaction, recording the new id in StepId and the instance id in InternalId. This
        /// method does not commit; the row becomes durable only when the caller commits the
        /// returned transaction.
        /// </summary>
        public BusinessProcessTransaction StartTransactionForStepCreation(long internalId, string name, string reportingId, DateTime? dueDate, string instructions, long? parentStep, int flags)
        {
            BusinessProcessTransaction transaction = new BusinessProcessTransaction();
            transaction.Accessor = this;
            transaction.Connection = CreateSqlConnection();
            try
            {
                //get enqueue expected duration
                TimeSpan? expectedDuration =
                   TypeKernel.Get<IEntityStepStatsCacheHandler>().GetStepAverageNullable(reportingId, transaction);

                // Opens the connection only when the stats lookup left it closed, and begins a
                // transaction only when none exists yet. This way a transaction the lookup already
                // started is reused rather than started a second time.
                if (transaction.Connection.State != System.Data.ConnectionState.Open)
                {
                    transaction.Connection.Open();
                }
                if (transaction.Transaction == null)
                {
                    transaction.Transaction = transaction.Connection.BeginTransaction();
                }

                using (DbCommand command = transaction.Connection.CreateCommand())
                {
                    // Enlisting is required because the connection now has an active transaction;
                    // a command on that connection without its Transaction set would not run as
                    // part of it.
                    command.Transaction = transaction.Transaction;
                    CommandBuilder.BusinessProcess.BuildInsertBusinessProcessStepCommand(command);

                    CommandBuilder.AddParameterValue(command, "bpi_id", internalId);
                    CommandBuilder.AddParameterValue(command, "bps_name", name);
                    CommandBuilder.AddParameterValue(command, "bps_report_id", reportingId);
                    CommandBuilder.AddParameterValue(command, "bps_due_date", dueDate.HasValue ? dueDate.Value : (object)DBNull.Value);
                    CommandBuilder.AddParameterValue(command, "bps_parent_step_id", parentStep.HasValue ? parentStep.Value : (object)DBNull.Value);
                    CommandBuilder.AddParameterValue(command, "bps_flags", flags);
                    CommandBuilder.AddParameterValue(command, "bps_instructions", instructions);
                    // The expected average is converted to whole milliseconds, so 1 minute 30.4
                    // seconds becomes 90400; with no known average the column is written as
                    // DBNull.
                    CommandBuilder.AddParameterValue(command, "bps_avg_duration_ms", expectedDuration.HasValue ? (long)expectedDuration.Value.TotalMilliseconds : (object)DBNull.Value);

                    DbParameter newStepId = command.CreateParameter();
                    newStepId.DbType = DbType.Int64;
                    newStepId.Direction = ParameterDirection.Output;
                    CommandBuilder.SetParameterName(newStepId, "bps_id");
                    newStepId.Value = 0;
                    command.Parameters.Add(newStepId);

                    CommandExecutor.ExecuteNonQuery(command, true);
                    if (newStepId.Value != null)
                    {
                        // A null output value leaves StepId unchanged on the transaction object.
                        transaction.StepId = Convert.ToInt64(newStepId.Value);
                    }
                }

                transaction.InternalId = internalId;
            }
            catch
            {
                transaction.Dispose();
                throw;
            }
            return transaction;
        }

        /// <summary>
        /// Builds a transaction object for an existing step. No database read is done: StepId is
        /// taken on trust, and the connection is opened explicitly because nothing else has opened
        /// it before BeginTransaction.
        /// </summary>
        public BusinessProcessTransaction StartTransactionForStepUpdate(long stepId)
        {
            BusinessProcessTransaction transaction = new BusinessProcessTransaction();
            transaction.StepId = stepId;
            transaction.Accessor = this;
            transaction.Connection = CreateSqlConnection();
            try
            {
                transaction.Connection.Open();
                transaction.Transaction = transaction.Connection.BeginTransaction();
            }
            catch
            {
                transaction.Dispose();
                throw;
            }
            return transaction;
        }

        /// <summary>
        /// Inserts the instance row inside the caller's transaction using the caller-supplied
        /// instanceId as bpi_id rather than a generated key. averageDuration is stored in whole
        /// milliseconds with the fraction dropped.
        /// </summary>
        public void InsertBusinessProcessInstance(BusinessProcessTransaction transaction, long instanceId, string name, string status, int workflowId, int flags, DateTime? dueDate, TimeSpan averageDuration)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildInsertBusinessProcessInstanceCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);
                CommandBuilder.AddParameterValue(command, "bpi_name", name);
                CommandBuilder.AddParameterValue(command, "bpi_status", status);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(command, "bpi_flags", flags);
                CommandBuilder.AddParameterValue(command, "bpi_due_date", !dueDate.HasValue ? (object)DBNull.Value : dueDate.Value);
                CommandBuilder.AddParameterValue(command, "bpi_avg_duration_ms", (long)averageDuration.TotalMilliseconds);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Updates an instance on a private connection, so the change commits independently of any
        /// open BusinessProcessTransaction. The row is selected by the bp_id parameter; a null
        /// endDate or dueDate is written as DBNull.
        /// </summary>
        public void UpdateBusinessProcess(long instanceId, DateTime? endDate, string status, string name, int flags, DateTime? dueDate, TimeSpan averageDuration)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildUpdateBusinessProcessCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_end_date", !endDate.HasValue ? (object)DBNull.Value : endDate.Value);
                CommandBuilder.AddParameterValue(command, "bpi_status", status);
                CommandBuilder.AddParameterValue(command, "bpi_name", name);
                CommandBuilder.AddParameterValue(command, "bpi_flags", flags);
                CommandBuilder.AddParameterValue(command, "bpi_due_date", !dueDate.HasValue ? (object)DBNull.Value : dueDate.Value);
                CommandBuilder.AddParameterValue(command, "bpi_avg_duration_ms", (long)averageDuration.TotalMilliseconds);
                CommandBuilder.AddParameterValue(command, "bp_id", instanceId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Same update as the overload above, but enlisted in the caller's transaction and keyed by
        /// transaction.InternalId instead of an explicit id.
        /// </summary>
        public void UpdateBusinessProcess(BusinessProcessTransaction transaction, DateTime? endDate, String status, String name, int flags, DateTime? dueDate, TimeSpan averageDuration)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildUpdateBusinessProcessCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_end_date", !endDate.HasValue ? (object)DBNull.Value : endDate.Value);
                CommandBuilder.AddParameterValue(command, "bpi_status", status);
                CommandBuilder.AddParameterValue(command, "bpi_name", name);
                CommandBuilder.AddParameterValue(command, "bpi_flags", flags);
                CommandBuilder.AddParameterValue(command, "bpi_due_date", !dueDate.HasValue ? (object)DBNull.Value : dueDate.Value);
                CommandBuilder.AddParameterValue(command, "bpi_avg_duration_ms", (long)averageDuration.TotalMilliseconds);
                CommandBuilder.AddParameterValue(command, "bp_id", transaction.InternalId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Adds one keyed data row for the instance in transaction.InternalId, optionally tied to a
        /// step. A null stepId or integerData is written as DBNull. It returns the new id from the
        /// bpd_id output parameter, or 0 when that value comes back null.
        /// </summary>
        public long InsertBusinessProcessData(BusinessProcessTransaction transaction, long? stepId, String type, String data, int? integerData)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildUpdateBusinessProcessDataCommand(command);

                CommandBuilder.AddParameterValue(command, "bpd_type", type);
                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "bps_id", stepId.HasValue ? (object)stepId.Value : (object)DBNull.Value);
                CommandBuilder.AddParameterValue(command, "bpd_str_data", data);
                CommandBuilder.AddParameterValue(command, "bpd_int_data", integerData.HasValue ? (object)integerData.Value : (object)DBNull.Value);

                DbParameter newValue = command.CreateParameter();
                newValue.DbType = DbType.Int64;
                newValue.Direction = ParameterDirection.Output;
                CommandBuilder.SetParameterName(newValue, "bpd_id");
                newValue.Value = 0;
                command.Parameters.Add(newValue);

                CommandExecutor.ExecuteNonQuery(command, true);
                if (newValue.Value != null)
                {
                    return Convert.ToInt64(newValue.Value);
                }
            }
            return 0;
        }

        /// <summary>
        /// Update-then-insert on keyed data: the update matches rows by instance, type and integer
        /// value, and also by step when stepId has a value. If no row is affected, a new row is
        /// inserted with the same values. Example: for type "x" and integer 5 with no matching row,
        /// the update affects 0 rows and InsertBusinessProcessData adds one.
        /// </summary>
        public void UpdateByIntegerOrInsertBusinessProcessData(BusinessProcessTransaction transaction, String type, long? stepId, String stringValue, int integerValue)
        {
            bool updated = false;

            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                // The boolean tells the builder whether to include the step filter; bps_id is
                // bound only in that case, so the command text and its parameters must stay in
                // step.
                CommandBuilder.BusinessProcess.BuildUpdateBusinessProcessDataByIntegerCommand(command, stepId.HasValue);

                CommandBuilder.AddParameterValue(command, "bpd_str_data", stringValue);
                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "bpd_type", type);
                CommandBuilder.AddParameterValue(command, "bpd_int_data", integerValue);
                if (stepId.HasValue)
                    CommandBuilder.AddParameterValue(command, "bps_id", stepId.Value);

                // The update's affected-row count decides the branch: any count above zero skips
                // the insert.
                updated = CommandExecutor.ExecuteNonQuery(command, true) > 0;
            }
            //insert if not there.
            if (!updated)
                InsertBusinessProcessData(transaction, stepId, type, stringValue, integerValue);
        }

        /// <summary>
        /// Deletes keyed data rows matching instance, type and integer value, narrowed to one step
        /// only when stepId has a value, inside the caller's transaction.
        /// </summary>
        public void DeleteBusinessProcessDataByTypeAndInteger(BusinessProcessTransaction transaction, String type, long? stepId, int integerValue)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildDeleteBusinessProcessDataByTypeAndIntegerCommand(command, stepId.HasValue);

                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "bpd_type", type);
                CommandBuilder.AddParameterValue(command, "bpd_int_data", integerValue);
                if (stepId.HasValue)
                    CommandBuilder.AddParameterValue(command, "bps_id", stepId.Value);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Removes all data rows of the given type for the instance in transaction.InternalId,
        /// limited to one step when stepId has a value; with no stepId the builder is asked for the
        /// form without the step filter.
        /// </summary>
        public void ClearBusinessProcessData(BusinessProcessTransaction transaction, String type, long? stepId)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildClearBusinessProcessDataCommand(command, stepId.HasValue);

                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "bpd_type", type);
                if (stepId.HasValue)
                    CommandBuilder.AddParameterValue(command, "bps_id", stepId.Value);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Inserts an instance row that is already closed, binding timestamp to the datetime
        /// parameter and storing averageDuration in whole milliseconds, inside the caller's
        /// transaction.
        /// </summary>
        public void InsertBusinessProcessInstanceAsClosed(BusinessProcessTransaction transaction, long instanceId, string name, string status, int workflowId, DateTime timestamp, int flags, DateTime? dueDate, TimeSpan averageDuration)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildInsertBusinessProcessInstanceAsClosedCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);
                CommandBuilder.AddParameterValue(command, "bpi_name", name);
                CommandBuilder.AddParameterValue(command, "bpi_status", status);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(command, "datetime", timestamp);
                CommandBuilder.AddParameterValue(command, "bpi_flags", flags);
                CommandBuilder.AddParameterValue(command, "bpi_due_date", !dueDate.HasValue ? (object)DBNull.Value : dueDate.Value);
                CommandBuilder.AddParameterValue(command, "bpi_avg_duration_ms", (long)averageDuration.TotalMilliseconds);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        #endregion

        #region protected members

        /// <summary>
        /// Inserts a new row in the BusinessProcessRole table.
        /// </summary>
        /// <param name="workflowId">identifier of the workflow that owns this business process</param>
        /// <param name="name">name of the Role</param>
        /// <param name="flags">flag to tell us if it is a global role</param>
        /// <returns>identity value for the new Role in the table</returns>
        public int InsertBusinessProcessRole(int workflowId, String name, int flags)
        {
            // Opens a private connection and delegates to the private static overload, which fills
            // the command and reads the new id; the caller gets 0 when the id comes back null.
            int retval = 0;
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                retval = InsertBusinessProcessRole(workflowId, name, flags, command);
            }
            return retval;
        }

        /// <summary>
        /// Appends an event to the instance given by instanceId on a private connection and returns
        /// the new id from the bpev_id output parameter, or 0 when that value is null.
        /// </summary>
        public long InsertBusinessProcessEvent(long instanceId, string type, string data1, string data2, string data3)
        {
            long retval = 0;
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildInsertBusinessProcessEventCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);
                CommandBuilder.AddParameterValue(command, "event_type", type);
                CommandBuilder.AddParameterValue(command, "data1", data1);
                CommandBuilder.AddParameterValue(command, "data2", data2);
                CommandBuilder.AddParameterValue(command, "data3", data3);

                DbParameter newEventId = command.CreateParameter();
                newEventId.DbType = DbType.Int64;
                newEventId.Direction = ParameterDirection.Output;
                CommandBuilder.SetParameterName(newEventId, "bpev_id");
                newEventId.Value = 0;
                command.Parameters.Add(newEventId);

                CommandExecutor.ExecuteNonQuery(command, true);
                if (newEventId.Value != null)
                {
                    retval = Convert.ToInt64(newEventId.Value);
                }
            }

            return retval;
        }

        /// <summary>
        /// Same event insert, enlisted in the caller's transaction and keyed by
        /// transaction.InternalId; the returned id can be passed to LinkEventToActivity on the same
        /// transaction.
        /// </summary>
        public long InsertBusinessProcessEvent(BusinessProcessTransaction transaction, string type, string data1, string data2, string data3)
        {
            long retval = 0;
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildInsertBusinessProcessEventCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "event_type", type);
                CommandBuilder.AddParameterValue(command, "data1", data1);
                CommandBuilder.AddParameterValue(command, "data2", data2);
                CommandBuilder.AddParameterValue(command, "data3", data3);

                DbParameter newEventId = command.CreateParameter();
                newEventId.DbType = DbType.Int64;
                newEventId.Direction = ParameterDirection.Output;
                CommandBuilder.SetParameterName(newEventId, "bpev_id");
                newEventId.Value = 0;
                command.Parameters.Add(newEventId);

                CommandExecutor.ExecuteNonQuery(command, true);
                if (newEventId.Value != null)
                {
                    retval = Convert.ToInt64(newEventId.Value);
                }
            }

            return retval;
        }

        /// <summary>
        /// Inserts the specified trustee into the DB, only if the trustee does not already exist in the bpt table.
        /// </summary>
        /// <param name="sddlValue">the SID of the trustee to add</param>
        /// <param name="accountName">the account name of the trustee</param>
        /// <param name="displayName">the display name of the trustee</param>
        /// <param name="email">the email of the trustee</param>
        /// <returns>the trustee ID of the inserted or found row</returns>
        public int InsertBusinessProcessTrustee(String sddlValue, String accountName, String displayName, String email, bool isGroup)
        {
            // Parses the SDDL string form of the SID; the SecurityIdentifier constructor throws
            // when the string is not a valid SID, before any cache or database access.
            return InsertBusinessProcessTrustee(new SecurityIdentifier(sddlValue), accountName, displayName, email, isGroup);
        }

        /// <summary>
        /// Inserts the specified trustee into the DB, only if the trustee does not already exist in the bpt table.
        /// </summary>
        /// <param name="sid">the SID of the trustee to add</param>
        /// <param name="accountName">the account name of the trustee</param>
        /// <param name="displayName">the display name of the trustee</param>
        /// <param name="email">the email of the trustee</param>
        /// <returns>the trustee ID of the inserted or found row</returns>
        public int InsertBusinessProcessTrustee(SecurityIdentifier sid, String accountName, String displayName, String email, bool isGroup)
        {
            // Resolution order: cache, then database, then, under the write lock, cache and
            // database again before inserting. The repeated checks inside the lock mean that when
            // two threads arrive with an unknown SID, the second sees the row or cache entry the
            // first created and does not insert a duplicate.
            BusinessProcessUserCacheItem userItem = null;
            long flags = isGroup ? 1 : 0;
            // Contains and Get are separate calls, so an entry can disappear in between; the as
            // cast then yields null and the code falls through to the database lookup.
            if (businessProcessCache.Contains(sid.Value))
            {
                userItem = businessProcessCache.Get(sid.Value) as BusinessProcessUserCacheItem;
            }

            if (userItem == null)
            {
                //attempt to find a trustee with this data, if not insert this one
                userItem = FindTrusteeBySID(sid);
            }

            if (userItem == null)
            {
                // Only the code that may insert runs under businessProcessUserLock; the read-only
                // lookups above stay outside it.
                using (new WriteLock(businessProcessUserLock))
                {
                    //another thread might have cached it first, check the cache again
                    if (businessProcessCache.Contains(sid.Value))
                    {
                        userItem = businessProcessCache.Get(sid.Value) as BusinessProcessUserCacheItem;
                    }

                    if (userItem == null)
                    {
                        //attempt to find a trustee with this data, if not insert this one
                        userItem = FindTrusteeBySID(sid);
                    }

                    if (userItem == null)
                    {
                        // The cache item is built from the incoming details before the insert,
                        // with Id -1 until the output parameter supplies the real id; if the
                        // output comes back null, the item is cached with Id -1.
                        userItem = new BusinessProcessUserCacheItem(-1, sid.Value, accountName, displayName, email, flags);
                        using (DbConnection connection = CreateSqlConnection())
                        using (DbCommand command = connection.CreateCommand())
                        {
                            CommandBuilder.BusinessProcess.BuildInsertBusinessProcessTrusteeCommand(command);

                            CommandBuilder.AddParameterValue(command, "bpt_sid", sid);
                            CommandBuilder.AddParameterValue(command, "bpt_account_name", accountName);
                            CommandBuilder.AddParameterValue(command, "bpt_display_name", displayName);
                            CommandBuilder.AddParameterValue(command, "bpt_email", email);
                            CommandBuilder.AddParameterValue(command, "bpt_flags", flags);

                            DbParameter newTrusteeId = command.CreateParameter();
                            newTrusteeId.DbType = DbType.Int32;
                            // Unlike the step, event and participant inserts, the direction of
                            // this id parameter is taken from
                            // CommandBuilder.GetParameterDirectionSetting rather than fixed to
                            // Output.
                            newTrusteeId.Direction = CommandBuilder.GetParameterDirectionSetting();
                            CommandBuilder.SetParameterName(newTrusteeId, "bpt_id");
                            newTrusteeId.Value = null;
                            command.Parameters.Add(newTrusteeId);

                            CommandExecutor.ExecuteNonQuery(command, true);

                            if (newTrusteeId.Value != null)
                            {
                                userItem.Id = Convert.ToInt32(newTrusteeId.Value);
                            }
                        }
                        
                        // Caching inside the lock is what lets the re-check above find this item
                        // for a waiting thread.
                        businessProcessCache[sid.Value] = userItem;
                    }
                }
            }

            if (userItem != null)
            {
                // For an item created just above, this comparison is false because it was built
                // from the same arguments. For an item from the cache or database it triggers a
                // rewrite of the row by SID whenever any detail changed.
                if (userItem.IsOutOfDate(accountName, displayName, email, flags))
                {
                    //update the user in the DB
                    try
                    {
                        using (DbConnection connection = CreateSqlConnection())
                        using (DbCommand command = connection.CreateCommand())
                        {
                            CommandBuilder.BusinessProcess.BuildUpdateBusinessProcessTrusteeByID(command);

                            CommandBuilder.AddParameterValue(command, "bpt_account_name", accountName);
                            CommandBuilder.AddParameterValue(command, "bpt_display_name", displayName);
                            CommandBuilder.AddParameterValue(command, "bpt_email", email);
                            CommandBuilder.AddParameterValue(command, "bpt_flags", flags);
                            CommandBuilder.AddParameterValue(command, "bpt_sid", sid);

                            CommandExecutor.ExecuteNonQuery(command, true);

                            //update the cache
                            userItem.Email = email;
                            userItem.AccountName = accountName;
                            userItem.DisplayName = displayName;
                            userItem.Email = email;
                            userItem.Flags = flags;
                        }
                    }
                    catch (Exception e)
                    {
                        // Update failures are passed to ExceptionHandler.DiagnosticException and
                        // not rethrown, so the caller still receives the trustee id even when the
                        // details could not be refreshed.
                        ExceptionHandler.DiagnosticException(e);
                    }
                }

                return userItem.Id;
            }

            return -1;
        }

        /// <summary>
        /// Looks up a trustee row by SID on a private connection and caches it when found. Only the
        /// first row is read, column 1 is skipped, and flags are read from column 5 as a 64-bit
        /// value; null is returned when no row matches.
        /// </summary>
        private BusinessProcessUserCacheItem FindTrusteeBySID(SecurityIdentifier sid)
        {
            BusinessProcessUserCacheItem retval = null;
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildFindBusinessProcessTrusteeBySID(command);
                CommandBuilder.AddParameterValue(command, "bpt_sid", sid);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    if (reader.Read())
                    {
                        int id = CommandReader.GetReaderInt32(reader, 0);
                        String accountName = CommandReader.GetReaderString(reader, 2);
                        String displayName = CommandReader.GetReaderString(reader, 3);
                        String email = CommandReader.GetReaderString(reader, 4);
                        var flags = CommandReader.GetReaderInt64(reader, 5);
                        retval = new BusinessProcessUserCacheItem(id, sid.Value, accountName, displayName, email, flags);

                        businessProcessCache[sid.Value] = retval;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Inserts a new row in the BusinessProcessParticipant table.
        /// </summary>
        /// <param name="transaction">the business process transaction we're working with.</param>
        /// <param name="roleId">the role Id of the participant in the step.</param>
        /// <param name="trusteeId">the trustee ID of the role.</param>
        /// <param name="delegateFrom">trustee Id of the participant who has delegated authority.  may be null.</param>
        /// <param name="flags">the flags.</param>
        /// <returns>the identity value of the inserted row</returns>
        public long InsertBusinessProcessParticipant(BusinessProcessTransaction transaction, int roleId, int trusteeId, long? delegateFrom, int flags)
        {
            // Inserts a participant for transaction.StepId inside the caller's transaction and
            // returns the new id from the bpp_id output parameter, or 0 when that value is null. A
            // null delegateFrom is written as DBNull.
            long retval = 0;
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildInsertBusinessProcessParticipantCommand(command);

                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);
                CommandBuilder.AddParameterValue(command, "bpr_id", roleId);
                CommandBuilder.AddParameterValue(command, "bpt_id", trusteeId);
                CommandBuilder.AddParameterValue(command, "bpp_delegated_from_id", delegateFrom.HasValue ? delegateFrom.Value : (object)DBNull.Value);
                CommandBuilder.AddParameterValue(command, "bpp_flags", flags);

                DbParameter newParticipantId = command.CreateParameter();
                newParticipantId.DbType = DbType.Int64;
                newParticipantId.Direction = ParameterDirection.Output;
                CommandBuilder.SetParameterName(newParticipantId, "bpp_id");
                newParticipantId.Value = 0;
                command.Parameters.Add(newParticipantId);

                CommandExecutor.ExecuteNonQuery(command, true);
                if (newParticipantId.Value != null)
                {
                    retval = Convert.ToInt64(newParticipantId.Value);
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns the instance row for instanceId read on a private connection, or null when no
        /// row matches; isSystemCall is passed on to the executor.
        /// </summary>
        public BusinessProcessInstanceData GetInstance(long instanceId, bool isSystemCall)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildLookupInstanceByInstanceIdCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, isSystemCall))
                {
                    if (reader.Read())
                    {
                        return ReadInstanceFromReader(reader);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lists the steps of one instance in the order the query returns them. Columns 4, 5, 6, 8
        /// and 11 map to nullable properties, and Instructions and Resolution use the null-aware
        /// string reader, so missing values stay null rather than failing.
        /// </summary>
        public List<BusinessProcessStepData> GetInstanceSteps(long instanceId, bool isSystemCall)
        {
            List<BusinessProcessStepData> steps = new List<BusinessProcessStepData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildLookupInstanceStepsByInstanceIdCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, isSystemCall))
                {
                    while (reader.Read())
                    {
                        BusinessProcessStepData stepData = new BusinessProcessStepData();
                        stepData.Id = CommandReader.GetReaderInt64(reader, 0);
                        stepData.InstanceId = CommandReader.GetReaderInt64(reader, 1);
                        stepData.Name = CommandReader.GetReaderString(reader, 2);
                        stepData.StartDate = CommandReader.GetReaderDateTime(reader, 3);
                        stepData.EndDate = CommandReader.GetReaderDateTimeNull(reader, 4);
                        stepData.Duration = CommandReader.GetReaderInt64Null(reader, 5);
                        stepData.DueDate = CommandReader.GetReaderDateTimeNull(reader, 6);
                        stepData.ReportId = CommandReader.GetReaderString(reader, 7);
                        stepData.ParentId = CommandReader.GetReaderInt64Null(reader, 8);
                        stepData.Instructions = CommandReader.GetReaderStringNull(reader, 9);
                        stepData.Flags = CommandReader.GetReaderInt32(reader, 10);
                        stepData.AverageDurationInMilliseconds = CommandReader.GetReaderInt64Null(reader, 11);
                        stepData.Resolution = CommandReader.GetReaderStringNull(reader, 12);

                        steps.Add(stepData);
                    }

                    return steps;
                }
            }
        }

        /// <summary>
        /// Lists the activity links recorded for one instance; every column read here is taken as
        /// non-null.
        /// </summary>
        public List<BusinessProcessLinkData> GetInstanceLinks(long instanceId, bool isSystemCall)
        {
            List<BusinessProcessLinkData> links = new List<BusinessProcessLinkData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildLookupInstanceLinksByInstanceIdCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, isSystemCall))
                {
                    while (reader.Read())
                    {
                        BusinessProcessLinkData linkData = new BusinessProcessLinkData();
                        linkData.Id = CommandReader.GetReaderInt64(reader, 0);
                        linkData.InstanceId = CommandReader.GetReaderInt64(reader, 1);
                        linkData.ActivityName = CommandReader.GetReaderString(reader, 2);
                        linkData.LinkType = CommandReader.GetReaderInt32(reader, 3);
                        linkData.LinkObjectID = CommandReader.GetReaderInt64(reader, 4);

                        links.Add(linkData);
                    }

                    return links;
                }
            }
        }

        /// <summary>
        /// Lists the events of one instance; the three data columns may be null, while type and
        /// timestamp are read as required values.
        /// </summary>
        public List<BusinessProcessEventData> GetInstanceEvents(long instanceId, bool isSystemCall)
        {
            List<BusinessProcessEventData> events = new List<BusinessProcessEventData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildLookupInstanceEventsByInstanceIdCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, isSystemCall))
                {
                    while (reader.Read())
                    {
                        BusinessProcessEventData eventData = new BusinessProcessEventData();
                        eventData.Id = CommandReader.GetReaderInt64(reader, 0);
                        eventData.InstanceId = CommandReader.GetReaderInt64(reader, 1);
                        eventData.EventType = CommandReader.GetReaderString(reader, 2);
                        eventData.Data1 = CommandReader.GetReaderStringNull(reader, 3);
                        eventData.Data2 = CommandReader.GetReaderStringNull(reader, 4);
                        eventData.Data3 = CommandReader.GetReaderStringNull(reader, 5);
                        eventData.TimeStamp = CommandReader.GetReaderDateTime(reader, 6);

                        events.Add(eventData);
                    }

                    return events;
                }
            }
        }

        /// <summary>
        /// Lists the participants of transaction.StepId, optionally only active ones. It runs on a
        /// new private connection and takes only StepId from the transaction object.
        /// </summary>
        public List<BusinessProcessParticipantData> GetStepParticipants(BusinessProcessTransaction transaction, bool activeOnly)
        {
            List<BusinessProcessParticipantData> participants = new List<BusinessProcessParticipantData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildLookupParticipantsByStepIdCommand(command, activeOnly);

                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    while (reader.Read())
                    {
                        BusinessProcessParticipantData participantData = GetParticipantFromReader(reader);
                        participants.Add(participantData);
                    }

                    return participants;
                }
            }
        }

        /// <summary>
        /// Ends the existing participant at dateTime and records newParticipantId as the one it was
        /// delegated to. The command runs on a new private connection; the transaction argument is
        /// not read.
        /// </summary>
        public void DelegateParticipant(BusinessProcessTransaction transaction, long existingParticipantId, long newParticipantId, DateTime dateTime, bool isSystemCall)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildDelegateParticipantCommand(command);

                CommandBuilder.AddParameterValue(command, "bpp_end_time", dateTime);
                CommandBuilder.AddParameterValue(command, "bpp_delegated_to_id", newParticipantId);
                CommandBuilder.AddParameterValue(command, "bpp_id", existingParticipantId);

                CommandExecutor.ExecuteNonQuery(command, isSystemCall);
            }
        }

        /// <summary>
        /// Replaces the instructions of transaction.StepId on a private connection, so the change
        /// is not part of the transaction object's database transaction.
        /// </summary>
        public void UpdateStepInstructions(BusinessProcessTransaction transaction, String newInstructions, bool isSystemCall)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildUpdateStepInstructionsCommand(command);

                CommandBuilder.AddParameterValue(command, "bps_instructions", newInstructions);
                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);

                CommandExecutor.ExecuteNonQuery(command, isSystemCall);
            }
        }

        /// <summary>
        /// Sets or clears the due date of transaction.StepId on a private connection; a null
        /// newDueDate is written as DBNull.
        /// </summary>
        public void UpdateStepDueDate(BusinessProcessTransaction transaction, DateTime? newDueDate, bool isSystemCall)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildUpdateStepDueDateCommand(command);

                CommandBuilder.AddParameterValue(command, "bps_due_date", newDueDate.HasValue ? newDueDate.Value : (object)DBNull.Value);
                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);

                CommandExecutor.ExecuteNonQuery(command, isSystemCall);
            }
        }

        /// <summary>
        /// Records a link between the named activity and transaction.StepId for the instance in
        /// transaction.InternalId, enlisted in the caller's transaction, so both ids must already
        /// be set on the transaction object.
        /// </summary>
        public void LinkStepToActivity(BusinessProcessTransaction transaction, string activityName)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildLinkActivityToStepCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "bpi_activity", activityName);
                CommandBuilder.AddParameterValue(command, "bps_id", transaction.StepId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Records a link between the named activity and an event id, for example one returned by
        /// InsertBusinessProcessEvent, inside the caller's transaction.
        /// </summary>
        public void LinkEventToActivity(BusinessProcessTransaction transaction, string activityName, long eventId)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildLinkActivityToEventCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", transaction.InternalId);
                CommandBuilder.AddParameterValue(command, "bpi_activity", activityName);
                CommandBuilder.AddParameterValue(command, "bpev_id", eventId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Lists every participant of one instance; the query must return the same column layout as
        /// the step-participant query because both rows go through GetParticipantFromReader.
        /// </summary>
        public List<BusinessProcessParticipantData> GetInstanceParticipants(long instanceId, bool isSystemCall)
        {
            List<BusinessProcessParticipantData> participants = new List<BusinessProcessParticipantData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildLookupInstanceParticipantsByInstanceIdCommand(command);

                CommandBuilder.AddParameterValue(command, "bpi_id", instanceId);

                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, isSystemCall))
                {
                    while (reader.Read())
                    {
                        BusinessProcessParticipantData participantData = GetParticipantFromReader(reader);
                        participants.Add(participantData);
                    }

                    return participants;
                }
            }
        }

        /// <summary>
        /// Maps one participant row, including its trustee and optional role, from a fixed
        /// 18-column layout. Both participant queries depend on this order, so a column change in
        /// either query must be matched here.
        /// </summary>
        private static BusinessProcessParticipantData GetParticipantFromReader(DbDataReader reader)
        {
            BusinessProcessParticipantData participantData = new BusinessProcessParticipantData();
            participantData.Id = CommandReader.GetReaderInt64(reader, 0);
            participantData.StepId = CommandReader.GetReaderInt64(reader, 1);
            participantData.RoleId = CommandReader.GetReaderInt32Null(reader, 2);
            participantData.TrusteeId = CommandReader.GetReaderInt32(reader, 3);
            participantData.DelegateToId = CommandReader.GetReaderInt64Null(reader, 4);
            participantData.DelegatedFromId = CommandReader.GetReaderInt64Null(reader, 5);
            participantData.StartTime = CommandReader.GetReaderDateTime(reader, 6);
            participantData.EndTime = CommandReader.GetReaderDateTimeNull(reader, 7);
            // A null flags column becomes 0.
            participantData.Flags = CommandReader.GetReaderInt32Null(reader, 8) ?? 0;
            participantData.TrusteeData = new BusinessProcessTrusteeData() { TrusteeId = participantData.TrusteeId };
            // The SID column holds the binary form; it is turned into the string form with
            // SecurityIdentifier, and SID stays unset when the column is not a byte array, for
            // example when it is null.
            var sidAsBytes = CommandReader.GetReaderValue(reader, 9) as byte[];
            if (sidAsBytes != null)
            {
                participantData.TrusteeData.SID = new SecurityIdentifier(sidAsBytes, 0).Value;
            }

            participantData.TrusteeData.AccountName = CommandReader.GetReaderString(reader, 10);
            participantData.TrusteeData.DisplayName = CommandReader.GetReaderString(reader, 11);
            participantData.TrusteeData.Email = CommandReader.GetReaderString(reader, 12);
            participantData.TrusteeData.Flags = CommandReader.GetReaderInt64(reader, 13);

            // Role details are attached only for a role id above zero whose role columns are
            // present. Example: a role id of 0 or null, or a null column 14 from the join, gives
            // RoleData null.
            if (participantData.RoleId.HasValue && participantData.RoleId > 0)
            {
                if (!reader.IsDBNull(14))
                {
                    participantData.RoleData = new BusinessProcessRoleData();
                    participantData.RoleData.RoleId = participantData.RoleId.Value;
                    participantData.RoleData.WorkflowId = CommandReader.GetReaderInt32(reader, 14);
                    participantData.RoleData.RoleName = CommandReader.GetReaderString(reader, 15);
                    participantData.RoleData.RoleFlags = CommandReader.GetReaderInt32(reader, 16);
                    participantData.RoleData.IsActive = CommandReader.GetReaderBoolean(reader, 17);
                }
                else
                    participantData.RoleData = null;
            }
            else
                participantData.RoleData = null;

            return participantData;
        }

        /// <summary>
        /// Returns the running step-duration statistics for a reporting id, read on a private
        /// connection. Column 0 is the count and column 1 the sum, and they are passed to
        /// RunningTimeStats as sum first; with no row, both are zero.
        /// </summary>
        public RunningTimeStats GetEntityStepStats(string reportingId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildGetEntityStepStatsCommand(command);

                CommandBuilder.AddParameterValue(command, "bps_report_id", reportingId);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    if (reader.Read())
                    {
                        var count = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 0));
                        var sum = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 1));
                        return new RunningTimeStats(sum, count, reportingId);
                    }
                }

            }
            return new RunningTimeStats(0, 0, reportingId);
        }

        /// <summary>
        /// Same statistics read, enlisted in the caller's transaction, so it can run on a
        /// connection that already has an active transaction.
        /// </summary>
        public RunningTimeStats GetEntityStepStats(string reportingId, BusinessProcessTransaction transaction)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildGetEntityStepStatsCommand(command);

                CommandBuilder.AddParameterValue(command, "bps_report_id", reportingId);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    if (reader.Read())
                    {
                        var count = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 0));
                        var sum = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 1));
                        return new RunningTimeStats(sum, count, reportingId);
                    }
                }

            }
            return new RunningTimeStats(0, 0, reportingId);
        }

        /// <summary>
        /// Returns running duration statistics for a workflow, read on a private connection; column
        /// 0 is the count and column 1 the sum, and zeros are returned when no row comes back.
        /// </summary>
        public RunningTimeStats GetEntityStats(int workflowId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.BusinessProcess.BuildGetEntityStatsCommand(command);

                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    if (reader.Read())
                    {
                        var count = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 0));
                        var sum = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 1));

                        return new RunningTimeStats(sum, count, workflowId);
                    }
                }

            }
            return new RunningTimeStats(0, 0, workflowId);
        }

        /// <summary>
        /// Transaction-enlisted form of GetEntityStats with the same column mapping and zero
        /// fallback.
        /// </summary>
        public RunningTimeStats GetEntityStats(int workflowId, BusinessProcessTransaction transaction)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction.Transaction;
                CommandBuilder.BusinessProcess.BuildGetEntityStatsCommand(command);

                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                {
                    if (reader.Read())
                    {
                        var count = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 0));
                        var sum = Convert.ToDecimal(CommandReader.GetReaderValue(reader, 1));
                        return new RunningTimeStats(sum, count, workflowId);
                    }
                }

            }
            return new RunningTimeStats(0, 0, workflowId);
        }
        #endregion

        #region private members

        /// <summary>
        /// Inserts a new row in the BusinessProcessRole table.
        /// </summary>
        /// <param name="workflowId">identifier of the workflow that owns this business process</param>
        /// <param name="name">name of the Role</param>
        /// <param name="roleFlags">flag to tell us if it is a global role</param>
        /// <returns>identify value for the new Role in the table</returns>
        private static int InsertBusinessProcessRole(int workflowId, string name, int roleFlags, DbCommand command)
        {
            // The caller supplies the command and decides its connection and transaction; this
            // method only fills and runs it. It returns 0 when the bpr_id output value is null.
            int retval = 0;

            CommandBuilder.BusinessProcess.BuildInsertBusinessProcessRoleCommand(command);

            CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
            CommandBuilder.AddParameterValue(command, "bpr_name", name);
            CommandBuilder.AddParameterValue(command, "bpr_flags", roleFlags);

            DbParameter newRoleId = command.CreateParameter();
            newRoleId.DbType = DbType.Int32;
            // The id parameter's direction is taken from CommandBuilder, as in the trustee insert,
            // rather than fixed to Output.
            newRoleId.Direction = CommandBuilder.GetParameterDirectionSetting();
            CommandBuilder.SetParameterName(newRoleId, "bpr_id");
            newRoleId.Value = null;
            command.Parameters.Add(newRoleId);

            CommandExecutor.ExecuteNonQuery(command, true);
            if (newRoleId.Value != null)
            {
                retval = Convert.ToInt32(newRoleId.Value);
            }

            return retval;
        }

        private static void UpdateBusinessProcessRole(int roleId, bool isActive, int roleFlags, DbCommand command, bool isSystemCall)
        {
            // Writes the flags and active state of one role, selected by roleId, on whatever
            // connection and transaction the caller attached to the command.
            CommandBuilder.BusinessProcess.BuildUpdateBusinessProcessRole(command);

            CommandBuilder.AddParameterValue(command, "bpr_flags", roleFlags);
            CommandBuilder.AddParameterValue(command, "bpr_is_active", isActive);
            CommandBuilder.AddParameterValue(command, "bpr_id", roleId);

            CommandExecutor.ExecuteNonQuery(command, isSystemCall);
        }

        private static IEnumerable<BusinessProcessRoleData> GetAllRoles(int workflowId, DbCommand command, bool isSystemCall)
        {
            List<BusinessProcessRoleData> roles = new List<BusinessProcessRoleData>();

            // Fills the command with the role query for a workflow; every role row is then read
            // into a list before the reader is disposed, so callers may enumerate the result after
            // the command is gone.
            CommandBuilder.BusinessProcess.BuildGetAllRolesByWorkflowId(command, false);

            CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);

            using (var reader = CommandExecutor.ExecuteReader(command, isSystemCall))
            {
                while (reader.Read())
                {
                    BusinessProcessRoleData role = new BusinessProcessRoleData();
                    role.RoleId = CommandReader.GetReaderInt32(reader, 0);
                    role.WorkflowId = CommandReader.GetReaderInt32(reader, 1);
                    role.RoleName = CommandReader.GetReaderString(reader, 2);
                    role.RoleFlags = CommandReader.GetReaderInt32(reader, 3);
                    role.IsActive = CommandReader.GetReaderBoolean(reader, 4);
                    roles.Add(role);
                }
            }

            return roles;
        }

        /// <summary>
        /// Maps the nine-column instance layout shared by GetInstance and
        /// StartTransactionForInstanceUpdate. EndDate and DueDate may be null, while the average
        /// duration in column 8 is read as a required 64-bit value.
        /// </summary>
        private static BusinessProcessInstanceData ReadInstanceFromReader(DbDataReader reader)
        {
            BusinessProcessInstanceData instanceData = new BusinessProcessInstanceData()
            {
                Id = CommandReader.GetReaderInt64(reader, 0),
                InstanceName = CommandReader.GetReaderString(reader, 1),
                Status = CommandReader.GetReaderString(reader, 2),
                StartDate = CommandReader.GetReaderDateTime(reader, 3),
                EndDate = CommandReader.GetReaderDateTimeNull(reader, 4),
                WorkflowId = CommandReader.GetReaderInt32(reader, 5),
                Flags = CommandReader.GetReaderInt32(reader, 6),
                DueDate = CommandReader.GetReaderDateTimeNull(reader, 7),
                AverageDurationInMilliseconds = CommandReader.GetReaderInt64(reader, 8)
            };
            return instanceData;
        }
        #endregion
    }
}
