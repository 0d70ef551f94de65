/*
 * Tests the running activities report's results window and the manager behind it. In the first two
 * tests a WorkflowReportCollection reaches DUIRunningActivitiesResults.UpdateResults, first in the
 * first list and then, after AddResult gives it more versions, in the second list. The tests then
 * read the TreeGridView the window builds. The first test also drives the grid's chart menu and
 * draws the StackedStatusGraph it adds to DUIManager's Items. The third test stops the manager's
 * report in its starting event to read the filter it would search with. WFSettings.Current and
 * DUIManager.Instance are static state that each window test sets before use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The running activities report's window: the server's lines of a workflow's two versions make one row with
    // its versions under it, and the chart menu charts the selected workflow (its bar drawn).
    public class RunningActivitiesReportTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void AWorkflowsVersionsAreSummedAndCharted()
        {
            // Settings left by an earlier test are kept; new ones are made only when none exist.
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                // The chart menu later adds its graph to this manager's Items list, which is where
                // the test looks for it.
                DUIManager.Instance.Initialize(form);
                var manager = new RunningActivitiesManager { CurrentSearch = new SearchFilterOptions() };
                var results = new DUIRunningActivitiesResults(manager);
                DUIManager.Instance.Items.Add(results);
                // Version 1 brings Count 3 and no executing or canceled activities.
                var workflow = new WorkflowReportCollection(new RunningActivitiesResult(new RunningActivityFullData { Id = 7, Name = "Invoices", Version = 1, Count = 3, FinishedCount = 3 }));
                results.UpdateResults(new List<WorkflowReportCollection> { workflow }, new List<WorkflowReportCollection>());
                // The same collection gains version 2 and is passed again in the second list, so
                // the window's row must take the new version in.
                workflow.AddResult(new RunningActivitiesResult(new RunningActivityFullData { Id = 7, Name = "Invoices", Version = 2, Count = 2, ExecutingCount = 1, CanceledCount = 1 }));
                results.UpdateResults(new List<WorkflowReportCollection>(), new List<WorkflowReportCollection> { workflow });

                var grid = results.Controls.OfType<Obnevio.UI.TreeGridView>().Single();
                // Cell 2 sums Count over both versions: 3 + 2 = 5. Cell 3's 1 comes from version 2
                // alone, since version 1 sets neither ExecutingCount nor CanceledCount.
                Assert.Equal(5, grid.Rows[0].Cells[2].Value);
                Assert.Equal(1, grid.Rows[0].Cells[3].Value);

                // The chart item charts the selected row, so the workflow row must be selected
                // before the click.
                grid.Rows[0].Selected = true;
                ContextMenuStrip menu = grid.ContextMenuStrip;
                ToolStripMenuItem charts = menu.Items.OfType<ToolStripMenuItem>().Single(item => item.Name == "uxCharts");
                charts.DropDownItems["uxCreateStatusesChart"].PerformClick();
                StackedStatusGraph chart = Assert.Single(DUIManager.Instance.Items.OfType<StackedStatusGraph>());
                // The chart gets one result for the workflow row, carrying the summed Count of 5,
                // not one result per version.
                Assert.Equal(5, Assert.Single(chart.Results).Count);
                using (var bitmap = new System.Drawing.Bitmap(640, 480))
                {
                    // The chart is sized to the bitmap before drawing, so the 640 by 480 rectangle
                    // covers the whole control.
                    chart.Size = bitmap.Size;
                    chart.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, 640, 480));
                    // The point (320, 300) lies in the lower middle of the chart, where a drawn
                    // bar should leave a colour other than white.
                    Assert.NotEqual(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(320, 300).ToArgb());
                }
            }
        }

        // Versions the search reports later, the first workflow's versions shown: each workflow's rows are its versions, once.
        [Fact]
        public void VersionsReportedLaterReplaceTheWorkflowsVersionRows()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm())
            {
                DUIManager.Instance.Initialize(form);
                var results = new DUIRunningActivitiesResults(new RunningActivitiesManager { CurrentSearch = new SearchFilterOptions() });
                DUIManager.Instance.Items.Add(results);
                // Invoices starts with versions 1 and 2, and Orders with version 1.
                var invoices = new WorkflowReportCollection(new RunningActivitiesResult(new RunningActivityFullData { Id = 7, Name = "Invoices", Version = 1, Count = 1 }));
                invoices.AddResult(new RunningActivitiesResult(new RunningActivityFullData { Id = 7, Name = "Invoices", Version = 2, Count = 1 }));
                var orders = new WorkflowReportCollection(new RunningActivitiesResult(new RunningActivityFullData { Id = 8, Name = "Orders", Version = 1, Count = 1 }));
                results.UpdateResults(new List<WorkflowReportCollection> { invoices, orders }, new List<WorkflowReportCollection>());
                var grid = results.Controls.OfType<Obnevio.UI.TreeGridView>().Single();
                // Expanding shows the first workflow's version rows before the second update
                // arrives.
                grid.Nodes[0].Expand();

                invoices.AddResult(new RunningActivitiesResult(new RunningActivityFullData { Id = 7, Name = "Invoices", Version = 3, Count = 1 }));
                orders.AddResult(new RunningActivitiesResult(new RunningActivityFullData { Id = 8, Name = "Orders", Version = 2, Count = 1 }));
                results.UpdateResults(new List<WorkflowReportCollection>(), new List<WorkflowReportCollection> { invoices, orders });

                // Each row's Tag holds its RunningActivitiesResult. Invoices must list 1, 2, 3
                // once each after the update, with no second copy of versions 1 and 2.
                Assert.Equal(new[] { 1, 2, 3 }, grid.Nodes[0].Nodes.Select(row => ((RunningActivitiesResult)row.Tag).Version));
                // Orders was not expanded, yet its rows must still be 1 and 2.
                Assert.Equal(new[] { 1, 2 }, grid.Nodes[1].Nodes.Select(row => ((RunningActivitiesResult)row.Tag).Version));
            }
        }

        // The activity filter as the report starts: a trailing asterisk stays one asterisk, and a lone asterisk stays alone.
        [Theory]
        [InlineData("Assign*")]
        [InlineData("*")]
        public void AnActivityFilterKeepsItsAsterisks(string activity)
        {
            var manager = new RunningActivitiesManager();
            string searched = null;
            // The handler records the filter the report was about to run with and sets Cancel.
            // searched starts as null, so a handler that never ran fails the assertion.
            manager.ActivitiesReportStarting += (sender, e) => { searched = e.Value.ExecutingActivity; e.Cancel = true; };
            manager.RunActivitiesReport(new SearchFilterOptions { ExecutingActivity = activity });
            // The filter must come through as given: "Assign*" with one trailing asterisk, and "*"
            // alone.
            Assert.Equal(activity, searched);
        }
    }
}
