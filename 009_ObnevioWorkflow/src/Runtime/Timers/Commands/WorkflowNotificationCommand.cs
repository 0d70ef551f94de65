using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using System.Net.Mail;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Project.TaskScheduler;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    /// <summary>
    /// Base for timer commands that collect notifications through a strategy and email one message
    /// per recipient in parallel.
    /// </summary>
    abstract class WorkflowNotificationCommand : WorkflowTimerCommandBase
    {
        string emailWarningMessage;
        private object syncLock = new object();
        /// <summary>
        /// Display names of users without an address, gathered from parallel sends;
        /// case-insensitive so each name is listed once.
        /// </summary>
        HashSet<string> missingEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected abstract INotificationStrategy CreateNotificationStrategy();

        public WorkflowNotificationCommand(WorkflowServerTimerData data)
            : base(data)
        {
        }

        internal INotificationStrategy Strategy
        {
            get;
            set;
        }

        public string EmailServerName
        {
            get
            {
                return Options.GetAttribute("EmailServerName", string.Empty);
            }
        }

        public string FromAddress
        {
            get
            {
                return Options.GetAttribute("FromAddress", string.Empty);
            }
        }

        public string Subject
        {
            get
            {
                return Options.GetAttribute("SubjectLine", CommonWorkflowStrings.BusinessProcessDigest);
            }
        }

        public string AdminEmails
        {
            get
            {
                return options.GetAttribute("AdminEmails", string.Empty);
            }
        }

        public bool DiagnosticsMode
        {
            get
            {
                return options.GetAttributeAsBoolean("DiagnosticMode", false);
            }
        }

        public bool OnBehalfOf
        {
            get
            {
                return options.GetAttributeAsBoolean("OnBehalfOf", true);
            }
        }

        public override void Execute(TimerActionContext context, DateTime eventTime)
        {
            // A stale event time, more than a minute behind now, is replaced so the window checks
            // below use the current time.
            if (DateTime.UtcNow - eventTime > TimeSpan.FromMinutes(1))
                eventTime = DateTime.UtcNow;

            // Skips a run that comes within 55 seconds of the last one, and keeps the recorded end
            // time so the next window still starts at the old last run.
            if (TimerData != null
                && TimerData.LastRun.HasValue
                && eventTime - TimerData.LastRun.Value.ToLocalTime() < TimeSpan.FromSeconds(55))
            {
                context.DoNotUpdateEndTime = true;
                return;
            }

            WfLog.Trace(string.Format("Running timer {0} at {1}", TimerData.TimerName, eventTime));

            // do nothing.
            if (IsHoliday(eventTime.ToLocalTime()))
            {
                context.DoNotUpdateEndTime = true;
                context.MessageLog.AppendLine(WER.FormatTrackingMessage(WFErr.TimerHoliday));
                return;
            }

            // The strategy is made once and reused on later runs, so any state it holds between
            // calls carries over.
            var strategy = Strategy;
            if (strategy == null)
            {
                strategy = CreateNotificationStrategy();
                Strategy = strategy;
            }

            try
            {
                var notifications = strategy.GetNotifications();

                var pendingMessages = strategy.CollateNotifications(notifications);
                // An empty collation returns before the mail server is checked, so a run with
                // nothing to send cannot fail on mail configuration.
                if (pendingMessages.Count == 0)
                    return;

                if (!strategy.InitializeEmailServer(this.EmailServerName))
                {
                    throw WER.NewInvalidOperationException(WFErr.EmailServerNotFound, this.EmailServerName);
                }

                // Sends run concurrently; shared warning state below is written under syncLock.
                Parallel.ForEach(pendingMessages, SendEmail);

                if (emailWarningMessage != null)
                {
                    context.MessageLog.Append(emailWarningMessage);
                    if (missingEmails.Count > 0)
                    {
                        context.MessageLog.AppendFormat("[{0}]", string.Join(", ", missingEmails));
                    }
                    // The list of names is cleared after it is logged, but the warning text is
                    // kept for later runs.
                    missingEmails.Clear();
                }
            }
            catch (Exception error)
            {
                WfLog.HandleException(error);
                context.MessageLog.AppendLine(error.Message);
                context.Error = error;
            }
        }

        public override void HandleException(TimerActionContext context, Exception error)
        {
            WfLog.HandleException(error);
        }

        private void SendEmail(PendingEmail email)
        {
            try
            {
                // Mail goes to the administrators in diagnostics mode, or for a user with no
                // address when on-behalf sending is on; with no admin list nothing is redirected.
                if (DiagnosticsMode
                    || (string.IsNullOrEmpty(email.ToAddress) && OnBehalfOf))
                {
                    if (!string.IsNullOrWhiteSpace(AdminEmails))
                    {
                        if (string.IsNullOrEmpty(email.ToAddress) && OnBehalfOf)
                        {
                            email.IncludeOnBehalfMessage = true;

                            lock (syncLock)
                            {
                                if (emailWarningMessage == null)
                                    emailWarningMessage = CommonWorkflowStrings.OneOrMoreUsersDidNotHaveEmail;
                                if (!string.IsNullOrEmpty(email.DisplayName))
                                    missingEmails.Add(email.DisplayName);
                            }
                        }

                        email.ToAddress = AdminEmails;
                    }
                }

                email.Subject = Subject;
                email.FromAddress = FromAddress;
                Strategy.SendEmail(email);
            }
            catch (Exception error)
            {
                error.Data["E-mail"] = email.ToAddress;
                error.Data["Subject"] = email.Subject;
                error.Data["FromAddress"] = email.FromAddress;
                email.SendError = error;
                WfLog.HandleException(error, "Communication");
            }
        }
    }
}
