using System;
using System.Collections.Generic;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A designed for-each loop is published with its body in the container the loop names, which the runtime loop
    // runs once per item; a step bound to the loop's current entry reads the body's current item.
    public class ForEachDesignTests
    {
        // Find entries lists a folder's documents, and the loop's body makes a shortcut of each, its entry bound to the
        // loop's current entry (listings through LFSO 9, the server's UseLFSO option, as in FindEntryTests).
        [Fact]
        public void DesignedLoopRunsItsBodyOnEachEntryFound()
        {
            string name = "Loop" + Guid.NewGuid().ToString("N");
            Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(name, "admin", "secret");
            ConnectionProfile profile = new ConnectionProfile("loop", "localhost", name, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                ILFFolder inbox = LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null);
                ((ILFDocument)db.CreateNewEntry(LFEntryType.Document)).Create("Invoice 7", inbox, null, false);
                ((ILFDocument)db.CreateNewEntry(LFEntryType.Document)).Create("Invoice 8", inbox, null, false);
            }
            WorkflowConnectionProfile link = new WorkflowConnectionProfile { Id = 1, Name = name };
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Shortcuts" };
            FindEntriesActivityProxy find = new FindEntriesActivityProxy { DisplayName = "Find", ProfileId = link.ProfileId };
            find.EntryPath.FindById = false;
            find.EntryPath.Path = "\\Inbox";
            find.FilterOptions.Types = FindEntriesTypeOptions.Documents;
            ForEachEntryActivityProxy loop = new ForEachEntryActivityProxy { DisplayName = "Loop" };
            loop.SetBinding(ForEachActivityProxyBase.CollectionPropertyName, new ActivityBindingProxy(find, "OutputEntries"));
            MoveEntryTaskActivityProxy shortcut = new MoveEntryTaskActivityProxy { DisplayName = "Shortcut", ProfileId = link.ProfileId };
            shortcut.Options = new MoveEntryOptions { Action = MoveEntryAction.CreateShortcut, Destination = new EntryPath("\\Cases", EntryPathValidation.CreateIt) };
            shortcut.SetBinding("EntryInformation", new ActivityBindingProxy(loop, ForEachEntryActivityProxy.CurrentEntryPropertyName));
            designed.AddChild(find);
            designed.AddChild(loop);
            loop.AddChild(shortcut);

            LfsoVersion version = ConnectionInfo.DefaultLFSOVersion;
            ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
            try
            {
                TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
                tasks.Create("workflowTasks");
                using (Server server = new Server(tasks))
                {
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() }, true);
                    Activity workflow = new ProxyPublisher().Publish(designed);
                    workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });
                    Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflow)));
                }
            }
            finally
            {
                ConnectionInfo.DefaultLFSOVersion = version;
            }
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                Assert.True(connection.Repository.GetEntryByPath("\\Cases\\Invoice 7").IsShortcut);
                Assert.True(connection.Repository.GetEntryByPath("\\Cases\\Invoice 8").IsShortcut);
            }
        }

        // A designed for-each-value loop over a multi-value token runs its body once per value, its CurrentValue the value.
        [Fact]
        public void DesignedValueLoopRunsItsBodyOnEachValue()
        {
            ForEachValueActivityProxy loop = new ForEachValueActivityProxy { DisplayName = "Loop", Collection = new List<string> { "%(Items)" } };
            Assert.Equal("Pen/Ink/", RunLoop(loop, "CurrentValue", new[] { "Pen", "Ink" }));
        }

        // A designed for-each-file loop over a Windows folder (the server allowing unrestricted file processing) runs
        // its body once per file in it.
        [Fact]
        public void DesignedFileLoopRunsItsBodyOnEachFileOfAFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
            ForEachFileActivityProxy loop = new ForEachFileActivityProxy { DisplayName = "Loop" };
            loop.Options.TokenObjectType = ForEachFileObjectType.WindowsDirectory;
            loop.Options.TokenValue = folder;
            Assert.Equal("x/x/", RunLoop(loop, null, new string[0]));
        }

        // Publishes NewItems (the multi-value token Items), then the loop whose body appends the loop's current item (or x)
        // and "/" to the token Seen, runs it and gives Seen.
        private static string RunLoop(ForEachActivityProxyBase loop, string currentItem, string[] items)
        {
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Loops" };
            CreateTokenActivityProxy newItems = new CreateTokenActivityProxy { DisplayName = "NewItems" };
            newItems.CreateToken.Add(new CreateTokenInformation("Items", items, true, Guid.NewGuid()));
            CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
            note.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)" + (currentItem == null ? "x" : "%(Loop_" + currentItem + ")") + "/" }, false, Guid.NewGuid()));
            designed.AddChild(newItems);
            designed.AddChild(loop);
            loop.AddChild(note);
            using (Server server = new Server())
            {
                bool unrestricted = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing);
                ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing, true);
                try
                {
                    Activity workflow = new ProxyPublisher().Publish(designed);
                    WorkflowCompletedEventArgs completed = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish("Loops" + Guid.NewGuid().ToString("N"), workflow)));
                    return WorkflowTokenManager.ForActivity(completed.WorkflowDefinition).ResolveTokens(completed.WorkflowDefinition, "%(Seen)");
                }
                finally
                {
                    ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing, unrestricted);
                }
            }
        }
    }
}
