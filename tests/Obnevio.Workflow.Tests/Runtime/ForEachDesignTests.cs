using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.Common;
using Obnevio.Workflow.Activities.CreateToken;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Xunit;

namespace Obnevio.Workflow.Tests.Runtime
{
    // A designed for-each loop, published through the server, runs its body once per item; a step bound to the loop's
    // current entry reads the body's current item.
    public class ForEachDesignTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>Whether each document of the folder has its shortcut in \Cases after the run.</summary>
            public bool[] ShortcutEachEntryFound()
            {
                using (DesignedRun run = new DesignedRun(19109))
                {
                    MoveEntryTaskActivityProxy shortcut = new MoveEntryTaskActivityProxy { DisplayName = "Shortcut", ProfileId = run.Profile.ProfileId };
                    LfSequentialWorkflowProxy designed = LoopOverInbox(run, new[] { "Invoice 7", "Invoice 8" }, shortcut);
                    shortcut.Options = new MoveEntryOptions { Action = MoveEntryAction.CreateShortcut, Destination = new EntryPath("\\Cases", EntryPathValidation.CreateIt) };
                    run.Complete(designed, null);
                    return new[] { "\\Cases\\Invoice 7", "\\Cases\\Invoice 8" }.Select(path => run.Repository.FindPath(path)?.IsShortcut == true).ToArray();
                }
            }

            /// <summary>The template names of the folder's documents after a loop whose body assigns Invoice to each.</summary>
            public string[] TemplateEachEntryAssigned()
            {
                using (DesignedRun run = new DesignedRun(19961))
                {
                    run.Repository.AddTemplate("Invoice");
                    AssignTemplateActivityProxy assign = new AssignTemplateActivityProxy { DisplayName = "Assign", ProfileId = run.Profile.ProfileId };
                    LfSequentialWorkflowProxy designed = LoopOverInbox(run, new[] { "Bill 1", "Bill 2" }, assign);
                    assign.Template = new TemplateProxyOptions { Action = AssignTemplateAction.AssignByName, TemplateName = "Invoice" };
                    run.Complete(designed, null);
                    return new[] { "\\Inbox\\Bill 1", "\\Inbox\\Bill 2" }.Select(path => run.Repository.FindPath(path)).Select(bill => bill.TemplateId == 0 ? null : run.Repository.GetTemplate(bill.TemplateId).Name).ToArray();
                }
            }

