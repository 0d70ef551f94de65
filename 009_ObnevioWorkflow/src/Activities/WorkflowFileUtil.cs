/*
 * Rewrites workflow file references in place and fetches stored object XML. ProcessFileData either
 * replaces an attachment id with the attachment's stored path from GetAttachmentPath or expands
 * tokens in the path. It then optionally converts the path to a Windows path or a full workflow
 * path, updating the flags to match. RetrieveExternalObjectXml looks an object up by id first,
 * then by name.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    public static class WorkflowFileUtil
    {
        public static void ProcessFileData(ActivityExecutionContext executionContext, WorkflowFileData fileData, Boolean transformToWindowsPath = false, ITokenService tokenService = null)
        {
            Boolean expandString = true;
            // An attachment path skips token expansion. Flags is replaced outright, which clears
            // any FullPath or WindowsPath flag, so afterwards only the Windows conversion can
            // still apply.
            if (fileData.HasFlag(WorkflowFileFlags.AttachedFile))
            {
                String path = GetAttachmentPath(executionContext, fileData.WorkflowPath);
                fileData.WorkflowPath = path;
                fileData.Flags = WorkflowFileFlags.ResolvedPath;
                expandString = false;
            }
            if (expandString)
            {
                // The token service is fetched from the context only when the caller passed none.
                if (tokenService == null)
                {
                    tokenService = ActivityUtils.GetTokenService(executionContext);
                }
                fileData.WorkflowPath = tokenService.ResolveTokens(executionContext.Activity, fileData.WorkflowPath);
            }

            // Windows conversion takes precedence and clears FullPath. Data already flagged
            // WindowsPath is not converted again, but it can still take the full-path branch.
            if (transformToWindowsPath && !fileData.HasFlag(WorkflowFileFlags.WindowsPath))
            {
                using (WindowsFileRef windowsRef = (new WFFileInfo(fileData.WorkflowPath)).GetWindowsFileReference())
                {
                    fileData.WorkflowPath = windowsRef.WindowsPath;
                    fileData.SetFlag(WorkflowFileFlags.FullPath, false);
                    fileData.SetFlag(WorkflowFileFlags.WindowsPath, true);
                }
            }
            else if (fileData.HasFlag(WorkflowFileFlags.FullPath))
            {
                WFFileInfo fileInfo = new WFFileInfo(fileData.WorkflowPath, executionContext.Activity);
                fileData.WorkflowPath = fileInfo.FullPath;
                fileData.SetFlag(WorkflowFileFlags.FullPath, false);
            }
        }
        public static String GetAttachmentPath(ActivityExecutionContext executionContext, string attachmentInternalId)
        {
            WorkflowAttachmentFileCollection attachmentCollection = (WorkflowAttachmentFileCollection)ActivityUtils.GetAttachedPropertyContainer(executionContext, WorkflowAttachmentFileCollection.AttachmentCollectionProperty);
            if (attachmentCollection != null)
            {
                // An unknown id makes attachment null, which falls through to the not found path.
                WorkflowAttachmentFile attachment = attachmentCollection.GetProperty(attachmentInternalId);
                OptionsSystem opts = ServerApplication.GetOptions();
                if (opts != null && attachment != null)
                {
                    string optionsString = opts.GetExternalObjectXml(attachment.Name, WorkflowExternalObjectType.Attachment, true);
                    AttachmentOptionSerializer deserializer = new AttachmentOptionSerializer();
                    deserializer.LoadXml(optionsString, "FileAttachment", null, null, false);
                    // The stored path gets a "$:\" prefix, e.g. a path of Docs\a.pdf becomes
                    // $:\Docs\a.pdf.
                    return string.Format("{0}:\\{1}", "$", deserializer.Path);
                }
            }
            // attachment not found
            return string.Empty;

        }
    }

    public static class WorkflowObjectsUtil
    {
        public static string RetrieveExternalObjectXml(WorkflowExternalObjectType workflowObject, int objectId, string objectName)
        {
            OptionsSystem opts = ServerApplication.GetOptions();
            ExternalObjectData data = null;
            // An id of zero or less skips the id lookup. If there is no id or the id lookup finds
            // nothing, a non-empty name is tried next, and null is returned when neither finds
            // data.
            if (objectId > 0)
            {
                data = opts.GetExternalObject(objectId, true, false);
            }
            if (data == null && !String.IsNullOrEmpty(objectName))
            {
                data = opts.GetExternalObject(objectName, workflowObject, true);
            }
            if (data != null)
                return data.Value;
            return null;
        }
    }
}
