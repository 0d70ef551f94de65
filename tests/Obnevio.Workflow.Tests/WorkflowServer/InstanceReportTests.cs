using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.ComponentModel;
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
                    LfSequentialWorkflowProxy designed = run.Design(
                        new MoveEntryTaskActivityProxy { DisplayName = "Copy", ProfileId = run.Profile.ProfileId, Action = MoveEntryAction.Copy, NewPath = new EntryPath("\\Cases", EntryPathValidation.CreateIt) },
                        new RenameEntryActivityProxy { DisplayName = "Rename", ProfileId = run.Profile.ProfileId, NewName = "bad*name?<x>" });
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
        // path, and the workflow-level copy of the error are under the root activity; each by its category. The entry that a
        // step tracks (the Copy step's copy) is given as the report's Entry element.
        [Fact]
        public void ReportShowsTheFailedStepsErrorAndTheStartingEntry()
        {
            XElement[] activities = XElement.Parse(ManagementHost.InServerDomain<IsolatedRun>("Failed report").ReportFailedRun()).Element("Activities").Elements("Activity").ToArray();
            Func<string, XElement[]> messages = name => activities.Single(a => name == null ? (bool)a.Attribute("Root") : (string)a.Attribute("Name") == name).Elements("Message").ToArray();
            Assert.Equal(new[] { "Terminated Invalid entry name: 'bad*name?<x>'." }, messages("Rename").Select(m => m.Attribute("Status").Value + " " + m.Value));
            Assert.Contains(messages(null), m => m.Attribute("Status").Value == "EntryId" && m.Value.Contains("<FullPath>\\Order</FullPath>"));
            Assert.Contains(messages(null), m => m.Attribute("Status").Value == "Terminated" && m.Value == "Invalid entry name: 'bad*name?<x>'.");
            XElement copy = messages("Copy").Single(m => m.Attribute("Status").Value == "EntryGuid").Element("Entry");
            Assert.Equal("\\Cases Order", copy.Attribute("Path").Value + " " + copy.Attribute("Name").Value);
        }
    }
}
