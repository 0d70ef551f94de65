/*
 * Assembles the body and subject of one recipient's terminated-workflow digest from the
 * WorkflowReport notifications added to it. PrepareEmailForSend sorts the reports by name and
 * writes a heading with the search start time. It follows this with a linked table of contents
 * giving instance counts, each report's pre-rendered HTML and text sections, and a footer. It
 * reads SearchRun from the strategy, so the strategy's GetNotifications must run first. The
 * subject is built last from the collected prefixes and the total instance count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;

namespace Obnevio.Workflow.Runtime.Timers.Commands.TerminationEmail
{
    class TerminatedWorkflowEmail : PendingSmtpEmail
    {
        /// <summary>
        /// Global subject prefix, set by the strategy when it creates the email; it is merged with
        /// the per-workflow prefixes.
        /// </summary>
        public string Prefix
        {
            get;
            set;
        }

        public override string GetCSS()
        {
            StringBuilder css = new StringBuilder();
            css.AppendLine("<style type=\"text/css\">");
            css.AppendLine("body { font-family: \"Lucida Sans Unicode\", \"Lucida Grande\", Sans-Serif; font-size: 12px; margin: 45px; width: 480px; text-align: left; border-collapse: collapse; }  ");
                css.AppendLine("p { font-family: \"Lucida Sans Unicode\", \"Lucida Grande\", Sans-Serif; font-size: 12px; width: 480px; text-align: left; border-collapse: collapse; }");
                css.AppendLine("td { padding: 8px; color: #669; }");
                css.AppendLine(".odd { background: #e8edff;  }");
                css.AppendLine(".small { background: #e8edff; font-family: \"Lucida Sans Unicode\", \"Lucida Grande\", Sans-Serif; font-size: 8px; }");
            css.AppendLine("</style>");
            return css.ToString();
        }

        public override void PrepareEmailForSend(INotificationStrategy strategy)
        {
            // The strategy is expected to be a TerminatedWorkflowNotificationStrategy, whose
            // SearchRun supplies the start of the reported period.
            TerminatedWorkflowNotificationStrategy terminatedNotificationStrategy = strategy as TerminatedWorkflowNotificationStrategy;

            List<WorkflowReport> workflowReports = GetNotifications<WorkflowReport>();
            workflowReports.Sort(CompareReports);

            int total = 0;

            var endTime = Obnevio.Workflow.CommonWorkflowSR.Convert.GetShortDateTimeString(terminatedNotificationStrategy.SearchRun.ToLocalTime());
            string HtmlPreamble = string.Format(CommonWorkflowStrings.WorkflowsTerminatedSince, endTime);
            // The time zone name is chosen by whether the search start falls in daylight saving
            // time, and it is appended after the formatted time.
            HtmlPreamble += string.Format(" {0}", TimeZone.CurrentTimeZone.IsDaylightSavingTime(terminatedNotificationStrategy.SearchRun) ? TimeZone.CurrentTimeZone.DaylightName : TimeZone.CurrentTimeZone.StandardName);

            this.HtmlBody.AppendLine("<a name=\"top\" />");
            this.HtmlBody.AppendLine(string.Format("<h3>{0}</h3><ul>",HtmlEncode(HtmlPreamble)));

            this.TextBody.AppendLine(HtmlPreamble);

            // The set ignores case, so prefixes that differ only in case appear once in the
            // subject.
            HashSet<string> prefixes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(Prefix))
                prefixes.Add(Prefix);

            foreach (var wkRpt in workflowReports)
            {
                // Counts every terminated instance, including those the per-workflow limit cuts
                // from the tables, so the subject reflects the full number.
                total += wkRpt.TerminatedInstances.Count;
                string instanceLabel = wkRpt.TerminatedInstances.Count == 1 ? CommonWorkflowStrings.Instance : CommonWorkflowStrings.Instances;
                // The link target matches the anchor "WF" plus SafeName that is written before
                // each section below.
                this.HtmlBody.AppendLine(string.Format("<li><a href=\"#WF{0}\">{1} ({2} {3})</a></li>", wkRpt.SafeName, HtmlEncode(wkRpt.WorkflowName), wkRpt.TerminatedInstances.Count, HtmlEncode(instanceLabel)));

                this.TextBody.AppendLine(string.Format("{0} ({1} {2})", wkRpt.WorkflowName, wkRpt.TerminatedInstances.Count, instanceLabel));

                if (!string.IsNullOrEmpty(wkRpt.Prefix))
                    prefixes.Add(wkRpt.Prefix);
            }
            this.HtmlBody.AppendLine("</ul>");
            this.TextBody.AppendLine();
            this.TextBody.AppendLine();

            foreach (var wkRpt in workflowReports)
            {
                // Reports whose bodies were never generated get no section.
                if (!string.IsNullOrEmpty(wkRpt.TextBody))
                {
                    this.TextBody.AppendLine(wkRpt.WorkflowName);
                    this.TextBody.AppendLine("---------------------");
                    this.TextBody.AppendLine(wkRpt.TextBody);
                }
                if (!string.IsNullOrEmpty(wkRpt.HtmlBody))
                {
                    this.HtmlBody.AppendLine(string.Format("<h3><a name=\"WF{0}\" /a>{1}</h3>", wkRpt.SafeName, HtmlEncode(wkRpt.WorkflowName)));
                    this.HtmlBody.AppendLine(wkRpt.HtmlBody);
                }
            }


            this.HtmlBody.AppendLine();
            this.HtmlBody.AppendLine(string.Format("<p class=\"small\"><a href=\"{0}\">{1}</a></p>", ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.WorkflowWebServicesUriBase), HtmlEncode(CommonWorkflowStrings.GeneratedByObnevioWorkflow)));
            this.TextBody.AppendLine(CommonWorkflowStrings.GeneratedByObnevioWorkflow);

            // Prefixes are joined with spaces. With no prefixes the result is empty, and the Trim
            // below removes the leading space from the subject.
            string prefix = string.Join(" ", prefixes).Trim();
            // Singular wording is used only for exactly one instance; a total of 0 or 3 uses the
            // plural format with the count.
            if (total != 1)
            {
                Subject = prefix + " " + string.Format(CommonWorkflowStrings.WorkflowsTerminatedSinceSubject, total, endTime);
            }
            else
            {
                Subject = prefix + " " + string.Format(CommonWorkflowStrings.WorkflowTerminatedSinceSubject, endTime);
            }

            if (Subject != null)
            {
                Subject = Subject.Trim();
            }
        }

        /// <summary>
        /// Orders by display name with a culture-sensitive comparison; this order sets both the
        /// table of contents and the sections.
        /// </summary>
        private static int CompareReports(WorkflowReport x, WorkflowReport y)
        {
            return string.Compare(x.WorkflowName, y.WorkflowName);
        }
    }
}
