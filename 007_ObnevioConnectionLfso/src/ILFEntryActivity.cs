using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of an entry activity.
    /// </summary>
    public interface ILFEntryActivity
    {
        /// <summary>
        /// Gets the repository-unique identifier of this entry.
        /// </summary>
        string EntryGUID { get; }

        /// <summary>
        /// Gets the 32-bit identifier of this entry.
        /// </summary>
        Int32 EntryId { get; }

        /// <summary>
        /// Gets the entry path for the entry associated with this activity.
        /// </summary>
        String EntryPath { get; }

        /// <summary>
        /// Gets the entry associated with this activity.
        /// </summary>
        ILFEntry Entry { get; }

    }
}
