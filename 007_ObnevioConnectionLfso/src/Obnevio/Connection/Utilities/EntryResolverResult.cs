using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Utilities
{
    /// <summary>
    /// Represents the result of an entry resolution.
    /// </summary>
    public enum EntryResolverResult
    {
        /// <summary>
        /// Indicates that the entry has not been resolved.
        /// </summary>
        EntryUnresolved,
        /// <summary>
        /// Indicates that the entry resolver is currently resolving the entry by connecting to the server.
        /// </summary>
        EntryResolving,
        /// <summary>
        /// Indicates that the current connection does not have the required privilege to resolve the entry.
        /// </summary>
        LoginRequired,
        /// <summary>
        /// Indicates that the entry was not found.
        /// </summary>
        EntryNotFound,
        /// <summary>
        /// Indicates that the entry was resolved and the underlying entry is pointer to a deleted entry. 
        /// </summary>
        EntryDeleted,
        /// <summary>
        /// Indicates that the EntryResolver was resolved successfully.
        /// </summary>
        EntryFound,
        /// <summary>
        /// Indicates that there was a server or network error.
        /// </summary>
        ResolverError
    }
}
