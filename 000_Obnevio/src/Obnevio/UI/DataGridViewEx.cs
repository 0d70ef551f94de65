/*
 * Extends the grid with a two-level custom sort, typed-prefix row search, Enter mapped to the
 * form's accept button, and selection-change notices. A click on a Programmatic column header
 * moves the previous sort column to the secondary slot and re-sorts through RowComparer, which
 * reads the grid's current sort properties for each comparison. With HandlesEditMode, editing
 * starts only on a left click or F2, so typed characters reach OnKeyPress, where they build a
 * search prefix that is matched against ColumnIndexForNavigation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// A grid that sorts by a custom column (and a secondary one) in DefaultCustomSortOrder, moves
    /// with Tab and Enter as chosen, can navigate rows by typing the start of a cell in
    /// ColumnIndexForNavigation, and tells of each row selected or deselected through
    /// OnRowSelectionChanged when EnableRowSelectionChangedEvent is set.
    /// </summary>
    public class DataGridViewEx : DataGridView
    {
        /// <summary>
        /// The prefix typed so far, together with the time of the last key; a gap of more than a
        /// second starts a new prefix.
        /// </summary>
        private string typed = string.Empty;
        private DateTime lastKey;

        public DataGridViewEx()
        {
            this.DefaultCustomSortOrder = SortOrder.Ascending;
            this.UseAdvancedKeyNavigation = true;
            // -1 turns typed-prefix search off until a column index is set.
            this.ColumnIndexForNavigation = -1;
        }

        public event EventHandler<RowSelectionChangedEventArgs> RowSelectionChanged;

        public DataGridViewColumn CustomSortColumn { get; set; }

        public bool CustomSortDescending { get; set; }

        public DataGridViewColumn CustomSecondarySortColumn { get; set; }

        public bool CustomSecondarySortDescending { get; set; }

        public SortOrder DefaultCustomSortOrder { get; set; }

        /// <summary>Tab moves between controls instead of cells.</summary>
        public new bool StandardTab
        {
            get { return base.StandardTab; }
            set { base.StandardTab = value; }
        }

        /// <summary>Enter goes to the form (its accept button) instead of the next row.</summary>
        public bool StandardEnter { get; set; }

        /// <summary>Typing selects the row whose cell in ColumnIndexForNavigation starts with the text typed.</summary>
        public bool UseAdvancedKeyNavigation { get; set; }

        public int ColumnIndexForNavigation { get; set; }

        public bool EnableRowSelectionChangedEvent { get; set; }

        /// <summary>
        /// Whether the grid itself starts editing (EditProgrammatically): a click on a cell that
        /// can be edited, or F2, starts it; typing does not, so that it finds rows
        /// (UseAdvancedKeyNavigation) and keys like Space are left to the grid.
        /// </summary>
        public bool HandlesEditMode
        {
            get { return this.EditMode == DataGridViewEditMode.EditProgrammatically; }
            set { this.EditMode = value ? DataGridViewEditMode.EditProgrammatically : DataGridViewEditMode.EditOnKeystrokeOrF2; }
        }

        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            // Header and row-header clicks have a negative index and are skipped; base runs first
            // so that the grid's normal click handling happens before editing begins.
            if (this.HandlesEditMode && e.Button == MouseButtons.Left && e.RowIndex >= 0 && e.ColumnIndex >= 0 && !this[e.ColumnIndex, e.RowIndex].ReadOnly)
            {
                this.CurrentCell = this[e.ColumnIndex, e.RowIndex];
                // false leaves the cell text unselected, so the caret goes where the user clicked.
                this.BeginEdit(false);
            }
        }

        /// <summary>Sorts by the custom column, then the secondary one, in the orders set.</summary>
        public void SortByCustomColumns()
        {
            // Without a primary column there is nothing to sort by, and the rows keep their order.
            if (this.CustomSortColumn == null)
                return;
            this.Sort(new RowComparer(this));
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn column = this.Columns[e.ColumnIndex];
            // Only Programmatic columns use the custom sort; others get the grid's own click
            // handling through base.
            if (column.SortMode == DataGridViewColumnSortMode.Programmatic)
            {
                // Clicking the current sort column reverses its direction.
                if (column == this.CustomSortColumn)
                    this.CustomSortDescending = !this.CustomSortDescending;
                else
                {
                    // Clicking another column makes the old one the tie-breaker. For example, with
                    // Name ascending, a click on Date sorts by Date in the default order, and rows
                    // with the same Date keep Name ascending.
                    this.CustomSecondarySortColumn = this.CustomSortColumn;
                    this.CustomSecondarySortDescending = this.CustomSortDescending;
                    this.CustomSortColumn = column;
                    this.CustomSortDescending = this.DefaultCustomSortOrder == SortOrder.Descending;
                }
                this.SortByCustomColumns();
                // Only the clicked column's glyph is set here.
                column.HeaderCell.SortGlyphDirection = this.CustomSortDescending ? SortOrder.Descending : SortOrder.Ascending;
            }
            base.OnColumnHeaderMouseClick(e);
        }

        protected virtual void OnRowSelectionChanged(DataGridViewRow row, bool isSelected)
        {
            this.RowSelectionChanged?.Invoke(this, new RowSelectionChangedEventArgs(row, isSelected));
        }

        protected override void OnRowStateChanged(int rowIndex, DataGridViewRowStateChangedEventArgs e)
        {
            base.OnRowStateChanged(rowIndex, e);
            // Only the Selected state change is passed on; other row state changes, such as
            // Visible or Frozen, are ignored.
            if (this.EnableRowSelectionChangedEvent && e.StateChanged == DataGridViewElementStates.Selected)
                this.OnRowSelectionChanged(e.Row, e.Row.Selected);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // F2 is handled here because in EditProgrammatically mode the grid does not start
            // editing on its own; true selects all of the cell's text.
            if (this.HandlesEditMode && keyData == Keys.F2 && this.CurrentCell != null && !this.CurrentCell.ReadOnly && !this.IsCurrentCellInEditMode)
                return this.BeginEdit(true);
            // Masking with KeyCode also matches Shift or Ctrl with Enter; while a cell is being
            // edited, Enter still commits the edit as usual.
            if (this.StandardEnter && (keyData & Keys.KeyCode) == Keys.Enter && !this.IsCurrentCellInEditMode)
            {
                Form form = this.FindForm();
                // Without a form or an accept button, Enter falls through to the grid's normal
                // move to the next row.
                if (form != null && form.AcceptButton != null)
                {
                    form.AcceptButton.PerformClick();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Control characters, an edit in progress, or no navigation column leave the key with
            // the grid.
            if (!this.UseAdvancedKeyNavigation || this.ColumnIndexForNavigation < 0 || char.IsControl(e.KeyChar) || this.IsCurrentCellInEditMode)
                return;
            // For example, "b" then "r" within a second searches for "br"; a "c" typed after a
            // pause searches for "c" alone.
            this.typed = (DateTime.Now - this.lastKey).TotalMilliseconds > 1000 ? e.KeyChar.ToString() : this.typed + e.KeyChar;
            this.lastKey = DateTime.Now;
            foreach (DataGridViewRow row in this.Rows)
            {
                // Convert.ToString turns a null cell into an empty string, which matches no
                // non-empty prefix.
                string text = Convert.ToString(row.Cells[this.ColumnIndexForNavigation].Value);
                // The first matching row from the top wins, and the comparison ignores case; when
                // no row matches, the selection stays as it is.
                if (text.StartsWith(this.typed, StringComparison.CurrentCultureIgnoreCase))
                {
                    this.ClearSelection();
                    row.Selected = true;
                    // Moving the current cell scrolls the found row into view.
                    this.CurrentCell = row.Cells[this.ColumnIndexForNavigation];
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>A row was selected or deselected.</summary>
        public class RowSelectionChangedEventArgs : EventArgs
        {
            public RowSelectionChangedEventArgs(DataGridViewRow row, bool isSelected)
            {
                this.Row = row;
                this.IsSelected = isSelected;
            }

            public DataGridViewRow Row { get; private set; }

            public bool IsSelected { get; private set; }
        }

        private sealed class RowComparer : IComparer
        {
            private readonly DataGridViewEx grid;

            public RowComparer(DataGridViewEx grid)
            {
                this.grid = grid;
            }

            public int Compare(object x, object y)
            {
                DataGridViewRow a = (DataGridViewRow)x, b = (DataGridViewRow)y;
                // The secondary column is consulted only on a tie in the primary column.
                int result = CompareBy(this.grid.CustomSortColumn, this.grid.CustomSortDescending, a, b);
                if (result == 0 && this.grid.CustomSecondarySortColumn != null)
                    result = CompareBy(this.grid.CustomSecondarySortColumn, this.grid.CustomSecondarySortDescending, a, b);
                return result;
            }

            private static int CompareBy(DataGridViewColumn column, bool descending, DataGridViewRow a, DataGridViewRow b)
            {
                object va = a.Cells[column.Index].Value, vb = b.Cells[column.Index].Value;
                // Values of the same comparable type compare natively, so 9 sorts before 10; mixed
                // types or nulls compare as text ignoring case, so a null cell sorts as an empty
                // string.
                int result = va is IComparable && vb != null && va.GetType() == vb.GetType()
                    ? ((IComparable)va).CompareTo(vb)
                    : string.Compare(Convert.ToString(va), Convert.ToString(vb), StringComparison.CurrentCultureIgnoreCase);
                // Descending order negates the result, which reverses the sort for that column
                // only.
                return descending ? -result : result;
            }
        }
    }
}
