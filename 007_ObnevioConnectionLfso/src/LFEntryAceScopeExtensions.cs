/*
 * Translates the library's own LFEntryAceScope value into the matching scope enum of each backing
 * SDK (LFSO80Lib, LFSO81Lib, LFSO82Lib) and into RepositoryAccess.EntryAccessScope. Each extension
 * method is a self-contained switch with no shared state, so callers pick the one that matches the
 * SDK object they are about to pass the scope to. Any value the switch does not list, such as an
 * integer cast to the enum, ends in an ArgumentException rather than a silent default.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Internal, so only code inside this assembly can call these conversions, usually through
    /// extension syntax such as scope.ToLFSO82().
    /// </summary>
    internal static class LFEntryAceScopeExtensions
    {
        #region Internal methods
        /// <summary>
        /// Maps each of the ten listed scopes one-to-one onto the LFSO80Lib enum member with the
        /// corresponding name, for example FoldersOnly becomes EntryAceOnlyFolders.
        /// </summary>
        internal static LFSO80Lib.EntryAce_Scope ToLFSO80(this LFEntryAceScope scope)
        {
            switch (scope)
            {
                case LFEntryAceScope.DocsOnly:
                    return LFSO80Lib.EntryAce_Scope.EntryAceOnlyDocs;
                case LFEntryAceScope.EntryOnly:
                    return LFSO80Lib.EntryAce_Scope.EntryAceOnlyEntry;
                case LFEntryAceScope.Folders:
                    return LFSO80Lib.EntryAce_Scope.EntryAceFolders;
                case LFEntryAceScope.FoldersOnly:
                    return LFSO80Lib.EntryAce_Scope.EntryAceOnlyFolders;
                case LFEntryAceScope.Immediate:
                    return LFSO80Lib.EntryAce_Scope.EntryAceImmediate;
                case LFEntryAceScope.ImmediateChildren:
                    return LFSO80Lib.EntryAce_Scope.EntryAceImmediateChildren;
                case LFEntryAceScope.ImmediateDocs:
                    return LFSO80Lib.EntryAce_Scope.EntryAceImmediateDocs;
                case LFEntryAceScope.None:
                    return LFSO80Lib.EntryAce_Scope.EntryAceNone;
                case LFEntryAceScope.NotEntry:
                    return LFSO80Lib.EntryAce_Scope.EntryAceNotEntry;
                case LFEntryAceScope.Total:
                    return LFSO80Lib.EntryAce_Scope.EntryAceTotal;
                default:
                    // The single-argument ArgumentException constructor takes a message, so
                    // "scope" ends up as the message text and ParamName stays unset.
                    throw new ArgumentException("scope");
            }
        }

        /// <summary>
        /// Same ten-case mapping as ToLFSO80, but it yields the LFSO81Lib enum type; the two enums
        /// are distinct types, so one result cannot be passed where the other is expected.
        /// </summary>
        internal static LFSO81Lib.EntryAce_Scope ToLFSO81(this LFEntryAceScope scope)
        {
            switch (scope)
            {
                case LFEntryAceScope.DocsOnly:
                    return LFSO81Lib.EntryAce_Scope.EntryAceOnlyDocs;
                case LFEntryAceScope.EntryOnly:
                    return LFSO81Lib.EntryAce_Scope.EntryAceOnlyEntry;
                case LFEntryAceScope.Folders:
                    return LFSO81Lib.EntryAce_Scope.EntryAceFolders;
                case LFEntryAceScope.FoldersOnly:
                    return LFSO81Lib.EntryAce_Scope.EntryAceOnlyFolders;
                case LFEntryAceScope.Immediate:
                    return LFSO81Lib.EntryAce_Scope.EntryAceImmediate;
                case LFEntryAceScope.ImmediateChildren:
                    return LFSO81Lib.EntryAce_Scope.EntryAceImmediateChildren;
                case LFEntryAceScope.ImmediateDocs:
                    return LFSO81Lib.EntryAce_Scope.EntryAceImmediateDocs;
                case LFEntryAceScope.None:
                    return LFSO81Lib.EntryAce_Scope.EntryAceNone;
                case LFEntryAceScope.NotEntry:
                    return LFSO81Lib.EntryAce_Scope.EntryAceNotEntry;
                case LFEntryAceScope.Total:
                    return LFSO81Lib.EntryAce_Scope.EntryAceTotal;
                default:
                    throw new ArgumentException("scope");
            }
        }

        /// <summary>
        /// Same ten-case mapping again, targeting the LFSO82Lib enum; a scope added to
        /// LFEntryAceScope needs a case in every converter here, or it will throw.
        /// </summary>
        internal static LFSO82Lib.EntryAce_Scope ToLFSO82(this LFEntryAceScope scope)
        {
            switch (scope)
            {
                case LFEntryAceScope.DocsOnly:
                    return LFSO82Lib.EntryAce_Scope.EntryAceOnlyDocs;
                case LFEntryAceScope.EntryOnly:
                    return LFSO82Lib.EntryAce_Scope.EntryAceOnlyEntry;
                case LFEntryAceScope.Folders:
                    return LFSO82Lib.EntryAce_Scope.EntryAceFolders;
                case LFEntryAceScope.FoldersOnly:
                    return LFSO82Lib.EntryAce_Scope.EntryAceOnlyFolders;
                case LFEntryAceScope.Immediate:
                    return LFSO82Lib.EntryAce_Scope.EntryAceImmediate;
                case LFEntryAceScope.ImmediateChildren:
                    return LFSO82Lib.EntryAce_Scope.EntryAceImmediateChildren;
                case LFEntryAceScope.ImmediateDocs:
                    return LFSO82Lib.EntryAce_Scope.EntryAceImmediateDocs;
                case LFEntryAceScope.None:
                    return LFSO82Lib.EntryAce_Scope.EntryAceNone;
                case LFEntryAceScope.NotEntry:
                    return LFSO82Lib.EntryAce_Scope.EntryAceNotEntry;
                case LFEntryAceScope.Total:
                    return LFSO82Lib.EntryAce_Scope.EntryAceTotal;
                default:
                    throw new ArgumentException("scope");
            }
        }

        /// <summary>
        /// Unlike the SDK converters, this mapping is not name-for-name: the RepositoryAccess names
        /// describe entry, child and descendant reach, so each case pairs the closest meaning
        /// rather than the same word.
        /// </summary>
        internal static Obnevio.RepositoryAccess.EntryAccessScope ToRA(this LFEntryAceScope scope)
        {
            switch (scope)
            {
                // DocsOnly is mapped to LF_SCOPE_ENTRY_OR_CHILDREN, and FoldersOnly below to
                // LF_SCOPE_ENTRY_OR_DESCENDANT.
                case LFEntryAceScope.DocsOnly:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_ENTRY_OR_CHILDREN;
                case LFEntryAceScope.EntryOnly:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_ENTRY_ONLY;
                case LFEntryAceScope.Folders:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_ENTRY_OR_CHILD_OR_DESCENDANT;
                case LFEntryAceScope.FoldersOnly:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_ENTRY_OR_DESCENDANT;
                case LFEntryAceScope.Immediate:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_CHILDREN_AND_ENTRY;
                case LFEntryAceScope.ImmediateChildren:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_CHILDREN_ONLY;
                case LFEntryAceScope.ImmediateDocs:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_CHILDREN_OR_DOCUMENTS;
                // None and EntryOnly both give LF_SCOPE_ENTRY_ONLY, so this conversion is
                // many-to-one and the original LFEntryAceScope cannot be recovered from its
                // result.
                case LFEntryAceScope.None:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_ENTRY_ONLY;
                // NotEntry becomes LF_SCOPE_CHILD_OR_DESCENDANT, the one listed target whose name
                // leaves out the entry itself.
                case LFEntryAceScope.NotEntry:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_CHILD_OR_DESCENDANT;
                case LFEntryAceScope.Total:
                    return RepositoryAccess.EntryAccessScope.LF_SCOPE_TOTAL;
                default:
                    throw new ArgumentException("scope");
            }
        }
        #endregion
    }
}
