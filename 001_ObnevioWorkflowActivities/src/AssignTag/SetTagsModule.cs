/*
 * Applies tag changes to one repository entry. SetTags takes a write lock if the entry is not
 * already locked, removes and adds tags by name, commits the tag data and releases any lock it
 * took. FindLfsoTag resolves each TagValue name against the database, and a lookup failure with
 * the module's error code becomes a warning in Warnings instead of an exception.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Connection;

namespace Obnevio.Workflow.Activities.AssignTag
{
    public class SetTagsModule :
      IDisposable
    {
        /// <summary>
        /// Error code that FindLfsoTag treats as a missing tag rather than a failure.
        /// </summary>
        private const int TagNotFoundErrorCode = 9077;

        private LFDatabase database;
        public SetTagsModule(LFDatabase database)
        {
            if (database == null)
            {
                throw WER.NewArgumentNullException("database");
            }
            this.database = database;
        }

        #region IDisposable Members
        /// <summary>
        /// Only drops the reference; the database object itself is left to its owner.
        /// </summary>
        public void Dispose()
        {
            database = null;
        }
        #endregion IDisposable Members

        public List<string> Warnings { get; set; }

        public void SetTags(
          ILFEntry sourceEntry,
          IEnumerable<TagValue> tagsToAdd,
          IEnumerable<TagValue> tagsToRemove)
        {
            // Replaced on every call, so Warnings holds only the latest run's warnings and exists
            // before FindLfsoTag adds to it.
            Warnings = new List<string>();
            if (sourceEntry == null)
            {
                throw WER.NewArgumentNullException("sourceEntry");
            }

            if (tagsToAdd == null)
            {
                throw WER.NewArgumentNullException("tagsToAdd");
            }

            if (tagsToRemove == null)
            {
                throw WER.NewArgumentNullException("tagsToRemove");
            }

            LFTagData tagData = null;

            // lockedObject is true when the entry was not locked when the call began, and only
            // then is a lock taken. ownLock records that, so the finally block releases only a
            // lock this call took.
            bool lockedObject = !sourceEntry.IsLocked;
            bool ownLock = false;
            try
            {
                if (lockedObject)
                {
                    sourceEntry.LockObject(LFLockType.Write);
                    ownLock = true;
                }

                tagData = sourceEntry.TagData;

                // Snapshot of the entry's tags before any change, read from a 1-based collection.
                // Both the remove and the add steps test against this snapshot, not the live data.
                List<string> tagNames = new List<string>();
                List<int> tagIds = new List<int>();
                for (int i = 1; i <= tagData.Count; ++i)
                {
                    LFTag lfTag = tagData.GetTag(i);
                    tagNames.Add(lfTag.Name);
                    tagIds.Add(lfTag.ID);
                }

                // A tag is removed only if it was on the entry, matched by ID or name. Tags not
                // found in the database are skipped.
                foreach (var tagToRemove in tagsToRemove)
                {
                    LFTag tag = this.FindLfsoTag(tagToRemove);
                    if (tag != null)
                    {
                        if (tagIds.Contains(tag.ID) || tagNames.Contains(tag.Name))
                        {
                            tagData.RemoveTag(tag);
                        }
                    }

                }

                // Adds run after removes but check the same snapshot. A tag named in both lists
                // therefore ends up removed if it was on the entry and added if it was not. For
                // example, with tag A on the entry and A in both lists, A is removed and not
                // re-added.
                foreach (var tagToAdd in tagsToAdd)
                {
                    LFTag tag = this.FindLfsoTag(tagToAdd);
                    if (tag != null)
                    {
                        if (!(tagIds.Contains(tag.ID) || tagNames.Contains(tag.Name)))
                        {
                            tagData.AddTag(tag, tagToAdd.Comment);
                        }
                    }
                }

                // Commits the changes made above; if anything throws first, the finally block
                // still releases the lock.
                tagData.Update();
            }
            finally
            {
                if (tagData != null)
                {
                    tagData = null;
                }

                if (ownLock && sourceEntry.IsLocked)
                {
                    sourceEntry.UnlockObject();
                }
            }
        }

        /// <summary>
        /// Returns null for a tag with no name, or for one the database reports with the not-found
        /// code, after recording a warning. Other LFSO errors are wrapped in LFSOException, and all
        /// other errors are rethrown unchanged. Warnings must already exist, as it does during
        /// SetTags.
        /// </summary>
        public LFTag FindLfsoTag(TagValue tag)
        {
            if (tag == null)
            {
                throw WER.NewArgumentNullException("tag");
            }

            try
            {
                if (string.IsNullOrEmpty(tag.Name))
                {
                    return null;
                }
                else
                {
                    return this.database.GetTagByName(tag.Name);
                }
            }
            catch (Exception ex)
            {
                if (Obnevio.Connection.LFSOException.IsLFSOException(ex))
                {
                    var typedException = new Obnevio.Connection.LFSOException(ex);
                    if (typedException.ErrorCode == TagNotFoundErrorCode)
                    {
                        // Do nothing, just log the warning.
                        Warnings.Add(string.Format(ActivityWarnings.TagNotFoundWarning, tag.Name));
                        return null;
                    }
                    throw typedException;
                }
                throw;
            }
        }
    }
}
