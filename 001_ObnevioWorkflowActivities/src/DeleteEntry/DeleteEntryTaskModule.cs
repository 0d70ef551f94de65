using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.DeleteEntry
{
    /// <summary>
    /// Defines <see cref="DeleteEntryTaskOptions"/> task module.
    /// </summary>
    public sealed class DeleteEntryTaskModule : ObnevioTaskModuleImpl<DeleteEntryTaskOptions>
    {
        /// <summary>The error code reported when the entry has already been deleted.</summary>
        private const int ErrorEntryStateDeleted = 9001;

        /// <summary>Runs the task.</summary>
        protected override void OnExecute(List<object> results)
        {
            try
            {
                ILFEntry entry;

                // If no entry has this id, the task does nothing and reports no warning.
                if (this.Connection.Repository.TryGetEntryById(this.Options.Entry.Id, out entry))
                {
                    #region Explicitly check for OnlyDeleteEmptyFolder option if it is a Folder
                    // The empty-folder check applies only to folders. Documents are deleted even
                    // when EmptyFoldersOnly is set.
                    if (entry is ILFFolder && this.Options.Options.EmptyFoldersOnly)
                    {
                        ILFFolder folder = (ILFFolder)entry;
                        LFCollection<LFObject> children = folder.GetChildren();
                        // Count is nullable, and a null count is treated as zero children, which
                        // allows the delete.
                        int? Count = children.Count;
                        int childCount = Count.HasValue? Count.Value: 0;

                        // Only delete if empty
                        if (childCount > 0)
                        {
                            this.AddWarning(String.Format(ActivityWarnings.DeleteEntry_FolderNonEmpty, entry.Name));
                            // Returns early with a warning and deletes nothing. Note that the
                            // entry is not disposed on this path.
                            return;
                        }
                    }
                    #endregion

                    if (this.Options.Options.PurgeEntry)
                    {
                        // Purge takes priority over Delete when both could apply. Only one of them
                        // is ever called.
                        entry.Purge();
                    }
                    else
                    {
                        entry.Delete();
                    }

                    entry.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Only the "already deleted" error code is swallowed, because the goal is already
                // reached. Every other exception is rethrown and becomes a warning in the
                // activity.
                if (LFSOException.IsLFSOException(ex))
                {
                    LFSOException lfsoException = new LFSOException(ex);

                    // Skip Exception: This action cannot be performed because one or more of the entries you selected has been deleted by another user.
                    if (lfsoException.ErrorCode == ErrorEntryStateDeleted)
                    {
                        return;
                    }
                }

                throw;
            }
        }
    }
}
