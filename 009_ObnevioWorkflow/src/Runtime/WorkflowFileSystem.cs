/*
 * Manages the server's virtual file system: a root directory per workflow, directories per
 * instance, and a versioned attachment store under the global attachments root. Runtime events
 * only mark directories for deletion. The actual removal happens when the subsystem's Dispose runs
 * at a moderate collection level and walks the tree from the root, deleting marked directories
 * whole and marked files one at a time. Each attachment is registered as an external object whose
 * XML records size, checksum, version and a path derived from the attachment id, and the file is
 * then moved to that path.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime.Systems;
using System;
using System.ComponentModel;
using System.Workflow.Runtime;
using System.IO;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// File system related actions.
    /// </summary>
    [DisplayName("Activity file manager")]
    public class WorkflowFileSystem : WorkflowSubsystem, ISubsystemDisposable
    {
        /// <summary>
        /// Drive-style roots: attachment paths are built as "$:\" plus a relative path, as in
        /// AddAttachment and GetAttachmentFiles.
        /// </summary>
        public const string GlobalAttachmentsDirectory = "$";
        public const string UploadAttachmentDirectory = "$~";

        #region Subsystem Lifecycle

        /// <summary>
        /// Hook up the directory event handling.
        /// </summary>
        /// <param name="workflowRuntime">Workflow that was added.</param>
        public override void WorkflowRuntimeAdded(WorkflowRuntime workflowRuntime)
        {
            // All three end events share one handler, since the terminated and completed argument
            // types derive from WorkflowEventArgs.
            workflowRuntime.WorkflowTerminated += new EventHandler<System.Workflow.Runtime.WorkflowTerminatedEventArgs>(HandleWorkflowInstanceEnded);
            workflowRuntime.WorkflowAborted += new EventHandler<WorkflowEventArgs>(HandleWorkflowInstanceEnded);
            workflowRuntime.WorkflowCompleted += new EventHandler<WorkflowCompletedEventArgs>(HandleWorkflowInstanceEnded);
            // Creates the "file system" for this workflow id.  

            try 
            {
                // The workflow root is "<id>:\"; the display-name text file is written only when
                // the directory is first created, and any failure here is swallowed, so adding the
                // runtime does not fail on it.
                WFDirectoryInfo workflowDirectoryInfo = new WFDirectoryInfo(string.Format(@"{0}:\", workflowRuntime.GetWorkflowId()));
                if (!workflowDirectoryInfo.Exists)
                {
                    workflowDirectoryInfo.Create();
                    WFFile.WriteAllText(workflowDirectoryInfo.FullName + @"~.txt", workflowRuntime.GetDisplayName());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unhook event handling for the files.
        /// </summary>
        /// <param name="workflowRuntime"></param>
        public override void WorkflowRuntimeDeleted(WorkflowRuntime workflowRuntime)
        {
            // Removing new delegate instances works because delegates compare equal by target and
            // method.
            workflowRuntime.WorkflowTerminated -= new EventHandler<WorkflowTerminatedEventArgs>(HandleWorkflowInstanceEnded);
            workflowRuntime.WorkflowAborted -= new EventHandler<WorkflowEventArgs>(HandleWorkflowInstanceEnded);
            workflowRuntime.WorkflowCompleted -= new EventHandler<WorkflowCompletedEventArgs>(HandleWorkflowInstanceEnded);
            // Mark the workflow's directory for deletion.
            new WFDirectoryInfo(string.Format(@"{0}:\", workflowRuntime.GetWorkflowId())).MarkForDeletionSafe();
        }

        public void Dispose(SubsystemContextBase context, GCContext collectionContext)
        {
            // File cleanup runs only for collections that include the ModerateCollection level.
            if (collectionContext.HasLevel(GCLevels.ModerateCollection))
            {
                DeleteFiles(context);
            }
        }

        #endregion

        internal string GetAttachmentFullPath(int attachmentId, int version, string extension)
        {
            int id = attachmentId;
            // Splits the id into nested folder numbers; d2 and d3 are not reduced modulo, so each
            // keeps the higher digits too. Example: id 74565 (0x12345), version 1 and extension
            // "txt" give d1 0, d2 1, d3 0x123, fn 0x45 and the path 0000\0001\0123\0045.1.txt.
            int d1 = id / 0x1000000; // 16,777,216
            int d2 = id / 0x10000; // 65,536
            int d3 = id / 0x100; // 256
            int fn = id % 0x100;

            // Adds the dot when it is missing, so "txt" and ".txt" give the same path; extension
            // must not be null.
            if (!extension.StartsWith("."))
                extension = "." + extension;
            return string.Format(@"{0:X4}\{1:X4}\{2:X4}\{3:X4}.{4}{5}", d1, d2, d3, fn, version, extension);
        }

        #region Attachment IO

        internal int AddAttachment(string name, string description, WFFileInfo attachmentFile)
        {
            OptionsSystem options = ServerApplication.GetOptions();
            AttachmentOptionSerializer value = new AttachmentOptionSerializer();
            ExternalObjectData data = new ExternalObjectData();
            data.Name = name;
            data.Description = description;
            data.Type = WorkflowExternalObjectType.Attachment;
            // The external object is created first because its Id determines the file path; if
            // anything in the try block fails, the object is deleted again and the exception
            // rethrown.
            data.Id = options.SetExternalObject(data, false);
            value.Size = attachmentFile.Length;
            value.Path = GetAttachmentFullPath(data.Id, 1, attachmentFile.Extension);
            value.Version = 1;
            value.Checksum = attachmentFile.Checksum;
            value.Extension = attachmentFile.Extension;
            try
            {
                data.Value = value.SaveXml();
                options.SetExternalObjectXml(data.Id, data.Value);
                // The relative path is placed under the global attachments root, and its folder
                // chain is created on demand before the move.
                string attachmentPath = GlobalAttachmentsDirectory + @":\" + value.Path;
                string directory = Path.GetDirectoryName(attachmentPath);
                if (!WFDirectory.Exists(directory))
                    WFDirectory.CreateDirectory(directory);
                attachmentFile.MoveTo(attachmentPath);
            }
            catch
            {
                ServerApplication.GetOptions().DeleteExternalObject(data.Id);
                throw;
            }
            return data.Id;
        }

        internal int UpdateAttachment(int attachmentId, string name, string description, WFFileInfo attachmentFile)
        {
            OptionsSystem options = ServerApplication.GetOptions();
            // Name and description are always overwritten, while the file XML is rebuilt only when
            // a new file is supplied.
            ExternalObjectData data = options.GetExternalObject(attachmentId, true, false);
            data.Name = name;
            data.Description = description;
            AttachmentOptionSerializer value = new AttachmentOptionSerializer();
            if (attachmentFile != null)
            {
                value.LoadXml(data.Value, "FileAttachment");
                value.Size = attachmentFile.Length;
                value.Checksum = attachmentFile.Checksum;
                // Each new file gets the next version number, so version 1 becomes 2 and the file
                // goes to a new path, such as ...\0045.2.pdf, rather than the earlier one.
                int version = value.Version + 1;
                value.Path = GetAttachmentFullPath(data.Id, version, attachmentFile.Extension);
                value.Version = version;
                value.Extension = attachmentFile.Extension;
            }
            if( attachmentFile != null)
                data.Value = value.SaveXml();
            // The second argument is true only when new file XML was built into data.Value.
            options.SetExternalObject(data, attachmentFile != null);
            if (attachmentFile != null)
            {
                string attachmentPath = GlobalAttachmentsDirectory + @":\" + value.Path;
                string directory = Path.GetDirectoryName(attachmentPath);
                if (!WFDirectory.Exists(directory))
                    WFDirectory.CreateDirectory(directory);
                attachmentFile.MoveTo(attachmentPath);
            }
            return attachmentId;
        }

        public static WFFileInfo[] GetAttachmentFiles(int attachmentId)
        {
            int id = attachmentId;
            int d1 = id / 0x1000000; // 16,777,216
            int d2 = id / 0x10000; // 65,536
            int d3 = id / 0x100; // 256
            int fn = id % 0x100;
            // Rebuilds the folder using GetAttachmentFullPath's scheme and matches each file whose
            // name starts with the four-digit hex fn, so every version and extension of the
            // attachment is returned; a missing folder yields an empty array.
            WFDirectoryInfo directory = new WFDirectoryInfo(string.Format(@"$:\{0:X4}\{1:X4}\{2:X4}\", d1, d2, d3));
            if (directory.Exists)
                return directory.GetFiles(string.Format("{0:X4}*", fn), SearchOption.TopDirectoryOnly);
            else
                return new WFFileInfo[0];
        }

        #endregion

        private void HandleWorkflowInstanceEnded(object sender, WorkflowEventArgs e)
        {
            // Marks only the ended instance's directory; its files stay until a later cleanup pass
            // deletes them.
            new WFDirectoryInfo(WFPath.CreateAbsolutePath(((WorkflowRuntime)sender).GetWorkflowId(), e.WorkflowInstance.InstanceId, string.Empty)).MarkForDeletionSafe();
        }

        /// <summary>
        /// Delete files and folders.
        /// </summary>
        private void DeleteFiles(SubsystemContextBase context)
        {
            // Delete files beneath the root.
            WFDirectoryInfo root = new WFDirectoryInfo(string.Empty);
            // The empty path names the file-system root, so the walk covers every workflow's
            // directory.
            context.Status = "Performing Workflow File System Cleanup";
            this.ProcessDirectory(context, root);
        }

        private void ProcessDirectory(SubsystemContextBase context, WFDirectoryInfo directory)
        {
            // If this directory is marked for deletion, get rid of it and its subdirectories.
            if (directory.IsMarkedForDeletion)
            {
                // A marked directory is removed with its whole subtree and is not descended into;
                // the status is set again because FullDelete overwrote it.
                this.FullDelete(context, directory);
                context.Status = "Performing Workflow File System Cleanup";
                return;
            }
            WFFileInfo[] files = directory.GetFiles("*", SearchOption.TopDirectoryOnly, true);
            context.Status = string.Format("Processing directory {0}", directory.FullName);
            // Progress counts the files of the current directory only and is reset for each
            // directory visited.
            context.Progress = 0;
            context.TotalProgress = files.Length;
            foreach( WFFileInfo file in files )
            {
                context.Progress++;
                if (file.IsMarkedForDeletion)
                    DeleteFile(context, file);
            }
            // Process sub directories.
            foreach( WFDirectoryInfo subDir in directory.GetDirectories("*", SearchOption.TopDirectoryOnly, true))
            {
                // Recursion depth follows directory depth.
                this.ProcessDirectory(context, subDir);
            }
        }

        private void FullDelete(SubsystemContextBase context, WFDirectoryInfo directory)
        {
            context.Status = string.Format("Deleting directory {0} and its children.", directory.FullName);
            try
            {
                // Don't allow deletion of system directories.
                if (directory != directory.Root && (directory.Attributes & FileAttributes.System) != FileAttributes.System)
                {
                    directory.Delete(true);
                }
            }
            catch (Exception ex)
            {
                // Deletion failures are only traced, so one directory that cannot be deleted does
                // not stop the sweep.
                WfLog.TraceVerbose(ex.ToString());
            }
        }

        private void DeleteFile(SubsystemContextBase context, WFFileInfo file)
        {
            try
            {
                context.Status = string.Format("Deleting file {0}.", file.FullName);
                // Only IOException is swallowed here; any other exception propagates out of the
                // cleanup walk.
                file.Delete();
            }
            catch (IOException)
            {
            }
        }
    }
}
