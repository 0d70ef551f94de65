using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF
{
    /// <summary>
    /// Holds the output file name that PDF field activities pass at run time; it is serializable so
    /// it can be persisted with the workflow.
    /// </summary>
    [System.Serializable]
    public class PDFFieldRuntimeData
    {
        /// <summary>
        /// The output file for the pdf field activity.
        /// </summary>
        private string outputFile;

        /// <summary>
        /// For deserialization and activity proxy.
        /// </summary>
        public PDFFieldRuntimeData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Obnevio.Workflow.Activities.PDF.PDFFieldRuntimeData class.
        /// </summary>
        /// <param name="outputFile">The output file whose name pdf activities use.</param>
        public PDFFieldRuntimeData(string outputFile)
        {
            // The value is stored as given; null is not checked.
            OutputFile = outputFile;
        }

        /// <summary>
        /// Gets and sets the property whose value is the output file name.
        /// </summary>
        public string OutputFile
        {
            get
            {
                return outputFile;
            }
            set
            {
                outputFile = value;
            }
        }
    }
}
