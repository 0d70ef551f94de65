/*
 * Downloads an entry's electronic document: OnExecute looks up the entry by id and, for a document
 * with a non-empty electronic file, exports that file into the options' FileDirectory under a new
 * GUID name with the file's extension. A missing electronic file, a non-document entry and
 * exceptions raised inside the try block become warnings rather than failures. A
 * DownloadEDocTaskResult is added to results even when nothing was exported, carrying a
 * placeholder bookmark in that case.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using System.IO;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DownloadEDoc
{
    /// <summary>
    /// Defines <see cref="DownloadEDocTaskOptions"/> task module.
    /// </summary>
    public class DonwloadEDocTaskModule : ObnevioTaskModuleImpl<DownloadEDocTaskOptions>
    {
        /// <summary> Main task body</summary>
        protected override void OnExecute(List<object> results)
        {
            DownloadEDocTaskResult result = new DownloadEDocTaskResult();
            // EdocFound turns true only after Export returns, so a failed export leaves it false.
            result.EdocFound = false;

            try
            {
                //get the entry
                using (ILFEntry entry = GetEntryById(Options.Entry.Id, false))
                {
                    if (entry is ILFDocument)
                    {
                        ILFDocument doc = entry as ILFDocument;

                        // check if document have an electronic file.
                        if (doc.ElectFile != null && !doc.ElectFile.IsEmpty)
                        {
                            //generate file path
                            string filePath = Path.Combine(Options.FileDirectory, Guid.NewGuid().ToString());
                            // The GUID name has no extension, so this appends one; for example,
                            // directory C:\wf and extension pdf give C:\wf\<guid>.pdf.
                            filePath = Path.ChangeExtension(filePath, doc.ElectFile.Extension);

                            // Generate ResultFile from path, extension and mimetype.
                            result.FileBookmark = CreateResultFileBookmark(filePath, doc.ElectFile.Extension, doc.ElectFile.Mimetype);
                            // The file reference is disposed once the export finishes.
                            using (WindowsFileRef fileRef = new WFFileInfo(result.FileBookmark.WorkflowPath).GetWindowsFileReference())
                            {
                                doc.ElectFile.ReadStream.Export(fileRef.WindowsPath);
                                result.EdocFound = true;
                            }
                        }
                        else
                        {
                            AddWarning(WER.NewException(WFErr.EntryHasNoEDoc, doc.DisplayName));
                        }
                    }
                    else
                    {
                        AddWarning(WER.NewException(WFErr.SourceEntryIsNotDocument, entry.DisplayName));
                    }
                }
            }
            catch (Exception ex)
            {
                // FileBookmark is set before Export runs, so an export failure keeps the real
                // bookmark with EdocFound false, and the placeholder below is not used.
                AddWarning(ex);
            }

            //add in the result
            if (result.FileBookmark == null || result.FileBookmark.WorkflowPath == null)
            {
                // Make a dummy file bookmark and dummy file to enable the below workflow to continue.
                result.FileBookmark = new FileBookmark();
                // Only the path is set here; this method creates no file at that path.
                result.FileBookmark.WorkflowPath = Path.Combine(Options.FileDirectory, string.Format("{0}.txt", Guid.NewGuid().ToString()));
            }
            results.Add(result);
        }

        private FileBookmark CreateResultFileBookmark(string filePath, string extension, string mimetype)
        {
            FileBookmark resultFile = new FileBookmark();
            resultFile.Extension = extension;
            resultFile.MimeType = mimetype;
            // FileName keeps just the GUID part; for example, C:\wf\<guid>.pdf gives <guid>.
            resultFile.FileName = Path.GetFileNameWithoutExtension(filePath);
            resultFile.WorkflowPath = filePath;
            return resultFile;
        }
    }
}
