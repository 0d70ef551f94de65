namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the operation on an existing document when a conflict occurs. 
    /// </summary>
    public enum LFDocumentConflictAction
    {
        /// <summary>
        /// The create operation will fail if there is an existing document with the same name.
        /// </summary>
        Fail = 0,
        /// <summary>
        /// The create operation will overwrite the existing document with the new document.
        /// </summary>
        Overwrite = 1,
        /// <summary>
        /// The create operation will not create a new document if there is an existing document.
        /// </summary>
        Skip = 2,
        /// <summary>
        /// The create operation will create a new document with a new name if there is an existing document 
        /// with the same name.
        /// </summary>
        NewName = 3,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Append = 4,
        Cancel = 5,
        Prompt = 6
    }
}
