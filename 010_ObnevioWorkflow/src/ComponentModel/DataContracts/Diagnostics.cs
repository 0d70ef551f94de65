/*
 * Data contracts the administration console uses for diagnostics. They describe files and
 * directories with combinable flag bits, queue addresses with their security setting, assemblies,
 * error logs, and subscriber statistics kept per repository and per evaluator. Each class is
 * marked both DataContract and Serializable, so DataContractSerializer carries only its DataMember
 * members while binary serialization carries all of its fields. RecordEvent and SetFlag are the
 * only behavior beyond holding values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// Each value is its own bit, so several combine: File | Hidden is 5.
    /// </summary>
    [Flags]
    [DataContract]
    public enum FileSystemItemFlags
    {
        [EnumMember] None = 0,
        [EnumMember] File = 1,
        [EnumMember] Directory = 2,
        [EnumMember] Hidden = 4,
        [EnumMember] Compressed = 8,
    }

    /// <summary>
    /// A file or directory on the server, as the administration console lists it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class FileSystemItemData
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public long Size { get; set; }
        [DataMember] public DateTime CreationDate { get; set; }
        [DataMember] public DateTime ModifiedDate { get; set; }
        [DataMember] public FileSystemItemFlags Flags { get; set; }

        public void SetFlag(FileSystemItemFlags flag, bool value)
        {
            // Sets or clears every bit of flag at once: with Flags 5 (File, Hidden),
            // SetFlag(Hidden, false) gives 5 & ~4 = 1, and SetFlag(Compressed, true) gives 5 | 8 =
            // 13.
            Flags = value ? Flags | flag : Flags & ~flag;
        }
    }

    /// <summary>
    /// The address of one of the server's queued services and whether it is secured.
    /// </summary>
    [DataContract]
    [Serializable]
    public class MessageQueueData
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public bool UseTransportSecurity { get; set; }
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics
{
    /// <summary>
    /// An assembly the server loaded or holds for its workflows.
    /// </summary>
    [DataContract]
    [Serializable]
    public class AssemblyFileData
    {
        [DataMember] public string AssemblyName { get; set; }
        [DataMember] public string AssemblyQualifiedName { get; set; }
        [DataMember] public string AssemblyVersion { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string FrameworkVersion { get; set; }
        [DataMember] public string CodeBase { get; set; }
        [DataMember] public string Company { get; set; }
        [DataMember] public string Copyright { get; set; }
        /// <summary>
        /// Nested data of the assembly's file, serialized as part of this contract.
        /// </summary>
        [DataMember] public FileSystemItemData FileData { get; set; }
    }

    /// <summary>
    /// One of the server's error logs.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ErrorLogData
    {
        /// <summary>
        /// This class has no parameterless constructor. DataContractSerializer does not call
        /// constructors when reading, so deserialization still works.
        /// </summary>
        public ErrorLogData(int type, DateTime creationTime, DateTime lastWriteTime, string name, long size)
        {
            Type = type;
            CreationTime = creationTime;
            LastWriteTime = lastWriteTime;
            Name = name;
            Size = size;
        }

        [DataMember] public int Type { get; set; }
        [DataMember] public DateTime CreationTime { get; set; }
        [DataMember] public DateTime LastWriteTime { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public long Size { get; set; }
    }

    /// <summary>
    /// A subscriber's usage, as it reports it to the server.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SubscriberStatData
    {
        /// <summary>
        /// The constructor runs only for objects made in code, where it leaves both dictionaries
        /// empty and ready for adding. Deserialized objects get their dictionaries from the data.
        /// </summary>
        public SubscriberStatData()
        {
            NotificationStats = new Dictionary<string, NotificationStatData>();
            EvaluatorStats = new Dictionary<string, List<SubscriberEvaluatorStatData>>();
        }

        [DataMember] public string SubscriberName { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public DateTime UpdateTime { get; set; }
        /// <summary>Per repository.</summary>
        [DataMember] public Dictionary<string, NotificationStatData> NotificationStats { get; set; }
        /// <summary>Per repository, per evaluator.</summary>
        [DataMember] public Dictionary<string, List<SubscriberEvaluatorStatData>> EvaluatorStats { get; set; }
    }

    /// <summary>
    /// How a subscriber handles the notifications of one repository.
    /// </summary>
    [DataContract]
    [Serializable]
    public class NotificationStatData
    {
        public NotificationStatData()
        {
            // Starts both dictionaries empty, so RecordEvent can add to Events on a new object.
            PerformanceCounters = new Dictionary<string, decimal>();
            Events = new Dictionary<string, long>();
        }

        [DataMember] public long LastEventProcessed { get; set; }
        [DataMember] public DateTime LastNotificationReceived { get; set; }
        [DataMember] public DateTime RuleUpdateTime { get; set; }
        [DataMember] public long IdleTicks { get; set; }
        [DataMember] public long TotalTicks { get; set; }
        [DataMember] public int TotalMissedNotificationChecks { get; set; }
        [DataMember] public int TotalNotificationsFiltered { get; set; }
        [DataMember] public int TotalStalledNotificationChecks { get; set; }
        [DataMember] public string Error { get; set; }
        [DataMember] public Dictionary<string, decimal> PerformanceCounters { get; set; }
        /// <summary>How many events of each kind were handled.</summary>
        [DataMember] public Dictionary<string, long> Events { get; set; }

        public void RecordEvent(Enum trigger)
        {
            // The key is the enum member's name. A value with no name becomes its number as text,
            // and a combined flags value becomes names joined by ", ".
            string key = trigger.ToString();
            long count;
            // A missing key leaves count at 0, so the first event of a kind stores 1 and the
            // second stores 2.
            Events.TryGetValue(key, out count);
            Events[key] = count + 1;
        }
    }

    /// <summary>
    /// How one evaluator of a subscriber performs.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SubscriberEvaluatorStatData
    {
        [DataMember] public string Evaluator { get; set; }
        [DataMember] public int TotalEvaluated { get; set; }
        [DataMember] public int TotalSatisfied { get; set; }
        [DataMember] public long LastSequenceNumber { get; set; }
        [DataMember] public long ProcessingTicks { get; set; }
        [DataMember] public long TotalTicks { get; set; }
        [DataMember] public string Error { get; set; }
    }
}
