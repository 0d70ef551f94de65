using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// A grid whose rows form a tree (Nodes, each row's Nodes). The tree column shows a row indented
    /// by its level, with a box to expand or collapse it; the rows under a collapsed row are out of
    /// the grid until it is expanded. New rows start collapsed.
    /// </summary>
    public class TreeGridView : DataGridView
    {
        public TreeGridView()
        {
            this.Nodes = new TreeGridViewRowCollection(this, null);
        }

        /// <summary>The rows of the first level.</summary>
        public TreeGridViewRowCollection Nodes { get; private set; }

        /// <summary>The images of the rows (none by default).</summary>
        public ImageList ImageList { get; set; }

        /// <summary>Takes all rows away.</summary>
        public void Clear()
        {
            this.Nodes.Clear();
        }

        /// <summary>A click on the box of a row with children expands or collapses it.</summary>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseDown(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(this.Columns[e.ColumnIndex] is TreeGridViewColumn))
                return;
            TreeGridViewRow row = this.Rows[e.RowIndex] as TreeGridViewRow;
            if (row == null || !row.HasChildren)
                return;
            int box = TreeGridViewCell.GetIndent(row) - TreeGridViewCell.Indent;
            int x = this.RightToLeft == RightToLeft.Yes ? this.Columns[e.ColumnIndex].Width - e.X : e.X;
            if (x >= box && x < box + TreeGridViewCell.Indent)
                row.Toggle();
        }

        /// <summary>Right expands and Left collapses the current row (mirrored right to left).</summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            TreeGridViewRow row = this.CurrentRow as TreeGridViewRow;
            bool rtl = this.RightToLeft == RightToLeft.Yes;
            if (row != null && row.HasChildren && (e.KeyCode == Keys.Right || e.KeyCode == Keys.Left) && e.Modifiers == Keys.None)
            {
                if ((e.KeyCode == Keys.Right) != rtl)
                    row.Expand();
                else
                    row.Collapse();
                return true;
            }
            return base.ProcessDataGridViewKey(e);
        }
    }

    /// <summary>The column of a TreeGridView that shows the tree.</summary>
    public class TreeGridViewColumn : DataGridViewTextBoxColumn
    {
        public TreeGridViewColumn()
        {
            this.CellTemplate = new TreeGridViewCell();
        }

        /// <summary>The image a node shows before its text (none is drawn here).</summary>
        public Image DefaultNodeImage { get; set; }
    }

    /// <summary>A cell of the tree column: its text stands after the row's indentation and box.</summary>
    public class TreeGridViewCell : DataGridViewTextBoxCell
    {
        internal const int Indent = 16;

        internal static int GetIndent(TreeGridViewRow row)
        {
            return row.Level * Indent;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            TreeGridViewRow row = this.OwningRow as TreeGridViewRow;
            if (row == null)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            bool rtl = this.DataGridView.RightToLeft == RightToLeft.Yes;
            int indent = GetIndent(row);
            Padding padding = cellStyle.Padding;
            cellStyle.Padding = rtl ? new Padding(padding.Left, padding.Top, padding.Right + indent, padding.Bottom) : new Padding(padding.Left + indent, padding.Top, padding.Right, padding.Bottom);
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (!row.HasChildren)
                return;
            const int size = 8;
            int left = indent - Indent + (Indent - size) / 2;
            int x = rtl ? cellBounds.Right - left - size : cellBounds.Left + left, y = cellBounds.Top + (cellBounds.Height - size) / 2;
            using (Pen pen = new Pen(cellStyle.ForeColor))
            {
                graphics.FillRectangle(SystemBrushes.Window, x, y, size, size);
                graphics.DrawRectangle(pen, x, y, size, size);
                graphics.DrawLine(pen, x + 2, y + size / 2, x + size - 2, y + size / 2);
                if (!row.IsExpanded)
                    graphics.DrawLine(pen, x + size / 2, y + 2, x + size / 2, y + size - 2);
            }
        }
    }

    /// <summary>A row of a TreeGridView, with the rows under it.</summary>
    public class TreeGridViewRow : DataGridViewRow
    {
        public TreeGridViewRow()
        {
            this.Nodes = new TreeGridViewRowCollection(null, this);
        }

        public TreeGridViewRowCollection Nodes { get; private set; }

        /// <summary>The row it stands under; null on the first level.</summary>
        public TreeGridViewRow Parent { get; internal set; }

        internal TreeGridView Grid { get; set; }

        /// <summary>1 on the first level, one more on each level below.</summary>
        public int Level
        {
            get { return this.Parent == null ? 1 : this.Parent.Level + 1; }
        }

        public bool HasChildren
        {
            get { return this.Nodes.Count > 0; }
        }

        public bool IsExpanded { get; private set; }

        /// <summary>The row's index in the grid; -1 while it is under a collapsed row.</summary>
        public int RowIndex
        {
            get { return this.Index; }
        }

        /// <summary>Puts the rows under it into the grid (with the rows under those that are expanded).</summary>
        public void Expand()
        {
            if (this.IsExpanded)
                return;
            this.IsExpanded = true;
            if (this.Index >= 0)
            {
                int index = this.Index;
                foreach (TreeGridViewRow child in this.Nodes)
                    index = child.Show(index + 1);
            }
            if (this.Index >= 0)
                this.Grid.InvalidateRow(this.Index);
        }

        /// <summary>Takes the rows under it out of the grid.</summary>
        public void Collapse()
        {
            if (!this.IsExpanded)
                return;
            foreach (TreeGridViewRow child in this.Nodes)
                child.Hide();
            this.IsExpanded = false;
            if (this.Index >= 0)
                this.Grid.InvalidateRow(this.Index);
        }

        internal void Toggle()
        {
            if (this.IsExpanded)
                this.Collapse();
            else
                this.Expand();
        }

        /// <summary>Puts the row (and its expanded rows) into the grid at the index; the index of the last row put in.</summary>
        internal int Show(int index)
        {
            this.Grid.Rows.Insert(index, this);
            if (this.IsExpanded)
                foreach (TreeGridViewRow child in this.Nodes)
                    index = child.Show(index + 1);
            return index;
        }

        internal void Hide()
        {
            foreach (TreeGridViewRow child in this.Nodes)
                child.Hide();
            if (this.Index >= 0)
                this.Grid.Rows.Remove(this);
        }

        /// <summary>The grid index of its last row in the grid (itself, or the last row shown under it).</summary>
        internal int LastShownIndex
        {
            get { return this.IsExpanded && this.HasChildren && this.Nodes[this.Nodes.Count - 1].Index >= 0 ? this.Nodes[this.Nodes.Count - 1].LastShownIndex : this.Index; }
        }
    }

    /// <summary>The rows on the first level of a TreeGridView, or under one of its rows.</summary>
    public class TreeGridViewRowCollection : IEnumerable<TreeGridViewRow>
    {
        private readonly List<TreeGridViewRow> rows = new List<TreeGridViewRow>();
        private readonly TreeGridView grid;
        private readonly TreeGridViewRow owner;

        internal TreeGridViewRowCollection(TreeGridView grid, TreeGridViewRow owner)
        {
            this.grid = grid;
            this.owner = owner;
        }

        public int Count
        {
            get { return this.rows.Count; }
        }

        public TreeGridViewRow this[int index]
        {
            get { return this.rows[index]; }
        }

        private TreeGridView Grid
        {
            get { return this.grid ?? this.owner.Grid; }
        }

        /// <summary>Adds a row of the cell values at the end; it shows at once where its parent is expanded and in the grid.</summary>
        public TreeGridViewRow Add(object[] values)
        {
            TreeGridView grid = this.Grid;
            TreeGridViewRow row = new TreeGridViewRow { Parent = this.owner, Grid = grid };
            row.CreateCells(grid, values);
            int index = this.owner == null ? grid.Rows.Count : this.owner.Index < 0 || !this.owner.IsExpanded ? -1 : this.owner.LastShownIndex + 1;
            this.rows.Add(row);
            if (index >= 0)
                row.Show(index);
            else if (this.owner.Index >= 0)
                grid.InvalidateRow(this.owner.Index);
            return row;
        }

        /// <summary>Takes all its rows (and the rows under them) away.</summary>
        public void Clear()
        {
            foreach (TreeGridViewRow row in this.rows)
                row.Hide();
            this.rows.Clear();
        }

        public IEnumerator<TreeGridViewRow> GetEnumerator()
        {
            return this.rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
