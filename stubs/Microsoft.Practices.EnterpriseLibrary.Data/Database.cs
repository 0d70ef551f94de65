// Stands in for Microsoft.Practices.EnterpriseLibrary.Data (the Enterprise Library data block): a database
// named by a connection string of the configuration, whose connections come from the ADO.NET provider that
// the connection string names (providerName, registered under system.data/DbProviderFactories).
using System.Configuration;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly DbProviderFactory factory;

        public Database(string connectionString, DbProviderFactory factory)
        {
            this.ConnectionString = connectionString;
            this.factory = factory;
        }

        public string ConnectionString { get; private set; }

        /// <summary>A new, closed connection to the database.</summary>
        public DbConnection CreateConnection()
        {
            DbConnection connection = this.factory.CreateConnection();
            connection.ConnectionString = this.ConnectionString;
            return connection;
        }
    }

    public static class DatabaseFactory
    {
        /// <summary>The database of the named connection string of the configuration.</summary>
        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ConfigurationErrorsException(string.Format("The connection string '{0}' is not in the configuration.", name));
            }
            return new Database(settings.ConnectionString, DbProviderFactories.GetFactory(settings.ProviderName));
        }
    }
}
