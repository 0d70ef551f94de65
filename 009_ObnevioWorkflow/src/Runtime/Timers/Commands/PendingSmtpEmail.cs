/*
 * Sends a pending email over SMTP. Send builds one message from the subject, sender, single
 * recipient, HTML and text bodies and CSS supplied by the subclass. It then lets the subclass
 * alter the message in BeforeSendMessage, sends it, and disposes both the client and the message.
 */
using System.Net.Mail;
using Obnevio.Workflow.ComponentModel.Objects;
using System.Net;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    abstract class PendingSmtpEmail : PendingEmail 
    {
        public override void Send(EmailServerProperties emailServer, INotificationStrategy strategy)
        {
            using (SmtpClient smtpClient = EmailMessageUtils.CreateSmtpClient(emailServer))
            using (MailMessage message = new MailMessage())
            {
                EmailMessageUtils.SetMailSubject(message, this.Subject, emailServer);

                EmailMessageUtils.SetFromAddresss(message, emailServer, this.FromAddress);
                message.To.Add(this.ToAddress);

                EmailMessageUtils.SetHtmlBodyAndAlternateTextView(message, this.HtmlBody.ToString(), this.TextBody.ToString(), GetCSS());

                BeforeSendMessage(message, strategy);
                smtpClient.Send(message);
            }
        }

        protected virtual void BeforeSendMessage(MailMessage message, INotificationStrategy strategy)
        {
        }

        /// <summary>
        /// Used by subclasses to encode text that they insert into HTML bodies.
        /// </summary>
        internal static string HtmlEncode(string value)
        {
            return WebUtility.HtmlEncode(value);
        }
    }
}
