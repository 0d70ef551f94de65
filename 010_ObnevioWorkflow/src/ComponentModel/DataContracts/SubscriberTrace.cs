using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// A wait condition that a subscriber watches for an instance: the entry, the repository and the
    /// condition's XML.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SubscriberCondition
    {
        [DataMember] public long ConditionId { get; set; }
        [DataMember] public Guid WorkflowInstanceId { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public Guid SubscriptionId { get; set; }
        [DataMember] public DateTime ConditionCreatedTime { get; set; }
        [DataMember] public string ActivityName { get; set; }
        [DataMember] public int EntryId { get; set; }
        [DataMember] public string Repository { get; set; }
        [DataMember] public int ConditionHint { get; set; }
        [DataMember] public string ConditionXml { get; set; }
    }

    /// <summary>
    /// What a subscriber tells the server when a wait condition is satisfied.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ConditionNotificationData
    {
        [DataMember] public int Flags { get; set; }
        [DataMember] public string UserSID { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public long EventId { get; set; }
    }

    /// <summary>
    /// The kinds of trace content a subscriber sends to the tracing service (the subscriber's
    /// TraceContentType values).
    /// </summary>
    public static class NotificationTraceType
    {
        public const int EventInformation = 1;
        public const int StartingRules = 2;
        public const int WaitConditions = 3;
        public const int ParentConditions = 4;
    }

    /// <summary>
    /// How a subscriber evaluated one starting rule for an entry event.
    /// </summary>
    [Serializable]
    public class RuleLog
    {
        public string WorkflowName { get; set; }
        public int WorkflowId { get; set; }
        public string RuleName { get; set; }
        public bool IsSatisfied { get; set; }
        public string EvaluationLog { get; set; }
        public TimeSpan EvaluationTime { get; set; }
    }

    /// <summary>
    /// How a subscriber evaluated one wait or parent condition of an instance; stamped when made.
    /// </summary>
    [Serializable]
    public class ConditionLog
    {
        public ConditionLog()
        {
            TimeStamp = DateTime.UtcNow;
        }

        public bool IsSatisfied { get; set; }
        public string ActivityName { get; set; }
        public string InstanceId { get; set; }
        public string EvaluationLog { get; set; }
        public TimeSpan EvaluationTime { get; set; }
        public long SequenceNumber { get; set; }
        public string ThreadId { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// The entry event that a subscriber's trace is about.
    /// </summary>
    [Serializable]
    public class EntryEventInformation
    {
        public EntryEventInformation(int entryId, string entryName, string repository, string server, long sequenceNumber, string activityType, string userName)
        {
            EntryId = entryId;
            EntryName = entryName;
            Repository = repository;
            Server = server;
            SequenceNumber = sequenceNumber;
            ActivityType = activityType;
            UserName = userName;
        }

        public int EntryId { get; private set; }
        public string EntryName { get; private set; }
        public string Repository { get; private set; }
        public string Server { get; private set; }
        public long SequenceNumber { get; private set; }
        public string ActivityType { get; private set; }
        public string UserName { get; private set; }
    }

    /// <summary>
    /// Everything traced for one entry event: its information, the starting rules, and the wait and
    /// parent conditions evaluated. The parts arrive separately; the Set flags say which arrived.
    /// </summary>
    [Serializable]
    public class EntryEventLog
    {
        private readonly DateTime created = DateTime.UtcNow;

        public EntryEventInformation EventInformation { get; set; }
        public List<RuleLog> StartingRules { get; } = new List<RuleLog>();
        public List<ConditionLog> WaitConditions { get; } = new List<ConditionLog>();
        public List<ConditionLog> ParentConditions { get; } = new List<ConditionLog>();
        public bool SetEventInfo { get; set; }
        public bool SetStartingRules { get; set; }
        public bool SetWaitConditions { get; set; }
        public bool SetParentConditions { get; set; }

        /// <summary>
        /// Whether the log may be written: the wait since it was made (for its other parts to arrive)
        /// has passed.
        /// </summary>
        public bool IsReadyForDisposition(TimeSpan wait)
        {
            return DateTime.UtcNow - created >= wait;
        }

        /// <summary>
        /// The log as an Event element of the document: the event's information as attributes, then
        /// a Rule element per starting rule and a WaitCondition or ParentCondition element per
        /// condition.
        /// </summary>
        public XmlNode ConvertToNode(XmlDocument document)
        {
            XmlElement node = document.CreateElement("Event");
            EntryEventInformation info = EventInformation;
            if (info != null)
            {
                Set(node, "SequenceNumber", info.SequenceNumber);
                Set(node, "EntryId", info.EntryId);
                Set(node, "EntryName", info.EntryName);
                Set(node, "Repository", info.Repository);
                Set(node, "Server", info.Server);
                Set(node, "ActivityType", info.ActivityType);
                Set(node, "UserName", info.UserName);
            }
            foreach (RuleLog rule in StartingRules)
            {
                XmlElement child = Append(node, "Rule", rule.IsSatisfied, rule.EvaluationTime, rule.EvaluationLog);
                Set(child, "WorkflowName", rule.WorkflowName);
                Set(child, "WorkflowId", rule.WorkflowId);
                Set(child, "RuleName", rule.RuleName);
            }
            AppendConditions(node, "WaitCondition", WaitConditions);
            AppendConditions(node, "ParentCondition", ParentConditions);
            return node;
        }

        private static void AppendConditions(XmlElement node, string name, List<ConditionLog> conditions)
        {
            foreach (ConditionLog condition in conditions)
            {
                XmlElement child = Append(node, name, condition.IsSatisfied, condition.EvaluationTime, condition.EvaluationLog);
                Set(child, "ActivityName", condition.ActivityName);
                Set(child, "InstanceId", condition.InstanceId);
                Set(child, "SequenceNumber", condition.SequenceNumber);
                Set(child, "ThreadId", condition.ThreadId);
                Set(child, "TimeStamp", condition.TimeStamp.ToString("o", CultureInfo.InvariantCulture));
            }
        }

        private static XmlElement Append(XmlElement node, string name, bool isSatisfied, TimeSpan evaluationTime, string log)
        {
            XmlElement child = node.OwnerDocument.CreateElement(name);
            Set(child, "IsSatisfied", isSatisfied);
            Set(child, "EvaluationTime", evaluationTime);
            child.InnerText = log ?? string.Empty;
            node.AppendChild(child);
            return child;
        }

        private static void Set(XmlElement node, string name, object value)
        {
            if (value != null)
                node.SetAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>Reads an Event element that ConvertToNode wrote.</summary>
        internal static EntryEventLog Load(XmlElement node)
        {
            EntryEventLog log = new EntryEventLog();
            if (node.HasAttribute("SequenceNumber"))
            {
                log.EventInformation = new EntryEventInformation(Int(node, "EntryId"), node.GetAttribute("EntryName"), node.GetAttribute("Repository"),
                    node.GetAttribute("Server"), long.Parse(node.GetAttribute("SequenceNumber"), CultureInfo.InvariantCulture),
                    node.GetAttribute("ActivityType"), node.GetAttribute("UserName"));
                log.SetEventInfo = true;
            }
            foreach (XmlElement child in node.ChildNodes)
            {
                bool satisfied = child.GetAttribute("IsSatisfied") == bool.TrueString;
                TimeSpan time = TimeSpan.Parse(child.GetAttribute("EvaluationTime"), CultureInfo.InvariantCulture);
                if (child.Name == "Rule")
                {
                    log.StartingRules.Add(new RuleLog
                    {
                        WorkflowName = child.GetAttribute("WorkflowName"), WorkflowId = Int(child, "WorkflowId"), RuleName = child.GetAttribute("RuleName"),
                        IsSatisfied = satisfied, EvaluationTime = time, EvaluationLog = child.InnerText
                    });
                    log.SetStartingRules = true;
                    continue;
                }
                ConditionLog condition = new ConditionLog
                {
                    ActivityName = child.GetAttribute("ActivityName"), InstanceId = child.GetAttribute("InstanceId"),
                    SequenceNumber = long.Parse(child.GetAttribute("SequenceNumber"), CultureInfo.InvariantCulture), ThreadId = child.GetAttribute("ThreadId"),
                    TimeStamp = DateTime.Parse(child.GetAttribute("TimeStamp"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                    IsSatisfied = satisfied, EvaluationTime = time, EvaluationLog = child.InnerText
                };
                if (child.Name == "WaitCondition")
                {
                    log.WaitConditions.Add(condition);
                    log.SetWaitConditions = true;
                }
                else
                {
                    log.ParentConditions.Add(condition);
                    log.SetParentConditions = true;
                }
            }
            return log;
        }

        private static int Int(XmlElement node, string name)
        {
            return int.Parse(node.GetAttribute(name), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The event logs of one subscriber trace file.
    /// </summary>
    public class EntryEventLogCollection : List<EntryEventLog>
    {
        /// <summary>
        /// Adds the Event elements under the element the reader is on (the file's Events element).
        /// </summary>
        public void Load(XmlReader reader)
        {
            XmlDocument document = new XmlDocument();
            XmlNode events = document.ReadNode(reader);
            if (events == null)
                return;
            foreach (XmlNode node in events.ChildNodes)
            {
                if (node is XmlElement element && element.Name == "Event")
                    Add(EntryEventLog.Load(element));
            }
        }
    }
}
