using System;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// Contains runtime information for the pdf metadata activity.
    /// </summary>
    [Serializable]
    public class PDFMetadataRuntimeInformation
    {
        /// <summary>
        /// Both paths are plain strings that start as null; nothing here checks that they exist or
        /// point to a file.
        /// </summary>
        private string pdfPath;

        private string metadataPath;

        /// <summary>
        /// Gets or sets the path of the PDF.
        /// </summary>
        public string PDFPath
        {
            get { return pdfPath; }
            set { pdfPath = value; }
        }

        /// <summary>
        /// Gets or sets the path of a file containing associated metadata.
        /// </summary>
        public string MetadataPath
        {
            get { return metadataPath; }
            set { metadataPath = value; }
        }
    }
}
