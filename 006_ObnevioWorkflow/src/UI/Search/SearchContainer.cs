/*
 * Hosts a SearchControl of workflow search criteria and adds the Search/Cancel button, Save and
 * Reset links, a title strip and a context menu. It runs searches through the shared SearchManager
 * and saves criteria as private search filters through a default WorkflowConnection. Two state
 * values drive the visible UI: searchFilter (null means an unsaved new search) and
 * workflowServerIssue (true hides the search actions and shows a reconnect link). Designer
 * notifications and SearchManager events update these, and UpdateButtons redraws the buttons and
 * title from them. A search is cancelled cooperatively: the button or menu sets cancelClicked, and
 * the SearchRunning handler reports it back to the manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.UI;
using Obnevio.Project;
using Obnevio.Project.Feedback;
using Obnevio.Workflow;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Notifications;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Objects.DirectoryServices;
using System.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.Search
{
    // The pane's texts are the designer's (Obnevio.Workflow.Resources would be found first).
    using Resources = Obnevio.Workflow.Designer.Resources;

    /// <summary>
    /// Represents the wrapper around SearchControl.
    /// </summary>
    /// <remarks>
    /// This container provides the following non-SearchControl functionality:
    /// <list type="bullet">
    /// <item>Buttons for "Search" "Save" and "Reset"</item>
    /// <item>Title showing the "Name" of the current saved search, or "New Search"</item>
    /// <item>Context menu for running, cancelling, saving and resetting searches and for search options</item>
    /// </list>
    /// In addition, this class also has the following functionality:
    /// <list type="bullet">
    /// <item>Saving searches</item>
    /// </list>
    /// </remarks>
    public class SearchContainer : BackendUserControl, IDesignerNotificationProcessor, ISearchContainer, IBackendItem
    {
        /// <summary>
        /// The saved filter being edited, or null for a new unsaved search; IsNewSearch, the title
        /// text and the Save/Reset captions all derive from it.
        /// </summary>
        private SearchFilter searchFilter;

        //methods
        public SearchContainer()
            : base()
        {
            // Copies the user setting into a static flag on ObnevioObjectsCollection, so it
            // applies process-wide and not just to this pane.
            Obnevio.Connection.ObnevioObjectsCollection.ScanNetworkForServers = WFSettings.Current.ScanNetworkForRepositoriesAndServers;

            // Must run before anything below, which all dereferences the controls created here.
            this.InitializeComponent();
            // Registers for designer commands and notifications only when a DUIManager instance
            // exists; without it, ProcessNotification is never reached from there.
            if (!this.DesignMode && DUIManager.Instance != null)
            {
                DUIManager.Instance.AddCommandProcessor(this);
            }

            {
                // SearchManager is a shared instance, so these handlers see every search it runs,
                // including ones this pane did not start.
                SearchManager.Instance.SearchStarting += SearchManager_SearchStarting;
                SearchManager.Instance.SearchRunning += SearchManager_SearchRunning;
                SearchManager.Instance.SearchFinished += SearchManager_SearchFinished;
                // Keeps the Save/Reset enabled state in step with edits made in the criteria
                // control.
                this.uxSearchCriteria.ModifiedChanged += SearchCriteria_ModifiedChanged;
                // The criteria control only raises these browse events; the handlers below show
                // the dialogs and write the chosen value back into the sender.
                this.uxSearchCriteria.EntryPathCriterionControlBrowseClicked += HandleEntryPathBrowseClicked;
                this.uxSearchCriteria.InitiatorCriterionControlBrowseClicked += HandleInitiatorBrowseClicked;
            }

            this.UpdateLinkLayout();
            // workflowServerIssue starts true, so the first layout hides Save, Reset, Search and
            // Back and shows only the connection-issue link until a notification or a successful
            // reconnect clears it.
            this.UpdateButtons();

            // With standard colors, the criteria and container backgrounds switch to the system
            // control color; otherwise the Window background set in InitializeComponent stays.
            if (WFSettings.Current.UseStandardColors)
            {
                //Update the backcolor of search control to standard control color
                this.uxSearchCriteria.BackColor = SystemColors.Control;

                //resetting the back color of this control
                this.BackColor = SystemColors.Control;

                //Updated Title Forecolor
                this.uxBack.ForeColor = SystemColors.ActiveCaptionText;
                this.uxTitle.ForeColor = SystemColors.ActiveCaptionText;
            }
        }

        /// <summary>
        /// Re-evaluates which buttons are enabled whenever the criteria control's modified state
        /// flips.
        /// </summary>
        private void SearchCriteria_ModifiedChanged(object sender, EventArgs e)
        {
            this.UpdateButtons();
        }
        /// <summary>
        /// Setting a filter loads its name into the title and its options into the criteria;
        /// setting null starts a blank new search with fresh default options. Either way the
        /// criteria shown are replaced.
        /// </summary>
        public Obnevio.Workflow.Objects.SearchFilter SearchFilter
        {
            get
            {
                return this.searchFilter;
            }
            set
            {
                this.searchFilter = value;

                if (this.searchFilter != null)
                {
                    this.uxTitle.Text = this.searchFilter.Name;
                    this.uxSearchCriteria.SearchFilterOptions = this.searchFilter.Options;
                }
                else
                {
                    this.uxTitle.Text = Resources.NewSearchText;
                    this.uxSearchCriteria.SearchFilterOptions = new SearchFilterOptions();
                }
                this.UpdateButtons();
            }
        }
        /// <summary>
        /// Passes straight through to the criteria control.
        /// </summary>
        public bool ShowCategories
        {
            get
            {
                return this.uxSearchCriteria.ShowCategories;
            }
            set
            {
                this.uxSearchCriteria.ShowCategories = value;
            }
        }

        /// <summary>
        /// Inverted view of the criteria control's ShowToolTips: true here means tooltips are off.
        /// </summary>
        public bool DisableToolTips
        {
            get { return !this.uxSearchCriteria.ShowToolTips; }
            set { this.uxSearchCriteria.ShowToolTips = !value; }
        }

        /// <summary>
        /// True exactly when no saved filter is attached, including right after construction and
        /// after Create New Search or Go To Toolbox.
        /// </summary>
        public bool IsNewSearch
        {
            get
            {
                return this.searchFilter == null;
            }
        }
        /// <summary>
        /// UpdateButtons only runs when the value actually changes, so repeated notifications
        /// carrying the same state cost nothing.
        /// </summary>
        public bool WorkflowServerIssue
        {
            get { return this.workflowServerIssue; }
            set
            {
                if (this.workflowServerIssue != value)
                {
                    this.workflowServerIssue = value;
                    this.UpdateButtons();
                }
            }
        }
        /// <summary>
        /// Hands out the live criteria only for a new search; when a saved filter is open the
        /// caller gets null.
        /// </summary>
        public SearchFilterOptions GetFilterOptions()
        {
            if (this.IsNewSearch == true)
            {
                return this.uxSearchCriteria.SearchFilterOptions;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Detaches any saved filter and marks the loaded options as modified, so Save and Reset
        /// become enabled. The title is not changed here.
        /// </summary>
        public void LoadFilterOptions(SearchFilterOptions options)
        {
            this.searchFilter = null;
            this.uxSearchCriteria.SearchFilterOptions = options;
            this.uxSearchCriteria.Modified = true;
            this.UpdateButtons();
        }

        /// <summary>
        /// Only the title changes, and only if the renamed filter's id matches the open one; the
        /// filter object's Name is left as it was.
        /// </summary>
        public void NotifySearchRenamed(string oldName, string newName, Guid filterId)
        {
            if ((this.searchFilter != null) &&
                (this.searchFilter.FilterId == filterId))
            {
                this.uxTitle.Text = newName;
            }
        }

        /// <summary>
        /// Processes the notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        public void ProcessNotification(DesignerNotification notification)
        {
            // Each workflow, blueprint or rules data notification is forwarded to the criteria
            // control and also clears WorkflowServerIssue, bringing the search actions back.
            // Notification types without a case are ignored.
            switch (notification.Type)
            {
                case DesignerNotificationType.ViewWorkflowListing:
                    {
                        // The cast depends on the ViewWorkflowListing type always arriving as an
                        // UpdateWorkflowListingNotification; any other class would throw
                        // InvalidCastException here.
                        UpdateWorkflowListingNotification value = (UpdateWorkflowListingNotification)notification;
                        this.uxSearchCriteria.ReceiveNotification(SearchControlNotificationType.UpdateWorkflowListing,
                             value.Workflows);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                case DesignerNotificationType.WorkflowsChanged:
                    {
                        this.uxSearchCriteria.ReceiveNotification(SearchControlNotificationType.RefreshWorkflowListing, null);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                case DesignerNotificationType.WorkflowPublished:
                    {
                        WorkflowPublishedNotification value = (WorkflowPublishedNotification)notification;
                        this.uxSearchCriteria.ReceiveNotification(
                            SearchControlNotificationType.EditedWorkflow,
                            value.WorkflowObject);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                case DesignerNotificationType.BlueprintPublished:
                    {
                        this.uxSearchCriteria.ReceiveNotification(SearchControlNotificationType.UpdateBlueprintListing, null);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                case DesignerNotificationType.RulesCreated:
                    {
                        RulesCreatedNotification value = (RulesCreatedNotification)notification;
                        this.uxSearchCriteria.ReceiveNotification(SearchControlNotificationType.UpdateRulesListing,
                            value.StartingRules);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                case DesignerNotificationType.RulesDeleted:
                    {
                        RulesDeletedNotification value = (RulesDeletedNotification)notification;
                        this.uxSearchCriteria.ReceiveNotification(SearchControlNotificationType.RulesDeleted,
                            value.StartingRules);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                case DesignerNotificationType.WorkflowsDeleted:

                    {
                        WorkflowsDeletedNotification value = (WorkflowsDeletedNotification)notification;
                        this.uxSearchCriteria.ReceiveNotification(SearchControlNotificationType.WorkflowsDeleted, value.Workflows);
                        this.WorkflowServerIssue = false;
                        break;
                    }
                // Only an update to the filter currently open is applied. The property setter
                // reloads the title and options, which replaces any edits on screen. Updates to
                // other filters return early, with the same effect as break.
                case DesignerNotificationType.UserSearchUpdated:
                    {
                        UserSearchUpdatedNotification value = (UserSearchUpdatedNotification)notification;
                        if (this.SearchFilter != null && this.SearchFilter.FilterId == value.UserSearchFilter.FilterId)
                        {
                            this.SearchFilter = value.UserSearchFilter;
                        }
                        else
                        {
                            return;
                        }
                        break;
                    }
                // Queue-server connectivity is the only case that sets the issue flag;
                // QueueServerConnected clears it like the data notifications do.
                case DesignerNotificationType.QueueServerDisconnected:
                    this.WorkflowServerIssue = true;
                    break;
                case DesignerNotificationType.QueueServerConnected:
                    this.WorkflowServerIssue = false;
                    break;
            }
        }

        /// <summary>
        /// Enter anywhere inside the pane runs the search and is consumed, so it is not passed on
        /// to base handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                CommandTracker.RecordCommand("SearchContainer.Search", "CommandKey", null);
                this.RunSearch();
                return true;
            }
            else if (keyData == Keys.Escape && DUIManager.Instance.Form.GetToolWindowState(this) == ToolWindowState.AutoHide)
            {
                DUIManager.Instance.Form.CloseWindow(this);
                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the event handled before calling base stops WinForms from passing the help
            // request up to the parent controls, so only this pane's topic opens.
            hevent.Handled = true;
            ShowHelp(fromContextMenu: false);
            base.OnHelpRequested(hevent);
        }

        protected override void OnResize(EventArgs e)
        {
            // Base runs first so Width already holds the new size when the links are laid out.
            base.OnResize(e);
            this.UpdateLinkLayout();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Unless Theme.UseSafeWindowsColors is set, the pane is undocked and inset one pixel
            // on every side of its parent. For a parent client area of 200x400 it becomes Bounds
            // (1, 1, 198, 398), and it stays anchored on all four edges as the parent resizes.
            if (this.Parent != null && !Obnevio.UI.Theme.UseSafeWindowsColors)
            {
                this.Dock = DockStyle.None;
                this.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                this.Bounds = new Rectangle(1, 1, this.Parent.ClientSize.Width - 2, this.Parent.ClientSize.Height - 2);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Tooltips are built on load, once the controls exist. The Back link reuses the Go To
            // Toolbox menu text because both actions drop the filter and activate the search
            // toolbox.
            this.uxSearchCriteria.UpdateToolTips();
            this.uxSearchCriteria.ToolTip.SetToolTip(this.uxBack, this.uxGoToToolbox.Text);
        }

        /// <remarks>
        /// Moves and fixes the widths of the Save and Reset links as the container is resized.
        /// The widths are determined by the width of the Search button.
        /// <list type="table">
        /// <listheader><description>Left-to-right display:</description></listheader>
        /// <item><description>[Reset] [Save]</description></item>
        /// </list>
        /// </remarks>
        private void UpdateLinkLayout()
        {
            // Returns without change while either link label is still null, for example when a
            // resize arrives before they are created.
            if ((this.uxSave != null) && (this.uxReset != null))
            {
                // The width left after the Search button and the three margins is split evenly
                // between the two links. For example, width 300, button 80 and margins of 6 each
                // gives (300 - 80 - 6 - 6 - 6) / 2 = 101.
                int newWidth = (this.Width - this.uxSearch.Width -
                    this.uxSearch.Margin.Horizontal - this.uxReset.Margin.Horizontal -
                    this.uxSave.Margin.Horizontal) / 2;

                this.uxReset.Width = newWidth;
                this.uxSave.Width = newWidth;

                if (this.RightToLeft == System.Windows.Forms.RightToLeft.No)
                {
                    // Left to right, Reset starts at its left margin and Save follows after both
                    // adjoining margins: with 3-pixel margins, Reset.Left = 3 and Save.Left = 104
                    // + 3 + 3 = 110.
                    this.uxReset.Left = this.uxReset.Margin.Left;
                    this.uxSave.Left = this.uxReset.Right + this.uxReset.Margin.Right + this.uxSave.Margin.Left;
                }
                else
                {
                    // Right to left mirrors the order from the right edge: for width 300 and width
                    // 101, Reset.Left = 300 - 101 - 3 = 196 and Save.Left = 196 - 3 - 3 - 101 =
                    // 89.
                    this.uxReset.Left = this.Width - this.uxReset.Width - this.uxReset.Margin.Right;
                    this.uxSave.Left = this.uxReset.Left - this.uxReset.Margin.Left - this.uxSave.Margin.Right - this.uxSave.Width;
                }
            }
        }

        /// <summary>
        /// Updates the buttons and title (the "clickable" UI) to reflect the current state of this
        /// class.
        /// </summary>
        private void UpdateButtons()
        {
            // While the server is unreachable all search actions are hidden and only the
            // connection-issue link shows.
            this.uxSave.Visible = !this.WorkflowServerIssue;
            this.uxReset.Visible = !this.WorkflowServerIssue;
            // Back is only offered for a saved filter, because it exists to leave that filter and
            // return to a new search.
            this.uxBack.Visible = (this.WorkflowServerIssue == false) && (this.IsNewSearch == false);
            this.uxSearch.Visible = !this.WorkflowServerIssue;
            this.uxConnectionIssue.Visible = this.WorkflowServerIssue;
            // Save and Reset need unsaved edits; an unmodified search has nothing to save or
            // discard.
            this.uxSave.Enabled = this.uxSearchCriteria.Modified && !this.WorkflowServerIssue;
            this.uxReset.Enabled = this.uxSearchCriteria.Modified && !this.WorkflowServerIssue;
            this.uxBack.Enabled = (this.WorkflowServerIssue == false) && (this.IsNewSearch == false);
            // Captions switch between save-new and save-changes, and between reset and discard,
            // depending on whether a filter is attached.
            this.uxSave.Text = this.IsNewSearch ? Resources.Search_SaveNewSearch : Resources.Search_SaveChanges;
            this.uxReset.Text = this.IsNewSearch ? Resources.Search_ResetSearch : Resources.Search_DiscardChanges;
            // The title takes the strip width minus its own margins, and also minus the Back link
            // when that link shows. For a 250-wide strip, title margins of 6 and a 40-wide Back
            // with margins of 6, a saved search gets 250 - (6 + 46) = 198 and a new search gets
            // 244.
            this.uxTitle.Width = uxTitleContainer.Width - (this.uxTitle.Margin.Horizontal + (this.IsNewSearch == false ?
                (this.uxBack.Width + this.uxBack.Margin.Horizontal) : 0));
        }

        private void RunSearch()
        {
            // The current criteria are passed as they stand; there is no check for unsaved changes
            // or for a running search.
            SearchManager.Instance.RunSearch(this.uxSearchCriteria.SearchFilterOptions, null, false);
        }

        /// <summary>
        /// Attempts to change the workflow server and reconnect to it.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
        private void ConnectionIssue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The search state is only touched when the server-change action returns
                // DesignerNotification.Empty; any other result leaves everything as it was.
                ChangeWorkflowServerAction action = new ChangeWorkflowServerAction(WorkflowApplication.Default.Registration);
                if (action.Invoke() == DesignerNotification.Empty)
                {
                    // The connection is opened and disposed without being used. The issue flag is
                    // cleared and a healthy notification queued only if opening it did not throw.
                    using (WorkflowConnection.CreateDefaultConnection())
                    {
                        this.WorkflowServerIssue = false;
                        QueueNotificationAction notification = new QueueNotificationAction(new ConnectionHealthNotification(true));
                        notification.BeginInvoke();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, whether from the action or from opening the connection, queues an
                // unhealthy notification before showing the error.
                QueueNotificationAction notification = new QueueNotificationAction(new ConnectionHealthNotification(false));
                notification.BeginInvoke();
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        private void SearchManager_SearchFinished(object sender, EventArgs<Exception> e)
        {
            // SearchManager may raise this off the UI thread, so the handler re-posts itself with
            // BeginInvoke before touching controls.
            if (this.InvokeRequired == true)
            {
                this.BeginInvoke(new EventHandler<EventArgs<Exception>>(SearchManager_SearchFinished), new object[] { sender, e });
            }
            else
            {
                // Restores the button's Search caption by borrowing the menu item's text and
                // clears both flags, so the next click starts a new search.
                this.uxSearch.Text = this.uxSearchMenuItem.Text;
                this.cancelClicked = false;
                this.searchInProgress = false;
            }
        }

        private void SearchManager_SearchRunning(object sender, CancelEventArgs e)
        {
            // OR-assignment keeps a cancel already requested by another subscriber. The request is
            // only seen when the manager next raises this event.
            e.Cancel |= this.cancelClicked;
        }

        private void SearchManager_SearchStarting(object sender, CancelEventArgs<SearchFilterOptions> e)
        {
            // The Search button becomes a Cancel button for the run: the caption is borrowed from
            // the cancel menu item and searchInProgress redirects uxSearch_Click to cancelling.
            this.uxSearch.Text = this.uxCancelMenuItem.Text;
            this.cancelClicked = false;
            this.searchInProgress = true;
            // The layout pass and DoEvents let the caption change paint, and let pending input
            // such as a click on the relabelled button be handled, before the search goes on.
            this.SuspendLayout();
            this.ResumeLayout();
            Application.DoEvents();
        }

        #region Menu Interaction
        /// <summary>
        /// Menu state is computed each time the menu opens, not kept in sync, so it always reflects
        /// the current flags and filter.
        /// </summary>
        private void uxContextMenu_Opening(object sender, CancelEventArgs e)
        {
            this.uxSearchMenuItem.Visible = (this.searchInProgress == false) && (this.WorkflowServerIssue == false);
            this.uxCancelMenuItem.Visible = this.searchInProgress && (this.WorkflowServerIssue == false);
            this.uxSaveMenuItem.Enabled = this.uxSearchCriteria.Modified && !this.WorkflowServerIssue;
            this.uxResetMenuItem.Enabled = this.uxSearchCriteria.Modified && !this.WorkflowServerIssue;
            this.uxSaveMenuItem.Text = this.IsNewSearch ? Resources.Search_SaveNewSearch : Resources.Search_SaveChanges;
            this.uxResetMenuItem.Text = this.IsNewSearch ? Resources.Search_ResetSearch : Resources.Search_DiscardChanges;
            this.uxEditSeparator.Visible = !this.IsNewSearch;
            this.uxCreateNewSearch.Visible = !this.IsNewSearch;
            this.uxGoToToolbox.Visible = !this.IsNewSearch;
            // The two toggles map one archive status onto two check marks. ReturnAll checks both,
            // ReturnArchived checks only completed, ReturnRunning checks only running, and any
            // other status checks neither.
            this.uxIncludeCompletedWorkflows.Checked = SearchManager.Instance.ArchiveStatus ==
                SearchFilterOptions.ArchiveStatus.ReturnAll || SearchManager.Instance.ArchiveStatus ==
                SearchFilterOptions.ArchiveStatus.ReturnArchived;
            this.uxIncludeRunningWorkflows.Checked = SearchManager.Instance.ArchiveStatus ==
                SearchFilterOptions.ArchiveStatus.ReturnAll || SearchManager.Instance.ArchiveStatus ==
                SearchFilterOptions.ArchiveStatus.ReturnRunning;
        }

        /// <summary>
        /// Every menu action except Help is logged through CommandTracker before it runs.
        /// </summary>
        private void uxContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == this.uxSearchMenuItem)
            {
                CommandTracker.RecordCommand("SearchContainer.Search", "ContextMenu", null);
                this.RunSearch();
            }
            else if (e.ClickedItem == this.uxCancelMenuItem)
            {
                CommandTracker.RecordCommand("SearchContainer.Cancel", "ContextMenu", null);
                // Cancel only raises the flag; the running search stops when SearchRunning reports
                // it back to the manager.
                this.cancelClicked = true;
            }
            else if (e.ClickedItem == this.uxSaveMenuItem)
            {
                CommandTracker.RecordCommand("SearchContainer.Save", "ContextMenu", null);
                this.SaveSearch();
            }
            else if (e.ClickedItem == this.uxResetMenuItem)
            {
                CommandTracker.RecordCommand("SearchContainer.Reset", "ContextMenu", null);
                this.ResetSearch();
            }
            else if (e.ClickedItem == this.uxCreateNewSearch)
            {
                CommandTracker.RecordCommand("SearchContainer.CreateNewSearch", "ContextMenu", null);
                // Dropping the filter starts a blank new search in place; Go To Toolbox below does
                // the same and also activates the search toolbox.
                this.SearchFilter = null;
            }
            else if (e.ClickedItem == this.uxGoToToolbox)
            {
                CommandTracker.RecordCommand("SearchContainer.GoToToolbox", "ContextMenu", null);
                this.SearchFilter = null;
                DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchToolbox);
            }
            else if (e.ClickedItem == this.uxIncludeCompletedWorkflows)
            {
                CommandTracker.RecordCommand("SearchContainer.ToggleCompleted", "ContextMenu", null);
                SearchManager.Instance.ToggleCompletedArchiveStatus();
            }
            else if (e.ClickedItem == this.uxIncludeRunningWorkflows)
            {
                CommandTracker.RecordCommand("SearchContainer.ToggleRunning", "ContextMenu", null);
                SearchManager.Instance.ToggleRunningArchiveStatus();
            }
            else if (e.ClickedItem == this.uxOptionsMenuItem)
            {
                CommandTracker.RecordCommand("SearchContainer.Options", "ContextMenu", null);
                SearchManager.Instance.ShowOptions();
            }
            else if (e.ClickedItem == this.uxHelpMenuItem)
            {
                ShowHelp(true);
            }
        }

        #endregion

        #region Helper Method/Event Handlers

        /// <summary>
        /// The same topic opens from F1 and from the menu; only the reported event source differs.
        /// </summary>
        private void ShowHelp(bool fromContextMenu)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.TableOfContents, this.helpTopic, true,
                    fromContextMenu ? HelpEventSource.ForceKey : HelpEventSource.FKey, null);
        }

        private void SaveSearch()
        {
            try
            {
                // A new search asks for a name and creates a filter; a saved one has the edited
                // options written back into its existing filter.
                if (this.IsNewSearch == true)
                {
                    // The connection is opened before the name dialog and held while the dialog is
                    // shown.
                    using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    {
                        using (RenameDialog dialog = new RenameDialog())
                        {
                            dialog.Text = Resources.SaveSearchCaption;
                            dialog.Caption = Resources.SaveSearchInstructions;
                            dialog.NewName = string.Empty;
                            dialog.HelpTopic = "Saving a Search";
                            if (dialog.ShowDialogRtl(this) == DialogResult.OK)
                            {
                                var dConnection = connection.Database;
                                // The new filter is private, authored by the current Windows user
                                // name, and carries the current criteria under the name typed in
                                // the dialog.
                                SearchFilter filter = dConnection.Tracking.ConstructNewSearchFilter();
                                filter.Options = this.uxSearchCriteria.SearchFilterOptions;
                                filter.IsPublic = false;
                                filter.Author = Environment.UserName;
                                filter.Name = dialog.NewName;
                                filter.Create();
                                QueueNotificationAction.Report(new NewUserSearchNotification(filter), this);
                                // After creating the filter the pane does not switch to it. It
                                // stays a new search with the same options and Modified set, so
                                // Save stays enabled and saving again creates a further filter.
                                this.searchFilter = null;
                                this.uxTitle.Text = Resources.NewSearchText;
                                this.uxSearchCriteria.SearchFilterOptions = filter.Options;
                                this.uxSearchCriteria.Modified = true;
                                this.UpdateButtons();
                            }
                        }
                    }
                }
                else
                {
                    // Options are assigned before Update, so if Update throws, the in-memory
                    // filter already holds the edited options while Modified is still set.
                    this.searchFilter.Options = this.uxSearchCriteria.SearchFilterOptions;
                    this.searchFilter.Update();
                    QueueNotificationAction.Report(new UserSearchUpdatedNotification(this.searchFilter), this);
                    this.uxSearchCriteria.Modified = false;
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the connection, the dialog, Create or Update are all shown here
                // and not rethrown.
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// A new search goes back to default options; a saved one reloads the options stored on its
        /// filter. Neither path touches Modified or calls UpdateButtons directly.
        /// </summary>
        private void ResetSearch()
        {
            if (this.IsNewSearch == true)
            {
                this.uxSearchCriteria.SearchFilterOptions = new SearchFilterOptions();
            }
            else
            {
                this.uxSearchCriteria.SearchFilterOptions = this.SearchFilter.Options;
            }
        }

        /// <summary>
        /// Same save path as the menu, logged with a different source.
        /// </summary>
        private void uxSave_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CommandTracker.RecordCommand("SearchContainer.Save", "UIElement", null);
            this.SaveSearch();
        }

        private void uxReset_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CommandTracker.RecordCommand("SearchContainer.Reset", "UIElement", null);
            this.ResetSearch();
        }

        /// <summary>
        /// One button serves both roles: while a search runs it only sets the cancel flag,
        /// otherwise it starts a search. The command is logged after the action, so a search that
        /// throws is not logged.
        /// </summary>
        private void uxSearch_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.searchInProgress == true)
                {
                    this.cancelClicked = true;
                    CommandTracker.RecordCommand("SearchContainer.Cancel", "UIElement", null);
                }
                else
                {
                    this.RunSearch();
                    CommandTracker.RecordCommand("SearchContainer.Search", "UIElement", null);
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// Wired to the Back link in the title strip.
        /// </summary>
        private void uxNewSearch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.SearchFilter = null;
            DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchToolbox);
            CommandTracker.RecordCommand("SearchContainer.NewSearch", "UIElement", null);
        }

        /// <summary>
        /// Handles the entry path browse clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleEntryPathBrowseClicked(object sender, EventArgs e)
        {
            // The sender is expected to be an EntryPathCriterionControl; any other sender throws
            // on the cast, and the catch below shows the error.
            try
            {
                string initialPath = ((EntryPathCriterionControl)sender).PathText;
                ConnectionInfo connectionInfo = null;

                // Cancelling the profile dialog, or confirming with no profile selected, returns
                // before any repository connection is opened.
                using (var connectorDialog = new ChooseConnectionProfileDialog())
                {
                    if (connectorDialog.ShowDialogRtl(this) == DialogResult.OK && connectorDialog.SelectedConnectionProfile != null)
                    {
                        connectionInfo = connectorDialog.SelectedConnectionProfile.ToConnectionInfo();
                    }
                    else
                    {
                        return;
                    }

                }

                // The wait cursor covers opening the connection and is reset just before the
                // folder browser appears, so the browser is not shown with it.
                Cursor.Current = Cursors.WaitCursor;
                using (LFConnection connection = LFConnection.OpenConnection(connectionInfo))
                {
                    FolderBrowserOptions options = new FolderBrowserOptions();
                    options.RightToLeft = this.RightToLeft;
                    options.InitialPath = initialPath;
                    options.ParentWindow = this;
                    Cursor.Current = Cursors.Default;
                    FolderBrowserResults results = connection.Repository.ShowFolderBrowser(options);

                    // An OK result writes the chosen path back into the criterion; a non-OK result
                    // shows its error if one is attached, and a plain cancel does nothing.
                    if (results.Result == DialogResult.OK)
                    {
                        ((EntryPathCriterionControl)sender).PathText = results.SelectedPath;
                    }
                    else if (results.Error != null)
                    {
                        ShortErrorDialog.ShowDialog(results.Error, this);
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// Handles the initiator browse clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HandleInitiatorBrowseClicked(object sender, EventArgs e)
        {
            // Lets the user pick an initiator from the authorized directories and writes the
            // chosen account name into the criterion.
            try
            {
                InitiatorCriterionControl initiatorCriterion = (InitiatorCriterionControl)sender;
                List<TrusteeDirectory> availableDirectories = new List<TrusteeDirectory>();

                // The directory list is read inside a short-lived default connection and copied
                // out before the connection is disposed.
                using (var connection = WorkflowConnection.CreateDefaultConnection())
                {
                    availableDirectories.AddRange(connection.Settings.Directories.GetAllAuthorizedItems());
                }
                
                if (availableDirectories.Count > 0)
                {
                    // The first authorized directory is preselected as the provider, and its
                    // lower-cased display name is used to look up matching connection profiles
                    // from the criterion.
                    TrusteeDirectory primaryDirectory = availableDirectories[0];

                    using (var dialog = new WorkflowUserSearchDialog())
                    {
                        List<Obnevio.Connection.ConnectionProfile> profiles;
                        ConnectionProfile directoryProfile;
                        initiatorCriterion.GetProfiles(primaryDirectory.DisplayName.ToLower(), out profiles, out directoryProfile);

                        dialog.AllowChanges = false;
                        dialog.SingleProfileMode = false;
                        dialog.SetProviders(availableDirectories);
                        dialog.SelectedProfile = directoryProfile;
                        dialog.SelectedProvider = primaryDirectory;
                        dialog.SearchModeSetting = WorkflowUserSearchDialog.SearchMode.ObnevioUserSearch;
                        dialog.SearchValue = initiatorCriterion.UserText;

                        // Only a confirmed dialog with a selected user changes the criterion text.
                        if (dialog.ShowDialogRtl(this) == DialogResult.OK && dialog.SelectedUser != null)
                        {
                            initiatorCriterion.UserText = dialog.SelectedUser.AccountName;
                        }
                    }
                }
                else
                {
                    // With no authorized directories the user search dialog is never shown.
                    RtlMessageBox.ShowError(this, Resources.NoProvidersConfigured,
                        Resources.NoProvidersConfiguredTitle);
                }

            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        #endregion

        #region Base Method Overrides

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, which was created with it as container; child
            // controls are disposed by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Creates the controls, menu items and context menu, applies localized resources and wires
        /// the click handlers. One context menu is shared by the pane, the title strip and the
        /// criteria control, and the criteria start with Modified set to true.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchContainer));
            this.uxSearch = new Button();
            this.uxReset = new LinkLabel();
            this.uxSave = new LinkLabel();
            this.uxConnectionIssue = new LinkLabel();
            this.uxContextMenu = new ThemedContextMenuStrip(this.components);
            this.uxSearchMenuItem = new ToolStripMenuItem();
            this.uxCancelMenuItem = new ToolStripMenuItem();
            this.uxSaveMenuItem = new ToolStripMenuItem();
            this.uxResetMenuItem = new ToolStripMenuItem();
            this.uxEditSeparator = new ToolStripSeparator();
            this.uxCreateNewSearch = new ToolStripMenuItem();
            this.uxGoToToolbox = new ToolStripMenuItem();
            this.uxSeparator1 = new ToolStripSeparator();
            this.uxIncludeCompletedWorkflows = new ToolStripMenuItem();
            this.uxIncludeRunningWorkflows = new ToolStripMenuItem();
            this.uxSeparator2 = new ToolStripSeparator();
            this.uxOptionsMenuItem = new ToolStripMenuItem();
            this.uxHelpMenuItem = new ToolStripMenuItem();
            this.uxTitle = new Label();
            this.uxTitleContainer = new GradientPanel();
            this.uxBack = new LinkLabel();
            this.uxSearchCriteria = new SearchControl();
            this.uxContextMenu.SuspendLayout();
            this.uxTitleContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxSearch
            // 
            resources.ApplyResources(this.uxSearch, "uxSearch");
            this.uxSearch.BackColor = Color.Transparent;
            this.uxSearch.Name = "uxSearch";
            this.uxSearch.UseVisualStyleBackColor = true;
            this.uxSearch.Click += new EventHandler(this.uxSearch_Click);
            // 
            // uxReset
            // 
            resources.ApplyResources(this.uxReset, "uxReset");
            this.uxReset.AutoEllipsis = true;
            this.uxReset.Name = "uxReset";
            this.uxReset.TabStop = true;
            this.uxReset.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uxReset_LinkClicked);
            // 
            // uxSave
            // 
            resources.ApplyResources(this.uxSave, "uxSave");
            this.uxSave.AutoEllipsis = true;
            this.uxSave.Name = "uxSave";
            this.uxSave.TabStop = true;
            this.uxSave.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uxSave_LinkClicked);
            // 
            // uxConnectionIssue
            // 
            resources.ApplyResources(this.uxConnectionIssue, "uxConnectionIssue");
            this.uxConnectionIssue.AutoEllipsis = true;
            this.uxConnectionIssue.Name = "uxConnectionIssue";
            this.uxConnectionIssue.TabStop = true;
            this.uxConnectionIssue.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ConnectionIssue_LinkClicked);
            // 
            // uxContextMenu
            // 
            this.uxContextMenu.Items.AddRange(new ToolStripItem[] {
                this.uxSearchMenuItem,
                this.uxCancelMenuItem,
                this.uxSaveMenuItem,
                this.uxResetMenuItem,
                this.uxEditSeparator,
                this.uxCreateNewSearch,
                this.uxGoToToolbox,
                this.uxSeparator1,
                this.uxIncludeCompletedWorkflows,
                this.uxIncludeRunningWorkflows,
                this.uxSeparator2,
                this.uxOptionsMenuItem,
                this.uxHelpMenuItem});
            this.uxContextMenu.Name = "uxContextMenu";
            resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
            this.uxContextMenu.Opening += new CancelEventHandler(this.uxContextMenu_Opening);
            this.uxContextMenu.ItemClicked += new ToolStripItemClickedEventHandler(this.uxContextMenu_ItemClicked);
            // 
            // uxSearchMenuItem
            // 
            this.uxSearchMenuItem.Name = "uxSearchMenuItem";
            resources.ApplyResources(this.uxSearchMenuItem, "uxSearchMenuItem");
            // 
            // uxCancelMenuItem
            // 
            this.uxCancelMenuItem.Name = "uxCancelMenuItem";
            resources.ApplyResources(this.uxCancelMenuItem, "uxCancelMenuItem");
            // 
            // uxSaveMenuItem
            // 
            this.uxSaveMenuItem.Name = "uxSaveMenuItem";
            resources.ApplyResources(this.uxSaveMenuItem, "uxSaveMenuItem");
            // 
            // uxResetMenuItem
            // 
            this.uxResetMenuItem.Name = "uxResetMenuItem";
            resources.ApplyResources(this.uxResetMenuItem, "uxResetMenuItem");
            // 
            // uxEditSeparator
            // 
            this.uxEditSeparator.Name = "uxEditSeparator";
            resources.ApplyResources(this.uxEditSeparator, "uxEditSeparator");
            // 
            // uxCreateNewSearch
            // 
            this.uxCreateNewSearch.Name = "uxCreateNewSearch";
            resources.ApplyResources(this.uxCreateNewSearch, "uxCreateNewSearch");
            // 
            // uxGoToToolbox
            // 
            this.uxGoToToolbox.Name = "uxGoToToolbox";
            resources.ApplyResources(this.uxGoToToolbox, "uxGoToToolbox");
            // 
            // uxSeparator1
            // 
            this.uxSeparator1.Name = "uxSeparator1";
            resources.ApplyResources(this.uxSeparator1, "uxSeparator1");
            // 
            // uxIncludeCompletedWorkflows
            // 
            this.uxIncludeCompletedWorkflows.Name = "uxIncludeCompletedWorkflows";
            resources.ApplyResources(this.uxIncludeCompletedWorkflows, "uxIncludeCompletedWorkflows");
            // 
            // uxIncludeRunningWorkflows
            // 
            this.uxIncludeRunningWorkflows.Name = "uxIncludeRunningWorkflows";
            resources.ApplyResources(this.uxIncludeRunningWorkflows, "uxIncludeRunningWorkflows");
            // 
            // uxSeparator2
            // 
            this.uxSeparator2.Name = "uxSeparator2";
            resources.ApplyResources(this.uxSeparator2, "uxSeparator2");
            // 
            // uxOptionsMenuItem
            // 
            this.uxOptionsMenuItem.Name = "uxOptionsMenuItem";
            resources.ApplyResources(this.uxOptionsMenuItem, "uxOptionsMenuItem");
            // 
            // uxHelpMenuItem
            // 
            this.uxHelpMenuItem.Name = "uxHelpMenuItem";
            resources.ApplyResources(this.uxHelpMenuItem, "uxHelpMenuItem");
            // 
            // uxTitle
            // 
            resources.ApplyResources(this.uxTitle, "uxTitle");
            this.uxTitle.BackColor = Color.Transparent;
            this.uxTitle.ForeColor = SystemColors.ActiveCaptionText;
            this.uxTitle.Name = "uxTitle";
            // 
            // uxTitleContainer
            // 
            resources.ApplyResources(this.uxTitleContainer, "uxTitleContainer");
            this.uxTitleContainer.ContextMenuStrip = this.uxContextMenu;
            this.uxTitleContainer.Controls.Add(this.uxBack);
            this.uxTitleContainer.Controls.Add(this.uxTitle);
            this.uxTitleContainer.GradientColor = SystemColors.ControlLight;
            this.uxTitleContainer.Name = "uxTitleContainer";
            this.uxTitleContainer.UseGradient = false;
            // 
            // uxBack
            // 
            this.uxBack.ActiveLinkColor = Color.White;
            resources.ApplyResources(this.uxBack, "uxBack");
            this.uxBack.BackColor = Color.Transparent;
            this.uxBack.Name = "uxBack";
            this.uxBack.TabStop = true;
            this.uxBack.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uxNewSearch_LinkClicked);
            // 
            // uxSearchCriteria
            // 
            resources.ApplyResources(this.uxSearchCriteria, "uxSearchCriteria");
            this.uxSearchCriteria.ContextMenuStrip = this.uxContextMenu;
            this.uxSearchCriteria.Modified = true;
            this.uxSearchCriteria.Name = "uxSearchCriteria";
            this.uxSearchCriteria.RightToLeftLayout = false;
            this.uxSearchCriteria.ShowCategories = true;
            this.uxSearchCriteria.ShowToolTips = true;
            // 
            // SearchContainer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.ContextMenuStrip = this.uxContextMenu;
            this.Controls.Add(this.uxSave);
            this.Controls.Add(this.uxReset);
            this.Controls.Add(this.uxSearch);
            this.Controls.Add(this.uxSearchCriteria);
            this.Controls.Add(this.uxConnectionIssue);
            this.Controls.Add(this.uxTitleContainer);
            this.Name = "SearchContainer";
            this.uxContextMenu.ResumeLayout(false);
            this.uxTitleContainer.ResumeLayout(false);
            this.uxTitleContainer.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Set by the cancel actions and read by the SearchRunning handler; cleared when a search
        /// starts or finishes.
        /// </summary>
        private bool cancelClicked;
        /// <summary>
        /// Starts true, so the pane shows only the connection-issue link until told the server is
        /// reachable.
        /// </summary>
        private bool workflowServerIssue = true;
        /// <summary>
        /// True from SearchStarting to SearchFinished; decides whether the Search button and menu
        /// offer Search or Cancel.
        /// </summary>
        private bool searchInProgress;
        /// <summary>
        /// Help topic opened by F1 and by the Help menu item.
        /// </summary>
        private string helpTopic = "Search Pane";

        private IContainer components;
        /// <summary>
        /// Doubles as the Cancel button while a search runs; its caption is swapped in the
        /// SearchManager handlers.
        /// </summary>
        private Button uxSearch;
        private LinkLabel uxReset;
        private LinkLabel uxSave;
        /// <summary>
        /// Shown only while the server is unreachable; clicking it tries to change and reconnect
        /// the workflow server.
        /// </summary>
        private LinkLabel uxConnectionIssue;
        private ToolStripMenuItem uxSearchMenuItem;
        private ToolStripMenuItem uxCancelMenuItem;
        private ToolStripMenuItem uxSaveMenuItem;
        private ToolStripMenuItem uxResetMenuItem;
        private ToolStripSeparator uxSeparator1;
        private ToolStripMenuItem uxIncludeCompletedWorkflows;
        private ToolStripMenuItem uxIncludeRunningWorkflows;
        private ToolStripSeparator uxSeparator2;
        private ToolStripMenuItem uxOptionsMenuItem;
        private ToolStripMenuItem uxHelpMenuItem;
        private SearchControl uxSearchCriteria;
        private GradientPanel uxTitleContainer;
        private Label uxTitle;
        /// <summary>
        /// Shown only for a saved filter; clicking it returns to a new search and activates the
        /// toolbox.
        /// </summary>
        private LinkLabel uxBack;
        private ToolStripSeparator uxEditSeparator;
        private ToolStripMenuItem uxCreateNewSearch;
        private ToolStripMenuItem uxGoToToolbox;
        /// <summary>
        /// Shared by the pane, the title strip and the criteria control; its item states are
        /// recomputed when it opens.
        /// </summary>
        private ThemedContextMenuStrip uxContextMenu;
    }
}
