namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the ACE scope of an entry.
    /// </summary>
    public enum LFEntryAceScope
    {
        /// <summary>
        /// No scope.
        /// </summary>
        None = 0, 
        /// <summary>
        /// Entry only.
        /// </summary>
        EntryOnly = 1, 
        /// <summary>
        /// Folders only.
        /// </summary>
        Folders = 2, 
        /// <summary>
        /// Total aces.
        /// </summary>
        Total = 3, 
        /// <summary>
        /// Not entries.
        /// </summary>
        NotEntry = 4, 
        /// <summary>
        /// Folders only.
        /// </summary>
        FoldersOnly = 5, 
        /// <summary>
        /// Documents only.
        /// </summary>
        DocsOnly,
        /// <summary>
        /// Immediate children.
        /// </summary>
        Immediate,
        /// <summary>
        /// Immediate children.
        /// </summary>
        ImmediateChildren,
        /// <summary>
        /// Immediate docs.
        /// </summary>
        ImmediateDocs
    }
}
