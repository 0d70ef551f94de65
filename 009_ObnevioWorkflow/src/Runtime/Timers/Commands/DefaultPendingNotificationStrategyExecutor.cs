/*
 * Gathers pending business-process step notifications and turns them into digest emails, one per
 * recipient. A single instance acts as the step provider, collator, token provider and template
 * provider of a PendingNotificationStrategy. The strategy first fetches rows from the database
 * helper. The collator then filters those rows by each role's notification flags and groups them
 * into PendingBPNotificationEmail objects by address or account name. Later, while each email is
 * prepared, every row gets a template chosen by its overdue or at-risk state and a token map
 * filled from its fields. The strategy's IsAtRisk also stores its answer on the row, and later
 * counting reads that stored value.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Database;
using Obnevio.Workflow.BusinessProcess;
using CommonWorkflowStrings = Obnevio.Workflow.CommonWorkflowStrings;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    internal class DefaultPendingNotificationStrategyExecutor : INotificationStepProvider, INotificationEmailCollator, INotificationTokenProvider, IBPNotificationTemplateProvider, INotificationTemplateProvider
    {
        IEnumerable<StepNotificationData> INotificationStepProvider.GetStepNotificationData(PendingNotificationStrategy strategy)
        {
            // The helper is disposed as soon as GetNotificationData returns.
            using (BusinessProcessDBHelper helper = new BusinessProcessDBHelper())
            {
                return helper.GetNotificationData();
            }
        }

        /// <summary>
        /// Filters the rows and groups the survivors into emails, so one recipient receives a
        /// single digest no matter how many steps are waiting on them.
        /// </summary>
        ICollection<PendingEmail> INotificationEmailCollator.CollateResultsAndCreateEmails(IEnumerable<StepNotificationData> data, PendingNotificationStrategy strategy)
        {
            // Step and role pairs already placed in an email, compared without regard to case, so
            // a row that repeats a pair is dropped.
            HashSet<string> notifiedStepRoles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Emails are keyed by recipient address, or by account name when a row has no address;
            // these keys are compared case-sensitively.
            Dictionary<string, PendingEmail> emails = new Dictionary<string, PendingEmail>();
            foreach (StepNotificationData notification in data)
            {
                string address = notification.EmailAddress;
                // For example, step 12 with role 3 gives the key 12_3.
                string stepRoleKey = string.Format("{0}_{1}", notification.StepId, notification.RoleId);
                // The pair is recorded only when the flag check passes, because && stops early; a
                // row that fails leaves its pair free for a later row.
                if (ShouldNotifyParticipant(notification, strategy) && notifiedStepRoles.Add(stepRoleKey))
                {
                    PendingEmail email = null;
                    PendingBPNotificationEmail newEmail = null;

                    // A row without an address can only be matched to a recipient through its
                    // account name.
                    if (string.IsNullOrWhiteSpace(address))
                    {
                        if (!emails.TryGetValue(notification.AccountName, out email))
                        {
                            // No email is keyed by this account name, so scan for one stored under
                            // an address whose AccountName matches.
                            foreach (PendingEmail existing in emails.Values)
                            {
                                PendingBPNotificationEmail existingEmail = existing as PendingBPNotificationEmail;
                                if (existingEmail != null && existingEmail.AccountName == notification.AccountName)
                                {
                                    email = existing;
                                    break;
                                }
                            }
                        }
                        // A new email created here has no ToAddress; Send refuses it unless a
                        // later row for the same account supplies an address.
                        if (email == null)
                        {
                            newEmail = strategy.CreateEmail();
                            email = newEmail;
                            newEmail.IsFromAccountName = true;
                            newEmail.DisplayName = notification.DisplayName;
                            newEmail.AccountName = notification.AccountName;
                            emails[newEmail.AccountName] = email;
                        }

                    }
                    else
                    {
                        // A row with an address first looks for an email under that address, then
                        // for an account-keyed email opened earlier without an address.
                        if (!emails.TryGetValue(address, out email))
                        {
                            if (!emails.TryGetValue(notification.AccountName, out email))
                            {
                                newEmail = strategy.CreateEmail();
                                email = newEmail;
                                newEmail.IsFromAccountName = true;
                                email.ToAddress = address;
                                newEmail.AccountName = notification.AccountName;
                                newEmail.DisplayName = notification.DisplayName;
                                emails[address] = email;

                            }
                        }

                        // Reaching here with no new email means an existing one was found; it is
                        // cast back so its address can be checked.
                        if (newEmail == null && email != null)
                        {
                            newEmail = email as PendingBPNotificationEmail;
                        }
                        if (newEmail != null)
                        {
                            // Fills in an email that was opened from an address-less row. Example:
                            // account A first arrives with a blank address and gets an email keyed
                            // A; a later row for A with address a@x finds it through the A key and
                            // sets ToAddress to a@x.
                            if (newEmail.IsFromAccountName && string.IsNullOrEmpty(email.ToAddress))
                            {
                                email.ToAddress = address;
                            }
                        }

                    }
                    // Every branch above leaves email set, so each accepted row lands in exactly
                    // one email.
                    email.AddNotification(notification);
                }
            }

            return emails.Values;
        }

        /// <summary>
        /// Builds the values for the template tokens, with token names matched without regard to
        /// case. Start and due times are converted to local time, and the durations are measured
        /// against DateTime.Now at the moment the map is built.
        /// </summary>
        IDictionary<string, object> INotificationTokenProvider.CreateTokenMap(StepNotificationData notification, PendingNotificationStrategy strategy)
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "Step Name", notification.StepName},
                { "Step Start Time", notification.StartDate.ToLocalTime() },
                { "Step Duration", CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(DateTime.Now - notification.StartDate.ToLocalTime(), 2, false) },
                { "Role Name", notification.RoleName },
                { "Due Date", this.FormatDueDate(notification.DueDate) },
                { "Is Overdue", notification.IsOverDue },
                { "Status", notification.Status },
                { "Instance Name", notification.ProcessName },
                { "Instructions", notification.Instructions },
                { "Time Until Due", this.FormatTimeUntilDue(notification.DueDate, DateTime.Now) }
            };
        }

        /// <summary>
        /// Picks one template per row, checking in order: overdue, then at risk, then pending. If
        /// the template system is missing or has no template of the chosen type, it falls back to a
        /// built-in default.
        /// </summary>
        NotificationTemplateXmlDocument IBPNotificationTemplateProvider.GetTemplate(StepNotificationData notificationData, PendingNotificationStrategy strategy)
        {
            NotificationTemplateXmlDocument template = null;
            NotificationTemplateSystem templateSystem = ServerApplication.GetSystem<NotificationTemplateSystem>();
            if (templateSystem != null)
            {
                if (notificationData.IsOverDue)
                {
                    // Only the first template of each type is taken.
                    foreach (var overdueTemplate in templateSystem.GetTemplate(NotificationTemplateXmlDocument.TemplateType.Overdue))
                    {
                        template = overdueTemplate;
                        break;
                    }

                }
                else if (strategy.IsAtRisk(notificationData))
                {
                    // Reaching this branch means strategy.IsAtRisk returned true; that call also
                    // rewrote the row's IsAtRisk flag.
                    foreach (var atRiskTemplate in templateSystem.GetTemplate(NotificationTemplateXmlDocument.TemplateType.AtRisk))
                    {
                        template = atRiskTemplate;
                        break;
                    }
                }
                else
                {
                    foreach (var pendingTemplate in templateSystem.GetTemplate(NotificationTemplateXmlDocument.TemplateType.Pending))
                    {
                        template = pendingTemplate;
                        break;
                    }
                }
            }

            // The fallback is marked as an Admin template named Default and is built from the
            // default text and HTML resources.
            if (template == null)
            {
                template = new NotificationTemplateXmlDocument
                {
                    TemplateFlags = NotificationTemplateXmlDocument.OptionFlags.Admin,
                    TemplateName = "Default",
                    TemplateHTMLText = (this as INotificationTemplateProvider).GetDefaultHtmlTemplate(),
                    TemplateText = (this as INotificationTemplateProvider).GetDefaultTextTemplate(),
                    TemplateCSS = (this as INotificationTemplateProvider).GetDefaultCssTemplate()
                };
            }
            return template;
        }


        string INotificationTemplateProvider.GetDefaultTextTemplate()
        {
            return CommonWorkflowStrings.DefaultPendingNotificationTemplateText;
        }

        string INotificationTemplateProvider.GetDefaultHtmlTemplate()
        {
            return CommonWorkflowStrings.DefaultPendingNotificationTemplateHtml;
        }

        string INotificationTemplateProvider.GetDefaultCssTemplate()
        {
            // The built-in default carries no stylesheet.
            return string.Empty;
        }


        /// <summary>
        /// Returns a local DateTime when a due date exists, otherwise the no-due-date string, which
        /// is why the result type is object.
        /// </summary>
        private object FormatDueDate(DateTime? dateTimeInUTCTime)
        {
            if (dateTimeInUTCTime.HasValue)
            {
                return dateTimeInUTCTime.Value.ToLocalTime();
            }
            else
            {
                return CommonWorkflowStrings.StepHasNoDueDate;
            }
        }

        /// <summary>
        /// Example: a due date 3 hours ahead gives the short span text for 3 hours; a due date 2
        /// hours past gives the span text followed by the Ago string.
        /// </summary>
        private object FormatTimeUntilDue(DateTime? dateTimeInUTCTime, DateTime nowInLocalTime)
        {
            if (dateTimeInUTCTime.HasValue)
            {
                var dueDateTimeInLocalTime = dateTimeInUTCTime.Value.ToLocalTime();
                if (dueDateTimeInLocalTime > nowInLocalTime)
                {
                    return CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(dueDateTimeInLocalTime - nowInLocalTime, 2, false);
                }
                else
                {
                    // A due time equal to now also lands here and yields a zero span followed by
                    // the Ago string.
                    var timeDiff = nowInLocalTime - dueDateTimeInLocalTime;
                    return $"{CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(timeDiff, 2, false)} {CommonWorkflowStrings.Ago}";
                }
            }
            else
            {
                return CommonWorkflowStrings.StepHasNoDueDate;
            }
        }

        /// <summary>
        /// Decides from the role's notification flags whether a row should be sent. The checks run
        /// in order Overdue, AtRisk, Pending, and the first matching flag wins.
        /// </summary>
        private bool ShouldNotifyParticipant(StepNotificationData stepData, PendingNotificationStrategy strategy)
        {
            RoleNotificationOptions options = (RoleNotificationOptions)stepData.RoleFlags;
            if (options == RoleNotificationOptions.None)
                return false;

            // For an overdue row this returns before IsAtRisk runs, so that row's IsAtRisk flag is
            // left unset.
            if (stepData.IsOverDue && options.HasFlag(RoleNotificationOptions.Overdue))
                return true;

            if (strategy.IsAtRisk(stepData) && options.HasFlag(RoleNotificationOptions.AtRisk))
                return true;

            // Pending on its own lets any row through whatever its state; for example, an overdue
            // step whose role sets only Pending is still notified.
            if (options.HasFlag(RoleNotificationOptions.Pending))
                return true;

            return false;
        }
    }
}
