using Obnevio.RepositoryAccess.Activity;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Wraps a single notification received from the manager.
    /// </summary>
    internal class LFNotificationRA : LFNotification
    {
        internal LFNotificationRA(Notification notification, LFConnection connection)
            : base(notification, connection) { }

        private Notification Info
        {
            get { return (Notification)this.BackingObject; }
        }

        /// <summary>
        /// This method returns the activity information about the notification event.
        /// </summary>
        public override LFActivity Activity
        {
            get
            {
                // Builds a new activity wrapper from the record on every read.
                return LFActivityRA.Create(Info.GetActivityRecord(), this.Connection);
            }
        }

        /// <summary>
        /// This method returns the sequence number of the matching entry notification.
        /// </summary>
        public override long SequenceNumber
        {
            get
            {
                // Taken straight from the notification.
                return Info.SequenceNumber;
            }
        }
    }
}
