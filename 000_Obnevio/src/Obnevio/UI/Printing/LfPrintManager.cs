using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.UI.Printing
{
    /// <summary>
    /// Prints a view: the page setup, print and print preview dialogs over the document the
    /// subclass makes, with the view's page settings (the defaults until the user sets them).
    /// Also the printing units: page units (hundredths of an inch) to device pixels and back.
    /// </summary>
    public abstract class LfPrintManager
    {
        public static Size ConvertToPixels(Size size, float dpiX, float dpiY)
        {
            return new Size((int)Math.Ceiling(size.Width * (double)dpiX / 100), (int)Math.Ceiling(size.Height * (double)dpiY / 100));
        }

        public static Rectangle ConvertToPixels(Rectangle bounds, float dpiX, float dpiY)
        {
            return new Rectangle(new Point((int)(bounds.X * (double)dpiX / 100), (int)(bounds.Y * (double)dpiY / 100)), ConvertToPixels(bounds.Size, dpiX, dpiY));
        }

        public static Size ConvertToInches(Size pixels, float dpiX, float dpiY)
        {
            return new Size((int)Math.Ceiling(pixels.Width * 100 / (double)dpiX), (int)Math.Ceiling(pixels.Height * 100 / (double)dpiY));
        }

        /// <summary>The page settings of a view that has none yet: the default printer's.</summary>
        public virtual PageSettings CreateDefaultPageSettings()
        {
            return (PageSettings)new PrinterSettings().DefaultPageSettings.Clone();
        }

        protected abstract string GetDisplayName(ISupportPrinting objectToPrint);

        protected abstract IWin32Window GetOwnerWindow(ISupportPrinting objectToPrint);

        protected abstract bool IsRightToLeft(ISupportPrinting objectToPrint);

        /// <summary>The document printing the view; currentPage is the page to print when the print range is the current page (-1: none).</summary>
        protected abstract LfPrintDocument CreatePrintDocument(ISupportPrinting objectToPrint, int currentPage, bool rightToLeft);

        public void ShowPageSetupDialog(ISupportPrinting objectToPrint)
        {
            using (PageSetupDialog dialog = new PageSetupDialog { PageSettings = (PageSettings)this.GetPageSettings(objectToPrint).Clone() })
            {
                if (dialog.ShowDialog(this.GetOwnerWindow(objectToPrint)) == DialogResult.OK)
                    objectToPrint.PageSettings = dialog.PageSettings;
            }
        }

        public void ShowPrintDialog(ISupportPrinting objectToPrint)
        {
            using (LfPrintDocument document = this.CreateDocument(objectToPrint))
            using (PrintDialog dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                if (dialog.ShowDialog(this.GetOwnerWindow(objectToPrint)) == DialogResult.OK)
                    document.Print();
            }
        }

        public void ShowPrintPreviewDialog(ISupportPrinting objectToPrint)
        {
            using (LfPrintDocument document = this.CreateDocument(objectToPrint))
            using (LfPrintPreviewDialog dialog = new LfPrintPreviewDialog { Document = document, Text = this.GetDisplayName(objectToPrint) })
            {
                dialog.ShowDialog(this.GetOwnerWindow(objectToPrint));
            }
        }

        private LfPrintDocument CreateDocument(ISupportPrinting objectToPrint)
        {
            LfPrintDocument document = this.CreatePrintDocument(objectToPrint, -1, this.IsRightToLeft(objectToPrint));
            PageSettings pageSettings = (PageSettings)this.GetPageSettings(objectToPrint).Clone();
            document.PrinterSettings = pageSettings.PrinterSettings;
            document.DefaultPageSettings = pageSettings;
            return document;
        }

        private PageSettings GetPageSettings(ISupportPrinting objectToPrint)
        {
            if (objectToPrint.PageSettings == null)
                objectToPrint.PageSettings = this.CreateDefaultPageSettings();
            return objectToPrint.PageSettings;
        }
    }
}
