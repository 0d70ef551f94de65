/*
 * Shows a running-activities report as a two-level tree grid. Each workflow gets a root row, and
 * its per-result rows sit underneath when a workflow has more than one result. The
 * RunningActivitiesManager given to the constructor supplies the data: UpdateResults appends new
 * collections as root rows and rewrites rows whose collection Id matches a changed one, moving
 * onto the UI thread first when needed. Re-running the report goes back to the same manager. The
 * toolbar arrows and the page box move between root rows only, through GetSelectedRootIndex and
 * SelectResult, and UpdateToolstrip recomputes every enabled state after each change. The context
 * menu sorts, shows or hides columns, copies, exports to CSV, prints, and builds charts from the
 * selected rows. Column layout and page settings round-trip through SaveLayout and LoadLayout as
 * XML.
 */
using static Obnevio.Workflow.CommonWorkflowSR;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.UI.Printing;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI.Search;
using Obnevio.Workflow.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using c = Obnevio.Workflow.CommonWorkflowSR.Convert;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Of the edit-menu operations, only Copy and SelectAll do any work. Refresh reruns the
    /// manager's report, and printing goes through a print manager that is created on first use.
    /// </summary>
    public class DUIRunningActivitiesResults : BackendUserControl, IBackendItem, ISupportEditMenu, IRefreshView, ISupportPrinting
    {
        #region member fields/properties

        /// <summary>
        /// Asks PrintManager for its defaults through RequestDefaultPageSettings, and is written
        /// and read inside the layout XML.
        /// </summary>
        private LfPageSettings pageSettings;
        /// <summary>
        /// Stays null until the PrintManager property first builds it, whether for a dialog or for
        /// default page settings.
        /// </summary>
        private RunningActivitiesReportPrintManager printManager;
        /// <summary>
        /// Supplies CurrentSearch for the status filter and runs the report again. CanRefresh
        /// treats null as not refreshable.
        /// </summary>
        private RunningActivitiesManager runningActivitiesManager;
        private ToolStripLabel ItemCountLabel;
        private ToolStripButton GotoFirstResult;
        private ToolStripButton GotoPreviousResult;
        private ToolStripTextBox pageTextBox;
        private ToolStripButton GotoNextResult;
        private ToolStripButton GotoLastResult;
        private ToolStripSeparator toolStripSeparator1;
        private IContainer components;
        private ToolStripButton ClearResults;
        private Obnevio.UI.TreeGridView uxResults;
        private ContextMenuStrip uxContextMenu;
        private ToolStripMenuItem SortByMenu;
        private ToolStripMenuItem ShowColumnsMenu;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem viewInstance;
        private ToolStripMenuItem copyRow;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem uxPrint;
        private ToolStripButton uxRunSearchAgain;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem runSearchAgainToolStripMenuItem;
        private ToolStripLabel ResultLabel;
        private ToolStripMenuItem clearResultsToolStripMenuItem;
        private Label uxNoWorkflows;
        /// <summary>
        /// Holds bitmaps owned by this control. GenerateIcons stores the blank image under key 0,
        /// and Dispose releases every entry.
        /// </summary>
        private Dictionary<int, Image> simpleImageList = new Dictionary<int, Image>();
        private ToolStripMenuItem uxExport;
        private ToolStrip resultsToolStrip;
        private ToolStripMenuItem uxCharts;
        private ToolStripMenuItem uxCreateStatusesByUserChart;
        private ToolStripMenuItem uxCollapse;
        private ToolStripMenuItem uxExpand;
        private ToolStripMenuItem uxCreateVersionTimesChart;
        private ToolStripMenuItem uxCreateTimesChart;
        private ToolStripMenuItem uxCreateStatusesChart;
        private ToolStripMenuItem uxCreateVersionStatusesChart;
        private ToolStripMenuItem uxCreateInstancesPerTimeChart;
        /// <summary>
        /// Holds the last page-box text accepted by GotoRow. It is put back on Escape, on
        /// unparsable input, and when SelectResult gets an index out of range. It starts empty, so
        /// a bad first entry clears the box.
        /// </summary>
        private string oldtext = string.Empty;
        private TreeGridViewColumn uxColWorkflowName;
        private DataGridViewTextBoxColumn uxColWorkflowId;
        private DataGridViewTextBoxColumn uxColCount;
        private DataGridViewTextBoxColumn uxColExecutingCount;
        private DataGridViewTextBoxColumn uxColFinishedCount;
        private DataGridViewTextBoxColumn uxColCanceledCount;
        private DataGridViewTextBoxColumn uxColAvgTime;
        private DataGridViewTextBoxColumn uxColMaxTime;
        private DataGridViewTextBoxColumn uxColMinTime;

        #endregion

        #region constructors

        public DUIRunningActivitiesResults(RunningActivitiesManager manager)
        {
            // InitializeComponent must run first, because every later step uses the designer
            // controls. GenerateContextMenu reads the columns' header text and Visible flags.
            this.InitializeComponent();
            this.Key = "Running Activity Results";

            this.pageSettings = new LfPageSettings();
            this.pageSettings.RequestDefaultPageSettings += this.PageSettings_RequestDefaultPageSettings;

            this.GenerateContextMenu();
            this.GenerateIcons();
            // This first pass sees no rows and disables navigation. The manager is assigned only
            // afterwards, so CanRefresh reads as false during this call.
            this.UpdateToolstrip();
            this.uxNoWorkflows.Visible = false;

            base.IsTabbedDocument = true;
            this.runningActivitiesManager = manager;
            // Overrides the NotSortable mode set in InitializeComponent, so clicking a column
            // header sorts by that column.
            foreach (DataGridViewColumn column in this.uxResults.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.Automatic;
            }
        }

        #endregion

        #region Workflow region

        /// <summary>
        /// Takes two lists: newNodes become root rows appended at the end, and modifiedNodes
        /// refresh rows that already exist. A call from another thread re-enters itself
        /// synchronously on the UI thread with the same lists, then returns.
        /// </summary>
        internal void UpdateResults(List<WorkflowReportCollection> newNodes, List<WorkflowReportCollection> modifiedNodes)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    this.UpdateResults(newNodes, modifiedNodes);
                }));
                return;
            }

            foreach (WorkflowReportCollection newNode in newNodes)
            {
                this.AddRootRow(newNode);
            }

            foreach (var modifiedNode in modifiedNodes)
            {

                // Rows are matched by the Id of the WorkflowReportCollection stored in Tag; rows
                // whose Tag holds another type are skipped. When
                // no row matches, UpdateRow receives null and does nothing.
                var row = this.uxResults.Rows.Cast<TreeGridViewRow>().
                    FirstOrDefault(x => x.Tag is WorkflowReportCollection collection && collection.Id == modifiedNode.Id);
                this.UpdateRow(modifiedNode, row);
            }
            BaseProject.SetStatusMessage();


            // select the first result in uxResultsList
            if (this.uxResults.SelectedRows.Count == 0)
            {
                // Only when nothing is selected, so a selection made before an update survives the
                // new and changed rows.
                this.SelectResult(0);
            }

            this.UpdateResultTextBox();
            this.UpdateToolstrip();
            var statusFilter = this.runningActivitiesManager.CurrentSearch.Statuses;

            // Applies only when the search has a non-empty status filter. For example, a filter of
            // {Finished} shows the Finished column and hides Executing and Canceled. A null or
            // empty filter leaves column visibility untouched.
            if (statusFilter != null && statusFilter.Length > 0)
            {
                List<SearchFilterOptions.WorkflowStatus> filters = new List<SearchFilterOptions.WorkflowStatus>(statusFilter);


                this.uxColFinishedCount.Visible = filters.Contains(SearchFilterOptions.WorkflowStatus.Finished);
                this.uxColExecutingCount.Visible = filters.Contains(SearchFilterOptions.WorkflowStatus.Executing);
                this.uxColCanceledCount.Visible = filters.Contains(SearchFilterOptions.WorkflowStatus.Canceled);
            }
        }

        /// <summary>
        /// A collection with exactly one result becomes a single leaf row built from that result.
        /// Passing onlyNode shows its Name instead of a version label, but the row's Tag is still
        /// the collection, so Id matching and charting treat it as a workflow. With more results,
        /// the parent row shows the collection totals and each child is tagged with its own result.
        /// </summary>
        private void AddRootRow(WorkflowReportCollection results)
        {
            if (results.Results.Count == 1)
            {
                this.AddRow(this.uxResults.Nodes, results.Results[0], true).Tag = results;
                return;
            }

            var rootrow = this.AddRow(uxResults.Nodes, results);
            rootrow.Tag = results;
            foreach (RunningActivitiesResult item in results.Results)
            {
                this.AddRow(rootrow.Nodes, item).Tag = item;
            }


        }

        /// <summary>
        /// Builds the name cell from a version label when result.Version is not -1 and onlyNode is
        /// false; otherwise it uses result.Name. For example, a child with Version 3 shows
        /// Resources.Workflow_Version formatted with 3. The values follow the nine designer columns
        /// in order, so reordering columns in InitializeComponent means reordering this array.
        /// </summary>
        private TreeGridViewRow AddRow(TreeGridViewRowCollection root, IWorkflowReportResult result, bool onlyNode = false)
        {
            string name;
            if (result.Version != -1 & !onlyNode)
            {
                name = string.Format(Resources.Workflow_Version, result.Version);
            }
            else
            {
                name = result.Name;
            }

            return root.Add(new object[]
            {
            name,
            result.Id,
            result.Count,
            result.ExecutingCount,
            result.FinishedCount,
            result.CanceledCount,
            result.AverageTime,
            result.MaxTime,
            result.MinTime


            });
        }

        /// <summary>
        /// Overwrites the parent row's totals and replaces its child rows with one row for every
        /// result in the collection.
        /// </summary>
        private void UpdateRow(WorkflowReportCollection modifiedNode, TreeGridViewRow row)
        {
            // Cells are addressed by each designer column's Index, so the user's display order
            // does not matter. The name and Id cells keep their old values. A single leaf row made
            // by AddRootRow gains child rows here.
            if (row != null)
            {
                this.uxResults[this.uxColCount.Index, row.Index].Value = modifiedNode.Count;
                this.uxResults[this.uxColExecutingCount.Index, row.Index].Value = modifiedNode.ExecutingCount;
                this.uxResults[this.uxColFinishedCount.Index, row.Index].Value = modifiedNode.FinishedCount;
                this.uxResults[this.uxColCanceledCount.Index, row.Index].Value = modifiedNode.CanceledCount;
                this.uxResults[this.uxColAvgTime.Index, row.Index].Value = modifiedNode.AverageTime;
                this.uxResults[this.uxColMinTime.Index, row.Index].Value = modifiedNode.MinTime;
                this.uxResults[this.uxColMaxTime.Index, row.Index].Value = modifiedNode.MaxTime;
                row.Nodes.Clear();
                foreach (RunningActivitiesResult processInstanceDescriptorExtended in modifiedNode.Results)
                {
                    AddRow(row.Nodes, processInstanceDescriptorExtended).Tag = processInstanceDescriptorExtended;
                }
            }
        }

        /// <summary>
        /// Renders every TimeSpan cell value (the average, max and min columns) as a short string
        /// with the arguments 2 and false. Only the displayed text changes; the cell Value stays a
        /// TimeSpan, so sorting compares durations.
        /// </summary>
        private void HandleResultsCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value is TimeSpan ts)
            {
                e.Value = CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(ts, 2, false);
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// A right-click on a row that is not selected replaces the selection with that row, so the
        /// context menu acts on it. A right-click inside an existing multi-selection keeps it. A
        /// click outside any row (RowIndex -1) changes nothing. Any button refreshes the toolbar.
        /// </summary>
        private void HandleMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                DataGridView.HitTestInfo hitTestInfo = this.uxResults.HitTest(e.X, e.Y);
                if (hitTestInfo.RowIndex >= 0 && !this.uxResults.Rows[hitTestInfo.RowIndex].Selected)
                {
                    this.uxResults.ClearSelection();
                    this.uxResults.Rows[hitTestInfo.RowIndex].Selected = true;
                }
            }
            this.UpdateToolstrip();
        }

        private void GotoFirstResult_Click(object sender, EventArgs e)
        {
            CommandTracker.RecordCommand("RunningActivitiesResults.GotoFirst", "UIElement");
            SelectResult(0);
        }

        /// <summary>
        /// Reads SelectedRows[0] directly, which relies on UpdateToolstrip enabling this button
        /// only when a row is selected. On a root row it steps to the previous root. On a child row
        /// it selects that row's own root: a child of root 2 selects root 2, and root 2 itself
        /// selects root 1.
        /// </summary>
        private void GotoPreviousResult_Click(object sender, EventArgs e)
        {
            CommandTracker.RecordCommand("RunningActivitiesResults.GotoPrevious", "UIElement");
            TreeGridViewRow row = this.uxResults.SelectedRows[0] as TreeGridViewRow;
            int selected = GetSelectedRootIndex();
            if (selected > 0 && row.Level == 1)
            {
                selected--;
            }
            SelectResult(selected);
        }

        /// <summary>
        /// From root i, or any row under it, this moves to root i+1. On the last root it reselects
        /// that root. With nothing selected the index is -1 and becomes 0, which selects the first
        /// root.
        /// </summary>
        private void GotoNextResult_Click(object sender, EventArgs e)
        {
            CommandTracker.RecordCommand("RunningActivitiesResults.GotoNext", "UIElement");
            int selected = GetSelectedRootIndex();
            if (selected < uxResults.Nodes.Count - 1)
            {
                selected++;
            }
            SelectResult(selected);
        }

        private void GotoLastResult_Click(object sender, EventArgs e)
        {
            CommandTracker.RecordCommand("RunningActivitiesResults.GotoLast", "UIElement");
            // With no roots the index is -1, which SelectResult rejects.
            SelectResult(uxResults.Nodes.Count - 1);
        }

        /// <summary>
        /// Shows the 1-based number of the selected row's root; a child of the third root shows
        /// "3". A root index of -1 leaves the box as it is.
        /// </summary>
        private void CurrentRowChanged(object sender, EventArgs e)
        {
            if (uxResults.SelectedRows.Count == 0)
            {
                pageTextBox.Text = string.Empty;
                return;
            }

            int root = GetSelectedRootIndex();
            if (root != -1)
            {
                pageTextBox.Text = (root + 1).ToString();
            }
        }

        private int GetSelectedRootIndex()
        {
            if (uxResults.SelectedRows.Count == 0)
            {
                return -1;
            }
            return GetRootIndex(this.uxResults.SelectedRows[0] as TreeGridViewRow);
        }

        /// <summary>
        /// Walks up through Parent until it reaches a Level 1 row and returns that row's Index.
        /// Callers use the result as a position in uxResults.Nodes.
        /// </summary>
        private int GetRootIndex(TreeGridViewRow row)
        {
            if (row.Level == 1) return row.Index;
            return GetRootIndex(row.Parent);
        }

        private void HandleResultTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the typed number, and Escape reverts to the last accepted text without
            // moving.
            if (e.KeyCode == Keys.Return)
            {
                GotoRow();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.pageTextBox.Text = this.oldtext;
            }
        }

        /// <summary>
        /// Losing focus also applies the typed number, just as Enter does.
        /// </summary>
        private void HandleResultTextBoxLeave(object sender, EventArgs e)
        {
            GotoRow();
        }

        /// <summary>
        /// Text that parses is stored as oldtext even if it is out of range. Text that does not
        /// parse is replaced by oldtext, which is then parsed instead; for example, "abc" with
        /// oldtext "2" selects root index 1. Numbers below 1 are clamped to 1, so "0" or "-5" go to
        /// the first root. Numbers above RowCount are ignored, and SelectResult also rejects
        /// indexes past the root count.
        /// </summary>
        private void GotoRow()
        {
            int pageNumber = -1;
            if (int.TryParse(this.pageTextBox.Text, out pageNumber))
            {
                this.oldtext = this.pageTextBox.Text;
            }
            else
            {
                this.pageTextBox.Text = this.oldtext;
                if (!int.TryParse(this.oldtext, out pageNumber))
                {
                    pageNumber = -1;
                }
            }
            if (pageNumber != -1)
            {
                if (pageNumber < 1)
                {
                    pageNumber = 1;
                }
                if (pageNumber <= this.uxResults.RowCount)
                {
                    this.SelectResult(pageNumber - 1);
                }
            }
        }

        /// <summary>
        /// Shows the 1-based number of the root that owns the selected row.
        /// </summary>
        private void UpdateResultTextBox()
        {
            if (this.uxResults.SelectedRows.Count > 0)
            {
                if (this.uxResults.SelectedRows.Count == 0)
                {
                    this.pageTextBox.Text = string.Empty;
                }
                else
                {
                    this.pageTextBox.Text = (this.GetSelectedRootIndex() + 1).ToString();
                }
            }
            else
            {
                this.pageTextBox.Text = string.Empty;
            }
        }

        private void ClearResults_Click(object sender, EventArgs e)
        {
            CommandTracker.RecordCommand("RunningActivitiesResults.ClearResults", "UIElement");
            this.ClearAllSearchResults();
        }

        /// <summary>
        /// Besides emptying the grid, this shows the no-workflows overlay and disables navigation
        /// through the label and toolbar refresh.
        /// </summary>
        private void ClearAllSearchResults()
        {
            this.uxResults.Rows.Clear();
            this.SetItemCountLabel();
            this.UpdateToolstrip();
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            // The context menu's layout direction does not change with the control's, so it is
            // copied across here.
            uxContextMenu.RightToLeft = RightToLeft;
        }

        /// <summary>
        /// The overlay label is visible exactly when the grid has no rows. The count comes from
        /// uxResults.RowCount, which includes child rows, not just roots.
        /// </summary>
        private void SetItemCountLabel()
        {
            this.uxNoWorkflows.Visible = this.uxResults.Rows.Count == 0;
            if (uxResults.Rows.Count == 0)
            {
                ItemCountLabel.Text = String.Format(Resources.TrackingSearchPanelNoResults);
            }
            else
            {
                ItemCountLabel.Text = String.Format(Resources.TrackingSearchPanelResultCount, this.uxResults.RowCount);
            }
        }

        /// <summary>
        /// The rules are: First needs rows plus either no selection or a selected row past grid row
        /// 0. Last needs rows plus either no selection or a root that is not the last. Previous
        /// needs a selection past grid row 0. Next needs a selection under any root but the last.
        /// For example, with 3 roots and root 3 selected, Last and Next are off while First and
        /// Previous stay on. The call ends by refreshing the count label and overlay.
        /// </summary>
        private void UpdateToolstrip()
        {
            resultsToolStrip.Enabled = true;
            int selectedRootIndex = GetSelectedRootIndex();
            GotoFirstResult.Enabled = uxResults.Rows.Count > 0 && (selectedRootIndex == -1 || uxResults.SelectedRows[0].Index > 0);
            GotoLastResult.Enabled = uxResults.Rows.Count > 0 && (selectedRootIndex == -1 || selectedRootIndex < uxResults.Nodes.Count - 1);
            GotoPreviousResult.Enabled = uxResults.SelectedRows.Count > 0 && uxResults.SelectedRows[0].Index > 0;
            GotoNextResult.Enabled = uxResults.SelectedRows.Count > 0 && selectedRootIndex < uxResults.Nodes.Count - 1;
            ClearResults.Enabled = this.uxResults.Rows.Count > 0;
            pageTextBox.Enabled = uxResults.Rows.Count > 0;
            ResultLabel.Enabled = this.uxResults.SelectedRows.Count > 0;
            ItemCountLabel.Enabled = uxResults.Rows.Count > 0;
            runSearchAgainToolStripMenuItem.Enabled = ((IRefreshView)this).CanRefresh;
            this.SetItemCountLabel();
        }

        /// <summary>
        /// Copies the selected cells as the grid formats them for the clipboard. A failure shows an
        /// error dialog instead of propagating.
        /// </summary>
        private void CopyRowClicked(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetDataObject(this.uxResults.GetClipboardContent());
                CommandTracker.RecordCommand("RunningActivitiesResults.Copy", "ContextMenu");
            }
            catch (Exception err)
            {
                ShortErrorDialog.ShowDialog(err, this);
            }
        }

        /// <summary>
        /// Every column gets a sort item, and every column except the workflow-name column gets a
        /// show/hide item, so the name column cannot be hidden. Each item carries its column's
        /// Name, which the handlers use to find the column. Every entry under uxCharts is cast to
        /// ToolStripMenuItem and wired to CreateChartClicked, so a separator added there would
        /// throw InvalidCastException.
        /// </summary>
        private void GenerateContextMenu()
        {
            var ShowColumnsToggleEvent = new EventHandler(ToggleColumnVisibilityOnContextMenuItemClicked);
            var ColumnSortEvent = new EventHandler(SortColumnOnClick);
            // Create a menu for each column in the grid
            foreach (DataGridViewColumn column in this.uxResults.Columns)
            {
                if (column != this.uxColWorkflowName)
                {
                    var columnMenu = new ToolStripMenuItem(column.HeaderText);
                    columnMenu.Name = column.Name;
                    ShowColumnsMenu.DropDownItems.Add(columnMenu);
                    columnMenu.Checked = column.Visible;
                    columnMenu.Click += ShowColumnsToggleEvent;
                }
                var sortMenuItem = new ToolStripMenuItem(column.HeaderText);
                sortMenuItem.Name = column.Name;
                SortByMenu.DropDown.Items.Add(sortMenuItem);
                sortMenuItem.Click += ColumnSortEvent;
            }

            foreach (var item in uxCharts.DropDownItems)
            {
                ((ToolStripMenuItem)item).Click += new EventHandler(CreateChartClicked);
            }
        }

        /// <summary>
        /// Runs as the menu opens. Row-dependent items are enabled only when there is a selection.
        /// Expand is shown only if some selected parent row is collapsed, and Collapse only if one
        /// is expanded; both appear for a mix. The loop stops once both are found, and rows without
        /// children are ignored.
        /// </summary>
        private void UpdateGridContextMenu(object sender, CancelEventArgs e)
        {
            bool hasSelection = this.uxResults.SelectedRows.Count > 0;
            viewInstance.Enabled = hasSelection;
            copyRow.Enabled = hasSelection;
            foreach (var item in uxCharts.DropDownItems)
            {
                ((ToolStripMenuItem)item).Enabled = hasSelection;
            }
            uxPrint.Enabled = this.CanPrint;
            uxRunSearchAgain.Enabled = ((IRefreshView)this).CanRefresh;
            var hasCollapsed = false;
            var hasExpanded = false;
            foreach (TreeGridViewRow aRow in uxResults.SelectedRows)
            {
                if (aRow.HasChildren)
                {
                    if (aRow.IsExpanded)
                    {
                        hasExpanded = true;
                    }
                    else
                    {
                        hasCollapsed = true;
                    }
                }
                if (hasCollapsed && hasExpanded)
                {
                    break;
                }
            }
            uxExpand.Visible = hasCollapsed;
            uxCollapse.Visible = hasExpanded;
        }

        /// <summary>
        /// Picking a column that is already sorted ascending sorts it descending. Any other state
        /// sorts the chosen column ascending.
        /// </summary>
        private void SortColumnOnClick(object sender, EventArgs e)
        {
            ToolStripMenuItem sort = sender as ToolStripMenuItem;
            DataGridViewColumn column = this.uxResults.Columns[sort.Name];
            if (column != null)
            {
                if (this.uxResults.SortedColumn == column && this.uxResults.SortOrder == SortOrder.Ascending)
                {
                    this.uxResults.Sort(column, ListSortDirection.Descending);
                }
                else
                {
                    this.uxResults.Sort(column, ListSortDirection.Ascending);
                }
                CommandTracker.RecordCommand("RunningActivitiesResults.SortColumn." + column.Name, "ContextMenu");
            }
        }

        private void ToggleColumnVisibilityOnContextMenuItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem columnMenu = sender as ToolStripMenuItem;
            DataGridViewColumn column = this.uxResults.Columns[columnMenu.Name];
            column.Visible = !column.Visible;
            CommandTracker.RecordCommand(string.Format("RunningActivitiesResults.{0}.{1}", column.Visible ? "Show" : "Hide", column.Name), "ContextMenu");
        }

        /// <summary>
        /// Check marks are re-read on every opening, because visibility also changes through
        /// LoadLayout and the toggle handler.
        /// </summary>
        private void ShowColumnsUpdate(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem columnMenu in ShowColumnsMenu.DropDownItems)
            {
                columnMenu.Checked = this.uxResults.Columns[columnMenu.Name].Visible;
            }
        }

        private void UpdateSortMenu(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem sortMenu in this.SortByMenu.DropDownItems)
            {
                // Marks each column whose header shows a sort glyph.
                sortMenu.Checked = this.uxResults.Columns[sortMenu.Name].HeaderCell.SortGlyphDirection != SortOrder.None;
            }
        }

        private void ExportClicked(object sender, EventArgs e)
        {
            try
            {
                CommandTracker.RecordCommand("RunningActivitiesResults.Export", "ContextMenu");
                ExportUtils.ExportToCsv(this.uxResults, Obnevio.Workflow.Designer.Resources.ExportSearchResultFileDefaultName);
            }
            catch (Exception err)
            {
                ShortErrorDialog.ShowDialog(err, this);
            }
        }

        /// <summary>
        /// Chooses the chart type by comparing the sender with each chart menu item, and uses that
        /// item's text as the chart title. Any other sender returns without doing anything.
        /// </summary>
        private void CreateChartClicked(object sender, EventArgs e)
        {
            if (uxResults.SelectedRows.Count == 0)
            {
                return;
            }

            BaseChartControl chart;
            string title = (sender as ToolStripMenuItem).Text;
            if (sender == uxCreateStatusesChart)
            {
                chart = new StackedStatusGraph(title);
            }
            else if (sender == uxCreateVersionStatusesChart)
            {
                chart = new StackedVersionStatusGraph(title);
            }
            else if (sender == this.uxCreateTimesChart)
            {
                chart = new TimeGraph(title);
            }
            else if (sender == this.uxCreateVersionTimesChart)
            {
                chart = new VersionTimeGraph(title);
            }
            else if (sender == this.uxCreateStatusesByUserChart)
            {
                chart = new StackedStatusByUserGraph(title);
            }
            else if (sender == this.uxCreateInstancesPerTimeChart)
            {
                chart = new WorkflowsOverTimeGraph(title);
            }
            else
            {
                return;
            }

            // Mirrors the graph when the control lays out right to left.
            chart.IsGraphMirrored = this.RightToLeft == RightToLeft.Yes;

            Dictionary<int, List<RunningActivitiesResult>> selectedVersionSummaries = new Dictionary<int, List<RunningActivitiesResult>>();

            // A root row adds its whole collection to the chart, wrapping it first if the Tag is a
            // single result. A child row is grouped by its Id so that versions of the same
            // workflow end up together.
            foreach (TreeGridViewRow row in this.uxResults.SelectedRows)
            {
                var rowInfo = row.Tag as IWorkflowReportResult;
                if (row.Level == 1)
                {
                    if (rowInfo is RunningActivitiesResult summary)
                    {
                        chart.Results.Add(new WorkflowReportCollection(summary));
                    }
                    else
                    {
                        chart.Results.Add(rowInfo as WorkflowReportCollection);
                    }
                }
                else
                {
                    //process the workflow-version rows
                    if (selectedVersionSummaries.ContainsKey(rowInfo.Id))
                    {
                        selectedVersionSummaries[rowInfo.Id].Add(rowInfo as RunningActivitiesResult);
                    }
                    else
                    {
                        var versionResults = new List<RunningActivitiesResult>();
                        versionResults.Add(rowInfo as RunningActivitiesResult);
                        selectedVersionSummaries.Add(rowInfo.Id, versionResults);
                    }
                }
            }
            //check the selected workflows to see if it is already in the list
            foreach (var kvp in selectedVersionSummaries)
            {
                // if the workflow they selected a specific version of a workflow, make sure there is an entry for the entire workflow
                if (!chart.Results.Exists(x => x.Id == kvp.Key))
                {
                    var firstVersion = kvp.Value[0];
                    var rootResult = new WorkflowReportCollection(firstVersion.Name, firstVersion.Id);
                    foreach (var item in kvp.Value)
                    {
                        rootResult.AddResult(item);
                    }
                    chart.Results.Add(rootResult);
                }
            }

            // Registers the chart as a floating 640x480 tool window that can auto-hide and be
            // closed, then activates it. ShowChart comes last, once Results is complete.
            DUIManager.Instance.Items.Add(chart);
            DUIManager.Instance.Form.SetFloatSize(chart, new Size(640, 480));
            DUIManager.Instance.Form.SetToolWindowSetting(chart, ToolWindowSetting.AutoHide, true);
            DUIManager.Instance.Form.SetToolWindowSetting(chart, ToolWindowSetting.Close, true);
            DUIManager.Instance.Form.SetToolWindowState(chart, ToolWindowState.Float);
            DUIManager.Instance.Form.Activate(chart);
            chart.ShowChart();
        }

        /// <summary>
        /// Unlike ClearAllSearchResults, this does not refresh the toolbar or the count label.
        /// </summary>
        public void ClearSearchResults()
        {
            this.uxResults.Clear();
        }

        /// <summary>
        /// The index is a position among root rows, which is mapped to that root's grid RowIndex.
        /// The two can differ once earlier roots have child rows in the grid. The current column is
        /// kept so the horizontal position holds, and setting CurrentCell raises
        /// CurrentCellChanged, which updates the page box. An out-of-range index puts oldtext back
        /// in the box. The toolbar is refreshed either way.
        /// </summary>
        public void SelectResult(int index)
        {
            if (index >= 0 && index < this.uxResults.Nodes.Count)
            {
                int rowIndex = this.uxResults.Nodes[index].RowIndex;
                this.uxResults.ClearSelection();
                int columnIndex = (this.uxResults.CurrentCell == null) ? 0 : this.uxResults.CurrentCell.ColumnIndex;
                this.uxResults.CurrentCell = this.uxResults[columnIndex, rowIndex];
                this.uxResults.Rows[rowIndex].Selected = true;
                if (!this.uxResults.Rows[rowIndex].Displayed)
                {
                    try
                    {
                        // If scrolling fails, the exception is dropped and the selection stays
                        // applied.
                        this.uxResults.FirstDisplayedScrollingRowIndex = rowIndex;
                    }
                    catch
                    {
                    }
                }
                this.UpdateResultTextBox();
            }
            else
            {
                this.pageTextBox.Text = this.oldtext;
            }
            this.UpdateToolstrip();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true;
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, "Workflow Statistics Report Results Tab", true);
            base.OnHelpRequested(hevent);
        }

        /// <summary>
        /// Writes one DisplayPersistenceInfo whose arrays follow the order of Columns, not the
        /// display order, and then the page settings, all inside a RunningActivitiesResults
        /// element. LoadLayout expects exactly this layout.
        /// </summary>
        public void SaveLayout(XmlWriter writer)
        {
            writer.WriteStartElement("RunningActivitiesResults");
            DisplayPersistenceInfo info = new DisplayPersistenceInfo();
            info.DisplayIndices = new int[this.uxResults.ColumnCount];
            info.Visible = new bool[this.uxResults.ColumnCount];
            info.Widths = new int[this.uxResults.ColumnCount];
            for (int i = 0; i < this.uxResults.ColumnCount; i++)
            {
                info.DisplayIndices[i] = this.uxResults.Columns[i].DisplayIndex;
                info.Visible[i] = this.uxResults.Columns[i].Visible;
                info.Widths[i] = this.uxResults.Columns[i].Width;
            }
            ObjectSerializer.Instance.Serialize(info, writer);

            //save the page settings
            this.pageSettings.WriteXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// The wrapper element is optional. Without it, only the DisplayPersistenceInfo is read,
        /// and the page settings and end element are skipped. If the saved arrays do not all match
        /// ColumnCount, the whole saved layout is ignored; for example, a layout saved with 8
        /// columns is discarded for the 9-column grid.
        /// </summary>
        public void LoadLayout(XmlReader reader)
        {
            bool clearElement = false;
            if (reader.IsStartElement("RunningActivitiesResults"))
            {
                clearElement = true;
                reader.ReadStartElement("RunningActivitiesResults");
            }
            DisplayPersistenceInfo info = ObjectSerializer.Instance.Deserialize<DisplayPersistenceInfo>(reader);
            if (info.Visible.Length == this.uxResults.ColumnCount && info.DisplayIndices.Length == this.uxResults.ColumnCount &&
                info.Widths.Length == this.uxResults.ColumnCount)
            {
                for (int i = 0; i < this.uxResults.ColumnCount; i++)
                {
                    this.uxResults.Columns[i].DisplayIndex = info.DisplayIndices[i];
                    this.uxResults.Columns[i].Visible = info.Visible[i];
                    this.uxResults.Columns[i].Width = info.Widths[i];
                }
            }

            if (clearElement)
            {
                //load the page settings
                pageSettings.ReadXml(reader);
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Keeps the toolbar in step when the selection changes from the keyboard.
        /// </summary>
        private void HandleKeyUp(object sender, KeyEventArgs e)
        {
            this.UpdateToolstrip();
        }

        /// <summary>
        /// The tree's name column is kept first. When a drag moves it elsewhere, it is put back at
        /// display index 0 on the grid's next MouseUp rather than inside this event. Each such move
        /// attaches another MouseUp handler.
        /// </summary>
        private void uxResults_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (this.uxColWorkflowName.DisplayIndex != 0)
            {
                MouseEventHandler handler = (sender2, mouseEventArgs) =>
                {
                    this.uxColWorkflowName.DisplayIndex = 0;
                };
                this.uxResults.MouseUp += handler;
            }

        }
        #endregion

        #region ISupportEditmMenu Members

        bool ISupportEditMenu.CanUndo()
        {
            return false;
        }

        bool ISupportEditMenu.CanRedo()
        {
            return false;
        }

        bool ISupportEditMenu.CanCut()
        {
            return false;
        }

        bool ISupportEditMenu.CanCopy()
        {
            // Copy is offered only when at least one row is selected.
            return this.uxResults.SelectedRows.Count != 0;
        }

        bool ISupportEditMenu.CanPaste()
        {
            return false;
        }

        bool ISupportEditMenu.CanDelete()
        {
            return false;
        }

        bool ISupportEditMenu.CanSelectAll()
        {
            // Select-all is always offered, even when the grid is empty.
            return true;
        }

        void ISupportEditMenu.Undo()
        {
        }

        void ISupportEditMenu.Redo()
        {
        }

        void ISupportEditMenu.Cut()
        {
        }

        void ISupportEditMenu.Copy()
        {
            // Puts the same clipboard content on the clipboard as CopyRowClicked, but without
            // recording the command or showing an error dialog.
            Clipboard.SetDataObject(this.uxResults.GetClipboardContent());
        }

        void ISupportEditMenu.Paste()
        {
        }

        void ISupportEditMenu.Delete()
        {
        }

        void ISupportEditMenu.SelectAll()
        {
            this.uxResults.SelectAll();
        }

        #endregion

        #region IRefreshView Members

        /// <summary>
        /// Returns false when there is no manager or while a report is running. It drives the
        /// enabled state of both the run-again menu item and the toolbar button.
        /// </summary>
        bool IRefreshView.CanRefresh
        {
            get
            {
                return
                    this.runningActivitiesManager != null &&
                    !this.runningActivitiesManager.ReportRunning;
            }
        }

        void IRefreshView.Refresh()
        {
            this.runningActivitiesManager.RunActivitiesReport();
        }

        #endregion

        #region ISupportPrinting Members

        public bool CanPrint
        {
            // Depends only on the grid having columns, so an empty result set can still be
            // printed.
            get { return this.uxResults.ColumnCount > 0; }
        }

        public PageSettings PageSettings
        {
            get { return this.pageSettings.PageSettings; }
            set { this.pageSettings.PageSettings = value; }
        }

        /// <summary>
        /// Built on first use from the grid and the manager. Page-setup, print and preview dialogs
        /// and the default page settings all share this one instance.
        /// </summary>
        private RunningActivitiesReportPrintManager PrintManager
        {
            get
            {
                if (this.printManager == null)
                {
                    this.printManager = new RunningActivitiesReportPrintManager(this.uxResults, this.runningActivitiesManager);
                }
                return this.printManager;
            }
        }

        public void ShowPageSetupDialog()
        {
            this.PrintManager.ShowPageSetupDialog(this);
        }

        public void ShowPrintDialog()
        {
            this.PrintManager.ShowPrintDialog(this);
        }

        public void ShowPrintPreviewDialog()
        {
            this.PrintManager.ShowPrintPreviewDialog(this);
        }

        #endregion

        #region Click events

        /// <summary>
        /// Context-menu version: failures show an error dialog. The toolbar handler below lets
        /// exceptions propagate.
        /// </summary>
        private void runSearchAgainToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                CommandTracker.RecordCommand("RunningActivitiesResults.RunAgain", "ContextMenu");
                this.runningActivitiesManager.RunActivitiesReport();
            }
            catch (System.Exception err)
            {
                ShortErrorDialog.ShowDialog(err, this);
            }
        }

        private void clearResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ClearAllSearchResults();
                CommandTracker.RecordCommand("RunningActivitiesResults.Refresh", "ContextMenu");
            }
            catch (System.Exception err)
            {
                ShortErrorDialog.ShowDialog(err, this);
            }
        }

        private void uxPrint_Click(object sender, EventArgs e)
        {
            try
            {
                // Printing from the menu opens the preview dialog, not the print dialog.
                this.ShowPrintPreviewDialog();
                CommandTracker.RecordCommand("RunningActivitiesResults.Print", "ContextMenu");
            }
            catch (System.Exception err)
            {
                ShortErrorDialog.ShowDialog(err, this);
            }
        }

        private void uxRunSearchAgain_Click(object sender, EventArgs e)
        {
            CommandTracker.RecordCommand("RunningActivitiesResults.RunAgain", "UIElement");
            this.runningActivitiesManager.RunActivitiesReport();
        }

        private void Expand_Click(object sender, EventArgs e)
        {
            // Rows without children are skipped, so a mixed selection only expands parent rows.
            foreach (TreeGridViewRow row in uxResults.SelectedRows)
            {
                if (row.HasChildren)
                {
                    row.Expand();
                }
            }
        }

        private void Collapse_Click(object sender, EventArgs e)
        {
            foreach (TreeGridViewRow row in uxResults.SelectedRows)
            {
                if (row.HasChildren)
                {
                    row.Collapse();
                }
            }
        }
        #endregion

        private void PageSettings_RequestDefaultPageSettings(object sender, Obnevio.RequestEventArgs<PageSettings> e)
        {
            // Being asked for defaults also creates the print manager if it does not exist yet.
            e.Value = this.PrintManager.CreateDefaultPageSettings();
        }

        /// <summary>
        /// Each icon resource is loaded at 16x16, converted to a bitmap, and the Icon itself is
        /// disposed by its using block. The blank bitmap is stored under key 0 in simpleImageList,
        /// so a second call would throw on the duplicate key.
        /// </summary>
        private void GenerateIcons()
        {
            Size iconSize = new Size(16, 16);

            //GotoFirstResult button
            using (Icon icon = new Icon(Resources.FirstItem, iconSize))
            {
                this.GotoFirstResult.Image = icon.ToBitmap();
            }

            //GotoPreviousResult button
            using (Icon icon = new Icon(Resources.PreviousItem, iconSize))
            {
                this.GotoPreviousResult.Image = icon.ToBitmap();
            }

            //GotoNextResult button
            using (Icon icon = new Icon(Resources.NextItem, iconSize))
            {
                this.GotoNextResult.Image = icon.ToBitmap();
            }

            //GotoLastResult button
            using (Icon icon = new Icon(Resources.LastItem, iconSize))
            {
                this.GotoLastResult.Image = icon.ToBitmap();
            }

            //ClearResults button
            using (Icon icon = new Icon(Resources.searchClearResults, iconSize))
            {
                this.ClearResults.Image = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.search, iconSize))
            {
                this.uxRunSearchAgain.Image = icon.ToBitmap();
            }

            using (Icon icon = new Icon(WorkflowResources.Blank, iconSize))
            {
                this.simpleImageList.Add(0, icon.ToBitmap());
            }
        }

        /// <summary>
        /// The bitmaps in simpleImageList are disposed whatever the value of disposing, before the
        /// base control cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // dispose of the icons in the dictionary
            foreach (KeyValuePair<int, Image> pair in this.simpleImageList)
            {
                pair.Value.Dispose();
            }
            this.simpleImageList.Clear();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the toolbar, the grid, the context menu and the no-workflows label, and
        /// connects the grid, menu and page-box events to the handlers above. All nine columns are
        /// created NotSortable, which the constructor later changes, and their order here is the
        /// order the AddRow values array must follow.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Obnevio.Workflow.Designer.UI.DUIRunningActivitiesResults));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.ResultLabel = new System.Windows.Forms.ToolStripLabel();
            this.uxResults = new Obnevio.UI.TreeGridView();
            this.uxContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.viewInstance = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCharts = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCreateStatusesChart = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCreateVersionStatusesChart = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCreateStatusesByUserChart = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCreateTimesChart = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCreateVersionTimesChart = new System.Windows.Forms.ToolStripMenuItem();
            this.uxCreateInstancesPerTimeChart = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.runSearchAgainToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.copyRow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.uxCollapse = new System.Windows.Forms.ToolStripMenuItem();
            this.uxExpand = new System.Windows.Forms.ToolStripMenuItem();
            this.SortByMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.ShowColumnsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.uxPrint = new System.Windows.Forms.ToolStripMenuItem();
            this.uxExport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.clearResultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resultsToolStrip = new Obnevio.UI.ThemedToolStrip();
            this.GotoFirstResult = new System.Windows.Forms.ToolStripButton();
            this.GotoPreviousResult = new System.Windows.Forms.ToolStripButton();
            this.pageTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.ItemCountLabel = new System.Windows.Forms.ToolStripLabel();
            this.GotoNextResult = new System.Windows.Forms.ToolStripButton();
            this.GotoLastResult = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ClearResults = new System.Windows.Forms.ToolStripButton();
            this.uxRunSearchAgain = new System.Windows.Forms.ToolStripButton();
            this.uxNoWorkflows = new System.Windows.Forms.Label();
            this.uxColWorkflowName = new Obnevio.UI.TreeGridViewColumn();
            this.uxColWorkflowId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColExecutingCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColFinishedCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColCanceledCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColAvgTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColMaxTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColMinTime = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxResults)).BeginInit();
            this.uxContextMenu.SuspendLayout();
            this.resultsToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // ResultLabel
            // 
            this.ResultLabel.Name = "ResultLabel";
            resources.ApplyResources(this.ResultLabel, "ResultLabel");
            // 
            // uxResults
            // 
            this.uxResults.AllowUserToAddRows = false;
            this.uxResults.AllowUserToDeleteRows = false;
            this.uxResults.AllowUserToOrderColumns = true;
            this.uxResults.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(144)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.White;
            this.uxResults.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.uxResults, "uxResults");
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Tahoma", 8F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.uxResults.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.uxResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxResults.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxColWorkflowName,
            this.uxColWorkflowId,
            this.uxColCount,
            this.uxColExecutingCount,
            this.uxColFinishedCount,
            this.uxColCanceledCount,
            this.uxColAvgTime,
            this.uxColMaxTime,
            this.uxColMinTime});
            this.uxResults.ContextMenuStrip = this.uxContextMenu;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(235)))), ((int)(((byte)(253)))));
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Tahoma", 8F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(144)))), ((int)(((byte)(224)))));
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxResults.DefaultCellStyle = dataGridViewCellStyle3;
            this.uxResults.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxResults.ImageList = null;
            this.uxResults.Name = "uxResults";
            this.uxResults.ReadOnly = true;
            this.uxResults.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Tahoma", 8F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.uxResults.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.uxResults.RowHeadersVisible = false;
            this.uxResults.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxResults.StandardTab = true;
            this.uxResults.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.HandleResultsCellFormatting);
            this.uxResults.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.uxResults_ColumnDisplayIndexChanged);
            this.uxResults.CurrentCellChanged += new System.EventHandler(this.CurrentRowChanged);
            this.uxResults.KeyUp += new System.Windows.Forms.KeyEventHandler(this.HandleKeyUp);
            this.uxResults.MouseUp += new System.Windows.Forms.MouseEventHandler(this.HandleMouseClick);
            // 
            // uxContextMenu
            // 
            this.uxContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewInstance,
            this.uxCharts,
            this.toolStripSeparator2,
            this.runSearchAgainToolStripMenuItem,
            this.toolStripSeparator5,
            this.copyRow,
            this.toolStripSeparator3,
            this.uxCollapse,
            this.uxExpand,
            this.SortByMenu,
            this.ShowColumnsMenu,
            this.toolStripSeparator6,
            this.uxPrint,
            this.uxExport,
            this.toolStripSeparator7,
            this.clearResultsToolStripMenuItem});
            this.uxContextMenu.Name = "gridContextMenu";
            resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
            this.uxContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.UpdateGridContextMenu);
            // 
            // viewInstance
            // 
            this.viewInstance.Name = "viewInstance";
            resources.ApplyResources(this.viewInstance, "viewInstance");
            // 
            // uxCharts
            // 
            this.uxCharts.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxCreateStatusesChart,
            this.uxCreateVersionStatusesChart,
            this.uxCreateStatusesByUserChart,
            this.uxCreateTimesChart,
            this.uxCreateVersionTimesChart,
            this.uxCreateInstancesPerTimeChart});
            this.uxCharts.Name = "uxCharts";
            resources.ApplyResources(this.uxCharts, "uxCharts");
            // 
            // uxCreateStatusesChart
            // 
            this.uxCreateStatusesChart.Name = "uxCreateStatusesChart";
            resources.ApplyResources(this.uxCreateStatusesChart, "uxCreateStatusesChart");
            // 
            // uxCreateVersionStatusesChart
            // 
            this.uxCreateVersionStatusesChart.Name = "uxCreateVersionStatusesChart";
            resources.ApplyResources(this.uxCreateVersionStatusesChart, "uxCreateVersionStatusesChart");
            // 
            // uxCreateStatusesByUserChart
            // 
            this.uxCreateStatusesByUserChart.Name = "uxCreateStatusesByUserChart";
            resources.ApplyResources(this.uxCreateStatusesByUserChart, "uxCreateStatusesByUserChart");
            // 
            // uxCreateTimesChart
            // 
            this.uxCreateTimesChart.Name = "uxCreateTimesChart";
            resources.ApplyResources(this.uxCreateTimesChart, "uxCreateTimesChart");
            // 
            // uxCreateVersionTimesChart
            // 
            this.uxCreateVersionTimesChart.Name = "uxCreateVersionTimesChart";
            resources.ApplyResources(this.uxCreateVersionTimesChart, "uxCreateVersionTimesChart");
            // 
            // uxCreateInstancesPerTimeChart
            // 
            this.uxCreateInstancesPerTimeChart.Name = "uxCreateInstancesPerTimeChart";
            resources.ApplyResources(this.uxCreateInstancesPerTimeChart, "uxCreateInstancesPerTimeChart");
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // runSearchAgainToolStripMenuItem
            // 
            this.runSearchAgainToolStripMenuItem.Name = "runSearchAgainToolStripMenuItem";
            resources.ApplyResources(this.runSearchAgainToolStripMenuItem, "runSearchAgainToolStripMenuItem");
            this.runSearchAgainToolStripMenuItem.Click += new System.EventHandler(this.runSearchAgainToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // copyRow
            // 
            this.copyRow.Name = "copyRow";
            resources.ApplyResources(this.copyRow, "copyRow");
            this.copyRow.Click += new System.EventHandler(this.CopyRowClicked);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // uxCollapse
            // 
            this.uxCollapse.Name = "uxCollapse";
            resources.ApplyResources(this.uxCollapse, "uxCollapse");
            this.uxCollapse.Click += new System.EventHandler(this.Collapse_Click);
            // 
            // uxExpand
            // 
            this.uxExpand.Name = "uxExpand";
            resources.ApplyResources(this.uxExpand, "uxExpand");
            this.uxExpand.Click += new System.EventHandler(this.Expand_Click);
            // 
            // SortByMenu
            // 
            this.SortByMenu.Name = "SortByMenu";
            resources.ApplyResources(this.SortByMenu, "SortByMenu");
            this.SortByMenu.DropDownOpening += new System.EventHandler(this.UpdateSortMenu);
            // 
            // ShowColumnsMenu
            // 
            this.ShowColumnsMenu.Name = "ShowColumnsMenu";
            resources.ApplyResources(this.ShowColumnsMenu, "ShowColumnsMenu");
            this.ShowColumnsMenu.DropDownOpening += new System.EventHandler(this.ShowColumnsUpdate);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // uxPrint
            // 
            this.uxPrint.Name = "uxPrint";
            resources.ApplyResources(this.uxPrint, "uxPrint");
            this.uxPrint.Click += new System.EventHandler(this.uxPrint_Click);
            // 
            // uxExport
            // 
            this.uxExport.Name = "uxExport";
            resources.ApplyResources(this.uxExport, "uxExport");
            this.uxExport.Click += new System.EventHandler(this.ExportClicked);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // clearResultsToolStripMenuItem
            // 
            this.clearResultsToolStripMenuItem.Name = "clearResultsToolStripMenuItem";
            resources.ApplyResources(this.clearResultsToolStripMenuItem, "clearResultsToolStripMenuItem");
            this.clearResultsToolStripMenuItem.Click += new System.EventHandler(this.clearResultsToolStripMenuItem_Click);
            // 
            // resultsToolStrip
            // 
            resources.ApplyResources(this.resultsToolStrip, "resultsToolStrip");
            this.resultsToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.resultsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GotoFirstResult,
            this.GotoPreviousResult,
            this.ResultLabel,
            this.pageTextBox,
            this.ItemCountLabel,
            this.GotoNextResult,
            this.GotoLastResult,
            this.toolStripSeparator1,
            this.ClearResults,
            this.uxRunSearchAgain});
            this.resultsToolStrip.Name = "resultsToolStrip";
            // 
            // GotoFirstResult
            // 
            this.GotoFirstResult.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.GotoFirstResult, "GotoFirstResult");
            this.GotoFirstResult.Name = "GotoFirstResult";
            this.GotoFirstResult.Click += new System.EventHandler(this.GotoFirstResult_Click);
            // 
            // GotoPreviousResult
            // 
            this.GotoPreviousResult.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.GotoPreviousResult, "GotoPreviousResult");
            this.GotoPreviousResult.Name = "GotoPreviousResult";
            this.GotoPreviousResult.Click += new System.EventHandler(this.GotoPreviousResult_Click);
            // 
            // pageTextBox
            // 
            this.pageTextBox.Name = "pageTextBox";
            resources.ApplyResources(this.pageTextBox, "pageTextBox");
            this.pageTextBox.LostFocus += new System.EventHandler(this.HandleResultTextBoxLeave);
            this.pageTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleResultTextBoxKeyDown);
            // 
            // ItemCountLabel
            // 
            this.ItemCountLabel.Name = "ItemCountLabel";
            resources.ApplyResources(this.ItemCountLabel, "ItemCountLabel");
            // 
            // GotoNextResult
            // 
            this.GotoNextResult.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.GotoNextResult, "GotoNextResult");
            this.GotoNextResult.Name = "GotoNextResult";
            this.GotoNextResult.Click += new System.EventHandler(this.GotoNextResult_Click);
            // 
            // GotoLastResult
            // 
            this.GotoLastResult.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.GotoLastResult, "GotoLastResult");
            this.GotoLastResult.Name = "GotoLastResult";
            this.GotoLastResult.Click += new System.EventHandler(this.GotoLastResult_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // ClearResults
            // 
            this.ClearResults.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.ClearResults, "ClearResults");
            this.ClearResults.Name = "ClearResults";
            this.ClearResults.Click += new System.EventHandler(this.ClearResults_Click);
            // 
            // uxRunSearchAgain
            // 
            this.uxRunSearchAgain.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.uxRunSearchAgain, "uxRunSearchAgain");
            this.uxRunSearchAgain.Name = "uxRunSearchAgain";
            this.uxRunSearchAgain.Click += new System.EventHandler(this.uxRunSearchAgain_Click);
            // 
            // uxNoWorkflows
            // 
            resources.ApplyResources(this.uxNoWorkflows, "uxNoWorkflows");
            this.uxNoWorkflows.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.uxNoWorkflows.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uxNoWorkflows.Name = "uxNoWorkflows";
            // 
            // uxColWorkflowName
            // 
            this.uxColWorkflowName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.uxColWorkflowName.ContextMenuStrip = this.uxContextMenu;
            this.uxColWorkflowName.DataPropertyName = "WorkflowName";
            this.uxColWorkflowName.DefaultNodeImage = null;
            resources.ApplyResources(this.uxColWorkflowName, "uxColWorkflowName");
            this.uxColWorkflowName.Name = "uxColWorkflowName";
            this.uxColWorkflowName.ReadOnly = true;
            this.uxColWorkflowName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxColWorkflowName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColWorkflowId
            // 
            this.uxColWorkflowId.ContextMenuStrip = this.uxContextMenu;
            this.uxColWorkflowId.DataPropertyName = "WorkflowId";
            resources.ApplyResources(this.uxColWorkflowId, "uxColWorkflowId");
            this.uxColWorkflowId.Name = "uxColWorkflowId";
            this.uxColWorkflowId.ReadOnly = true;
            this.uxColWorkflowId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColCount
            // 
            this.uxColCount.ContextMenuStrip = this.uxContextMenu;
            this.uxColCount.DataPropertyName = "Count";
            resources.ApplyResources(this.uxColCount, "uxColCount");
            this.uxColCount.Name = "uxColCount";
            this.uxColCount.ReadOnly = true;
            this.uxColCount.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColExecutingCount
            // 
            this.uxColExecutingCount.DataPropertyName = "ExecutingCount";
            resources.ApplyResources(this.uxColExecutingCount, "uxColExecutingCount");
            this.uxColExecutingCount.Name = "uxColExecutingCount";
            this.uxColExecutingCount.ReadOnly = true;
            this.uxColExecutingCount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.uxColExecutingCount.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColFinishedCount
            // 
            this.uxColFinishedCount.ContextMenuStrip = this.uxContextMenu;
            this.uxColFinishedCount.DataPropertyName = "FinishedCount";
            resources.ApplyResources(this.uxColFinishedCount, "uxColFinishedCount");
            this.uxColFinishedCount.Name = "uxColFinishedCount";
            this.uxColFinishedCount.ReadOnly = true;
            this.uxColFinishedCount.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColCanceledCount
            // 
            this.uxColCanceledCount.ContextMenuStrip = this.uxContextMenu;
            this.uxColCanceledCount.DataPropertyName = "CanceledCount";
            resources.ApplyResources(this.uxColCanceledCount, "uxColCanceledCount");
            this.uxColCanceledCount.Name = "uxColCanceledCount";
            this.uxColCanceledCount.ReadOnly = true;
            this.uxColCanceledCount.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColAvgTime
            // 
            this.uxColAvgTime.ContextMenuStrip = this.uxContextMenu;
            this.uxColAvgTime.DataPropertyName = "AverageTime";
            resources.ApplyResources(this.uxColAvgTime, "uxColAvgTime");
            this.uxColAvgTime.Name = "uxColAvgTime";
            this.uxColAvgTime.ReadOnly = true;
            this.uxColAvgTime.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColMaxTime
            // 
            this.uxColMaxTime.DataPropertyName = "MaxmimumTime";
            resources.ApplyResources(this.uxColMaxTime, "uxColMaxTime");
            this.uxColMaxTime.Name = "uxColMaxTime";
            this.uxColMaxTime.ReadOnly = true;
            this.uxColMaxTime.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColMinTime
            // 
            this.uxColMinTime.DataPropertyName = "MinimumTime";
            resources.ApplyResources(this.uxColMinTime, "uxColMinTime");
            this.uxColMinTime.Name = "uxColMinTime";
            this.uxColMinTime.ReadOnly = true;
            this.uxColMinTime.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // DUIRunningActivitiesResults
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxNoWorkflows);
            this.Controls.Add(this.resultsToolStrip);
            this.Controls.Add(this.uxResults);
            this.Name = "DUIRunningActivitiesResults";
            ((System.ComponentModel.ISupportInitialize)(this.uxResults)).EndInit();
            this.uxContextMenu.ResumeLayout(false);
            this.resultsToolStrip.ResumeLayout(false);
            this.resultsToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Three parallel arrays with one entry per grid column, in Columns order. LoadLayout reads
        /// every array's Length, so a deserialized value must carry all three arrays.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced), MemberwiseSerializable]
        public struct DisplayPersistenceInfo
        {
            private int[] displayIndices;
            private int[] widths;
            private bool[] visible;

            public int[] DisplayIndices
            {
                get { return this.displayIndices; }
                set { this.displayIndices = value; }
            }

            public int[] Widths
            {
                get { return this.widths; }
                set { this.widths = value; }
            }

            public bool[] Visible
            {
                get { return this.visible; }
                set { this.visible = value; }
            }
        }
    }
}
