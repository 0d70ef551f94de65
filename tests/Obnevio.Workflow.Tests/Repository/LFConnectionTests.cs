using System;
using System.Linq;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Connection.Utilities;
using Obnevio.RepositoryServer;
using Xunit;

namespace Obnevio.Workflow.Tests.Repository
{
    // The runtime reaches the repository through 007's LFConnection, opened from a connection profile
    // whose server is this machine; once through the COM library wrappers (LFSO 9.0) and once through
    // the .NET client wrappers (Repository Access, the type that CurrentRAType names).
    public class LFConnectionTests
    {
        static LFConnection Open(LfsoVersion version)
        {
            string name = "Jobs" + (int)version;
            if (!Server.Open("localhost").Repositories.Any(r => r.Name == name))
            {
                var repository = Server.Open("localhost").CreateRepository(name, "admin", "secret");
                repository.AddField("Amount", 4);
                repository.AddField("Customer", 1);
                repository.AddTemplate("Invoice", "Amount", "Customer");
            }
            var profile = new ConnectionProfile("jobs", "localhost", name, "admin", "secret");
            return LFConnection.OpenConnection(profile.ToConnectionInfo(), version);
        }

        [Theory]
        [InlineData(LfsoVersion.Lfso90)]
        [InlineData(LfsoVersion.RepositoryAccess102)]
        public void FolderAndDocumentAreFiledFoundMovedAndDeleted(LfsoVersion version)
        {
            using (LFConnection connection = Open(version))
            {
                LFDatabase db = connection.Repository;
                Assert.Equal("localhost", db.ServerName);
                ILFFolder cases = LFEntryHelper.CreateFolder(db, db.RootFolder, "Cases", false, true, null);
                ILFFolder done = LFEntryHelper.CreateFolder(db, db.RootFolder, "Done", false, true, null);
                // A folder that already stands at the path is the one returned, not a renamed copy.
                Assert.Equal(cases.ID, LFEntryHelper.CreateFolder(db, db.RootFolder, "Cases", true, true, null).ID);

                var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create("Invoice 7", cases, null, false);
                LFFieldData fields = doc.FieldData;
                fields.Template = db.GetTemplateByName("Invoice");
                fields.SetFieldValue("Customer", "Acme");
                fields.SetFieldValue("Amount", 1200);
                fields.Update();

                var options = new LFSearchOptions { Command = "{[Invoice]:[Customer]=\"Acme\"} & {LF:LOOKIN=\"\\Cases\"}" };
                ILFEntry found = db.RunSearch(options, new LFSearchProgress()).Single();
                Assert.Equal(doc.ID, found.ID);
                Assert.Equal("1200", ((ILFDocument)found).FieldData.GetFieldValueAsString("Amount"));

                found.Move(done, false);
                Assert.Equal("\\Done\\Invoice 7", db.GetEntryById(doc.ID).FullPath);

                found.Delete();
                Assert.False(db.TryGetEntryById(doc.ID, out ILFEntry gone));
                // A missing entry is the repository's "entry not found" (9001) whichever library reports it.
                Exception missing = Record.Exception(() => db.GetEntryByPath("\\Done\\Invoice 7"));
                Assert.Equal(9001, new LFSOException(missing).ErrorCode);
            }
        }

        // A query's rows are read from the result after RunQuery has returned it (the .NET client wrappers).
        [Fact]
        public void QueryRowsAreReadAfterRunQueryReturns()
        {
            using (LFConnection connection = Open(LfsoVersion.RepositoryAccess102))
            {
                LFDatabase db = connection.Repository;
                LFEntryHelper.CreateFolder(db, db.RootFolder, "Queried", true, true, null);
                Assert.Equal(new[] { "Queried" }, LfqlQueryUtil.RunSingleColumnQuery(db, "SELECT id, name FROM ENTRY WHERE {LF:Name=\"Queried\"}"));
            }
        }

        // A page's annotations of one type are counted and found by their 1-based index among that type.
        [Fact]
        public void PageAnnotationsOfATypeAreCountedAndFound()
        {
            using (LFConnection connection = Open(LfsoVersion.RepositoryAccess102))
            {
                LFDatabase db = connection.Repository;
                var doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create("Annotated", db.RootFolder, null, true);
                LFPage page = doc.Pages.CreateNewPage(1);
                LFAnnotation line = page.AddAnnotation(LFAnnotationType.Line);
                page.Update();

                Assert.Equal(1, page.GetAnnotationCount(LFAnnotationType.Line));
                Assert.Equal(line.ID, page.GetAnnotation(LFAnnotationType.Line, 1).ID);
            }
        }

        // A trustee's attribute set through the connection is kept once the trustee is updated.
        [Fact]
        public void TrusteeAttributeIsKeptByUpdate()
        {
            using (LFConnection connection = Open(LfsoVersion.RepositoryAccess102))
            {
                ILFSecurableTrustee admin = connection.Repository.GetTrusteeByName("admin");
                admin.SetAttribute("Department", "Sales");
                admin.Update();

                Assert.Equal("Sales", connection.Repository.GetTrusteeByName("admin").GetAttribute("Department"));
            }
        }

        // The script API's reflected connections (ConnectRA90 and the like) find an entry through the
        // library's own Entry type, called with the session that the connection holds.
        [Fact]
        public void ReflectedConnectionFindsAnEntry()
        {
            using (LFConnection connection = Open(LfsoVersion.RepositoryAccess90))
            {
                Assert.NotNull(connection.Repository.GetEntryByPath("\\"));
            }
        }

        // TryGetEntryById answers false only for an entry that does not exist; an entry the user
        // may not see is an error that reaches the caller.
        [Fact]
        public void TryGetEntryByIdHidesOnlyMissingEntries()
        {
            var repository = Server.Open("localhost").CreateRepository("Rights", "admin", "secret");
            Trustee clerk = repository.AddUser("clerk", "pw");
            Entry secret = repository.Create(null, repository.Root, "Secret", EntryKind.Folder, false);
            secret.Acl.Add(new Ace { TrusteeSid = clerk.Sid, Deny = Rights.Browse });

            var profile = new ConnectionProfile("clerk", "localhost", "Rights", "clerk", "pw");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                Assert.False(connection.Repository.TryGetEntryById(secret.Id + 1000, out ILFEntry missing));
                Exception denied = Record.Exception(() => connection.Repository.TryGetEntryById(secret.Id, out ILFEntry hidden));
                Assert.Equal(ErrorCodes.AccessDenied, new LFSOException(denied).ErrorCode);
            }
        }
    }
}
