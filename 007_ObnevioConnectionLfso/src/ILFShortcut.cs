namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing properties and behaviors of a shortcut.
    /// </summary>
    public interface ILFShortcut : Obnevio.Connection.Lfso.ILFEntry, System.IDisposable, ISupportJournals, Obnevio.Connection.Lfso.IBackingObject
    {
        /// <summary>
        /// Gets the entry which is being referenced by this shortcut.
        /// </summary>
        Obnevio.Connection.Lfso.ILFEntry EntryReferenced { get; }

        /// <summary>
        /// Gets an LFEntryType value identifying whether this shortcut points to a folder or a document.
        /// </summary>
        Obnevio.Connection.Lfso.LFEntryType EntryReferencedType { get; }

        /// <summary>
        /// Creates a new shortcut in a folder which references an entry. 
        /// </summary>
        /// <param name="name">The name of shortcut.</param>
        /// <param name="folder">Parent folder for the shortcut.</param>
        /// <param name="entry">target entry to which shortcut will refer.</param>
        /// <param name="autoRename">Whether to auto rename this entry</param>
        void Create(string name, Obnevio.Connection.Lfso.ILFFolder folder, Obnevio.Connection.Lfso.ILFEntry entry, bool autoRename);
    }
}
