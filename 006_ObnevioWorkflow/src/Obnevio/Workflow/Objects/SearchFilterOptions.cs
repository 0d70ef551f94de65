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

        public string WorkflowName { get; set; }

        /// <summary>Null: instances of every version of the workflow.</summary>
        public int? WorkflowVersion { get; set; }

        public string WorkflowRule { get; set; }

        public string WorkflowUser { get; set; }

        /// <summary>Null: the server chooses the instances to look at from the statuses searched.</summary>
        public ArchiveStatus? ArchivalStatus { get; set; }

        /// <summary>The most instances one search returns (0: the server's page of 50).</summary>
        public int PageSize { get; set; }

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
            };
        }
    }
}
