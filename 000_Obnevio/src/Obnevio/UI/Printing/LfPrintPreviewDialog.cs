using System.Windows.Forms;

namespace Obnevio.UI.Printing
{
    /// <summary>The print preview of the application, whose toolbar takes the application's renderer.</summary>
    public class LfPrintPreviewDialog : PrintPreviewDialog
    {
        /// <summary>The renderer of every print preview's toolbar made from now on; null keeps the system's.</summary>
        public static ToolStripRenderer DefaultToolStripRenderer { get; set; }

        public LfPrintPreviewDialog()
        {
            if (DefaultToolStripRenderer == null)
                return;
            foreach (Control control in this.Controls)
            {
                ToolStrip toolStrip = control as ToolStrip;
                if (toolStrip != null)
                    toolStrip.Renderer = DefaultToolStripRenderer;
            }
        }
    }
}
