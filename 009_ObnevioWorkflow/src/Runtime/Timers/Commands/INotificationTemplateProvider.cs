namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    /// <summary>
    /// Defines a contract of operations that can be performed in order to fetch templates used for emails.
    /// </summary>
    internal interface INotificationTemplateProvider
    {
        /// <summary>
        /// Gets the default text template to use for sending email notifications.
        /// </summary>
        /// <returns>The text template</returns>
        string GetDefaultTextTemplate();

        /// <summary>
        /// Gets the default html template to use for sending email notifications.
        /// </summary>
        /// <returns>The html template</returns>
        string GetDefaultHtmlTemplate();

        /// <summary>
        /// Gets the default css template to use for sending email notifications.
        /// </summary>
        /// <returns>The css template</returns>
        string GetDefaultCssTemplate();
    }
}
