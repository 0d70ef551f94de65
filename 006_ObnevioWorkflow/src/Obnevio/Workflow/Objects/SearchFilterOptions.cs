using System;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// The criteria of a search of workflow instances as the designer edits them; the server's
    /// tracking search takes them as <see cref="FilterOptions"/>.
    /// </summary>
    [Serializable]
    public class SearchFilterOptions
    {
        /// <summary>Which instances a search looks at: running (active), ended (archived) or both; the server's ArchiveStatus.</summary>
        public enum ArchiveStatus
        {
            ReturnRunning = ComponentModel.DataContracts.ArchiveStatus.Active,
            ReturnArchived = ComponentModel.DataContracts.ArchiveStatus.Archived,
            ReturnAll = ComponentModel.DataContracts.ArchiveStatus.Both,
        }

        /// <summary>The instance statuses a report counts (the server's <see cref="ComponentModel.WorkflowStatusProxy"/> values).</summary>
        public enum WorkflowStatus
        {
            Executing = ComponentModel.WorkflowStatusProxy.Executing,
            Finished = ComponentModel.WorkflowStatusProxy.Finished,
            Canceled = ComponentModel.WorkflowStatusProxy.Canceled,
            Running = ComponentModel.WorkflowStatusProxy.Running,
            Suspended = ComponentModel.WorkflowStatusProxy.Suspended,
            Completed = ComponentModel.WorkflowStatusProxy.Completed,
            Terminated = ComponentModel.WorkflowStatusProxy.Terminated,
            /// <summary>Idle: waiting for an event.</summary>
            Waiting = ComponentModel.WorkflowStatusProxy.Idle,
            // The server tracks no status of these two (a search for them finds nothing).
            Paused = -2,
            Unknown = -1,
        }

        /// <summary>How a start or status time criterion is given (the server's DateTimeStyle).</summary>
        public enum DateTimeStyle
        {
            None = ComponentModel.DataContracts.DateTimeStyle.None,
            Any = ComponentModel.DataContracts.DateTimeStyle.Any,
        }

        /// <summary>The paging key: the server returns what lies after it (0: from the start).</summary>
        public long SearchId { get; set; }

        public string WorkflowName { get; set; }

        /// <summary>Null: instances of every version of the workflow.</summary>
        public int? WorkflowVersion { get; set; }

        public string WorkflowRule { get; set; }

        public string WorkflowUser { get; set; }

        /// <summary>Null: the server chooses the instances to look at from the statuses searched.</summary>
        public ArchiveStatus? ArchivalStatus { get; set; }

        /// <summary>The most instances one search returns (0: the server's page of 50).</summary>
        public int PageSize { get; set; }

        /// <summary>A copy of the criteria (its own list of statuses).</summary>
        public SearchFilterOptions Clone()
        {
            SearchFilterOptions copy = (SearchFilterOptions)this.MemberwiseClone();
            copy.Statuses = this.Statuses == null ? null : (WorkflowStatus[])this.Statuses.Clone();
            return copy;
        }

        /// <summary>Null or empty: every status.</summary>
        public WorkflowStatus[] Statuses { get; set; }

        public DateTimeStyle StartTimeStyle { get; set; }

        public DateTimeStyle StatusTimeStyle { get; set; }

        /// <summary>Instances whose status changed at or after this time (UTC).</summary>
        public DateTime? MinStatusTime { get; set; }

        /// <summary>The repository server's name (wildcards allowed).</summary>
        public string Server { get; set; }

        public string Repository { get; set; }

        /// <summary>The name of an activity of the instances (wildcards allowed).</summary>
        public string ExecutingActivity { get; set; }

        /// <summary>Whether <see cref="ExecutingActivity"/> only matches activities still executing.</summary>
        public bool SearchExecutingActivitiesOnly { get; set; }

        public string EntryName { get; set; }

        public bool EntryNameOnlyForStartingEntry { get; set; }

        public string EntryPath { get; set; }

        public int? MinEntryId { get; set; }

        public int? MaxEntryId { get; set; }

        public bool EntryIdOnlyForStartingEntry { get; set; }

        public string UserDataName { get; set; }

        public string UserDataValue { get; set; }

        public bool? HasErrors { get; set; }

        public bool? HasWarnings { get; set; }

        public bool? HasInformation { get; set; }

        /// <summary>One instance to look for (the server's criteria have no instance id: it is not sent).</summary>
        public Guid? InstanceId { get; set; }

        internal static SearchFilterOptions FromFilterOptions(FilterOptions options)
        {
            return new SearchFilterOptions
            {
                WorkflowName = options.WorkflowName,
                WorkflowVersion = options.WorkflowVersion,
                WorkflowRule = options.WorkflowRule,
                WorkflowUser = options.WorkflowUser,
                ArchivalStatus = (ArchiveStatus?)options.ArchiveStatus,
                PageSize = options.PageSize,
                SearchId = options.SearchId,
                Statuses = options.Statuses == null ? null : Array.ConvertAll(options.Statuses, status => (WorkflowStatus)status),
                StartTimeStyle = (DateTimeStyle)options.StartTimeStyle,
                StatusTimeStyle = (DateTimeStyle)options.StatusTimeStyle,
                MinStatusTime = options.MinStatusTime,
                Server = options.Server,
                Repository = options.Repository,
                ExecutingActivity = options.ActivityName,
                SearchExecutingActivitiesOnly = options.OnlySearchExecutingActivities,
                EntryName = options.EntryName,
                EntryNameOnlyForStartingEntry = options.EntryNameOnlyForStartingEntry,
                EntryPath = options.EntryPath,
                MinEntryId = options.MinEntryId,
                MaxEntryId = options.MaxEntryId,
                EntryIdOnlyForStartingEntry = options.EntryIdOnlyForStartingEntry,
                UserDataName = options.UserDataName,
                UserDataValue = options.UserDataValue,
                HasErrors = options.HasErrors,
                HasWarnings = options.HasWarnings,
                HasInformation = options.HasInformations,
            };
        }

        internal FilterOptions ToFilterOptions()
        {
            return new FilterOptions
            {
                WorkflowName = this.WorkflowName,
                WorkflowVersion = this.WorkflowVersion,
                WorkflowRule = this.WorkflowRule,
                WorkflowUser = this.WorkflowUser,
                ArchiveStatus = (ComponentModel.DataContracts.ArchiveStatus?)this.ArchivalStatus,
                PageSize = this.PageSize,
                SearchId = this.SearchId,
                Statuses = this.Statuses == null ? null : Array.ConvertAll(this.Statuses, status => (ComponentModel.WorkflowStatusProxy)status),
                StartTimeStyle = (ComponentModel.DataContracts.DateTimeStyle)this.StartTimeStyle,
                StatusTimeStyle = (ComponentModel.DataContracts.DateTimeStyle)this.StatusTimeStyle,
                MinStatusTime = this.MinStatusTime,
                Server = this.Server,
                Repository = this.Repository,
                ActivityName = this.ExecutingActivity,
                OnlySearchExecutingActivities = this.SearchExecutingActivitiesOnly,
                EntryName = this.EntryName,
                EntryNameOnlyForStartingEntry = this.EntryNameOnlyForStartingEntry,
                EntryPath = this.EntryPath,
                MinEntryId = this.MinEntryId,
                MaxEntryId = this.MaxEntryId,
                EntryIdOnlyForStartingEntry = this.EntryIdOnlyForStartingEntry,
                UserDataName = this.UserDataName,
                UserDataValue = this.UserDataValue,
                HasErrors = this.HasErrors,
                HasWarnings = this.HasWarnings,
                HasInformations = this.HasInformation,
            };
        }
    }
}
