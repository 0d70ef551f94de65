/*
 * Three xUnit tests, each creating a repository under a fresh unique name and seeding entries over
 * an LFSO 9 connection. Each then builds a sequential workflow linked to that repository's
 * connection profile and runs it on a task runtime server backed by a newly created task database.
 * Results are checked by reopening the repository, or through the static Seen fields that the
 * probe activities fill by resolving the tokens of the step named "Find". The last test changes
 * the process-wide default LFSO version and puts it back in a finally block.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's find entry steps through the task runtime against the repository stand-in: the entry found by its path
    // becomes the workflow's starting entry (change starting entry, bound to it), which the next step works on.
    public class FindEntryTests
    {
        [Fact]
        public void EntryFoundByPathBecomesTheStartingEntryOfTheNextStep()
        {
            // The "N" format gives 32 hex digits without hyphens. The name is unique per run and
            // names the repository, the external object and the published workflow.
            string name = "Find" + Guid.NewGuid().ToString("N");
            Server.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile("find", "localhost", name, "admin", "secret");
            // Disposing this connection before the server starts means the workflow reaches the
            // seeded entries only through its own profile.
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                // Inbox sits under the root, so the document's path is \Inbox\Invoice 7, the path
                // the find step searches.
                ILFFolder inbox = LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null);
                ((ILFDocument)db.CreateNewEntry(LFEntryType.Document)).Create("Invoice 7", inbox, null, false);
            }

            // The task database must be created before the server that is given it.
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            {
                // The profile's XML is stored as an external object under the repository name, the
                // same name the link below carries.
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() }, true);
                WorkflowConnectionProfile link = new WorkflowConnectionProfile { Id = 1, Name = name };
                SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                // The profile collection is attached to the workflow itself. Each step then refers
                // to the link through ProfileId.
                workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });
                FindEntryOptions find = new FindEntryOptions();
                // With FindById false, the search uses Path rather than an entry id.
                find.SearchInformation.FindById = false;
                find.SearchInformation.Path = "\\Inbox\\Invoice 7";
                workflow.Activities.Add(new FindEntryTaskActivity { Name = "Find", ProfileId = link.ProfileId, Options = find });
                ChangeStartingEntryActivity change = new ChangeStartingEntryActivity { Name = "Change", ProfileId = link.ProfileId };
                // The binding names the source by its activity Name, "Find", and its OutputEntry
                // property. Renaming the find step would leave this binding pointing at nothing.
                change.SetBinding(EntryInformation82.EntryInformationProperty, new ActivityBind("Find", "OutputEntry"));
                workflow.Activities.Add(change);
                // The shortcut step is given no entry of its own, so it works on the starting
                // entry the change step set. CreateIt makes \Cases if it is missing.
                MoveEntryOptions shortcut = new MoveEntryOptions { Action = MoveEntryAction.CreateShortcut, Destination = new EntryPath("\\Cases", EntryPathValidation.CreateIt) };
                workflow.Activities.Add(new MoveEntryTaskActivity { Name = "Shortcut", ProfileId = link.ProfileId, Options = shortcut });
                // IsType matches the exact type only, so the test fails unless Run hands back
                // WorkflowCompletedEventArgs.
                Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflow)));
            }

            // A shortcut at \Cases\Invoice 7 proves the whole chain: find, then change starting
            // entry, then shortcut.
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                Assert.True(connection.Repository.GetEntryByPath("\\Cases\\Invoice 7").IsShortcut);
        }

        // A shortcut found without resolving it has no template: the fields asked for come back empty and the entry is found.
        [Fact]
        public void FieldsOfAShortcutFoundUnresolvedAreEmpty()
        {
            string name = "FindShortcut" + Guid.NewGuid().ToString("N");
            Server.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile("find", "localhost", name, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                ILFDocument invoice = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                // The shortcut is created in the root and targets this document, so its own path
                // is \To Invoice 7.
                invoice.Create("Invoice 7", db.RootFolder, null, false);
                ((ILFShortcut)db.CreateNewEntry(LFEntryType.Shortcut)).Create("To Invoice 7", db.RootFolder, invoice, false);
            }

            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            {
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() }, true);
                WorkflowConnectionProfile link = new WorkflowConnectionProfile { Id = 1, Name = name };
                SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });
                FindEntryOptions find = new FindEntryOptions();
                find.SearchInformation.FindById = false;
                find.SearchInformation.Path = "\\To Invoice 7";
                // Amount is requested as a string field. The document has no template, so the
                // token stays empty.
                find.FieldOptions.Fields.Add(new Obnevio.Workflow.Activities.RetrieveFieldValue.FieldNameInformation("Amount", null, Obnevio.ComponentModel.FieldType.String));
                workflow.Activities.Add(new FindEntryTaskActivity { Name = "Find", ProfileId = link.ProfileId, Options = find });
                // The probe runs after the find step and copies its resolved tokens into
                // FindEntryProbe.Seen.
                workflow.Activities.Add(new FindEntryProbe { Name = "Probe" });
                Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflow)));
            }
            // "True" is the Entry Found token, then the literal pipe, then an empty Amount.
            Assert.Equal("True|", FindEntryProbe.Seen);
        }

        // Find entries lists a folder's children through the search service; the filter keeps the documents only,
        // and the count token the next step reads counts what the listing holds.
        [Fact]
        public void FindEntriesListsTheFolderChildrenOfTheChosenTypes()
        {
            string name = "Finds" + Guid.NewGuid().ToString("N");
            Server.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile("finds", "localhost", name, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                ILFFolder inbox = LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null);
                // The Old subfolder is a third child that the Documents filter must drop: three
                // children, two documents, so the count is "2".
                LFEntryHelper.CreateFolder(db, inbox, "Old", false, true, null);
                ((ILFDocument)db.CreateNewEntry(LFEntryType.Document)).Create("Invoice 7", inbox, null, false);
                ((ILFDocument)db.CreateNewEntry(LFEntryType.Document)).Create("Invoice 8", inbox, null, false);
            }

            // The server's UseLFSO option: listings go through LFSO 9.
            LfsoVersion version = ConnectionInfo.DefaultLFSOVersion;
            // This is a static, process-wide setting. It is saved first and restored in finally,
            // so a failed run does not leak the change into other tests.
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
                    FindEntriesOptions find = new FindEntriesOptions();
                    find.Search.FindById = false;
                    find.Search.Path = "\\Inbox";
                    // Children makes the step return the folder's contents rather than the folder
                    // entry itself.
                    find.Search.ReturnOption = FindEntriesReturnOptions.Children;
                    find.FilterOptions.Types = FindEntriesTypeOptions.Documents;
                    workflow.Activities.Add(new FindEntriesTaskActivity { Name = "Find", ProfileId = link.ProfileId, Options = find });
                    workflow.Activities.Add(new FindEntriesProbe { Name = "Probe" });
                    Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflow)));
                }
            }
            finally
            {
                ConnectionInfo.DefaultLFSOVersion = version;
            }
            // Seen is static and was written during the run, so it can be read after the server is
            // disposed.
            Assert.Equal("2", FindEntriesProbe.Seen);
        }
    }

    /// <summary>
    /// Test-only activity that resolves the find step's tokens when it executes and stores the text
    /// for the test to assert on.
    /// </summary>
    public class FindEntryProbe : System.Workflow.ComponentModel.Activity
    {
        /// <summary>
        /// Static so the test can read it after the runtime is gone. Each run overwrites it.
        /// </summary>
        public static string Seen;

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
        {
            // Token names begin with the find step's Name and an underscore, so they break if that
            // step is renamed.
            Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, "%(Find_Entry Found)|%(Find_Amount)");
            // Returning Closed finishes the probe within this single Execute call.
            return ActivityExecutionStatus.Closed;
        }
    }

    public class FindEntriesProbe : System.Workflow.ComponentModel.Activity
    {
        public static string Seen;

        protected override ActivityExecutionStatus Execute(ActivityExecutionContext context)
        {
            // Results Count resolves to how many entries the listing kept after filtering, for
            // example "2" for the two invoices.
            Seen = ActivityUtils.GetTokenService(context).ResolveTokens(this, "%(Find_Results Count)");
            return ActivityExecutionStatus.Closed;
        }
    }
}
