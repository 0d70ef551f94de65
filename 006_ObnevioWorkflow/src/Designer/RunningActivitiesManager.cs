/*
 * Runs a paged report of running activities on a thread pool thread and manages the user's saved
 * search filters. RunActivitiesReport normalizes the filter, raises a cancelable starting event,
 * swaps in a fresh currentResults list, creates or reuses one results view, and queues
 * CompleteReport. CompleteReport pages through CreateActivityReport, using the Id of the last row
 * returned as the SearchId cursor, groups rows by Id into WorkflowReportCollection objects, and
 * pushes new and updated collections to the view at most every 500 ms and once more at the end.
 * Two volatile flags coordinate the threads: activitiesReportRunning lets the caller or the
 * running event stop the paging loop, and activitiesReportCompleted tells a new run when the
 * previous worker has exited. Most filter methods open their own default connection for a single
 * database call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.ComponentModel.Search;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Connection.Lfso;
using System.ComponentModel;

namespace Obnevio.Workflow.Designer
{
    public class RunningActivitiesManager : IFilterProvider
    {
        /// <summary>
        /// Wraps the filter so it can travel as the single state object of the thread pool work
        /// item.
        /// </summary>
        private class SearchData
        {
            public SearchData(SearchFilterOptions filter)
            {
                this.Filter = filter;
            }

            public SearchFilterOptions Filter { get; set; }
        }
        /// <summary>
        /// Raised on the calling thread with the processed filter before any work is queued;
        /// setting Cancel makes RunActivitiesReport return false without touching the current
        /// results.
        /// </summary>
        public event CancelEventHandler<SearchFilterOptions> ActivitiesReportStarting;
        /// <summary>
        /// Raised from the worker thread after each page while the report is running; setting
        /// Cancel ends the paging loop after the current page.
        /// </summary>
        public event CancelEventHandler ActivitiesReportRunning;
        /// <summary>
        /// Carries null on success or the exception on failure; raised from the worker thread, or
        /// from the calling thread when setup in RunActivitiesReport throws.
        /// </summary>
        public event EventHandler<Obnevio.EventArgs<Exception>> ActivitiesReportFinished;
        
        /// <summary>
        /// Collections already sent to the view for the current run; it is replaced, never cleared,
        /// at the start of each run, and reads and writes go through resultsLock.
        /// </summary>
        List<WorkflowReportCollection> currentResults = new List<WorkflowReportCollection>();

        /// <summary>
        /// Paging cursor for the worker: the Id of the last row of the previous page, reset to 0 at
        /// the start of each run.
        /// </summary>
        private long lastSearchId = 0;
        /// <summary>
        /// The last filter run, reused when RunActivitiesReport is called without one and exposed
        /// through CurrentSearch.
        /// </summary>
        private SearchFilterOptions lastOptions;
        private object resultsLock = new object();
        /// <summary>
        /// True while a worker is paging; clearing it from either thread makes the loop stop after
        /// its current page.
        /// </summary>
        private volatile bool activitiesReportRunning = false;
        /// <summary>
        /// False from just before a work item is queued until that worker's finally block runs;
        /// RunActivitiesReport waits on it before starting again.
        /// </summary>
        private volatile bool activitiesReportCompleted = true;
        /// <summary>
        /// Created on the first run and reused by later runs, which only clear its results.
        /// </summary>
        private DUIRunningActivitiesResults reportResultsUI;
        /// <summary>
        /// Static, so report titles keep counting up across all instances.
        /// </summary>
        private static int nameCounter = 1;
        
        /// <summary>
        /// Creates a new running activities report using the provided filter and pulling all of the activities
        /// from the database.
        /// </summary>
        /// <param name="filter">The filter to use when retrieving the results for the report / search.</param>
        /// <returns>True if the report was able to run, false otherwise.</returns>
        public bool RunActivitiesReport(SearchFilterOptions filter = null)
        {
            // Usage feedback is recorded only for an explicitly passed filter, not when the last
            // filter is rerun.
            bool feedback = filter != null;
            if (filter == null && lastOptions == null)
            { //User hit search but didn't set a filter.
                return false;
            }
            // Clearing the flag makes the running worker leave its loop after its current page;
            // this thread then waits until the worker's finally block sets
            // activitiesReportCompleted.
            if (activitiesReportRunning)
            { // If there's a search currently running, need to wait until it has stopped.
                activitiesReportRunning = false;
                while(!activitiesReportCompleted)
                {
                    Thread.Sleep(50);
                    // Keeps the UI thread pumping messages while it waits, so handlers the worker
                    // raises can still be processed.
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            if (filter == null)
            { // If user didn't provide a filter, pull the last one used.
                filter = lastOptions;
            }
            else if (feedback)
            {
                ReportFeedback(filter);
            }

            // ProcessFilter changes the filter in place, so a rerun processes lastOptions again;
            // the Server step strips one leading and one trailing asterisk before wrapping again.
            ProcessFilter(filter);

            lastOptions = filter;
            // A page size of 0 is treated as unset and defaults to 100.
            if (filter.PageSize == 0)
            {
                filter.PageSize = 100;
            }


            // Handlers see the filter after processing and the page size default.
            if (this.ActivitiesReportStarting != null)
            {
                CancelEventArgs<SearchFilterOptions> args = new CancelEventArgs<SearchFilterOptions>(filter);
                this.ActivitiesReportStarting(this, args);
                if (args.Cancel) {
                    return false;
                }
            }

            try
            {
                // 0 starts the search from the beginning; the worker overwrites it with its cursor
                // before every page.
                filter.SearchId = 0;
                lock (resultsLock)
                {
                    // Assigned under the lock that the worker also takes for its lookups and
                    // appends.
                    currentResults = new List<WorkflowReportCollection>(); // don't want to clear the current one since it's still being accessed.
                }
                SearchData data = new SearchData(filter);
                // The view is created, titled with the next counter value and registered with the
                // DUIManager only once per manager.
                if (reportResultsUI == null)
                {
                    reportResultsUI = new DUIRunningActivitiesResults(this);
                    reportResultsUI.Title = string.Format(Resources.NewReportTitle, nameCounter++);
                    DUIManager.Instance.Items.Add(reportResultsUI);
                }
                reportResultsUI.ClearSearchResults();
                // Both flags are set before queueing, so a call arriving right after this one
                // already sees a run in progress and waits for it.
                activitiesReportRunning = true;
                activitiesReportCompleted = false;
                ThreadPool.QueueUserWorkItem(new WaitCallback(CompleteReport), data);
                DUIManager.Instance.Form.Activate(reportResultsUI);
                return true;
            }
            catch (Exception ex)
            {
                // With a finished handler the error goes to that handler and the designer
                // notification; otherwise it is shown directly.
                if (ActivitiesReportFinished != null)
                {
                    ActivitiesReportFinished(this, new EventArgs<Exception>(ex));
                    DesignerNotification.ReportError(ex);
                }
                else
                {
                    DUIManager.Instance.ShowException(ex);
                }
            }
            // Reached only when setup threw.
            return false;
        }
        
        /// <summary>
        /// Called when the background thread runs to retrieve all of the activity information.
        /// </summary>
        /// <param name="state">The search criteria to run against the database.</param>
        private void CompleteReport(object state)
        {
            // The flags are set by RunActivitiesReport before the work item is queued.
            try
            {
                // Thread pool threads do not carry the designer's culture, so it is set before any
                // status or error text is produced.
                BaseProject.SetThreadCulture();
                SearchData data = state as SearchData; 
                if (data == null)
                {
                    return;
                }

                // Each run starts paging from the beginning.
                lastSearchId = 0;
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    SearchFilterOptions filter = data.Filter;
                    // The view is refreshed at most once per 500 ms, so a fast series of pages is
                    // batched into fewer updates.
                    DateTime lastUiUpdate = DateTime.UtcNow;
                    TimeSpan updateDelta = TimeSpan.FromMilliseconds(500);
                    List<RunningActivitiesResult> results = new List<RunningActivitiesResult>();
                    // Collections created since the last refresh, kept in the order their first
                    // row arrived; the view receives them as new items.
                    List<WorkflowReportCollection> activitiesToAddInOrder = new List<WorkflowReportCollection>();
                    // Collections already shown that gained rows since the last refresh, each
                    // listed once.
                    List<WorkflowReportCollection> resultsUpdated = new List<WorkflowReportCollection>();
                    do
                    { //Loop to retrieve all of the results based on the filter provided.
                        BaseProject.SetStatusMessage(this, Resources.SearchingStatusMessage);
                        // Each request continues after the last row already received.
                        filter.SearchId = lastSearchId;
                        results = new List<RunningActivitiesResult>(connection.Database.Reporting.CreateActivityReport(filter, false));
                        if (results.Count > 0)
                        {
                            // For a page whose rows have Ids 5, 5 and 9, the cursor becomes 9 and
                            // the next request passes 9 as SearchId.
                            lastSearchId = results[results.Count - 1].Id;
                            lock(resultsLock)
                            {
                                foreach (RunningActivitiesResult result in results)
                                {
                                    // A row is matched first against shown collections, then
                                    // against pending ones, so rows sharing an Id end up in one
                                    // collection instead of duplicates.
                                    WorkflowReportCollection collection = currentResults.Find(x => x.Id == result.Id);
                                    if (collection == null)
                                    {
                                        collection = activitiesToAddInOrder.Find(x => x.Id == result.Id);
                                    }
                                    if (collection == null)
                                    {
                                        collection = new WorkflowReportCollection(result);
                                        activitiesToAddInOrder.Add(collection);
                                    }
                                    else
                                    {
                                        collection.AddResult(result);
                                        // Pending collections go to the view as new items with all
                                        // their rows, so only already shown ones are listed as
                                        // updated.
                                        if (!activitiesToAddInOrder.Contains(collection) && !resultsUpdated.Contains(collection))
                                        {
                                            resultsUpdated.Add(collection);
                                        }
                                    }
                                }
                            }

                        }

                        // After a refresh the pending collections join currentResults, so later
                        // rows with the same Id are found there and reported as updates.
                        if (DateTime.UtcNow - lastUiUpdate >= updateDelta && activitiesReportRunning)
                        {
                            reportResultsUI.UpdateResults(activitiesToAddInOrder, resultsUpdated);
                            lock (resultsLock)
                            {
                                currentResults.AddRange(activitiesToAddInOrder);
                            }
                            activitiesToAddInOrder.Clear();
                            resultsUpdated.Clear();
                            lastUiUpdate = DateTime.UtcNow;
                        }

                        // A handler can end the run here; setting the flag from the Cancel result
                        // also stops the do-while condition below.
                        if (ActivitiesReportRunning != null && activitiesReportRunning)
                        {
                            CancelEventArgs args = new CancelEventArgs();
                            this.ActivitiesReportRunning(this, args);
                            activitiesReportRunning = !args.Cancel;
                        }
                    }
                    while (results.Count != 0 && activitiesReportRunning);

                    // Sends whatever accumulated since the last timed refresh, including after a
                    // cancel, since the loop may end between refreshes.
                    reportResultsUI.UpdateResults(activitiesToAddInOrder, resultsUpdated);
                }
                if (ActivitiesReportFinished != null)
                {
                    ActivitiesReportFinished(this, new EventArgs<Exception>(null));
                }
            }
            catch (Exception ex)
            {
                // The wrapped error is shown first, then the finished handler and notification
                // receive the original exception.
                BaseProject.ShowErrorMessage(WER.NewException(WFErr.ErrorCompletingSearch, ex), true);
                if (ActivitiesReportFinished != null)
                {
                    ActivitiesReportFinished(this, new EventArgs<Exception>(ex));
                    DesignerNotification.ReportError(ex);
                }
            }
            finally
            {
                // Runs on success, failure and the early return alike; setting
                // activitiesReportCompleted releases a RunActivitiesReport call waiting to start.
                activitiesReportRunning = false;
                activitiesReportCompleted = true;
                BaseProject.SetStatusMessage();
            }
        }

        public bool ReportRunning
        {
            // Reads the volatile flag, so it can change between calls while a worker is active.
            get { return activitiesReportRunning; }
        }

        /// <summary>
        /// Retrieves the XML definition of the requested workflow version.
        /// </summary>
        /// <param name="workflowId">Id of the workflow that the desired version is located under.</param>
        /// <param name="versionNumber">Version number of the workflow definition to retrieve.</param>
        /// <returns>String containing the XML definition of the workflow.</returns>
        public string RetrieveDefinition(int workflowId, int versionNumber)
        {
            // Looks up the published workflow, picks the requested version and reads its
            // downloaded XML stream into a string, all while the connection is open.
            string definition;
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                PublishedWorkflow workflow = connection.Database.GetPublishedWorkflow(workflowId);
                WorkflowObject version = workflow.GetVersion(versionNumber);
                using (StreamWrapper stream = version.DownloadXml())
                {
                    definition = stream.StreamToString();
                }
            }
            return definition;
        }

        public SearchFilterOptions CurrentSearch
        {
            get { return lastOptions; }
            set { lastOptions = value; }
        }

        /// <summary>
        /// Retrieves a list of all of the search filters available for the current user.
        /// </summary>
        public SearchFilterInfo[] Filters
        {
            get
            {
                // Filters belong to Environment.UserName, the account running the designer; they
                // are copied into an array after the connection is disposed.
                List<SearchFilterInfo> filters = new List<SearchFilterInfo>();
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                {
                    filters.AddRange(connection.Database.Tracking.GetUserSearchFilters(Environment.UserName));
                }
                return filters.ToArray();
            }
        }

        /// <summary>
        /// Creates a new search filter for a user based upon the provided user name. (Also sets the name).
        /// </summary>
        /// <param name="name">Name of the filter.</param>
        /// <param name="userName">Name of the user to create the filter for.</param>
        public SearchFilter CreateFilter(string name, string userName)
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                // The new filter is given its author and name here, but nothing in this method
                // saves it.
                SearchFilter filter = connection.Database.Tracking.ConstructNewSearchFilter();
                filter.Author = userName;
                filter.Name = name;
                return filter;
            }
        }

        /// <summary>
        /// Gets a search filter by ID
        /// </summary>
        public SearchFilter GetFilter(Guid filterId)
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                return connection.Database.Tracking.GetSearchFilter(filterId);
            }
        }

        /// <summary>
        /// Removes a search filter from the database.
        /// </summary>
        /// <param name="filterId">ID of the search filter to be deleted.</param>
        public void RemoveFilter(Guid filterId)
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {

                SearchFilter filter = connection.Database.Tracking.GetSearchFilter(filterId);
                // An unknown Id is ignored rather than treated as an error.
                if (filter != null)
                {
                    filter.Delete();
                }
            }
        }

        /// <summary>
        /// Saves values within a search filter.
        /// </summary>
        /// <param name="filter">The filter with updated information to be saved.</param>
        public void SaveFilter(SearchFilter filter)
        {
            // Uses the filter's own Update, so no connection is opened here.
            filter.Update();
        }

        /// <summary>
        /// Processes the filter to make certain things match up exactly like a wildcard search.
        /// </summary>
        /// <param name="filter">Search filter to process.</param>
        private void ProcessFilter(SearchFilterOptions filter)
        {
            // For example "*srv*" becomes "srv", then the simplified server name, then is wrapped
            // again as "*name*", so the server always matches as a substring.
            if (!string.IsNullOrEmpty(filter.Server))
            {
                if (filter.Server.EndsWith("*"))
                {
                    filter.Server = filter.Server.Remove(filter.Server.Length - 1);
                }
                if (filter.Server.StartsWith("*"))
                {
                    filter.Server = filter.Server.Remove(0, 1);
                }
                
                filter.Server = LFConnection.RetrieveSimpleServerName(filter.Server);
                filter.Server = string.Format("*{0}*", filter.Server);
            }
            // Asterisks are located, the text is turned into a valid identifier, and the asterisks
            // are put back: a leading and a trailing one are tracked by flags, interior ones by
            // their original index.
            if (!string.IsNullOrEmpty(filter.ExecutingActivity))
            {
                List<int> asteriskLocations = new List<int>();
                int index = filter.ExecutingActivity.IndexOf('*');
                bool first = false;
                bool last = false;
                while (index != -1)
                {
                    // An asterisk at index 0 sets only the leading flag, even when it is also the
                    // last character.
                    if (index == 0)
                    {
                        first = true;
                    }
                    else if (index == filter.ExecutingActivity.Length - 1)
                    {
                        last = true;
                    }
                    else
                    {
                        asteriskLocations.Add(index);
                    }
                    // Ends the scan once the asterisk found is the final character.
                    if (index < filter.ExecutingActivity.Length - 1)
                    {
                        index = filter.ExecutingActivity.IndexOf('*', index + 1);
                    }
                    else
                    {
                        index = -1;
                    }
                }
                // Text made only of asterisks gives empty criteria: "*" becomes "*" and "**"
                // becomes "**" through the flags below.
                string criteria = filter.ExecutingActivity.Trim('*').Length == 0 ? string.Empty : System.Xml.Serialization.CodeIdentifier.MakeValid(filter.ExecutingActivity);
                for (int i = 0; i < asteriskLocations.Count; i++)
                {
                    // Interior asterisks are put back at their original indexes; an index beyond
                    // the end of the sanitized text is dropped. For "*Send*Mail" the leading flag
                    // is set and index 5 is recorded, so a "*" is inserted at 5 in the sanitized
                    // text and one more is prefixed.
                    if (criteria.Length >= asteriskLocations[i])
                    {
                        criteria = criteria.Insert(asteriskLocations[i], "*");
                    }
                }
                if (first)
                {
                    criteria = "*" + criteria;
                }
                if (last)
                {
                    criteria += "*";
                }
                filter.ExecutingActivity = criteria;
            }
        }

        private void ReportFeedback(SearchFilterOptions filter)
        {   //Provides feedback about what settings on the filter were used. This helps figure out what is most commonly used.
            if (filter != null)
            {
                List<string> settings = new List<string>();
                // The archival status value itself is recorded; most other settings contribute
                // only their name.
                if (filter.ArchivalStatus.HasValue)
                {
                    settings.Add(filter.ArchivalStatus.Value.ToString());
                }
                if (!string.IsNullOrEmpty(filter.EntryName))
                {
                    if (filter.EntryNameOnlyForStartingEntry)
                    {
                        settings.Add("StartingEntryName");
                    }
                    else
                    {
                        settings.Add("EntryName");
                    }
                }
                if (!string.IsNullOrEmpty(filter.EntryPath))
                {
                    // The choice between starting and any entry uses
                    // EntryNameOnlyForStartingEntry, the same flag as the entry name.
                    if (filter.EntryNameOnlyForStartingEntry)
                    {
                        settings.Add("StartingEntryPath");
                    }
                    else
                    {
                        settings.Add("EntryPath");
                    }
                }
                if (!string.IsNullOrEmpty(filter.ExecutingActivity))
                {
                    if (filter.SearchExecutingActivitiesOnly)
                    {
                        settings.Add("ExecutingActivity");
                    }
                    else
                    {
                        settings.Add("Activity");
                    }
                }
                if (!string.IsNullOrEmpty(filter.Repository))
                {
                    settings.Add("Repository");
                }
                if (!string.IsNullOrEmpty(filter.Server))
                {
                    settings.Add("Server");
                }
                if (!string.IsNullOrEmpty(filter.UserDataName))
                {
                    settings.Add("UserDataName");
                }
                if (!string.IsNullOrEmpty(filter.UserDataValue))
                {
                    settings.Add("UserDataValue");
                }
                if (!string.IsNullOrEmpty(filter.WorkflowName))
                {
                    settings.Add("WfName");
                }
                if (!string.IsNullOrEmpty(filter.WorkflowRule))
                {
                    settings.Add("RuleName");
                }
                if (!string.IsNullOrEmpty(filter.WorkflowUser))
                {
                    settings.Add("Initiator");
                }
                // Either bound of the entry Id range counts as one EntryId setting.
                if (filter.MinEntryId.HasValue || filter.MaxEntryId.HasValue)
                {
                    if (filter.EntryIdOnlyForStartingEntry)
                    {
                        settings.Add("StartingEntryId");
                    }
                    else
                    {
                        settings.Add("EntryId");
                    }
                }
                if (filter.HasErrors.HasValue)
                {
                    settings.Add("Errors");
                }
                if (filter.HasInformation.HasValue)
                {
                    settings.Add("Information");
                }
                if (filter.HasWarnings.HasValue)
                {
                    settings.Add("Warnings");
                }
                if (filter.InstanceId.HasValue)
                {
                    settings.Add("InstanceId");
                }
                // Time settings record which style was chosen, not the times themselves.
                if (filter.StartTimeStyle != SearchFilterOptions.DateTimeStyle.None)
                {
                    settings.Add(string.Format("StartTime = {0}", filter.StartTimeStyle));
                }
                if (filter.StatusTimeStyle != SearchFilterOptions.DateTimeStyle.None)
                {
                    settings.Add(string.Format("StatusTime = {0}", filter.StatusTimeStyle));
                }
                if (filter.Statuses != null && filter.Statuses.Length > 0)
                {
                    settings.Add("Status");
                }
                // A filter with only a server and statuses is recorded as "Server; Status"; an
                // empty filter records an empty string.
                CommandTracker.RecordCommand("User.Search", "RunningActivitiesManager", string.Join("; ", settings));
            }
        }
    }

}
