/*
 * Shows the tracking details of one workflow instance as a tabbed document: a
 * WorkflowTrackingControl that hosts a run-time workflow canvas, covered by a progress panel while
 * the instance's messages are processed. SetContext stores the search context, and RefreshContext
 * updates the title and status icon, then queues ProcessActivities on the thread pool. That worker
 * reads all instance messages in two passes and fills a SearchDetailsContext with activity maps,
 * log entries and step ids. It sets activity execution states and hands the result to the tracking
 * control, while progress, panel visibility and errors are marshalled back to the UI thread. Focus
 * and visibility changes keep DUIManager's selected workflow control current, and a workflow
 * version change closes the document and opens it again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

using Obnevio;
using Obnevio.Project;
using Obnevio.UI;

using Obnevio.Workflow;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.Instances;
using Obnevio.Workflow.BusinessProcess;

using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Search;

using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Designer.UI
{
    public class DUIInstanceDetails : BackendUserControl, IContainWorkflowInstance, IRefreshView, ISearchDetails
    {
        /// <summary>
        /// Progress is reported only on every 50th processed message, so the UI thread gets one
        /// queued update per 50 items instead of one per message.
        /// </summary>
        private const int DETAILS_UPDATE_RATE_IN_ITEMS = 50;
        /// <summary>
        /// Zoom factor passed to ActivityUIFactory.GetActivityImage, so list icons are built at 1.0
        /// scale.
        /// </summary>
        private const decimal ZOOM_LEVEL = 1.0m;

        private WorkflowTrackingControl detailsControl;
        /// <summary>
        /// Set by ProcessActivities when no workflow UI was available yet; the next
        /// WorkflowVisibleChanged clears it and runs RefreshContext once more.
        /// </summary>
        private bool resetDetails = false;
        private Panel uxProgressPanel;
        private ProgressBar uxLoadingProgress;
        private Label uxLoadingText;
        private LinkLabel uxErrorLink;

        /// <summary>
        /// The instance and starting entry currently shown; SetContext must set it before
        /// RefreshContext is called, because RefreshContext reads it without a null check.
        /// </summary>
        SearchManager.InstanceDetailsContext context = null;
        Exception loadingError;
        /// <summary>
        /// Last status whose icon was applied; it starts null, so the first RefreshContext with an
        /// instance always sets an image.
        /// </summary>
        WorkflowInstanceStatus? status = null;

        public DUIInstanceDetails()
        {
            InitializeComponent();
            this.IsTabbedDocument = true;
            // A fresh GUID makes each details document distinct, even when two show the same
            // instance.
            this.Key = System.Guid.NewGuid().ToString();

            // workflow ui control
            WorkflowUIControl c = new WorkflowUIControl();
            // The canvas is created in run-time view and later made read-only when a workflow is
            // assigned through the Workflow setter.
            c.Style = WorkflowUIDisplayStyle.RunTimeView;

            // details control
            this.detailsControl = new WorkflowTrackingControl();
            this.detailsControl.WorkflowVisibleChanged += new System.EventHandler(details_WorkflowVisibleChanged);
            // A version change is handled by closing this document and opening it again, see
            // HandleDetailsWorkflowVersionChanged.
            this.detailsControl.WorkflowVersionChanged += HandleDetailsWorkflowVersionChanged;
            this.detailsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detailsControl.GraphicalControl = c;

            this.Controls.Add(this.detailsControl);

            // The tracking control was added after InitializeComponent added the progress panel,
            // so the panel is raised again to overlay the docked control.
            uxProgressPanel.BringToFront();

            // The light grey background is skipped when the theme asks for safe Windows colors,
            // which leaves the default system colors.
            if (!Obnevio.UI.Theme.UseSafeWindowsColors)
            {
                BackColor = Color.FromArgb(255, 246, 246, 246);
                this.detailsControl.BackColor = Color.FromArgb(255, 246, 246, 246);
            }
        }

        /// <summary>
        /// Publishes this document's canvas to DUIManager in one of three states: shown and
        /// selected, loaded but hidden (SelectedButNotVisible), or neither, when no workflow or
        /// workflow UI is assigned. Both manager properties are written in every branch, so no
        /// stale value from another document remains.
        /// </summary>
        private void SetSelectedWorkflowUIControl()
        {
            IWorkflowUIControl graphicalControl = (IWorkflowUIControl)this.detailsControl.GraphicalControl;

            if (this.DetailsControl.WorkflowShown)
            {
                DUIManager.Instance.SelectedWorkflowUIControl = graphicalControl;
                DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl = null;
            }
            else
            {
                if (graphicalControl.Workflow != null || graphicalControl.WorkflowUI != null)
                {
                    // All = Graphical control could show but isn't. 
                    DUIManager.Instance.SelectedWorkflowUIControl = null;
                    DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl = graphicalControl;
                }
                else
                {
                    DUIManager.Instance.SelectedWorkflowUIControl = null;
                    DUIManager.Instance.SelectedButNotVisibleWorkflowUIControl = null;
                }
            }
        }

        /// <summary>
        /// The visibility change updates the selection first; then, if the last load ran without a
        /// workflow UI, the context is reloaded so activity states can be applied to the canvas
        /// that now exists.
        /// </summary>
        private void details_WorkflowVisibleChanged(object sender, EventArgs e)
        {
            SetSelectedWorkflowUIControl();
            if (this.resetDetails == true)
            {
                try
                {
                    // The flag is cleared before RefreshContext, because the reload queues
                    // ProcessActivities, which sets it again if the workflow UI is still missing.
                    this.resetDetails = false;
                    this.RefreshContext();
                }
                catch (Exception ex) { BaseProject.ShowErrorMessage(ex); }
            }
        }

        /// <summary>
        /// Focusing the document makes its canvas the selected one in DUIManager before the base
        /// focus handling runs.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            SetSelectedWorkflowUIControl();
            base.OnGotFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Passing null disposes the current tab image and leaves none set.
            SetImage(null);
            base.Dispose(disposing);
        }


        #region properties
        public WorkflowTrackingControl DetailsControl
        {
            get { return this.detailsControl; }
        }

        /// <summary>
        /// Passes straight through to the tracking control's ErrorLoadingWorkflow flag; no state is
        /// kept here.
        /// </summary>
        public bool FailedToLoadCanvas
        {
            get { return this.detailsControl.ErrorLoadingWorkflow; }
            set { this.detailsControl.ErrorLoadingWorkflow = value; }
        }
        #endregion

        // Implementation for IContainWorkflowInstance
        public WorkflowInstance Details
        {
            get
            {
                // With no context yet, no instance is reported, which is also what
                // IContainWorkflowInstance.IsValid checks.
                if (this.context == null)
                {
                    return null;
                }

                return this.context.Instance;
            }
        }

        /// <summary>
        /// Replaces the context and starts a full reload: title, icon and a background pass over
        /// the messages.
        /// </summary>
        public void SetContext(SearchManager.InstanceDetailsContext context)
        {
            this.context = context;
            this.RefreshContext();
        }

        /// <summary>
        /// An instance passed in replaces the one in the current context; with null the existing
        /// instance is reloaded.
        /// </summary>
        public void RefreshContext(WorkflowInstance instance = null)
        {
            if (instance != null)
            {
                this.context.Instance = instance;
            }

            // title
            if (context.StartingEntry != null && !context.StartingEntry.IsEmptyEntry)
            {
                // A non-empty starting entry has priority, and its full path names both the tab
                // and the tracking control.
                var title = context.StartingEntry.FullPath;
                this.Title = title;
                DetailsControl.Text = title;
            }
            else if (context.Instance != null)
            {
                // When there is no usable starting entry, the workflow name of the instance is
                // used.
                this.Title = context.Instance.WorkflowName;
                DetailsControl.Text = context.Instance.WorkflowName;
            }

            if (context.Instance != null)
            {
                // Set the new image only if the status changed.
                if (this.status != this.context.Instance.Status)
                {
                    // Comparing against the cached nullable status avoids building and disposing a
                    // new bitmap on each refresh, for example when a Running instance is refreshed
                    // while still Running.
                    this.status = this.context.Instance.Status;
                    this.SetImage(GetImageForWorkflowStatus(this.context.Instance.Status, 16, 16));
                }
            }

            // The message processing runs on a thread-pool thread; the context reference is passed
            // as state, so a later SetContext does not change the object that this pass works on.
            ThreadPool.QueueUserWorkItem(ProcessActivities, context);
        }

        public void SetTheme(int themeIndex)
        {
            this.detailsControl.SetTheme(themeIndex);
        }

        /// <summary>
        /// Marshals with BeginInvoke, so a worker thread does not wait for the UI; any failure is
        /// only logged as diagnostic.
        /// </summary>
        private void SetProgressText(string text)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new Action<string>(SetProgressText), new object[] { text });
                }
                else
                {
                    uxLoadingText.Text = text;
                }
            }
            catch (Exception ex) { ExceptionHandler.DiagnosticException(ex); }
        }

        /// <summary>
        /// Updates the bar only when the value lies inside the current Minimum..Maximum, and
        /// changes the text only when some text is given, so callers can move the bar alone.
        /// </summary>
        private void SetProgressValue(int value, string text)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<int, string>(SetProgressValue), new object[] { value, text });
            }
            else
            {
                if (value >= uxLoadingProgress.Minimum && value <= uxLoadingProgress.Maximum)
                {
                    uxLoadingProgress.Value = value;
                }

                if (!string.IsNullOrEmpty(text))
                {
                    uxLoadingText.Text = text;
                }
            }
        }

        /// <summary>
        /// Switches the bar from marquee to continuous and sets its range before its value, so the
        /// value is checked against the new bounds.
        /// </summary>
        private void SetProgressFormat(int value, int min, int max)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<int, int, int>(SetProgressFormat), new object[] { value, min, max });
            }
            else
            {
                uxLoadingProgress.Style = ProgressBarStyle.Continuous;
                uxLoadingProgress.Minimum = min;
                uxLoadingProgress.Maximum = max;
                uxLoadingProgress.Value = value;
            }
        }

        /// <summary>
        /// Uses the blocking Invoke, so the panel state is applied before the worker goes on. Each
        /// call, whether showing or hiding, resets the panel to its loading look: marquee bar and
        /// text visible, error link hidden.
        /// </summary>
        private void SetLoadingPanelVisible(bool visible)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<bool>(SetLoadingPanelVisible), visible);
                }

                else
                {
                    uxProgressPanel.Visible = visible;
                    uxLoadingProgress.Style = ProgressBarStyle.Marquee;
                    uxLoadingProgress.Visible = true;
                    uxLoadingText.Visible = true;
                    uxErrorLink.Visible = false;
                }
            }
            catch (Exception ex) { ExceptionHandler.DiagnosticException(ex); }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The first pass turns activity status messages into log
        /// entries and name or activity maps and records business-process step ids. The second pass
        /// resolves any names still unmapped and applies composite start or exit states. The filled
        /// context then goes to the tracking control, and any exception shows the error link
        /// instead.
        /// </summary>
        private void ProcessActivities(object state)
        {
            // Thread-pool threads do not take the application's culture, so it is set here before
            // localized strings and display names are read.
            BaseProject.SetThreadCulture();
            SearchManager.InstanceDetailsContext context = (SearchManager.InstanceDetailsContext)state;
            SetLoadingPanelVisible(true);
            SetProgressText(CommonWorkflowStrings.LoadingDotDotDot);
            
            Obnevio.Workflow.UI.Search.SearchDetailsContext searchDetailsContext = null;
            bool loadFailed = false;

            try
            {                
                // A context without an instance ends here, and the finally block hides the panel
                // again.
                if (context == null || context.Instance == null)
                {
                    return;
                }

                searchDetailsContext = new Obnevio.Workflow.UI.Search.SearchDetailsContext();
                searchDetailsContext.StartingEntry = context.StartingEntry;
                searchDetailsContext.WorkflowInstance = context.Instance;

                // Prepopulate some things in the context
                searchDetailsContext.ActivityMap = new Dictionary<string, Obnevio.Workflow.ComponentModel.IActivityUI>();
                // All lookup tables are created empty here and filled only by the two loops below.
                searchDetailsContext.ActivityNameMap = new Dictionary<string, string>();
                searchDetailsContext.ActivitiesLogInformation = new Dictionary<long, Obnevio.Workflow.ComponentModel.Search.ActivityLogInfo>();
                searchDetailsContext.ActivityStepIdMap = new Dictionary<string, long>();
                searchDetailsContext.StepIdToActivityMap = new Dictionary<long, string>();

                const int MAX_TIME = 1; //once this amount of time has passed lets let the user know we are working
                TimeSpan maximumExpectedExecutionTime = TimeSpan.FromSeconds(MAX_TIME);

                // async open
                resetDetails = (this.WorkflowUI == null);
                // The canvas' activities are passed along only when a workflow UI exists;
                // otherwise resetDetails triggers a reload once the workflow becomes visible.
                if (this.WorkflowUI != null)
                {
                    searchDetailsContext.WorkflowUI = this.WorkflowUI;
                    searchDetailsContext.AllActivityUI = this.WorkflowUI.GetAllActivities();
                }

                // Get messages
                SetProgressText(Resources.RetrievingActivityMessages);
                // The messages are copied into a list so both passes walk the same items and the
                // count is known for the progress range.
                var messageList = new List<WorkflowInstanceMessage>(searchDetailsContext.GetAllMessages());
                // For 120 messages the range is 0..240; the first pass reports at 50 and 100, the
                // second at 150 and 200.
                SetProgressFormat(0, 0, messageList.Count * 2); // 2 loops over the items... once over the items, and once over the messages
                int progress = 0;
                // Names of activities already resolved as dynamic, so later status messages for
                // them skip the static lookup and go to the dynamic branch again.
                HashSet<string> dynamicActivties = new HashSet<string>();

                // Looks for real activities
                foreach (WorkflowInstanceMessage message in messageList)
                {
                    progress++;
                    if ((progress % DETAILS_UPDATE_RATE_IN_ITEMS) == 0)
                    {
                        SetProgressValue(progress, string.Format(Resources.ProcessingActivityMessage, progress, messageList.Count * 2));
                    }

                    #region Activity message handling
                    // Status messages are handled in message order, so for one activity the last
                    // Running, Finished or Completed message decides its execution state, and a
                    // later message with the same ActivityId replaces the log entry.
                    if (message is WorkflowInstanceActivityStatusMessage)
                    {
                        var messageAsActivity = (WorkflowInstanceActivityStatusMessage)message;

                        var activityUi = searchDetailsContext.GetActivityUI(message.ActivityName);
                        // Messages for the workflow itself are ignored here; a null lookup result
                        // passes this test and is handled in the dynamic branch.
                        if (!(activityUi is IWorkflowUI))
                        {
                            if (activityUi != null && !dynamicActivties.Contains(message.ActivityName))
                            {
                                // Any other activity status leaves the execution state unchanged,
                                // though the log entry below is still written.
                                if (messageAsActivity.Status == WorkflowActivityStatus.Running)
                                {
                                    activityUi.ExecutionState = ExecutionState.Running;
                                }
                                else if (messageAsActivity.Status == WorkflowActivityStatus.Finished)
                                {
                                    activityUi.ExecutionState = ExecutionState.Finished;
                                }
                                else if (messageAsActivity.Status == WorkflowActivityStatus.Completed)
                                {
                                    activityUi.ExecutionState = ExecutionState.Completed;
                                }

                                var icon = ActivityUIFactory.GetActivityImage(activityUi.Activity, ZOOM_LEVEL, false);
                                var activityType = activityUi.Activity.GetType();
                                string localizedActivityTypeName = AttributeHelper.GetDisplayName(activityType, activityType.Name);

                                var info = new Obnevio.Workflow.ComponentModel.Search.ActivityLogInfo(
                                    activityUi.Activity.DisplayName,
                                    localizedActivityTypeName,
                                    message.Timestamp,
                                    messageAsActivity.EndTime,
                                    messageAsActivity.Status, icon, message.ActivityId,
                                    messageAsActivity.WorkTime);
                                // An activity is marked interesting when its Duration exceeds one
                                // second, the MAX_TIME threshold.
                                info.IsInteresting = (info.Duration > maximumExpectedExecutionTime);
                                info.IsDynamicActivity = false;
                                // Any children execution style other than None makes the entry
                                // composite.
                                info.IsComposite = activityUi.Activity.ExecutionStyle != ChildrenExecutionStyle.None;

                                // Composite activities are also considered interesting, but we don't want to highlight them
                                info.IsInteresting &= !info.IsComposite;

                                // The entry is keyed by activity id, while the name and activity
                                // maps are keyed by the logged activity name.
                                searchDetailsContext.ActivitiesLogInformation[message.ActivityId] = info;
                                searchDetailsContext.ActivityNameMap[messageAsActivity.ActivityName] = activityUi.Activity.DisplayName;
                                searchDetailsContext.ActivityMap[messageAsActivity.ActivityName] = activityUi;
                            }
                            else
                            {
                                // Cover dynamic activties, too.
                                activityUi = searchDetailsContext.GetActivityUIForDynamicActivity(message.ActivityName);
                                // The dynamic lookup matches a logged name to a designed activity
                                // whose SafeName starts that name.
                                if (activityUi != null)
                                {
                                    var icon = ActivityUIFactory.GetActivityImage(activityUi.Activity, ZOOM_LEVEL, false);

                                    var activityType = activityUi.Activity.GetType();
                                    string localizedActivityTypeName = AttributeHelper.GetDisplayName(activityType, activityType.Name);

                                    var info = new Obnevio.Workflow.ComponentModel.Search.ActivityLogInfo(message.ActivityName, localizedActivityTypeName, message.Timestamp, messageAsActivity.EndTime, messageAsActivity.Status, icon, message.ActivityId, messageAsActivity.WorkTime);
                                    info.IsDynamicActivity = true;
                                    searchDetailsContext.ActivitiesLogInformation[message.ActivityId] = info;

                                    // We are no longer 'discovering' all children ... and therfore the server will give us 'base_<num>_children'
                                    // to indicate that a composite activity created children. The original activity that created the children
                                    // will be in the string above though.
                                    info.IsComposite = messageAsActivity.ActivityName.EndsWith("_Children") || activityUi.Activity.ExecutionStyle != ChildrenExecutionStyle.None;

                                    // Composite activities are also considered interesting, but we don't want to highlight them.
                                    info.IsInteresting &= !info.IsComposite;

                                    // The part after SafeName becomes a second line: for SafeName
                                    // "Review" and the logged name "Review_2", the display name is
                                    // followed by a new line and "(_2)".
                                    string dynamicAppendix = messageAsActivity.ActivityName.Substring(activityUi.Activity.SafeName.Length);
                                    StringBuilder dynamicActivityName = new StringBuilder(activityUi.Activity.DisplayName);
                                    dynamicActivityName.AppendLine();
                                    dynamicActivityName.AppendFormat("({0})", dynamicAppendix);
                                    searchDetailsContext.ActivityNameMap[messageAsActivity.ActivityName] = dynamicActivityName.ToString();

                                    searchDetailsContext.ActivityMap[messageAsActivity.ActivityName] = activityUi;

                                    // Later status messages with this name go straight to the
                                    // dynamic branch instead of the static lookup.
                                    dynamicActivties.Add(messageAsActivity.ActivityName);
                                }
                                else
                                {
                                    // With no matching activity at all, the entry has no type name
                                    // or icon and is still listed as dynamic.
                                    var info = new Obnevio.Workflow.ComponentModel.Search.ActivityLogInfo(message.ActivityName, string.Empty, message.Timestamp, messageAsActivity.EndTime, messageAsActivity.Status, null, message.ActivityId, messageAsActivity.WorkTime);
                                    info.IsDynamicActivity = true;
                                    searchDetailsContext.ActivitiesLogInformation[message.ActivityId] = info;
                                    info.IsComposite = messageAsActivity.ActivityName.EndsWith("_Children");
                                    // Here the one-second threshold is applied directly, again
                                    // excluding composite entries.
                                    info.IsInteresting = (info.Duration > maximumExpectedExecutionTime) && !info.IsComposite;
                                    // The raw logged name is used as its own display name.
                                    searchDetailsContext.ActivityNameMap[messageAsActivity.ActivityName] = messageAsActivity.ActivityName; // gotta have something
                                }
                            }
                        }
                    }
                    else if (message.MessageType == WorkflowInstanceMessageType.BusinessProcessStepMessage)
                    {
                        var msg = ((WorkflowInstanceBusinessProcessStepMessage)message);
                        // Only positive step ids are recorded, in both directions, name to id and
                        // id to name; a later message for the same name or id overwrites the
                        // earlier one.
                        if (msg.StepId > 0)
                        {
                            searchDetailsContext.ActivityStepIdMap[msg.ActivityName] = msg.StepId;
                            searchDetailsContext.StepIdToActivityMap[msg.StepId] = msg.ActivityName;
                        }
                    }
                    #endregion

                }

                // The second pass continues the same progress counter, which makes the bar end at
                // twice the message count.
                foreach (WorkflowInstanceMessage message in messageList)
                {
                    progress++;
                    if ((progress % DETAILS_UPDATE_RATE_IN_ITEMS) == 0)
                    {
                        SetProgressValue(progress, string.Format(Resources.ProcessingActivityMessage, progress, messageList.Count * 2));
                    }

                    // Names already resolved in the first pass are taken from ActivityMap; others
                    // are resolved here with the same static, then dynamic, lookup.
                    IActivityUI activity = null;

                    // lookup base activity
                    if (!searchDetailsContext.ActivityMap.ContainsKey(message.ActivityName))
                    {
                        activity = searchDetailsContext.GetActivityUI(message.ActivityName);
                        if (activity == null)
                        {
                            // Names found by neither lookup still get a display name, equal to the
                            // raw name, but no ActivityMap entry.
                            activity = searchDetailsContext.GetActivityUIForDynamicActivity(message.ActivityName);
                            if (activity != null)
                            {
                                string dynamicAppendix = message.ActivityName.Substring(activity.Activity.SafeName.Length);
                                StringBuilder dynamicActivityName = new StringBuilder(activity.Activity.DisplayName);
                                dynamicActivityName.AppendLine();
                                dynamicActivityName.AppendFormat("({0})", dynamicAppendix);
                                searchDetailsContext.ActivityNameMap[message.ActivityName] = dynamicActivityName.ToString();

                                searchDetailsContext.ActivityMap[message.ActivityName] = activity;
                            }
                            else
                            {
                                searchDetailsContext.ActivityNameMap[message.ActivityName] = message.ActivityName;
                            }
                        }
                        else if (!(activity is IWorkflowUI))
                        {
                            // As in the first pass, the workflow's own UI is not stored as an
                            // activity.
                            searchDetailsContext.ActivityNameMap[message.ActivityName] = activity.Activity.DisplayName;
                            searchDetailsContext.ActivityMap[message.ActivityName] = activity;
                        }                        
                    }
                    else
                    {
                        // Names already in ActivityMap reuse the activity resolved earlier and
                        // keep their first-pass display name.
                        activity = searchDetailsContext.ActivityMap[message.ActivityName];
                    }

                    // Composite start and exit messages set Running and Completed; messages come
                    // in list order, so the last of them for an activity decides its state.
                    if (message.MessageType == WorkflowInstanceMessageType.CompositeActivityStart && activity != null)
                    {
                        activity.ExecutionState = ExecutionState.Running;
                    }
                    else if (message.MessageType == WorkflowInstanceMessageType.CompositeActivityExit && activity != null)
                    {
                        activity.ExecutionState = ExecutionState.Completed;
                    }
                }

                // The finished maps and log entries are handed to the tracking control only after
                // both passes have run without an exception.
                detailsControl.SetContextInformation(searchDetailsContext);
            }
            catch (Exception ex)
            {
                // The flag keeps the finally block from hiding the panel, so the error link stays
                // in view.
                loadFailed = true;
                this.SetLoadingError(ex);
            }
            finally
            {
                // The finally block hides the panel on success and after the early return for a
                // missing instance; on error it stays visible to show the error link.
                if (!loadFailed)
                {
                    SetLoadingPanelVisible(false);
                }
            }
        }

        #region ISearchDetails
        /// <summary>
        /// Read from the canvas' workflow UI, and null when there is none.
        /// </summary>
        public IWorkflow Workflow
        {
            get
            {
                IWorkflowUI workflowUi = this.WorkflowUI;
                return workflowUi != null ? workflowUi.Workflow : null;
            }
            set
            {
                // Assigning the same workflow does nothing; a new one is shown read-only and, when
                // a context exists, the activities are processed again on the thread pool.
                if (this.Workflow != value)
                {
                    IWorkflowUIControl control = (IWorkflowUIControl)this.detailsControl.GraphicalControl;
                    control.ReadOnly = true;
                    control.Workflow = value;

                    // reload activities
                    if (this.context != null)
                    {
                        ThreadPool.QueueUserWorkItem(ProcessActivities, context);
                    }
                }
            }
        }

        /// <summary>
        /// Null when no graphical control is attached; otherwise the canvas' current workflow UI,
        /// which may itself be null.
        /// </summary>
        public IWorkflowUI WorkflowUI
        {
            get
            {
                return (this.detailsControl.GraphicalControl == null) ? null : ((IWorkflowUIControl)this.detailsControl.GraphicalControl).WorkflowUI;
            }
        }

        /// <summary>
        /// This document has no services panel, so the ISearchDetails members for it return fixed
        /// values and ShowServices does nothing.
        /// </summary>
        public Control ServicesPanel
        {
            get { return null; }
        }

        public bool IsServicePanelVisible
        {
            get { return false; }
        }
        
        public void ShowServices(bool show) { }

        /// <summary>
        /// True only while this document holds focus and the tracking control has the workflow
        /// shown.
        /// </summary>
        public bool WorkflowFocused
        {
            get { return this.ContainsFocus && this.detailsControl.WorkflowShown; }
        }
        #endregion

        #region IContainWorkflowInstance Members
        /// <summary>
        /// Valid means a context with an instance is present; the members below read Details
        /// directly and depend on that.
        /// </summary>
        bool IContainWorkflowInstance.IsValid
        {
            get { return this.Details != null; }
        }

        Guid IContainWorkflowInstance.InstanceId
        {
            get { return Details.InstanceId; }
        }

        string IContainWorkflowInstance.WorkflowType
        {
            get { return Details.WorkflowName; }
        }

        WorkflowInstanceStatus IContainWorkflowInstance.CurrentStatus
        {
            get { return Details.Status; }
        }

        /// <summary>
        /// Refreshing asks SearchManager to open the details for the same instance id again,
        /// instead of reloading this document in place.
        /// </summary>
        void IContainWorkflowInstance.RefreshInstance()
        {
            SearchManager.Instance.OpenDetails(Details.InstanceId);
        }
        #endregion

        #region IRefreshView Members

        /// <summary>
        /// Refresh is possible only when IsValid holds, and it delegates to RefreshInstance.
        /// </summary>
        bool IRefreshView.CanRefresh
        {
            get { return ((IContainWorkflowInstance)this).IsValid; }
        }

        void IRefreshView.Refresh()
        {
            ((IContainWorkflowInstance)this).RefreshInstance();
        }
        #endregion

        /// <summary>
        /// Marshals synchronously to the UI thread, keeps the exception for the error link and
        /// swaps the progress bar and text for a red link showing the message; any failure here is
        /// swallowed.
        /// </summary>
        private void SetLoadingError(Exception ex)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<Exception>(SetLoadingError), new object[] { ex });
                }
                else
                {
                    loadingError = ex;
                    uxLoadingProgress.Visible = false;
                    uxLoadingText.Visible = false;
                    uxErrorLink.Text = ex.Message;
                    uxErrorLink.Visible = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds the progress panel with its bar, text and error link, applies the localized
        /// layout from resources and wires the link click to HandleErrorLinkClicked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DUIInstanceDetails));
            this.uxProgressPanel = new System.Windows.Forms.Panel();
            this.uxErrorLink = new System.Windows.Forms.LinkLabel();
            this.uxLoadingText = new System.Windows.Forms.Label();
            this.uxLoadingProgress = new System.Windows.Forms.ProgressBar();
            this.uxProgressPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxProgressPanel
            // 
            this.uxProgressPanel.Controls.Add(this.uxErrorLink);
            this.uxProgressPanel.Controls.Add(this.uxLoadingText);
            this.uxProgressPanel.Controls.Add(this.uxLoadingProgress);
            resources.ApplyResources(this.uxProgressPanel, "uxProgressPanel");
            this.uxProgressPanel.Name = "uxProgressPanel";
            // 
            // uxErrorLink
            // 
            resources.ApplyResources(this.uxErrorLink, "uxErrorLink");
            this.uxErrorLink.AutoEllipsis = true;
            this.uxErrorLink.LinkColor = System.Drawing.Color.Red;
            this.uxErrorLink.Name = "uxErrorLink";
            this.uxErrorLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleErrorLinkClicked);
            // 
            // uxLoadingText
            // 
            resources.ApplyResources(this.uxLoadingText, "uxLoadingText");
            this.uxLoadingText.Name = "uxLoadingText";
            // 
            // uxLoadingProgress
            // 
            resources.ApplyResources(this.uxLoadingProgress, "uxLoadingProgress");
            this.uxLoadingProgress.Name = "uxLoadingProgress";
            this.uxLoadingProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // DUIInstanceDetails
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.uxProgressPanel);
            this.MinimumSize = new System.Drawing.Size(452, 221);
            this.Name = "DUIInstanceDetails";
            this.uxProgressPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The link opens a dialog for the stored exception; with no stored error, clicking does
        /// nothing.
        /// </summary>
        private void HandleErrorLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (loadingError != null)
            {
                ShortErrorDialog.ShowDialog(loadingError, this);
            }
        }

        /// <summary>
        /// The previous tab image is disposed before being replaced, because each status image is a
        /// new bitmap owned by this control.
        /// </summary>
        private void SetImage(Image image)
        {
            // Dispose of old image, if there is one.
            try
            {
                // A failure while disposing is only logged, so the new image is still assigned
                // below.
                if (this.Image != null)
                {
                    this.Image.Dispose();
                    this.Image = null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DiagnosticException(ex);
            }

            this.Image = image;
        }

        /// <summary>
        /// Each call returns a new bitmap of the requested size made from the status icon; the
        /// temporary Icon is disposed by the using block, and the caller owns the bitmap.
        /// </summary>
        public static Image GetImageForWorkflowStatus(WorkflowInstanceStatus status, int width, int height)
        {
            switch (status)
            {
                case WorkflowInstanceStatus.Completed:
                    using (Icon icon = new Icon(CommonWorkflowIcons.WorkflowCompletedTabIcon, width, height))
                    {
                        return icon.ToBitmap();
                    }
                case WorkflowInstanceStatus.Terminated:
                    using (Icon icon = new Icon(CommonWorkflowIcons.WorkflowTerminatedTabIcon, width, height))
                    {
                        return icon.ToBitmap();
                    }
                // Running, Suspended and any unlisted status all share the running icon.
                case WorkflowInstanceStatus.Running:
                case WorkflowInstanceStatus.Suspended:
                default:
                    using (Icon icon = new Icon(CommonWorkflowIcons.WorkflowRunningTabIcon, width, height))
                    {
                        return icon.ToBitmap();
                    }
            }
        }

        /// <summary>
        /// Ignored until a context exists. A version change closes this document and opens the same
        /// instance and starting entry again, keeping the tracking control's current view.
        /// </summary>
        private void HandleDetailsWorkflowVersionChanged(object sender, EventArgs e)
        {
            if (this.context != null)
            {
                // Invoke waits, so the close and reopen finish on the UI thread before the raising
                // code goes on.
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler(HandleDetailsWorkflowVersionChanged), new object[] { sender, e });
                }
                else
                {
                    DUIManager.Instance.Form.CloseWindow(this);

                    // The current view is read before the new document opens, so the reopened
                    // details start in the same view.
                    SearchManager.Instance.OpenDetails(this.context.Instance, this.context.StartingEntry, this.detailsControl.CurrentView);
                }
            }
        }
    }
}
