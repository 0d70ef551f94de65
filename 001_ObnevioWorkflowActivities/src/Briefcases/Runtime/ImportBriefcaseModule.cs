/*
 * Imports a briefcase file into a repository folder and reports the result as an
 * ImportBriefcaseTaskResult. OnExecute resolves the file path, finds or creates the destination
 * folder and picks the volume. It then runs a request loop: the importer hands out a request, the
 * code answers it from the open file stream, by waiting, by setting a password or by stopping, and
 * each answer returns the next request. After the loop, the importer's counts and the destination
 * folder details are copied into the result.
 */
using System;
using System.Diagnostics;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using System.Collections.Generic;
using System.IO;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime
{

    public class ImportBriefcaseModule:ObnevioTaskModuleImpl<ImportBriefcaseTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            var importFile = this.Options.ImportPath;
            String importPath = importFile.WorkflowPath;
            // A path without the WindowsFile flag is mapped through WFFileInfo to a Windows path
            // before the stream is opened.
            if (!importFile.HasFlag(WorkflowFileFlags.WindowsFile))
            {
                WFFileInfo filePath = new WFFileInfo(importPath);
                using (WindowsFileRef windowsFile = filePath.GetWindowsFileReference())
                {
                    importPath = windowsFile.WindowsPath;
                }
            }
            LFDatabase repository = this.Connection.Repository;
            bool wasNewlyCreated;

            // FindOrCreate reports through wasNewlyCreated whether the folder had to be created,
            // and it adds any warnings to this.Warnings.
            using (ILFFolder destinationFolder = this.Options.DestinationPath.FindOrCreate(repository, true, this.Warnings, out wasNewlyCreated))
            {
                LFVolume destinationVolume;
                // With UseParentVolume the destination folder's default volume is used, and a
                // folder without one ends the task with an exception; otherwise the volume is
                // looked up by its configured name.
                if (this.Options.DestinationVolume.LookupType == VolumeLookupType.UseParentVolume)
                {
                    destinationVolume = destinationFolder.DefaultVolume;
                    if (destinationVolume == null)
                    {
                        throw WER.NewInvalidOperationException(WER.ParentFolderHasNoDefaultVolume, destinationFolder.FullPath);
                    }
                }
                else
                {
                    destinationVolume = repository.GetVolumeByName(this.Options.DestinationVolume.SearchValue);
                }

                var result = new ImportBriefcaseTaskResult();
                using (FileStream inStream = new FileStream(importPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                {
                    using (LFBriefcaseImporter importer = destinationFolder.ImportBriefcase(destinationVolume))
                    {
                        importer.FolderConflictOption = LFFolderConflictAction.Merge; // folder conflicts utilize existing folders
                        importer.DocumentConflictOption = LFDocumentConflictAction.Append; // document conflicts always create new versions
                        LFBriefcaseRequest request = importer.Start();

                        // prevRequest trails request by one step, so each request object is
                        // disposed after answering it has produced the next one.
                        LFBriefcaseRequest prevRequest = request; // to dispose previous request and request

                        // The loop runs until request becomes null (DONE, an unknown request type,
                        // or a password request with no cipher) or until a break on cancellation.
                        while (request != null)
                        {
                            // Cancellation is checked once per request, before that request is
                            // handled, and it also cancels the importer.
                            if (this.Cancelled)
                            {
                                importer.Cancel();
                                break;
                            }

                            switch (request.Type)
                            {
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_READ:
                                    // Reads up to DataAmount bytes; if fewer come back (for
                                    // example 4096 requested with 1000 left), the array is cut to
                                    // 1000 so that WriteData receives only the bytes actually
                                    // read.
                                    byte[] data = new byte[request.DataAmount];
                                    long amountRead = inStream.Read(data, 0, data.Length);
                                    if (amountRead != request.DataAmount)
                                    {
                                        Array.Resize(ref data, (int)amountRead);
                                    }
                                    request = importer.WriteData(data);
                                    break;
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_SEEK:
                                    // Each LFSeekOrigin is mapped to the matching SeekOrigin;
                                    // FinishedSeek is called afterwards in every case, even for an
                                    // origin not listed here.
                                    switch (request.SeekOrigin)
                                    {
                                        case LFSeekOrigin.LF_SEEK_ORIGIN_CUR:
                                            inStream.Seek(request.SeekOffset, SeekOrigin.Current);
                                            break;
                                        case LFSeekOrigin.LF_SEEK_ORIGIN_END:
                                            inStream.Seek(request.SeekOffset, SeekOrigin.End);
                                            break;
                                        case LFSeekOrigin.LF_SEEK_ORIGIN_SET:
                                            inStream.Seek(request.SeekOffset, SeekOrigin.Begin);
                                            break;
                                    }
                                    request = importer.FinishedSeek();
                                    break;
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_TELL:
                                    // Answers a position query with the stream's current offset.
                                    request = importer.TellLocation(inStream.Position);
                                    break;
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_MATCH_TEMPLATE:
                                    request = importer.SetMatchTemplates();
                                    break;
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_WAIT:
                                    Debug.Assert(request.TimeToWaitInMs >= 0);
                                    // Blocks this thread for the requested time, then tells the
                                    // importer the wait is over.
                                    System.Threading.Thread.Sleep((Int32)request.TimeToWaitInMs);
                                    request = importer.FinishedWait();
                                    break;
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_DONE:
                                    // Done. There are no more requests.
                                    request = null;
                                    break;
                                case LFBriefcaseRequestType.LF_BRIEFCASE_REQUEST_TYPE_SET_PASSWORD:
                                    // Set password. For encrypted briefcases. 
                                    // password required, cancel if no password entered

                                    if (!string.IsNullOrEmpty(this.Options.BriefcaseCipher))
                                    {
                                        SecureString cipher = new SecureString(this.Options.BriefcaseCipher, true);
                                        importer.SetPassword(cipher.Decrypt());
                                        request = importer.FinishedPassword();
                                    }
                                    else
                                    {
                                        importer.Cancel();
                                        request = null;
                                    }
                                    break;
                                default:
                                    request = null;
                                    break;
                            } // switch request type
                            // Disposes the request that was just answered and moves prevRequest on
                            // to the new one; once that is null, the loop condition ends the loop.
                            if (prevRequest != null)
                            {
                                prevRequest.Dispose();
                                prevRequest = request;
                            }
                        }
                        // These are read after the loop in every case, including after
                        // cancellation, so the result reports whatever the importer has gathered
                        // so far.
                        result.WarningCount = importer.WarningCount;
                        result.LogFileName = importer.LogFileName;
                    } // end LFBriefcaseImporter importer
                } // end FileStream inStream
                // The folder details come from the destination folder and the connection, and they
                // are written into the ParentFolder that the result's constructor created.
                result.CreatedNewFolder = wasNewlyCreated;
                result.ParentFolder.Id = destinationFolder.ID;
                result.ParentFolder.FullPath = destinationFolder.FullPath;
                result.ParentFolder.EntryGuid = destinationFolder.EntryGUID;
                result.ParentFolder.Repository = this.Connection.DatabaseName;
                result.ParentFolder.Server = this.Connection.ServerName;
                results.Add(result);
            } // end ILFFolder destinationFolder
        }
    }
}
