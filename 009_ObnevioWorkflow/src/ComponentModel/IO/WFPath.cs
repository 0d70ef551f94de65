using Obnevio.Workflow.Activities;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.ComponentModel.IO
{
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;

    /// <summary>
    /// Defines operations for use with WFFileSystemInfo and derived classes
    /// </summary>
    public static class WFPath
    {
        /// <summary>
        /// Gets the workflow id portion of the WF working directory associated with the given file
        /// </summary>
        public static string GetWorkflowName(string filePath)
        {
            // Workflow paths take the form "name:\instance\rest". This returns the text before the
            // first ":" and returns empty when there is no colon or the text before it is empty.
            if (string.IsNullOrEmpty(filePath))
            {
                return string.Empty;
            }

            // The ":\" form is searched first; a bare ":" is the fallback. Example:
            // "12:\abc\f.txt" gives "12".
            int index = filePath.IndexOf(String.Concat(":", Path.DirectorySeparatorChar));
            if (index == -1)
            {
                index = filePath.IndexOf(":");
            }

            if (index != -1)
            {
                string workflowName = filePath.Substring(0, index);
                if (string.IsNullOrEmpty(workflowName))
                {
                    return string.Empty;
                }
                return workflowName;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A path counts as relative when it contains no ":" at all; null and empty also count as
        /// relative.
        /// </summary>
        public static bool IsPathRelative(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return true;
            }
            int index = filePath.IndexOf(String.Concat(":", Path.DirectorySeparatorChar));
            if (index == -1)
            {
                index = filePath.IndexOf(":");
            }

            return index == -1;
        }

        /// <summary>
        ///  Gets the instance id portion of the WF working directory associated with the given file
        /// </summary>
        public static string GetInstanceId(string filePath)
        {
            // Any parse failure, including a null path or a malformed GUID, is swallowed, and the
            // method returns empty.
            try
            {
                string workflowName = GetWorkflowName(filePath);
                int instanceIdStart = 0;
                if (!string.IsNullOrEmpty(workflowName))
                {
                    instanceIdStart = workflowName.Length + 1;
                }


                // Skips the separator after "name:" so the instance id begins at the next
                // character.
                if (filePath.Length > instanceIdStart && filePath[instanceIdStart] == Path.DirectorySeparatorChar)
                {
                    instanceIdStart++;
                }

                if (filePath.Length > instanceIdStart)
                {
                    int instanceIdEnd = filePath.IndexOf(Path.DirectorySeparatorChar, instanceIdStart);
                    if (instanceIdEnd != -1)
                    {
                        string instanceId = filePath.Substring(instanceIdStart, instanceIdEnd - instanceIdStart);
                        if (!string.IsNullOrEmpty(instanceId))
                        {
                            // If the instance is 36 or 38 characters in length do some validation so that
                            // we catch it here first rather than relying on someone to pass it to Guid.Parse
                            if (instanceId.Length == 36 || instanceId.Length == 38)
                            {
                                Guid instanceGuid = new Guid(instanceId);
                                return instanceGuid.ToString();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates an absolute file path. If the given restOfPath is not a absolute file path,
        /// then this method creates an absolute file path that only exists while the workflow
        /// is running. When the Workflow completes that file will be deleted.
        /// </summary>
        public static string CreateAbsolutePath(Activity activity, string restOfPath)
        {
            return CreateAbsolutePath(ActivityUtils.GetWorkflowId(activity), WorkflowEnvironment.WorkflowInstanceId, restOfPath);
        }

        /// <summary>
        /// Creates an absolute file path. If the given restOfPath is not a absolute file path,
        /// then this method creates an absolute file path that only exists while the workflow
        /// is running. When the Workflow completes that file will be deleted.
        /// </summary>
        public static string CreateAbsolutePath(int workflowId, Guid instanceId, string restOfPath)
        {
            // Example: workflowId 12 with a new instance gives "12:\<guid>". A leading "\" is
            // stripped from restOfPath, because Path.Combine would otherwise treat the rest as
            // rooted and drop the prefix.
            string prefix = string.Format("{0}:\\{1}", workflowId, instanceId);
            if (restOfPath == null)
            {
                restOfPath = string.Empty;
            }
            if (!IsPathRelative(restOfPath))
            {
                return restOfPath;
            }
            if (restOfPath != null && restOfPath.StartsWith("\\"))
            {
                return Path.Combine(prefix, restOfPath.Substring(1));
            }
            return Path.Combine(prefix, restOfPath);
        }

        internal static bool IsRoot(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // A root path ends exactly at the marker: "12:\" ends 2 characters after the colon
            // index, and "12:" ends 1 character after it.
            int numberOfSeparators = 2;
            int index = filePath.IndexOf(":" + Path.DirectorySeparatorChar);
            if (index == -1)
            {
                numberOfSeparators = 1;
                index = filePath.IndexOf(":");
            }
            return index == filePath.Length - numberOfSeparators;
        }

        public static bool GetIsMarkedForDeletion(WFFileSystemInfo fileInfo)
        {
            // Treats a missing item or one with the Hidden attribute as marked for deletion.
            return !fileInfo.Exists || (fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
        }

        public static bool IsValidFileName(string filename)
        {
            List<char> invalidFileNameChars = new List<char>(Path.GetInvalidFileNameChars());

            foreach (char c in filename)
            {
                if (invalidFileNameChars.Contains(c))
                {
                    return false;
                }
            }
            return true;
        }

        public static string MakeValidFileName(string filename)
        {
            // Builds a regex character class from the invalid characters. If every character is
            // removed, "file" is used so the result is never empty.
            string invalidChars = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));

            filename = System.Text.RegularExpressions.Regex.Replace(filename, invalidChars, string.Empty);

            if (string.IsNullOrEmpty(filename))
            {
                filename = "file";
            }
            return filename;
        }

        /// <summary>
        /// File and directories that are auto-generated have an attribute to hide them from and WF
        /// file API call. This method clears that attribute to make them visible to WF.
        /// </summary>
        public static void ClearDeletionMark(string outputPath)
        {
            try
            {
                // The path is tried as a directory first and then as a file. Failures are only
                // logged as warnings.
                WFDirectoryInfo dirInfo = new WFDirectoryInfo(outputPath);
                if (dirInfo != null && dirInfo.Exists)
                {
                    dirInfo.IsMarkedForDeletion = false;
                }
                else
                {
                    WFFileInfo fileInfo = new WFFileInfo(outputPath);
                    if (fileInfo != null && fileInfo.Exists)
                    {
                        fileInfo.IsMarkedForDeletion = false;
                    }
                }
            }
            catch (Exception ex)
            {
                WfLog.HandleActivityWarning(ex);
            }
        }
    }
}
