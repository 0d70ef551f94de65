using System;
using System.Data;
using Npgsql;
using Obnevio.Project.Data;
using Obnevio.Workflow.Database;
using Xunit;

namespace Obnevio.Workflow.Tests.Data
{
    // The data activities' statements, as the in-process data executor prepares and runs them,
    // against the local PostgreSQL cluster that .ci/run starts.
    public class DataAdapterTests : IDisposable
    {
        private readonly string table = "data_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly SourceInformation source = new SourceInformation { Provider = "Npgsql", ConnectionString = DbHelper.DefaultConnectionString };

        public DataAdapterTests()
        {
            Run("CREATE TABLE \"" + table + "\" (id serial PRIMARY KEY, name text, note text)");
        }

        public void Dispose()
        {
            Run("DROP TABLE IF EXISTS \"" + table + "\"");
        }

        [Fact]
        public void InsertedRowIsFoundByLookup()
        {
            Criteria insert = Criteria(new Criterion(new Column("name", typeof(string))) { Value = "O'Brien", Flags = CriterionFlags.Activate },
                                       new Criterion(new Column("note", typeof(string))) { Value = "not inserted" });
            insert.IsCreateIdentityTokenEnabled = true;
            int identity;
            using (Adapter adapter = new Adapter(source))
            {
                adapter.InitializeInsertCommand(insert);
                using (IDataReader reader = adapter.ExecuteResults())
                {
                    Assert.True(reader.Read());
                    identity = Convert.ToInt32(reader["Identity"]);
                }
            }

            using (Adapter adapter = new Adapter(source))
            {
                adapter.InitializeCommand(Criteria(new Criterion(new Column("name", typeof(string))) { Value = "O'Brien" },
                                                   new Criterion(new Column("note", typeof(string))) { Value = null }));
                using (IDataReader reader = adapter.ExecuteResults())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(identity, reader["id"]);
                    Assert.False(reader.Read());
                }
            }
        }

        [Fact]
        public void UpdateSetsTheColumnsOfMatchingRowsOnly()
        {
            Run("INSERT INTO \"" + table + "\" (name) VALUES ('a'), ('b')");
            Criteria updateColumns = Criteria(new Criterion(new Column("note", typeof(string))) { Value = "done" });
            using (Adapter adapter = new Adapter(source))
            {
                adapter.InitializeUpdateCommand(Criteria(new Criterion(new Column("name", typeof(string))) { Value = "b" }), updateColumns);
                using (IDataReader reader = adapter.ExecuteResults())
                    Assert.Equal(1, reader.RecordsAffected);
            }

            Criteria custom = Criteria();
            custom.HasCustomQuery = true;
            custom.CustomCriteriaQuery = "SELECT name FROM \"" + table + "\" WHERE note = @note";
            custom.CustomCriteriaParameters.Add(new InputParameter { Name = "note", Value = "done" });
            using (Adapter adapter = new Adapter(source))
            {
                adapter.InitializeCommand(custom);
                using (IDataReader reader = adapter.ExecuteResults())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("b", reader["name"]);
                    Assert.False(reader.Read());
                }
            }
        }

        private Criteria Criteria(params Criterion[] criteria)
        {
            Criteria result = new Criteria { Table = new Table(table) };
            result.AddRange(criteria);
            return result;
        }

        private static void Run(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DbHelper.DefaultConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }
    }
}
