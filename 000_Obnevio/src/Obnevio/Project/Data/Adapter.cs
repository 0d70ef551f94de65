using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace Obnevio.Project.Data
{
    /// <summary>
    /// Runs the statement of a data activity against its data source: a lookup (select of the
    /// table's rows that meet every criterion), a custom query, an update or an insert. Values go
    /// in as parameters; table and column names are quoted.
    /// </summary>
    public class Adapter : IDisposable
    {
        private readonly DbConnection connection;
        private DbCommand command;

        public Adapter(SourceInformation source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            connection = GetFactory(source.Provider).CreateConnection();
            connection.ConnectionString = source.ConnectionString;
        }

        /// <summary>The text of the prepared statement.</summary>
        public string QueryString
        {
            get { return command == null ? null : command.CommandText; }
        }

        /// <summary>Prepares a lookup of the table's rows, or the custom query when the criteria have one.</summary>
        public void InitializeCommand(Criteria criteria)
        {
            NewCommand(criteria);
            if (criteria.HasCustomQuery)
            {
                command.CommandText = criteria.CustomCriteriaQuery;
                foreach (InputParameter parameter in criteria.CustomCriteriaParameters)
                    AddParameter(parameter.Name, parameter.Value);
                return;
            }
            StringBuilder sql = new StringBuilder("SELECT * FROM ").Append(TableName(criteria.Table));
            AppendWhere(sql, criteria);
            command.CommandText = sql.ToString();
        }

        /// <summary>Prepares an update that sets the columns of <paramref name="updateColumns"/> in the rows that meet the criteria.</summary>
        public void InitializeUpdateCommand(Criteria criteria, Criteria updateColumns)
        {
            NewCommand(criteria);
            StringBuilder sql = new StringBuilder("UPDATE ").Append(TableName(criteria.Table ?? updateColumns.Table));
            string separator = " SET ";
            foreach (Criterion column in updateColumns)
            {
                sql.Append(separator).Append(Quote(column.Column.Name)).Append(" = ").Append(AddParameter(null, column.Value));
                separator = ", ";
            }
            AppendWhere(sql, criteria);
            command.CommandText = sql.ToString();
        }

        /// <summary>
        /// Prepares an insert of one row with the activated columns; when the identity token is
        /// asked for, the statement returns the generated identity as the column Identity.
        /// </summary>
        public void InitializeInsertCommand(Criteria criteria)
        {
            NewCommand(criteria);
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (Criterion criterion in criteria)
            {
                if (!criterion.HasFlag(CriterionFlags.Activate))
                    continue;
                string separator = columns.Length == 0 ? string.Empty : ", ";
                columns.Append(separator).Append(Quote(criterion.Column.Name));
                values.Append(separator).Append(AddParameter(null, criterion.Value));
            }
            StringBuilder sql = new StringBuilder("INSERT INTO ").Append(TableName(criteria.Table));
            if (columns.Length == 0)
                sql.Append(" DEFAULT VALUES");
            else
                sql.Append(" (").Append(columns).Append(") VALUES (").Append(values).Append(')');
            if (criteria.IsCreateIdentityTokenEnabled)
                sql.Append(" RETURNING lastval() AS \"Identity\"");
            command.CommandText = sql.ToString();
        }

        /// <summary>Runs the prepared statement (opening the connection) and returns its results.</summary>
        public IDataReader ExecuteResults()
        {
            if (command == null)
                throw new InvalidOperationException("No command has been initialized.");
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return command.ExecuteReader();
        }

        public void Dispose()
        {
            if (command != null)
                command.Dispose();
            connection.Dispose();
        }

        private static DbProviderFactory GetFactory(string provider)
        {
            // The workflow's own provider needs no registration in the configuration.
            if (string.IsNullOrEmpty(provider) || string.Equals(provider, "Npgsql", StringComparison.OrdinalIgnoreCase))
                return NpgsqlFactory.Instance;
            return DbProviderFactories.GetFactory(provider);
        }

        private void NewCommand(Criteria criteria)
        {
            if (command != null)
                command.Dispose();
            command = connection.CreateCommand();
            if (criteria.Timeout > 0)
                command.CommandTimeout = criteria.Timeout;
        }

        private void AppendWhere(StringBuilder sql, Criteria criteria)
        {
            string separator = " WHERE ";
            foreach (Criterion criterion in criteria)
            {
                sql.Append(separator).Append(Quote(criterion.Column.Name));
                if (criterion.Value == null)
                    sql.Append(" IS NULL");
                else
                    sql.Append(" = ").Append(AddParameter(null, criterion.Value));
                separator = " AND ";
            }
        }

        /// <summary>
        /// Adds a text parameter (a null value is a database null) and returns its place holder.
        /// PostgreSQL is left to give the parameter the type its place asks for.
        /// </summary>
        private string AddParameter(string name, string value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name ?? "p" + command.Parameters.Count;
            parameter.Value = (object)value ?? DBNull.Value;
            NpgsqlParameter npgsqlParameter = parameter as NpgsqlParameter;
            if (npgsqlParameter != null)
                npgsqlParameter.NpgsqlDbType = NpgsqlDbType.Unknown;
            command.Parameters.Add(parameter);
            return "@" + parameter.ParameterName;
        }

        private static string TableName(Table table)
        {
            if (table == null || string.IsNullOrEmpty(table.Name))
                throw new InvalidOperationException("The criteria name no table.");
            return Quote(table.Name);
        }

        /// <summary>Quotes each part of a (schema-qualified) name that is not quoted already.</summary>
        private static string Quote(string name)
        {
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!parts[i].StartsWith("\"", StringComparison.Ordinal))
                    parts[i] = "\"" + parts[i].Replace("\"", "\"\"") + "\"";
            }
            return string.Join(".", parts);
        }
    }
}
