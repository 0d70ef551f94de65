using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Npgsql;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Instances;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Operations.Tracking;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's reports (their given SQL Server text on the PostgreSQL stand-in) over the runs of a workflow: the
    // designer's running-activities report, the activity report and the instance report of one run.
    public class ReportTests : IClassFixture<EditControlTests.Display>
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] ReportRuns()
            {
                using (DesignedRun run = new DesignedRun(19504))
                {
                    LfSequentialWorkflowProxy designed = run.Design();
                    Guid instanceId = Guid.Empty;
                    foreach (string name in new[] { "Order 1", "Order 2" })
                        instanceId = run.Complete(designed, run.Repository.Create(null, run.Repository.Root, name, EntryKind.Document, false)).WorkflowInstance.InstanceId;
                    var shown = new List<string>();
                    WFSettings.Current = WFSettings.Current ?? new WFSettings();
                    using (MainForm form = new MainForm())
                    {
                        DUIManager.Instance.Initialize(form);
                        WorkflowApplication.Default.Registration = run.Registration;

                        // Workflow > Create Report: the running-activities report, fetched from the server in the background.
                        var report = new RunningActivitiesManager();
                        Exception error = null;
                        bool finished = false;
                        report.ActivitiesReportFinished += (s, e) => { error = e.Value; finished = true; };
                        Assert.True(report.RunActivitiesReport(new SearchFilterOptions { WorkflowName = run.Name }));
                        for (int wait = 0; wait < 600 && !finished; wait++)
                        {
                            Thread.Sleep(50);
                            Application.DoEvents();
                        }
                        if (error != null)
                            throw new InvalidOperationException(error.ToString());
                        DUIRunningActivitiesResults results = Assert.Single(DUIManager.Instance.Items.OfType<DUIRunningActivitiesResults>());
                        Obnevio.UI.TreeGridView grid = Activities.AssignTemplateTests.All(results).OfType<Obnevio.UI.TreeGridView>().Single();
                        shown.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(row => (WorkflowReportCollection)row.Tag)
                            .Select(line => "Running activities: " + (line.Name == run.Name) + " " + line.Count + " finished " + line.FinishedCount));

                        using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                        {
                            // (The activity report's given query takes no workflow name: it counts every workflow's runs.)
                            shown.AddRange(connection.Database.Reporting.CreateActivityReport(new SearchFilterOptions { WorkflowName = run.Name }, true)
                                .Where(line => line.Name == run.Name).Select(line => "Activity: " + line.Count + " finished " + line.FinishedCount));

                            // Debug > Generate Activity Report on the instance: the server's report of the run.
                            string file = Path.GetTempFileName();
                            InstanceReport.CreateReport(connection, instanceId, new InstanceReportOptions()).Save(file);
                            XElement instance = XDocument.Load(file).Root;
                            File.Delete(file);
                            shown.Add("Instance: " + (instance.Attribute("AverageTimeMS") != null) + " " + instance.Element("Activities").Elements("Activity").Any());
                        }
                    }
                    return shown.ToArray();
                }
            }
        }

        [Fact]
        public void ReportsShowTheRuns()
        {
            // Each run published the workflow anew: the activity report counts each of the two versions.
            Assert.Equal(new[] { "Running activities: True 2 finished 2", "Activity: 1 finished 1", "Activity: 1 finished 1", "Instance: True True" },
                ManagementHost.InServerDomain<IsolatedRun>("Reports").ReportRuns());
        }

        // The activity report averages a version's ended runs: its runs of 2 and 4 hours took 3 hours on average.
        [Fact]
        public void TheActivityReportAveragesTheRunsOfAVersion()
        {
            RunningActivityFullData line = WithRuns(id => Execute<RunningActivityFullData>(new ActivityReportOperation(), KnownOperation.RetrieveActivityReportData, new FilterOptions())
                .Single(l => l.Id == id && l.Version == 1));
            Assert.Equal(2, line.FinishedCount);
            Assert.Equal(180, Math.Round(line.AverageTime.TotalMinutes));
        }

        // A saved search (its id in the options) runs the activity report on its own criteria: version 2 only.
        [Fact]
        public void TheActivityReportRunsASavedSearch()
        {
            Assert.Equal(new[] { 2 }, WithRuns(id => Execute<RunningActivityFullData>(new ActivityReportOperation(), KnownOperation.RetrieveActivityReportData,
                new FilterOptions { FilterId = Save(id, new FilterOptions { WorkflowVersion = 2 }) }).Where(l => l.Id == id).Select(l => l.Version).ToArray()));
        }

        // The history of the workflow's current version (-1): the one run of version 2.
        [Fact]
        public void TheHistoryGivesTheRunsOfTheCurrentVersion()
        {
            Assert.Equal(new[] { 2 }, WithRuns(id => Execute<WorkflowInstanceData>(new RetrieveReportDataOperation(), KnownOperation.RetrieveReportData,
                new FilterOptions { SearchId = id, WorkflowVersion = -1 }).Select(i => i.Version).ToArray()));
        }

        // A saved search (its id in the options) reads the history on its own criteria: the workflow's three runs.
        [Fact]
        public void TheHistoryRunsASavedSearch()
        {
            Assert.Equal(3, WithRuns(id => Execute<WorkflowInstanceData>(new RetrieveReportDataOperation(), KnownOperation.RetrieveReportData,
                new FilterOptions { FilterId = Save(id, new FilterOptions { SearchId = id }) }).Count));
        }

        // A workflow of its own (current version 2) with three ended runs in the tracking tables: two of version 1, of 2 and
        // 4 hours, and one of version 2; reported on a server, by its own account. Its rows and saved search go again afterwards.
        private static T WithRuns<T>(Func<int, T> report)
        {
            int id = new Random().Next(1000000, int.MaxValue);
            Sql("insert into workflow (workflow_id, name, current_ver) values (@id, @name, 2); insert into index_workflow_name (workflow_id, workflow_name) values (@id, @name)", id);
            foreach (var run in new[] { Tuple.Create(1, 2), Tuple.Create(1, 4), Tuple.Create(2, 1) })
                Sql("with SI as (insert into search_instance (instance_id, workflow_id, version) values (@instance, @id, @version) returning search_id) "
                    + "insert into search_status (search_id, start_time, status_time, status) select search_id, @start, @start + @hours * interval '1 hour', 6 from SI", id, run.Item1, run.Item2);
            IPrincipal caller = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(WindowsIdentity.GetCurrent().Name), new string[0]);
            try
            {
                using (new Tests.Runtime.Server())
                    return report(id);
            }
            finally
            {
                Thread.CurrentPrincipal = caller;
                Sql("delete from search_status where search_id in (select search_id from search_instance where workflow_id = @id); delete from search_instance where workflow_id = @id; "
                    + "delete from index_workflow_name where workflow_id = @id; delete from workflow where workflow_id = @id; delete from search_filter where filter_name = @name", id);
            }
        }

        private static void Sql(string text, int id, int version = 0, int hours = 0)
        {
            using (var connection = new NpgsqlConnection(DbHelper.ConnectionString))
            using (var command = new NpgsqlCommand(text, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("id", id);
                command.Parameters.AddWithValue("name", "Report " + id);
                command.Parameters.AddWithValue("instance", Guid.NewGuid());
                command.Parameters.AddWithValue("version", version);
                command.Parameters.AddWithValue("hours", hours);
                command.Parameters.AddWithValue("start", new DateTime(2026, 1, 1, 8, 0, 0));
                command.ExecuteNonQuery();
            }
        }

        // The search saved (under the workflow's name) as the designer's Save Search does; its id.
        private static Guid Save(int id, FilterOptions options)
        {
            var filter = new Filter { FilterId = Guid.NewGuid(), Name = "Report " + id, Options = options };
            Execute<Filter>(new SaveSearchFilterOperation(), KnownOperation.SaveSearchFilter, filter);
            return filter.FilterId;
        }

        // The operation run as the server runs a client's command; the lines it answers with, inline or as a download.
        private static List<T> Execute<T>(WcfOperationBase operation, KnownOperation known, object value)
        {
            var command = new OperationCommand(known);
            command.SetParameter("Value", value);
            var context = new WcfOperationContext(command, Thread.CurrentPrincipal);
            operation.Initialize(context);
            object result = operation.Execute(context).Value;
            return context.PendingDownload != null ? ItemDownloadBase.ReadItems<T>(context.PendingDownload.GetContent()) : result as List<T>;
        }
    }
}
