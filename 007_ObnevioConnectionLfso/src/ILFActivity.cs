using Obnevio.DocumentServices;
using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// An interface representing the properties and behaviors of an activity.
    /// </summary>
    public interface ILFActivity
    {
        /// <summary>
        /// Gets the sequence number for this activity.
        /// </summary>
        long SequenceNumber { get; }

        /// <summary>
        /// Gets the security identifier (SID) for the user associated with this activity.
        /// </summary>
        string SID { get; }

        /// <summary>
        /// Gets the type of this activity.
        /// </summary>
        LFActivityType Type { get; }

        /// <summary>
        /// Gets the name of the user associated with this activity.
        /// </summary>
        string UserName { get; }

    }
}
