/*
 * Task module that performs the move, copy or shortcut in the repository. OnExecute picks the
 * source entry: the current entry, its parent folder, or an entry reached by walking its full path
 * upward several levels. MoveEntry then finds or creates the destination folder and calls the
 * helper for the chosen action. The helpers describe the entry they produce as an
 * ObnevioTaskEntry, and the outputEntry and destinationEntry fields carry these results back to
 * OnExecute for the MoveEntryTaskResult. The source entry is disposed in a finally block and the
 * destination folder by its using block.
 */
using System;
using System.Collections.Generic;

using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    public sealed class MoveEntryTaskModule : ObnevioTaskModuleImpl<MoveEntryTaskOptions>
    {
        /// <summary>
        /// An entry with this id gets its DisplayName instead of its Name when it is used as a
        /// shortcut name.
        /// </summary>
        private const int RootFolderId = 1;

        private ObnevioTaskEntry outputEntry;
        private ObnevioTaskEntry destinationEntry;

        private bool AutoRename
        {
            // Auto-rename counts as on when the task options or the inner options are missing;
            // otherwise it follows the AutoRename flag.
            get { return this.Options == null || this.Options.Options == null || this.Options.Options.HasOption(MoveEntryOptionFlags.AutoRename); }
        }

        protected override void BeforeOpenConnection(ConnectionInfo connectionInformation)
        {
            base.BeforeOpenConnection(connectionInformation);
        }

        protected override void OnExecute(List<object> results)
        {
            ILFEntry sourceEntry = null;
            try
            {
                MoveActionSubject moveSubject = this.Options.Options.Subject;
                MoveEntryAction moveAction = this.Options.Options.Action;
                int indirectionLevel = this.Options.Options.IndirectionLevel;
                EntryPath destinationPath = this.Options.Options.Destination;

                if (moveSubject == MoveActionSubject.Parent)
                {
                    // The current entry is disposed as soon as its parent is read. The parent held
                    // in sourceEntry is released in the finally block.
                    using (ILFEntry currEntry = this.Database.GetEntryById(this.Options.Entry.Id))
                    {
                        sourceEntry = currEntry.ParentFolder;
                    }
                }
                else if (moveSubject == MoveActionSubject.IndirectParent)
                {
                    string path;
                    using (ILFEntry currEntry = this.Database.GetEntryById(this.Options.Entry.Id))
                    {
                        path = currEntry.FullPath;
                    }

                    // Each level applies GetObnevioDirectoryName once to the entry's full path.
                    // For example, level 2 applies it twice, while level 0 looks up the entry's
                    // own path.
                    while (indirectionLevel > 0)
                    {
                        indirectionLevel--;
                        path = ActivityUtils.GetObnevioDirectoryName(path);
                    }

                    sourceEntry = this.Database.GetEntryByPath(path);
                }
                else
                {
                    sourceEntry = this.Database.GetEntryById(this.Options.Entry.Id);
                }

                // The flags from the options are passed on, so folder creation and the helpers'
                // AutoRename read the same AutoRename flag.
                bool wasCreated = MoveEntry(
                    sourceEntry,
                    destinationPath,
                    moveAction,
                    this.Options.Options.Flags);

                MoveEntryTaskResult taskResult = new MoveEntryTaskResult();
                taskResult.CreatedNew = wasCreated;
                taskResult.OutputEntry = this.outputEntry;
                taskResult.ParentEntry = this.destinationEntry;
                results.Add(taskResult);
            }
            finally
            {
                // Runs whether or not the move succeeded, so a thrown repository error does not
                // leave the source entry undisposed.
                if (sourceEntry != null)
                {
                    sourceEntry.Dispose();
                    sourceEntry = null;
                }
            }
        }

        private bool MoveEntry(ILFEntry entry, EntryPath destination, MoveEntryAction action, MoveEntryOptionFlags moveOptionFlags = MoveEntryOptionFlags.None)
        {
            bool wasCreated = false;
            if (entry == null)
            {
                throw WER.NewArgumentNullException("sourceEntry");
            }

            // FindOrCreate is given the auto-rename choice and the module's warning list, and
            // reports through wasCreated whether it created a folder. It may return null.
            using (ILFFolder destinationFolder = destination.FindOrCreate(
                this.Database,
                ((moveOptionFlags & MoveEntryOptionFlags.AutoRename) == MoveEntryOptionFlags.AutoRename),
                this.Warnings,
                out wasCreated))
            {
                this.destinationEntry = new ObnevioTaskEntry();
                destinationEntry.Repository = this.Options.Profile.Profile.Repository;
                destinationEntry.Server = this.Options.Profile.Profile.Server;
                // With no folder found, only the configured path is recorded. The action helpers
                // then throw for the null folder, so no result is added.
                if (destinationFolder != null)
                {
                    destinationEntry.EntryGuid = destinationFolder.EntryGUID;
                    destinationEntry.Id = destinationFolder.ID;
                    destinationEntry.FullPath = destinationFolder.FullPath;
                }
                else
                {
                    destinationEntry.FullPath = destination.Path;
                }
                switch (action)
                {
                    case MoveEntryAction.Move:
                    // Any action value other than Copy or CreateShortcut is treated as a move.
                    default:
                        this.outputEntry = MoveEntry(entry, destinationFolder);
                        break;
                    case MoveEntryAction.Copy:
                        this.outputEntry = CopyEntry(entry, destinationFolder);
                        break;
                    case MoveEntryAction.CreateShortcut:
                        this.outputEntry = CreateShortcut(entry, destinationFolder);
                        break;
                }
            }

            return wasCreated;
        }

        private ObnevioTaskEntry CreateShortcut(ILFEntry entry, ILFFolder folder)
        {
            if (entry == null)
            {
                throw WER.NewArgumentNullException("sourceEntry");
            }
            if (folder == null)
            {
                throw WER.NewArgumentNullException("destinationFolder");
            }

            using (ILFShortcut shortcut = (ILFShortcut)this.Database.CreateNewEntry(LFEntryType.Shortcut))
            {
                string entryName = entry.Name;
                if (entry.ID == RootFolderId)
                {
                    entryName = entry.DisplayName;
                }

                // The shortcut is named after the source entry and created in the destination
                // folder pointing at it; with AutoRename the name may be changed on conflict.
                shortcut.Create(entryName, folder, entry, this.AutoRename);

                return CreateTaskEntry(shortcut, this.Options.Profile.Profile);
            }
        }

        private ObnevioTaskEntry CopyEntry(ILFEntry sourceEntry, ILFFolder destinationFolder)
        {
            if (sourceEntry == null)
            {
                throw WER.NewArgumentNullException("sourceEntry");
            }
            if (destinationFolder == null)
            {
                throw WER.NewArgumentNullException("destinationFolder");
            }

            using (ILFEntry entryCopy = this.Database.CreateNewEntry(sourceEntry.EntryType))
            {
                // The copy gets the same entry type and name as the source and is created directly
                // in the destination folder.
                entryCopy.CreateCopyOf(sourceEntry, sourceEntry.Name, destinationFolder, this.AutoRename);
                return CreateTaskEntry(entryCopy, this.Options.Profile.Profile);
            }
        }

        private ObnevioTaskEntry MoveEntry(ILFEntry sourceEntry, ILFFolder destinationFolder)
        {
            if (sourceEntry == null)
            {
                throw WER.NewArgumentNullException("sourceEntry");
            }
            if (destinationFolder == null)
            {
                throw WER.NewArgumentNullException("destinationFolder");
            }

            string parentPath = EntryInformation82.GetPath(sourceEntry.FullPath);
            // The comparison is an exact, case-sensitive string match. When the path derived from
            // the source matches the destination folder's path, Move is skipped but the entry is
            // still described as the result.
            if (string.Equals(parentPath, destinationFolder.FullPath) == false)
            {
                sourceEntry.Move(destinationFolder, this.AutoRename);
            }
            return CreateTaskEntry(sourceEntry, this.Options.Profile.Profile);
        }

        private ObnevioTaskEntry CreateTaskEntry(ILFEntry entry, ConnectionProfile profile)
        {
            ObnevioTaskEntry outputEntry = new ObnevioTaskEntry();
            outputEntry.EntryGuid = entry.EntryGUID;
            outputEntry.Id = entry.ID;
            outputEntry.FullPath = entry.FullPath;
            // Without a profile, the repository and server stay unset on the returned entry.
            if (profile != null)
            {
                outputEntry.Repository = profile.Repository;
                outputEntry.Server = profile.Server;
            }
            return outputEntry;
        }
    }
}
