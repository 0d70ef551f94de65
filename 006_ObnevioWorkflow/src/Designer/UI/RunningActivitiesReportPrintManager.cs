/*
 * Prints the running activities report grid through the LfPrintManager hooks it overrides. It
 * supplies landscape page defaults, the owner window, text direction and a ready-made print
 * document. The grid and the RunningActivitiesManager passed to the constructor are read again
 * each time a document is built, so both need to be in place before printing starts.
 */
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI.Printing;


namespace Obnevio.Workflow.Designer.UI
{
    public class RunningActivitiesReportPrintManager : LfPrintManager
    {
        /// <summary>
        /// Grid whose rows are printed; its RightToLeft setting also decides the text direction.
        /// </summary>
        DataGridView dataGridView = null;
        /// <summary>
        /// Source of the CurrentSearch that becomes the printed description.
        /// </summary>
        RunningActivitiesManager manager = null;

        /// <summary>
        /// Creates a print manager, capable of printing details from a running activities report.
        /// </summary>
        /// <param name="dataGridView">The data grid view containing the data.</param>
        public RunningActivitiesReportPrintManager(DataGridView dataGridView, RunningActivitiesManager manager)
        {
            this.dataGridView = dataGridView;
            this.manager = manager;
        }

        /// <summary>
        /// Creates the default page settings for the print manager.
        /// </summary>
        /// <returns>A page settings object containing the default page settings.</returns>
        public override PageSettings CreateDefaultPageSettings()
        {
            // A new PrinterSettings starts from the default printer; collated output of all pages
            // is asked for.
            PrinterSettings printerSettings = new PrinterSettings();
            printerSettings.Collate = true;
            printerSettings.PrintRange = PrintRange.AllPages;

            // Cloning the printer's default page settings lets margins and orientation change
            // without touching the printer's own defaults. Margins are in hundredths of an inch,
            // so 50 gives half an inch on each side.
            PageSettings pageSettings = (PageSettings)printerSettings.DefaultPageSettings.Clone();
            pageSettings.PrinterSettings = printerSettings;
            pageSettings.Margins = new Margins(50, 50, 50, 50);
            pageSettings.Landscape = true;

            return pageSettings;
        }

        protected override string GetDisplayName(ISupportPrinting objectToPrint)
        {
            return Resources.RunningActivitiesReportPrintDocumentTitle;
        }

        protected override IWin32Window GetOwnerWindow(ISupportPrinting objectToPrint)
        {
            return DUIManager.Instance.Form;
        }

        protected override bool IsRightToLeft(ISupportPrinting objectToPrint)
        {
            // Only RightToLeft.Yes counts, so a grid set to Inherit prints left to right even
            // under a right-to-left parent.
            return (dataGridView.RightToLeft == RightToLeft.Yes);
        }

        protected override LfPrintDocument CreatePrintDocument(ISupportPrinting objectToPrint, int currentPage, bool rightToLeft)
        {
            // The page number and text direction pass straight into the document, which prints the
            // stored grid.
            TrackingResultsPrintDocument document = new TrackingResultsPrintDocument(objectToPrint, dataGridView, currentPage, rightToLeft);
            _ = SearchManager.Instance.CurrentSearch;
            document.Title = Resources.RunningActivitiesReportPrintDocumentTitle;
            // The report's description is the manager's current search, rendered with an indented
            // bullet format string.
            document.Description = Objects.StringConvert.GetString(this.manager.CurrentSearch, "        • {0}");
            return document;
		}
    }
}
