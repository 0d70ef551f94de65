namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An enumeration of types of LFActivityTypes
    /// </summary>
    public enum ActivityTypeKind
    {
        /// <summary>
        /// An entry object
        /// </summary>
        Entry = 0,

        /// <summary>
        /// A database object
        /// </summary>
        Database = 1,
    }
}
