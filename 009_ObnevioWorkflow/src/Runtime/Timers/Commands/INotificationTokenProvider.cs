namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    using System.Collections.Generic;

    using Obnevio.Workflow.Database;

    /// <summary>
    /// Defines a contract of methods that can be used to convert the business process notification data into something
    /// that can be injected into a template.
    /// </summary>
    internal interface INotificationTokenProvider
    {
        /// <summary>
        /// Converts a single business process query object into a map of tokens based on the template.
        /// </summary>
        /// <param name="notification">The business process notification</param>
        /// <param name="strategy">The strategy to use for sending emails</param>
        /// <returns>The generated map of tokens</returns>
        IDictionary<string, object> CreateTokenMap(StepNotificationData notification, PendingNotificationStrategy strategy);
    }
}
