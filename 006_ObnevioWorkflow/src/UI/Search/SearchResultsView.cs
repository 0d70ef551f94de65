/*
 * Subscribes to the shared SearchManager's SearchFinished in the constructor and unsubscribes in
 * Dispose. The handler moves the work to the UI thread with BeginInvoke, rebuilds the rows from
 * SearchManager.Instance.Results and activates the pane. Each row's Tag holds its SearchResult.
 * The selection properties, the IContainWorkflowInstance members, the double-click action and Copy
 * all read from those rows. LoadLayout restores column widths by matching header text. Of the edit
 * menu, only copy and select all do anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.UI.Search
{
    /// <summary>
    /// The designer's pane of the instances the last search found (SearchManager.Results): one
    /// row each; a double click opens the instance. With one row selected it stands for that
    /// instance (the instance menu acts on it).
    /// </summary>
    public class SearchResultsView : BackendUserControl, ISearchResults, IContainWorkflowInstance, ISupportEditMenu
    {
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };

        public SearchResultsView()
            : base("SearchResults")
        {
            this.Title = Obnevio.Workflow.Designer.Resources.Command_TrackingResultsPane;
            // LoadLayout finds columns by this header text, so saved layouts must use the same
            // strings as their Name attributes.
            foreach (string column in new[] { CommonWorkflowStrings.Workflow, CommonWorkflowStrings.Status, CommonWorkflowStrings.StartingEntry })
                this.list.Columns.Add(column, 200);
            this.list.DoubleClick += (sender, e) =>
            {
                // A double click with several rows selected does nothing.
                if (this.SelectionCount == 1)
                    new OpenWorkflowInstanceAction(this.Selected.WorkflowInstance.InstanceId).BeginInvoke();
            };
            this.Controls.Add(this.list);
            // The search ends on its own thread: the pane (its handle made here) shows the results on its own.
            this.CreateHandle();
            SearchManager.Instance.SearchFinished += this.HandleSearchFinished;
        }

        /// <summary>
        /// Runs the same way whether or not e carries an exception; BeginInvoke can be used because
        /// the constructor already created the handle.
        /// </summary>
        private void HandleSearchFinished(object sender, EventArgs<Exception> e)
        {
            this.BeginInvoke((MethodInvoker)(() =>
            {
                this.Refresh();
                DUIManager.Instance.Form.Activate(this);
            }));
        }

        protected override void Dispose(bool disposing)
        {
            // Without this, the shared SearchManager.Instance would keep a reference to the pane
            // and post work to it after it is disposed.
            SearchManager.Instance.SearchFinished -= this.HandleSearchFinished;
            base.Dispose(disposing);
        }

        /// <summary>Reads the widths of the columns (Column elements: Name, Width) the reader stands on.</summary>
        public void LoadLayout(XmlReader reader)
        {
            // Reads consecutive Column elements and stops at the first node that is not a Column,
            // leaving the reader there. An unknown name or a width that is not a number is
            // ignored, but Skip still consumes the element. Example: a Column with Name equal to
            // the Status header text and Width "120" sets that column to 120 pixels.
            reader.MoveToContent();
            while (reader.IsStartElement("Column"))
            {
                string name = reader.GetAttribute("Name");
                ColumnHeader column = this.list.Columns.Cast<ColumnHeader>().FirstOrDefault(c => c.Text == name);
                int width;
                if (column != null && int.TryParse(reader.GetAttribute("Width"), out width))
                    column.Width = width;
                reader.Skip();
                reader.MoveToContent();
            }
        }

        public IEnumerable<SearchResult> SelectedResults
        {
            // A list built at the time of the call, so later changes to the selection do not
            // affect it.
            get { return this.list.SelectedItems.Cast<ListViewItem>().Select(item => (SearchResult)item.Tag).ToList(); }
        }

        public int SelectionCount
        {
            get { return this.list.SelectedItems.Count; }
        }

        private SearchResult Selected
        {
            // Null unless exactly one row is selected.
            get { return this.SelectionCount == 1 ? (SearchResult)this.list.SelectedItems[0].Tag : null; }
        }

        /// <summary>Lists the results of the last search as they are now.</summary>
        public override void Refresh()
        {
            this.list.BeginUpdate();
            this.list.Items.Clear();
            foreach (SearchResult result in SearchManager.Instance.Results)
            {
                WorkflowInstance instance = result.WorkflowInstance;
                // An empty starting entry shows as a blank cell, not as its path.
                this.list.Items.Add(new ListViewItem(new[] { instance.WorkflowName, instance.Status.ToString(), instance.StartingEntry.IsEmptyEntry ? string.Empty : instance.StartingEntry.FullPath }) { Tag = result });
            }
            this.list.EndUpdate();
            // base.Refresh repaints the control after the rows are rebuilt.
            base.Refresh();
        }

        bool IContainWorkflowInstance.IsValid
        {
            // The other members of this interface read Selected without a null check, so callers
            // use them only while this returns true.
            get { return this.Selected != null; }
        }

        Guid IContainWorkflowInstance.InstanceId
        {
            get { return this.Selected.WorkflowInstance.InstanceId; }
        }

        string IContainWorkflowInstance.WorkflowType
        {
            get { return this.Selected.WorkflowInstance.WorkflowName; }
        }

        WorkflowInstanceStatus IContainWorkflowInstance.CurrentStatus
        {
            get { return this.Selected.WorkflowInstance.Status; }
        }

        void IContainWorkflowInstance.RefreshInstance()
        {
            this.Selected.Refresh();
            // Refreshes the selected result first, then rebuilds every row from the current
            // Results.
            this.Refresh();
        }

        // The results are read only: only copying (the selected rows as tab-separated text) and selecting all.
        public bool CanCopy()
        {
            return this.SelectionCount > 0;
        }

        public void Copy()
        {
            // Each selected row becomes its cells joined by tabs, and rows are separated by
            // newlines; for example, two rows give "name\tstatus\tpath" twice, one per line.
            Clipboard.SetText(string.Join(Environment.NewLine, this.list.SelectedItems.Cast<ListViewItem>().Select(item => string.Join("\t", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text)))));
        }

        public bool CanSelectAll()
        {
            return this.list.Items.Count > 0;
        }

        public void SelectAll()
        {
            foreach (ListViewItem item in this.list.Items)
                item.Selected = true;
        }

        /// <summary>
        /// Undo, redo, cut, paste and delete are always reported as unavailable, and their methods
        /// do nothing.
        /// </summary>
        public bool CanUndo() { return false; }

        public bool CanRedo() { return false; }

        public bool CanCut() { return false; }

        public bool CanPaste() { return false; }

        public bool CanDelete() { return false; }

        public void Undo() { }

        public void Redo() { }

        public void Cut() { }

        public void Paste() { }

        public void Delete() { }
    }
}
