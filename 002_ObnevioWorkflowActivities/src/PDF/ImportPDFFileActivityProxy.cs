/*
 * Turns the PDF field-writer activity into an import activity. It reports the Importer task type,
 * which the base publishing step copies onto the generated PDF field activity. The activity is
 * hidden from the designer and exposes no output tokens.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Design;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.PDF.UI;
using ComponentModel = Obnevio.Workflow.ComponentModel;
using UI = Obnevio.Workflow.Activities.PDF.UI;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.PDF
{
    [DesignerVisible(false)]
    [SRDescription("ImportPDFFileActivity_Desc")]
    [SRBitmap("importPdfFile")]
    [SRDisplayName("ImportPDFFileActivity_Name")]
    public class ImportPDFFileActivityProxy : PDFFieldWriterActivityProxy
    {
        protected override PDFFormFieldTaskType TaskType
        {
            get
            {
                return PDFFormFieldTaskType.Importer;
            }
        }
        /// <summary>
        /// Returns an empty list instead of the writer's boolean match token, so an import step
        /// offers no token to later activities.
        /// </summary>
        public override IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            return new List<Token>();
        }
    }
}
