/*
 * Defines the shared parts of the notification pipeline. A strategy base holds the SMTP server
 * settings and sends emails. A pending-email base collects body text, CSS and the notification
 * objects attached to it. The pending-step strategy handles the rest. The data calls for
 * InitializeEmailServer, then GetNotifications, then CollateNotifications, then SendEmail on each
 * resulting email, with SendEmail running PrepareEmailForSend before Send.
 * PendingNotificationStrategy hands fetching, collating, templating and token building to
 * replaceable providers, all defaulting to one DefaultPendingNotificationStrategyExecutor, and
 * works out at-risk status itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Database;

using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    internal abstract class NotificationStrategyBase : INotificationStrategy
    {
        abstract public IEnumerable GetNotifications();
        abstract public ICollection<PendingEmail> CollateNotifications(IEnumerable notifications);

        /// <summary>
        /// Stays null until InitializeEmailServer finds a server, and SendEmail passes it through
        /// as is.
        /// </summary>
        protected EmailServerProperties EmailServerOptions { get; set; }

        public bool InitializeEmailServer(string emailServerName)
        {
            EmailServerProperties emailServerProperties = EmailMessageUtils.GetEmailServer(emailServerName);
            this.EmailServerOptions = emailServerProperties;
            // Callers can use the return value to skip sending when no server with that name
            // exists.
            return emailServerProperties != null;
        }

        /// <summary>
        /// Prepares and sends one email. Any failure is stored on the email and logged rather than
        /// rethrown, so callers must inspect SendError.
        /// </summary>
        public virtual void SendEmail(PendingEmail email)
        {
            try
            {
                email.PrepareEmailForSend(this);
                email.Send(this.EmailServerOptions, this);
            }
            catch (Exception ex)
            {
                // The recipient, subject and sender are attached to the exception data so the log
                // shows which email failed.
                ex.Data["E-mail"] = email.ToAddress;
                ex.Data["Subject"] = email.Subject;
                ex.Data["FromAddress"] = email.FromAddress;

                email.SendError = ex;
                WfLog.HandleException(ex, "Communication");
            }
        }

        protected static string HtmlEncode(string value)
        {
            return PendingSmtpEmail.HtmlEncode(value);
        }
    }

    internal abstract class PendingEmail
    {
        public StringBuilder HtmlBody
        {
            get
            {
                return this.htmlBody;
            }
        }

        public StringBuilder TextBody
        {
            get
            {
                return this.textBody;
            }
        }

        /// <summary>
        /// Stylesheets keyed by an integer; PendingBPNotificationEmail uses the template id as the
        /// key, so each template contributes one entry.
        /// </summary>
        public Dictionary<int, string> CSS
        {
            get
            {
                return this.css;
            }
        }

        public string DisplayName { get; set; }

        public string ToAddress { get; set; }

        public string FromAddress { get; set; }

        public string Subject { get; set; }

        public Exception SendError { get; set; }

        public bool IncludeOnBehalfMessage { get; set; }

        public int NotificationCount { get { return this.notifications.Count; } }

        /// <summary>
        /// Casts every stored item to T, so a list holding a mix of types throws
        /// InvalidCastException.
        /// </summary>
        protected virtual List<T> GetNotifications<T>()
        {
            List<T> notifications = new List<T>();
            foreach (object item in this.notifications)
            {
                notifications.Add((T)item);
            }
            return notifications;
        }

        StringBuilder htmlBody = new StringBuilder();
        StringBuilder textBody = new StringBuilder();
        Dictionary<int, string> css = new Dictionary<int, string>();
        List<object> notifications = new List<object>();


        public abstract void PrepareEmailForSend(INotificationStrategy strategy);
        public abstract void Send(EmailServerProperties emailServer, INotificationStrategy strategy);
        virtual public string GetCSS()
        {
            return string.Empty;
        }

        public void AddNotification(object notification)
        {
            this.notifications.Add(notification);
        }

        public void AddNotifications(IEnumerable<object> notifications)
        {
            this.notifications.AddRange(notifications);
        }
    }

    internal class PendingNotificationStrategy : NotificationStrategyBase, INotificationStrategy
    {
        public PendingNotificationStrategy()
        {
            // A single executor instance fills all four provider roles; replacing one property
            // swaps only that role.
            var defaultStrategyExecutor = new DefaultPendingNotificationStrategyExecutor();
            this.Sorter = new PendingNotificationSorter();
            this.StepProvider = defaultStrategyExecutor;
            this.TemplateProvider = defaultStrategyExecutor;
            this.TokenProvider = defaultStrategyExecutor;
            this.StepCollater = defaultStrategyExecutor;
        }

        public IComparer<StepNotificationData> Sorter { get; set; }

        internal INotificationTemplateProvider TemplateProvider { get; set; }

        /// <summary>
        /// Returns null when the template provider in use does not also implement
        /// IBPNotificationTemplateProvider.
        /// </summary>
        internal IBPNotificationTemplateProvider BPTemplateProvider { get { return this.TemplateProvider as IBPNotificationTemplateProvider; } }

        internal INotificationTokenProvider TokenProvider { get; set; }

        internal INotificationStepProvider StepProvider { get; set; }

        internal INotificationEmailCollator StepCollater { get; set; }

        public override IEnumerable GetNotifications()
        {
            return StepProvider.GetStepNotificationData(this);
        }

        public override ICollection<PendingEmail> CollateNotifications(IEnumerable notifications)
        {
            // Input that is not a sequence of StepNotificationData yields an empty list instead of
            // an error.
            if (notifications is IEnumerable<StepNotificationData>)
            {
                return this.StepCollater.CollateResultsAndCreateEmails(notifications as IEnumerable<StepNotificationData>, this);
            }
            else
            {
                return new List<PendingEmail>();
            }
        }

        /// <summary>
        /// Flags a step as at risk when less than 10 percent of its time window is left, and also
        /// stores the answer on the step. The flag is reset to false first, so steps without a due
        /// date, overdue steps and zero-length windows all end up not at risk.
        /// </summary>
        internal virtual bool IsAtRisk(StepNotificationData step)
        {
            DateTime? dueDate = step.DueDate;
            DateTime now = DateTime.UtcNow;
            step.IsAtRisk = false;
            if (dueDate != null)
            {
                if (now > dueDate)
                {
                    return step.IsAtRisk;
                }
                // The window runs from the step's start to its due date; a zero-length window
                // returns early so the division below never divides by zero.
                double total = ((DateTime)dueDate - step.StartDate).TotalSeconds;
                double remaining = ((DateTime)dueDate - now).TotalSeconds;
                if (total == 0)
                {
                    return step.IsAtRisk;
                }

                // Because remaining minus total equals start minus now, this works out to the
                // fraction of the window still left. Example: start 0h, due 100h, now 95h gives 1
                // - |(5 - 100) / 100| = 0.05, which is at risk.
                double finishedPct = 1 - Math.Abs((remaining - total) / total);

                step.IsAtRisk = finishedPct < 0.10;
            }
            return step.IsAtRisk;
        }

        internal virtual IEnumerable<PendingEmail> CollateResults(IEnumerable<StepNotificationData> notifications)
        {
            return this.StepCollater.CollateResultsAndCreateEmails(notifications, this);
        }


        internal virtual EmailServerProperties GetEmailServerProperties(string emailServerName)
        {
            return EmailMessageUtils.GetEmailServer(emailServerName);
        }

        /// <summary>
        /// Links the new email back to this strategy so it can reach the same sorter and providers.
        /// </summary>
        internal PendingBPNotificationEmail CreateEmail()
        {
            return new PendingBPNotificationEmail() { Strategy = this };
        }
    }
}
