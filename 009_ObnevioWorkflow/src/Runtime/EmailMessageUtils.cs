/*
 * Looks up an e-mail server's stored XML settings among the EmailServer external objects and
 * builds an SmtpClient from them. The remaining helpers fill in a MailMessage, falling back to
 * that server's defaults where the caller gave nothing. GetEmailServer supplies the
 * EmailServerProperties that the other methods take.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>The server's e-mail servers (its EmailServer external objects) and the mail sent through them.</summary>
    internal static class EmailMessageUtils
    {
        /// <summary>The named server, or with no name the server's default one; null when there is none.</summary>
        public static EmailServerProperties GetEmailServer(string emailServerName)
        {
            ExternalObjectData data;
            using (var helper = new ServerOptionHelper())
            {
                // With no name, the id comes from the DefaultEmailServerId server option, and an
                // id of 0 or less means no default server is set.
                if (string.IsNullOrEmpty(emailServerName))
                {
                    int id = ServerApplication.GetOptions().GetServerOption<int>(WorkflowServerOptionType.DefaultEmailServerId);
                    data = id > 0 ? helper.GetExternalObject(id, true) : null;
                }
                else
                {
                    data = helper.GetExternalObject(emailServerName, WorkflowExternalObjectType.EmailServer, true);
                }
            }
            // A missing object or an empty XML value gives null, so callers must handle having no
            // server.
            if (data == null || string.IsNullOrEmpty(data.Value))
                return null;
            var server = new EmailServerProperties();
            server.LoadXml(data.Value, EmailServerProperties.XmlElementName);
            // The name is taken from the object row, replacing any name loaded from the XML.
            server.Name = data.Name;
            return server;
        }

        public static SmtpClient CreateSmtpClient(EmailServerProperties emailServer)
        {
            // A port of 0 or less keeps SmtpClient's default port.
            var client = emailServer.Port > 0 ? new SmtpClient(emailServer.Host, emailServer.Port) : new SmtpClient(emailServer.Host);
            client.EnableSsl = emailServer.UseSSL;
            // IIS pickup takes precedence over a pickup directory; with neither, mail is sent over
            // the network.
            if (emailServer.UseIISPickup)
                client.DeliveryMethod = SmtpDeliveryMethod.PickupDirectoryFromIis;
            else if (!string.IsNullOrEmpty(emailServer.PickupDirectory))
            {
                client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                client.PickupDirectoryLocation = emailServer.PickupDirectory;
            }
            // A negative SendTimeout falls back to the DefaultEmailServerTimeout option, and if
            // that is negative too the client keeps its own default timeout.
            int timeout = emailServer.SendTimeout >= 0 ? emailServer.SendTimeout : ServerApplication.GetOptions().GetServerOption<int>(WorkflowServerOptionType.DefaultEmailServerTimeout);
            if (timeout >= 0)
                client.Timeout = timeout;
            client.UseDefaultCredentials = emailServer.UseDefaultAuthentication;
            if (!string.IsNullOrEmpty(emailServer.UserName))
            {
                // "DOMAIN\user" signs in as user of DOMAIN.
                string[] parts = emailServer.UserName.Split('\\');
                // The password is decrypted only when a user name is set, because without one no
                // credentials are given.
                string password = new Obnevio.SecureString(emailServer.Password, emailServer.PasswordIsCipher, "<secure-string-key>").Decrypt();
                // A name with no backslash, or with more than one, is used whole with no domain;
                // for example "a\b\c" splits into three parts.
                client.Credentials = parts.Length == 2 ? new NetworkCredential(parts[1], password, parts[0]) : new NetworkCredential(emailServer.UserName, password);
            }
            return client;
        }

        /// <summary>The subject, or the server's default subject when there is none.</summary>
        public static void SetMailSubject(MailMessage message, string subject, EmailServerProperties emailServer)
        {
            // An empty subject falls back to the server default just as a null one does.
            message.Subject = string.IsNullOrEmpty(subject) ? emailServer.DefaultSubject : subject;
        }

        /// <summary>The sender, or the server's default sender when there is none.</summary>
        public static void SetFromAddresss(MailMessage message, EmailServerProperties emailServer, string fromAddress)
        {
            // MailAddress throws when the chosen address is empty or not a valid address.
            message.From = new MailAddress(string.IsNullOrEmpty(fromAddress) ? emailServer.FromAddress : fromAddress);
        }

        /// <summary>The HTML body (the CSS put before it) with the plain text as its alternate view.</summary>
        public static void SetHtmlBodyAndAlternateTextView(MailMessage message, string htmlBody, string textBody, string css)
        {
            message.IsBodyHtml = true;
            // The css text is placed directly inside head, so it must carry its own style element.
            message.Body = "<html><head>" + css + "</head><body>" + htmlBody + "</body></html>";
            // The plain text is offered as a second view for mail clients that do not show HTML.
            message.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(textBody, null, MediaTypeNames.Text.Plain));
        }
    }
}
