using System;
using System.IO;
using System.Linq;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.AssignRights;
using Obnevio.Workflow.Activities.Briefcases;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's entry-rights and briefcase steps as the designer makes them, published and run on a document of a fresh repository.
    public class RightsAndBriefcaseTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The document's access entries after the run: trustee, allowed and denied rights.</summary>
            public string[] AssignRights()
            {
                using (DesignedRun run = new DesignedRun(19202))
                {
                    run.Repository.AddUser("clerk", "pw");
                    Entry contract = run.Repository.Create(null, run.Repository.Root, "Contract 3", EntryKind.Document, false);
                    var rights = new AssignRightsActivityProxy { DisplayName = "Rights", ProfileId = run.Profile.ProfileId };
                    rights.Options = new AssignRightsOptions { Trustee = "clerk", AddRights = true, AceScope = (int)LFEntryAceScope.lfEntryAceScopeEntryOnly };
                    rights.Options.AccessRights.Add(new AccessRightInformation(LFAccessRight.ReadContents, true, false));
                    rights.Options.AccessRights.Add(new AccessRightInformation(LFAccessRight.Delete, false, true));
                    run.Complete(run.Design(rights), contract);
                    return contract.Acl.Select(ace => string.Join(" ", ace.TrusteeName, ace.Allow, ace.Deny)).OrderBy(ace => ace).ToArray();
                }
            }

            /// <summary>The names under the folder that the import made, after the starting entry was exported to a file and imported.</summary>
            public string[] ExportAndImport(string directory)
            {
                using (DesignedRun run = new DesignedRun(19203))
                {
                    Entry contract = run.Repository.Create(null, run.Repository.Root, "Contract 3", EntryKind.Document, false);
                    string file = Path.Combine(directory, "contract");
                    var export = new ExportBriefcaseActivityProxy { DisplayName = "Export", ProfileId = run.Profile.ProfileId, ExportPath = new WorkflowFileData(file, WorkflowFileFlags.WindowsFile) };
                    // No binding: the starting entry.
                    export.Entries.Entries.Add(null);
                    var import = new ImportBriefcaseActivityProxy { DisplayName = "Import", ProfileId = run.Profile.ProfileId };
                    // The export added the extension.
                    import.Options = new ImportBriefcaseOptions
                    {
                        ImportPath = new WorkflowFileData(file + ".lfb", WorkflowFileFlags.WindowsFile),
                        DestinationPath = new EntryPath("\\Copies", EntryPathValidation.CreateIt),
                        DestinationVolume = new VolumeLookup(VolumeLookupType.FindByName, "DEFAULT"),
                    };
                    run.Complete(run.Design(export, import), contract);
                    return run.Repository.Children(run.Repository.FindPath("\\Copies")).Select(e => e.Name).ToArray();
                }
            }
        }

        // A trustee is given rights on the starting entry: read allowed, delete denied.
        [Fact]
        public void RightsAreAssignedToTheTrusteeOnTheStartingEntry()
        {
            Assert.Equal(new[] { "clerk None Delete", "clerk Read None" }, ManagementHost.InServerDomain<IsolatedRun>("Rights").AssignRights());
        }

        // The starting entry exported to a briefcase file of this machine, the file imported under a folder made on the way.
        [Fact]
        public void StartingEntryIsExportedAndImportedUnderANewFolder()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                Assert.Equal(new[] { "Contract 3" }, ManagementHost.InServerDomain<IsolatedRun>("Briefcase").ExportAndImport(directory));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
