namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    using System.Collections.Generic;

    using Obnevio.Workflow.Database;

    /// <summary>
    /// Exposes a method that will retrieve all business process notification related data from the workflow database.
    /// </summary>
    internal interface INotificationStepProvider
    {
        /// <summary>
        /// Retrieves all business process notification related data from the workflow database.
        /// </summary>
        /// <param name="strategy">The notification strategy being run</param>
        /// <returns>The list of query objects retrieved from the workflow database</returns>
        IEnumerable<StepNotificationData> GetStepNotificationData(PendingNotificationStrategy strategy);
    }
}
