/*
 * Wraps a DbTransaction and the DbConnection it runs on as an IDbTransaction. It also carries
 * business process context: instance data, step id, accessor and internal id, plus a local
 * timestamp taken at construction. Commit and Rollback go to the wrapped Transaction only when it
 * is set, and after a Rollback any Commit does nothing. Dispose releases the transaction first,
 * then the connection, and clears both, so a second Dispose has no effect.
 */
using System;
using System.Data;
using System.Data.Common;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// records a transaction performed on a business process instance via the proxy.
    /// </summary>
    public class BusinessProcessTransaction : IDbTransaction
    {
        public BusinessProcessTransaction()
        {
            // Local time is captured once here; TimeStampUTC converts it again on every read
            // instead of storing a second value.
            TimeStamp = DateTime.Now;
        }

        public BusinessProcessInstanceData InstanceData
        {
            get;
            set;
        }

        public long StepId
        {
            get;
            set;
        }

        public IBusinessProcessDBAccessor Accessor { get; set; }

        public DbConnection Connection
        {
            get;
            set;
        }

        public long InternalId { get; set; }

        public DateTime TimeStamp { get; set; }

        public DateTime TimeStampUTC
        {
            get
            {
                return TimeStamp.ToUniversalTime();
            }
        }

        IDbConnection IDbTransaction.Connection
        {
            get
            {
                return Connection;
            }
        }

        public System.Data.IsolationLevel IsolationLevel
        {
            // Requires Transaction to be set. After Dispose has cleared it, reading this throws a
            // NullReferenceException.
            get { return Transaction.IsolationLevel; }
        }

        public System.Data.Common.DbTransaction Transaction { get; set; }

        public void Dispose()
        {
            // The transaction is disposed and nulled before the connection it belongs to.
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
        /// Set only by Rollback and never reset, so a rolled-back wrapper can no longer commit.
        /// </summary>
        private bool alreadyRolledBack = false;

        public void Commit()
        {
            // After a rollback, Commit silently returns instead of calling Commit on the already
            // rolled-back transaction.
            if (Transaction != null && !alreadyRolledBack)
            {
                Transaction.Commit();
            }
        }

        public void Rollback()
        {
            if (Transaction != null)
            {
                Transaction.Rollback();
                alreadyRolledBack = true;
            }
        }
    }
}
