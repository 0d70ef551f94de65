using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// A notification that represents an activity that has occurred in a repository for which a LFNotificationManager is listening.
    /// </summary>
    public abstract class LFNotification : LFObject
    {
        /// <summary>
        /// Creates an LFNotification that is backed by a classic COM Obnevio.Server.Object(LFSO) object.
        /// </summary>
        /// <param name="backingObject">The object that should back this object.  Argument cannot be null.</param>
        protected LFNotification(object backingObject, LFConnection conn)
            : base(backingObject, conn) { }

        /// <summary>
        /// Gets the activity that occurred in the repository.
        /// </summary>
        public abstract LFActivity Activity { get; }

        /// <summary>
        /// Gets the sequence number of this notification.
        /// </summary>
        public abstract long SequenceNumber { get; }
    }
}
