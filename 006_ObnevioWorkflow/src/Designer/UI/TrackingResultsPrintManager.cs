/*
 * Prints the results grid of a history tracking search through the LfPrintManager hooks it
 * overrides. It sets landscape page defaults, parents its dialogs to the shared designer form and
 * reads text direction from the grid. Each document it builds is titled with the search results
 * title and described by the search currently held in SearchManager.Instance, so the printed
 * filter text follows whatever search is active when printing begins.
 */
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI.Printing;

namespace Obnevio.Workflow.Designer.UI
{
    public class TrackingResultsPrintManager : LfPrintManager
    {
        /// <summary>
        /// Grid captured by the constructor; it supplies both the printed rows and the RightToLeft
        /// setting.
        /// </summary>
        DataGridView dataGridView = null;

        /// <summary>
        /// Creates a print manager, capable of printing details from a history tracking search.
        /// </summary>
        /// <param name="dataGridView">The data grid view containing the data.</param>
        public TrackingResultsPrintManager(DataGridView dataGridView)
        {
            this.dataGridView = dataGridView;
        }

        /// <summary>
        /// Creates the default page settings for the print manager.
        /// </summary>
        /// <returns>A page settings object containing the default page settings.</returns>
        public override PageSettings CreateDefaultPageSettings()
        {
            // The default printer is the starting point, with collated output of all pages
            // requested.
            PrinterSettings printerSettings = new PrinterSettings();
            printerSettings.Collate = true;
            printerSettings.PrintRange = PrintRange.AllPages;

            // The page settings are a clone, so the printer's own defaults stay as they were.
            // Fifty hundredths of an inch gives half-inch margins, and landscape fits wide grids.
            PageSettings pageSettings = (PageSettings)printerSettings.DefaultPageSettings.Clone();
            pageSettings.PrinterSettings = printerSettings;
            pageSettings.Margins = new Margins(50, 50, 50, 50);
            pageSettings.Landscape = true;

            return pageSettings;
        }

        protected override string GetDisplayName(ISupportPrinting objectToPrint)
        {
            return Resources.SearchResultsPrintDocumentTitle;
        }

        protected override IWin32Window GetOwnerWindow(ISupportPrinting objectToPrint)
        {
            return DUIManager.Instance.Form;
        }

        protected override bool IsRightToLeft(ISupportPrinting objectToPrint)
        {
            // Inherit and No both give false; only an explicit Yes turns printing right to left.
            return (dataGridView.RightToLeft == RightToLeft.Yes);
        }

        protected override LfPrintDocument CreatePrintDocument(ISupportPrinting objectToPrint, int currentPage, bool rightToLeft)
        {
            TrackingResultsPrintDocument document = new TrackingResultsPrintDocument(objectToPrint, dataGridView, currentPage, rightToLeft);
            // The current search is read when the document is built, not when the manager is
            // created.
            Objects.SearchFilterOptions SearchFilterOptions = SearchManager.Instance.CurrentSearch;
            document.Title = Resources.SearchResultsPrintDocumentTitle;
            // The filter options are turned into text with an indented bullet format string.
            document.Description = Objects.StringConvert.GetString(SearchFilterOptions, "        • {0}");
            return document;
        }
    }
}
