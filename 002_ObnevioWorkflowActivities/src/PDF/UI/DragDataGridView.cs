using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    /// <summary>
    /// A grid of PDF fields whose selected rows are dragged, as their DataGridViewSelectedRowCollection,
    /// to another such grid; the grid a drop lands on handles DragDrop (PDFFieldDataGridViewBase).
    /// </summary>
    public class DragDataGridView : DataGridView
    {
        private Rectangle dragBox = Rectangle.Empty;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A drag starts only from a row, once the mouse leaves the system's drag box around the press.
            Size size = SystemInformation.DragSize;
            this.dragBox = this.HitTest(e.X, e.Y).RowIndex >= 0 ? new Rectangle(new Point(e.X - size.Width / 2, e.Y - size.Height / 2), size) : Rectangle.Empty;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && this.dragBox != Rectangle.Empty && !this.dragBox.Contains(e.X, e.Y) && this.SelectedRows.Count > 0)
            {
                this.dragBox = Rectangle.Empty;
                this.DoDragDrop(this.SelectedRows, DragDropEffects.Move);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.dragBox = Rectangle.Empty;
            base.OnMouseUp(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)) ? DragDropEffects.Move : DragDropEffects.None;
        }
    }
}
