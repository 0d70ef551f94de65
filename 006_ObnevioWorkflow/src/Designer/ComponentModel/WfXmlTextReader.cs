/*
 * Reports workflow load progress to DUIStatus while reading XML. Both constructors start the
 * open-workflow status, the total node count and each element read drive the progress counter, and
 * Close ends the I/O status. ThrowIfError is meant to run after reading, to surface the
 * serialization errors gathered in Errors.
 */
using System;
using System.IO;
using System.Text;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Serialization;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.Designer.ComponentModel
{
    public class WfXmlTextReader : LfXmlTextReader, IXmlFileInformation
    {
        /// <summary>
        /// Only the url constructor records a path, so a reader built from a TextReader keeps it
        /// empty until IXmlFileInformation.FilePath is set.
        /// </summary>
        private string filepath = string.Empty;

        public WfXmlTextReader(string url) : base(url)
        {
            filepath = url;
            DUIStatus.StartOpenWorkflow();
        }

        public WfXmlTextReader(TextReader reader)
            : base(reader)
        {
            DUIStatus.StartOpenWorkflow();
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

        protected override void OnElementRead()
        {
            DUIStatus.IncrementIOCount();
            base.OnElementRead();
        }

        /// <summary>
        /// Each error is shown on its own and also appended to one combined report. If any error is
        /// fatal, the report is thrown as an Exception; otherwise it is shown. An error whose
        /// IsFatal is unset counts as non-fatal, and with no errors nothing is shown or thrown.
        /// </summary>
        internal void ThrowIfError()
        {
            bool hasError = false;
            bool hasFatal = false;
            StringBuilder errorReport = new StringBuilder();
            foreach (SerializationError se in this.Errors)
            {
                hasError = true;
                BaseProject.ShowErrorMessage(se.Error);
                se.GenerateErrorReport(errorReport);
                hasFatal = hasFatal || (se.IsFatal.HasValue ? se.IsFatal.Value : false);
            }

            if (hasError)
            {
                if (hasFatal)
                    throw new Exception(errorReport.ToString());
                else
                    BaseProject.ShowErrorMessage(errorReport.ToString());
            }
        }

        #region IXmlFileInformation Members

        string IXmlFileInformation.FilePath
        {
            get { return this.filepath; }
            set { this.filepath = value; }
        }

        Version IXmlFileInformation.Version { get; set; }

        #endregion
    }
}
