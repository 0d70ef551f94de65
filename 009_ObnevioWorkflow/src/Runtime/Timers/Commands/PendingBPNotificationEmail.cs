/*
 * Builds and sends one digest email for a recipient from the step notifications collated into it.
 * PrepareEmailForSend sorts the notifications and counts the overdue and at-risk ones. It then
 * composes the subject and renders each notification through its chosen template into the HTML and
 * text bodies. Send then requires a recipient address before handing off to the SMTP base.
 * Templates and token values come from the providers of the owning PendingNotificationStrategy.
 */
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using CommonWorkflowStrings = Obnevio.Workflow.CommonWorkflowStrings;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    internal class PendingBPNotificationEmail : PendingSmtpEmail
    {
        public PendingBPNotificationEmail() : base() { }
        public PendingBPNotificationEmail(PendingNotificationStrategy strategy)
        {
            this.Strategy = strategy;
        }

        public PendingBPNotificationEmail(IEnumerable<StepNotificationData> notificationData, PendingNotificationStrategy creationStrategy) : base()
        {
            this.AddNotifications(notificationData);
            this.Strategy = creationStrategy;
            
        }

        public PendingNotificationStrategy Strategy { get; set; }

        /// <summary>
        /// Set by the collator on every email it creates.
        /// </summary>
        public bool IsFromAccountName { get; set; }

        public string AccountName { get; set; }

        public int OverDueCount { get; set; }

        public int AtRiskCount { get; set; }

        public NotificationTemplateXmlDocument AtRiskTemplate { get; set; }

        public NotificationTemplateXmlDocument OverdueTemplate { get; set; }

        public NotificationTemplateXmlDocument PendingTemplate { get; set; }

        /// <summary>
        /// Sorting and counting must run before any body text is rendered. The subject is built
        /// from the existing Subject, or from the digest resource string when Subject is empty.
        /// </summary>
        public override void PrepareEmailForSend(INotificationStrategy notificationStrategy)
        {
            PendingNotificationStrategy strategy = notificationStrategy as PendingNotificationStrategy;
            // Any other strategy type leaves the email untouched.
            if (strategy == null)
            {
                return;
            }

            List<StepNotificationData> notifications = GetNotifications<StepNotificationData>();
            // Sorting controls the order in which the notification sections appear in both bodies.
            notifications.Sort(strategy.Sorter);

            this.OverDueCount = 0;

            foreach (StepNotificationData notification in notifications)
            {
                if (notification.IsOverDue)
                {
                    this.OverDueCount++;
                }
                else if (notification.IsAtRisk)
                {
                    // Reads the IsAtRisk value the strategy stored on the row during collation;
                    // overdue rows are counted only as overdue.
                    this.AtRiskCount++;
                }
            }

            string subject = this.Subject;

            if (string.IsNullOrEmpty(subject))
            {
                subject = CommonWorkflowStrings.BusinessProcessDigest;
            }
            // For example, 3 notifications give "3 " followed by the plural pending-tasks string,
            // all in lower case.
            string digestString = $"{NotificationCount} {(NotificationCount == 1 ? CommonWorkflowStrings.TaskPendingEmailSubject : CommonWorkflowStrings.TasksPendingEmailSubject)}";
            digestString = digestString.ToLowerInvariant();

            // Each count appears only when it is above zero and its server option is switched on.
            // Example: 1 overdue and 2 at risk, with both options on, add "(1 overdue, 2 at risk)"
            // using the resource words.
            if (AtRiskCount > 0 || OverDueCount > 0)
            {
                OptionsSystem optionSystem = ServerApplication.GetOptions();
                var subOptionsList = new List<string>(); 

                if (OverDueCount > 0 && (bool)optionSystem.GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.ShowOverdueCountInNotificationSubject))
                {
                    subOptionsList.Add($"{OverDueCount} {CommonWorkflowStrings.Overdue.ToLowerInvariant()}");
                }
                if (AtRiskCount > 0 && (bool)optionSystem.GetServerOption(Obnevio.Workflow.ComponentModel.WorkflowServerOptionType.ShowAtRiskCountInNotificationSubject))
                {
                    subOptionsList.Add($"{AtRiskCount} {CommonWorkflowStrings.AtRisk.ToLowerInvariant()}");
                }

                // Add the items to the digestString in parentheses and join the sub options with a comma   
                if (subOptionsList.Count > 0)
                {
                    digestString = $"{digestString} ({string.Join(", ", subOptionsList)})";
                }
            }

            // Example result: the digest subject, a dash, then the count text.
            subject = $"{subject} - {digestString}";

            this.Subject = subject;
            // The on-behalf line is written ahead of every notification section in both bodies.
            if (this.IncludeOnBehalfMessage)
            {
                string onBehalfMessage = string.Format(CommonWorkflowStrings.EmailOnBehalfOf, this.AccountName);
                this.HtmlBody.AppendLine(onBehalfMessage);
                this.TextBody.AppendLine(onBehalfMessage);
            }

            foreach (StepNotificationData notification in notifications)
            {
                AppendMessageToBody(notification, strategy);
            }
        }

        public override void Send(EmailServerProperties emailServer, INotificationStrategy strategy)
        {
            // A digest whose rows never supplied an address is refused here, with the account name
            // passed into the error.
            if (string.IsNullOrEmpty(ToAddress))
                throw WER.NewException(718, new object[] { AccountName });

            base.Send(emailServer, strategy);
        }

        public void AppendMessageToBody(StepNotificationData result, PendingNotificationStrategy strategy)
        {
            // Relies on BPTemplateProvider being non-null, meaning the strategy's template
            // provider implements IBPNotificationTemplateProvider.
            NotificationTemplateXmlDocument templateToUse = strategy.BPTemplateProvider.GetTemplate(result, strategy);
            ProcessTokensInTemplate(result, templateToUse, strategy);
        }



        /// <summary>
        /// Fills the template's tokens from the row's token map, resolving the text version first
        /// and then the HTML version. Both passes reuse the same options and results objects, so
        /// each ResultText must be read before the next resolve.
        /// </summary>
        private void ProcessTokensInTemplate(StepNotificationData result, NotificationTemplateXmlDocument template, PendingNotificationStrategy strategy)
        {
            IDictionary<string, object> tokenMap = strategy.TokenProvider.CreateTokenMap(result, strategy);
            WorkflowTokenManager manager = new WorkflowTokenManager();
            ResolveTokenOptions options = new ResolveTokenOptions();
            options.ResolveMethod = ResolveTokenMethod.Basic;
            options.Text = template.TemplateText;
            options.CustomTokens = tokenMap;
            ResolveTokenResults results = new ResolveTokenResults();
            manager.ResolveToText(options, results);
            string textVersion = results.ResultText;

            options.Text = template.TemplateHTMLText;
            manager.ResolveToText(options, results);
            string htmlVersion = results.ResultText;

            if (string.IsNullOrWhiteSpace(template.TemplateCSS))
            {
                template.TemplateCSS = string.Empty;
            }
            // A blank stylesheet is stored as an empty string under the template id, so rows that
            // share a template overwrite a single entry.
            this.CSS[template.TemplateId] = template.TemplateCSS;
            this.HtmlBody.AppendLine(htmlVersion);
            this.TextBody.AppendLine(textVersion);
        }

        private void AppendToBody(string formatString, params object[] args)
        {
            // string.Format runs only when arguments are given, so braces in a plain message are
            // left as they are.
            if (args.Length > 0)
            {
                formatString = string.Format(formatString, args);
            }
            this.HtmlBody.AppendLine(formatString);
            this.TextBody.AppendLine(formatString);
        }
    }
}
