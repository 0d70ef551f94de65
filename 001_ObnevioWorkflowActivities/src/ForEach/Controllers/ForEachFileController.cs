using System;
using System.Collections.Generic;
using System.IO;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.ForEach.Controllers
{
	/// <devdoc>
	///     The ForEachFileController controls workflow enumeration over a collection of FileBookmark
	///		objects. There are no properties, just standard controller code.
	/// </devdoc>
	public sealed class ForEachFileController : IForEachRuntimeController
	{
		/// <summary>
		/// Kept out of serialization, so after the workflow is persisted and reloaded it comes back
		/// null until ShouldExecute runs again.
		/// </summary>
		[NonSerialized]
		private FileBookmark currentFile = null;

        /// <summary>
        /// Built once, on the first iteration that resolves from a token, and reused by every later
        /// iteration. It is never cleared, so a changed token value has no effect while this
        /// instance lives.
        /// </summary>
        [NonSerialized]
        private List<FileBookmark> tempList = null;

        public DependencyProperty RuntimeProperty
        {
            get
            {
                // This controller keeps no state in an attached property. Its iteration state
                // lives in the non-serialized fields.
                return null; 
            }
        }

        /// <summary>
        /// Called once per iteration. It returns true only when currentIteration falls inside the
        /// resolved list, and the item it finds becomes the current file. Exceptions are only added
        /// here for the directory restriction. A missing item is tracked instead, so a bad item is
        /// skipped and does not stop the loop.
        /// </summary>
        public bool ShouldExecute(object collection, ActivityExecutionContext context, ref int currentIteration, List<Exception> exceptions)
		{
			// reset between workflow runs
			this.currentFile = null;

			// Works on a clone, because the Filter is overwritten below with its token-resolved
			// value. Without the clone the unresolved filter on the activity would be lost.
			ForEachFileOptions options = this.GetOptions(context).Clone();

            // Windows directory enumeration is refused unless the server allows unrestricted file
            // processing. The check runs on every iteration, before any cached list is used.
            if (options.TokenObjectType == ForEachFileObjectType.WindowsDirectory && !((bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.UnrestrictedFileProcessing)))
            {
                exceptions.Add(WER.NewInvalidOperationException(ExceptionCode.DirectoryProcessingIsDisabled));
                return false;
            }

            //Resolve the options if the value has changed from MultipleChoice to Tokens
            if (collection == null && options.FromTokenValue)
            {
                if (tempList == null)
                {
                    ITokenService tokenService = ActivityUtils.GetTokenService(context);
                    // Windows directories resolve tokens as Windows paths. Every other object type
                    // resolves them as workflow paths.
                    ResolveTokenMethod resolveType = options.TokenObjectType == ForEachFileObjectType.WindowsDirectory ? ResolveTokenMethod.WindowsPath : ResolveTokenMethod.WorkflowPath;
                    ResolveTokenResults resolveTokenResults = tokenService.ResolveTokens(context.Activity, options.TokenValue, resolveType, true);
                    List<object> resolvedItems = new List<object>();

                    // Add result values to the list instead of the individual contents of the list
                    resolveTokenResults.AddResultValuesToList(resolvedItems, true);

                    // populating a temp var to avoid resolving tokens during every iteration  
                    this.tempList = new List<FileBookmark>();
                    // The filter is resolved only on this token path. A collection passed in
                    // directly uses the raw filter.
                    options.Filter = tokenService.ResolveTokens(context.Activity, options.Filter);
                    foreach (object item in resolvedItems)
                    {
                        this.PopulateList(tempList, item, options, context);
                    }
                }

                // When resolution yields nothing, the loop runs zero times. The empty cached list
                // makes ShouldExecute return false.
                collection = tempList;
            }

            // if this is one node
            if (collection is FileBookmark)
            {
                FileBookmark file = (FileBookmark)collection;
                // A single bookmark is wrapped in a list so that iteration 0 returns it and
                // iteration 1 ends the loop.
                collection = new List<FileBookmark>() { file };
            }

            //Creating a FileBookmark from the workflow path because a WorkflowFileData can be converted to a FileBookmark.
            else if (collection is WorkflowFileData)
            {
				FileBookmark fileData = CreateFileData((WorkflowFileData)collection);
				collection = new List<FileBookmark>() { fileData };
			}

			// if we have a list that can be indexed
			if (collection is IList<FileBookmark>)
            {
                IList<FileBookmark> lst = (IList<FileBookmark>)collection;
                if (currentIteration >= 0 && currentIteration < lst.Count)
                {
                    this.currentFile = lst[currentIteration];
                    return true;
                }
            }

            // if we only have an enumerable list (no index)
            else if (collection is IEnumerable<FileBookmark>)
            {
                // A plain enumerable is copied into a new list on every call, so it is enumerated
                // again for each iteration.
                List<FileBookmark> lst = new List<FileBookmark>((IEnumerable<FileBookmark>)collection);
                if (currentIteration >= 0 && currentIteration < lst.Count)
                {
                    this.currentFile = lst[currentIteration];
                    return true;
                }
            }

            // Anything else, including null with no token value, ends the loop at once.
            return false;
		}

        private void PopulateList(List<FileBookmark> list, object item, ForEachFileOptions options, ActivityExecutionContext context)
        {
            // Every object type except FileCollection works from the item's string form.
            string strItem = Convert.ToString(item);

            switch (options.TokenObjectType)
            {
                case ForEachFileObjectType.FileCollection:
                    if (item is FileBookmarkCollection)
                    {
                        foreach (FileBookmark file in (FileBookmarkCollection)item)
                        {
							// Only bookmarks whose workflow path still exists are added. Missing
							// ones are tracked with their source details and skipped.
							var fileInfo = new WFFileInfo(file.WorkflowPath);
                            if (fileInfo.Exists)
                                list.Add(file);
                            else
                            {
                                Exception ex = WER.NewInvalidOperationException(ExceptionCode.FileDoesNotExist, new object[] { file.FullName });
                                ex.Data["SourceId"] = file.SourceId;
                                ex.Data["SourceName"] = file.SourceName;
                                ex.Data["SourceType"] = file.SourceType;
                                ex.Data["WorkflowPath"] = file.WorkflowPath;
                                ex.Data["FileName"] = file.FullName;
                                context.TrackData("{21}", ex);
                            }
                        }
                    }
                    else if (item is FileBookmark)
                    {
                        FileBookmark i = (FileBookmark)item;
						var fileInfo = new WFFileInfo(i.WorkflowPath);
                        if (fileInfo.Exists)
                        {
                            list.Add(i);
                        }
                        else
                        {
                            Exception ex = WER.NewInvalidOperationException(ExceptionCode.FileDoesNotExist, new object[] { i.FullName });
                            ex.Data["SourceId"] = i.SourceId;
                            ex.Data["SourceName"] = i.SourceName;
                            ex.Data["SourceType"] = i.SourceType;
                            ex.Data["WorkflowPath"] = i.WorkflowPath;
                            ex.Data["FileName"] = i.FullName;
                            context.TrackData("{21}", ex);
                        }
                    }
                    else
                        context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.FileDoesNotExist, new object[] { strItem }));
                    break;

                case ForEachFileObjectType.WindowsFile:
                    // Hidden and system files count as missing and are tracked as
                    // FileDoesNotExist.
                    FileInfo windowsFileInfo = new FileInfo(strItem);
                    if (windowsFileInfo.Exists && !windowsFileInfo.Attributes.HasFlag(FileAttributes.Hidden) && !windowsFileInfo.Attributes.HasFlag(FileAttributes.System))
                    {
                        FileBookmark windowsFile = this.ProcessFileSystemItem(windowsFileInfo, options, context);
                        list.Add(windowsFile);
                    }
                    else
                    {
                        context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.FileDoesNotExist, new object[] { strItem }));
                    }
                    break;

                case ForEachFileObjectType.WindowsDirectory:
                    DirectoryInfo windowsDirectory = new DirectoryInfo(strItem);
                    if (windowsDirectory.Exists && !windowsDirectory.Attributes.HasFlag(FileAttributes.System) && !windowsDirectory.Attributes.HasFlag(FileAttributes.Hidden))
                    {
                        ProcessDirectory(list, windowsDirectory, options, context);
                    }
                    else
                    {
                        context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.DirDoesNotExist, new object[] { strItem }));
                    }
                    break;

                case ForEachFileObjectType.WindowsDirectoryOrFile:
                    // The file check comes first. If no file matches, the path is tried as a
                    // directory, and only then is it tracked as missing.
                    FileInfo windowsFile2 = new FileInfo(strItem);
                    if (windowsFile2.Exists && !windowsFile2.Attributes.HasFlag(FileAttributes.Hidden) && !windowsFile2.Attributes.HasFlag(FileAttributes.System))
                    {
                        FileBookmark file = this.ProcessFileSystemItem(windowsFile2, options, context);
                        list.Add(file);
                    }
                    else
                    {
                        DirectoryInfo windowsDir = new DirectoryInfo(strItem);
                        if (windowsDir.Exists && !windowsDir.Attributes.HasFlag(FileAttributes.System) && !windowsDir.Attributes.HasFlag(FileAttributes.Hidden))
                        {
                            this.ProcessDirectory(list, windowsDir, options, context);
                        }
                        else
                        {
                            context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.DirDoesNotExist, new object[] { strItem }));
                        }
                    }
                    break;

				case ForEachFileObjectType.WorkflowFile:
					var wfFile = new WFFileInfo(strItem);
					if (wfFile.Exists)
					{
						// The Windows reference is disposed once the bookmark is built, so the
						// bookmark must not depend on that reference staying valid.
						using (var filePath = wfFile.GetWindowsFileReference())
						{
							var file = ProcessFileSystemItem(new FileInfo(filePath.WindowsPath), options, context);
							list.Add(file);
						}
					}
					else
						context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.FileDoesNotExist, new object[] { strItem }));
					break;

				case ForEachFileObjectType.WorkflowDirectory:
					var wfDirectory = new WFDirectoryInfo(strItem);
					if (wfDirectory.Exists)
					{
						using (var windowsDirectoryRef = wfDirectory.GetWindowsFileReference())
						{
							ProcessDirectory(list, new DirectoryInfo(windowsDirectoryRef.WindowsPath), options, context);
						}
					}
					else
						context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.DirDoesNotExist, new object[] { strItem }));
					break;

				case ForEachFileObjectType.WorkflowDirectoryOrFile:
					var wfFileOrDirectory = new WFFileInfo(strItem);
					if (wfFileOrDirectory.Exists)
					{
						using (var filePath = wfFileOrDirectory.GetWindowsFileReference())
						{
							var file = ProcessFileSystemItem(new FileInfo(filePath.WindowsPath), options, context);
							list.Add(file);
						}
					}
					else
					{
						var wfDirectoryOrFile = new WFDirectoryInfo(strItem);
						if (wfDirectoryOrFile.Exists)
						{
							using (var windowsDirectoryRef = wfDirectoryOrFile.GetWindowsFileReference())
							{
								ProcessDirectory(list, new DirectoryInfo(windowsDirectoryRef.WindowsPath), options, context);
							}
						}
						else
							context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.DirDoesNotExist, new object[] { strItem }));
					}
					break;

				// An unknown or unrecognised type is tracked and adds nothing.
				case ForEachFileObjectType.Unknown:
				default:
					context.TrackData("{21}", WER.NewInvalidOperationException(ExceptionCode.FileDoesNotExist, new object[] { strItem }));
                    break;
            }
        }

        private void ProcessDirectory(List<FileBookmark> list, DirectoryInfo directory, ForEachFileOptions options, ActivityExecutionContext context)
        {
            // The filter is used only when ApplyFilter is set and the filter is not empty.
            // Otherwise every file matches.
            SearchOption searchOption = options.Flags.HasFlag(ForEachFileFlags.IncludeSubFolders) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

            string filter = "*";
            if (options.ApplyFilter && !string.IsNullOrEmpty(options.Filter))
                filter = options.Filter;

            var files = directory.GetFiles(filter, searchOption);

            var dirs = new Dictionary<string, bool>();
            // The root directory is pre-seeded as not hidden. This stops the climb to parent
            // directories there, so the root's own ancestors are never checked.
            dirs[directory.FullName] = false;
            foreach (FileInfo file in files)
            {
                // With AllDirectories, files inside hidden or system subfolders are still returned
                // by GetFiles. The ancestor check below removes them.
                if (file.Exists && !file.Attributes.HasFlag(FileAttributes.Hidden) && !file.Attributes.HasFlag(FileAttributes.System))
                {
                    bool isHidden = CheckIfDirectoryIsHidden(dirs, file);
					if (!isHidden)
					{
						FileBookmark fileItem = this.ProcessFileSystemItem(file, options, context);
						list.Add(fileItem);
					}
				}
            }
        }

        /// <summary>
        /// Climbs from the item's parent toward the root and caches each directory's result in
        /// directories. A directory counts as hidden when it or any unseeded ancestor is hidden or
        /// system. On any error the item is treated as hidden.
        /// </summary>
        private static bool CheckIfDirectoryIsHidden(Dictionary<string, bool> directories, FileSystemInfo item)
        {
            try
            {
                bool isHidden;
                string directoryName = null;
                if (item is FileInfo)
                {
                    directoryName = ((FileInfo)item).DirectoryName;
                }
                else if (item is DirectoryInfo)
                {
                    DirectoryInfo parentInfo = ((DirectoryInfo)item).Parent;
                    if (parentInfo == null)
                    {
                        // A directory with no parent is a root, so it is not hidden.
                        return false;
                    }
                    directoryName = parentInfo.FullName;
                }
                else
                {
                    return true;
                }

                if (!directories.TryGetValue(directoryName, out isHidden))
                {
                    isHidden = false;
                    FileAttributes dirAttr = File.GetAttributes(directoryName);
                    if (dirAttr.HasFlag(FileAttributes.Hidden) || dirAttr.HasFlag(FileAttributes.System)) 
                    {
                        isHidden = true;
                    }

                    if (!isHidden)
                    {
                        DirectoryInfo checkDirectory = null;
                        if (item is FileInfo)
                        {
                            checkDirectory = ((FileInfo)item).Directory;
                        }
                        else
                        {
                            checkDirectory = ((DirectoryInfo)item).Parent;
                        }

                        if (checkDirectory != null)
                        {
                            // Recursing on the parent directory tests that directory's own parent.
                            // The walk stops at a cached entry, such as the seeded root, or at the
                            // drive root.
                            isHidden = CheckIfDirectoryIsHidden(directories, checkDirectory);
                        }
                    }

                    // The result is cached so sibling files do not repeat the attribute reads.
                    directories[directoryName] = isHidden;
                }
                return isHidden;
            }
            catch (Exception ex)
            {
                ex.Data["Path"] = item.ToString();
                WfLog.Trace(ex);
                return true;
            }
        }

		private FileBookmark ProcessFileSystemItem(FileSystemInfo item, ForEachFileOptions options, ActivityExecutionContext context)
		{
			FileBookmark bookmark = new FileBookmark();
			bookmark.SetFlag(WorkflowFileFlags.WindowsFile, true);
			bookmark.Extension = item.Extension;
			// Directories get a length of 0.
			bookmark.FileLength = item is FileInfo ? ((FileInfo)item).Length : 0;
			bookmark.FileName = Path.GetFileNameWithoutExtension(item.Name);
			bookmark.SourceId = item.FullName;
			// SourceName is the path root, for example "C:\" for "C:\data\a.txt".
			bookmark.SourceName = Path.GetPathRoot(item.FullName);
			bookmark.SourceType = item is FileInfo ? "File" : "Directory";
			bookmark.WorkflowPath = item.FullName;
			bookmark.MimeType = Runtime.Forms.MIMEUtility.GetMimeType(item.Extension);
			if (item is FileInfo)
			{
				FileInfo dr = (FileInfo)item;
				bookmark.SourceParent = dr.DirectoryName;
				bookmark.SourcePath = dr.Directory.FullName;
			}
			else if (item is DirectoryInfo)
			{
				DirectoryInfo dr = (DirectoryInfo)item;
				// A directory's SourceParent is the parent's short name, while a file's is the
				// full directory path.
				bookmark.SourceParent = dr.Parent.Name;
				bookmark.SourcePath = dr.Parent.FullName;
			}

			return bookmark;
		}

		private FileBookmark CreateFileData(WorkflowFileData fileData)
		{
			FileBookmark bookmark = new FileBookmark();
			bookmark.WorkflowPath = fileData.WorkflowPath;
			// SourceType is the text of the data's flags, not "File" or "Directory".
			bookmark.SourceType = fileData.Flags.ToString();

			var file = new WFFileInfo(fileData.WorkflowPath);
			// When the workflow path no longer exists, only WorkflowPath and SourceType are set.
			if (file.Exists)
			{
				bookmark.SourceName = string.Empty;
				bookmark.SourceId = string.Empty;
				bookmark.Extension = file.Extension;
				bookmark.FileLength = file.Length;
				bookmark.FileName = file.Name;
				bookmark.SourcePath = file.Directory.FullName;
				bookmark.SourceParent = file.DirectoryName;
				bookmark.MimeType = Runtime.Forms.MIMEUtility.GetMimeType(file.Extension);
			}

			return bookmark;
		}

		public object GetCurrentItem(object collection, ActivityExecutionContext context, int currentIteration)
            => currentFile;

        public bool IsDynamicToken(Activity activity, string propertyName)
            => string.Equals(propertyName, "CurrentFile");

        private ForEachFileOptions GetOptions(ActivityExecutionContext context)
        {
            return context.Activity.GetValue(ForEachFileOptions.ForEachFileOptionsProperty) as ForEachFileOptions;
        }
    }
}
