using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Contains information about the size of a particular folder.
    /// </summary>
    public abstract class LFFolderStats : LFObject
    {
        /// <summary>
        /// The stats object becomes the backing object. The three counts are separate tallies of
        /// folders, documents and shortcuts, and no total is kept here.
        /// </summary>
        protected LFFolderStats(object stats, LFConnection connection)
            : base(stats, connection) { }

        /// <summary>
        /// Gets the total number of folders in the folder (and for the Obnevio Server Object only, its subfolders).
        /// </summary>
        public abstract int NumberOfFolders { get; }

        /// <summary>
        /// Gets the total number of documents in the folder (and for the Obnevio Server Object only, its subfolders).
        /// </summary>
        public abstract int NumberOfDocuments { get; }

        /// <summary>
        /// Gets the total number of shortcuts in the folder (and for the Obnevio Server Object only, its subfolders).
        /// </summary>
        public abstract int NumberOfShortcuts { get; }
    }
}
