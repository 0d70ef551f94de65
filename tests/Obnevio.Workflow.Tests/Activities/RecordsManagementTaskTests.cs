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
    // The records-management task run by the runtime's task executor against the repository stand-in: a hold put on a
    // folder holds the document in it (taking the document off it is refused as inherited) and is listed by the
    // designer's hold selection, and a filing date makes the document a record.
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

            TaskResult held = (TaskResult)new ObnevioTaskExecutor().Execute(task(folder.Id, RecordsManagementAction.AddFreeze), null);
            Assert.Null(held.CriticalError);
            using (HoldSelectionDialog holds = new HoldSelectionDialog(new Profiled { ConnectionProfile = profile }, "Litigation"))
                Assert.Equal("Litigation", holds.SelectedItem.Key);
            TaskResult removed = (TaskResult)new ObnevioTaskExecutor().Execute(task(document.Id, RecordsManagementAction.DeleteFreeze), null);
            Assert.Equal(string.Format(ActivityWarnings.RecordsManagement_Unfreeze_AnInheritedHold, "Litigation", "Contract"), removed.Warnings.Single().ToString());
            TaskResult filed = (TaskResult)new ObnevioTaskExecutor().Execute(task(document.Id, RecordsManagementAction.SetFilingDate), null);
            Assert.Null(filed.CriticalError);
            Assert.True(document.IsRecord);
        }
    }
}
