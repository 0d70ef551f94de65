using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies Obnevio Entry Status values.
    /// </summary>
    public enum LFEntryFlag
    {
        /// <summary>
        /// The entry is being indexed.
        /// </summary>
        Index = 1,
        /// <summary>
        /// The document or shortcut is using its own retrieval filter.
        /// </summary>
        UseOwnFilter = 2,
        /// <summary>
        /// The document is an EDoc.
        /// </summary>
        EDoc = 16,
        /// <summary>
        /// The document is a Record Folder.
        /// </summary>
        RecordFolder = 64,
        /// <summary>
        /// The document is a Record Series.
        /// </summary>
        RecordSeries = 128,
        /// <summary>
        /// The document is a type of Folder.
        /// </summary>
        Folder = 256
    }
}
