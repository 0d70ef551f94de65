using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies the desired behavior when subscribing to a server for notifications of repository events.
    /// </summary>
    public enum LFNotificationFlags
    {
        /// <summary>
        /// Notifications are sent for events originating from both the local and remote connections.
        /// </summary>
        Default = 0x00000000,
        /// <summary>
        /// Notifications are sent for events originating from other connections attached to the repository.
        /// </summary>
        OtherConnectionsOnly = 0x00000001,
        /// <summary>
        /// Notifications are sent for Index events only. i.e., events will not appear on the Localaction log.
        /// </summary>
        IndexEntriesOnly = 0x00000002,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        EmailInOneBatch = 0x4,
        None = 0,
        SendEmailAtOwnTime = 0x8
    }
}
