/*
 * Holds the inputs and shared resources for deleting one workflow, or one version of it. It keeps
 * the id and version given at construction, plus a database connection and transaction that the
 * caller assigns and that Commit, Rollback and Dispose act on. CreateDeleter loads the options,
 * display name and root proxy type for the id, then builds and initializes a
 * DefaultWorkflowDeleter that receives this context. Dispose releases the transaction before the
 * connection.
 */
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using System;
using System.Data.Common;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Context object for tracking workflow deletion.
    /// </summary>
    public class WorkflowDeletionContext : IDisposable
    {
        public WorkflowDeletionContext(int workflowId, int? workflowVerion)
        {
            WorkflowId = workflowId;
            // A null version is stored as given; the setters are protected, so outside code cannot
            // change the id, version or name afterwards.
            WorkflowVersion = workflowVerion;
        }

        /// <summary>
        /// Workflow name
        /// </summary>
        public string WorkflowName
        {
            get; protected set;
        }

        /// <summary>
        /// Workflow id
        /// </summary>
        public int WorkflowId
        {
            get; protected set;
        }

        /// <summary>
        /// Workflow version
        /// </summary>
        public int? WorkflowVersion
        {
            get; protected set;
        }

        internal DefaultWorkflowDeleter.WorkflowVersionInfo VersionInfo
        {
            get; set;
        }

        /// <summary>
        /// BPS Database connection
        /// </summary>
        public DbConnection Connection
        {
            get; set;
        }

        /// <summary>
        /// BPS Database transaction
        /// </summary>
        public DbTransaction Transaction
        {
            get; set;
        }

        public WcfOperationContext OperationContext
        {
            get; set;
        }

        public OptionsSystem Options
        {
            get; set;
        }

        public string WorkflowType
        {
            get; set;
        }

        #region IDisposable pattern
        /// <summary>
        /// Disposes the connection/transaction.
        /// </summary>
        public void Dispose()
        {
            // The transaction is disposed before its connection, and each reference is nulled, so
            // a second Dispose does nothing.
            if (Transaction != null)
            {
                Transaction.Dispose();
                Transaction = null;
            }
            if (Connection != null)
            {
                Connection.Dispose();
                Connection = null;
            }
        }

        /// <summary>
        /// Commit the associated transaction.
        /// </summary>
        public void Commit()
        {
            // Does nothing when no transaction was assigned; Rollback behaves the same way.
            if (Transaction != null)
            {
                Transaction.Commit();
            }
        }

        /// <summary>
        /// Rollback the associated transaction.
        /// </summary>
        public void Rollback()
        {
            if (Transaction != null)
            {
                Transaction.Rollback();
            }
        }

        #endregion

        internal DefaultWorkflowDeleter CreateDeleter()
        {
            // Fills Options, WorkflowName and WorkflowType as side effects, overwriting any values
            // set before the call.
            Options = ServerApplication.GetOptions();
            WorkflowName = ServerApplication.Instance.GetWorkflowDisplayName(WorkflowId);
            WorkflowType = (string)Options.GetWorkflowOption(WorkflowId, WorkflowServerOptionType.WorkflowRootProxyType, true);
            DefaultWorkflowDeleter deleter = null;
            // Only the prefix is compared, so any type name beginning with this string is
            // accepted; other types are logged as an exception without raising an event, and the
            // same deleter type is built anyway.
            if (WorkflowType.StartsWith("Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy"))
            {
                deleter = new DefaultWorkflowDeleter(this);
            }
            else
            {
                Exception rare = WER.NewMiteNixException(588, WorkflowType);
                rare.Data["Details"] = "Unknown workflow type";
                rare.Data["Type"] = WorkflowType;
                WfLog.HandleExceptionNoEvent(rare);
                deleter = new DefaultWorkflowDeleter(this);
            }
            // Initialize runs before the deleter is returned, so the caller receives a deleter
            // that is ready for use.
            deleter.Initialize();
            return deleter;
        }
    }
}
