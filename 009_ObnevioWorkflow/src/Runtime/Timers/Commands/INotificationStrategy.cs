namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Defines a contract of operations that can be performed in order to send out notifications.
    /// </summary>
    internal interface INotificationStrategy
    {
        /// <summary>
        /// Receives a list of notification objects.
        /// </summary>
        /// <returns>An enumerable collection of notification objects</returns>
        IEnumerable GetNotifications();

        /// <summary>
        /// Takes in a collection of objects allowing the strategy to collate the objects
        /// received and return a collection usable for email notifications.
        /// </summary>
        /// <param name="notifications">The collection to collate</param>
        /// <returns>A collection of email objects</returns>
        ICollection<PendingEmail> CollateNotifications(IEnumerable notifications);

        /// <summary>
        /// Used to set up the connection to the email server responsible for sending out notifications.
        /// </summary>
        /// <param name="emailServerName">The name of the SMTP server to use for sending email notifications</param>
        /// <returns>False if the connection failed, true otherwise</returns>
        bool InitializeEmailServer(string emailServerName);

        /// <summary>
        /// Sends out an email to a list of contacts.
        /// </summary>
        /// <param name="email">The email object to send out</param>
        void SendEmail(PendingEmail email);
    }
}
