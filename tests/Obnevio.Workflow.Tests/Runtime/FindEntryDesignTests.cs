using System;
using System.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.FindEntry;
using EntryKind = Obnevio.RepositoryServer.EntryKind;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A designed Find Entry with additional columns, published through the server under its default connection setting,
    // sets each column's token (OutputEntry_<column>) to the found entry's value.
    public class FindEntryDesignTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>
            /// Found after Find (\Inbox\Memo 5, a txt document of 2 pages, by path with its page count and extension) and
            /// Link (the shortcut \Memo link resolved, with its page count).
            /// </summary>
            public string FindWithColumns()
            {
                using (DesignedRun run = new DesignedRun(19491))
                {
                    var inbox = run.Repository.Create(null, run.Repository.Root, "Inbox", EntryKind.Folder, false);
                    var memo = run.Repository.Create(null, inbox, "Memo 5", EntryKind.Document, false);
                    memo.Extension = "txt";
                    memo.Pages.AddRange(new[] { new Obnevio.RepositoryServer.Page(), new Obnevio.RepositoryServer.Page() });
                    run.Repository.Create(null, run.Repository.Root, "Memo link", EntryKind.Shortcut, false, targetId: memo.Id);
                    FindEntryActivityProxy find = new FindEntryActivityProxy { DisplayName = "Find", ProfileId = run.Profile.ProfileId };
                    find.EntryPath = new FindEntryPathInformation { FindById = false, Path = "\\Inbox\\Memo 5" };
                    find.AdditionalColumns.Columns.AddRange(new[] { (int)LFColumnType.NumPages, (int)LFColumnType.Extension });
                    FindEntryActivityProxy link = new FindEntryActivityProxy { DisplayName = "Link", ProfileId = run.Profile.ProfileId };
                    link.EntryPath = new FindEntryPathInformation { FindById = false, Path = "\\Memo link", ResolveShortcut = true };
                    link.AdditionalColumns.Columns.Add((int)LFColumnType.NumPages);
                    CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
                    note.CreateToken.Add(new CreateTokenInformation("Found", new[] { "%(Find_OutputEntry_PageCount)|%(Find_OutputEntry_Extension)|%(Link_OutputEntry_PageCount)" }, false, Guid.NewGuid()));
                    Activity root = run.Complete(run.Design(find, link, note), null).WorkflowDefinition;
                    return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Found)");
                }
            }
        }

        // Find Entry by path with the page count and extension columns, and on a shortcut it resolves with the page count,
        // sets each column's token to the document's value (the shortcut itself has none).
        [Fact]
        public void DesignedFindEntryGivesItsAdditionalColumns()
        {
            Assert.Equal("2|txt|2", ManagementHost.InServerDomain<IsolatedRun>("FindEntry").FindWithColumns());
        }
    }
}
