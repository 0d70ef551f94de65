using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Obnevio.Workflow.UI.Canvas.Printing
{
    /// <summary>
    /// Saves the whole workflow of a canvas (not only the part in view) as a picture: PNG, JPEG or
    /// bitmap, in a file the user chooses.
    /// </summary>
    public class CanvasImageExporter : IDisposable
    {
        private static readonly ImageFormat[] formats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Bmp };
        private readonly CanvasUIBase canvas;
        private readonly IWin32Window owner;
        private readonly SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|Bitmap (*.bmp)|*.bmp", DefaultExt = ".png" };

        public CanvasImageExporter(IWorkflowUIControl control, IWin32Window owner)
        {
            this.canvas = (CanvasUIBase)control.WorkflowUI;
            this.owner = owner;
            this.dialog.FileName = CommonWorkflowSR.Files.CleanFileName(control.Workflow.WorkflowName);
        }

        /// <summary>Asks for the file and writes the picture; false when the user cancels.</summary>
        public bool Save()
        {
            if (this.dialog.ShowDialog(this.owner) != DialogResult.OK)
                return false;
            Rectangle bounds = this.canvas.Bounds;
            using (Bitmap bitmap = new Bitmap(Math.Max(1, bounds.Right + bounds.Left), Math.Max(1, bounds.Bottom + bounds.Top)))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    this.canvas.Draw(g);
                }
                bitmap.Save(this.dialog.FileName, formats[Math.Max(0, this.dialog.FilterIndex - 1)]);
            }
            return true;
        }

        public void Dispose()
        {
            this.dialog.Dispose();
        }
    }
}
