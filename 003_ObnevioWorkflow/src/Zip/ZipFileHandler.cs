/*
 * Zips the files of an input folder into one archive named by the options, which come from the
 * ZipFilesTaskOptions element of an XML file. In volume mode, each .wfv file directly in the input
 * folder is packed through a shared ZipFileBuilder and WFVolumeWriter, and the finished archive is
 * then added to that writer. Otherwise, the whole folder tree is added straight to the archive.
 */
using System.IO;
using System.Xml;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.ZipFiles.Runtime;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Zip
{
    public class ZipFileHandler : IProcess
    {
        #region IProcess Members
        public bool ShouldRetry
        {
            get
            {
                // This is always false and the setter discards its value, so a failure here gives
                // exit code -1, never -2.
                return false;
            }
            set
            {
                
            }
        }

        public void Execute(string optionsBinary)
        {
            XmlReaderSettings xmlSettings = new XmlReaderSettings();
            xmlSettings.IgnoreComments = true;
            xmlSettings.IgnoreWhitespace = true;
            xmlSettings.CheckCharacters = false;
            ZipFilesTaskOptions zipOptions = new ZipFilesTaskOptions();
            using (XmlReader optionsReader = XmlReader.Create(optionsBinary, xmlSettings))
            {
                // If the element is missing, the default ZipFilesTaskOptions are used.
                if (optionsReader.ReadToFollowing("ZipFilesTaskOptions"))
                {
                    zipOptions.ReadXml(optionsReader, CommonConstants.WorkflowFileVersion, null);
                }
            }


            if (zipOptions.VolumeZip)
            {
                string fullDirectory = zipOptions.OutputPath;
                // Reports.zip gives Reports, which names the volume and the entry added at the
                // end.
                string fileNameToRemoveExtension = System.IO.Path.GetFileNameWithoutExtension(zipOptions.ZipFileName); // will remove ".zip", if present
                string fullZipFileName = System.IO.Path.Combine(fullDirectory, zipOptions.ZipFileName);

                using (WFVolumeWriter writer = WFVolume.CreateWriter(fileNameToRemoveExtension, zipOptions.OutputPath, WFVolumePathType.Windows))
                {
                    using (ZipFileBuilder builder = new ZipFileBuilder(fullZipFileName))
                    {
                        DirectoryInfo di = new DirectoryInfo(zipOptions.InputPath);
                        foreach (FileInfo fi in di.GetFiles("*.wfv"))
                        {
                            using (ZipVolumeFiles file = new ZipVolumeFiles(fi.FullName))
                            {
                                file.ZipFiles(builder, writer);
                            }
                        };
                    }

                    // Placed after the builder's using block, whose Dispose deletes the archive if
                    // the builder created it but added no file.
                    writer.AddFile(null, fullZipFileName, WFVolumePathType.Windows, string.Empty, fileNameToRemoveExtension, System.IO.Path.GetExtension(zipOptions.ZipFileName));
                    
                }
            }
            else
            {
                string zipFullPath = System.IO.Path.Combine(zipOptions.OutputPath, zipOptions.ZipFileName);
                using (ZipFileBuilder zipBuilder = new ZipFileBuilder(zipFullPath))
                {
                    DirectoryInfo inputDir = new DirectoryInfo(zipOptions.InputPath);
                    // Failures are stored in the builder's Error and the call returns false rather
                    // than throwing, so Execute still returns normally.
                    zipBuilder.AddAllItemsUnderDirectory(inputDir);
                }                
            }
        }
        #endregion
    }
}
