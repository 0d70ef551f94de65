namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the locking mode to lock entries with.
    /// </summary>
    public enum LFLockType
    {
        /// <summary>
        /// Leaves the entry unlocked.
        /// </summary>
        None = 0,
        /// <summary>
        /// Sets a non-root write lock onto an entry to prevent deletion of the entry.
        /// The user who sets a write lock can view the folder or document. Users who do not own the write lock can view
        /// the folder but no documents contained in it. An ACE change can be done on an entry with a write lock.
        /// </summary>
        Write,
        /// <summary>
        /// Sets a root write lock onto an entry to prevent deletion of the entry and all its parents.
        /// The user who sets a write lock can view the folder or document. Users who do not own the write lock can view
        /// the folder but no documents contained in it. An ACE change can be done on an entry with a write lock.
        /// </summary>
        ConsistentRead,
        /// <summary>
        /// Sets a non-root write lock onto an entry to prevent deletion of the entry, but with check ups to verify
        /// that the current user still owns the write lock. If the lock belongs to another user, the service will fail.
        /// </summary>
        WriteWithCheck,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Read = 4,
        Unlocked = 5
    }
}
