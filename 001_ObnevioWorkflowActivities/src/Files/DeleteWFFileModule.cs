/*
 * Performs the deletion at run time. It resolves the configured path to a directory, or to a file
 * when no directory exists there, then either deletes it outright or marks it for deletion,
 * depending on FullDelete.
 */
using Obnevio.Workflow.ComponentModel.IO;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Files
{
    public class DeleteWFFileModule
    {
        public void DoWork(ActivityExecutionContext context, DeleteWFFileOptions options)
        {
            Activity activity = context.Activity;
            WFFileSystemInfo fileSystemInfo = null;

            if (!string.IsNullOrEmpty(options.Path))
            {
                // Relative paths are resolved with the running activity; absolute paths are built
                // without it.
                if (WFPath.IsPathRelative(options.Path))
                {
                    fileSystemInfo = new WFDirectoryInfo(options.Path, activity);
                    if (!fileSystemInfo.Exists)
                    {
                        fileSystemInfo = new WFFileInfo(options.Path, activity);
                    }
                }
                else
                {
                    fileSystemInfo = new WFDirectoryInfo(options.Path);
                    if (!fileSystemInfo.Exists)
                    {
                        fileSystemInfo = new WFFileInfo(options.Path);
                    }
                }
            }

            // An empty path, or one naming neither an existing directory nor an existing file,
            // leaves nothing to do and returns quietly.
            if (fileSystemInfo != null && fileSystemInfo.Exists)
            {
                if (options.FullDelete)
                {
                    // Directories are deleted together with their contents (recursive flag true);
                    // files use the plain Delete.
                    if (fileSystemInfo is WFDirectoryInfo)
                    {
                        ((WFDirectoryInfo)fileSystemInfo).Delete(true);
                    }
                    else
                    {
                        fileSystemInfo.Delete();
                    }
                }
                else
                {
                    fileSystemInfo.MarkForDeletionSafe();
                }
            }
        }
    }
}
