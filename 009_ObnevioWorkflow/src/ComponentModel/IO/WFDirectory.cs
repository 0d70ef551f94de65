using System.IO;

using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel.IO
{
    /// <summary>
    /// Static helpers over WFDirectoryInfo, either by full workflow path or by a path relative to
    /// the running instance's folder.
    /// </summary>
    public static class WFDirectory
    {
        /// <summary>
        /// Create a directory in a workflow instance. 
        /// </summary>
        /// <param name="path">the string naming the path.</param>
        /// <returns>the full path of the created directory.</returns>        
        public static string CreateDirectory(string path)
        {
            WFDirectoryInfo directoryInfo = new WFDirectoryInfo(path);
            // Creating is skipped when the directory already exists, so calling this twice is
            // harmless.
            if (directoryInfo.Exists == false)
                directoryInfo.Create();
            return directoryInfo.FullName;
        }

        /// <summary>
        /// Create a directory under the Activity's current workflow instance. 
        /// </summary>
        /// <param name="relativePath">the relative path under instance.</param>
        /// <param name="activity">the current activity executing.</param>
        /// <returns>the full path of the created directory.</returns>        
        public static string CreateDirectory(string relativePath, Activity activity)
        {
            // Unlike the path overload, this one calls Create without checking whether the
            // directory exists first.
            WFDirectoryInfo directoryInfo = new WFDirectoryInfo(relativePath, activity);
            directoryInfo.Create();
            return directoryInfo.FullName;
        }

        /// <summary>
        /// Deletes the specified directory. 
        /// </summary>
        /// <param name="path">the string naming the path.</param>        
        public static void Delete(string path)
        {
            // Not recursive, so what happens to a directory that is not empty is up to
            // WFFileSystemProvider.
            Delete(path, false);
        }

        /// <summary>
        /// Deletes the specified directory. 
        /// </summary>
        /// <param name="path">the string naming the path.</param> 
        /// <param name="recursive">delete any contents contained by the directory.</param>       
        public static void Delete(string path, bool recursive)
        {
            WFDirectoryInfo directoryInfo = new WFDirectoryInfo(path);
            directoryInfo.Delete(recursive);
        }

        /// <summary>
        /// Deletes the specified directory. 
        /// </summary>
        /// <param name="relativePath">the name of the directory to remove.</param>        
        /// <param name="activity">the current activity executing.</param>
        public static void Delete(string relativePath, Activity activity)
        {
            Delete(relativePath, activity, false);
        }

        /// <summary>
        /// Deletes the specified directory. 
        /// </summary>
        /// <param name="relativePath">The name of the directory to remove.</param>
        /// <param name="activity">the current activity executing.</param>
        /// <param name="recursive">Whether to delete any contents belonging to the specified path.</param>
        public static void Delete(string relativePath, Activity activity, bool recursive)
        {
            WFDirectoryInfo directoryInfo = new WFDirectoryInfo(relativePath, activity);
            directoryInfo.Delete(recursive);
        }

        /// <summary>
        /// Determine whether the given path refers to an existing directory. 
        /// </summary>
        /// <param name="path">the string naming the path.</param>          
        public static bool Exists(string path)
        {
            WFDirectoryInfo directoryInfo = new WFDirectoryInfo(path);
            return directoryInfo.Exists;
        }

        /// <summary>
        /// Determine whether the given path refers to an existing directory in the current activity's workflow instance.
        /// </summary>
        /// <param name="relativePath">the relative path indicating a directory.</param>        
        /// <param name="activity">the current activity executing.</param>
        public static bool Exists(string relativePath, Activity activity)
        {
            WFDirectoryInfo directoryInfo = new WFDirectoryInfo(relativePath, activity);
            return directoryInfo.Exists;
        }
    }
}
