namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the operation on an existing folder when a conflict occurs. 
    /// </summary>
    public enum LFFolderConflictAction
    {
        /// <summary>
        /// The operation should merge with the existing folder if a conflict occurs.
        /// </summary>
        Merge = 0,
        /// <summary>
        /// The operation should rename itself to a name which does not conflict with the name of an existing folder.
        /// </summary>
        NewName = 1,
        /// <summary>
        /// The operation should fail if a conflict occurs.
        /// </summary>
        Fail = 2,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Cancel = 3,
        Prompt = 4
    }
}
