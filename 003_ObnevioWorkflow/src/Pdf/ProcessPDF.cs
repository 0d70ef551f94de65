/*
 * Runs the in-process PDF executor with options read from an XML file, choosing form-field options
 * or metadata options by which element the file contains.
 */
using System.Xml;
using Obnevio.Workflow.Activities.PDF;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Pdf
{
    public class ProcessPDF : InProcessPDFExecutor, IProcess
    {
        public ProcessPDF()
            : base(new PDFFormFieldTaskOptions())
        {
        }

        #region IProcess Members
        public void Execute(string optionsBinaryFile)
        {
            XmlReaderSettings xmlSettings = new XmlReaderSettings();
            xmlSettings.IgnoreWhitespace = true;
            xmlSettings.IgnoreComments = true;
            xmlSettings.CheckCharacters = false;

            bool hasOptions = false;
            using (XmlReader optionsReader = XmlReader.Create(optionsBinaryFile, xmlSettings))
            {
                if (optionsReader.ReadToFollowing("PDFTaskOptions"))
                {

                    this.Options.ReadXml(optionsReader, CommonConstants.WorkflowFileVersion, null);
                    hasOptions = true;
                }
            }

            // ReadToFollowing leaves the first reader at the end of the file when the element is
            // missing, so a new reader searches from the start for the metadata element.
            if (!hasOptions)
            {
                using (XmlReader optionsReader = XmlReader.Create(optionsBinaryFile, xmlSettings))
                {
                    if (optionsReader.ReadToFollowing("PDFMetadataTaskOptions"))
                    {
                        this.MetadataTaskOptions = new PDFMetadataTaskOptions();

                        this.MetadataTaskOptions.ReadXml(optionsReader, CommonConstants.WorkflowFileVersion, null);
                        // Clearing the form-field options leaves MetadataTaskOptions as the only
                        // options set.
                        this.Options = null;
                        hasOptions = true;
                    }
                }
            }

            // If neither element is found, this runs with the default PDFFormFieldTaskOptions made
            // in the constructor.
            this.Execute();
        }
        #endregion
    }
}
