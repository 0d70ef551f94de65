namespace Obnevio.Workflow.Activities.Email.Runtime
{
    using System.Net.Mail;

    /// <summary>
    /// The base class for email body formatters.
    /// </summary>
    public abstract class EmailBodyFormatterBase
    {
        /// <summary>
        /// Formats the body of the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="format">The format.</param>
        public abstract void FormatBody(MailMessage message, EmailBodyFormat format);
    }
}
