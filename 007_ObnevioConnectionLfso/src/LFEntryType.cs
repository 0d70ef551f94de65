namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the type of a repository entry.
    /// </summary>
    public enum LFEntryType
    {
        /// <summary>
        /// The entry is a physical document, either an electronic or physical.
        /// </summary>
        [SRDisplayName("EntryType_Document")]
        Document = -2,
        /// <summary>
        /// The entry is a logical entry that describes a physical document.
        /// </summary>
        [SRDisplayName("EntryType_Shortcut")]
        Shortcut = -1,
        /// <summary>
        /// The entry is a physical folder.
        /// </summary>
        [SRDisplayName("EntryType_Folder")]
        Folder = 0,
        /// <summary>
        /// The entry is not being used anymore.
        /// </summary>
        [SRDisplayName("EntryType_Series")]
        Series = 1,
        /// <summary>
        /// The entry is a logical entry that describes a folder.
        /// </summary>
        [SRDisplayName("EntryType_FolderShortcut")]
        FolderShortcut = 2,
        /// <summary>
        /// In a UCF context, the entry is a shortcut to a document.  In an LF Server context,
        /// this EntryType is not used.
        /// </summary>
        [SRDisplayName("EntryType_DocumentShortcut")]
        DocumentShortcut = 3,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        None = 4,
        NONE = None,
        ShortcutFolder = 5,
        TrusteeList = 6,
        Search = 7,
        Taglist = 8,
        /// <summary>The names that 010's client-rule check gives.</summary>
        Unknown = 9,
        Element = 10,
        Remote = 11,
        Volume = 12
    }
}
