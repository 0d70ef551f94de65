namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    using RepositoryAccess = global::Obnevio.RepositoryAccess;

    /// <summary>
    /// Represents a shortcut entry in the Repository.
    /// </summary>
    class LFShortcutRA : LFEntryRA, ILFShortcut
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LFShortcutRA"/> class using the specified connection. This connection is used
        /// when creating new shortcuts.
        /// </summary>
        /// <param name="connection">
        /// The connection that will be used to create new shortcuts or retrieve the existing shortcut.
        /// </param>
        internal LFShortcutRA(LFConnection connection)
            : base(new RepositoryAccess.ShortcutInfo(connection.GetSession()), connection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LFShortcutRA"/> class using the specified shortcut info and connection.
        /// </summary>
        /// <param name="shortcut">
        /// Shortcut info used to store the actual info and perform write operations on this object.
        /// </param>
        /// <param name="connection">
        /// The connection that impacts read and write operations on this object.
        /// </param>
        internal LFShortcutRA(RepositoryAccess.ShortcutInfo shortcut, LFConnection connection)
            : base(shortcut, connection)
        {
        }

        /// <summary>Gets a <see cref="ILFEntry"/> representing the entry that is referenced by this shortcut.</summary>
        public ILFEntry EntryReferenced
        {
            get 
            {
                // Resolves the target again from TargetId on every read and returns a new wrapper
                // each time, so callers that need it more than once should keep the result.
                return LFEntryRA.CreateLFEntry(RepositoryAccess.Entry.GetEntryInfo(this.Info.TargetId, this.GetSession()), this.Connection);
            }
        }

        /// <summary>Gets the LFEntryType of the entry referenced.</summary>
        /// <returns>The entry type of the entry referenced by the shortcut.</returns>
        public LFEntryType EntryReferencedType
        {
            // Reading only the type still loads the whole referenced entry through
            // EntryReferenced.
            get { return this.EntryReferenced.EntryType; }
        }

        /// <summary>Creates a new LF shortcut in the specified folder, and links it to the specified entry.</summary>
        /// <param name="name">The name of the shortcut to create. The specified name cannot be a zero-length string, or be limited to only white space. The name cannot include a forward slash (/) or a backslash (\) character. </param>
        /// <param name="folder">The folder in which to create the new shortcut.</param>
        /// <param name="entry">An LF entry to reference.</param>
        /// <param name="autoRename">
        /// Specify <see langword="true" /> to automatically rename this shortcut if the specified <paramref name="name" /> exists in the parent folder; specify <see langword="false" /> to prevent creating duplicate shortcut names.
        /// </param>
        public void Create(string name, ILFFolder folder, ILFEntry entry, bool autoRename)
        {
            // Both casts throw InvalidCastException for any ILFFolder or ILFEntry implementation
            // not derived from LFEntryRA, so entries from another adapter cannot be passed here.
            LFEntryRA lfFolder = (LFEntryRA)folder;
            LFEntryRA lfEntry = (LFEntryRA)entry;
            // With autoRename false, None is passed, so a name clash causes creation to be refused
            // instead of renaming.
            this.Info.Create((RepositoryAccess.FolderInfo)lfFolder.BackingObject, name, (RepositoryAccess.EntryInfo)lfEntry.BackingObject, autoRename ? RepositoryAccess.EntryNameOption.AutoRename : RepositoryAccess.EntryNameOption.None);
        }

        // Helper property - Gets the casted chained back-end object.
        private RepositoryAccess.ShortcutInfo Info
        {
            // Both constructors pass a ShortcutInfo to the base, so this cast holds for instances
            // built here.
            get { return (RepositoryAccess.ShortcutInfo)this.BackingObject; }
        }
    }
}
