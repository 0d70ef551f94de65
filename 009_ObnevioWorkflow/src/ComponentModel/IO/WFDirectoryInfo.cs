/*
 * Represents a directory in the workflow file system as a serializable handle whose operations all
 * go through WFFileSystemProvider. Each public constructor turns its arguments into one path and
 * passes it to InitializeDirectoryInfo. That method records OriginalPath and has the provider
 * initialize the rest of the object from the same string. The instance-scoped constructors build
 * the path from a workflow root, the instance id and a relative path. Create, Delete, the listings
 * and MoveTo hand this object to the provider, while Parent and Root derive new handles from
 * FullName.
 */
namespace Obnevio.Workflow.ComponentModel.IO
{
    using System;
    using System.IO;
    using System.Workflow.ComponentModel;
    using System.Workflow.Runtime;

    using Obnevio.Workflow.Activities;

    [Serializable]    
    public sealed class WFDirectoryInfo : WFFileSystemInfo
    {
        #region Constructors
        
        /// <summary>
        /// Builds an instance without calling InitializeDirectoryInfo, so OriginalPath and the
        /// provider-filled state stay unset until code in this assembly sets them.
        /// </summary>
        internal WFDirectoryInfo() { }

        public WFDirectoryInfo(string fileName)
        {
            InitializeDirectoryInfo(fileName);
        }

        /// <summary>
        /// Constructor to get the info of a workflow instance directory
        /// </summary>
        /// <param name="relativePath">the relative path to the target directory</param>
        /// <param name="workflowId">the id of the workflow</param>
        /// <param name="workflowInstanceId">the id of the workflow instance</param>
        public WFDirectoryInfo(string relativePath, int workflowId, Guid workflowInstanceId)
        {
            // request a directory under the current instance.
            string rootName = WFDirectoryInfo.FormatRootFromWorkflowName(workflowId);
            // The path is root, then the instance id as a string, then relativePath; for
            // relativePath "reports" it is Path.Combine(Path.Combine(root, id), "reports"). If
            // relativePath is rooted, Path.Combine returns it alone and the root and instance id
            // are dropped.
            string combinedName = Path.Combine(rootName, workflowInstanceId.ToString());
            combinedName = Path.Combine(combinedName, relativePath);
            InitializeDirectoryInfo(combinedName);
        }

        public WFDirectoryInfo(string relativePath, Activity activity)
            : this(relativePath, activity, false)
        { }

        public WFDirectoryInfo(string relativePath, Activity activity, bool isWorkflowTemplate)
        {
            // The workflow id comes from the activity, but the instance id below is read from the
            // ambient WorkflowEnvironment, so this must run while a workflow instance is
            // executing.
            int workflowId = ActivityUtils.GetWorkflowId(activity);

            // request a directory under the current instance.
            string rootName = FormatRootFromWorkflowName(workflowId);
            string combinedName = Path.Combine(rootName, WorkflowEnvironment.WorkflowInstanceId.ToString());
            combinedName = Path.Combine(combinedName, relativePath);
            InitializeDirectoryInfo(combinedName);
        }

        public WFDirectoryInfo(string relativePath, ActivityExecutionContext context)
            : this(relativePath, context, false)
        {
        }

        public WFDirectoryInfo(string relativePath, ActivityExecutionContext context, bool isWorkflowTemplate)
        {
            // Same path layout as the activity overload, with the workflow id taken from the
            // context's activity; a null context fails here before any path is built.
            int workflowId = ActivityUtils.GetWorkflowId(context.Activity);

            // request a directory under the current instance.
            string rootName = FormatRootFromWorkflowName(workflowId);
            string combinedName = Path.Combine(rootName, WorkflowEnvironment.WorkflowInstanceId.ToString());
            combinedName = Path.Combine(combinedName, relativePath);
            InitializeDirectoryInfo(combinedName);
        }
        #endregion

        #region Properties
        public WFDirectoryInfo Parent
        {
            get
            {
                // Path.GetDirectoryName throws on an empty string, so an empty FullName
                // short-circuits to a new handle for the same empty path.
                if (String.IsNullOrEmpty(this.FullName))
                {
                    return new WFDirectoryInfo(this.FullName);
                }

                string parentPath = Path.GetDirectoryName(this.FullName);
                // A parent ending in the volume colon has that colon dropped. When
                // GetDirectoryName returns null because FullName is a root, or trimming leaves
                // nothing, the result is a new handle for this same path, so walking Parent upward
                // stops at the root rather than yielding null.
                if (parentPath != null && parentPath.EndsWith(":"))
                    parentPath = parentPath.Substring(0, parentPath.Length - 1);
                if (String.IsNullOrEmpty(parentPath))
                    return new WFDirectoryInfo(this.FullName);
                return new WFDirectoryInfo(parentPath);
            }
        }

