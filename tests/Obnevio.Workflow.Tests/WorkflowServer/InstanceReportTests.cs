using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.Objects.Instances;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's report of a run with its activity details (Debug > Generate Activity Report) on a designed Assign Token
    // workflow, published through the management service, whose stored markup is longer than 2,000 characters.
    public class InstanceReportTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The activities that the report of each of two runs shows.</summary>
            public string[] ReportRuns()
            {
                using (DesignedRun run = new DesignedRun(19471))
                using (var connection = new WorkflowConnection(WorkflowApplication.Default, run.Registration, "Report"))
                {
                    CreateTokenActivityProxy assign = new CreateTokenActivityProxy { DisplayName = "Assign" };
                    assign.CreateToken.Add(new CreateTokenInformation("Note", new[] { new string('n', 1500) }, false, Guid.NewGuid()));
                    LfSequentialWorkflowProxy designed = run.Design(assign);
                    connection.Connect();
                    string file = Path.GetTempFileName();
                    return new[] { "Order 1", "Order 2" }.Select(name =>
                    {
                        Guid instanceId = run.Complete(designed, run.Repository.Create(null, run.Repository.Root, name, EntryKind.Document, false)).WorkflowInstance.InstanceId;
                        try
                        {
                            InstanceReport.CreateReport(connection, instanceId, new InstanceReportOptions()).Save(file);
                        }
                        catch (Exception error)
                        {
                            return error.Message; // (the server's fault doesn't cross back to the tests' domain)
                        }
                        return string.Join(",", XDocument.Load(file).Root.Element("Activities").Elements("Activity").Select(a => (string)a.Attribute("ReportName")));
                    }).ToArray();
                }
            }

            /// <summary>The report of a run whose Rename step fails, as its XML.</summary>
            public string ReportFailedRun()
            {
                using (DesignedRun run = new DesignedRun(19472))
                using (var connection = new WorkflowConnection(WorkflowApplication.Default, run.Registration, "Report"))
                {
                    LfSequentialWorkflowProxy designed = run.Design(new RenameEntryActivityProxy { DisplayName = "Rename", ProfileId = run.Profile.ProfileId, NewName = "bad*name?<x>" });
                    Guid instanceId = run.Run(designed, run.Repository.Create(null, run.Repository.Root, "Order", EntryKind.Document, false)).WorkflowInstance.InstanceId;
                    connection.Connect();
                    string file = Path.GetTempFileName();
                    InstanceReport.CreateReport(connection, instanceId, new InstanceReportOptions()).Save(file);
                    return File.ReadAllText(file);
                }
            }
        }

        // The markup is read back whole (read in chunks from PostgreSQL, it lost characters from the 2,000th on).
        [Fact]
        public void ReportOfEachRunShowsItsActivities()
        {
            Assert.All(ManagementHost.InServerDomain<IsolatedRun>("Instance report").ReportRuns(), report => Assert.EndsWith(",Assign", report));
        }

        // A step's error is under its activity (tracked by its name, without an activity id); the starting entry, with its
        // path, and the workflow-level copy of the error are under the root activity.
        [Fact]
        public void ReportShowsTheFailedStepsErrorAndTheStartingEntry()
        {
            XElement[] activities = XElement.Parse(ManagementHost.InServerDomain<IsolatedRun>("Failed report").ReportFailedRun()).Element("Activities").Elements("Activity").ToArray();
            Assert.Equal(new[] { "Invalid entry name: 'bad*name?<x>'." }, activities.Single(a => (string)a.Attribute("Name") == "Rename").Elements("Message").Select(m => m.Value));
            string[] root = activities.Single(a => (bool)a.Attribute("Root")).Elements("Message").Select(m => m.Value).ToArray();
            Assert.Contains(root, m => m.Contains("<FullPath>\\Order</FullPath>"));
            Assert.Contains("Invalid entry name: 'bad*name?<x>'.", root);
        }
    }
}
