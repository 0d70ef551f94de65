using System;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Resolves an EntryPath to a folder, creating missing folders unless validation is set to
    /// abort.
    /// </summary>
    public static class EntryPathExtensions
    {
        /// <summary>
        /// Gets the folder specified in the entry path. If the folder does not exist,
        /// it is created.
        /// </summary>
        /// <param name="destination">The entry path of the folder.</param>
        /// <param name="database">The database to use when locating entries.</param>
        /// <param name="autoRename">Whether created folders are renamed automatically on a name conflict.</param>
        /// <param name="warnings">A <see cref="System.Collections.Generic.List&lt;System.Object&gt;"/> that receives warnings about name conflicts, or null.</param>
        /// <param name="createdNew">Whether or not a new folder was created.</param>
        /// <returns></returns>
        /// <exception cref="FailedToValidateFolderStructureException">Occurs when the ValidateFolderStructure property is set to <see cref="EntryPathValidation.Abort"/> and
        /// the entry at the specified path is non existant or not a folder.</exception>
        /// <exception cref="System.InvalidOperationException">Occurs when no path is specified in the entry path.</exception>
        public static ILFFolder FindOrCreate(this EntryPath destination, LFDatabase database, bool autoRename, List<object> warnings, out bool createdNew)
        {
            // With Abort, a missing path or a non-folder entry throws instead of creating
            // anything.
            bool failOnError = destination.ValidateFolderStructure == EntryPathValidation.Abort;
            ILFFolder dest = null;
            ILFEntry entry = null;

            createdNew = false;
            if (!String.IsNullOrEmpty(destination.Path))
            {
                // easy cases: the folder already exists
                if (database.TryGetEntryByPath(destination.Path, out entry))
                {

                    ILFShortcut shortcut = entry as ILFShortcut;
                    if (shortcut != null)
                    {
                        // A shortcut at the path is followed to the entry it references before its
                        // type is checked.
                        entry = shortcut.EntryReferenced;
                    }

                    // Projects count as folders here as well.
                    if (entry.EntryType == LFEntryType.Folder || entry.EntryType == LFEntryType.Series)
                    {
                        return entry as ILFFolder;
                    }
                    else
                    {
                        if (failOnError)
                        {
                            FailedToValidateFolderStructureException exception = new FailedToValidateFolderStructureException();
                            exception.Data["Path"] = destination.Path;
                            throw exception;
                        }
                        
                        // create a folder beside the entry that occupies the path
                        createdNew = true;
                        ILFFolder originalFolder = entry.ParentFolder;
                        // The new folder takes the name of the blocking entry in the same parent;
                        // with autoRename the repository may give it a different name, and the
                        // warning reports that name.
                        ILFFolder returnFolder = LFEntryHelper.CreateFolder(database, entry.ParentFolder, entry.Name, autoRename, true, null);
                        if (warnings != null)
                        {
                            Exception warning =  WER.NewInvalidOperationException(WFErr.DuplicateFolder, new object[] { returnFolder.Name, entry.Name, originalFolder.FullPath });
                            warnings.Add(warning);
                        }
                        return returnFolder;
                    }
                }

                // the folder doesn't exist
                if (failOnError)
                {
                    FailedToValidateFolderStructureException exception = new FailedToValidateFolderStructureException();
                    exception.Data["Path"] = destination.Path;
                    throw exception;
                }

                // create the folder if mode is set to MoveToRootAndCreateFolders and the folders did not exist
                createdNew = true;
                // Each segment is walked from the root and created when missing; "\\a\\b" gives
                // "", "a", "b".
                string[] pathList = destination.Path.Split(new char[] { '\\' });
                dest = database.RootFolder;
                for (int i = 0; i < pathList.Length; i++)
                {
                    // skip root
                    if (i == 0 && (pathList[0].Length == 0 || pathList[0] == database.DatabaseName))
                        continue;

                    // skip empty subfolders
                    if (pathList[i].Length == 0)
                        continue;

                    // get the folder corresponding to the path
                    ILFEntry e;
                    
                    string newPath = null;
                    // At the root, FullPath is "\\", so the segment is appended without another
                    // separator to avoid "\\\\a".
                    if (!string.Equals(dest.FullPath, "\\"))
                    {
                        newPath = string.Format("{0}\\{1}", dest.FullPath, pathList[i]);
                    }
                    else
                    {
                        newPath = dest.FullPath + pathList[i];
                    }

                    // An existing entry that is not a folder does not stop the walk; a folder is
                    // created beside it and a warning is added.
                    if (database.TryGetEntryByPath(newPath, out e) && e is ILFFolder)
                    {
                        dest = e as ILFFolder;
                    }
                    else
                    {
                        // create the folder as it does not exist
                        ILFFolder createdFolder = LFEntryHelper.CreateFolder(database, dest, pathList[i], autoRename, true, null);
                        createdNew = true;
                        
                        // A warning is added only when an entry already held the name, so creating
                        // a truly missing folder adds no warning.
                        if (warnings != null && e != null)
                        {
                            Exception warning = WER.NewInvalidOperationException(WFErr.DuplicateFolder, new object[] { createdFolder.Name, pathList[i], dest.FullPath });
                            warnings.Add(warning);    
                        }
                        
                        // The previous folder is disposed once the walk moves on to the folder
                        // created under it.
                        dest.Dispose();

                        dest = createdFolder;
                    }
                }

                // A folder created during the walk may be left locked, so it is unlocked before it
                // is returned.
                if (dest.IsLocked)
                {
                    dest.UnlockObject();
                }
                return dest;
            }
            else
            {
                // no folder specified
                string pathError = WorkflowErrors.Null;
                // This branch runs only for a null or empty Path, so the message always uses
                // WorkflowErrors.Null.
                if (!String.IsNullOrEmpty(destination.Path))
                {
                    pathError = destination.Path;
                }
                throw WER.NewInvalidOperationException(WFErr.FindOrCreateEntryFolderFailed, new object[] { pathError });
            }
        }
    }
}
