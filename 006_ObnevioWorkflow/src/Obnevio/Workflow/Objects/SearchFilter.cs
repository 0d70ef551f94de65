using System;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.Search;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A search of workflow instances saved on the workflow server under a name
    /// (<see cref="WorkflowTracking.GetUserSearchFilters"/>). Create, Update and Delete go to the
    /// server over a connection of their own.
    /// </summary>
    public class SearchFilter : SearchFilterInfo
    {
        private SearchFilterOptions options;

        internal SearchFilter(FilterInfo information)
        {
            this.FilterId = information.FilterId;
            this.Name = information.FilterName;
        }

        internal SearchFilter(Filter filter)
        {
            this.FilterId = filter.FilterId;
            this.Name = filter.Name;
            this.Author = filter.AuthorName;
            this.IsPublic = filter.PublicFilter;
            this.options = SearchFilterOptions.FromFilterOptions(filter.Options);
        }

        /// <summary>The account name of the user the search is saved for.</summary>
        public string Author { get; set; }

        public bool IsPublic { get; set; }

        /// <summary>The criteria (those of a listed search are read from the server when first asked for).</summary>
        public SearchFilterOptions Options
        {
            get
            {
                if (this.options == null)
                {
                    using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    {
                        SearchFilter saved = connection.Database.Tracking.GetSearchFilter(this.FilterId);
                        this.options = saved != null ? saved.Options : new SearchFilterOptions();
                    }
                }
                return this.options;
            }
            set { this.options = value; }
        }

        /// <summary>Saves the new search; the server refuses a name the author has for another search.</summary>
        public void Create()
        {
            this.Update();
        }

        public void Update()
        {
            OperationCommand command = new OperationCommand(KnownOperation.SaveFilter);
            command.SetParameter("Value", new Filter { FilterId = this.FilterId, Name = this.Name, AuthorName = this.Author, PublicFilter = this.IsPublic, Options = this.Options.ToFilterOptions() });
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                connection.ExecuteCommand(command);
            }
        }

        public void Delete()
        {
            OperationCommand command = new OperationCommand(KnownOperation.DeleteFilter);
            command.SetParameter(ParameterSet.IdParameter, this.FilterId);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                connection.ExecuteCommand(command);
            }
        }

        /// <summary>A search not saved yet, with empty criteria.</summary>
        internal static SearchFilter CreateNew()
        {
            return new SearchFilter(new Filter { FilterId = Guid.NewGuid(), Options = new FilterOptions() });
        }
    }
}
