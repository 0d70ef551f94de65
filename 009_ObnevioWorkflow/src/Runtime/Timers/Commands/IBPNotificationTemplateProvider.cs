namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    using Obnevio.Workflow.Common;
    using Obnevio.Workflow.ComponentModel.Objects;
    using Obnevio.Workflow.Database;

    /// <summary>
    /// Defines a contract of operations that can be performed in order to fetch templates for 
    /// business processes based on the step participant.
    /// </summary>
    internal interface IBPNotificationTemplateProvider : INotificationTemplateProvider
    {
        /// <summary>
        /// Provides workflow with the appropriate notification xml document to reference its address information.
        /// </summary>
        /// <param name="notificationData">The step data</param>
        /// <param name="strategy">The strategy to use for sending emails</param>
        /// <returns>An xml document to use as the notification template</returns>
        NotificationTemplateXmlDocument GetTemplate(StepNotificationData notificationData, PendingNotificationStrategy strategy);
    }
}
