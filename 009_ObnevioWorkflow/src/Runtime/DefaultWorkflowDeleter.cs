using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using static Obnevio.Workflow.Database.CommandBuilder;
using Obnevio.Workflow.Task;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// This class deletes workflows from the DB.
    /// It can be inherited and some methods can be overridden so it can be
    /// reused logic in other objects that require to delete workflows.
    /// </summary>
    internal class DefaultWorkflowDeleter : DbHelper
    {
        /// <summary>
        /// Constructor that that accepts the delete context.
        /// </summary>
        /// <param name="context">The context necessary for deletion.</param>
        internal DefaultWorkflowDeleter(WorkflowDeletionContext context)
        {
            this.Context = context;
        }

        #region Properties

        /// <summary>
        /// The deletion context.
        /// </summary>
        public WorkflowDeletionContext Context
        { get; protected set; }

        /// <summary>
        /// The profile XML for the business process, if the workflow is a business process.
        /// </summary>
        public string ProfileXml
        { get; set; }

        /// <summary>
        /// The Id of the Obnevio process, if the workflow is a business process.
        /// </summary>
        public int ProcessId
        { get; set; }

        /// <summary>
        /// Return true if the workflow is a business process.
        /// </summary>
        private bool IsBusinessProcess
        {
            get
            {
                return this.ProcessId > 0;
            }
        }
        #endregion

        #region public

        /// <summary>
        /// Called before the deletion.
        /// This method may be overriden to add more steps with the context of the database.
        /// </summary>
        public virtual void Initialize()
        {
            // A ProcessId above zero marks the workflow as a business process; the profile XML is
            // read only in that case.
            this.ProcessId = (int)Context.Options.GetWorkflowOption(this.Context.WorkflowId, Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.BusinessProcessId, true);
            if (this.IsBusinessProcess)
            {
                this.ProfileXml = (string)Context.Options.GetWorkflowOption(this.Context.WorkflowId, Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.BusinessProcessProfile, true);
            }
            // The connection and transaction are stored on the shared context so every command
            // made by CreateCommand, and any override, joins the same transaction.
            Context.Connection = CreateSqlConnection();
            Context.Connection.Open();
            // Initialize must run before Execute; Execute commits or rolls back this transaction
            // but does not close the connection.
            Context.Transaction = Context.Connection.BeginTransaction();
        }

        /// <summary>
        /// Executes the deletion.
        /// </summary>
        public virtual void Execute()
        {
            try
            {
                if (Context.WorkflowVersion != null)
                {
                    DeleteWorkflowVersion();
                }
                else
                {
                    DeleteWorkflow();
                }
                // Commit happens only after the checks, the deletes and the After hooks have all
                // succeeded, so any exception from them undoes every database change.
                Context.Transaction.Commit();
            }
            catch
            {
                try
                {
                    // A failing Rollback is logged with the workflow details and swallowed, so the
                    // throw below still rethrows the original deletion error rather than the
                    // rollback error.
                    Context.Transaction.Rollback();
                }
                catch (Exception e)
                {
                    e.Data[LfDataConstants.WorkflowId] = Context.WorkflowId;
                    e.Data[LfDataConstants.WorkflowName] = Context.WorkflowName;
                    // -1 is recorded when a whole workflow, not one version, was being deleted.
                    e.Data[LfDataConstants.WorkflowVersion] = Context.WorkflowVersion ?? -1;
                    WfLog.TraceDatabase(e.ToString());
                }
                throw;
            }
        }

        #endregion

        #region protected

        /// <summary>
        /// Checks if the workflow can be deleted.
        /// </summary>
        protected virtual void CheckIfWorkflowCanBeDeleted()
        {
            if (CheckDBForRunningInstancesById())
            {
                ThrowRunningInstanceError();
            }
            if (this.IsBusinessProcess && this.Context.VersionInfo != null && this.Context.WorkflowVersion != null)
            {
                // The newest version of a business process is refused, because the linked process
                // in the repository still points at it.
                if (this.Context.VersionInfo.MaxVersion == this.Context.WorkflowVersion.Value)
                {
                    ThrowMaxVersionError();
                }
            }
        }

        /// <summary>
        /// Checks if the version of the workflow can be deleted.
        /// </summary>
        protected virtual void CheckIfVersionCanBeDeleted()
        {
            if (CheckDBForRunningInstancesByIdAndVersion())
            {
                ThrowRunningInstanceError();
            }
            // VersionInfo may be filled in by the caller; it is queried only when absent, and
            // inside the same transaction so the count matches what the delete will see.
            if (this.Context.VersionInfo == null)
            {
                Context.VersionInfo = GetVersionInfo();
            }
            // A workflow must keep at least one version; deleting the only one is refused. A count
            // of zero (no rows) passes this check.
            if (this.Context.VersionInfo.NumberOfVersions == 1)
            {
                ThrowLastVersionError();
            }
            // The newest version of a business process is refused, because the linked process
            // in the repository still points at it.
            if (this.IsBusinessProcess && this.Context.VersionInfo.MaxVersion == this.Context.WorkflowVersion.Value)
            {
                ThrowMaxVersionError();
            }
        }

        /// <summary>
        /// Called after the version of the workflow is deleted from the DB.
        /// </summary>
        protected virtual void AfterWorkflowVersionDeleted()
        {
        }

        /// <summary>
        /// Called after the workflow is deleted from the DB.
        /// </summary>
        protected virtual void AfterWorkflowDeleted()
        {
        }

        /// <summary>
        /// Deletes the workflow.
        /// </summary>
        protected void DeleteWorkflow()
        {
            CheckIfWorkflowCanBeDeleted();

            DeleteWorkflowFromDatabase();

            if (this.IsBusinessProcess)
            {
                // This runs inside the open transaction, but the repository update is a separate
                // connection, so a later rollback does not undo it.
                MarkObnevioProcessAsRemoved();
            }

            // The cache of the workflow is not valid, remove from cache.
            AfterWorkflowDeleted();
        }

        /// <summary>
        /// Deletes the version of the workflow.
        /// </summary>
        protected void DeleteWorkflowVersion()
        {
            CheckIfVersionCanBeDeleted();

            DeleteWorkflowVersionFromDatabase();

            // The cache of the version workflow is not valid, remove it.
            AfterWorkflowVersionDeleted();
        }

        /// <summary>
        /// Gets the version information.
        /// </summary>
        /// <returns></returns>
        protected WorkflowVersionInfo GetVersionInfo()
        {
            int numberOfVersions = 0;
            int topVersion = 0;
            using (var command = CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetWorkflowVersionsCommand(command);
                CommandBuilder.AddParameterValue(command, Constants.Columns.WorkflowId, this.Context.WorkflowId);
                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    // Versions need not be contiguous, so the count and the maximum are taken
                    // separately; versions 1, 3 and 7 give NumberOfVersions 3 and MaxVersion 7.
                    // With no rows both stay 0.
                    while (reader.Read())
                    {
                        int version = CommandReader.GetReaderInt32(reader, 0);
                        numberOfVersions++;
                        if (version > topVersion)
                        {
                            topVersion = version;
                        }
                    }
                }
            }
            return new WorkflowVersionInfo() { MaxVersion = topVersion, NumberOfVersions = numberOfVersions };
        }

        /// <summary>
        /// Queries the DB and checks if there are running instances.
        /// </summary>
        /// <returns>True if there are running instances in the DB.</returns>
        protected bool CheckDBForRunningInstancesByIdAndVersion()
        {
            using (var command = CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetCountRunningInstancesCommand(command);
                CommandBuilder.AddParameterValue(command, Constants.Columns.WorkflowId, this.Context.WorkflowId);
                CommandBuilder.AddParameterValue(command, Constants.Columns.Version, this.Context.WorkflowVersion.Value);
                object countCount = CommandExecutor.ExecuteScalar(command);
                // The count query may yield no row (null) or a SQL NULL (DBNull); both mean no
                // running instances.
                if (countCount is DBNull || countCount == null)
                {
                    return false;
                }
                return Convert.ToInt32(countCount) > 0;
            }
        }

        /// <summary>
        /// Queries the DB and checks if there are running instances.
        /// </summary>
        /// <returns>True if there are running instances in the DB.</returns>
        protected bool CheckDBForRunningInstancesById()
        {
            using (var command = CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildGetDoesWorkflowHaveRunningInstancesQuery(command);
                CommandBuilder.AddParameterValue(command, Constants.Columns.WorkflowId, this.Context.WorkflowId);
                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    // Any returned row means at least one running instance, so only the first Read
                    // result matters.
                    return reader.Read();
                }
            }
        }

        /// <summary>
        /// Throws a running instance error.
        /// </summary>
        protected virtual void ThrowRunningInstanceError()
        {
            var exception = WER.NewInvalidOperationException(NativeError.SystemError_DBDeleteHasRunningInstance, this.Context.WorkflowName);
            exception.Data[LfDataConstants.WorkflowName] = this.Context.WorkflowName;
            exception.Data[LfDataConstants.WorkflowId] = this.Context.WorkflowId;
            if (this.Context.WorkflowVersion != null)
            {
                exception.Data[LfDataConstants.WorkflowVersion] = this.Context.WorkflowVersion;
            }
            WER.SetFaultCode(exception, Obnevio.Workflow.FaultCode.Sender);
            throw exception;
        }

        /// <summary>
        /// Throw last version error.
        /// </summary>
        protected virtual void ThrowLastVersionError()
        {
            // ThrowLastVersionError and ThrowMaxVersionError throw only when WorkflowVersion is
            // set; with a null version they return and the deletion goes on.
            if (this.Context.WorkflowVersion != null)
            {
                var exception = WER.NewInvalidOperationException(NativeError.SystemError_UnableToDeleteLastVersion, this.Context.WorkflowName, this.Context.WorkflowVersion.Value);
                exception.Data[LfDataConstants.WorkflowName] = this.Context.WorkflowName;
                exception.Data[LfDataConstants.WorkflowId] = this.Context.WorkflowId;
                exception.Data[LfDataConstants.WorkflowVersion] = this.Context.WorkflowVersion;
                WER.SetFaultCode(exception, Obnevio.Workflow.FaultCode.Sender);
                throw exception;
            }
        }

        /// <summary>
        /// Throws an error informing that the latest version of a business process cannot be deleted.
        /// </summary>
        protected virtual void ThrowMaxVersionError()
        {
            if (this.Context.WorkflowVersion != null)
            {
                var exception = WER.NewInvalidOperationException(NativeError.SystemError_UnableToDeleteMaxVersion, this.Context.WorkflowName, this.Context.WorkflowVersion.Value);
                exception.Data[LfDataConstants.WorkflowName] = this.Context.WorkflowName;
                exception.Data[LfDataConstants.WorkflowId] = this.Context.WorkflowId;
                exception.Data[LfDataConstants.WorkflowVersion] = this.Context.WorkflowVersion;
                WER.SetFaultCode(exception, Obnevio.Workflow.FaultCode.Sender);
                throw exception;
            }
        }

        /// <summary>
        /// Create a command that is associated to the connection.
        /// </summary>
        /// <returns>Database command</returns>
        protected DbCommand CreateCommand()
        {
            // Commands from the connection are not enlisted automatically; setting Transaction is
            // required, or the provider rejects them while the transaction is open.
            DbCommand command = Context.Connection.CreateCommand();
            command.Transaction = Context.Transaction;
            return command;
        }
        #endregion

        #region private

        /// <summary>
        /// Deletes the workflow version from the DB.
        /// </summary>
        private void DeleteWorkflowVersionFromDatabase()
        {
            using (var _command = CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildDeleteWorkflowVersionCommand(_command);
                CommandBuilder.AddParameterValue(_command, Constants.Columns.WorkflowId, this.Context.WorkflowId);
                CommandBuilder.AddParameterValue(_command, Constants.Columns.Version, this.Context.WorkflowVersion);

                CommandExecutor.ExecuteNonQuery(_command);
            }
        }

        /// <summary>
        /// Marks the Obnevio business process as deleted.
        /// </summary>
        private void MarkObnevioProcessAsRemoved()
        {
            // Without a profile there is no way to reach the repository, and the process is left
            // untouched.
            if (IsBusinessProcess && !string.IsNullOrEmpty(this.ProfileXml))
            {
                // Attempt to mark any business process that existed made with this workflow as remvoed.
                try
                {
                    var profile = new Obnevio.Connection.ConnectionProfile();
                    profile.FromXML(this.ProfileXml);

                    // Get the connection information.
                    var info = profile.ToConnectionInfo();
                    // A fresh instance id gives this temporary connection its own identity, apart
                    // from any other connection of the server.
                    info.SetInstanceId(Guid.NewGuid().ToString());

                    using (var connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(info))
                    {
                        // Don't add a session here. The Connection is private and 
                        // is only used temporarily to find the business process and remove it.
                        // Adding a session without terminating it will cause it to linger
                        // for several days before it is purged.
                        connection.TerminateOnClose = true;
                        using (var t = connection.Repository.GetBusinessProcessDatabase())
                        {

                            var process = t.LookupProcessByID(this.ProcessId);

                            string currentService = string.Format("WF:{0}", ServerApplication.Instance.ServiceName);
                            // Only a process created by this server instance is retired; one owned
                            // by another workflow or forms server is reported instead of changed.
                            if (process.Source.Equals(currentService))
                            {
                                // Both flags are set before the single Update call, so the process
                                // is saved disabled and removed together.
                                process.IsDisabled = true;
                                process.IsRemoved = true;
                                process.Update();
                            }
                            else
                            {
                                string pretty = process.Source;
                                // The source is shown in a friendlier form; "WF:Main" becomes
                                // "Workflow Server Main" and "Forms:Main" becomes "Forms Server
                                // Main", other values are shown as they are.
                                if (!string.IsNullOrWhiteSpace(pretty))
                                {
                                    bool hasWfPrefix = pretty.StartsWith("WF:", StringComparison.OrdinalIgnoreCase);
                                    bool hasFormsPrefix = pretty.StartsWith("Forms:", StringComparison.OrdinalIgnoreCase);
                                    if (hasWfPrefix)
                                    {
                                        pretty = string.Format("Workflow Server {0}", pretty.Substring(3));
                                    }
                                    else if (hasFormsPrefix)
                                    {
                                        pretty = string.Format("Forms Server {0}", pretty.Substring(6));
                                    }
                                }
                                throw WER.NewInvalidOperationException(NativeError.WorkflowDeleted_BusinessProcessFound, process.Name, info.Repository, pretty);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Every failure here, including the foreign-source error above, is logged and
                    // swallowed, so the database deletion still commits.
                    exc.Data[LfDataConstants.ProcessId] = this.ProcessId;
                    exc.Data["Workflow"] = this.Context.WorkflowName;
                    WfLog.HandleException(exc);
                }
            }
        }

        /// <summary>
        /// Deletes the workflow from the DB.
        /// </summary>
        private void DeleteWorkflowFromDatabase()
        {
            int workflowId = this.Context.WorkflowId;

            // Delete the code
            using (var command = CreateCommand())
            {
                // The code is removed before the workflow row is set inactive; both run in the
                // shared transaction, so either both take effect or neither does.
                CommandBuilder.PublishedWorkflows.BuildDeleteCodeCommand(command);
                CommandBuilder.AddParameterValue(command, Constants.Columns.WorkflowId, workflowId);
                CommandExecutor.ExecuteNonQuery(command);
            }

            // Set the workflow row to inactive
            using (var command = CreateCommand())
            {
                CommandBuilder.PublishedWorkflows.BuildDeleteWorkflowCommand(command);
                CommandBuilder.AddParameterValue(command, Constants.Columns.WorkflowId, workflowId);
                CommandExecutor.ExecuteNonQuery(command);
            }

            // Get the starting rules to delete.

            var rules = new List<Tuple<string, int, WorkflowStartType>>();
            using (var command = CreateCommand())
            {
                CommandBuilder.StartingRules.BuildGetWorkflowsStartingRulesCommand(command, false, false);
                CommandBuilder.AddParameterValue(command, Constants.Columns.WorkflowId, workflowId);
                using (var reader = CommandExecutor.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        string ruleName = CommandReader.GetReaderString(reader, reader.GetOrdinal(Constants.Columns.RuleName));
                        int ruleId = CommandReader.GetReaderInt32(reader, reader.GetOrdinal(Constants.Columns.RuleId));
                        WorkflowStartType ruleType = (WorkflowStartType)CommandReader.GetReaderByte(reader, reader.GetOrdinal(Constants.Columns.RuleType));
                        rules.Add(new Tuple<string, int, WorkflowStartType>(ruleName, ruleId, ruleType));
                    }
                }
            }

            var userName = this.Context.OperationContext.UserName;
            foreach (var rule in rules)
            {
                // Auditing needs a user name; with none the rules are still deleted, just without
                // audit entries.
                if (!string.IsNullOrEmpty(userName))
                {
                    AuditObjectType auditType = WorkflowStartingRuleInfo.GetAuditType(rule.Item3);
                    // The audit entry is written in the deletion transaction, so it is rolled back
                    // if the deletion fails.
                    AuditHelper.AuditEvent(userName, AuditEventType.Delete, rule.Item2, rule.Item1, auditType, -1, this.Context.Transaction);
                }
                if (rule.Item3 == WorkflowStartType.ScheduledTask)
                {
                    // The schedule removal is called with no transaction, so it is not rolled back
                    // with the rest of the deletion.
                    ScheduledTaskHelper.DeleteScheduleSafe(rule.Item2, workflowId);
                }
            }

            // Delete starting rules.
            using (var command = CreateCommand())
            {
                CommandBuilder.StartingRules.BuildDeleteStaringRuleByWorkflowIdCommand(command);
                // The workflow id is passed under the ActionId column, which is the key this
                // delete uses.
                CommandBuilder.AddParameterValue(command, Constants.Columns.ActionId, workflowId);
                CommandExecutor.ExecuteNonQuery(command);
            }
        }

        #endregion

        /// <summary>
        /// This class contains information about the process versions.
        /// </summary>
        internal class WorkflowVersionInfo
        {
            /// <summary>
            /// The number of versions the process has.
            /// </summary>
            public int NumberOfVersions
            { get; set; }

            /// <summary>
            /// The top version the process has.
            /// </summary>
            public int MaxVersion
            { get; set; }
        }
    }
}