            /// <summary>The names of the loop's current entries, pass by pass, after a loop over the folder's documents found sorted by name, descending.</summary>
            public string NamesOfEachPass()
            {
                using (DesignedRun run = new DesignedRun(19737))
                {
                    CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
                    note.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)%(Loop_CurrentEntry_Name)/" }, false, Guid.NewGuid()));
                    SortingProperty byName = new SortingProperty(SortingPropertyType.Column, LFColumnType.Name) { SortAscending = false };
                    Activity root = run.Complete(LoopOverInbox(run, new[] { "Memo A", "Memo C", "Memo B" }, note, byName), null).WorkflowDefinition;
                    return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)");
                }
            }

            /// <summary>
            /// The names of the loop's passes over \Inbox (the document A doc and B link, a shortcut to the document \Target) found
            /// with documents and document shortcuts, the shortcut kept or resolved.
            /// </summary>
            public string NamesOfDocumentsAndShortcuts(bool resolve)
            {
                using (DesignedRun run = new DesignedRun(resolve ? 25201 : 25200))
                {
                    CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
                    note.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)%(Loop_CurrentEntry_Name)/" }, false, Guid.NewGuid()));
                    var filter = new FindEntriesFilterOptions { Types = FindEntriesTypeOptions.Documents | FindEntriesTypeOptions.DocumentsShortcuts, ResolveDocumentShortcuts = resolve };
                    LfSequentialWorkflowProxy designed = LoopOverInbox(run, new[] { "A doc" }, note, filter: filter);
                    var target = run.Repository.Create(null, run.Repository.Root, "Target", Obnevio.RepositoryServer.EntryKind.Document, false);
                    run.Repository.Create(null, run.Repository.FindPath("\\Inbox"), "B link", Obnevio.RepositoryServer.EntryKind.Shortcut, false, targetId: target.Id);
                    Activity root = run.Complete(designed, null).WorkflowDefinition;
                    return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)");
                }
            }

            /// <summary>
            /// \Inbox holding the documents named, and a workflow whose Find Entries lists them (or the entries the filter asks for)
            /// and whose For Each Entry runs the body on each (bound to the loop's current entry), under the server's default
            /// connection setting; sorted as named, else by name.
            /// </summary>
            private static LfSequentialWorkflowProxy LoopOverInbox(DesignedRun run, string[] documents, IActivityProxyEx body, SortingProperty sort = null, FindEntriesFilterOptions filter = null)
            {
                var inbox = run.Repository.Create(null, run.Repository.Root, "Inbox", Obnevio.RepositoryServer.EntryKind.Folder, false);
                foreach (string name in documents)
                    run.Repository.Create(null, inbox, name, Obnevio.RepositoryServer.EntryKind.Document, false);
                FindEntriesActivityProxy find = new FindEntriesActivityProxy { DisplayName = "Find", ProfileId = run.Profile.ProfileId };
                find.EntryPath.FindById = false;
                find.EntryPath.Path = "\\Inbox";
                find.FilterOptions = filter ?? new FindEntriesFilterOptions { Types = FindEntriesTypeOptions.Documents };
                if (sort != null)
                    find.SortingPriority.SortPriorityList.Add(sort);
                ForEachEntryActivityProxy loop = new ForEachEntryActivityProxy { DisplayName = "Loop" };
                LfSequentialWorkflowProxy designed = run.Design(find, loop);
                loop.SetBinding(ForEachActivityProxyBase.CollectionPropertyName, new ActivityBindingProxy(find, "OutputEntries"));
                loop.AddChild(body);
                body.SetBinding("EntryInformation", new ActivityBindingProxy(loop, ForEachEntryActivityProxy.CurrentEntryPropertyName));
                return designed;
            }

            /// <summary>
            /// Seen after a for-each-row loop over a search's results (all rows, with the template's name), noting each pass's row
            /// by its tokens; then Listed after a for-each-entry loop over them, noting each pass's template name.
            /// </summary>
            public string LoopOverSearchResults()
            {
                using (DesignedRun run = new DesignedRun(19401))
                {
                    var inbox = run.Repository.Create(null, run.Repository.Root, "Inbox", Obnevio.RepositoryServer.EntryKind.Folder, false);
                    run.Repository.Create(null, inbox, "Invoice 7", Obnevio.RepositoryServer.EntryKind.Document, false);
                    var invoice = run.Repository.Create(null, inbox, "Invoice 8", Obnevio.RepositoryServer.EntryKind.Document, false);
                    run.Repository.SetTemplate(null, invoice, run.Repository.AddTemplate("Invoice").Id);
                    SearchActivityProxy search = new SearchActivityProxy { DisplayName = "Search", ProfileId = run.Profile.ProfileId, Query = new AdvancedQuery("{LF:Name=\"Invoice*\"}", false), ResultSetSize = new ResultSetSize { Rows = ResultSetSizeType.AllRows } };
                    search.AdditionalColumns.Columns.Add((int)LFColumnType.TemplateName);
                    ForEachResultActivityProxy loop = new ForEachResultActivityProxy { DisplayName = "Loop" };
                    ForEachEntryActivityProxy entries = new ForEachEntryActivityProxy { DisplayName = "Entries" };
                    LfSequentialWorkflowProxy designed = run.Design(search, loop, entries);
                    loop.SetBinding(ForEachActivityProxyBase.CollectionPropertyName, new ActivityBindingProxy(search, "OutputEntries"));
                    entries.SetBinding(ForEachActivityProxyBase.CollectionPropertyName, new ActivityBindingProxy(search, "OutputEntries"));
                    CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
                    note.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)%(Loop_Full Path)=%(Loop_ID)/" }, false, Guid.NewGuid()));
                    loop.AddChild(note);
                    CreateTokenActivityProxy list = new CreateTokenActivityProxy { DisplayName = "List" };
                    list.CreateToken.Add(new CreateTokenInformation("Listed", new[] { "%(Listed)%(Entries_CurrentEntry_TemplateName)/" }, false, Guid.NewGuid()));
                    entries.AddChild(list);
                    // The server's UseLFSO option: the search's listing goes through LFSO 9.
                    ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                    Activity root = run.Complete(designed, null).WorkflowDefinition;
                    return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)|%(Listed)");
                }
            }

            /// <summary>Seen after a for-each-row loop over a search's results with the Signature Date column, which the unsigned document found has no value in.</summary>
            public string LoopOverSearchResultsWithAnEmptyDateColumn()
            {
                using (DesignedRun run = new DesignedRun(19463))
                {
                    var inbox = run.Repository.Create(null, run.Repository.Root, "Inbox", Obnevio.RepositoryServer.EntryKind.Folder, false);
                    run.Repository.Create(null, inbox, "Invoice 7", Obnevio.RepositoryServer.EntryKind.Document, false);
                    SearchActivityProxy search = new SearchActivityProxy { DisplayName = "Search", ProfileId = run.Profile.ProfileId, Query = new AdvancedQuery("{LF:Name=\"Invoice*\"}", false), ResultSetSize = new ResultSetSize { Rows = ResultSetSizeType.AllRows } };
                    search.AdditionalColumns.Columns.Add((int)LFColumnType.SignatureDate);
                    ForEachResultActivityProxy loop = new ForEachResultActivityProxy { DisplayName = "Loop" };
                    LfSequentialWorkflowProxy designed = run.Design(search, loop);
                    loop.SetBinding(ForEachActivityProxyBase.CollectionPropertyName, new ActivityBindingProxy(search, "OutputEntries"));
                    CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
                    note.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)%(Loop_ID)/" }, false, Guid.NewGuid()));
                    loop.AddChild(note);
                    ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                    Activity root = run.Complete(designed, null).WorkflowDefinition;
                    return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)");
                }
            }

            /// <summary>Seen after a for-each-value loop over the values of Items (Pen, Ink).</summary>
            public string LoopOverValues()
            {
                ForEachValueActivityProxy loop = new ForEachValueActivityProxy { DisplayName = "Loop", Collection = new List<string> { "%(Items)" } };
                return RunLoop(19110, loop, "CurrentValue", new[] { "Pen", "Ink" });
            }

            /// <summary>Seen after a for-each-file loop over the Windows folder.</summary>
            public string LoopOverFiles(string folder)
            {
                ForEachFileActivityProxy loop = new ForEachFileActivityProxy { DisplayName = "Loop" };
                loop.Options.TokenObjectType = ForEachFileObjectType.WindowsDirectory;
                loop.Options.TokenValue = folder;
                return RunLoop(19111, loop, null, new string[0]);
            }

            /// <summary>
            /// Publishes NewItems (the multi-value token Items), then the loop whose body appends the loop's current item (or
            /// x) and "/" to the token Seen, runs it and gives Seen.
            /// </summary>
            private static string RunLoop(int port, ForEachActivityProxyBase loop, string currentItem, string[] items)
            {
                using (DesignedRun run = new DesignedRun(port))
                {
                    CreateTokenActivityProxy newItems = new CreateTokenActivityProxy { DisplayName = "NewItems" };
                    newItems.CreateToken.Add(new CreateTokenInformation("Items", items, true, Guid.NewGuid()));
                    CreateTokenActivityProxy note = new CreateTokenActivityProxy { DisplayName = "Note" };
                    note.CreateToken.Add(new CreateTokenInformation("Seen", new[] { "%(Seen)" + (currentItem == null ? "x" : "%(Loop_" + currentItem + ")") + "/" }, false, Guid.NewGuid()));
                    LfSequentialWorkflowProxy designed = run.Design(newItems, loop);
                    loop.AddChild(note);
                    bool unrestricted = (bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing);
                    ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing, true);
                    try
                    {
                        Activity root = run.Complete(designed, null).WorkflowDefinition;
                        return WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Seen)");
                    }
                    finally
                    {
                        ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing, unrestricted);
                    }
                }
            }
        }

        // Find entries lists a folder's documents, and the loop's body makes a shortcut of each, its entry bound to the
        // loop's current entry.
        [Fact]
        public void DesignedLoopRunsItsBodyOnEachEntryFound()
        {
            Assert.Equal(new[] { true, true }, ManagementHost.InServerDomain<IsolatedRun>("Entries").ShortcutEachEntryFound());
        }

        // A loop whose body assigns a template (its options cloned for each pass) assigns it to each entry found.
        [Fact]
        public void DesignedLoopAssignsTheTemplateToEachEntryFound()
        {
            Assert.Equal(new[] { "Invoice", "Invoice" }, ManagementHost.InServerDomain<IsolatedRun>("Templates").TemplateEachEntryAssigned());
        }

        // Under the server's default connection setting, Find Entries lists the folder's documents in its sort order (by
        // name, descending) and the loop runs its passes in that order.
        [Fact]
        public void DesignedLoopRunsItsPassesInTheSortOrder()
        {
            Assert.Equal("Memo C/Memo B/Memo A/", ManagementHost.InServerDomain<IsolatedRun>("Names").NamesOfEachPass());
        }

        // Under the server's default connection setting, Find Entries lists a folder's document shortcut with its documents,
        // kept as the shortcut or resolved to the document it points to, and the loop runs a pass on each.
        [Theory]
        [InlineData(false, "A doc/B link/")]
        [InlineData(true, "A doc/Target/")]
        public void DesignedLoopRunsOnTheDocumentShortcutsFoundKeptOrResolved(bool resolve, string seen)
        {
            Assert.Equal(seen, ManagementHost.InServerDomain<IsolatedRun>("Shortcuts").NamesOfDocumentsAndShortcuts(resolve));
        }

        // Designed for-each-row and for-each-entry loops over the results of a search run their body once per entry found,
        // the row's columns its tokens.
        [Fact]
        public void DesignedLoopsOverSearchResultsGiveEachPassItsRowsTokens()
        {
            Assert.Equal("\\Inbox\\Invoice 7=3/\\Inbox\\Invoice 8=4/|/Invoice/", ManagementHost.InServerDomain<IsolatedRun>("Search").LoopOverSearchResults());
        }

        // A designed for-each-row loop over a search's results runs on the row of an entry that has no value in the
        // search's date column.
        [Fact]
        public void DesignedLoopOverSearchResultsRunsOnARowWithAnEmptyDateColumn()
        {
            Assert.Equal("3/", ManagementHost.InServerDomain<IsolatedRun>("EmptyDate").LoopOverSearchResultsWithAnEmptyDateColumn());
        }

        // A designed for-each-value loop over a multi-value token runs its body once per value, its CurrentValue the value.
        [Fact]
        public void DesignedValueLoopRunsItsBodyOnEachValue()
        {
            Assert.Equal("Pen/Ink/", ManagementHost.InServerDomain<IsolatedRun>("Values").LoopOverValues());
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
            Assert.Equal("x/x/", ManagementHost.InServerDomain<IsolatedRun>("Files").LoopOverFiles(folder));
        }
    }
}
