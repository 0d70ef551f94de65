using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Maps an entry id to a lock that a rename holds for writing. Readers wait by taking and
    /// releasing a read lock on it. mapLock guards the dictionary only, never the entry locks
    /// themselves.
    /// </summary>
    public static class EntryMap
    {
        private static Dictionary<int, ReaderWriterLockSlim> entryLocks = new Dictionary<int, ReaderWriterLockSlim>();
        private static ReaderWriterLockSlim mapLock = new ReaderWriterLockSlim();

        /// <summary>
        ///     Check if there is a lock on the specified entry.
        /// </summary>
        /// <param name="entryId">Id of the entry to check.</param>
        /// <param name="waitUntilSafe">If true, will wait if the entry is being locked until the lock is lifted.</param>
        /// <returns>True if the entry is locked.</returns>
        public static bool CheckEntryLock(int entryId, bool waitUntilSafe)
        {
            ReaderWriterLockSlim entryLock = null;
            mapLock.EnterReadLock();
            entryLocks.TryGetValue(entryId, out entryLock);
            mapLock.ExitReadLock();

            // Taking and releasing a read lock blocks until the rename's write lock is released.
            // If the lock is disposed in the meantime, the exception is swallowed and the wait
            // ends.
            if (waitUntilSafe && entryLock != null)
            {
                try
                {
                    entryLock.EnterReadLock();
                    entryLock.ExitReadLock();
                }
                catch { }
            }

            // Reports whether a lock existed when the map was read, even when the wait above has
            // since finished.
            return entryLock != null;
        }

        /// <summary>
        /// Locks the entry until it is unlocked (Used by the rename step)
        /// </summary>
        /// <param name="entryId"></param>
        public static void LockEntryForRename(int entryId)
        {
            // Loops until this caller installs its own lock. Another renamer can claim the entry
            // between the wait and the write lock.
            while (true)
            {
                ReaderWriterLockSlim entryLock = null;
                mapLock.EnterReadLock();
                entryLocks.TryGetValue(entryId, out entryLock);
                mapLock.ExitReadLock();

                if (entryLock != null)
                {
                    //While the entry is locked hang out here
                    try
                    {
                        entryLock.EnterReadLock();
                        entryLock.ExitReadLock();
                        // After the wait, or after an exception from a disposed lock, the map is
                        // read again, because a different rename may already have replaced the
                        // lock.
                        continue;
                    }
                    catch { continue; }
                }

                //Once the entry is unlocked or missing then add a write only lock until renamed
                mapLock.EnterWriteLock();
                // Checks again under the write lock so two renamers cannot both install a lock for
                // the same id.
                entryLocks.TryGetValue(entryId, out entryLock);
                if (entryLock == null)
                {
                    entryLock = new ReaderWriterLockSlim();
                    // The write lock is taken before the lock is published, so any reader that
                    // finds it in the map blocks.
                    entryLock.EnterWriteLock();
                    entryLocks[entryId] = entryLock;
                    mapLock.ExitWriteLock();
                    // The calling thread owns this write lock and must be the one to call
                    // UnlockEntryLock. ReaderWriterLockSlim has thread affinity.
                    System.Threading.Thread.Sleep(1000);
                    return;
                }
                else
                    mapLock.ExitWriteLock();
            }
        }

        /// <summary>
        ///     Unlocks the entry and removes the entry from the map.
        /// </summary>
        /// <param name="entryId">Entry to unlock</param>
        public static void UnlockEntryLock(int entryId)
        {
            ReaderWriterLockSlim entryLock = null;
            mapLock.EnterWriteLock();
            entryLocks.TryGetValue(entryId, out entryLock);
            try
            {
                // Removing the entry first means new callers see it as unlocked and do not wait on
                // a lock that is about to be disposed.
                entryLocks.Remove(entryId);
                if (entryLock != null)
                {
                    entryLock.ExitWriteLock();
                    // The short pause lets waiting readers wake and leave before Dispose. A reader
                    // that is still inside hits the swallowed exception in the wait loops.
                    System.Threading.Thread.Sleep(50);
                    entryLock.Dispose();
                }
            }
            catch { }
            mapLock.ExitWriteLock();
        }
    }
}
