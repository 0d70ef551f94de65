/*
 * Data contracts for workflow tracking, spread over several namespaces. They cover instance and
 * activity status, control actions, the criteria of a search (FilterOptions, with nested date and
 * business process conditions), and saved filters whose options round-trip through XML text.
 * Search results and instance data carry a 64-bit flag set; alongside them are activity and data
 * item details and the pages of a tracking query. Every class is DataContract and most are also
 * Serializable, so only DataMember members travel through DataContractSerializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using System.Text;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The status of a workflow instance or activity as the tracking tables record it.
    /// </summary>
    [DataContract]
    public enum WorkflowStatusProxy
    {
        /// <summary>
        /// Over a data contract an enum value travels by its member name. A value that is no member
        /// here cannot be serialized, and renaming a member breaks clients that use the old name.
        /// </summary>
        [EnumMember] Executing = 0,
        [EnumMember] Finished = 1,
        [EnumMember] Running = 2,
        [EnumMember] Canceled = 3,
        [EnumMember] Idle = 4,
        [EnumMember] Suspended = 5,
        [EnumMember] Completed = 6,
        [EnumMember] Terminated = 7,
        [EnumMember] Aborted = 8,
        [EnumMember] Faulted = 9,
        [EnumMember] Created = 10,
        [EnumMember] StopPending = 11,
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// What a client asks a workflow to do, or one of its instances.
    /// </summary>
    [DataContract]
    public enum WorkflowInstanceControlAction
    {
        /// <summary>
        /// Members after Nothing are numbered implicitly, 1 through 5. Inserting a member renumbers
        /// those that follow it.
        /// </summary>
        [EnumMember] Nothing = 0,
        [EnumMember] Suspend,
        [EnumMember] Resume,
        [EnumMember] EndNormally,
        [EnumMember] EndAbnormally,
        [EnumMember] Version,
    }

    [DataContract]
    public enum ArchiveStatus
    {
        [EnumMember] Active = 0,
        [EnumMember] Archived,
        [EnumMember] Both,
    }

    [DataContract]
    public enum DateTimeStyle
    {
        /// <summary>
        /// None is 0, so a new FilterOptions starts with both StartTimeStyle and StatusTimeStyle
        /// set to None.
        /// </summary>
        [EnumMember] None = 0,
        [EnumMember] Any,
        [EnumMember] AnyTime,
        [EnumMember] Exactly,
        [EnumMember] Between,
        [EnumMember] EarlierThanOrEqualTo,
        [EnumMember] LaterThanOrEqualTo,
        [EnumMember] Today,
        [EnumMember] SinceYesterday,
        [EnumMember] ThisWeek,
        [EnumMember] LastWeek,
        [EnumMember] ThisMonth,
        [EnumMember] LastMonth,
        /// <summary>
        /// WithinLast goes with the WithinLastUnit and WithinLastValue members of a search, for
        /// example Day and 3.
        /// </summary>
        [EnumMember] WithinLast,
    }

    [DataContract]
    public enum DateTimeUnit
    {
        /// <summary>
        /// Millisecond is 0, so an unit never set reads as Millisecond.
        /// </summary>
        [EnumMember] Millisecond = 0,
        [EnumMember] Second,
        [EnumMember] Minute,
        [EnumMember] Hour,
        [EnumMember] Day,
        [EnumMember] Week,
        [EnumMember] Month,
        [EnumMember] Year,
    }

    /// <summary>
    /// The criteria of a tracking search: instances by workflow, rule, user, status, times,
    /// entries, messages and business process data.
    /// </summary>
    [DataContract]
    [Serializable]
    public class FilterOptions
    {
        /// <summary>
        /// Nullable members can carry "not given" as distinct from false or zero.
        /// </summary>
        [DataMember] public Guid? FilterId { get; set; }
        [DataMember] public long SearchId { get; set; }
        [DataMember] public string WorkflowName { get; set; }
        [DataMember] public int? WorkflowVersion { get; set; }
        [DataMember] public string WorkflowRule { get; set; }
        [DataMember] public string WorkflowUser { get; set; }
        [DataMember] public string ActivityName { get; set; }
        [DataMember] public bool OnlySearchExecutingActivities { get; set; }
        /// <summary>
        /// An array of statuses, which may be null or hold several of them.
        /// </summary>
        [DataMember] public WorkflowStatusProxy[] Statuses { get; set; }
        [DataMember] public ArchiveStatus? ArchiveStatus { get; set; }
        [DataMember] public bool? HasErrors { get; set; }
        [DataMember] public bool? HasWarnings { get; set; }
        [DataMember] public bool? HasInformations { get; set; }
        [DataMember] public DateTimeStyle StartTimeStyle { get; set; }
        [DataMember] public DateTime? MinStartTime { get; set; }
        [DataMember] public DateTime? MaxStartTime { get; set; }
        [DataMember] public DateTimeUnit StartTimeWithinLastUnit { get; set; }
        [DataMember] public int StartTimeWithinLastValue { get; set; }
        [DataMember] public DateTimeStyle StatusTimeStyle { get; set; }
        [DataMember] public DateTime? MinStatusTime { get; set; }
        [DataMember] public DateTime? MaxStatusTime { get; set; }
        [DataMember] public DateTimeUnit StatusTimeWithinLastUnit { get; set; }
        [DataMember] public int StatusTimeWithinLastValue { get; set; }
        [DataMember] public string Server { get; set; }
        [DataMember] public string Repository { get; set; }
        [DataMember] public int? MinEntryId { get; set; }
        [DataMember] public int? MaxEntryId { get; set; }
        [DataMember] public bool EntryIdOnlyForStartingEntry { get; set; }
        [DataMember] public string EntryPath { get; set; }
        [DataMember] public bool EntryPathOnlyForStartingEntry { get; set; }
        [DataMember] public string EntryName { get; set; }
        [DataMember] public bool EntryNameOnlyForStartingEntry { get; set; }
        [DataMember] public string UserDataName { get; set; }
        [DataMember] public string UserDataValue { get; set; }
        [DataMember] public int PageSize { get; set; }
        /// <summary>
        /// Nested business process criteria from another namespace, written into the same XML as
        /// the rest of the options.
        /// </summary>
        [DataMember] public BusinessProcesses.BusinessProcessSearchData BusinessProcess { get; set; }

        /// <summary>The options as XML text (their data contract), as a saved filter stores them.</summary>
        public string SaveXml()
        {
            StringBuilder text = new StringBuilder();
            // Default writer settings. The writer is disposed before the text is read, so
            // everything is flushed.
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                // Writes only the DataMember members, under a root element named after the
                // FilterOptions contract.
                new DataContractSerializer(typeof(FilterOptions)).WriteObject(writer, this);
            }
            return text.ToString();
        }

        /// <summary>
        /// Throws on malformed XML or on a root that is not the FilterOptions contract; null text
        /// throws in StringReader. Members missing from the XML keep their type defaults, since no
        /// constructor runs.
        /// </summary>
        public static FilterOptions LoadXml(string xml)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                return (FilterOptions)new DataContractSerializer(typeof(FilterOptions)).ReadObject(reader);
            }
        }
    }

    /// <summary>
    /// A date condition of a search: a style and, as the style needs, a range or a "within the
    /// last" amount.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SearchFilterDateData
    {
        [DataMember] public DateTimeStyle Style { get; set; }
        [DataMember] public DateTime? MinTime { get; set; }
        [DataMember] public DateTime? MaxTime { get; set; }
        [DataMember] public DateTimeUnit WithinLastUnit { get; set; }
        [DataMember] public int WithinLastValue { get; set; }
    }

    /// <summary>
    /// A saved search filter.
    /// </summary>
    [DataContract]
    [Serializable]
    public class Filter
    {
        [DataMember] public Guid FilterId { get; set; }
        [DataMember] public string Name { get; set; }
        /// <summary>The author's account SID (string form), as saved filters are keyed.</summary>
        [DataMember] public string AuthorId { get; set; }
        [DataMember] public string AuthorName { get; set; }
        [DataMember] public bool PublicFilter { get; set; }
        [DataMember] public FilterOptions Options { get; set; }

        /// <summary>A saved filter as stored: its options are the XML text FilterOptions.SaveXml wrote.</summary>
        public static Filter CreateFilter(string name, string authorName, string authorId, bool isPublic, Guid filterId, string filterOptions)
        {
            // Options are parsed here, so stored text that LoadXml rejects throws and builds no
            // Filter.
            return new Filter { Name = name, AuthorName = authorName, AuthorId = authorId, PublicFilter = isPublic, FilterId = filterId, Options = FilterOptions.LoadXml(filterOptions) };
        }
    }

    [DataContract]
    [Serializable]
    public class FilterInfo
    {
        [DataMember] public Guid FilterId { get; set; }
        [DataMember] public string FilterName { get; set; }

        /// <summary>
        /// Only the name and the id of a saved filter, without its options.
        /// </summary>
        public static FilterInfo Create(string filterName, Guid filterId)
        {
            return new FilterInfo { FilterName = filterName, FilterId = filterId };
        }
    }

    /// <summary>
    /// One instance found by a search.
    /// </summary>
    [DataContract]
    [Serializable]
    public class FilterResult
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public bool Filtered { get; set; }
        [DataMember] public WorkflowInstanceData InstanceData { get; set; }
    }

    /// <summary>
    /// A workflow instance as tracking knows it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowInstanceData
    {
        [DataMember] public Guid InstanceId { get; set; }
        [DataMember] public Guid? ParentInstanceId { get; set; }
        [DataMember] public long TrackingId { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public string WorkflowName { get; set; }
        [DataMember] public int Version { get; set; }
        [DataMember] public string WorkflowRuleName { get; set; }
        [DataMember] public string InitiatorName { get; set; }
        [DataMember] public WorkflowStatusProxy InstanceStatus { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public DateTime StatusTime { get; set; }
        /// <summary>
        /// A bit set read and changed only through HasFlag and SetFlag below; the meaning of each
        /// bit is up to the code that sets it.
        /// </summary>
        [DataMember] public long Flags { get; set; }
        [DataMember] public string WorkflowViewUrl { get; set; }
        [DataMember] public string BPViewUrl { get; set; }
        [DataMember] public string FullscreenBPViewUrl { get; set; }
        [DataMember] public string StartingEntryRepository { get; set; }
        [DataMember] public string StartingEntryServer { get; set; }
        [DataMember] public int StartingEntryId { get; set; }
        [DataMember] public string StartingEntryName { get; set; }
        [DataMember] public string StartingEntryPath { get; set; }
        [DataMember] public Guid StartingEntryGuid { get; set; }
        [DataMember] public long IdleMilliseconds { get; set; }
        [DataMember] public bool HasErrorMessages { get; set; }
        [DataMember] public bool HasWarningMessages { get; set; }
        [DataMember] public bool HasInformationMessages { get; set; }
        /// <summary>The business process instance's name and status, when the workflow is a business process.</summary>
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string ProcessStatus { get; set; }

        public bool HasFlag(long flag)
        {
            // True only when every bit of flag is set: with Flags 6, HasFlag(4) is true and
            // HasFlag(5) is false. HasFlag(0) is always true.
            return (Flags & flag) == flag;
        }

        public void SetFlag(long flag, bool value)
        {
            // Sets or clears all bits of flag at once: with Flags 6, SetFlag(2, false) gives 4.
            Flags = value ? (Flags | flag) : (Flags & ~flag);
        }
    }

    [DataContract]
    [Serializable]
    public class ShortWorkflowInstanceData
    {
        [DataMember] public Guid InstanceId { get; set; }
        [DataMember] public string WorkflowRuleName { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ActivityDetail
    {
        [DataMember] public long ActivityId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public Guid ContextId { get; set; }
        [DataMember] public Guid ParentContextId { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public DateTime EndTime { get; set; }
        [DataMember] public int ActivityStatusFlag { get; set; }
        /// <summary>
        /// Nullable, so an activity without a work time can be told apart from one with a
        /// zero-length time.
        /// </summary>
        [DataMember] public TimeSpan? WorkTime { get; set; }
    }

    /// <summary>
    /// A tracked message, entry or token of an instance.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DataItem
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Value { get; set; }
        [DataMember] public string Activity { get; set; }
        [DataMember] public long ActivityId { get; set; }
        [DataMember] public string Extension { get; set; }
        [DataMember] public DateTime Time { get; set; }
    }

    /// <summary>
    /// Counts and times of one activity over the instances of a report.
    /// </summary>
    [DataContract]
    [Serializable]
    public class RunningActivityFullData
    {
        /// <summary>The workflow's id.</summary>
        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public int Version { get; set; }
        [DataMember] public int Count { get; set; }
        [DataMember] public int ExecutingCount { get; set; }
        [DataMember] public int FinishedCount { get; set; }
        [DataMember] public int CanceledCount { get; set; }
        [DataMember] public TimeSpan AverageTime { get; set; }
        [DataMember] public TimeSpan MaxTime { get; set; }
        [DataMember] public TimeSpan MinTime { get; set; }
    }

    /// <summary>
    /// What a page of a tracking query's rows tells besides its rows.
    /// </summary>
    [Flags]
    [DataContract]
    public enum TrackingQueryFlags
    {
        /// <summary>
        /// Each value is its own bit, so a page can carry several: HasMetaTag | CompleteResult is
        /// 5.
        /// </summary>
        [EnumMember] None = 0,
        /// <summary>The first row holds the column names.</summary>
        [EnumMember] HasMetaTag = 1,
        /// <summary>No row was left to read.</summary>
        [EnumMember] EndOfResults = 2,
        /// <summary>The page holds the last rows of the query.</summary>
        [EnumMember] CompleteResult = 4,
        /// <summary>The query failed or is not (or no longer) open.</summary>
        [EnumMember] QueryErrorOrNotFound = 8,
    }

    /// <summary>
    /// The rows of one page of a tracking query.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TrackingQueryResults
    {
        /// <summary>
        /// Data starts as an empty list so rows can be added at once, and Flags starts as None.
        /// </summary>
        public TrackingQueryResults(Guid queryId)
        {
            QueryId = queryId;
            Data = new List<ArrayList>();
        }

        [DataMember] public Guid QueryId { get; set; }
        [DataMember] public TrackingQueryFlags Flags { get; set; }
        /// <summary>
        /// Each ArrayList is one row. When HasMetaTag is set, the first row holds the column names
        /// rather than data.
        /// </summary>
        [DataMember] public List<ArrayList> Data { get; set; }
    }

    [DataContract]
    [Serializable]
    public class FullInstanceDetails
    {
        /// <summary>
        /// Both lists start empty so details can be added at once; deserialized objects get theirs
        /// from the data.
        /// </summary>
        public FullInstanceDetails()
        {
            ActivityDetails = new List<ActivityDetail>();
            DataItems = new List<DataItem>();
        }

        [DataMember] public WorkflowInstanceData InstanceData { get; set; }
        [DataMember] public List<ActivityDetail> ActivityDetails { get; set; }
        [DataMember] public List<DataItem> DataItems { get; set; }
    }
}

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// The kind of a message tracked for an activity.
    /// </summary>
    [DataContract]
    public enum ActivityMessageType
    {
        /// <summary>
        /// Numbers are explicit, so adding a member elsewhere in the list keeps these values.
        /// </summary>
        [EnumMember] Unspecified = 0,
        [EnumMember] Error = 1,
        [EnumMember] Warning = 2,
        [EnumMember] ReferenceId = 3,
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses
{
    /// <summary>
    /// The business process part of a tracking search.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessSearchData
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Status { get; set; }
        /// <summary>
        /// Each date condition is a SearchFilterDateData that may be null.
        /// </summary>
        [DataMember] public SearchFilterDateData InstanceDueDate { get; set; }
        /// <summary>
        /// Nullable flags leave a condition out when null, instead of forcing true or false.
        /// </summary>
        [DataMember] public bool? IsInstanceOverdue { get; set; }
        [DataMember] public bool? ActiveStep { get; set; }
        [DataMember] public bool? IsStepOverdue { get; set; }
        [DataMember] public string StepName { get; set; }
        [DataMember] public string StepResolution { get; set; }
        [DataMember] public string StepInstructions { get; set; }
        [DataMember] public SearchFilterDateData StepStartDate { get; set; }
        [DataMember] public SearchFilterDateData StepEndDate { get; set; }
        [DataMember] public SearchFilterDateData StepDueDate { get; set; }
        [DataMember] public string ParticipantName { get; set; }
        [DataMember] public string ParticipantRole { get; set; }
    }
}

namespace Obnevio.Workflow.Runtime
{
    using Obnevio.Workflow.ComponentModel.DataContracts;

    /// <summary>
    /// The activities and messages tracked for one instance.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowDetails
    {
        /// <summary>
        /// The lists are stored as passed, not copied, so later changes by the caller show through.
        /// </summary>
        public WorkflowDetails(int workflowId, List<ActivityDetail> activityDetails, List<DataItem> dataItems)
        {
            WorkflowId = workflowId;
            ActivityDetails = activityDetails;
            DataItems = dataItems;
        }

        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public List<ActivityDetail> ActivityDetails { get; set; }
        [DataMember] public List<DataItem> DataItems { get; set; }
    }
}
