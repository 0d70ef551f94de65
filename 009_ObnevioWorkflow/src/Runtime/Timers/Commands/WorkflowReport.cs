/*
 * Data holders for the terminated-workflow report. A WorkflowReport groups one workflow's
 * terminated InstanceReport items, and each of those carries its errors and entries. The
 * constructors create empty lists so callers can add items without null checks.
 */
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
	public class WorkflowReport
	{
		public WorkflowReport()
		{
			TerminatedInstances = new List<InstanceReport>();
		}

		public int WorkflowID { get; set; }
		public bool Enabled { get; set; }
		public string EmailTemplate { get; set; }

		public List<InstanceReport> TerminatedInstances { get; set; }

		/// <summary>
		/// SafeName, both bodies and Prefix are filled in by the notification strategy. SafeName is
		/// a valid code identifier made from the display name and is used in HTML anchors.
		/// </summary>
		public string SafeName { get; set; }
		public string WorkflowName { get; set; }


		public string HtmlBody
		{
			get; set;
		}

		public string TextBody
		{
			get; set;
		}

		public string Prefix
		{
			get; set;
		}
	}

	public class RepositoryInfo
	{
		public string Server { get; set; }
		public string Repository { get; set; }
		public string WebAccessURL { get; set; }
	}

	public class EntryInfo
	{
		public int EntryID { get; set; }
		public string EntryName { get; set; }
		public RepositoryInfo Repository { get; set; }
	}

	public class ErrorInfo
	{
		public string ActivityName { get; set; }
		public string Error { get; set; }
		/// <summary>
		/// For each instance, the report shows the error with the latest Time.
		/// </summary>
		public DateTime Time { get; set; }
	}

	public class InstanceReport
	{
		public InstanceReport()
		{
			Errors = new List<ErrorInfo>();
			Entries = new List<EntryInfo>();
		}

		public long ID { get; set; }
		public Guid InstanceID { get; set; }
		public DateTime EndTime { get; set; }
		public DateTime StartTime { get; set; }
		public int Version { get; set; }
		public int WorkflowID { get; set; }
		public string UserName { get; set; }
		public string RuleName { get; set; }
		public List<EntryInfo> Entries { get; set; }
		public List<ErrorInfo> Errors { get; set; }
		/// <summary>
		/// When set, this name replaces the instance id as the instance's link text.
		/// </summary>
		public string BPName { get; set; }
		public string BPStatus { get; set; }

		internal Dictionary<string, object> CreateTokenMap(WorkflowReport report)
		{
			return new Dictionary<string, object>(); }
	}
}
