/*
 * Uploads a local file as the electronic document of a repository document entry. OnExecute loads
 * the entry by id and warns and stops if it is not a document. It then read-locks the document,
 * applies the IfEdocExists rule when an electronic file is already present, picks the extension
 * and MIME type, and calls StreamToServer to copy the bytes before Update. The two upload branches
 * differ only in opening the path with FileInfo or WFFileInfo, and the lock is released in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime.Forms;


namespace Obnevio.Workflow.Activities.ImportEDoc.Runtime
{
    /// <summary>
    /// Provides the Task Module Implementation of the importEdoc activity.
    /// </summary>
    public sealed class ImportEdocTaskModule : ObnevioTaskModuleImpl<ImportEdocTaskOptions>
    {
        /// <summary>
        /// The results list is not used; outcomes are reported only through Warnings, and each
        /// early return leaves the document's electronic file unchanged.
        /// </summary>
        protected override void OnExecute(List<object> results)
        {
            WorkflowFileData electronicDocument = this.Options.ElectronicDocument;
            // This is null when the file data is not a FileBookmark; extension and MIME type then
            // come from the path alone.
            FileBookmark fileBookmark = electronicDocument as FileBookmark;
            // The Stream flag only selects how the file at WorkflowPath is opened below; the rest
            // of both branches is the same.
            bool useStreams = electronicDocument.HasFlag(WorkflowFileFlags.Stream);

            using (ILFEntry entry = this.GetEntryById(this.Options.Entry.Id, true))
            {
                if (entry.EntryType != LFEntryType.Document)
                {
                    this.Warnings.Add(string.Format(Obnevio.Workflow.WorkflowErrors.EntryTypeNotSupported, AttributeHelper.GetEnumDisplayName(LFEntryType.Folder), "Attach Electronic Document"));
                    return;
                }

                ILFDocument lfDocument = (ILFDocument)entry;
                // Lock the document so nothing else has it checked out while we're uploading
                lfDocument.LockObject(LFLockType.Read);
                try
                {
                    using (LFElectFile electronicFile = lfDocument.ElectFile)
                    {
                        // Conflict handling applies only when an electronic file already exists;
                        // for an empty one the upload goes ahead whatever IfEdocExists says.
                        if (!electronicFile.IsEmpty)
                        {
                            // OverrideAndWarn warns and then overwrites, DoNotOverride warns and
                            // returns, and any other value overwrites without a warning.
                            if (this.Options.AdditionalOptions.IfEdocExists == ImportEdocConflictResolution.OverrideAndWarn
                                || this.Options.AdditionalOptions.IfEdocExists == ImportEdocConflictResolution.DoNotOverride)
                            {
                                this.Warnings.Add(string.Format(ActivityWarnings.ImportEdoc_EdocAlreadyExists, lfDocument.DisplayName));
                            }

                            if (this.Options.AdditionalOptions.IfEdocExists == ImportEdocConflictResolution.DoNotOverride)
                            {
                                return;
                            }
                        }

                        if (useStreams)
                        {
                            FileInfo localFile = new FileInfo(electronicDocument.WorkflowPath);
                            string extension = localFile.Extension;
                            string mimeType = MIMEUtility.GetMimeType(localFile.Extension);
                            // Bookmark values replace the path-derived ones, but a MIME type of
                            // application/octet-stream is ignored. For example, report.pdf with a
                            // bookmark type of application/octet-stream keeps the type looked up
                            // for ".pdf".
                            if (fileBookmark != null)
                            {
                                if (!string.IsNullOrEmpty(fileBookmark.Extension))
                                {
                                    extension = fileBookmark.Extension;
                                }
                                if (!string.IsNullOrEmpty(fileBookmark.MimeType) 
                                    && !string.Equals(fileBookmark.MimeType, "application/octet-stream", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    mimeType = fileBookmark.MimeType;
                                }
                            }

                            using (Stream stream = localFile.OpenRead())
                            {
                                // The bytes are written first; Extension and Mimetype are set
                                // afterwards and saved together by Update.
                                StreamToServer(electronicFile, localFile.Length, stream);
                                electronicFile.Extension = extension;
                                electronicFile.Mimetype = mimeType;
                                // This will /set/ the version's extension, not simply append
                                electronicFile.Update();
                            }
                        }
                        else
                        {
                            WFFileInfo localFile = new WFFileInfo(electronicDocument.WorkflowPath);
                            string extension = localFile.Extension;
                            string mimeType = MIMEUtility.GetMimeType(localFile.Extension);
                            if (fileBookmark != null)
                            {
                                if (!string.IsNullOrEmpty(fileBookmark.Extension))
                                {
                                    extension = fileBookmark.Extension;
                                }
                                if (!string.IsNullOrEmpty(fileBookmark.MimeType)
                                    && !string.Equals(fileBookmark.MimeType, "application/octet-stream", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    mimeType = fileBookmark.MimeType;
                                }
                            }

                            using (Stream stream = localFile.OpenRead())
                            {
                                StreamToServer(electronicFile, localFile.Length, stream);
                                electronicFile.Extension = extension;
                                electronicFile.Mimetype = mimeType;
                                // This will /set/ the version's extension, not simply append
                                electronicFile.Update();
                            }
                        }
                    }
                }
                finally
                {
                    // This runs on every exit from the try, including the DoNotOverride return and
                    // any exception during upload, so the read lock is always released.
                    lfDocument.UnlockObject();
                }
            }
        }

        /// <summary>
        /// Copies the source stream into the electronic file's write stream, which is opened with
        /// the known total length before any data is written.
        /// </summary>
        private static void StreamToServer(LFElectFile electronicFile, long fileLength, Stream stream)
        {
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            // lfElectFileWriteStream is a stream object that can be written to directly
            using (LFElectFileWriteStream electWriteStream = electronicFile.WriteStream)
            {
                electWriteStream.Open(fileLength);

                // The loop ends when Read returns 0; an empty source opens the write stream with
                // length 0 and writes nothing.
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Write takes a whole array with no count, so a full buffer is passed
                    // directly.
                    if (bytesRead == buffer.Length)
                    {
                        electWriteStream.Write(buffer);
                    }
                    else
                    {
                        // A short read is copied into an array of exactly that size. For example,
                        // a 10000-byte file gives writes of 4096, 4096 and then a new 1808-byte
                        // array.
                        byte[] chunk = new byte[bytesRead];
                        Array.Copy(buffer, chunk, bytesRead);
                        electWriteStream.Write(chunk);
                    }
                }
            }
        }
    }
}
