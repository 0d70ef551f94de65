using System;
using System.Configuration;
using System.Data.Common;
using Npgsql;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Base of the workflow database helpers: makes connections to the workflow database
    /// (PostgreSQL). The connection string is the setting "ObnevioWorkflow" of the program's
    /// connectionStrings, else the environment variable OBNEVIO_WORKFLOW_DB, else the local
    /// cluster that the README starts.
    /// </summary>
    public class DbHelper : IDisposable
    {
        public const string DefaultConnectionString = "Host=127.0.0.1;Port=5439;Database=obnevio_workflow;Username=obnevio";

        private static string connectionString;

        public DbHelper()
        {
        }

        public DbHelper(bool forSystemCalls)
        {
            this.ForSystemCalls = forSystemCalls;
        }

        /// <summary>
        /// A helper on the database of that connection string name of the configuration; the
        /// workflow database when the configuration has no such name (the tracking tables live there).
        /// </summary>
        public DbHelper(string databaseName)
        {
            this.databaseName = databaseName;
        }

        private readonly string databaseName;

        /// <summary>
        /// True when this helper's commands are the server's own rather than a user's request.
        /// </summary>
        public bool ForSystemCalls { get; private set; }

        public static string ConnectionString
        {
            get
            {
                if (connectionString == null)
                {
                    ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["ObnevioWorkflow"];
                    connectionString = setting != null ? setting.ConnectionString
                        : Environment.GetEnvironmentVariable("OBNEVIO_WORKFLOW_DB") ?? DefaultConnectionString;
                }
                return connectionString;
            }
            set { connectionString = value; }
        }

        /// <summary>
        /// The connection string without its password, for showing to a user.
        /// </summary>
        public static string ConnectionStringWithoutCred
        {
            get
            {
                NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder(ConnectionString);
                builder.Remove("Password");
                return builder.ConnectionString;
            }
        }

        /// <summary>
        /// A new, closed connection; CommandExecutor opens it when a command first runs on it.
        /// </summary>
        public DbConnection CreateSqlConnection()
        {
            ConnectionStringSettings named = databaseName == null ? null : ConfigurationManager.ConnectionStrings[databaseName];
            return new NpgsqlConnection(named != null ? named.ConnectionString : ConnectionString);
        }

        /// <summary>
        /// The tracking (search) tables live in the same database.
        /// </summary>
        public DbConnection CreateSearchSqlConnection()
        {
            return CreateSqlConnection();
        }

        /// <summary>
        /// Opens and closes one connection. A failure is logged and gives false, or is thrown when
        /// throwOnError is set.
        /// </summary>
        public static bool TestDbConnection(bool throwOnError)
        {
            try
            {
                using (DbConnection connection = new NpgsqlConnection(ConnectionString))
                {
                    connection.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (throwOnError)
                    throw;
                WfLog.HandleException(ex, WorkflowLogLevel.Database);
                return false;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
