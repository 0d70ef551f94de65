namespace Obnevio.Workflow.Activities.Email.Runtime.Formatters
{
    using System;
    using System.Net.Mail;
    using System.Text;

    /// <summary>
    /// The Html email formatter.
    /// </summary>
    internal class HtmlEmailFormatter : EmailBodyFormatterBase
    {
        /// <summary>
        /// Formats the body of the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="format">The format.</param>
        public override void FormatBody(MailMessage message, EmailBodyFormat format)
        {
            // A null body becomes an empty string and no format change is applied.
            if (message.Body == null)
            {
                message.Body = string.Empty;
                return;
            }

            // Only Unknown (automatic) and Text bodies are converted; any other format is left as is.
            if (format == EmailBodyFormat.Unknown || format == EmailBodyFormat.Text)
            {
                var bodyContent = new StringBuilder(message.Body);
                // CRLF is replaced first so a Windows line break becomes one br and not two.
                bodyContent.Replace("\r\n", "<br>");
                bodyContent.Replace("\n", "<br>");
                bodyContent.Replace("\r", "<br>");
                message.Body = bodyContent.ToString();
                // The converted text is sent as UTF-8 HTML.
                message.BodyEncoding = Encoding.UTF8;
                message.IsBodyHtml = true;
            }
        }
    }
}
