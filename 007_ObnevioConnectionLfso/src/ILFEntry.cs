using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of an entry.
    /// </summary>
    public interface ILFEntry : System.IDisposable, ISupportJournals, Obnevio.Connection.Lfso.IBackingObject
    {
        /// <summary>
        /// Gets the connection for the Repository Access instance that created this entry.
        /// </summary>
        Obnevio.Connection.Lfso.LFConnection Connection { get; }

        /// <summary>
        /// Indicates whether this entry is a record.
        /// </summary>
        bool IsRecord { get; }

        /// <summary>
        /// Gets or sets the name of the entry.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the type of this entry.
        /// </summary>
        LFEntryType EntryType { get; }

        /// <summary>
        /// Whether this entry is a shortcut or not.
        /// </summary>
        bool IsShortcut { get; }

        /// <summary>
        /// Gets the repository-unique identifier of this entry.
        /// </summary>
        string EntryGUID { get; }

        /// <summary>
        /// Whether this entry is locked or not.
        /// </summary>
        bool IsLocked { get; }

        /// <summary>
        /// Gets the parent folder of this entry.
        /// </summary>
        Obnevio.Connection.Lfso.ILFFolder ParentFolder { get; }

        /// <summary>
        /// Gets the full path of this entry.
        /// </summary>
        string FullPath { get; }

        /// <summary>
        /// Gets the 32-bit identifier for this entry.
        /// </summary>
        Int32 ID { get; }

        /// <summary>
        /// Gets the name for the owner of this entry.
        /// </summary>
        string OwnerName { get; }

        /// <summary>
        /// Gets the user's access rights to this entry.
        /// </summary>
        LFAccessRights Rights { get; }

        /// <summary>
        /// Gets the name to be shown as the title for this entry, typically called the display name.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the tag data for an entry.
        /// </summary>
        Obnevio.Connection.Lfso.LFTagData TagData { get; }

        /// <summary>
        /// Gets a UTC date and time value representing the date and time this entry was created.
        /// </summary>
        DateTime CreationTimeUTC { get; }

        /// <summary>
        /// Gets a UTC date and time value representing the date and time that the entry was last updated.
        /// </summary>
        DateTime ModifiedTimeUTC { get; }

        /// <summary>
        /// Locks the entry using a provided value from the LFLockType enumeration.
        /// </summary>
        /// <param name="type">The lock type</param>
        void LockObject(LFLockType type);

        /// <summary>
        /// Unlocks the entry from its current locked state.
        /// </summary>
        void UnlockObject();

        /// <summary>
        /// Use to update the entry if this instance was modified.
        /// </summary>
        void Update();

        /// <summary>
        /// Deletes the entry.
        /// </summary>
        void Delete();

        /// <summary>
        /// Permanently removes the entry.
        /// </summary>
        void Purge();

        /// <summary>
        /// Creates a copy of the source entry
        /// </summary>
        /// <param name="sourceEntry">source entry to be copied</param>
        /// <param name="name">The destination entry name.</param>
        /// <param name="parentFolder">The destination parent folder</param>
        /// <param name="autoRename">Whether or not to auto rename this entry</param>
        void CreateCopyOf(ILFEntry sourceEntry, string name, Obnevio.Connection.Lfso.ILFFolder parentFolder, bool autoRename);

        /// <summary>
        /// Moves an entry to a different folder.
        /// </summary>
        /// <param name="destinationFolder">the folder to move this entry to</param>
        /// <param name="autoRename">Whether or not to auto rename entry when moving</param>
        void Move(Obnevio.Connection.Lfso.ILFFolder destinationFolder, bool autoRename);

        /// <summary>
        /// Returns a LFCollection of LFActivity objects which contains information about activities that have occurred for this entry.
        /// </summary>
        /// <param name="sortAscending">Indicates how the activities are to be returned.</param>
        /// <returns>Activities</returns>
        LFActivityStream GetActivities(bool sortAscending);

        /// <summary>
        /// Returns all the shortcuts for this entry.
        /// </summary>
        LFCollection<ILFShortcut> GetAllShortcuts();

        /// <summary>
        /// Returns a collection of entry information for links embedded in this entry.
        /// </summary>
        LFCollection<LFEntryLink> FindLinks();

        /// <summary>
        /// Change the owner of this entry.
        /// </summary>
        /// <param name="newOwner">A new owner for this entry.</param>
        void SetOwner(ILFSecurableTrustee newOwner);

        /// <summary>
        /// Returns all the shortcuts for this entry.
        /// </summary>
        System.Collections.Generic.IList<int> GetAllShortcutIds();

        /// <summary>
        /// Whether or not the specified rights are all available for this entry.
        /// </summary>
        bool HasAllRights(params Obnevio.Connection.Lfso.LFAccessRight[] rights);
    }
}
