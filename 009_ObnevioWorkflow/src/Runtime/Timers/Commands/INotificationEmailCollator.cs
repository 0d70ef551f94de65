namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    using System.Collections.Generic;

    using Obnevio.Workflow.Database;

    /// <summary>
    /// Defines a contract of methods that can be used to group the query object results by address and create email objects for sending out.
    /// </summary>
    internal interface INotificationEmailCollator
    {
        /// <summary>
        /// Receives a list of query objects and performs the necessary operations on the list to output a list
        /// of email objects ready to be sent.
        /// </summary>
        /// <param name="data">The query object list</param>
        /// <param name="strategy">The strategy object that this collator belongs to</param>
        /// <returns>A list of email objects</returns>
        ICollection<PendingEmail> CollateResultsAndCreateEmails(IEnumerable<StepNotificationData> data, PendingNotificationStrategy strategy);
    }
}
