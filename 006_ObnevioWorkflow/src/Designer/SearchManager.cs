using System;
using System.Collections.Generic;
using System.Threading;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI.Search;

namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// Runs the designer's searches of workflow instances on the workflow server in the background
    /// and keeps the results of the last one for the results pane.
    /// </summary>
    public class SearchManager
    {
        private static readonly SearchManager instance = new SearchManager();

        private SearchManager()
        {
            this.Results = new List<SearchResult>();
        }

        public static SearchManager Instance
        {
            get { return instance; }
        }

        /// <summary>Raised on the search's thread when it ended, with its error (null when it ran).</summary>
        public event EventHandler<EventArgs<Exception>> SearchFinished;

        /// <summary>The criteria of the last search.</summary>
        public SearchFilterOptions CurrentSearch { get; private set; }

        /// <summary>The instances the last search found.</summary>
        public List<SearchResult> Results { get; private set; }

        /// <summary>
        /// Starts a search with the criteria (null: those of the last search); false when there are
        /// none. isCommonSearch tells the usage feedback that one of the toolbox's common searches ran.
        /// </summary>
        public bool RunSearch(SearchFilterOptions options, string name, bool isCommonSearch)
        {
            options = options ?? this.CurrentSearch;
            if (options == null)
            {
                return false;
            }
            this.CurrentSearch = options;
            CommandTracker.RecordCommand("User.Search", "SearchManager", isCommonSearch ? "CommonSearch" : name);
            ThreadPool.QueueUserWorkItem(this.Search, options);
            return true;
        }

        private void Search(object options)
        {
            Exception error = null;
            try
            {
                BaseProject.SetThreadCulture();
                BaseProject.SetStatusMessage(this, Resources.SearchingStatusMessage);
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    this.Results = connection.Database.Tracking.SearchInstances((SearchFilterOptions)options).ConvertAll(found => new SearchResult(found));
                }
            }
            catch (Exception ex)
            {
                error = ex;
                BaseProject.ShowErrorMessage(WER.NewException(385, ex), true);
            }
            finally
            {
                BaseProject.SetStatusMessage();
            }
            this.SearchFinished?.Invoke(this, new EventArgs<Exception>(error));
        }
    }
}
