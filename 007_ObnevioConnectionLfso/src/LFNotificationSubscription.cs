using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies which repository events will trigger a notification.
    /// </summary>
    [Flags]
    public enum LFNotificationSubscription
    {
        /// <summary>
        /// Returns notifications when an Entry is created.
        /// </summary>
        CreateEntry = 0x00000001,
        /// <summary>
        /// Returns notifications when an Entry is deleted.
        /// </summary>
        DeleteEntry = 0x00000002,
        /// <summary>
        /// Returns notifications when an Entry is copied.
        /// </summary>
        CopyEntry = 0x00000004,
        /// <summary>
        /// Returns notifications when an Entry is moved.
        /// </summary>
        MoveEntry = 0x00000008,
        /// <summary>
        /// Returns notifications when a property dialog box field has been deleted.
        /// </summary>
        PropDelete = 0x00080000,
        /// <summary>
        /// Returns notifications when a property dialog box field is modified.
        /// </summary>
        PropModify = 0x00100000,
        /// <summary>
        /// Returns notifications when a repository option has been modified.
        /// </summary>
        DBOptionModify = 0x00200000,
        /// <summary>
        /// Returns notifications when a lock is released on an entry.
        /// </summary>
        ReleaseEntry = 0x00400000,
        /// <summary>
        /// Returns notifications when the entry is restored by RLAction.dll from a disposition.
        /// </summary>
        RestoreEntry = 0x00800000,
        /// <summary>
        /// Returns notifications for all repository events.
        /// </summary>
        All = 0x00F8000F,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        DocumentCheckedInToRepository = 0x00000010,
        DocumentCheckedOut = 0x00000020,
        DocumentCheckedOutForEdit = 0x00000040,
        DocumentMovedFromRecycle = 0x00000080,
        DocumentMovedToRecycle = 0x00000100,
        EntryDeleted = 0x00000200,
        FolderMovedFromRecycle = 0x00000400,
        FolderMovedToRecycle = 0x00000800,
        UndoCheckout = 0x00001000,
        AllActivity = All,
        AllLocks = 0x01000000,
        AllPublicationActivity = 0x02000000,
        UserConnect = 0x04000000,
        AutomationEvents = 0x08000000,
        ProcessLifecycleEvents = 0x10000000
    }
}
