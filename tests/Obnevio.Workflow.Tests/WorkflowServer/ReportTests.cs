using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Instances;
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
    }
}
