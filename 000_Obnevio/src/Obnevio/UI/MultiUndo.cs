using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// The drop-down of the undo and redo buttons: a title item, then one item per transaction,
    /// the latest first. Pointing at an item marks it and all those above it, which are the
    /// transactions a click undoes (or redoes); the title tells how many.
    /// </summary>
    public class MultiUndoMenuStrip : ThemedContextMenuStrip
    {
        /// <summary>The index of the last item marked; 0 when none is.</summary>
        public int MarkedIndex { get; private set; }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);
            ToolStripItem item = this.GetItemAt(mea.Location);
            this.Mark(item is MultiUndoMenuItem ? this.Items.IndexOf(item) : 0);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            this.Mark(0);
        }

        protected override void OnOpening(System.ComponentModel.CancelEventArgs e)
        {
            this.MarkedIndex = 0;
            base.OnOpening(e);
        }

        private void Mark(int index)
        {
            if (index == this.MarkedIndex)
                return;
            this.MarkedIndex = index;
            for (int i = 0; i < this.Items.Count; i++)
            {
                MultiUndoMenuItem item = this.Items[i] as MultiUndoMenuItem;
                if (item != null)
                    item.Marked = i <= index;
                MultiUndoTitleItem title = this.Items[i] as MultiUndoTitleItem;
                if (title != null)
                    title.Count = index;
            }
            this.Invalidate();
        }
    }

    /// <summary>A transaction in a MultiUndoMenuStrip.</summary>
    public class MultiUndoMenuItem : ToolStripMenuItem
    {
        public MultiUndoMenuItem(string text) : base(text)
        {
        }

        /// <summary>Whether a click on the item pointed at takes this transaction too.</summary>
        public bool Marked { get; set; }
    }

    /// <summary>The title of a MultiUndoMenuStrip: the title text, with "{0}" standing for how many transactions are marked.</summary>
    public class MultiUndoTitleItem : ToolStripLabel
    {
        private readonly string title;
        private int count;

        public MultiUndoTitleItem(string title) : base(title)
        {
            this.title = title ?? string.Empty;
            this.Font = new Font(this.Font, FontStyle.Bold);
        }

        public int Count
        {
            get { return this.count; }
            set
            {
                this.count = value;
                this.Text = this.title.Contains("{0}") ? string.Format(this.title, value) : this.title;
            }
        }
    }

    /// <summary>Paints the marked transactions of a MultiUndoMenuStrip as selected.</summary>
    public class MultiUndoMenuRenderer : ToolStripProfessionalRenderer
    {
        public MultiUndoMenuRenderer(ProfessionalColorTable colorTable) : base(colorTable)
        {
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            MultiUndoMenuItem item = e.Item as MultiUndoMenuItem;
            if (item == null || !item.Marked)
            {
                base.OnRenderMenuItemBackground(e);
                return;
            }
            Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);
            using (Brush brush = new SolidBrush(this.ColorTable.MenuItemSelected))
                e.Graphics.FillRectangle(brush, bounds);
            using (Pen pen = new Pen(this.ColorTable.MenuItemBorder))
                e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
        }
    }
}
