/*
 * Builds the subject, HTML body and plain-text body of an e-mail about a terminated workflow
 * instance, reading all instance data from the WorkflowCompletionHandlerContext given to the
 * constructor. GetCSS supplies the stylesheet for the HTML version, and PrepareEmailForSend fills
 * the inherited Subject, HtmlBody and TextBody. EmailPrefix must be set before PrepareEmailForSend
 * runs, or the subject goes out without it. Each section is written to both bodies in the same
 * order, with the HTML copy passed through HtmlEncode for most text.
 */
using System.Linq;
using System.Text;
using Obnevio.Workflow.Runtime.Timers.Commands;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Builds the e-mail that reports a terminated workflow instance.
    /// </summary>
    class TerminatedInstanceEmail : PendingSmtpEmail
    {
        /// <summary>
        /// Kept for the lifetime of the e-mail; PrepareEmailForSend reads the display name,
        /// workflow name, instance id, reason and tracked items from it.
        /// </summary>
        private WorkflowCompletionHandlerContext context;

        /// <summary>
        /// Gets or sets the EmailPrefix.
        /// </summary>
        public string EmailPrefix { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TerminatedInstanceEmail"/> class.
        /// </summary>
        public TerminatedInstanceEmail(WorkflowCompletionHandlerContext workflowCompletionHandlerContext)
        {
            context = workflowCompletionHandlerContext;
        }

        /// <summary>
        /// Get the custom css to create the email.
        /// </summary>
        /// <returns>The css.</returns>
        public override string GetCSS()
        {
            StringBuilder style = new StringBuilder();
            style.AppendLine("<style type=\"text/css\">");
            style.AppendLine("body { font-family: \"Lucida Sans Unicode\", \"Lucida Grande\", Sans-Serif; font-size: 12px; margin: 45px; width: 480px; text-align: left; border-collapse: collapse; }  ");
            style.AppendLine("p { font-family: \"Lucida Sans Unicode\", \"Lucida Grande\", Sans-Serif; font-size: 12px; width: 480px; text-align: left; border-collapse: collapse; }");
            style.AppendLine("td { padding: 8px; color: #669; }");
            style.AppendLine(".odd { background: #e8edff;  }");
            style.AppendLine(".small { background: #e8edff; font-family: \"Lucida Sans Unicode\", \"Lucida Grande\", Sans-Serif; font-size: 8px; }");
            style.AppendLine("</style>");
            return style.ToString();
        }

        /// <summary>
        /// Prepares the contents of the email.
        /// </summary>
        /// <param name="strategy">The strategy being used.</param>
        public override void PrepareEmailForSend(INotificationStrategy strategy)
        {
            // The subject grows in two steps: the prefix goes in front, then the entry tag goes at
            // the end, so the prefix "[Prod]" and entry 42 give "[Prod] <subject> [Entry ID 42]".
            string subjectText = string.Format(CommonWorkflowStrings.AnInstanceWasTerminated, context.WorkflowDisplayName);

            // Add email prefix if it exists            
            if (!string.IsNullOrEmpty(EmailPrefix))
            {
                // A null or empty prefix leaves the subject unchanged, so no leading space is
                // added.
                subjectText = string.Format("{0} {1}", EmailPrefix, subjectText);
            }

            EntryInformation82 entryInfo = context.GetWorkflowProperty<EntryInformation82>(EntryInformation82.EntryInformationProperty);
            // The entry tag is skipped when the property is absent or its Id is zero or negative.
            if ((entryInfo != null) && (entryInfo.Id > 0))
            {
                string entryId = string.Format("Entry ID {0}", entryInfo.Id);
                subjectText = string.Format("{0} [{1}]", subjectText, entryId);
            }

            // Falls back to the Unknown text when the instance has no Initiator property.
            string userName = CommonWorkflowStrings.Unknown;
            Initiator initiator = context.GetWorkflowProperty<Initiator>(Initiator.InitiatorProperty);
            if (initiator != null)
            {
                userName = initiator.Name;
            }

            this.Subject = subjectText;

            // The same intro string feeds both bodies; only the HTML copy is encoded.
            string bodyIntroText = string.Format(CommonWorkflowStrings.TerminatedInstanceIntro, userName, context.WorkflowDisplayName);
            this.HtmlBody.Append(string.Format("<p>{0}</p>", HtmlEncode(bodyIntroText)));
            this.TextBody.AppendLine(bodyIntroText);

            // add the reason to the email
            string reasonText = string.Format("{0}: {1}", CommonWorkflowStrings.Reason, context.SuspendOrTerminateMessage);
            this.HtmlBody.Append(string.Format("<p>{0}</p>", HtmlEncode(reasonText)));
            this.TextBody.AppendLine(reasonText);

            // add the URL to the instance
            string url = ServerApplication.GetUrlToInstance(context.WorkflowName, context.InstanceId);
            // The link text is encoded but the URL is inserted into the href as returned by
            // GetUrlToInstance.
            this.HtmlBody.AppendLine(string.Format("<a href=\"{0}\">{1}</a>", url, HtmlEncode(CommonWorkflowStrings.ClickToViewInstance)));
            this.TextBody.AppendLine(string.Format("{1}: {0}", url, CommonWorkflowStrings.ClickToViewInstance));

            this.HtmlBody.AppendLine("<br>");
            this.TextBody.AppendLine();

            // Add the tracked items for debugging
            if (context.TrackedItems != null && context.TrackedItems.Count > 0 && context.IncludeTokensInEmail)
            {
                // This section is written only when tracked items exist and IncludeTokensInEmail
                // is set, so it can be left out of the e-mail entirely.
                this.HtmlBody.AppendLine(string.Format("<h3>{0}</h3>", HtmlEncode(CommonWorkflowStrings.DebuggingData)));
                this.HtmlBody.AppendLine("<br>");
                this.HtmlBody.AppendLine("<table>");
                this.HtmlBody.AppendLine(string.Format("<tr><th>{0}</th><th>{1}</th></tr>", CommonWorkflowStrings.Token, CommonWorkflowStrings.Values));
                this.TextBody.AppendLine(CommonWorkflowStrings.DebuggingData + ":");
                this.TextBody.AppendLine(string.Format("{0}\t{1}", CommonWorkflowStrings.Token, CommonWorkflowStrings.Values));

                // Counts only the rows actually written, so the striping alternates over visible
                // rows.
                int count = 0;

                foreach (WorkflowCompletionHandlerContext.TrackedItem trackedItem in context.TrackedItems)
                {
                    // Items with a null or empty Extension are skipped and do not advance count;
                    // rows written at count 0, 2, 4 get the odd class.
                    if (!string.IsNullOrEmpty(trackedItem.Extension))
                    {
                        this.HtmlBody.AppendLine(string.Format("<tr {0}>", (count % 2 == 0) ? "class = \"odd\"" : string.Empty));
                        this.HtmlBody.AppendLine(string.Format("<td>{0}</td>", HtmlEncode(trackedItem.Extension)));
                        this.HtmlBody.AppendLine(string.Format("<td>{0}</td>", HtmlEncode(trackedItem.Data)));
                        this.HtmlBody.AppendLine("</tr>");
                        // The text body uses a tab between token and value, matching the header
                        // line above.
                        this.TextBody.AppendLine(string.Format("{0}\t{1}", trackedItem.Extension, trackedItem.Data));
                        count++;
                    }
                }

                // Only the HTML body needs closing; the text section ends with its last row.
                this.HtmlBody.AppendLine("</table>");
            }
        }
    }
}
