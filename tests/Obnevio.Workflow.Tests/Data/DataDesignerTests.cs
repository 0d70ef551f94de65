using System;
using System.Workflow.ComponentModel;
using Npgsql;
using Obnevio.Project.Data;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Data
{
    // An insert step and a lookup step made in the designer (their data source one of the workflow's, by internal id, the
    // server's external object), published through the server and run: the insert adds the row to a table of the local
    // PostgreSQL cluster and gives its identity as a token, the lookup finds the row by it and gives its columns as tokens.
    public class DataDesignerTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The rows of the table after the run, and the lookup's tokens.</summary>
            public string[] InsertAndLookUp(string table)
            {
                using (DesignedRun run = new DesignedRun(19113))
                {
                    WorkflowDataSource source = new WorkflowDataSource { Name = run.Name };
                    string info = new SourceInformation { Provider = "Npgsql", ConnectionString = DbHelper.DefaultConnectionString }.SaveXml();
                    source.Id = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = source.Name, Type = WorkflowExternalObjectType.DataSource, Value = info });
                    InsertDataActivityProxy insert = new InsertDataActivityProxy { DisplayName = "Add" };
                    LookupActivityProxy lookup = new LookupActivityProxy { DisplayName = "Find" };
                    LfSequentialWorkflowProxy designed = run.Design(insert, lookup);
                    designed.GetDataSources(true).Add(source);
                    Criteria added = new Criteria { Table = new Table(table) };
                    added.Add(new Criterion(new Column("name", typeof(string))) { Value = "Ada", Flags = CriterionFlags.Activate });
                    added.IsCreateIdentityTokenEnabled = true;
                    insert.DataSourceId = source.InternalId;
                    insert.Criteria = added;
                    Criteria found = new Criteria { Table = new Table(table) };
                    found.Add(new Criterion(new Column("id", typeof(int))) { Value = "%(Add_Identity)" });
                    lookup.DataSourceId = source.InternalId;
                    lookup.Criteria = found;
                    lookup.ResultSetSize = new ResultSetSize { Rows = ResultSetSizeType.FirstRowOnly };
                    Activity root = run.Complete(designed, null).WorkflowDefinition;
                    return new[] { Convert.ToString(Run("SELECT string_agg(id || ':' || name, ',') FROM \"" + table + "\"")), WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Add_Identity):%(Find_name)") };
                }
            }
        }

        [Fact]
        public void DesignedInsertAddsTheRowAndTheLookupReadsItBack()
        {
            string table = "data_designer_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Run("CREATE TABLE \"" + table + "\" (id serial PRIMARY KEY, name text); INSERT INTO \"" + table + "\" (name) VALUES ('Grace')");
            try
            {
                Assert.Equal(new[] { "1:Grace,2:Ada", "2:Ada" }, ManagementHost.InServerDomain<IsolatedRun>("Data").InsertAndLookUp(table));
            }
            finally
            {
                Run("DROP TABLE \"" + table + "\"");
            }
        }

        private static object Run(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DbHelper.DefaultConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }
    }
}
