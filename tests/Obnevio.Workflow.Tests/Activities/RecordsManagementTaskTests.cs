using System;
using System.Linq;
using Obnevio.Connection;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.RecordsManagement;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // The records-management task run by the runtime's task executor (over the server's COM-library connection) against the
    // repository stand-in: a hold put on a folder holds the document in it (taking the document off it is refused as
    // inherited) and is listed by the designer's hold selection, and a filing date makes the document a record.
    public class RecordsManagementTaskTests : IClassFixture<UI.EditControlTests.Display>
    {
        private sealed class Profiled : IConnectionProfile
        {
            public ConnectionProfile ConnectionProfile { get; set; }
        }

        [Fact]
        public void AFolderHoldIsInheritedAndAFilingDateMakesARecord()
        {
            string name = "Records" + Guid.NewGuid().ToString("N");
            var repository = Server.Open("localhost").CreateRepository(name, "admin", "secret");
            Entry folder = repository.Create(null, repository.Root, "Case", EntryKind.Folder, false);
            Entry document = repository.Create(null, folder, "Contract", EntryKind.Document, false);
            ConnectionProfile profile = new ConnectionProfile(name, "localhost", name, "admin", "secret");
            Func<int, RecordsManagementAction, RecordsManagementTaskOptions> task = (id, action) =>
            {
                RecordsManagementTaskOptions options = new RecordsManagementTaskOptions { Profile = new ObnevioTaskProfile { Profile = profile } };
                options.Entries.Add(new ObnevioTaskEntry { Id = id });
                options.Options.Action = action;
                options.Options.FreezeOptions.AddFreezeOptions.Reason = options.Options.FreezeOptions.RemoveFreezeOptions.Reason = "Litigation";
                options.Options.FilingDate = "2026-03-14";
                return options;
            };
            // Run with the server's COM-library connection (its UseLFSOForConnections option), which the task raises to the
            // repository access library that keeps the records; the designer's dialog connects as it does by default.
            Func<RecordsManagementTaskOptions, TaskResult> execute = options =>
            {
                LfsoVersion version = ConnectionInfo.DefaultLFSOVersion;
                ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                try
                {
                    return (TaskResult)new ObnevioTaskExecutor().Execute(options, null);
                }
                finally
                {
                    ConnectionInfo.DefaultLFSOVersion = version;
                }
            };

            TaskResult held = execute(task(folder.Id, RecordsManagementAction.AddFreeze));
            Assert.Null(held.CriticalError);
            using (HoldSelectionDialog holds = new HoldSelectionDialog(new Profiled { ConnectionProfile = profile }, "Litigation"))
                Assert.Equal("Litigation", holds.SelectedItem.Key);
            TaskResult removed = execute(task(document.Id, RecordsManagementAction.DeleteFreeze));
            Assert.Equal(string.Format(ActivityWarnings.RecordsManagement_Unfreeze_AnInheritedHold, "Litigation", "Contract"), removed.Warnings.Single().ToString());
            TaskResult filed = execute(task(document.Id, RecordsManagementAction.SetFilingDate));
            Assert.Null(filed.CriticalError);
            Assert.True(document.IsRecord);
        }
    }
}
