/*
 * Mirrors workflow save progress into DUIStatus. Both constructors start the save status, the
 * total node count and each written element update the progress counter, and both Close and
 * Dispose end the I/O status.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Designer.UI;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Obnevio.Workflow.Designer.ComponentModel
{
    public class WfXmlTextWriter : Obnevio.Serialization.LfXmlTextWriter
    {
        public WfXmlTextWriter(TextWriter writer)
            : base(writer)
        {
            DUIStatus.StartSaveWorkflow();
        }
        /// <summary>
        /// Ends the status before base disposal, so a writer released through Dispose also closes
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DUIStatus.CloseWorkflowIO();
            base.Dispose(disposing);
        }

        public WfXmlTextWriter(string filepath, Encoding encoding)
            : base(filepath, encoding)
        {
            DUIStatus.StartSaveWorkflow();
        }

        public override void Close()
        {
            DUIStatus.CloseWorkflowIO();
            base.Close();
        }

        protected override void OnTotalCountChanged()
        {
            DUIStatus.SetOpenSaveCount(((IXmlProgress)this).TotalNodeCount);
            base.OnTotalCountChanged();
        }

        protected override void OnElementWritten()
        {
            DUIStatus.IncrementIOCount();
            base.OnElementWritten();
        }
    }
}
