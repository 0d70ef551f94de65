/*
 * Runs the data task's insert, select, update and custom query against a throwaway PostgreSQL
 * table, then reads back what the executor writes. xUnit builds a new instance for each test, so
 * each test gets its own table and temp folder from the field initializers and constructor, and
 * Dispose removes both. Execute writes the task options to an XML file, has InProcessDataExecutor
 * read and run that file, and opens a DataListing on the result file. One test instead publishes
 * and runs a workflow on a server and checks the tracked error message in the workflow database.
 */
using System;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using System.Xml;
using Npgsql;
using Obnevio.Serialization;
using Obnevio.Project.Data;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.Data.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Data
{
    // The data activities' task as the external processor runs it: the task options written to a file, read
    // back by the in-process data executor, the statement run against the local PostgreSQL cluster that
    // .ci/run starts, and the rows written to the result file.
    public class DataTaskTests : IDisposable
    {
        /// <summary>
        /// Eight hex digits of a fresh GUID keep the table name apart from other runs; it is quoted
        /// in every statement.
        /// </summary>
        private readonly string table = "data_test_" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Every options and result file goes here, so the recursive delete in Dispose clears them
        /// all.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "data-test-" + Guid.NewGuid().ToString("N"));

        public DataTaskTests()
        {
            Directory.CreateDirectory(folder);
            // The serial id is the identity that the insert returns; note stays NULL unless a
            // statement sets it.
            Run("CREATE TABLE \"" + table + "\" (id serial PRIMARY KEY, name text, note text)");
        }

        public void Dispose()
        {
            // IF EXISTS keeps Dispose from throwing when the constructor failed before the table
            // was made.
            Run("DROP TABLE IF EXISTS \"" + table + "\"");
            Directory.Delete(folder, true);
        }

        [Fact]
        public void InsertedRowIsFoundByLookup()
        {
            // The apostrophe means the lookup matches only if the value reaches PostgreSQL
            // unchanged; the note criterion has no Activate flag, and the lookup's IS NULL match
            // below shows it was not inserted.
            Criteria insert = Criteria(new Criterion(new Column("name", typeof(string))) { Value = "O'Brien", Flags = CriterionFlags.Activate },
                                       new Criterion(new Column("note", typeof(string))) { Value = "not inserted" });
            // This makes the insert's first result row carry the new id under the "Identity"
            // column read below.
            insert.IsCreateIdentityTokenEnabled = true;
            WorkflowDataRow inserted;
            using (DataListing listing = Execute(DataQueryType.Insert, insert, ResultSetSizeType.FirstRowOnly))
                inserted = listing.GetNextRow();

            // The lookup's criteria: the name as given, and no note (IS NULL).
            Criteria lookup = Criteria(new Criterion(new Column("name", typeof(string))) { Value = "O'Brien" },
                                       new Criterion(new Column("note", typeof(string))) { Value = null });
            using (DataListing listing = Execute(DataQueryType.Select, lookup, ResultSetSizeType.AllRows))
            {
                // The first row is the inserted one, and the second must be Eof, so exactly one
                // row matched.
                Assert.Equal(Convert.ToString(inserted["Identity"]), Convert.ToString(listing.GetNextRow()["id"]));
                Assert.Equal(WorkflowDataRowType.Eof, listing.GetNextRow().RowType);
                // A select reports no count: the rows written stand in for it.
                Assert.Equal(1, listing.RecordsAffected);
            }
        }

        [Fact]
        public void UpdateSetsTheColumnsOfMatchingRowsOnly()
        {
            Run("INSERT INTO \"" + table + "\" (name) VALUES ('a'), ('b'), ('c')");
            // The where-criteria pick name = 'a'; an update needs no result size, so none is
            // given.
            DataTaskOptions update = Options(DataQueryType.Update, Criteria(new Criterion(new Column("name", typeof(string))) { Value = "a" }), null);
            update.UpdateColumns = Criteria(new Criterion(new Column("note", typeof(string))) { Value = "done" });
            // Here the options go straight to the executor, with no options file.
            new InProcessDataExecutor(update).Execute();
            Assert.Equal("a", Run("SELECT string_agg(name, ',') FROM \"" + table + "\" WHERE note = 'done'"));
            // Now 'a' and 'c' both have note 'done'; ordered by name they are a, c, so the count
            // of 1 below must keep only 'a'.
            Run("UPDATE \"" + table + "\" SET note = 'done' WHERE name = 'c'");

            // A custom query with a parameter, its rows limited to the count asked for.
            Criteria custom = Criteria();
            custom.HasCustomQuery = true;
            custom.CustomCriteriaQuery = "SELECT name FROM \"" + table + "\" WHERE note = @note ORDER BY name";
            custom.CustomCriteriaParameters.Add(new InputParameter { Name = "note", Value = "done" });
            using (DataListing listing = Execute(DataQueryType.Custom, custom, ResultSetSizeType.ReturnThisManyRows, "1"))
            {
                Assert.Equal("a", Convert.ToString(listing.GetNextRow()["name"]));
                Assert.Equal(WorkflowDataRowType.Eof, listing.GetNextRow().RowType);
            }
        }

        // A step whose data source the server does not know tracks the error that names it and runs no statement.
        [Fact]
        public void AStepWithoutItsDataSourceTracksTheErrorAndInsertsNothing()
        {
            // The tick suffix makes the step's name unique, so the message query below finds only
            // this run's messages.
            string step = "Add" + DateTime.UtcNow.Ticks;
            SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
            // The workflow gets an empty data source collection, so the "Nowhere" source named by
            // the step cannot be found.
            workflow.SetValue(WorkflowDataSourceCollection.WorkflowDataSourceCollectionProperty, new WorkflowDataSourceCollection());
            workflow.Activities.Add(new DataActivity { Name = step, DataSource = new DataSourceData("Nowhere", "0", DataQueryType.Insert),
                Criteria = Criteria(new Criterion(new Column("name", typeof(string))) { Value = "Ada", Flags = CriterionFlags.Activate }).SaveXml() });
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
                Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish("Data" + DateTime.UtcNow.Ticks, workflow)));
            // This reads the workflow database through DbHelper.ConnectionString, not the default
            // connection string used for the test table.
            using (NpgsqlConnection connection = new NpgsqlConnection(DbHelper.ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand("SELECT m.message FROM search_activity_messages a JOIN search_message m ON m.message_id = a.message_id WHERE a.activity_name = @step", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("step", step);
                Assert.Contains("Could not find the specified data source: Nowhere", Convert.ToString(command.ExecuteScalar()));
            }
            // PostgreSQL's count(*) is a bigint, which comes back as a long, hence 0L.
            Assert.Equal(0L, Run("SELECT count(*) FROM \"" + table + "\""));
        }

        // The result file's schema, read back, keeps each column's display name.
        [Fact]
        public void TheResultFileKeepsTheDisplayNameOfEachColumn()
        {
            // With no criteria this selects every column of the table; the table is empty, but the
            // schema is still written.
            DataTaskOptions select = Options(DataQueryType.Select, Criteria(), new ResultSetSize { Rows = ResultSetSizeType.AllRows });
            new InProcessDataExecutor(select).Execute();
            WorkflowDataTable result = new WorkflowDataTable();
            result.ReadXml(select.ResultPath);
            // The columns are id, name and note in that order, so index 1 is name.
            Assert.Equal("name", result.Columns[1].DisplayName);
        }

        private DataListing Execute(DataQueryType command, Criteria criteria, ResultSetSizeType rows, string count = null)
        {
            // count is the row limit that ReturnThisManyRows uses; it is null for the other sizes.
            DataTaskOptions options = Options(command, criteria, new ResultSetSize { Rows = rows, CountWithTokens = count });
            string optionsFile = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".xml");
            using (XmlWriter writer = XmlWriter.Create(optionsFile))
                options.WriteXml(writer, null);

            // The executor is built with blank options; what it runs comes from the file written
            // above.
            new InProcessDataExecutor(new DataTaskOptions()).Execute(optionsFile);
            // The caller owns the listing and disposes it; the path is taken from the local
            // options because the executor was given only the file.
            return DataListing.CreateReader(options.ResultPath);
        }

        private DataTaskOptions Options(DataQueryType command, Criteria criteria, ResultSetSize size)
        {
            // Each call gets its own result file in the folder, so Execute calls within one test
            // never share one.
            return new DataTaskOptions
            {
                CommandType = command,
                ResultPath = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".result"),
                SourceInfo = new SourceInformation { Provider = "Npgsql", ConnectionString = DbHelper.DefaultConnectionString },
                Criteria = criteria,
                ResultSetSize = size,
            };
        }

        private Criteria Criteria(params Criterion[] criteria)
        {
            // Every criteria object targets this test's own table.
            Criteria result = new Criteria { Table = new Table(table) };
            result.AddRange(criteria);
            return result;
        }

        private static object Run(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DbHelper.DefaultConnectionString))
            {
                connection.Open();
                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }
    }
}
