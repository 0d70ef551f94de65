/*
 * Turns WorkflowFileData values into FileBookmark objects and opens them as streams or FileInfo
 * objects, choosing the source from the value's flags. Attachment ids need an
 * ActivityExecutionContext and are resolved through GetAttachmentPath to a "$:\" workflow path.
 * Windows paths go to System.IO directly, and other paths go through the WFFile and WFFileInfo
 * wrappers. The context-free overloads throw for attachment ids, while the context overloads
 * handle them and otherwise defer to the context-free ones. The token helpers resolve text through
 * an ITokenService and pick file values out of the raw result.
 */
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.ComponentModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;

    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Activities;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.ComponentModel.IO;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.Runtime.Forms;

    public static class WorkflowFileDataExtensions
    {
        // we can not create a convert method from WorkflowFileData to FileBookmark
        // because the method requires opening the file (to obtain size, extension etc) and that requires doing a cached
        // resolution of the $ prefix which can only be done with the execution context
        public static FileBookmark ConvertToBookmark(this WorkflowFileData fileData, ActivityExecutionContext executionContext)
        {
            // the implicit conversion when fileData is already a FileBookmark would bypass the verification done in its constructor
            // so we will copy and return it 
            if (fileData is FileBookmark)
            {
                return ((FileBookmark)fileData).Clone();
            }

            FileInfo wfFileInfo;
            // Only attachment ids need the context; every other value goes through the
            // context-free overload, which would throw for an attachment id.
            if (fileData.HasFlag(WorkflowFileFlags.IsAttachmentId))
            {
                wfFileInfo = OpenFileInfo(fileData, executionContext);
            }
            else
            {
                wfFileInfo = OpenFileInfo(fileData);
            }

            // Name, extension and length come from the opened file, while WorkflowPath and Flags
            // are copied unchanged, so an attachment bookmark still carries the internal id as its
            // path.
            var returnBookmark = new FileBookmark
                {
                    WorkflowPath = fileData.WorkflowPath,
                    Flags = fileData.Flags,
                    FileName = wfFileInfo.Name,
                    Extension = wfFileInfo.Extension,
                    FileLength = wfFileInfo.Length,
                };

            // The MIME type is looked up from the extension. The source fields record the current
            // workflow instance id, the path, the file name and the name of the root activity
            // above the executing activity.
            returnBookmark.MimeType = MIMEUtility.GetMimeType(returnBookmark.Extension);
            returnBookmark.SourceId = WorkflowEnvironment.WorkflowInstanceId.ToString();
            returnBookmark.SourceType = "File";
            returnBookmark.SourcePath = fileData.WorkflowPath;
            returnBookmark.SourceName = wfFileInfo.Name;
            Activity rootActivity = ActivityUtils.GetRootActivity(executionContext.Activity);
            returnBookmark.SourceParent = rootActivity.Name;
            return returnBookmark;
        }

        public static FileBookmarkCollection ConvertToBookmarks(this IEnumerable<WorkflowFileData> fileData, ActivityExecutionContext executionContext)
        {
            // A null sequence gives an empty collection rather than null; items are converted in
            // order, and the first conversion that throws stops the whole call.
            FileBookmarkCollection returnCollection = new FileBookmarkCollection();
            if (fileData != null)
            {
                foreach (WorkflowFileData wf in fileData)
                {
                    returnCollection.Add(wf.ConvertToBookmark(executionContext));
                }
            }
            return returnCollection;
        }

        public static bool IsFileToken(
            ActivityExecutionContext context,
            ITokenService tokenService,
            string text,
            out WorkflowFileData fileData)
        {
            fileData = null;
            // Tokens resolve to their raw value; only a single WorkflowFileData counts, so a
            // collection of files returns false and leaves fileData null.
            var results = tokenService.ResolveTokens(context.Activity, text, ResolveTokenMethod.RawValue, false);
            if (results.ResultValue is WorkflowFileData)
            {
                fileData = (WorkflowFileData)results.ResultValue;
                return true;
            }
            return false;
        }

        public static bool RetrieveFilesFromToken(
            ActivityExecutionContext context,
            ITokenService tokenService,
            string text,
            IList<WorkflowFileData> files)
        {
            // Found files are appended to the caller's list, which is not cleared first. The
            // result shapes are tested in this order and the first match wins: one file, a
            // sequence of files, a FileBookmarkCollection, then a sequence of such collections,
            // which is flattened. Any other result adds nothing and returns false.
            var results = tokenService.ResolveTokens(context.Activity, text, ResolveTokenMethod.RawValue, false);
            if (results.ResultValue is WorkflowFileData)
            {
                WorkflowFileData wfData = (WorkflowFileData)results.ResultValue;
                files.Add(wfData);
                return true;
            }
            else if (results.ResultValue is IEnumerable<WorkflowFileData>)
            {
                foreach (var wf in (IEnumerable<WorkflowFileData>)results.ResultValue)
                {
                    files.Add(wf);
                }
                return true;
            }
            else if (results.ResultValue is FileBookmarkCollection)
            {
                foreach (FileBookmark fb in (FileBookmarkCollection)results.ResultValue)
                {
                    files.Add(fb);
                }
                return true;
            }
            else if (results.ResultValue is IEnumerable<FileBookmarkCollection>)
            {
                foreach (FileBookmarkCollection fbc in (IEnumerable<FileBookmarkCollection>)results.ResultValue)
                {
                    foreach (FileBookmark fb in fbc)
                    {
                        files.Add(fb);
                    }
                }
                return true;
            }
            return false;
        }

        public static Stream OpenRead(this WorkflowFileData fileData)
        {
            // Attachment ids can only be resolved with a context, so this overload refuses them
            // outright.
            if (fileData.HasFlag(WorkflowFileFlags.IsAttachmentId))
            {
                throw WER.NewNotSupportedException("The file can not be opened because it is an internal attachment id. Use the overload that takes an ActivityExecutionContext.");
            }

            if (fileData.HasFlag(WorkflowFileFlags.IsWindowsPath))
            {
                return File.OpenRead(fileData.WorkflowPath);
            }
            else
            {
                return WFFile.OpenRead(fileData.WorkflowPath);
            }
        }

        public static FileInfo OpenFileInfo(this WorkflowFileData fileData)
        {
            if (fileData.HasFlag(WorkflowFileFlags.IsAttachmentId))
            {
                throw WER.NewNotSupportedException("The file can not be opened because it is an internal attachment id. Use the overload that takes an ActivityExecutionContext.");
            }

            if (fileData.HasFlag(WorkflowFileFlags.IsWindowsPath))
            {
                return new FileInfo(fileData.WorkflowPath);
            }
            else
            {
                // the workflow runtime wrapper classes do not support open so we convert to a windows file path
                // by default the file name is used so the returned FileInfo will work as expected.
                using (WindowsFileRef fileInfo = new WFFileInfo(fileData.WorkflowPath).GetWindowsFileReference())
                {
                    // The FileInfo is built from WindowsPath while the reference is still held,
                    // before the using block disposes it.
                    return new FileInfo(fileInfo.WindowsPath);
                }
            }
        }

        public static Stream OpenRead(this WorkflowFileData fileData, ActivityExecutionContext context)
        {
            if (fileData.HasFlag(WorkflowFileFlags.IsAttachmentId))
            {
                // The internal id becomes a "$:\" workflow path, which is read through WFFile.
                string fileName = GetAttachmentPath(context, fileData.WorkflowPath);
                return WFFile.OpenRead(fileName);
            }
            else
            {
                // Not an attachment, so the context-free overload never reaches its attachment-id
                // exception.
                return fileData.OpenRead();
            }
        }

        public static FileInfo OpenFileInfo(this WorkflowFileData fileData, ActivityExecutionContext context)
        {
            if (fileData.HasFlag(WorkflowFileFlags.IsAttachmentId))
            {
                // When the attachment collection or the options are missing, GetAttachmentPath
                // returns an empty string, and that empty name is what gets opened below.
                string fileName = GetAttachmentPath(context, fileData.WorkflowPath);
                
                // the workflow runtime wrapper classes do not support open so we convert to a windows file path
                // by default the file name is used so the returned FileInfo will work as expected.
                using (WindowsFileRef fileInfo = new WFFileInfo(fileName).GetWindowsFileReference())
                {
                    return new FileInfo(fileInfo.WindowsPath);
                }
            }
            else
            {
                return OpenFileInfo(fileData);
            }
        }

        public static string GetAttachmentPath(ActivityExecutionContext context, string internalId)
        {
            // Attachments are kept in an attached property on the context; with no collection the
            // method returns an empty string instead of throwing.
            WorkflowAttachmentFileCollection attachments = (WorkflowAttachmentFileCollection) ActivityUtils.GetAttachedPropertyContainer(context, WorkflowAttachmentFileCollection.AttachmentCollectionProperty);
            if (attachments != null)
            {
                WorkflowAttachmentFile wfFile = attachments.GetProperty(internalId);
                if (wfFile == null)
                {
                    // An id that is missing from an existing collection throws.
                    throw WER.NewInvalidOperationException(654, internalId);
                }
                else
                {
                    string xml;
                    // Missing options also yield an empty string, but only after the id has been
                    // found.
                    OptionsSystem options = ServerApplication.GetOptions();
                    if (options != null)
                    {
                        // The attachment's XML is first looked up by file name; only when that is
                        // blank is the external object fetched by the file's Id, and a missing
                        // object or blank value throws.
                        xml = options.GetExternalObjectXml(wfFile.Name, WorkflowExternalObjectType.Attachment, true);
                        if (String.IsNullOrWhiteSpace(xml))
                        {
                            ExternalObjectData externalData = options.GetExternalObject(wfFile.Id, true, true);
                            if (externalData == null)
                            {
                                throw WER.NewInvalidOperationException(654, wfFile.Name);
                            }
                            else
                            {
                                xml = externalData.Value;
                                if (String.IsNullOrWhiteSpace(xml))
                                {
                                    throw WER.NewInvalidOperationException(654, wfFile.Name);
                                }
                                else
                                {
                                    // This branch records a tracking entry built from an exception
                                    // object and then continues with the fetched XML; nothing is
                                    // thrown here.
                                    context.TrackData("{21}", WER.NewInvalidOperationException(655, externalData.Name, wfFile.Name));
                                }
                            }

                        }
                    }
                    else
                    {
                        return string.Empty;
                    }

                    var optionItems = new AttachmentOptionSerializer();
                    // The XML is read as a FileAttachment entry and its Path is put under the $
                    // root: for Path "docs\a.pdf" the result is "$:\docs\a.pdf".
                    optionItems.LoadXml(xml, "FileAttachment");
                    
                    return string.Format("{0}:\\{1}", "$", optionItems.Path);
                }
            }
            return string.Empty;
        }

        public static string GetAttachmentName(ActivityExecutionContext context, string internalId)
        {
            // Same lookup as GetAttachmentPath, but returns the stored name without reading
            // options: an empty string when there is no collection, an exception when the id is
            // unknown.
            var attachments = (WorkflowAttachmentFileCollection)ActivityUtils.GetAttachedPropertyContainer(context, WorkflowAttachmentFileCollection.AttachmentCollectionProperty);
            if (attachments != null)
            {
                var wfFile = attachments.GetProperty(internalId);
                if (wfFile == null)
                {
                    throw WER.NewInvalidOperationException(654, internalId);
                }
                else
                {
                    return wfFile.Name;
                }
            }
            return string.Empty;
        }
    }
}
