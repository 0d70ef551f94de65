/*
 * Deletes every shortcut of one entry and reports how many were removed. OnExecute looks up the
 * entry by the id in Options. If the entry is found, it uses an id-based path when the connection
 * version is at least RepositoryAccess104 and an object-based path otherwise. Both paths write
 * their count into one DeleteAllShortcutsTaskResult, which is then added to results. Failures for
 * single shortcuts go through ProcessException, which swallows entry-not-found, turns access
 * denied into a warning and lets anything else escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts
{
    /// <summary>
    /// The backend implementation responsible for deleting all shortcuts of an entry.
    /// </summary>
    public sealed class DeleteAllShortcutsTaskModule : ObnevioTaskModuleImpl<DeleteAllShortcutsTaskOptions>
    {
        #region IObnevioTaskModule Members

        /// <summary>
        /// Invokes when the <b>ObnevioTask</b> is executed by the ObnevioTask module.
        /// </summary>
        /// <param name="results">The collection you can modify to return additional results from the execution of the <b>ObnevioTask</b>.</param>
        protected override void OnExecute(List<object> results)
        {
            try
            {
                ILFEntry entryId;
                DeleteAllShortcutsTaskResult retVal = new DeleteAllShortcutsTaskResult();

                // If the id does not resolve, retVal keeps its default Count of 0 and is still
                // added to results.
                if ( this.Connection.Repository.TryGetEntryById(this.Options.Entry.Id, out entryId) )
                {
                    // The connection version alone decides which deletion path runs.
                    bool supportsGetAllShortcutIds = this.Connection.Version >= LfsoVersion.RepositoryAccess104;

                    if ( supportsGetAllShortcutIds )
                    {
                        this.DeleteShortcutUsingIds(entryId, retVal);
                    }
                    else
                    {
                        this.DeleteShortcutUsingObjects(entryId, retVal);
                    }
                }
                
                results.Add(retVal);
                
            }
            catch ( Exception ex )
            {
                if ( LFSOException.IsLFSOException(ex) )
                {
                    LFSOException origException = new LFSOException(ex);

                    // When the entry is not found, the method returns before anything is added to
                    // results, so no DeleteAllShortcutsTaskResult is produced.
                    if ( origException.ErrorCode == (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND )
                    {
                        return;
                    }
                }
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Deletes shortcuts
        /// </summary>
        /// <param name="entry">Parent entry from which to delete them</param>
        /// <param name="result">The result which will be populated with the number of shortcuts deleted</param>
        private void DeleteShortcutUsingObjects(ILFEntry entry, DeleteAllShortcutsTaskResult result)
        {
            LFCollection<ILFShortcut> shortcuts = entry.GetAllShortcuts();

            int deleted = 0;

            // With no shortcuts the loop is skipped and Count is set to 0.
            if ( shortcuts.Count != null && shortcuts.Count > 0 )
            {
                IEnumerator<ILFShortcut> enumerator = shortcuts.GetEnumerator();
                // The loop handles entryObj first and advances afterwards. The null and
                // BackingObject checks let an empty current item pass without a delete.
                ILFShortcut entryObj = enumerator.Current;
                bool finished = false;
                bool skipCurrent = false;

                while ( !finished )
                {
                    try
                    {
                        try
                        {
                            if ( entryObj != null 
                                && entryObj.BackingObject != null 
                                && !skipCurrent )
                            {
                                // deleted is incremented only after both Delete and Dispose have
                                // returned without error.
                                entryObj.Delete();
                                entryObj.Dispose();
                                deleted++;
                            }
                        }
                        catch ( Exception ex )
                        {
                            // An id of -1 marks an unknown shortcut. Because ProcessException
                            // warns on access denied only for a positive id, an access-denied
                            // error with -1 is rethrown.
                            int entryID = -1;
                            if ( entryObj != null
                                    && entryObj.BackingObject != null )
                                entryID = entryObj.ID;

                            ProcessException(ex, entryID);
                        }

                        // finished becomes true once MoveNext returns false, so the loop ends
                        // after the last item has been handled.
                        finished = !enumerator.MoveNext();
                        entryObj = enumerator.Current;
                        skipCurrent = false;
                    }
                    catch ( Exception ex )
                    {
                        int entryID = -1;
                        if ( entryObj != null
                                && entryObj.BackingObject != null )
                            entryID = entryObj.ID;

                        // Skip the current shortcut and go on with the next one
                        ProcessException(ex, entryID);
                        // The outer catch handles a failure while advancing, or an exception
                        // rethrown by the inner catch. If ProcessException returns, skipCurrent
                        // makes the next pass skip the delete and only try to advance again.
                        skipCurrent = true;
                    }
                }
            }

            // Count holds the number of successful deletions, not the size of the collection.
            result.Count = deleted;
        }

        /// <summary>
        /// Deletes shortcuts
        /// </summary>
        /// <param name="entry">Parent entry from which to delete them</param>
        /// <param name="result">The result which will be populated with the number of shortcuts deleted</param>
        private void DeleteShortcutUsingIds(ILFEntry entry, DeleteAllShortcutsTaskResult result)
        {
            IList<Int32> shortcuts = entry.GetAllShortcutIds();

            int deleted = 0;

            if ( shortcuts.Count > 0 )
            {
                foreach( Int32 id in shortcuts )
                {       
                    try
                    {
                        // Each id is deleted through Database.DeleteEntryById. If ProcessException
                        // does not rethrow, the loop moves on to the next id.
                        this.Database.DeleteEntryById(id);
                        deleted++;
                    }
                    catch ( Exception ex )
                    {
                        ProcessException(ex, id);
                    }
                }
            }

            result.Count = deleted;
        }

        /// <summary>
        /// Sorts a failure for one shortcut. An LFSO entry-not-found is ignored, and access denied
        /// on a positive id becomes a warning showing the id and the message. Every other error,
        /// including exceptions that are not LFSO exceptions, is thrown to the caller.
        /// </summary>
        private void ProcessException(Exception ex, Int32 shortcutID)
        {
            if ( LFSOException.IsLFSOException(ex) )
            {
                LFSOException origException = new LFSOException(ex);

                if ( origException.ErrorCode == (int)CrErrorEnum.LFCR_E_ENTRY_NOT_FOUND )
                {
                    return;
                }
                if ( shortcutID > 0 && origException.ErrorCode == (int)CrErrorEnum.LFCR_E_ACCESS_DENIED )
                {
                    AddWarning(string.Format(ActivityWarnings.DeleteAllShortcuts_UnableToDeleteDueToError, shortcutID, ex.Message));
                    return;
                }

            }
            throw ex;
        }

        #endregion
    }
}
