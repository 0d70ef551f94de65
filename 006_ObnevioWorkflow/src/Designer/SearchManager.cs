using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Instances;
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

        /// <summary>Raised before a search starts, with its criteria; a handler may cancel it.</summary>
        public event EventHandler<CancelEventArgs<SearchFilterOptions>> SearchStarting;

        /// <summary>Raised on the search's thread once the server answered and before the results are kept; a handler may cancel the search.</summary>
        public event System.ComponentModel.CancelEventHandler SearchRunning;

        /// <summary>Raised on the search's thread when it ended, with its error (null when it ran or was cancelled).</summary>
        public event EventHandler<EventArgs<Exception>> SearchFinished;

        /// <summary>Which instances searches that set none look at: running ones, ended ones or both (the search panes' check marks).</summary>
        public SearchFilterOptions.ArchiveStatus ArchiveStatus { get; private set; } = SearchFilterOptions.ArchiveStatus.ReturnAll;

        /// <summary>Takes the ended instances in or out of the searches (one kind always stays).</summary>
        public void ToggleCompletedArchiveStatus()
        {
            this.SetArchiveStatus(true, this.ArchiveStatus == SearchFilterOptions.ArchiveStatus.ReturnRunning);
        }

        /// <summary>Takes the running instances in or out of the searches (one kind always stays).</summary>
        public void ToggleRunningArchiveStatus()
        {
            this.SetArchiveStatus(this.ArchiveStatus == SearchFilterOptions.ArchiveStatus.ReturnArchived, true);
        }

        // Turning one kind off turns the other on when it was off.
        private void SetArchiveStatus(bool running, bool completed)
        {
            this.ArchiveStatus = running && completed ? SearchFilterOptions.ArchiveStatus.ReturnAll : running ? SearchFilterOptions.ArchiveStatus.ReturnRunning : SearchFilterOptions.ArchiveStatus.ReturnArchived;
        }

        /// <summary>Writes which instances the searches look at (the search panes' check marks).</summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteElementString("ArchiveStatus", this.ArchiveStatus.ToString());
        }

        /// <summary>Reads what Save wrote, when the reader stands on it.</summary>
        public void Load(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsStartElement("ArchiveStatus"))
                this.ArchiveStatus = (SearchFilterOptions.ArchiveStatus)Enum.Parse(typeof(SearchFilterOptions.ArchiveStatus), reader.ReadElementContentAsString());
        }

        /// <summary>Shows the designer's options.</summary>
        public void ShowOptions()
        {
            DUIManager.Instance.ShowOptionsDialog(null);
        }

        /// <summary>The criteria of the last search.</summary>
        public SearchFilterOptions CurrentSearch { get; private set; }

        /// <summary>The instances the last search found.</summary>
        public List<SearchResult> Results { get; private set; }

        /// <summary>
        /// Starts a search with the criteria (null: those of the last search); false when there are
        /// none. Criteria that set no archive status look at the instances <see cref="ArchiveStatus"/>
        /// names. isCommonSearch tells the usage feedback that one of the toolbox's common searches ran.
        /// </summary>
        public bool RunSearch(SearchFilterOptions options, string name, bool isCommonSearch)
        {
            options = options ?? this.CurrentSearch;
            if (options == null)
            {
                return false;
            }
            if (options.ArchivalStatus == null)
            {
                options = options.Clone();
                options.ArchivalStatus = this.ArchiveStatus;
            }
            EventHandler<CancelEventArgs<SearchFilterOptions>> starting = this.SearchStarting;
            if (starting != null)
            {
                CancelEventArgs<SearchFilterOptions> args = new CancelEventArgs<SearchFilterOptions>(options);
                starting(this, args);
                if (args.Cancel)
                {
                    return false;
                }
            }
            this.CurrentSearch = options;
            CommandTracker.RecordCommand("User.Search", "SearchManager", isCommonSearch ? "CommonSearch" : name);
            ThreadPool.QueueUserWorkItem(this.Search, options);
            return true;
        }

        /// <summary>Opens the instance (as the server tracks it now) in the designer; see the other form.</summary>
        public void OpenDetails(Guid instanceId, SearchInstanceView? view = null)
        {
            WorkflowInstance instance;
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                instance = connection.Database.Tracking.RetrieveWorkflowInstance(instanceId, true);
            }
            this.OpenDetails(instance, instance.StartingEntry, view);
        }

        /// <summary>
        /// Shows the instance in a window of its own, with the workflow version it runs; a window
        /// the instance has open already shows it as given. The view given comes to the front.
        /// </summary>
        public void OpenDetails(WorkflowInstance instance, StartingEntry startingEntry, SearchInstanceView? view = null)
        {
            DUIInstanceDetails details = DUIManager.Instance.Items.OfType<DUIInstanceDetails>().FirstOrDefault(open => open.Details != null && open.Details.InstanceId == instance.InstanceId);
            if (details != null)
            {
                details.RefreshContext(instance);
            }
            else
            {
                details = new DUIInstanceDetails();
                DUIManager.Instance.Items.Add(details);
                try
                {
                    details.Workflow = DownloadWorkflow(instance);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                    details.FailedToLoadCanvas = true;
                }
                details.SetContext(new InstanceDetailsContext { Instance = instance, StartingEntry = startingEntry });
            }
            if (view.HasValue)
            {
                details.DetailsControl.CurrentView = view.Value;
            }
            DUIManager.Instance.Form.Activate(details);
        }

        private static IWorkflow DownloadWorkflow(WorkflowInstance instance)
        {
            ItemData data = new ItemData(KnownTransfer.DefinitionXml);
            data.SetParameter(ParameterSet.IdParameter, instance.WorkflowId);
            data.SetParameter("Version", instance.Version);
            byte[] definition;
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                definition = connection.Transfer(data).Content;
            }
            using (LfXmlTextReader xml = new LfXmlTextReader(new StreamReader(new MemoryStream(definition))) { WhitespaceHandling = WhitespaceHandling.None })
            {
                return WorkflowSerializer.Instance.ReadWorkflowFromXml(xml);
            }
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
                    List<SearchResult> results = connection.Database.Tracking.SearchInstances((SearchFilterOptions)options).ConvertAll(found => new SearchResult(found));
                    System.ComponentModel.CancelEventArgs running = new System.ComponentModel.CancelEventArgs();
                    this.SearchRunning?.Invoke(this, running);
                    if (!running.Cancel)
                    {
                        this.Results = results;
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
                BaseProject.ShowErrorMessage(WER.NewException(WFErr.ErrorCompletingSearch, ex), true);
            }
            finally
            {
                BaseProject.SetStatusMessage();
            }
            this.SearchFinished?.Invoke(this, new EventArgs<Exception>(error));
        }

        /// <summary>The instance an instance window shows and the entry it started on.</summary>
        public class InstanceDetailsContext
        {
            public WorkflowInstance Instance { get; set; }

            public StartingEntry StartingEntry { get; set; }
        }
    }
}
