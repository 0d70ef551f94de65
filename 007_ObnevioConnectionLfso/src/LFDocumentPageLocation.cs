namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the order the Obnevio Server enumerates pages when no Page IDs have been specified and
    /// the PageNumber property of the LFDocumentGetPagePropertiesRequest is -1.
    /// </summary>
    public enum LFDocumentPageLocation
    {
        /// <summary>
        /// The server will not enumerate any pages.
        /// </summary>
        UnkownPage = 0,
        /// <summary>
        /// The server will enumerate the document according to the first page's Id. After that the server will 
        /// follow the Next Page Id property on the document pages.
        /// </summary>
        FirstPage = 1,
        /// <summary>
        /// The server will enumerate the document according to the last page's Id. After that the server will follow the 
        /// the Last Page Id property on the document pages.
        /// </summary>
        LastPage = 2,
        /// <summary>
        /// For the file servers this is treated the same as FirstPage. For other servers, whichever page is returned first 
        /// by the engine depending on which indexes are available will be enumerated first.  
        /// </summary>
        AnyPage = 3,
        Unknown = UnkownPage, BeforePage = FirstPage, AfterPage = LastPage, AtPage = AnyPage
    }
}
