/*
 * Reads a data source's schema and runs test queries against it. Each public method builds a
 * Criteria, either raw SQL through Query or criteria XML, and passes it to Run. Run opens an
 * Adapter on the stored SourceInformation, executes the command and gives the reader to a callback
 * that builds the result. The reader and adapter are disposed as soon as the callback returns, so
 * every callback copies what it needs into lists first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Obnevio.Project.Data;
using Obnevio.Serialization;
using Obnevio.Workflow.Objects.Data;

namespace Obnevio.Workflow.Objects
{
    /// <summary>A data source of the workflow server as the designer reaches it: its tables, their columns and test queries.</summary>
    public class DataSource
    {
        private readonly SourceInformation source;

        public DataSource(string name, SourceInformation source)
        {
            this.Name = name;
            this.source = source;
        }

        public string Name { get; private set; }

        /// <summary>How the server reaches the source.</summary>
        public SourceInformation Source
        {
            get { return source; }
        }

        /// <summary>The source's tables (schema-qualified), with whether a column of each takes generated identities.</summary>
        public IEnumerable<DataSourceTable> GetTables()
        {
            // The third column is true when any column of the table is an identity column or
            // defaults to a nextval( sequence call; the pg_catalog and information_schema schemas
            // are left out.
            string sql = "SELECT t.table_schema, t.table_name, EXISTS (SELECT 1 FROM information_schema.columns c WHERE c.table_schema = t.table_schema"
                + " AND c.table_name = t.table_name AND (c.is_identity = 'YES' OR c.column_default LIKE 'nextval(%')) FROM information_schema.tables t"
                + " WHERE t.table_schema NOT IN ('pg_catalog', 'information_schema')";
            return Run(Query(sql), reader =>
            {
                List<DataSourceTable> tables = new List<DataSourceTable>();
                while (reader.Read())
                    tables.Add(new DataSourceTable(reader.GetString(0) + "." + reader.GetString(1), reader.GetBoolean(2)));
                return tables;
            });
        }

        /// <summary>The table's columns as a query of it gives them (no row is read).</summary>
        public IEnumerable<DataSourceColumn> GetTableColumns(DataSourceTable table)
        {
            // Each dot-separated part is quoted and any double quote inside it doubled, so
            // sales.my"t becomes "sales"."my""t".
            string name = string.Join(".", Array.ConvertAll(table.Name.Split('.'), part => "\"" + part.Replace("\"", "\"\"") + "\""));
            // LIMIT 0 returns no rows, so only the reader's schema table is used.
            return Run(Query("SELECT * FROM " + name + " LIMIT 0"), reader =>
            {
                List<DataSourceColumn> columns = new List<DataSourceColumn>();
                foreach (DataRow row in reader.GetSchemaTable().Rows)
                    columns.Add(new DataSourceColumn((string)row["ColumnName"], (Type)row["DataType"], true.Equals(row["IsReadOnly"]) || true.Equals(row["IsAutoIncrement"])));
                return columns;
            });
        }

        /// <summary>Runs the query of the criteria (their XML) and gives its columns and the rows it returned or changed.</summary>
        public DataSourceQueryResult QueryDataSource(string criteriaXml)
        {
            Criteria criteria = new Criteria();
            criteria.LoadXml(criteriaXml, Criteria.XmlElementName);
            return Run(criteria, reader =>
            {
                DataSourceQueryResult result = new DataSourceQueryResult();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    result.ColumnNames.Add(reader.GetName(i));
                    result.ColumnTypeNames.Add(reader.GetFieldType(i).AssemblyQualifiedName);
                }
                while (reader.Read())
                    result.AffectedRows++;
                // A statement returning no columns, such as an UPDATE changing 3 rows, has no rows
                // to count, so RecordsAffected (3) replaces the row count.
                if (reader.FieldCount == 0)
                    result.AffectedRows = reader.RecordsAffected;
                return result;
            });
        }

        private static Criteria Query(string sql)
        {
            return new Criteria { CustomCriteriaQuery = sql, HasCustomQuery = true };
        }

        private T Run<T>(Criteria criteria, Func<IDataReader, T> read)
        {
            using (Adapter adapter = new Adapter(source))
            {
                adapter.InitializeCommand(criteria);
                using (IDataReader reader = adapter.ExecuteResults())
                    return read(reader);
            }
        }
    }
}
