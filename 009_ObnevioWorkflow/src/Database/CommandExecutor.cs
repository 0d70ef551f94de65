using System.Data;
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Runs the built commands: opens the command's connection when it is closed (it stays open
    /// for the caller's using block to close) and traces the command text of calls that are not
    /// the server's own.
    /// </summary>
    public static class CommandExecutor
    {
        public static int ExecuteNonQuery(DbCommand command)
        {
            return ExecuteNonQuery(command, false);
        }

        public static int ExecuteNonQuery(DbCommand command, bool systemCall)
        {
            Prepare(command, systemCall);
            return command.ExecuteNonQuery();
        }

        public static DbDataReader ExecuteReader(DbCommand command)
        {
            return ExecuteReader(command, false);
        }

        public static DbDataReader ExecuteReader(DbCommand command, bool systemCall)
        {
            Prepare(command, systemCall);
            return command.ExecuteReader();
        }

        /// <summary>
        /// Reads inside a transaction of its own, so that the rows come from one snapshot; the
        /// transaction ends with the connection.
        /// </summary>
        public static DbDataReader ExecuteReaderTx(DbCommand command)
        {
            Prepare(command, false);
            if (command.Transaction == null)
                command.Transaction = command.Connection.BeginTransaction(IsolationLevel.RepeatableRead);
            return command.ExecuteReader();
        }

        public static object ExecuteScalar(DbCommand command)
        {
            return ExecuteScalar(command, false);
        }

        public static object ExecuteScalar(DbCommand command, bool systemCall)
        {
            Prepare(command, systemCall);
            return command.ExecuteScalar();
        }

        private static void Prepare(DbCommand command, bool systemCall)
        {
            if (command.Connection.State == ConnectionState.Closed)
                command.Connection.Open();
            if (!systemCall)
                WfLog.TraceDatabase(command.CommandText);
        }
    }
}