        public WFDirectoryInfo Root
        {
            get
            {
                // A path that is already a root yields a new handle for the same path, never this
                // instance.
                if (WFPath.IsRoot(FullName))
                {
                    return new WFDirectoryInfo(FullName);
                }

                // Otherwise the root is rebuilt from the workflow name in FullName: for name "W"
                // the string is "W:\" with the platform separators; a path with no workflow name
                // gives null.
                string rootDrive = WFPath.GetWorkflowName(FullName);
                if (string.IsNullOrEmpty(rootDrive))
                {
                    return null;
                }
                rootDrive = rootDrive + Path.VolumeSeparatorChar + Path.DirectorySeparatorChar;
                return new WFDirectoryInfo(rootDrive);
            }
        }
        #endregion  Properties

        #region implement abstract methods
        /// <summary>
        /// Creates the wrapper directory.
        /// </summary>
        public void Create()
        {
            WFFileSystemProvider.Create(this);
        }

        public WFDirectoryInfo CreateSubdirectory(string path)
        {
            return WFFileSystemProvider.CreateSubdirectory(this, path);
        }

        /// <summary>
        /// Deletes the wrapper directory.
        /// </summary>
        public override void Delete()
        {
            WFFileSystemProvider.Delete(this, false);
        }

        /// <summary>
        /// Deletes the wrapper directory.
        /// </summary>
        /// <param name="recursive">whether to delete any contents belonging to this directory.</param>
        public void Delete(bool recursive)
        {
            WFFileSystemProvider.Delete(this, recursive);
        }

        public WFDirectoryInfo[] GetDirectories()
        {
            // The shorter overloads fill in "*", then SearchOption.TopDirectoryOnly, then false
            // for entries marked for deletion, before the provider is called.
            return GetDirectories("*");
        }

        public WFDirectoryInfo[] GetDirectories(string searchPattern)
        {
            return GetDirectories(searchPattern, SearchOption.TopDirectoryOnly);
        }

        public WFDirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption)
        {
            return GetDirectories(searchPattern, searchOption, false);
        }

        public WFDirectoryInfo[] GetDirectories(string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion)
        {            
            return WFFileSystemProvider.GetDirectories(this, searchPattern, searchOption, includeMarkedForDeletion);
        }

        public WFFileInfo[] GetFiles()
        {
            return GetFiles("*");
        }

        public WFFileInfo[] GetFiles(string searchFilter)
        {
            return GetFiles(searchFilter, SearchOption.TopDirectoryOnly);
        }

        public WFFileInfo[] GetFiles(string searchPattern, SearchOption searchOption)
        {
            return GetFiles(searchPattern, searchOption, false);
        }

        public WFFileInfo[] GetFiles(string searchPattern, SearchOption searchOption, bool includeMarkedForDeletion)
        {            
            return WFFileSystemProvider.GetFiles(this, searchPattern, searchOption, includeMarkedForDeletion);
        }

        public WFFileSystemInfo[] GetFileSystemInfos()
        {
            // This listing has no SearchOption; its defaults are "*" and excluding entries marked
            // for deletion.
            return GetFileSystemInfos("*");
        }

        public WFFileSystemInfo[] GetFileSystemInfos(string searchPattern)
        {
            return GetFileSystemInfos(searchPattern, false);
        }

        public WFFileSystemInfo[] GetFileSystemInfos(string searchPattern, bool includeMarkedForDeletion)
        {
            return WFFileSystemProvider.GetFileSystemInfos(this, searchPattern, includeMarkedForDeletion);
        }

        public WFDirectoryInfo MoveTo(string path)
        {
            // The destination is initialized through the provider like any other path, and the
            // handle returned is the one the provider gives back, with this instance passed as the
            // source.
            WFDirectoryInfo destDir = new WFDirectoryInfo(path);            
            return WFFileSystemProvider.MoveTo(this, destDir);
        }

        private void InitializeDirectoryInfo(string fileName)
        {
            // OriginalPath keeps the path exactly as passed in; the provider then initializes the
            // rest of this object from the same string.
            this.OriginalPath = fileName;
            WFFileSystemProvider.Initialize(fileName, this);
        }
        #endregion
    }
}
