/*
 * Runs a designed workflow to completion on four documents, then searches its instances page by
 * page through the management connection and through the designer's search pane, inside a separate
 * server domain. SearchRuns records each step as a line of text, and the test compares all the
 * lines at once, so one mismatch shows the whole trace. Search wraps the FilterInstances command:
 * a result with a pending download is fetched as filter results, and a result without one gives an
 * empty page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Search;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The server's instance search (its given SQL Server text on the PostgreSQL stand-in) finds the runs of a workflow by
    // name, status and starting entry, page after page, among the active and the archived instances; the designer's
    // search lists them in its results pane, each with its starting entry's full path, and a double click there opens one.
    public class InstanceSearchTests : IClassFixture<EditControlTests.Display>
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] SearchRuns()
            {
                // Everything below uses this run's server, repository and registration, all
                // released when the block ends.
                using (DesignedRun run = new DesignedRun(19503))
                {
                    LfSequentialWorkflowProxy designed = run.Design();
                    Entry inbox = run.Repository.Create(null, run.Repository.Root, "Inbox", EntryKind.Folder, false);
                    // The three invoices go in the root folder and the receipt goes in Inbox. Each
                    // document is completed by one instance of the designed workflow.
                    foreach (string name in new[] { "Invoice 1", "Invoice 2", "Invoice 3", "Receipt 1" })
                        run.Complete(designed, run.Repository.Create(null, name == "Receipt 1" ? inbox : run.Repository.Root, name, EntryKind.Document, false));
                    var found = new List<string>();
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, run.Registration, "Search test"))
                    {
                        connection.Connect();
                        foreach (ArchiveStatus archive in new[] { ArchiveStatus.Active, ArchiveStatus.Archived })
                        {
                            // Invoice* is matched only against the starting entry, and each page
                            // holds two results. Three matching runs therefore give pages of 2, 1
                            // and 0, and the empty page ends the loop. Receipt 1 never matches.
                            var options = new FilterOptions { WorkflowName = run.Name, Statuses = new[] { WorkflowStatusProxy.Completed }, EntryName = "Invoice*",
                                EntryNameOnlyForStartingEntry = true, ArchiveStatus = archive, PageSize = 2 };
                            List<FilterResult> page;
                            do
                            {
                                page = Search(connection, options);
                                found.Add(archive + ": " + string.Join(", ", page.Select(result => result.InstanceData.StartingEntryName + " " + result.InstanceData.InstanceStatus)));
                                // The last result's Id becomes SearchId, the key the next page
                                // starts after. An empty page leaves the type's default value, and
                                // the loop stops on that page anyway.
                                options.SearchId = page.Select(result => result.Id).LastOrDefault();
                            }
                            while (page.Count > 0);
                        }
                        // Every instance completed, so no run is idle and the count is expected to
                        // be 0.
                        found.Add("Idle: " + Search(connection, new FilterOptions { WorkflowName = run.Name, Statuses = new[] { WorkflowStatusProxy.Idle } }).Count);
                    }

                    // The designer's search pane: the workflow's name typed, Include Running Workflows unchecked in its menu, Search
                    // clicked; the ended runs are listed in the results pane and a double click opens the first.
                    WFSettings.Current = WFSettings.Current ?? new WFSettings();
                    using (MainForm form = new MainForm())
                    using (var finished = new ManualResetEvent(false))
                    {
                        DUIManager.Instance.Initialize(form);
                        // The designer is pointed at this run's server before any search starts.
                        WorkflowApplication.Default.Registration = run.Registration;
                        Exception error = null;
                        // The handler stores any error carried in Value before signalling, so it
                        // can be checked after the wait.
                        SearchManager.Instance.SearchFinished += (s, e) => { error = e.Value; finished.Set(); };
                        SearchContainer pane = DUIManager.Instance.SearchControl;
                        // A healthy-connection notification is sent to the pane before the search
                        // runs.
                        pane.ProcessNotification(new Notifications.ConnectionHealthNotification(true));
                        pane.LoadFilterOptions(new SearchFilterOptions { WorkflowName = run.Name });
                        // The menu's item as a click on it tells it (Mono's PerformClick does not reach the menu's ItemClicked).
                        typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                            .Invoke(pane.ContextMenuStrip, new object[] { new ToolStripItemClickedEventArgs(pane.ContextMenuStrip.Items["uxIncludeRunningWorkflows"]) });
                        // The pane must have exactly one button, Search. Single throws if the
                        // layout has more.
                        pane.Controls.OfType<Button>().Single().PerformClick();
                        Assert.True(finished.WaitOne(TimeSpan.FromSeconds(30)));
                        Assert.Null(error);
                        // DoEvents lets the form apply the posted results before the list is read.
                        Application.DoEvents();
                        ListView list = DUIManager.Instance.SearchResults.Controls.OfType<ListView>().Single();
                        // The third column holds the starting entry's full path. Only the workflow
                        // name is filtered here, so all four ended runs are listed, the receipt
                        // included.
                        found.Add("Listed: " + string.Join(", ", list.Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text)));
                        list.Items[0].Selected = true;
                        // The protected OnDoubleClick is invoked by reflection after the first row
                        // is selected, as a double click on it would.
                        typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
                        // This loop runs at most 600 rounds of 50 ms, about thirty seconds,
                        // pumping messages until a details view opens.
                        for (int wait = 0; wait < 600 && !DUIManager.Instance.Items.OfType<DUIInstanceDetails>().Any(); wait++)
                        {
                            Thread.Sleep(50);
                            Application.DoEvents();
                        }
                        DUIInstanceDetails details = Assert.Single(DUIManager.Instance.Items.OfType<DUIInstanceDetails>());
                        // The opened view must belong to the instance held in the first row's tag.
                        found.Add("Opened: " + (details.Details.InstanceId == ((SearchResult)list.Items[0].Tag).WorkflowInstance.InstanceId));
                    }
                    return found.ToArray();
                }
            }

            // The server's search as the designer's tracking calls it (FilterInstances), the results with their paging key.
            private static List<FilterResult> Search(WorkflowConnection connection, FilterOptions options)
            {
                var command = new OperationCommand(KnownOperation.FilterInstances);
                command.SetParameter("Value", options);
                OperationResult result = connection.ExecuteCommand(command);
                // A result without a pending download means no matches. The empty list it returns
                // ends the paging loop.
                return result.PendingDownload.HasValue ? connection.TransferItems<FilterResult>(new ItemData { TransferId = result.PendingDownload.Value }) : new List<FilterResult>();
            }
        }

        [Fact]
        public void RunsAreFoundPageAfterPageAndOpened()
        {
            // Each archive state yields pages of 2, 1 and 0 invoices in name order, and the pane
            // lists the receipt as well.
            Assert.Equal(new[]
            {
                "Active: Invoice 1 Completed, Invoice 2 Completed", "Active: Invoice 3 Completed", "Active: ",
                "Archived: Invoice 1 Completed, Invoice 2 Completed", "Archived: Invoice 3 Completed", "Archived: ",
                "Idle: 0",
                @"Listed: \Invoice 1, \Invoice 2, \Invoice 3, \Inbox\Receipt 1",
                "Opened: True",
            }, ManagementHost.InServerDomain<IsolatedRun>("Search").SearchRuns());
        }
    }
}
