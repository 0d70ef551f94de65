using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    /// <summary>A grid whose Home and End keys go to the first and last row (a grid of one column has no first or last cell of a row to go to).</summary>
    public class FixHomeDataGridView : DataGridView
    {
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Home || e.KeyCode == Keys.End) && !e.Control)
                return base.ProcessDataGridViewKey(new KeyEventArgs(e.KeyData | Keys.Control));
            return base.ProcessDataGridViewKey(e);
        }
    }
}
