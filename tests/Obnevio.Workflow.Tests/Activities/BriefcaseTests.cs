using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Briefcases;
using Obnevio.Workflow.Activities.Briefcases.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's briefcase steps in a published workflow: the starting entry exported to a briefcase file of this machine,
    // the file imported under a folder made on the way, through the task runtime against the repository stand-in.
    public class BriefcaseTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(directory))
                Directory.Delete(directory, true);
        }

        [Fact]
        public void StartingEntryIsExportedAndImportedUnderANewFolder()
        {
            string name = "Briefcase" + Guid.NewGuid().ToString("N");
            Obnevio.RepositoryServer.Repository repository = Server.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile(name, "localhost", name, "admin", "secret");
            int documentId;
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                ILFDocument doc = (ILFDocument)connection.Repository.CreateNewEntry(LFEntryType.Document);
                doc.Create("Contract 3", connection.Repository.RootFolder, null, false);
                documentId = doc.ID;
            }
            string file = Path.Combine(directory, "contract");

            // The tasks connect through the older library, as the server's UseLFSO option makes them: the Repository
            // Access wrappers neither export a briefcase nor ask for its data.
            LfsoVersion version = ConnectionInfo.DefaultLFSOVersion;
            ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
            try
            {
                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Runtime.Server server = new Runtime.Server(tasks))
                {
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() }, true);
                    WorkflowConnectionProfile link = new WorkflowConnectionProfile { Id = 1, Name = name };
                    SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                    workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });
                    ExportBriefcaseActivityOptions export = new ExportBriefcaseActivityOptions { ExportPath = new WorkflowFileData(file, WorkflowFileFlags.WindowsFile) };
                    export.Targets.Add(new MultipleEntryTarget { TargetType = MultipleEntryTargetType.StartingEntry });
                    workflow.Activities.Add(new ExportBriefcaseActivity { Name = "Export", ProfileId = link.ProfileId, Options = export });
                    ImportBriefcaseOptions import = new ImportBriefcaseOptions
                    {
                        // The export added the extension.
                        ImportPath = new WorkflowFileData(file + ".lfb", WorkflowFileFlags.WindowsFile),
                        DestinationPath = new EntryPath("\\Copies", EntryPathValidation.CreateIt),
                        DestinationVolume = new VolumeLookup(VolumeLookupType.FindByName, "DEFAULT"),
                    };
                    workflow.Activities.Add(new ImportBriefcaseActivity { Name = "Import", ProfileId = link.ProfileId, Options = import });
                    WorkflowEventArgs finished = server.Run(server.Publish(name, workflow), new Dictionary<string, object>
                    {
                        { "LfEntryId", documentId.ToString() }, { "LfEntryPath", "\\Contract 3" }, { "LfRepository", name }, { "LfServer", "localhost" },
                    });
                    Assert.True(finished is WorkflowCompletedEventArgs, (finished as WorkflowTerminatedEventArgs)?.Exception?.ToString());
                }
            }
            finally
            {
                ConnectionInfo.DefaultLFSOVersion = version;
            }

            Entry copies = repository.Children(repository.Root).Single(e => e.Name == "Copies");
            Assert.Equal(new[] { "Contract 3" }, repository.Children(copies).Select(e => e.Name));
        }
    }
}
