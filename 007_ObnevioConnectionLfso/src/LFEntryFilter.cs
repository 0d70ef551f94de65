namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies which objects will be returned when Enumerating the Repository.
    /// </summary>
    public enum LFEntryFilter
    {
        /// <summary>
        /// All.
        /// </summary>
        All,
        /// <summary>
        /// Documents.
        /// </summary>
        Documents,
        /// <summary>
        /// Folders.
        /// </summary>
        Folders,
        /// <summary>
        /// Document, Shortcuts.
        /// </summary>
        DocumentShortcuts,
        /// <summary>
        /// Folder Shortcuts.
        /// </summary>
        FolderShortcuts,
        /// <summary>
        /// Not Documents.
        /// </summary>
        NotDocuments,
        /// <summary>
        /// Not Folders.
        /// </summary>
        NotFolders,
        /// <summary>
        /// All Shortcuts.
        /// </summary>
        AllShortcuts,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Abstracts = 8,
        FolderAndDocuments = 9,
        FolderAndShortcutFolders = 10,
        ShortcutFolderAndDocuments = 11,
        ShortcutFolders = 12,
        Shortcuts = 13
    }
}
