using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI.Printing;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Print document for the running activities grid. The shorter constructor passes -1 as the
    /// current page to the base.
    /// </summary>
    public class RunningActivitiesReportPrintDocument : DataGridViewPrintDocument
    {
        /// <summary>
        /// Creates a new print document for printing.
        /// </summary>
        /// <param name="subject">The subject being printed.</param>
        /// <param name="dataGridView">The data grid view to print the contents of.</param>
        public RunningActivitiesReportPrintDocument(ISupportPrinting subject, DataGridView dataGridView, bool rightToLeft)
            : this(subject, dataGridView, -1, rightToLeft)
        {
        }

        /// <summary>
        /// Creates a new print document for printing.
        /// </summary>
        /// <param name="subject">The subject being printed.</param>
        /// <param name="dataGridView">The data grid view to print the contents of.</param>
        /// <param name="printRangeCurrentPage">The current page being printed.</param>
        public RunningActivitiesReportPrintDocument(ISupportPrinting subject, 
            DataGridView dataGridView, int printRangeCurrentPage, bool rightToLeft)
            : base(subject, dataGridView, printRangeCurrentPage, rightToLeft)
        {
            // An empty second argument leaves that slot of the name format blank, so only the
            // report title fills it.
            base.DocumentName = String.Format(Resources.PrintDocumentNameFormat, 
                Resources.RunningActivitiesReportPrintDocumentTitle, String.Empty);
            // 18-point bold in the system caption font's family, so the title follows the user's
            // system font.
            base.TitleFont = new Font(SystemFonts.CaptionFont.FontFamily, 18, FontStyle.Bold);
        }
    }
}
