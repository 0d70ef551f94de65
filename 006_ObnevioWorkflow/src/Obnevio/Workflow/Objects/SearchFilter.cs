using System;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A search of workflow instances saved on the workflow server under a name
    /// (<see cref="WorkflowTracking.GetUserSearchFilters"/>).
    /// </summary>
    public class SearchFilter
    {
        internal SearchFilter(FilterInfo information)
        {
            this.FilterId = information.FilterId;
            this.Name = information.FilterName;
        }

        public Guid FilterId { get; private set; }

        public string Name { get; private set; }
    }
}
