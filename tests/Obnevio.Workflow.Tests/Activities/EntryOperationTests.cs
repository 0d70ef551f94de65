using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.Versioning;
using Obnevio.Workflow.Activities.Versioning.Runtime;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's entry operations as their task modules run them against the repository stand-in: move and
    // shortcut into folders made on the way, version control and the version history read back.
    public class EntryOperationTests
    {
        private static ConnectionProfile Repository(out int documentId, out int folderId)
        {
            string name = "Entries" + Guid.NewGuid().ToString("N");
            Server.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile("entries", "localhost", name, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                folderId = LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null).ID;
                ILFDocument doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create("Invoice 7", db.GetEntryById(folderId) as ILFFolder, null, false);
                documentId = doc.ID;
            }
            return profile;
        }

        private static MoveEntryTaskResult Move(ConnectionProfile profile, int id, MoveEntryAction action, string path, EntryPathValidation validation)
        {
            MoveEntryTaskOptions options = new MoveEntryTaskOptions { Profile = new ObnevioTaskProfile { Profile = profile }, Entry = new ObnevioTaskEntry { Id = id } };
            options.Options.Action = action;
            options.Options.Destination = new EntryPath(path, validation);
            return (MoveEntryTaskResult)new MoveEntryTaskModule().Execute(options).Single();
        }

        private static List<object> Version<TModule>(ConnectionProfile profile, int id, Func<ObnevioTaskProfile, ObnevioTaskEntry, IObnevioTaskOptions> options, out List<object> warnings)
            where TModule : ObnevioTaskModuleBase, new()
        {
            using (TModule module = new TModule())
            {
                List<object> results = module.Execute(options(new ObnevioTaskProfile { Profile = profile }, new ObnevioTaskEntry { Id = id, FullPath = "entry " + id }));
                warnings = module.Warnings;
                return results;
            }
        }

        [Fact]
        public void DocumentIsMovedShortcutAndVersioned()
        {
            ConnectionProfile profile = Repository(out int documentId, out int folderId);

            MoveEntryTaskResult moved = Move(profile, documentId, MoveEntryAction.Move, "\\Cases\\2026", EntryPathValidation.CreateIt);
            Assert.True(moved.CreatedNew);
            Assert.Equal("\\Cases\\2026\\Invoice 7", moved.OutputEntry.FullPath);
            Assert.Equal("\\Cases\\2026", moved.ParentEntry.FullPath);
            MoveEntryTaskResult shortcut = Move(profile, documentId, MoveEntryAction.CreateShortcut, "\\Cases", EntryPathValidation.Abort);
            Assert.False(shortcut.CreatedNew);
            Assert.Equal("\\Cases\\Invoice 7", shortcut.OutputEntry.FullPath);

            Version<VersionControlTaskModule>(profile, documentId, (p, e) => new VersionControlTaskOptions
            {
                Profile = p, Entry = e, ActivityOptions = new VersionControlOptions { Comment = "approved", Labels = "final;;Q3" },
            }, out List<object> warnings);
            Assert.Empty(warnings);
            RetrieveVersionHistoryTaskResult history = (RetrieveVersionHistoryTaskResult)Version<RetrieveVersionHistoryTaskModule>(profile, documentId, (p, e) => new RetrieveVersionHistoryTaskOptions
            {
                Profile = p, Entry = e, Options = new RetrieveVersionHistoryOptions { WhichColumnsToShow = (int)(DocumentVersionColumns.Comments | DocumentVersionColumns.Labels) },
            }, out warnings).Single();
            Assert.Empty(warnings);
            Assert.Equal(new[] { "approved" }, history.ResultsByColumn.Values.First());
            Assert.Contains("approved", history.Summary.Plaintext);
            Assert.Contains("final", history.Summary.Plaintext);

            // A folder is not versioned: the task warns and does nothing.
            Version<VersionControlTaskModule>(profile, folderId, (p, e) => new VersionControlTaskOptions { Profile = p, Entry = e }, out warnings);
            Assert.Contains("entry " + folderId, Assert.Single(warnings).ToString());
        }

        [Fact]
        public void AbortingDestinationMustBeAnExistingFolder()
        {
            ConnectionProfile profile = Repository(out int documentId, out int folderId);
            Assert.Throws<FailedToValidateFolderStructureException>(() => Move(profile, documentId, MoveEntryAction.Copy, "\\Missing", EntryPathValidation.Abort));
            // A document standing at the path is no folder either.
            Assert.Throws<FailedToValidateFolderStructureException>(() => Move(profile, folderId, MoveEntryAction.Copy, "\\Inbox\\Invoice 7", EntryPathValidation.Abort));
            MoveEntryTaskResult copied = Move(profile, documentId, MoveEntryAction.Copy, "\\", EntryPathValidation.Abort);
            Assert.NotEqual(documentId, copied.OutputEntry.Id);
            Assert.Equal("\\Invoice 7", copied.OutputEntry.FullPath);
        }
    }
}
