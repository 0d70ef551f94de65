using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignRights;
using Obnevio.Workflow.Activities.Briefcases;
using Obnevio.Workflow.Activities.Briefcases.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's steps that the Repository Access wrappers can't carry (they export no briefcase, ask for no briefcase data
    // and add no access entry), in published workflows whose tasks connect through the older library, as the server's
    // UseLFSO option makes them, against the repository stand-in.
    public class LfsoTaskTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string name = "Lfso" + Guid.NewGuid().ToString("N");
        private readonly Obnevio.RepositoryServer.Repository repository;
        private readonly ConnectionProfile profile;
        private readonly int documentId;

        public LfsoTaskTests()
        {
            repository = Server.Open("localhost").CreateRepository(name, "admin", "secret");
            profile = new ConnectionProfile(name, "localhost", name, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                ILFDocument doc = (ILFDocument)connection.Repository.CreateNewEntry(LFEntryType.Document);
                doc.Create("Contract 3", connection.Repository.RootFolder, null, false);
                documentId = doc.ID;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(directory))
                Directory.Delete(directory, true);
        }

        // Runs the workflow's activities on the document as its starting entry; they reach the repository through the profile.
        private void Run(Func<Guid, IEnumerable<System.Workflow.ComponentModel.Activity>> activities)
        {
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
                    foreach (System.Workflow.ComponentModel.Activity activity in activities(link.ProfileId))
                        workflow.Activities.Add(activity);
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
        }

        // The starting entry exported to a briefcase file of this machine, the file imported under a folder made on the way.
        [Fact]
        public void StartingEntryIsExportedAndImportedUnderANewFolder()
        {
            string file = Path.Combine(directory, "contract");
            ExportBriefcaseActivityOptions export = new ExportBriefcaseActivityOptions { ExportPath = new WorkflowFileData(file, WorkflowFileFlags.WindowsFile) };
            export.Targets.Add(new MultipleEntryTarget { TargetType = MultipleEntryTargetType.StartingEntry });
            ImportBriefcaseOptions import = new ImportBriefcaseOptions
            {
                // The export added the extension.
                ImportPath = new WorkflowFileData(file + ".lfb", WorkflowFileFlags.WindowsFile),
                DestinationPath = new EntryPath("\\Copies", EntryPathValidation.CreateIt),
                DestinationVolume = new VolumeLookup(VolumeLookupType.FindByName, "DEFAULT"),
            };
            Run(profileId => new System.Workflow.ComponentModel.Activity[]
            {
                new ExportBriefcaseActivity { Name = "Export", ProfileId = profileId, Options = export },
                new ImportBriefcaseActivity { Name = "Import", ProfileId = profileId, Options = import },
            });

            Entry copies = repository.Children(repository.Root).Single(e => e.Name == "Copies");
            Assert.Equal(new[] { "Contract 3" }, repository.Children(copies).Select(e => e.Name));
        }

        // A trustee is given an access entry on the starting entry: read allowed, delete denied, the entry's own scope.
        [Fact]
        public void RightsAreAssignedToTheTrusteeOnTheStartingEntry()
        {
            repository.AddUser("clerk", "pw");
            AssignRightsOptions rights = new AssignRightsOptions { Trustee = "clerk", AddRights = true, AceScope = (int)LFEntryAceScope.lfEntryAceScopeEntryOnly };
            rights.AccessRights.Add(new AccessRightInformation(LFAccessRight.EntryRead, true, false));
            rights.AccessRights.Add(new AccessRightInformation(LFAccessRight.AccessDelete, false, true));
            Run(profileId => new[] { new AssignRightsTaskActivity { Name = "Rights", ProfileId = profileId, Options = rights } });

            Ace ace = Assert.Single(repository.FindEntry(documentId).Acl);
            Assert.Equal(new object[] { "clerk", Rights.Read, Rights.Delete }, new object[] { ace.TrusteeName, ace.Allow, ace.Deny });
        }
    }
}
