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
        ImmediateDocs,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        AllDescendants = 10,
        ChildDocumentsAndAllDescendantFolders = 11,
        ChildDocumentsAndSubfolders = 12,
        ChildDocumentsOnly = 13,
        CurrentEntry = 14,
        CurrentEntryOnly = 15,
        SubfoldersAndAllDescendantDocuments = 16,
        SubfoldersAndAllDescendants = 17,
        SubfoldersOnly = 18,
        Unknown = 19,
        /// <summary>
        /// The names that the assign-rights activity (001) gives.
        /// </summary>
        lfEntryAceScopeEntryOnly = EntryOnly, lfEntryAceScopeFolders = Folders, lfEntryAceScopeTotal = Total,
        lfEntryAceScopeNotEntry = NotEntry, lfEntryAceScopeFoldersOnly = FoldersOnly, lfEntryAceScopeDocsOnly = DocsOnly,
        lfEntryAceScopeImmediate = Immediate, lfEntryAceScopeImmediateChildren = ImmediateChildren,
        lfEntryAceScopeImmediateDocuments = ImmediateDocs, ImmediateDocuments = ImmediateDocs, Default = None
    }
}
