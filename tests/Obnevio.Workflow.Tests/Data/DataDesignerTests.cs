using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Npgsql;
using Obnevio.Project.Data;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.Data;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Data
{
    // A lookup step made in the designer (its data source one of the workflow's, by internal id) and published: run,
    // it finds the row in the local PostgreSQL cluster and gives its columns as tokens.
    public class DataDesignerTests
    {
        [Fact]
        public void DesignedLookupFindsTheRowThroughTheWorkflowsDataSource()
        {
            string table = "data_designer_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            WorkflowDataSource source = new WorkflowDataSource { Name = "Db" + DateTime.UtcNow.Ticks };
            Run("CREATE TABLE \"" + table + "\" (id serial PRIMARY KEY, name text); INSERT INTO \"" + table + "\" (name) VALUES ('Ada'), ('Grace')");
            try
            {
                LfSequentialWorkflowProxy designed = new LfSequentialWorkflowProxy { DisplayName = "Lookup" };
                designed.GetDataSources(true).Add(source);
                Criteria criteria = new Criteria { Table = new Table(table) };
                criteria.Add(new Criterion(new Column("name", typeof(string))) { Value = "Grace" });
                LookupActivityProxy lookup = new LookupActivityProxy { DisplayName = "Find" };
                designed.AddChild(lookup);
                lookup.DataSourceId = source.InternalId;
                lookup.Criteria = criteria;
                lookup.ResultSetSize = new ResultSetSize { Rows = ResultSetSizeType.FirstRowOnly };
                Activity workflow = new ProxyPublisher().Publish(designed);
                workflow.SetValue(WorkflowDataSourceCollection.WorkflowDataSourceCollectionProperty, new WorkflowDataSourceCollection { source });

                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Runtime.Server server = new Runtime.Server(tasks))
                {
                    string info = new SourceInformation { Provider = "Npgsql", ConnectionString = DbHelper.DefaultConnectionString }.SaveXml();
                    source.Id = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = source.Name, Type = WorkflowExternalObjectType.DataSource, Value = info });
                    Activity root = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(source.Name, workflow))).WorkflowDefinition;
                    Assert.Equal("Grace|2", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Find_name)|%(Find_id)"));
                }
            }
            finally
            {
                Run("DROP TABLE \"" + table + "\"");
            }
        }

        private static void Run(string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(DbHelper.DefaultConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
