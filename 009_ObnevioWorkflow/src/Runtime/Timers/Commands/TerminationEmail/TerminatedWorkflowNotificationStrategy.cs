/*
 * Finds workflow instances terminated since the timer's last run and turns them into per-recipient
 * digest emails. GetNotifications queries from lastRun and records searchRun and timeRunning,
 * which bound the reported period. CollateNotifications filters reports by per-workflow options,
 * renders each report's tables once, and groups reports by recipient into TerminatedWorkflowEmail
 * instances. SendEmail advances lastRun, so these calls rely on shared state and must happen in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Obnevio.Workflow.Database;
using Obnevio.Workflow.ComponentModel.Objects;
using System.Collections;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using System.Data.SqlTypes;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Runtime.Timers.Commands.TerminationEmail
{
	class TerminatedWorkflowNotificationStrategy : NotificationStrategyBase
	{
		/// <summary>
		/// Start of the search window; it moves to the current time on each SendEmail call.
		/// </summary>
		DateTime lastRun;
		/// <summary>
		/// Snapshot of lastRun taken at query time; the email heading reads it after lastRun may
		/// have moved.
		/// </summary>
		DateTime searchRun;
		/// <summary>
		/// End of the window used in the overflow search link; it is reset when the query runs.
		/// </summary>
		DateTime timeRunning = DateTime.UtcNow;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public TerminatedWorkflowNotificationStrategy(DateTime? lastRun)
		{
			// With no previous run, the window starts at midnight UTC of the current day.
			this.lastRun = lastRun ?? DateTime.UtcNow.Date;
			this.timeRunning = DateTime.UtcNow;
		}

		public DateTime LastRun
		{
			get
			{
				return lastRun;
			}
		}

		public DateTime SearchRun
		{
			get
			{
				return searchRun;
			}
		}
		public override IEnumerable GetNotifications()
		{

			using (WorkflowReportDBHelper dbHelper = new WorkflowReportDBHelper())
			{
				// Clamps to the smallest value a SQL Server datetime accepts, so a
				// DateTime.MinValue last run still gives a valid query parameter.
				if (lastRun < SqlDateTime.MinValue.Value)
				{
					lastRun = SqlDateTime.MinValue.Value;
				}
				searchRun = lastRun;
				timeRunning = DateTime.UtcNow;
				return dbHelper.GetTerminatedWorkflowsSinceTime(lastRun);
			}
		}

		public override ICollection<PendingEmail> CollateNotifications(IEnumerable notifications)
		{
			HashSet<string> sentNotifications = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			Dictionary<string, PendingEmail> buildingMessages = new Dictionary<string, PendingEmail>();
			IEnumerable<WorkflowReport> workflowReports = notifications as IEnumerable<WorkflowReport>;

			var optionSystem = ServerApplication.GetOptions();

			if (workflowReports != null)
			{
				string webSiteRoot = ((string)optionSystem.GetServerOption(WorkflowServerOptionType.WorkflowWebServicesUriBase));

				// Normalizes the root to end in "/#/". A root ending in "wf" becomes "wf/#/", one
				// ending in "/" gains only "#/", and one already ending in "#/" is left unchanged.
				if (!string.IsNullOrEmpty(webSiteRoot))
				{
					if (!webSiteRoot.EndsWith("/"))
						webSiteRoot += "/";

					if (!webSiteRoot.EndsWith("#/"))
						webSiteRoot += "#/";
				}

				string prefix = (string)optionSystem.GetServerOption(WorkflowServerOptionType.GlobalTerminationEmailPrefix);
				int maxInstances = (int)optionSystem.GetServerOption(WorkflowServerOptionType.NumberOfInstancesPerTerminatedEmail_Global);

				foreach (var report in workflowReports)
				{
					report.WorkflowName = ServerApplication.Instance.GetWorkflowDisplayName(report.WorkflowID);

					if (string.IsNullOrEmpty(report.WorkflowName))
						continue;

					bool sendEmail = (bool)optionSystem.GetWorkflowOption(report.WorkflowID, WorkflowServerOptionType.SendEmailOnTermination, true);
					if (!sendEmail)
						continue;

					// A per-workflow limit above zero overrides the global limit; zero or less
					// keeps the global value.
					int max = maxInstances;
					int workflowMax = (int)optionSystem.GetWorkflowOption(report.WorkflowID, WorkflowServerOptionType.NumberOfInstancesPerTerminatedEmail, true);
					if (workflowMax > 0)
						max = workflowMax;

					report.SafeName = CodeIdentifier.MakeValid(report.WorkflowName);

					report.Prefix = (string)optionSystem.GetWorkflowOption(report.WorkflowID, WorkflowServerOptionType.TerminatedEmailSubjectPrefix, true);

					HashSet<string> mailTo = DefaultWorkflowCompletionHandler.GetPeopleToMailForWorkflow(optionSystem, report.WorkflowID);

					// no need to send an email, if no one wants one.
					if (mailTo.Count == 0)
						continue;

					// Bodies are rendered once per report and shared by the emails of all its
					// recipients.
					report.HtmlBody = GenerateHtmlBody(report, max, webSiteRoot);
					report.TextBody = GenerateTextBody(report, max);

					foreach (string emailAddress in mailTo)
					{
						// The key joins address and workflow id, so a repeated pair is dropped.
						// This set ignores case, so two spellings of one address that differ only
						// in case receive the report once.
						var identifier = string.Format("{0}|||{1}", emailAddress, report.WorkflowID);
						if (sentNotifications.Add(identifier))
						{
							PendingEmail pendingMessage;

							// Each address gets one email that collects all of its reports; this
							// dictionary's keys are case-sensitive.
							if (!buildingMessages.TryGetValue(emailAddress, out pendingMessage))
							{
								pendingMessage = new TerminatedWorkflowEmail() { Prefix = prefix };
								pendingMessage.ToAddress = emailAddress;
								buildingMessages[emailAddress] = pendingMessage;
							}
							pendingMessage.AddNotification(report);
						}
					}
				}
			}

			return buildingMessages.Values;
		}

		/// <summary>
		/// Builds the tab-separated text table, one row per instance up to the limit. Each row
		/// holds the row number, initiator, end time with duration, latest error with its activity,
		/// the business process name or instance id, and a link. Missing values print as the
		/// Unknown string.
		/// </summary>
		private string GenerateTextBody(WorkflowReport report, int maxInstancesPerWorkflow)
		{
			StringBuilder text = new StringBuilder();
			int total = 0;

			text.AppendLine(string.Format("#\t{0}\t{1}\t{2}\t{3}", CommonWorkflowStrings.Initiator, CommonWorkflowStrings.EndTime, CommonWorkflowStrings.Error, CommonWorkflowStrings.Instance));
			foreach (var instance in report.TerminatedInstances)
			{
				string instanceLink = ServerApplication.GetUrlToInstance(report.WorkflowName, instance.InstanceID);

				instance.CreateTokenMap(report);

				string internalLink = instance.InstanceID.ToString();
				if (!string.IsNullOrEmpty(instance.BPName))
				{
					internalLink = instance.BPName;
				}

				string errorActivity = null;
				string errorMessage = null;
				DateTime errorDate = DateTime.MinValue;
				if (instance.Errors != null)
				{
					foreach (var error in instance.Errors)
					{
						// Keeps the error with the latest Time. On equal times the earlier error
						// in the list wins, and an error stamped DateTime.MinValue is never
						// picked.
						if (error.Time > errorDate)
						{
							errorMessage = error.Error;
							errorDate = error.Time;

							// The activity follows the chosen error unless that error's activity
							// equals the report's SafeName and an activity was already recorded.
							// For example, errors at 10:00 in activity A and then 10:05 in the
							// SafeName activity give the 10:05 message with activity A.
							if (error.ActivityName != report.SafeName || errorActivity == null)
								errorActivity = error.ActivityName;
						}
					}
				}

				var endTime = CommonWorkflowSR.Convert.GetShortDateTimeString(instance.EndTime.ToLocalTime());

				if (string.IsNullOrEmpty(errorMessage))
					errorMessage = CommonWorkflowStrings.Unknown;

				if (string.IsNullOrEmpty(errorActivity))
					errorActivity = CommonWorkflowStrings.Unknown;
				else
					errorMessage = string.Format("{0} [{1}]", errorMessage, errorActivity);

				string startedBy = instance.UserName;
				if (string.IsNullOrEmpty(startedBy))
					startedBy = CommonWorkflowStrings.Unknown;

				endTime = string.Format("{0} [{1}]", endTime, Obnevio.Workflow.CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(instance.EndTime - instance.StartTime, 2, false));
				text.AppendFormat("{0}:\t", total + 1);
				text.AppendFormat("{0}\t", startedBy);
				text.AppendFormat("{0}\t", endTime);
				text.AppendFormat("{0}\t", errorMessage);
				text.AppendFormat("{0}\t", internalLink);
				text.AppendFormat("- {0}", instanceLink);
				text.AppendLine();

				++total;
				// The check comes after a row is written, so a limit of zero or less still shows
				// one row. With 5 instances and a limit of 3, three rows appear and the note
				// reports 2 not shown.
				if (total >= maxInstancesPerWorkflow)
					break;
			}

			if (total < report.TerminatedInstances.Count)
			{
				text.AppendLine(string.Format(CommonWorkflowStrings.SomeNumberOfInstancesWereNotShown, report.TerminatedInstances.Count - total));
			}

			return text.ToString();
		}

		/// <param name="workflowWebRoot">may be empty or null, otherwise it ends with the host and virtual directory.</param>
		private string GenerateHtmlBody(WorkflowReport report, int maxInstancesPerWorkflow, string workflowWebRoot)
		{
			// Builds the HTML table with the same rows and limit as the text table. Here, though,
			// missing values stay blank instead of showing Unknown, and the link text is the
			// business process name or the ViewDetails string, never the instance id.
			StringBuilder html = new StringBuilder();
			int total = 0;

			html.AppendLine("<table>");

			html.AppendLine(string.Format("<tr><th>#</th><th>{0}</th><th>{1}</th><th>{2}</th><th>{3}</th></tr>",
				HtmlEncode(CommonWorkflowStrings.Initiator),
				HtmlEncode(CommonWorkflowStrings.EndTime),
				HtmlEncode(CommonWorkflowStrings.Error),
				HtmlEncode(CommonWorkflowStrings.Instance)));

			foreach (var instance in report.TerminatedInstances)
			{
				string instanceLink = ServerApplication.GetUrlToInstance(report.WorkflowName, instance.InstanceID);

				instance.CreateTokenMap(report);

				string internalLink = instance.InstanceID.ToString();
				if (!string.IsNullOrEmpty(instance.BPName))
				{
					internalLink = instance.BPName;
				}
				else
				{
					internalLink = CommonWorkflowStrings.ViewDetails;
				}

				string errorActivity = null;
				string errorMessage = null;
				DateTime errorDate = DateTime.MinValue;
				if (instance.Errors != null)
				{
					foreach (var error in instance.Errors)
					{
						if (error.Time > errorDate)
						{
							errorMessage = error.Error;
							errorDate = error.Time;

							if (error.ActivityName != report.SafeName || errorActivity == null)
								errorActivity = error.ActivityName;
						}
					}
				}

				var endTime = CommonWorkflowSR.Convert.GetShortDateTimeString(instance.EndTime.ToLocalTime());

				if (!string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(errorActivity))
					errorMessage = string.Format("{0} [{1}]", errorMessage, errorActivity);

				endTime = string.Format("{0} [{1}]", endTime, CommonWorkflowSR.Convert.ConvertTimeSpanToShortString(instance.EndTime - instance.StartTime, 2, false));
				// Rows 0, 2 and so on get the shaded "odd" class, so the first row is shaded.
				html.AppendLine(string.Format("<tr {0}>", total % 2 == 0 ? "class = \"odd\"" : string.Empty));

				html.AppendFormat("<td>{0}</td>", total + 1);
				html.AppendFormat("<td>{0}</td>", HtmlEncode(instance.UserName));
				html.AppendFormat("<td>{0}</td>", HtmlEncode(endTime));
				html.AppendFormat("<td>{0}</td>", HtmlEncode(errorMessage));
				html.AppendFormat("<td><a href=\"{0}\">{1}</a></td>", instanceLink, HtmlEncode(internalLink));
				html.AppendFormat("</tr>"); // no new line intentional.

				++total;
				if (total >= maxInstancesPerWorkflow)
					break;
			}

			html.AppendLine("</table>");

			if (total < report.TerminatedInstances.Count)
			{
				string message = string.Format(CommonWorkflowStrings.SomeNumberOfInstancesWereNotShown, report.TerminatedInstances.Count - total);
				// When rows were cut off and a web root is set, the note links to a search for
				// this workflow's terminated instances between lastRun and timeRunning on this
				// machine. Without a root, the note is plain text.
				if (!string.IsNullOrEmpty(workflowWebRoot))
				{
					var webRoot = workflowWebRoot;

					string workflowName = Uri.EscapeUriString(report.WorkflowName);
					string start = Uri.EscapeUriString(lastRun.ToString("yyyy-MM-ddTHH:mm:ss.sssZ", CultureInfo.InvariantCulture));
					string end = Uri.EscapeUriString(timeRunning.ToString("yyyy-MM-ddTHH:mm:ss.sssZ", CultureInfo.InvariantCulture));
					webRoot += string.Format("Search/{0}/SpecialSearch/TerminatedFlows/{1}/Results?startdateutc={2}&enddateutc={3}", Environment.MachineName, workflowName, start, end);

					html.AppendLine(string.Format("<a href=\"{0}\">{1}</a>",webRoot, HtmlEncode(message)));
				}
				else
				{
					html.AppendLine(message);
				}
			}
			html.AppendLine("<p><a href=\"#top\">Top</a></p>");
			return html.ToString();
		}

		public override void SendEmail(PendingEmail email)
		{
			// Moves the window start to now, so a later GetNotifications on this object searches
			// only from the latest send.
			lastRun = DateTime.UtcNow;

			base.SendEmail(email);
		}
	}
}
