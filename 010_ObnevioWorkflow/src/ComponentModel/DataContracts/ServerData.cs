using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// A published workflow or template as the server lists it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowInformation
    {
        public WorkflowInformation()
        {
        }

        public WorkflowInformation(int workflowId, string name, string description, int version)
        {
            WorkflowId = workflowId;
            Name = name;
            Description = description;
            Version = version;
        }

        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public int Version { get; set; }
        [DataMember] public int Flags { get; set; }
        [DataMember] public DateTime LastUpdated { get; set; }
        [DataMember] public bool HasActiveInstances { get; set; }
        [DataMember] public string WorkflowViewUrl { get; set; }
        [DataMember] public string BPViewUrl { get; set; }
        [DataMember] public string FullscreenBPViewUrl { get; set; }

        public bool HasFlag(Enum flag)
        {
            int value = Convert.ToInt32(flag);
            return (Flags & value) == value;
        }
    }

    /// <summary>
    /// A parameter that a published workflow takes when it is started.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowParameterData
    {
        [DataMember] public string TokenName { get; set; }
        [DataMember] public string TokenTags { get; set; }
        [DataMember] public bool IsMultivalued { get; set; }
        [DataMember] public object Style { get; set; }
        [DataMember] public string[] DefaultValues { get; set; }
        [DataMember] public string[] SourceNames { get; set; }
    }

    /// <summary>
    /// A starting rule of a workflow.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowStartingRuleInfo
    {
        /// <summary>What an audit event on a rule of this start type records it as: a schedule, or a starting rule.</summary>
        public static Obnevio.Workflow.Connection.AuditObjectType GetAuditType(WorkflowStartType type)
        {
            return type == WorkflowStartType.Scheduled ? Obnevio.Workflow.Connection.AuditObjectType.Schedule : Obnevio.Workflow.Connection.AuditObjectType.StartingRule;
        }

        [DataMember] public int RuleId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public string WorkflowName { get; set; }
        [DataMember] public bool IsActive { get; set; }
        [DataMember] public string ConditionXml { get; set; }
        /// <summary>The events the rule reacts to.</summary>
        [DataMember] public CreationTriggers CreationTrigger { get; set; }
        [DataMember] public bool TriggerOnEntry { get; set; }
        [DataMember] public bool TriggerOnSourceFolder { get; set; }
        [DataMember] public bool TriggerOnDestinationFolder { get; set; }
        [DataMember] public bool TriggerOnCopiedEntrySource { get; set; }
        [DataMember] public WorkflowStartType RuleType { get; set; }
        [DataMember] public string Description { get; set; }
    }

    /// <summary>
    /// The answer to a direct start: the new instance, or why it was not started.
    /// </summary>
    [DataContract]
    [Serializable]
    public class StartWorkflowResultData
    {
        [DataMember] public Guid InstanceId { get; set; }
        [DataMember] public int ErrorCode { get; set; }
        [DataMember] public int DetailedErrorCode { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// What the server tells the administration console about itself.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowServerInfoData
    {
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string MachineName { get; set; }
        [DataMember] public string OperatingSystem { get; set; }
        [DataMember] public int ProcessorCount { get; set; }
        [DataMember] public bool IsX64 { get; set; }
        [DataMember] public string ProductVersion { get; set; }
        [DataMember] public string ProductFileVersion { get; set; }
        [DataMember] public string ServiceName { get; set; }
        [DataMember] public string ServiceAccountName { get; set; }
        [DataMember] public string ServiceDomainName { get; set; }
        [DataMember] public string DBMSType { get; set; }
        [DataMember] public string ConnectionString { get; set; }
        [DataMember] public bool IsMSMQConfigured { get; set; }
        [DataMember] public string NodeId { get; set; }
    }

    /// <summary>
    /// A subscriber registered with the server.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ObnevioSubscriberData
    {
        [DataMember] public string Name { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ObnevioSubscriberLinkData
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public int ConnectionId { get; set; }
    }

    /// <summary>
    /// A message queued for a waiting activity of an instance.
    /// </summary>
    [DataContract]
    [Serializable]
    public class InstanceQueueData
    {
        [DataMember] public long QueueId { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public Guid InstanceId { get; set; }
        [DataMember] public Guid QueueName { get; set; }
        [DataMember] public string ActivityName { get; set; }
        [DataMember] public DateTime Timestamp { get; set; }
        [DataMember] public string Type { get; set; }
        [DataMember] public DateTime? ExpirationTime { get; set; }
        [DataMember] public int QueueFlags { get; set; }
        [DataMember] public string QueueData { get; set; }
    }

    /// <summary>
    /// An object kept outside the workflow (a file, a directory, a script reference) with its value.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ExternalObjectData
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public WorkflowExternalObjectType Type { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public bool IsValueLoaded { get; set; }
        [DataMember] public WorkflowExternalObjectOptions Options { get; set; }

        public bool HasOption(WorkflowExternalObjectOptions option)
        {
            return (Options & option) == option;
        }
    }

    /// <summary>
    /// A property of the users of a trustee directory.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TrusteePropertyData
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Display { get; set; }
        [DataMember] public string SearchValue { get; set; }
        [DataMember] public string TypeConverter { get; set; }
        [DataMember] public string AppProvider { get; set; }
        [DataMember] public bool IsReadOnly { get; set; }
        [DataMember] public bool IsAdditionalProperty { get; set; }
    }

    /// <summary>
    /// A trustee directory with its key properties.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TrusteeDirectoryData
    {
        [DataMember] public int DirectoryId { get; set; }
        [DataMember] public string QualifiedName { get; set; }
        [DataMember] public UserProviderOptionsData Options { get; set; }
        [DataMember] public TrusteePropertyData IdProperty { get; set; }
        [DataMember] public TrusteePropertyData AccountNameProperty { get; set; }
        [DataMember] public TrusteePropertyData DisplayNameProperty { get; set; }
        [DataMember] public TrusteePropertyData EmailProperty { get; set; }
        [DataMember] public TrusteePropertyData FolderProperty { get; set; }
        [DataMember] public TrusteePropertyData ManagerProperty { get; set; }
        [DataMember] public List<TrusteePropertyData> AdditionalProperties { get; set; }
    }

    [DataContract]
    [Serializable]
    public class TrusteeSearchResultData
    {
        [DataMember] public string QualifiedName { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public bool IsGroup { get; set; }
        [DataMember] public Dictionary<string, string> Properties { get; set; }
    }

    /// <summary>
    /// A completed instance whose completion handling is pending or being retried.
    /// </summary>
    [DataContract]
    [Serializable]
    public class InstanceCompletionData
    {
        [DataMember] public long ID { get; set; }
        [DataMember] public Guid InstanceID { get; set; }
        [DataMember] public long Status { get; set; }
        [DataMember] public DateTime CompletionTime { get; set; }
        [DataMember] public int WorkflowID { get; set; }
        [DataMember] public string WorkflowName { get; set; }
        [DataMember] public int WorkflowStatus { get; set; }
        [DataMember] public DateTime LastTryTime { get; set; }
        [DataMember] public string LastTryStatus { get; set; }
        [DataMember] public DateTime NextRun { get; set; }
    }

    /// <summary>
    /// A persisted instance as the persistence tables hold it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class PersistedInstanceData
    {
        [DataMember] public string InstanceId { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public string WorkflowName { get; set; }
        [DataMember] public string WorkflowTypeName { get; set; }
        [DataMember] public int Version { get; set; }
        [DataMember] public bool Unlocked { get; set; }
        [DataMember] public bool Blocked { get; set; }
        [DataMember] public DateTime LastModified { get; set; }
        [DataMember] public DateTime NextTimer { get; set; }
        [DataMember] public DateTime LastLockedTime { get; set; }
        [DataMember] public bool MustUpdate { get; set; }
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    using System.Xml;

    /// <summary>
    /// The kinds of trustee directories; LDAP, Workflow and All select several kinds at once.
    /// </summary>
    [Flags]
    [DataContract]
    public enum UserProviderType
    {
        [EnumMember] Unknown = 0,
        [EnumMember] ActiveDirectory = 1,
        [EnumMember] EDirectory = 2,
        [EnumMember] ObnevioUsers = 4,
        [EnumMember] Custom = 8,
        [EnumMember] LDAP = ActiveDirectory | EDirectory,
        [EnumMember] Workflow = ObnevioUsers | Custom,
        [EnumMember] All = LDAP | Workflow,
    }

    /// <summary>
    /// The settings of a trustee directory: its kind, where it is and the account that reads it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class UserProviderOptionsData
    {
        private const string XmlElementName = "Options";

        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public UserProviderType Type { get; set; }
        [DataMember] public string Prefix { get; set; }
        [DataMember] public string Server { get; set; }
        [DataMember] public string Repository { get; set; }
        [DataMember] public string DistinguishedName { get; set; }
        [DataMember] public string User { get; set; }
        /// <summary>The password, encrypted when <see cref="Encrypted"/> is set.</summary>
        [DataMember] public string Password { get; set; }
        [DataMember] public bool Encrypted { get; set; }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
            {
                return;
            }
            Id = int.Parse(reader.GetAttribute("Id") ?? "0");
            Name = reader.GetAttribute("Name");
            Type = (UserProviderType)Enum.Parse(typeof(UserProviderType), reader.GetAttribute("Type") ?? "Unknown");
            Prefix = reader.GetAttribute("Prefix");
            Server = reader.GetAttribute("Server");
            Repository = reader.GetAttribute("Repository");
            DistinguishedName = reader.GetAttribute("DistinguishedName");
            User = reader.GetAttribute("User");
            Password = reader.GetAttribute("Password");
            Encrypted = reader.GetAttribute("Encrypted") == "true";
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Id", Id.ToString(System.Globalization.CultureInfo.InvariantCulture));
            WriteIfSet(writer, "Name", Name);
            writer.WriteAttributeString("Type", Type.ToString());
            WriteIfSet(writer, "Prefix", Prefix);
            WriteIfSet(writer, "Server", Server);
            WriteIfSet(writer, "Repository", Repository);
            WriteIfSet(writer, "DistinguishedName", DistinguishedName);
            WriteIfSet(writer, "User", User);
            WriteIfSet(writer, "Password", Password);
            writer.WriteAttributeString("Encrypted", Encrypted ? "true" : "false");
            writer.WriteEndElement();
        }

        private static void WriteIfSet(XmlWriter writer, string name, string value)
        {
            if (value != null)
            {
                writer.WriteAttributeString(name, value);
            }
        }
    }

    /// <summary>A workflow definition that a definition search found.</summary>
    [DataContract]
    [Serializable]
    public class WorkflowCategoryData
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
    }

    /// <summary>A definition search's answer: the definitions the caller may view, and how long the search took.</summary>
    [DataContract]
    [Serializable]
    public class FSEWorkflowDefintionSearchResults
    {
        [DataMember] public TimeSpan SearchTime { get; set; }
        [DataMember] public int ResultCount { get; set; }
        [DataMember] public int StartIndex { get; set; }
        [DataMember] public WorkflowCategoryData[] Results { get; set; }
    }

    /// <summary>The answer to a publish: the workflow's id and the publishing warnings.</summary>
    [DataContract]
    [Serializable]
    public class WorkflowPublishResults
    {
        public WorkflowPublishResults(int workflowId, List<string> warnings)
        {
            WorkflowId = workflowId;
            Warnings = warnings;
        }

        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public List<string> Warnings { get; set; }
    }

    /// <summary>The running activities an activity report found (a download writes them one by one).</summary>
    [CollectionDataContract]
    [Serializable]
    public class RunningActivitiesResults : List<RunningActivityFullData>
    {
        public RunningActivitiesResults()
        {
        }

        public RunningActivitiesResults(IEnumerable<RunningActivityFullData> activities) : base(activities)
        {
        }
    }

    /// <summary>A trustee directory (user provider) as the directory list download gives it.</summary>
    [DataContract]
    [Serializable]
    public class TrusteeDirectoryNameData
    {
        [DataMember] public string QualifiedName { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Context { get; set; }
        [DataMember] public UserProviderType Type { get; set; }
        [DataMember] public int DirectoryId { get; set; }
    }

    /// <summary>
    /// How a starting rule starts its workflow (starting_rule.rule_type): a user's direct start,
    /// an evented activity (a business process's start), or a schedule (ScheduledTask is the
    /// schedule's other name).
    /// </summary>
    [DataContract]
    public enum WorkflowStartType
    {
        [EnumMember] User = 1,
        [EnumMember] EventedActivity = 2,
        [EnumMember] Scheduled = 3,
        [EnumMember] ScheduledTask = Scheduled,
    }

    /// <summary>One named value the server hands a client (an instance's input or output parameter: its name, value and "Single"/"Multivalued" type).</summary>
    [DataContract]
    [Serializable]
    public class ServerDataItem
    {
        [DataMember] public string Key { get; set; }
        [DataMember] public object Value { get; set; }
        [DataMember] public string Type { get; set; }
    }
}
