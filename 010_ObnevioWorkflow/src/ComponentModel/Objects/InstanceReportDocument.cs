/*
 * Gathers what is known about one workflow instance in memory and renders it as one XML string.
 * The caller sets the instance, parent, business process lists and options, and adds activities
 * with SetActivityDetail before their messages with SetActivityMessage, since a message only finds
 * activities already added. It then adds parameters and calls MapParticipantsAndSteps so steps get
 * their activity names, and may call TrimBPData before SaveXml builds the tree at once. Null parts
 * are left out rather than written empty, because XElement constructors skip null content and the
 * Attribute helper returns null for null values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses;

namespace Obnevio.Workflow.ComponentModel.Objects
{
    /// <summary>
    /// The report of one workflow instance (KnownOperation.GenerateInstanceReport) as an XML document:
    /// the instance, its parent, its business process (steps with their participants and the activities
    /// they belong to, events, links), its activities with their messages, its input and output
    /// parameters, the instances it invoked and the workflow's average running time.
    /// </summary>
    public class InstanceReportDocument
    {
        /// <summary>What a message of an activity tells.</summary>
        [Flags]
        public enum MessageStatus
        {
            /// <summary>
            /// Each value is its own bit, so one message can carry several, and the Status
            /// attribute then shows the comma-separated names: 6 is written as "Error, Fault".
            /// </summary>
            Terminated = 1,
            Error = 2,
            Fault = 4,
            DynamicStart = 8,
            DynamicFinished = 16,
            EntryGuid = 32,
            EntryId = 64,
            ActivityDescription = 128,
            UserActionName = 256,
            CompletionActionText = 512,
            CustomActivityInformation = 1024,
        }

        /// <summary>The entry an activity's message names.</summary>
        public class ActivityEntryInfo
        {
            public string EntryGUID { get; set; }
            public int EntryID { get; set; }
            public string Path { get; set; }
            public string Name { get; set; }
            public string EntryRepository { get; set; }
            public string EntryServer { get; set; }
        }

        /// <summary>An activity of the instance as the report shows it.</summary>
        public class ActivityReport
        {
            public ActivityDetail Detail { get; set; }
            public bool IsRootActivity { get; set; }
            public bool IsContainer { get; set; }
            public bool IsDynamic { get; set; }
            public string TypeName { get; set; }
            public string SafeName { get; set; }
            public string ReportName { get; set; }
            public string ResourceFile { get; set; }
            public List<XElement> Messages { get; } = new List<XElement>();
        }

        /// <summary>
        /// Kept in the order SetActivityDetail added them; both lookups in SetActivityMessage take
        /// the first match, and SaveXml writes them in this order.
        /// </summary>
        private readonly List<ActivityReport> activities = new List<ActivityReport>();
        private readonly List<XElement> parameters = new List<XElement>();
        /// <summary>
        /// Maps a step id to the activity name of the link whose object is that step; filled only
        /// by MapParticipantsAndSteps and read only when steps are written.
        /// </summary>
        private readonly Dictionary<long, string> stepActivities = new Dictionary<long, string>();
        /// <summary>
        /// Set through AddInstanceDataToDocument; while it is null, SaveXml writes no Instance
        /// element.
        /// </summary>
        private WorkflowInstanceData instance;

        public InstanceReportOptionFlagsData OptionFlags { get; set; }

        public WorkflowInstanceData ParentInstanceData { get; set; }

        public BusinessProcessInstanceData BusinessProcessInstance { get; set; }

        public List<BusinessProcessEventData> BusinessProcessEvents { get; set; }

        public List<BusinessProcessParticipantData> BusinessProcessParticipants { get; set; }

        public List<BusinessProcessStepData> BusinessProcessSteps { get; set; }

        public List<BusinessProcessLinkData> BusinessProcessLinks { get; set; }

        public List<ShortWorkflowInstanceData> InvokedWorkflows { get; } = new List<ShortWorkflowInstanceData>();

        public double? AverageWorkflowTimeMS { get; set; }

        public void AddInstanceDataToDocument(WorkflowInstanceData data)
        {
            this.instance = data;
        }

        /// <summary>Finds each step's activity: the link whose object is the step names it.</summary>
        public void MapParticipantsAndSteps()
        {
            // With no links the loop runs over an empty list, and with no steps nothing is mapped,
            // so neither list has to be set.
            foreach (BusinessProcessLinkData link in this.BusinessProcessLinks ?? new List<BusinessProcessLinkData>())
            {
                if (this.BusinessProcessSteps != null && this.BusinessProcessSteps.Any(step => step.Id == link.LinkObjectID))
                    this.stepActivities[link.LinkObjectID] = link.ActivityName;
            }
        }

        /// <summary>Keeps at most cap events, participants, steps and links.</summary>
        public void TrimBPData(int cap)
        {
            // Each list is cut on its own, so a kept step can lose participants that fell past the
            // cap.
            Trim(this.BusinessProcessEvents, cap);
            Trim(this.BusinessProcessParticipants, cap);
            Trim(this.BusinessProcessSteps, cap);
            Trim(this.BusinessProcessLinks, cap);
        }

        private static void Trim<T>(List<T> list, int cap)
        {
            // Keeps the first cap items: with 120 steps and a cap of 100, RemoveRange(100, 20)
            // drops the last 20. A cap of 0 empties the list, and a negative cap makes RemoveRange
            // throw.
            if (list != null && list.Count > cap)
                list.RemoveRange(cap, list.Count - cap);
        }

        public ActivityReport SetActivityDetail(ActivityDetail detail, bool isRoot, bool isDynamic, string originalTypeName, string safeName, string reportName, string resourceFile)
        {
            var activity = new ActivityReport
            {
                Detail = detail,
                IsContainer = isRoot,
                IsDynamic = isDynamic,
                TypeName = originalTypeName,
                SafeName = safeName,
                ReportName = reportName,
                ResourceFile = resourceFile,
            };
            this.activities.Add(activity);
            // The activity is returned so the caller holds the same object whose Messages list
            // SetActivityMessage later fills.
            return activity;
        }

        /// <summary>
        /// Adds the message to the activity it was logged by: the message's activity id, else the activity of the caller's
        /// safe name (a dynamic activity carries its canvas activity's); one with an empty safe name to the root activity.
        /// </summary>
        public void SetActivityMessage(DataItem item, string safeName, MessageStatus status, object additionalInformation)
        {
            // safeName must not be null, because XAttribute rejects a null value here and the
            // lookup below reads its Length.
            var message = new XElement("Message",
                new XAttribute("Status", status),
                new XAttribute("Name", item.Name ?? string.Empty),
                new XAttribute("Time", item.Time),
                new XAttribute("SafeName", safeName),
                item.Value);
            // An additionalInformation that is not an ActivityEntryInfo, null included, adds no
            // Entry element; inside Entry, null strings are left out while the int Id is always
            // written.
            var entry = additionalInformation as ActivityEntryInfo;
            if (entry != null)
            {
                message.Add(new XElement("Entry",
                    Attribute("Guid", entry.EntryGUID), Attribute("Id", entry.EntryID), Attribute("Path", entry.Path),
                    Attribute("Name", entry.Name), Attribute("Repository", entry.EntryRepository), Attribute("Server", entry.EntryServer)));
            }
            // The activity id is tried first; only when no activity has that id does the safe name
            // decide, matching either the detail's name or the SafeName. Every stored activity
            // needs a non-null Detail, or this lookup throws.
            ActivityReport activity = this.activities.FirstOrDefault(a => a.Detail.ActivityId == item.ActivityId)
                ?? this.activities.FirstOrDefault(a => safeName.Length == 0 ? a.IsRootActivity : a.Detail.Name == safeName || a.SafeName == safeName);
            // A message whose activity is not found, for instance one logged before its activity
            // was added, is dropped without an error.
            if (activity != null)
                activity.Messages.Add(message);
        }

        /// <summary>A parameter of the instance; a multivalued one lists each value.</summary>
        public void AddParameter(bool input, string name, object value, bool isMultivalued)
        {
            // A string is enumerable as characters, so it is excluded: a multivalued "abc" gives
            // one Value, while a multivalued int[] {1, 2} gives two. A null or non-enumerable
            // value becomes a one-item array, and a null item is written as an empty Value, since
            // Convert.ToString returns an empty string for null.
            IEnumerable values = isMultivalued && value is IEnumerable && !(value is string) ? (IEnumerable)value : new[] { value };
            this.parameters.Add(new XElement(input ? "Input" : "Output",
                new XAttribute("Name", name ?? string.Empty),
                new XAttribute("Type", isMultivalued ? "Multivalued" : "Single"),
                values.Cast<object>().Select(v => new XElement("Value", Convert.ToString(v, CultureInfo.InvariantCulture)))));
        }

        public string SaveXml()
        {
            // Options goes straight into an XAttribute without the null-skipping helper, so it
            // must be set before saving; anything else that is null, such as the parent instance,
            // is left out.
            var report = new XElement("InstanceReport",
                new XAttribute("Options", this.OptionFlags),
                Attribute("AverageTimeMS", this.AverageWorkflowTimeMS),
                Instance("Instance", this.instance),
                Instance("ParentInstance", this.ParentInstanceData),
                this.BusinessProcessElement(),
                new XElement("Activities", this.activities.Select(a => new XElement("Activity",
                    Attribute("Id", a.Detail.ActivityId), Attribute("Name", a.Detail.Name), Attribute("ReportName", a.ReportName),
                    Attribute("Type", a.TypeName), Attribute("SafeName", a.SafeName), Attribute("Icon", a.ResourceFile),
                    Attribute("Root", a.IsRootActivity), Attribute("Container", a.IsContainer), Attribute("Dynamic", a.IsDynamic),
                    Attribute("Start", a.Detail.StartTime), Attribute("End", a.Detail.EndTime), Attribute("Status", a.Detail.ActivityStatusFlag),
                    Attribute("WorkTime", a.Detail.WorkTime), a.Messages))),
                new XElement("Parameters", this.parameters),
                new XElement("InvokedWorkflows", this.InvokedWorkflows.Select(i => new XElement("Instance",
                    Attribute("Id", i.InstanceId), Attribute("Rule", i.WorkflowRuleName)))));
            return report.ToString();
        }

        private XElement BusinessProcessElement()
        {
            // Without a business process instance, no steps, participants or events are written,
            // even if those lists are set.
            BusinessProcessInstanceData bp = this.BusinessProcessInstance;
            if (bp == null)
                return null;
            return new XElement("BusinessProcess",
                Attribute("Id", bp.Id), Attribute("Name", bp.InstanceName), Attribute("Status", bp.Status),
                Attribute("Start", bp.StartDate), Attribute("End", bp.EndDate), Attribute("Due", bp.DueDate),
                (this.BusinessProcessSteps ?? new List<BusinessProcessStepData>()).Select(step =>
                {
                    string activity;
                    // TryGetValue leaves activity null for a step that no link mapped, or when
                    // MapParticipantsAndSteps was not called, so the Activity attribute is
                    // omitted.
                    this.stepActivities.TryGetValue(step.Id, out activity);
                    return new XElement("Step",
                        Attribute("Id", step.Id), Attribute("Name", step.Name), Attribute("Activity", activity),
                        Attribute("Start", step.StartDate), Attribute("End", step.EndDate), Attribute("Due", step.DueDate),
                        Attribute("Resolution", step.Resolution),
                        (this.BusinessProcessParticipants ?? new List<BusinessProcessParticipantData>()).Where(p => p.StepId == step.Id).Select(p => new XElement("Participant",
                            Attribute("Trustee", p.TrusteeData != null ? p.TrusteeData.DisplayName : null), Attribute("Role", p.RoleData != null ? p.RoleData.RoleName : null),
                            Attribute("Start", p.StartTime), Attribute("End", p.EndTime))));
                }),
                (this.BusinessProcessEvents ?? new List<BusinessProcessEventData>()).Select(e => new XElement("Event",
                    Attribute("Type", e.EventType), Attribute("Time", e.TimeStamp), Attribute("Data1", e.Data1), Attribute("Data2", e.Data2), Attribute("Data3", e.Data3))));
        }

        private static XElement Instance(string name, WorkflowInstanceData data)
        {
            // Returning null makes the caller's XElement constructor skip this child, so an absent
            // instance leaves no empty element.
            if (data == null)
                return null;
            return new XElement(name,
                Attribute("Id", data.InstanceId), Attribute("Workflow", data.WorkflowName), Attribute("Version", data.Version),
                Attribute("Rule", data.WorkflowRuleName), Attribute("Initiator", data.InitiatorName), Attribute("Status", data.InstanceStatus),
                Attribute("Start", data.StartTime), Attribute("StatusTime", data.StatusTime), Attribute("Name", data.InstanceName),
                Attribute("EntryId", data.StartingEntryId), Attribute("EntryPath", data.StartingEntryPath), Attribute("EntryRepository", data.StartingEntryRepository));
        }

        /// <summary>The attribute, or none for a null value; dates and numbers in XML form.</summary>
        private static XAttribute Attribute(string name, object value)
        {
            // A Nullable without a value boxes to null and is skipped too, so an unset average
            // time produces no attribute, while false and 0 are still written.
            return value == null ? null : new XAttribute(name, value);
        }
    }
}
