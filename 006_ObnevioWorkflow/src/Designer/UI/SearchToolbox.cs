/*
 * Shows a designer toolbox with three categories: quick time-based searches, the user's saved
 * searches and the published workflows. Activating a search item runs its search through
 * SearchManager. The constructor builds the categories, and designer notifications later refill
 * them through ProcessNotification, which moves itself onto the UI thread when called from another
 * thread. SearchManager events drive a progress bar and Cancel button drawn inside the item that
 * started the search: HandleItemActivated records that item, HandleSearchStarting makes it the
 * running item, HandleSearchRunning polls it for a cancel and HandleSearchFinished ends its
 * display. IXmlSerializable saves and restores only the user-search order, as a list of filter IDs
 * applied the next time that category is sorted.
 */
namespace Obnevio.Workflow.Designer.UI {

    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Diagnostics;
    using System.Workflow.ComponentModel.Serialization;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Workflow.ComponentModel;
    using System.Workflow.ComponentModel.Design;
    using System.Workflow.ComponentModel.Compiler;
    using System.Security.Permissions;

    /// <summary>
    /// Toolbox listing quick searches, user searches and published workflows.
    /// </summary>
    public sealed class SearchToolbox : Obnevio.UI.Toolbox2.Toolbox, Obnevio.Workflow.ComponentModel.ISearchToolbox, Obnevio.UI.IBackendItem, System.Xml.Serialization.IXmlSerializable, IDesignerNotificationProcessor {
        #region Member Variables

        //Toolbox mgmt
        private new string helpTopic = "Common Searches";

        //Categories
        private Obnevio.UI.Toolbox2.ToolboxCategory specialSearches;
        /// <summary>
        /// Category holding one ActiveWorkflowToolboxItem per published workflow; SetWorkflows
        /// empties and refills it, while the add, update and delete helpers edit single items in
        /// place.
        /// </summary>
        private SearchToolbox.ActiveWorkflowsCategory activeWorkflows;
        /// <summary>
        /// Category whose first item is the New Search entry, followed by the saved filters in the
        /// persisted order.
        /// </summary>
        private SearchToolbox.UserSearchesCategory userSearchCategory;
        /// <summary>
        /// Kept so the ISearchToolbox interface can expose this item; setting its Value or Unit
        /// renames it and changes the time window of its next search.
        /// </summary>
        private RecentActivitySearchItem recentActivityItem;

        //Category and item right click menu
        private ContextMenuStrip uxSearchItemMenu;
        /// <summary>
        /// Container that owns the context menu created in InitializeComponent.
        /// </summary>
        private IContainer components;
        private ToolStripMenuItem uxEditMenuItem;
        private ToolStripMenuItem uxNewSearchMenuItem;
        private ToolStripSeparator uxUserSearchSeparator;
        private ToolStripMenuItem uxDeleteUserSearch;
        private ToolStripMenuItem uxRenameUserSearch;
        /// <summary>
        /// Include Running and Include Completed are check items whose checked state is recomputed
        /// from SearchManager.ArchiveStatus each time ShowContextMenu runs.
        /// </summary>
        private ToolStripMenuItem uxIncludeRunning;
        private ToolStripMenuItem uxIncludeCompleted;
        private ToolStripMenuItem uxShowOptions;
        private ToolStripMenuItem uxShowHelp;
        private ToolStripMenuItem uxCopyUserSearch;
        private ToolStripMenuItem uxPasteUserSearch;

        //Progress bar
        bool cancelClicked;
        /// <summary>
        /// Item the user just activated. HandleItemActivated sets it before running the search, and
        /// HandleSearchStarting consumes it and resets it to null, so a search started without a
        /// toolbox item attaches its progress to no item.
        /// </summary>
        private SearchToolboxItem searchInitiator;

        /// <summary>
        /// Overlay panel with the not-connected label; ServerInactive brings it to the front, and
        /// either listing notification or a disconnect hides it again.
        /// </summary>
        private Obnevio.UI.RtlPanel uxDisabledPanel;
        private Label uxNoServerLabel;
        private ToolStripSeparator uxRefreshSeparator;
        private ToolStripMenuItem uxRefreshMenuItem;
        private ToolStripMenuItem uxMoveUp;
        private ToolStripMenuItem uxMoveDown;
        private ToolStripSeparator uxMoveSeparator;
        private ToolStripMenuItem uxViewWorkflow;
        /// <summary>
        /// Item currently drawing the progress bar and Cancel button. It keeps that role until
        /// HandleSearchFinished ends it or a search from a different item replaces it. Nothing in
        /// this class sets it back to null, so OnSearchEnded can run again on an item whose search
        /// already ended.
        /// </summary>
        private SearchToolboxItem searchItemForCurrentlyRunningSearch;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchToolbox"/> class.
        /// </summary>
        public SearchToolbox() {
            // Key under which the base toolbox identifies this instance.
            this.Key = "SearchToolbox";
            this.InitializeComponent();
            // Items draw as links underlined on hover. Automatic sorting is turned off so the
            // order built by the category code, alphabetical insertion or the saved user-search
            // order, is the order shown.
            this.Settings.ShowItemsAsLinks = true;
            this.Settings.AllowDragDrop = true;
            this.Settings.AutomaticCategorySorting = false;
            this.Settings.AutomaticItemSorting = false;
            this.Settings.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.Settings.UseToolTipTitle = false;
            this.Settings.TabHandling = Obnevio.UI.Toolbox2.ToolboxTabHandling.AllowFocusAndRespondToActivationKeys;

            // The categories are fixed: the user cannot create, delete, rename or reorder them.
            this.CategorySettings.AllowCreation = false;
            this.CategorySettings.AllowDeletion = false;
            this.CategorySettings.AllowRenaming = false;
            this.CategorySettings.AllowReordering = false;

            // The base toolbox's generic item creation, deletion and renaming are off; user
            // searches are deleted and renamed through their CanDelete and CanRename overrides and
            // the context-menu handlers here. Reordering stays on so saved searches can be
            // dragged, and UpdateDropIndicatorY limits where they may land.
            this.ItemSettings.AllowCreation = false;
            this.ItemSettings.AllowDeletion = false;
            this.ItemSettings.AllowRenaming = false;
            this.ItemSettings.AllowReordering = true;

            // Text shown in a category that has no items.
            this.Settings.EmptyCategoryMessage = TrackingResources.SearchToolbox_Empty;

            // Search lifecycle events from the shared SearchManager drive the in-item progress
            // display. HandleSearchFinished re-posts itself to the UI thread; HandleSearchStarting
            // and HandleSearchRunning run on whichever thread raises them.
            SearchManager.Instance.SearchStarting += this.HandleSearchStarting;
            SearchManager.Instance.SearchRunning += this.HandleSearchRunning;
            SearchManager.Instance.SearchFinished += this.HandleSearchFinished;

            // Custom flat colours apply only when the theme is not limited to safe Windows
            // colours; otherwise the only change is a Control-coloured background. The
            // selected-and-hot state copies the selected state, and the hot background equals the
            // selected one, so hovering over a selected item changes nothing.
            if (!Obnevio.UI.Theme.UseSafeWindowsColors) {
                this.ItemSettings.Padding = new Padding(3);
                this.ItemSettings.DrawingInfo.BackgroundColor = Color.White;
                this.ItemSettings.DrawingInfo.DrawBorder = false;
                this.ItemSettings.HotDrawingInfo.BackgroundColor = Color.FromArgb(255, 232, 224, 241);
                this.ItemSettings.HotDrawingInfo.DrawBorder = false;
                this.ItemSettings.SelectedDrawingInfo.BackgroundColor = Color.FromArgb(255, 232, 224, 241);
                this.ItemSettings.SelectedDrawingInfo.DrawBorder = true;
                this.ItemSettings.SelectedDrawingInfo.BorderColor = Color.FromArgb(255, 181, 140, 231);
                this.ItemSettings.SelectedAndHotDrawingInfo.BackgroundColor = this.ItemSettings.SelectedDrawingInfo.BackgroundColor;
                this.ItemSettings.SelectedAndHotDrawingInfo.DrawBorder = this.ItemSettings.SelectedDrawingInfo.DrawBorder;
                this.ItemSettings.SelectedAndHotDrawingInfo.BorderColor = this.ItemSettings.SelectedDrawingInfo.BorderColor;

                // Category headers use a bold 9.75 point font from the caption font family. The
                // hot, selected and selected-and-hot states reuse the same font, text colour and
                // gradient setting, so only the background and border differ between states.
                this.CategorySettings.Padding = new Padding(3, 4, 3, 4);
                this.CategorySettings.DrawingInfo.BackgroundColor = Color.FromArgb(255, 228, 238, 244);
                this.CategorySettings.DrawingInfo.DrawBorder = false;
                this.CategorySettings.DrawingInfo.TextColor = Color.FromArgb(255, 89, 89, 89);
                this.CategorySettings.DrawingInfo.Font = new Font(SystemFonts.CaptionFont.FontFamily, 9.75f, FontStyle.Bold);
                this.CategorySettings.DrawingInfo.UseGradient = false;
                this.CategorySettings.HotDrawingInfo.BackgroundColor = Color.FromArgb(255, 198, 223, 238);
                this.CategorySettings.HotDrawingInfo.DrawBorder = false;
                this.CategorySettings.HotDrawingInfo.TextColor = this.CategorySettings.DrawingInfo.TextColor;
                this.CategorySettings.HotDrawingInfo.Font = this.CategorySettings.DrawingInfo.Font;
                this.CategorySettings.HotDrawingInfo.UseGradient = this.CategorySettings.DrawingInfo.UseGradient;
                this.CategorySettings.SelectedDrawingInfo.BackgroundColor = Color.FromArgb(255, 198, 223, 238);
                this.CategorySettings.SelectedDrawingInfo.DrawBorder = false;
                this.CategorySettings.SelectedDrawingInfo.TextColor = this.CategorySettings.DrawingInfo.TextColor;
                this.CategorySettings.SelectedDrawingInfo.Font = this.CategorySettings.DrawingInfo.Font;
                this.CategorySettings.SelectedDrawingInfo.UseGradient = this.CategorySettings.DrawingInfo.UseGradient;
                this.CategorySettings.SelectedAndHotDrawingInfo.BackgroundColor = this.CategorySettings.SelectedDrawingInfo.BackgroundColor;
                this.CategorySettings.SelectedAndHotDrawingInfo.DrawBorder = false;
                this.CategorySettings.SelectedAndHotDrawingInfo.TextColor = this.CategorySettings.SelectedDrawingInfo.TextColor;
                this.CategorySettings.SelectedAndHotDrawingInfo.Font = this.CategorySettings.SelectedDrawingInfo.Font;
                this.CategorySettings.SelectedAndHotDrawingInfo.UseGradient = this.CategorySettings.SelectedDrawingInfo.UseGradient;
            } else {
                this.BackColor = SystemColors.Control;
            }


            // Quick-links category: the recent-activity item followed by three searches for today.
            // Each SearchToolboxItem built with a category adds itself to that category in its
            // constructor, so the three today items need no variable.
            this.specialSearches = new Obnevio.UI.Toolbox2.ToolboxCategory(this, TrackingResources.QuickLinks, string.Empty, true);
            this.recentActivityItem = new RecentActivitySearchItem(this.specialSearches);
            // A null status searches all of today's activity; the Completed and Terminated items
            // restrict both the status and the archive set searched, as set in
            // TodaysActivitySearchItem.CreateSearchOptions.
            new TodaysActivitySearchItem(this.specialSearches, TrackingResources.TodaysActivity, TrackingResources.TodaysActivity_Desc, null, "TodayActivity");
            new TodaysActivitySearchItem(this.specialSearches, TrackingResources.TodaysCompleted, TrackingResources.TodaysCompleted_Desc, Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Completed, "TodayCompletedActivity");
            new TodaysActivitySearchItem(this.specialSearches, TrackingResources.TodaysTerminatedWorkflows, TrackingResources.TodaysTerminatedWorkflow_Desc, Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Terminated, "TodayTerminatedActivity");
            // Categories appear in the order they are added because automatic category sorting is
            // off.
            this.AddCategory(this.specialSearches);

            this.userSearchCategory = new UserSearchesCategory(this);
            this.AddCategory(this.userSearchCategory);

            // The workflow category is added last, so it sits below the saved searches.
            this.activeWorkflows = new ActiveWorkflowsCategory(this);
            this.AddCategory(this.activeWorkflows);

            this.uxNoServerLabel.Text = Resources.SearchPanelWorkflowServerNotConnected;
            // Registers this toolbox with DUIManager as a processor, which is how
            // ProcessNotification receives designer notifications.
            DUIManager.Instance.AddCommandProcessor(this);

            // Each icon resource is loaded at 16x16 and stored as a bitmap under the image key
            // that items pass to their base constructor, for example Today15Activity for the
            // recent-activity item. The Icon is disposed as soon as its bitmap has been made.
            using (Icon icon = new Icon(Resources.TodayActivity, 16, 16)) {
                this.ImageList["TodayActivity"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.TodayTerminatedActivity, 16, 16)) {
                this.ImageList["TodayTerminatedActivity"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.TodayCompletedActivity, 16, 16)) {
                this.ImageList["TodayCompletedActivity"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.Today15Activity, 16, 16)) {
                this.ImageList["Today15Activity"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.WorkflowItem, 16, 16)) {
                this.ImageList["WorkflowItem"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Obnevio.Workflow.CommonWorkflowIcons.BusinessProcessIcon, 16, 16)) {
                this.ImageList["BusinessProcessItem"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.RecentItem, 16, 16)) {
                this.ImageList["RecentItem"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.SearchItem, 16, 16)) {
                this.ImageList["SearchItem"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.Warning, 16, 16)) {
                this.ImageList["WarningItem"] = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Resources.NewCustomSearch, 16, 16)) {
                this.ImageList["NewSearch"] = icon.ToBitmap();
            }
        }

        #region ISearchToolbox
        /// <summary>
        /// Each Show*Category setter changes one category's visibility and then calls UpdateLayout
        /// at once, so the change shows without waiting for another layout pass.
        /// </summary>
        public bool ShowRecentActivityCategory {
            get { return this.specialSearches.Visible; }
            set { this.specialSearches.Visible = value; UpdateLayout(); }
        }

        public bool ShowUserSearchesCategory {
            get { return this.userSearchCategory.Visible; }
            set { this.userSearchCategory.Visible = value; UpdateLayout(); }
        }

        public bool ShowWorkflowsCategory {
            get { return this.activeWorkflows.Visible; }
            set { this.activeWorkflows.Visible = value; UpdateLayout(); }
        }

        /// <summary>
        /// Explicit implementation that exposes the private recent-activity item through its public
        /// interface, so callers can change Value and Unit without access to the nested class.
        /// </summary>
        Obnevio.Workflow.ComponentModel.IRecentActivitySearchItem Obnevio.Workflow.ComponentModel.ISearchToolbox.RecentActivitySearchItem {
            get { return this.recentActivityItem; }
        }
        #endregion

        #region Toolbox

        /// <summary>
        /// Shows one shared context menu for any member, or for empty space when member is null,
        /// turning entries on and off by member type. Edit and the move commands appear only for
        /// saved searches, and View Workflow only for published workflow items. The copy, paste,
        /// delete and rename group and its separator appear only when the member can be deleted or
        /// renamed, so for quick links and workflows the whole group is hidden.
        /// </summary>
        public override void ShowContextMenu(Obnevio.UI.Toolbox2.IToolboxMember member, int x, int y) {
            uxEditMenuItem.Visible = member is UserSearchWorkflowToolboxItem;
            uxCopyUserSearch.Enabled = member is Obnevio.UI.Toolbox2.IToolboxItem && ((Obnevio.UI.Toolbox2.IToolboxItem)member).CanCopy;
            uxViewWorkflow.Visible = member is ActiveWorkflowToolboxItem;
            // For a saved search, CanPaste is true only when the toolbox clipboard refers to
            // another saved search that still exists.
            uxPasteUserSearch.Enabled = member != null && member.CanPaste;
            uxDeleteUserSearch.Enabled = member != null && member.CanDelete;
            uxRenameUserSearch.Enabled = member != null && member.CanRename;
            // Move Up is further limited by UserSearchWorkflowToolboxItem.CanMoveUp, which keeps
            // saved searches below the New Search entry.
            uxMoveUp.Enabled = (member is UserSearchWorkflowToolboxItem && member.CanMoveUp);
            uxMoveDown.Enabled = (member is UserSearchWorkflowToolboxItem && member.CanMoveDown);

            bool haveOptions = uxDeleteUserSearch.Enabled || uxRenameUserSearch.Enabled;
            uxUserSearchSeparator.Visible = haveOptions;
            uxCopyUserSearch.Visible = haveOptions;
            uxPasteUserSearch.Visible = haveOptions;
            uxDeleteUserSearch.Visible = haveOptions;
            uxRenameUserSearch.Visible = haveOptions;

            uxMoveSeparator.Visible = member is UserSearchWorkflowToolboxItem;
            uxMoveUp.Visible = member is UserSearchWorkflowToolboxItem;
            uxMoveDown.Visible = member is UserSearchWorkflowToolboxItem;

            // The two check marks follow the global archive filter: ReturnArchived clears Include
            // Running, ReturnRunning clears Include Completed, and any other value checks both.
            this.uxIncludeRunning.Checked = (SearchManager.Instance.ArchiveStatus != Obnevio.Workflow.Objects.SearchFilterOptions.ArchiveStatus.ReturnArchived);
            this.uxIncludeCompleted.Checked = (SearchManager.Instance.ArchiveStatus != Obnevio.Workflow.Objects.SearchFilterOptions.ArchiveStatus.ReturnRunning);
            this.uxSearchItemMenu.Show(this, x, y);
        }

        /// <summary>
        /// Entry point for designer notifications. A call from another thread is re-posted with
        /// BeginInvoke and returns at once, so the switch always runs on the UI thread after the
        /// caller has moved on. Notification types not listed below are ignored.
        /// </summary>
        public void ProcessNotification(DesignerNotification notification) {
            if (InvokeRequired) {
                BeginInvoke(new Action<DesignerNotification>(ProcessNotification), notification);
                return;
            }

            switch (notification.Type) {
                // A listing that carries an Error replaces the workflow category with one error
                // item; otherwise the notification is cast to its concrete listing type. In both
                // cases the server has answered, so the disconnected overlay is hidden.
                case DesignerNotificationType.ViewWorkflowListing:
                    if (notification.Error != null)
                        this.SetWorkflows(notification.Error);
                    else
                        this.SetWorkflows(((Obnevio.Workflow.Notifications.UpdateWorkflowListingNotification)notification).Workflows);
                    this.uxDisabledPanel.Visible = false;
                    this.uxDisabledPanel.SendToBack();
                    break;
                // Clearing empties both server-backed categories. The user-search category still
                // regains its New Search entry, because UserSearchesCategory.SetUserSearches adds
                // one even for an empty list.
                case DesignerNotificationType.ClearWorkflows:
                    this.SetWorkflows(new List<Obnevio.Workflow.Objects.PublishedWorkflow>());
                    this.SetUserSearches(new List<Obnevio.Workflow.Objects.SearchFilter>());
                    break;
                // CreatedNew separates a first publish, which inserts a new item alphabetically,
                // from a republish, which renames and re-describes the existing item with the same
                // workflow id.
                case DesignerNotificationType.WorkflowPublished:
                    Obnevio.Workflow.Notifications.WorkflowPublishedNotification approveNotification = ((Obnevio.Workflow.Notifications.WorkflowPublishedNotification)notification);
                    if (approveNotification.CreatedNew) {
                        this.AddPublishedWorkflow(approveNotification.WorkflowObject);
                    } else {
                        this.UpdatePublishedWorkflow(approveNotification.WorkflowObject);
                    }
                    break;
                // Mirrors the workflow listing case for saved searches: an Error gives one error
                // item, otherwise the category is rebuilt from the list, and the overlay is
                // hidden.
                case DesignerNotificationType.ViewUserSearchListing:
                    if (notification.Error != null)
                        this.SetUserSearches(notification.Error);
                    else
                        this.SetUserSearches(((Obnevio.Workflow.Notifications.UpdateUserSearchListingNotification)notification).UserSearches);
                    this.uxDisabledPanel.Visible = false;
                    this.uxDisabledPanel.SendToBack();
                    break;
                // A newly saved search is appended to the end of its category without re-sorting,
                // then selected, and this toolbox is activated on the form.
                case DesignerNotificationType.NewUserSearch:
                    var item = AddUserSearch(((Obnevio.Workflow.Notifications.NewUserSearchNotification)notification).UserSearchFilter);
                    this.SelectedMember = item;
                    DUIManager.Instance.Form.Activate(this);
                    break;
                // Only the item with the same FilterId is refreshed; an unknown filter id changes
                // nothing.
                case DesignerNotificationType.UserSearchUpdated:
                    this.RefreshUserSearch(((Obnevio.Workflow.Notifications.UserSearchUpdatedNotification)notification).UserSearchFilter);
                    break;
                // Each deleted workflow removes at most one item, the first whose id matches.
                case DesignerNotificationType.WorkflowsDeleted:
                    foreach (Obnevio.Workflow.Objects.PublishedWorkflow info in (((Obnevio.Workflow.Notifications.WorkflowsDeletedNotification)notification).Workflows)) {
                        this.DeletePublishedWorkflow(info);
                    }
                    break;
                // ServerInactive raises the overlay above the items; it stays there until a
                // listing or disconnect notification hides it.
                case DesignerNotificationType.ServerInactive:
                    this.uxDisabledPanel.Visible = true;
                    this.uxDisabledPanel.BringToFront();
                    break;
                case DesignerNotificationType.DisconnectFromServer:
                    this.uxDisabledPanel.Visible = false;
                    this.uxDisabledPanel.SendToBack();
                    break;
            }
        }
        #endregion

        #region IXmlSerializable

        /// <summary>
        /// Schema lookup is not supported; only ReadXml and WriteXml are implemented, and they
        /// carry nothing but the user-search order.
        /// </summary>
        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reading only stores the list of IDs; the order takes effect the next time
        /// SetUserSearches sorts the category.
        /// </summary>
        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader) {
            this.userSearchCategory.LoadSortOrder(reader);
        }

        /// <summary>
        /// Writes the current order of saved searches so that ReadXml can restore it later.
        /// </summary>
        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer) {
            this.userSearchCategory.SaveSortOrder(writer);
        }
        #endregion

        /// <summary>
        /// Records the activation for command tracking under the fixed label UserSearch for saved
        /// searches and under the runtime class name for any other item, then runs the shared
        /// activation logic.
        /// </summary>
        protected override void OnItemActivated(ItemActivatedEventArgs e) {
            Obnevio.UI.Toolbox2.IToolboxItem item = e.Item;

            if (item is UserSearchWorkflowToolboxItem)
                Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Item", "Activation", "UserSearch");
            else if (item != null)
                Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Item", "Activation", item.GetType().Name);

            this.HandleItemActivated(item);
        }

        /// <summary>
        /// Lets a drag show a drop indicator only when a saved search is dropped inside the
        /// user-search category at an index above 0, which keeps slot 0 for the New Search entry.
        /// Any other drop hides the indicator by setting it to -1 and reports false.
        /// </summary>
        protected override bool UpdateDropIndicatorY(Obnevio.Collections.Pair<Obnevio.UI.Toolbox2.IToolboxCategory, int> index, Obnevio.UI.Toolbox2.IToolboxItem item) {
            if (item is UserSearchWorkflowToolboxItem && index.First is UserSearchesCategory && index.Second > 0)
                return base.UpdateDropIndicatorY(index, item);
            this.DropIndicatorY = -1;
            return false;
        }

        /// <summary>
        /// Serves paste: when the toolbox clipboard refers to a saved search, a new stored filter
        /// is created with cloned options, marked private, given the current Windows user name as
        /// author and the same name, and a new item wraps it. Any other clipboard content, or none,
        /// falls back to the base item creation.
        /// </summary>
        protected override Obnevio.UI.Toolbox2.IToolboxItem CreateItem(string name, string dataKey, string description, string category, string imageKey) {
            Obnevio.UI.Toolbox2.IToolboxItem clipboardItem = null;
            if (!string.IsNullOrEmpty(this.ClipboardItemID)) {
                clipboardItem = this.FindItem(this.ClipboardItemID);
            }

            if (clipboardItem is UserSearchWorkflowToolboxItem) {
                // The connection exists only for this copy and is disposed when the block ends; if
                // Create throws, the exception leaves this method and no item is returned.
                using (Obnevio.Workflow.WorkflowConnection connection = Obnevio.Workflow.WorkflowConnection.CreateDefaultConnection()) {
                    Obnevio.Workflow.Objects.SearchFilter filterCopy = connection.Database.Tracking.ConstructNewSearchFilter();
                    // The options are cloned rather than shared, so the new filter does not hold
                    // the source filter's options object.
                    filterCopy.Options = ((UserSearchWorkflowToolboxItem)clipboardItem).Filter.Options.Clone();
                    filterCopy.IsPublic = false;
                    filterCopy.Author = Environment.UserName;
                    filterCopy.Name = clipboardItem.Name;
                    filterCopy.Create();
                    return new UserSearchWorkflowToolboxItem(filterCopy, this);
                }
            }

            return base.CreateItem(name, dataKey, description, category, imageKey);
        }
        #region Event Handlers

        /// <summary>
        /// Clears the search control's filter before activating it, so it opens on a blank search
        /// rather than on the last one shown.
        /// </summary>
        private void HandleNewSearchMenuItemClicked(object sender, EventArgs e) {
            DUIManager.Instance.SearchControl.SearchFilter = null;
            DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchControl);

            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.NewSearch", "ContextMenu");
        }

        /// <summary>
        /// Opens the selected published workflow by id; BeginInvoke starts the action without
        /// waiting for it.
        /// </summary>
        private void HandleViewWorkflowClicked(object sender, EventArgs e) {
            Obnevio.Workflow.Actions.OpenWorkflowAction openWorkflow = new Obnevio.Workflow.Actions.OpenWorkflowAction((this.SelectedMember as ActiveWorkflowToolboxItem).WorkflowId);
            openWorkflow.BeginInvoke();

            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.ViewWorkflow", "ContextMenu");
        }

        /// <summary>
        /// Loads the selected saved filter into the search control for editing; nothing happens
        /// when the selection is not a saved search.
        /// </summary>
        private void HandleEditMenuItemClicked(object sender, EventArgs e) {
            UserSearchWorkflowToolboxItem searchItem = this.SelectedMember as UserSearchWorkflowToolboxItem;
            if (searchItem != null) {
                DUIManager.Instance.SearchControl.SearchFilter = searchItem.Filter;
                DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchControl);

                Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Edit", "ContextMenu");
            }
        }

        /// <summary>
        /// Dispatches activation by item type. New Search opens a blank search control, any other
        /// search item runs its search, and an error item shows the exception it holds. Other items
        /// are ignored.
        /// </summary>
        private void HandleItemActivated(Obnevio.UI.Toolbox2.IToolboxItem item) {
            if (item is NewSearchToolboxItem) {
                DUIManager.Instance.SearchControl.SearchFilter = null;
                DUIManager.Instance.Form.Activate(DUIManager.Instance.SearchControl);
            } else if (item is SearchToolboxItem) {
                SearchToolboxItem searchToolboxItem = (SearchToolboxItem)item;

                // Remembered so the next SearchStarting event attaches the progress bar to this
                // item.
                this.searchInitiator = searchToolboxItem;
                Obnevio.Workflow.Objects.SearchFilterOptions searchOptions = searchToolboxItem.CreateSearchOptions();
                // When the item leaves either the archive set or the status list unset, its
                // options are cloned and the archive set is taken from the global Include
                // Running/Completed setting. The clone leaves the item's own options untouched,
                // which matters for a saved search whose CreateSearchOptions returns the filter's
                // own object. Example: Today's Completed sets both fields and keeps
                // ReturnArchived, while Today's Activity has null Statuses and takes the global
                // setting.
                if (searchOptions.ArchivalStatus == null || searchOptions.Statuses == null) {
                    searchOptions = searchOptions.Clone();
                    searchOptions.ArchivalStatus = SearchManager.Instance.ArchiveStatus;
                }

                // The third argument is IsCommonSearch: true for quick links and workflow items
                // and false only for saved user searches.
                SearchManager.Instance.RunSearch(searchOptions, null, searchToolboxItem.IsCommonSearch);
                new Obnevio.Workflow.ComponentModel.Search.SearchRequestedEventArgs(string.Empty, searchOptions);
            } else if (item is ErrorToolboxItem) {
                Exception ex = ((ErrorToolboxItem)item).Error;
                DUIManager.Instance.ShowException(ex);
            }
        }


        /// <summary>
        /// Replaces the whole workflow category. Items are deleted and rebuilt while layout updates
        /// are suspended, and the finally block resumes layout even if building throws.
        /// </summary>
        internal void SetWorkflows(IEnumerable<Obnevio.Workflow.Objects.PublishedWorkflow> workflows) {
            this.SuspendLayoutUpdates();
            try {
                this.Delete(this.activeWorkflows, false, false);
                this.activeWorkflows.SetWorkflows(workflows);
            } finally {
                this.ResumeLayoutUpdates(true);
            }
        }

        /// <summary>
        /// Error variant: clears the category and leaves an error item whose activation shows the
        /// exception.
        /// </summary>
        internal void SetWorkflows(Exception exception) {
            this.Delete(this.activeWorkflows, false, false);
            this.activeWorkflows.SetError(exception);
        }

        /// <summary>
        /// Adds one workflow item; its constructor places it alphabetically within the category.
        /// </summary>
        internal void AddPublishedWorkflow(Obnevio.Workflow.Objects.PublishedWorkflow publishedWorkflow) {
            new ActiveWorkflowToolboxItem(publishedWorkflow, this.activeWorkflows);
        }

        /// <summary>
        /// Removes the first item whose workflow id matches, then breaks at once so the item
        /// collection is not iterated further after it has been changed.
        /// </summary>
        internal void DeletePublishedWorkflow(Obnevio.Workflow.Objects.PublishedWorkflow workflow) {
            this.SuspendLayoutUpdates();
            try {
                foreach (Obnevio.UI.Toolbox2.IToolboxItem item in this.activeWorkflows.Items) {
                    if (item is ActiveWorkflowToolboxItem && ((ActiveWorkflowToolboxItem)item).WorkflowId == ((Obnevio.Workflow.Objects.WorkflowObject)workflow).Id) {
                        this.activeWorkflows.Delete(item, true);
                        break;
                    }
                }
            } finally {
                this.ResumeLayoutUpdates(true);
            }
        }

        /// <summary>
        /// Updates the name and description of the item with the matching id in place; the item
        /// keeps its position even if the new name would sort elsewhere.
        /// </summary>
        internal void UpdatePublishedWorkflow(Obnevio.Workflow.Objects.PublishedWorkflow publishedWorkflow) {
            foreach (Obnevio.UI.Toolbox2.IToolboxItem item in this.activeWorkflows.Items) {
                if (item is ActiveWorkflowToolboxItem) {
                    ActiveWorkflowToolboxItem activeWorkflow = (ActiveWorkflowToolboxItem)item;
                    if (activeWorkflow.WorkflowId == ((Obnevio.Workflow.Objects.WorkflowObject)publishedWorkflow).Id) {
                        activeWorkflow.Name = ((Obnevio.Workflow.Objects.WorkflowObject)publishedWorkflow).Name;
                        activeWorkflow.Description = ((Obnevio.Workflow.Objects.WorkflowObject)publishedWorkflow).Description;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the user-search category under suspended layout: existing items are deleted,
        /// then the category adds New Search and the filters and sorts them by the saved order.
        /// </summary>
        internal void SetUserSearches(IEnumerable<Obnevio.Workflow.Objects.SearchFilter> searches) {
            this.SuspendLayoutUpdates();
            try {
                this.Delete(this.userSearchCategory, false, false);
                this.userSearchCategory.SetUserSearches(searches);
            } finally {
                this.ResumeLayoutUpdates(true);
            }
        }

        /// <summary>
        /// Gives the item with the same FilterId the updated filter object, and the Filter setter
        /// refreshes its name and description from it. Failures are passed to the diagnostic
        /// handler and are not shown to the user.
        /// </summary>
        internal void RefreshUserSearch(Obnevio.Workflow.Objects.SearchFilter filter) {
            try {
                foreach (Obnevio.UI.Toolbox2.IToolboxItem item in this.userSearchCategory.Items) {
                    if (item is UserSearchWorkflowToolboxItem) {
                        UserSearchWorkflowToolboxItem searchItem = (UserSearchWorkflowToolboxItem)item;

                        if (searchItem.Filter.FilterId == filter.FilterId) {
                            searchItem.Filter = filter;
                            break;
                        }
                    }
                }
            } catch (Exception e) {
                Obnevio.ExceptionHandler.DiagnosticException(e);
            }
        }

        /// <summary>
        /// Deletes the first item whose FilterId matches and stops there, so the collection is not
        /// iterated after it changes.
        /// </summary>
        internal void RemoveUserSearch(Obnevio.Workflow.Objects.SearchFilter searchFilterInfo) {
            foreach (Obnevio.UI.Toolbox2.IToolboxItem item in this.userSearchCategory.Items) {
                if (item is UserSearchWorkflowToolboxItem && ((UserSearchWorkflowToolboxItem)item).Filter.FilterId == searchFilterInfo.FilterId) {
                    this.userSearchCategory.Delete(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Creates the item in the user-search category, appended at the end, and returns it so the
        /// caller can select it.
        /// </summary>
        internal Obnevio.UI.Toolbox2.ToolboxItem AddUserSearch(Obnevio.Workflow.Objects.SearchFilter searchFilter) {
            return new UserSearchWorkflowToolboxItem(searchFilter, userSearchCategory);
        }

        /// <summary>
        /// Error variant: clears the category and leaves an error item whose activation shows the
        /// exception.
        /// </summary>
        internal void SetUserSearches(Exception exception) {
            this.Delete(this.userSearchCategory, false, false);
            this.userSearchCategory.SetError(exception);
        }

        /// <summary>
        /// F5 refreshes the workflow listing; the key still goes on to the base handler afterwards,
        /// whose return value decides whether it counts as processed.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            if (keyData == Keys.F5) {
                Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Refresh", "CommandKey");
                this.RefreshWorkflows();
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Type-ahead: a printable character selects the next item in the current category whose
        /// name starts with it, case-insensitively, wrapping to the top. Example: in [Alpha, Beta,
        /// Apple] with Alpha selected, typing a selects Apple; typing a again finds nothing after
        /// Apple, wraps, and selects Alpha. With a category header selected, the search starts at
        /// the category's first item.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e) {
            try {
                char c = e.KeyChar;
                if (!char.IsControl(c)) {
                    Obnevio.UI.Toolbox2.IToolboxCategory containingCategory = null;
                    Obnevio.UI.Toolbox2.IToolboxItem selectedItem = null;
                    Obnevio.UI.Toolbox2.IToolboxMember selectedMember = this.SelectedMember;
                    if (selectedMember != null) {
                        if (selectedMember is Obnevio.UI.Toolbox2.IToolboxItem) {
                            selectedItem = (Obnevio.UI.Toolbox2.IToolboxItem)selectedMember;
                            string categoryName = selectedItem.Category;
                            // The containing category is the one whose name matches the item's
                            // Category, ignoring case, and which also contains the item; if none
                            // matches, nothing is selected.
                            foreach (Obnevio.UI.Toolbox2.IToolboxCategory category in this.Categories) {
                                if (string.Equals(category.Name, categoryName, System.StringComparison.OrdinalIgnoreCase) && category.Items.Contains(selectedItem)) {
                                    containingCategory = category;
                                    break;
                                }
                            }
                        } else {
                            containingCategory = selectedMember as Obnevio.UI.Toolbox2.IToolboxCategory;
                        }
                    }

                    if (containingCategory != null) {
                        // -1 stands for a selected category header, so the forward pass starts at
                        // index 0 and the wrap-around pass below covers no items.
                        int startingIndex = -1;
                        if (selectedItem != null) {
                            startingIndex = selectedItem.Index;
                        }

                        bool first = false;
                        for (int i = startingIndex + 1; i < containingCategory.ItemCount; i++) {
                            Obnevio.UI.Toolbox2.IToolboxItem item = containingCategory.Items[i];
                            if (item.Name.StartsWith(c.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                                this.SelectedMember = item;
                                first = true;
                                break;
                            }
                        }

                        if (!first) {
                            // The wrap-around pass covers the items up to and including the
                            // selected one, so typing the selected item's own first letter with no
                            // other match leaves it selected.
                            for (int i = 0; i <= startingIndex && i < containingCategory.ItemCount; i++) {
                                Obnevio.UI.Toolbox2.IToolboxItem item = containingCategory.Items[i];
                                if (item.Name.StartsWith(c.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                                    this.SelectedMember = item;
                                    break;
                                } else
                                    continue;
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Errors are shown to the user rather than thrown, and the key press still reaches
                // the base handler below.
                Obnevio.Project.BaseProject.ShowErrorMessage(ex, true);
            }

            base.OnKeyPress(e);
        }

        /// <summary>
        /// Marks the F1 request handled and opens this toolbox's topic before calling the base
        /// handler, which therefore sees Handled already set.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent) {
            hevent.Handled = true;
            Obnevio.Project.LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.helpTopic, true, Obnevio.Project.HelpEventSource.F1Key);
            base.OnHelpRequested(hevent);
        }

        /// <summary>
        /// With custom colours the toolbox is undocked and sized to leave a 1-pixel margin inside
        /// its parent's client area on every side, anchored so the margin holds on resize. Example:
        /// a 200x400 client area gives bounds (1, 1, 198, 398).
        /// </summary>
        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);
            if (Parent != null && !Obnevio.UI.Theme.UseSafeWindowsColors) {
                Dock = DockStyle.None;
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                Bounds = new Rectangle(1, 1, Parent.ClientSize.Width - 2, Parent.ClientSize.Height - 2);
            }
        }

        private void HandleShowHelpClicked(object sender, System.EventArgs e) {
            Obnevio.Project.LfHelpProvider.ShowHelp(this, System.Windows.Forms.HelpNavigator.Topic, this.helpTopic, true, Obnevio.Project.HelpEventSource.ContextMenu);
        }

        /// <summary>
        /// Opens the SearchManager options, which include settings such as the global archive
        /// filter read by ShowContextMenu and HandleItemActivated.
        /// </summary>
        private void HandleShowOptionsClicked(object sender, System.EventArgs e) {
            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.ShowOptions", "ContextMenu");
            SearchManager.Instance.ShowOptions();
        }

        /// <summary>
        /// Moves the selected member one place up; ShowContextMenu enables this only for saved
        /// searches that report CanMoveUp.
        /// </summary>
        private void HandleMoveUpClicked(object sender, System.EventArgs e) {
            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.MoveUp", "ContextMenu");
            Obnevio.UI.Toolbox2.IToolboxMember member = this.SelectedMember;
            if (member != null) {
                member.MoveUp();
            }
        }

        /// <summary>
        /// Moves the selected member one place down; ShowContextMenu enables this only for saved
        /// searches that report CanMoveDown.
        /// </summary>
        private void HandleMoveDownClicked(object sender, System.EventArgs e) {
            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.MoveDown", "ContextMenu");
            Obnevio.UI.Toolbox2.IToolboxMember member = this.SelectedMember;
            if (member != null) {
                member.MoveDown();
            }
        }

        /// <summary>
        /// Toggles the global archive filter; the check marks are read back from SearchManager the
        /// next time the menu opens.
        /// </summary>
        private void HandleIncludeCompletedClicked(object sender, EventArgs e) {
            SearchManager.Instance.ToggleCompletedArchiveStatus();

            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.ToggleCompleted", "ContextMenu");
        }

        private void HandleIncludeRunningClicked(object sender, EventArgs e) {
            SearchManager.Instance.ToggleRunningArchiveStatus();

            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.ToggleRunning", "ContextMenu");
        }

        /// <summary>
        /// Starts in-place editing of the selected saved search's name; when the name changes,
        /// OnNameChanged saves it to the stored filter.
        /// </summary>
        private void HandleRenameUserSearchClicked(object sender, EventArgs e) {
            try {
                Obnevio.UI.Toolbox2.IToolboxMember member = this.SelectedMember;
                UserSearchWorkflowToolboxItem userSearch = member as UserSearchWorkflowToolboxItem;
                if (userSearch != null) {
                    Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Rename", "ContextMenu");
                    userSearch.BeginEdit();
                }
            } catch (Exception ex) {
                Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Deletes the selected saved search, which removes its stored filter and then the item.
        /// Tracking is recorded only after Delete returns, and Delete shows its own errors.
        /// </summary>
        private void HandleDeleteUserSearchClicked(object sender, EventArgs e) {
            try {
                Obnevio.UI.Toolbox2.IToolboxMember member = this.SelectedMember;
                UserSearchWorkflowToolboxItem userSearch = member as UserSearchWorkflowToolboxItem;
                if (userSearch != null) {
                    userSearch.Delete();
                    Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Delete", "ContextMenu");
                }
            } catch (Exception ex) {
                Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Copies the selected item to the toolbox clipboard. Pasting a copied saved search goes
        /// through CreateItem, which reads ClipboardItemID and creates a new stored filter.
        /// </summary>
        private void HandleCopyUserSearchClick(object sender, EventArgs e) {
            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Copy", "ContextMenu");
            this.Copy();

        }

        private void HandlePasteUserSearchClick(object sender, EventArgs e) {
            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Paste", "ContextMenu");
            this.Paste();
        }

        private void HandleRefreshMenuItemClicked(object sender, EventArgs e) {
            Obnevio.Project.Feedback.CommandTracker.RecordCommand("SearchToolbox.Refresh", "ContextMenu");
            this.RefreshWorkflows();
        }

        /// <summary>
        /// Runs the listing update action; any exception it throws is shown in a short error dialog
        /// instead of propagating.
        /// </summary>
        private void RefreshWorkflows() {
            try {
                new Obnevio.Workflow.Actions.UpdateWorkflowListingAction().Invoke();
            } catch (Exception ex) {
                Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Runs on the UI thread, re-posting itself when needed. It clears the cancel flag, ends
        /// the progress display on the running item and shows any exception the search reported in
        /// e.Value.
        /// </summary>
        private void HandleSearchFinished(object sender, Obnevio.EventArgs<System.Exception> e) {
            if (InvokeRequired) {
                BeginInvoke(new EventHandler<Obnevio.EventArgs<System.Exception>>(HandleSearchFinished), sender, e);
                return;
            }

            this.cancelClicked = false;

            if (searchItemForCurrentlyRunningSearch != null) {
                searchItemForCurrentlyRunningSearch.OnSearchEnded();
            }

            if (e.Value != null) {
                Obnevio.Workflow.ShortErrorDialog.ShowDialog(e.Value, this);
            }
        }

        /// <summary>
        /// Polled while a search runs; setting e.Cancel requests a stop. Values are OR-ed in, so a
        /// cancel set earlier is never cleared here. The item's OnSearchProgressChanged advances
        /// the bar and returns false once its Cancel button has been clicked.
        /// </summary>
        private void HandleSearchRunning(object sender, System.ComponentModel.CancelEventArgs e) {
            e.Cancel |= this.cancelClicked;

            try {
                if (searchItemForCurrentlyRunningSearch != null) {
                    e.Cancel |= !searchItemForCurrentlyRunningSearch.OnSearchProgressChanged();
                }
            } catch (Exception ex) {
                // Exceptions from the progress update are only logged, so a drawing failure does
                // not cancel the search.
                Obnevio.ExceptionHandler.DiagnosticException(ex);
            }
        }

        /// <summary>
        /// Moves the progress display to the item that started this search. A different item still
        /// showing progress is ended first; then the initiator is started and the pending field is
        /// cleared. When no toolbox item started the search, the current display is left unchanged.
        /// </summary>
        private void HandleSearchStarting(object sender, Obnevio.CancelEventArgs<Obnevio.Workflow.Objects.SearchFilterOptions> e) {
            this.cancelClicked = false;

            if (this.searchInitiator != null) {
                if (this.searchItemForCurrentlyRunningSearch != null && (this.searchInitiator != this.searchItemForCurrentlyRunningSearch)) {
                    this.searchItemForCurrentlyRunningSearch.OnSearchEnded();
                }

                searchItemForCurrentlyRunningSearch = this.searchInitiator;
                searchItemForCurrentlyRunningSearch.OnSearchStarted();
                this.searchInitiator = null;
            }

            //force the UI to refresh right now
            Application.DoEvents();
        }

        private void HandleSearchItemMenuClosed(object sender, ToolStripDropDownClosedEventArgs e) {
            ShowingContextMenu = false;
        }

        /// <summary>
        /// Tracks whether the context menu is open; a cancelled Opening leaves the flag false, and
        /// Closed always clears it.
        /// </summary>
        private void HandleSearchItemMenuOpening(object sender, CancelEventArgs e) {
            ShowingContextMenu = !e.Cancel;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the shared context menu in display order, wires each entry to its handler and
        /// adds the overlay panel as child index 0, the front of the z-order. Text, images and
        /// layout come from this class's resources through ApplyResources.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchToolbox));
            this.uxSearchItemMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxEditMenuItem = new ToolStripMenuItem();
            this.uxNewSearchMenuItem = new ToolStripMenuItem();
            this.uxViewWorkflow = new ToolStripMenuItem();
            this.uxUserSearchSeparator = new ToolStripSeparator();
            this.uxCopyUserSearch = new ToolStripMenuItem();
            this.uxPasteUserSearch = new ToolStripMenuItem();
            this.uxDeleteUserSearch = new ToolStripMenuItem();
            this.uxRenameUserSearch = new ToolStripMenuItem();
            this.uxMoveSeparator = new ToolStripSeparator();
            this.uxMoveUp = new ToolStripMenuItem();
            this.uxMoveDown = new ToolStripMenuItem();
            this.uxRefreshSeparator = new ToolStripSeparator();
            this.uxRefreshMenuItem = new ToolStripMenuItem();
            this.uxIncludeRunning = new ToolStripMenuItem();
            this.uxIncludeCompleted = new ToolStripMenuItem();
            this.uxShowOptions = new ToolStripMenuItem();
            this.uxShowHelp = new ToolStripMenuItem();
            this.uxDisabledPanel = new Obnevio.UI.RtlPanel();
            this.uxNoServerLabel = new Label();
            ToolStripSeparator uxIncludeSeparator = new ToolStripSeparator();
            ToolStripSeparator uxGlobalSeparator = new ToolStripSeparator();
            this.uxSearchItemMenu.SuspendLayout();
            this.uxDisabledPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // uxIncludeSeparator
            //
            uxIncludeSeparator.Name = "uxIncludeSeparator";
            resources.ApplyResources(uxIncludeSeparator, "uxIncludeSeparator");
            //
            // uxGlobalSeparator
            //
            uxGlobalSeparator.Name = "uxGlobalSeparator";
            resources.ApplyResources(uxGlobalSeparator, "uxGlobalSeparator");
            //
            // uxSearchItemMenu
            //
            this.uxSearchItemMenu.Items.AddRange(new ToolStripItem[] {
                this.uxEditMenuItem,
                this.uxNewSearchMenuItem,
                this.uxViewWorkflow,
                this.uxUserSearchSeparator,
                this.uxCopyUserSearch,
                this.uxPasteUserSearch,
                this.uxDeleteUserSearch,
                this.uxRenameUserSearch,
                this.uxMoveSeparator,
                this.uxMoveUp,
                this.uxMoveDown,
                this.uxRefreshSeparator,
                this.uxRefreshMenuItem,
                uxIncludeSeparator,
                this.uxIncludeRunning,
                this.uxIncludeCompleted,
                uxGlobalSeparator,
                this.uxShowOptions,
                this.uxShowHelp});
            this.uxSearchItemMenu.Name = "uxSearchItemMenu";
            resources.ApplyResources(this.uxSearchItemMenu, "uxSearchItemMenu");
            this.uxSearchItemMenu.Closed += new ToolStripDropDownClosedEventHandler(this.HandleSearchItemMenuClosed);
            this.uxSearchItemMenu.Opening += new CancelEventHandler(this.HandleSearchItemMenuOpening);
            //
            // uxEditMenuItem
            //
            this.uxEditMenuItem.Name = "uxEditMenuItem";
            resources.ApplyResources(this.uxEditMenuItem, "uxEditMenuItem");
            this.uxEditMenuItem.Click += new EventHandler(this.HandleEditMenuItemClicked);
            //
            // uxNewSearchMenuItem
            //
            this.uxNewSearchMenuItem.DoubleClickEnabled = true;
            this.uxNewSearchMenuItem.Name = "uxNewSearchMenuItem";
            resources.ApplyResources(this.uxNewSearchMenuItem, "uxNewSearchMenuItem");
            this.uxNewSearchMenuItem.Click += new EventHandler(this.HandleNewSearchMenuItemClicked);
            //
            // uxViewWorkflow
            //
            this.uxViewWorkflow.Name = "uxViewWorkflow";
            resources.ApplyResources(this.uxViewWorkflow, "uxViewWorkflow");
            this.uxViewWorkflow.Click += new EventHandler(this.HandleViewWorkflowClicked);
            //
            // uxUserSearchSeparator
            //
            this.uxUserSearchSeparator.Name = "uxUserSearchSeparator";
            resources.ApplyResources(this.uxUserSearchSeparator, "uxUserSearchSeparator");
            //
            // uxCopyUserSearch
            //
            this.uxCopyUserSearch.Name = "uxCopyUserSearch";
            resources.ApplyResources(this.uxCopyUserSearch, "uxCopyUserSearch");
            this.uxCopyUserSearch.Click += new EventHandler(this.HandleCopyUserSearchClick);
            //
            // uxPasteUserSearch
            //
            this.uxPasteUserSearch.Name = "uxPasteUserSearch";
            resources.ApplyResources(this.uxPasteUserSearch, "uxPasteUserSearch");
            this.uxPasteUserSearch.Click += new EventHandler(this.HandlePasteUserSearchClick);
            //
            // uxDeleteUserSearch
            //
            this.uxDeleteUserSearch.Name = "uxDeleteUserSearch";
            resources.ApplyResources(this.uxDeleteUserSearch, "uxDeleteUserSearch");
            this.uxDeleteUserSearch.Click += new EventHandler(this.HandleDeleteUserSearchClicked);
            //
            // uxRenameUserSearch
            //
            this.uxRenameUserSearch.Name = "uxRenameUserSearch";
            resources.ApplyResources(this.uxRenameUserSearch, "uxRenameUserSearch");
            this.uxRenameUserSearch.Click += new EventHandler(this.HandleRenameUserSearchClicked);
            //
            // uxMoveSeparator
            //
            this.uxMoveSeparator.Name = "uxMoveSeparator";
            resources.ApplyResources(this.uxMoveSeparator, "uxMoveSeparator");
            //
            // uxMoveUp
            //
            this.uxMoveUp.Name = "uxMoveUp";
            resources.ApplyResources(this.uxMoveUp, "uxMoveUp");
            this.uxMoveUp.Click += new EventHandler(this.HandleMoveUpClicked);
            //
            // uxMoveDown
            //
            this.uxMoveDown.Name = "uxMoveDown";
            resources.ApplyResources(this.uxMoveDown, "uxMoveDown");
            this.uxMoveDown.Click += new EventHandler(this.HandleMoveDownClicked);
            //
            // uxRefreshSeparator
            //
            this.uxRefreshSeparator.Name = "uxRefreshSeparator";
            resources.ApplyResources(this.uxRefreshSeparator, "uxRefreshSeparator");
            //
            // uxRefreshMenuItem
            //
            this.uxRefreshMenuItem.Name = "uxRefreshMenuItem";
            resources.ApplyResources(this.uxRefreshMenuItem, "uxRefreshMenuItem");
            this.uxRefreshMenuItem.Click += new EventHandler(this.HandleRefreshMenuItemClicked);
            //
            // uxIncludeRunning
            //
            this.uxIncludeRunning.Name = "uxIncludeRunning";
            resources.ApplyResources(this.uxIncludeRunning, "uxIncludeRunning");
            this.uxIncludeRunning.Click += new EventHandler(this.HandleIncludeRunningClicked);
            //
            // uxIncludeCompleted
            //
            this.uxIncludeCompleted.Name = "uxIncludeCompleted";
            resources.ApplyResources(this.uxIncludeCompleted, "uxIncludeCompleted");
            this.uxIncludeCompleted.Click += new EventHandler(this.HandleIncludeCompletedClicked);
            //
            // uxShowOptions
            //
            this.uxShowOptions.Name = "uxShowOptions";
            resources.ApplyResources(this.uxShowOptions, "uxShowOptions");
            this.uxShowOptions.Click += new EventHandler(this.HandleShowOptionsClicked);
            //
            // uxShowHelp
            //
            this.uxShowHelp.Name = "uxShowHelp";
            resources.ApplyResources(this.uxShowHelp, "uxShowHelp");
            this.uxShowHelp.Click += new EventHandler(this.HandleShowHelpClicked);
            //
            // uxDisabledPanel
            //
            this.uxDisabledPanel.BackColor = SystemColors.Window;
            this.uxDisabledPanel.Controls.Add(this.uxNoServerLabel);
            resources.ApplyResources(this.uxDisabledPanel, "uxDisabledPanel");
            this.uxDisabledPanel.Name = "uxDisabledPanel";
            this.uxDisabledPanel.RightToLeftLayout = false;
            //
            // uxNoServerLabel
            //
            resources.ApplyResources(this.uxNoServerLabel, "uxNoServerLabel");
            this.uxNoServerLabel.Name = "uxNoServerLabel";
            //
            // SearchToolbox
            //
            resources.ApplyResources(this, "$this");
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.uxDisabledPanel);
            this.ForeColor = SystemColors.WindowText;
            this.Name = "SearchToolbox";
            this.Controls.SetChildIndex(this.uxDisabledPanel, 0);
            this.uxSearchItemMenu.ResumeLayout(false);
            this.uxDisabledPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Nested Classes

        #region ActiveWorkflowsCategory

        /// <summary>
        /// Category for displaying all of the active workflows.
        /// </summary>
        private class ActiveWorkflowsCategory : Obnevio.UI.Toolbox2.ToolboxCategory {
            public ActiveWorkflowsCategory(Obnevio.UI.Toolbox2.Toolbox toolbox)
                : base(toolbox, TrackingResources.ActiveWorkflows, string.Empty, false) {
            }

            /// <summary>
            /// Each workflow item inserts itself alphabetically into this category as it is
            /// constructed; the category is then expanded. The caller empties the category first,
            /// as SearchToolbox.SetWorkflows does.
            /// </summary>
            public void SetWorkflows(IEnumerable<Obnevio.Workflow.Objects.PublishedWorkflow> activeWorkflows) {
                List<Obnevio.UI.Toolbox2.ToolboxItem> workflowItems = new List<Obnevio.UI.Toolbox2.ToolboxItem>();
                foreach (Obnevio.Workflow.Objects.PublishedWorkflow workflow in activeWorkflows) {
                    workflowItems.Add(new ActiveWorkflowToolboxItem(workflow, this));
                }

                this.IsExpanded = true;
            }

            /// <summary>
            /// Places an error item in the category, which shows the exception when activated, and
            /// expands the category.
            /// </summary>
            public void SetError(Exception error) {
                this.AddItem(new ErrorToolboxItem(this, error));
                this.IsExpanded = true;
            }
        }
        #endregion

        #region UserSearchesCategory

        /// <summary>
        /// Holds New Search plus saved searches and is its own sort comparer: New Search first,
        /// then searches listed in the persisted order by their position, then the rest by name.
        /// </summary>
        private class UserSearchesCategory : Obnevio.UI.Toolbox2.ToolboxCategory, IComparer<Obnevio.UI.Toolbox2.IToolboxItem> {
            /// <summary>
            /// Filter IDs in saved display order as read by LoadSortOrder; null until an order has
            /// been read, in which case sorting is by name alone.
            /// </summary>
            List<Guid> sortOrder;
            public UserSearchesCategory(Obnevio.UI.Toolbox2.Toolbox toolbox)
                : base(toolbox, TrackingResources.UserSearches, string.Empty, false) {
            }

            /// <summary>
            /// Expects an empty category. New Search is added first, each filter item appends
            /// itself, and the category is sorted only when it holds more than the New Search
            /// entry.
            /// </summary>
            public void SetUserSearches(IEnumerable<Obnevio.Workflow.Objects.SearchFilter> searches) {
                this.AddItem(new NewSearchToolboxItem(this));

                foreach (Obnevio.Workflow.Objects.SearchFilter searchFilter in searches) {
                    UserSearchWorkflowToolboxItem newItem = new UserSearchWorkflowToolboxItem(searchFilter, this);
                }

                if (this.ItemCount > 1) {
                    this.Sort(this);
                }
                this.IsExpanded = true;
            }

            public void SetError(Exception error) {
                this.AddItem(new ErrorToolboxItem(this, error));
                this.IsExpanded = true;
            }

            /// <summary>
            /// Reads a UserSearches element holding UserSearch children that each carry an ID
            /// attribute. An empty element is consumed and keeps any order read earlier; a missing
            /// element reads nothing. An entry whose ID cannot be read is skipped but still
            /// consumed by reader.Read, so the remaining entries are still read. Example: IDs A, C,
            /// B give sortOrder [A, C, B].
            /// </summary>
            public void LoadSortOrder(System.Xml.XmlReader reader) {
                if (reader.IsStartElement("UserSearches")) {
                    if (reader.IsEmptyElement) {
                        reader.Read();
                    } else {
                        this.sortOrder = new List<Guid>();
                        reader.ReadStartElement("UserSearches");
                        while (reader.IsStartElement("UserSearch")) {
                            try {
                                Guid id = Obnevio.Serialization.XmlUtility.GetAttributeAsGuid(reader, "ID");
                                this.sortOrder.Add(id);
                            } catch { }
                            reader.Read();
                        }
                        reader.ReadEndElement();
                    }
                }
            }

            /// <summary>
            /// Writes the IDs of saved-search items in their current internal order, skipping New
            /// Search and error items, in the shape LoadSortOrder reads.
            /// </summary>
            public void SaveSortOrder(System.Xml.XmlWriter writer) {
                writer.WriteStartElement("UserSearches");
                foreach (Obnevio.UI.Toolbox2.IToolboxItem item in this.ItemsInternal) {
                    if (item is UserSearchWorkflowToolboxItem) {
                        writer.WriteStartElement("UserSearch");
                        Obnevio.Serialization.XmlUtility.WriteAttributeString(writer, "ID", ((UserSearchWorkflowToolboxItem)item).Filter.FilterId);
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }

            /// <summary>
            /// Example: with sortOrder [B, A], searches A and B plus an unlisted C sort as New
            /// Search, B, A, C. Listed searches compare by list position, and equal positions, as
            /// for two unlisted searches, fall back to a culture-sensitive name comparison.
            /// </summary>
            int IComparer<Obnevio.UI.Toolbox2.IToolboxItem>.Compare(Obnevio.UI.Toolbox2.IToolboxItem x, Obnevio.UI.Toolbox2.IToolboxItem y) {
                if (x == y)
                    return 0;

                // New Search sorts first whichever side of the comparison it is on.
                if (x is NewSearchToolboxItem)
                    return -1;

                if (y is NewSearchToolboxItem)
                    return 1;

                if (this.sortOrder != null && x is UserSearchWorkflowToolboxItem && y is UserSearchWorkflowToolboxItem) {
                    int xIndex = this.sortOrder.IndexOf(((UserSearchWorkflowToolboxItem)x).Filter.FilterId);
                    // An unlisted ID gets int.MaxValue, so it sorts after every listed search.
                    if (xIndex == -1) xIndex = int.MaxValue;

                    int yIndex = this.sortOrder.IndexOf(((UserSearchWorkflowToolboxItem)y).Filter.FilterId);
                    if (yIndex == -1) yIndex = int.MaxValue;

                    if (xIndex == yIndex)
                        return x.Name.CompareTo(y.Name);

                    return xIndex.CompareTo(yIndex);
                } else {
                    // Names alone decide when no order has been read or either item is not a saved
                    // search, such as an error item.
                    return x.Name.CompareTo(y.Name);
                }
            }
        }

        /// <summary>
        /// Entry that opens a blank search. Each instance gets a fresh GUID key and the NewSearch
        /// image, and HandleItemActivated recognises it by type.
        /// </summary>
        private class NewSearchToolboxItem : Obnevio.UI.Toolbox2.ToolboxItem {
            public NewSearchToolboxItem(Obnevio.UI.Toolbox2.ToolboxCategory category)
                : base(category.Toolbox, Resources.NewSearchText, Guid.NewGuid().ToString(), Resources.NewSearchDescription, category.Name, "NewSearch") {
            }
        }

        /// <summary>
        /// Item that carries the exception from a failed listing. Its constructor adds it to the
        /// given category, and activating it shows Error through DUIManager.
        /// </summary>
        private class ErrorToolboxItem : Obnevio.UI.Toolbox2.ToolboxItem {
            public ErrorToolboxItem(Obnevio.UI.Toolbox2.ToolboxCategory category, System.Exception error)
                : base(category.Toolbox, TrackingResources.ViewErrorMessage, Guid.NewGuid().ToString(), TrackingResources.ViewErrorMessage_Desc, category.Name, "WarningItem") {
                this.Error = error;
                category.AddItem(this);
            }

            public System.Exception Error { get; set; }
        }

        #endregion

        #region RecentActivitySearchItem

        /// <summary>
        /// Quick search for activity within the last Value units, 15 minutes by default. Changing
        /// Value or Unit reformats the name and description, and CreateSearchOptions computes the
        /// window from the current UTC time each time it runs.
        /// </summary>
        private class RecentActivitySearchItem : SearchToolboxItem, Obnevio.Workflow.ComponentModel.IRecentActivitySearchItem {
            private int value = 15;
            private Obnevio.Workflow.ComponentModel.Search.SearchTimeUnit unit = Obnevio.Workflow.ComponentModel.Search.SearchTimeUnit.Minutes;

            public RecentActivitySearchItem(Obnevio.UI.Toolbox2.ToolboxCategory category)
                : base(category, TrackingResources.RecentActivitySearch, TrackingResources.RecentActivitySearch_Desc, "Today15Activity", false) {
                // The base constructor receives the raw format strings; UpdateName replaces them
                // with formatted text straight away.
                this.UpdateName();
            }

            public int Value {
                get { return this.value; }
                set {
                    if (this.value != value) {
                        this.value = value;
                        this.UpdateName();
                    }
                }
            }

            public override bool IsCommonSearch {
                get { return true; }
            }

            public Obnevio.Workflow.ComponentModel.Search.SearchTimeUnit Unit {
                get { return this.unit; }
                set {
                    if (this.unit != value) {
                        this.unit = value;
                        this.UpdateName();
                    }
                }
            }

            /// <summary>
            /// Returns fresh options with a minimum status time. Days and Hours subtract from
            /// UtcNow; any other unit, Minutes included, is treated as minutes. Example: Value 15
            /// and Minutes at 10:30 UTC give a MinStatusTime of 10:15 UTC.
            /// </summary>
            public override Obnevio.Workflow.Objects.SearchFilterOptions CreateSearchOptions() {
                Obnevio.Workflow.Objects.SearchFilterOptions searchOptions = new Obnevio.Workflow.Objects.SearchFilterOptions();
                searchOptions.StatusTimeStyle = Obnevio.Workflow.Objects.SearchFilterOptions.DateTimeStyle.Any;
                if (this.Unit == Obnevio.Workflow.ComponentModel.Search.SearchTimeUnit.Days) {
                    searchOptions.MinStatusTime = DateTime.UtcNow.AddDays(-this.Value);
                } else if (this.Unit == Obnevio.Workflow.ComponentModel.Search.SearchTimeUnit.Hours) {
                    searchOptions.MinStatusTime = DateTime.UtcNow.AddHours(-this.Value);
                } else {
                    searchOptions.MinStatusTime = DateTime.UtcNow.AddMinutes(-this.Value);
                }
                return searchOptions;
            }

            /// <summary>
            /// Formats both resource strings with the value as the first argument and the unit's
            /// display name, lower-cased with the current culture, as the second.
            /// </summary>
            private void UpdateName() {
                string enumName = Obnevio.AttributeHelper.GetEnumDisplayName(this.Unit);
                this.Name = string.Format(TrackingResources.RecentActivitySearch, this.Value, enumName.ToLower());
                this.Description = string.Format(TrackingResources.RecentActivitySearch_Desc, this.Value, enumName.ToLower());
            }
        }
        #endregion

        #region TodaysActivitySearchItem

        /// <summary>
        /// Quick search for entries whose status time is on or after local midnight today,
        /// optionally limited to one workflow status.
        /// </summary>
        private class TodaysActivitySearchItem : SearchToolboxItem {
            private Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus? status;


            public TodaysActivitySearchItem(Obnevio.UI.Toolbox2.ToolboxCategory category, string name, string description, Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus? status)
                : base(category, name, description, "RecentItem", false) {
                this.status = status;
            }

            public TodaysActivitySearchItem(Obnevio.UI.Toolbox2.ToolboxCategory category, string name, string description, Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus? status, string imageKey)
                : base(category, name, description, imageKey, false) {
                this.status = status;
            }

            public override bool IsCommonSearch {
                get { return true; }
            }

            /// <summary>
            /// Example: a Terminated item yields Statuses [Terminated], ArchivalStatus
            /// ReturnArchived and a MinStatusTime of today's local midnight in UTC. A null status
            /// leaves Statuses null, so the null check in HandleItemActivated replaces the archive
            /// set with the global setting.
            /// </summary>
            public override Obnevio.Workflow.Objects.SearchFilterOptions CreateSearchOptions() {

                Obnevio.Workflow.Objects.SearchFilterOptions searchOptions = new Obnevio.Workflow.Objects.SearchFilterOptions();

                // Completed and Terminated search archived entries; the other listed statuses
                // search running ones; any status not listed leaves ArchivalStatus as the new
                // options set it.
                if (this.status != null) {
                    switch (this.status.Value) {
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Completed:
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Terminated:
                            //these two statuses are archived
                            searchOptions.ArchivalStatus = Obnevio.Workflow.Objects.SearchFilterOptions.ArchiveStatus.ReturnArchived;
                            break;
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Running:
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Waiting:
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Suspended:
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Paused:
                        case Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus.Unknown:
                            searchOptions.ArchivalStatus = Obnevio.Workflow.Objects.SearchFilterOptions.ArchiveStatus.ReturnRunning;
                            break;
                    }
                }
                searchOptions.Statuses = this.status != null ? new Obnevio.Workflow.Objects.SearchFilterOptions.WorkflowStatus[] { this.status.Value } : null;
                searchOptions.StatusTimeStyle = Obnevio.Workflow.Objects.SearchFilterOptions.DateTimeStyle.Any;
                // DateTime.Now.Date is local midnight, and converting it to UTC keeps today in the
                // user's time zone. Example: at UTC+2, local midnight becomes 22:00 UTC of the
                // previous day.
                searchOptions.MinStatusTime = DateTime.Now.Date.ToUniversalTime();
                return searchOptions;
            }
        }
        #endregion

        #region UserSearchWorkflowToolboxItem

        /// <summary>
        /// Item for a stored search filter. Its name and description mirror the filter, renaming
        /// writes back to the stored filter, deleting removes it, and paste is allowed only when
        /// the clipboard holds another saved search.
        /// </summary>
        private class UserSearchWorkflowToolboxItem : SearchToolboxItem {
            private Obnevio.Workflow.Objects.SearchFilter filter;

            /// <summary>
            /// Used by CreateItem for paste: it passes the user-search category name to the base
            /// constructor and does not call AddItem on any category itself.
            /// </summary>
            public UserSearchWorkflowToolboxItem(Obnevio.Workflow.Objects.SearchFilter filter, Obnevio.UI.Toolbox2.Toolbox toolbox)
                : base(toolbox, filter.Name, Obnevio.Workflow.Objects.StringConvert.GetString(filter.Options, "  • {0}"), TrackingResources.UserSearches, "SearchItem") {
                this.filter = filter;
            }

            /// <summary>
            /// Used when listing and adding searches: the item appends itself to the given category
            /// without alphabetical placement.
            /// </summary>
            public UserSearchWorkflowToolboxItem(Obnevio.Workflow.Objects.SearchFilter filter, Obnevio.UI.Toolbox2.ToolboxCategory category)
                : base(category, filter.Name, Obnevio.Workflow.Objects.StringConvert.GetString(filter.Options, "  • {0}"), "SearchItem", false) {
                this.filter = filter;
            }

            public override bool IsCommonSearch {
                get { return false; }
            }

            /// <summary>
            /// Assigning always refreshes the name and description from the filter, even when the
            /// same object is assigned again; RefreshUserSearch relies on this to pick up edits. A
            /// null filter is stored but leaves the text unchanged.
            /// </summary>
            public Obnevio.Workflow.Objects.SearchFilter Filter {
                get { return this.filter; }
                set {
                    if (this.filter != value) {
                        this.filter = value;
                    }

                    if (this.filter != null) {
                        Name = this.filter.Name;
                        Description = Obnevio.Workflow.Objects.StringConvert.GetString(this.filter.Options, "  • {0}");
                    }
                }
            }

            /// <summary>
            /// Returns the filter's own options object, not a copy; HandleItemActivated clones it
            /// before changing the archive set.
            /// </summary>
            public override Obnevio.Workflow.Objects.SearchFilterOptions CreateSearchOptions() {
                return this.filter.Options;
            }

            public override bool CanCopy {
                get { return true; }
            }

            public override bool CanPaste {
                get { return ClipboardHasValidData(); }
            }

            public override bool CanDelete {
                get { return true; }
            }

            public override bool CanRename {
                get { return true; }
            }

            /// <summary>
            /// Index 0 of the category is New Search, so a saved search can move up only from
            /// visible index 2 or higher.
            /// </summary>
            public override bool CanMoveUp {
                get { return base.CanMoveUp && this.VisibleIndex > 1; }
            }

            /// <summary>
            /// Deletes the stored filter first and removes the item only if that succeeds. Any
            /// failure is shown in a short error dialog and not rethrown, so callers cannot tell
            /// that the delete failed.
            /// </summary>
            public override void Delete() {
                try {
                    this.filter.Delete();
                    base.Delete();
                } catch (Exception ex) {
                    Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex, Toolbox);
                }
            }

            /// <summary>
            /// True only when the clipboard ID names an item that still exists in this toolbox and
            /// is a saved search.
            /// </summary>
            protected override bool ClipboardHasValidData() {
                if (!string.IsNullOrEmpty(ToolboxInternal.ClipboardItemID)) {
                    Obnevio.UI.Toolbox2.IToolboxItem clipboardItem = this.Toolbox.FindItem(ToolboxInternal.ClipboardItemID);
                    return clipboardItem != null && clipboardItem is UserSearchWorkflowToolboxItem;
                }
                return false;
            }

            /// <summary>
            /// Saves the new name to the stored filter before the base class reacts, then tells the
            /// search control about the rename with the filter id. If saving throws, the base
            /// handler and the notification are skipped and an error dialog is shown; this method
            /// does not restore the item's Name.
            /// </summary>
            protected override void OnNameChanged(string oldName, string newName) {
                try {
                    this.filter.Name = newName;
                    this.filter.Update();

                    base.OnNameChanged(oldName, newName);

                    DUIManager.Instance.SearchControl.NotifySearchRenamed(oldName, newName, this.filter.FilterId);
                } catch (Exception ex) {
                    Obnevio.Workflow.ShortErrorDialog.ShowDialog(ex, Toolbox);
                }
            }
        }
        #endregion

        #region ActiveWorkflowToolboxItem
        /// <summary>
        /// Published-workflow entry inserted alphabetically, because alphaSort is true, with an
        /// image chosen by workflow type; activating it searches by workflow name.
        /// </summary>
        private class ActiveWorkflowToolboxItem : SearchToolboxItem {
            private int workflowId;

            public ActiveWorkflowToolboxItem(Obnevio.Workflow.Objects.PublishedWorkflow workflow, Obnevio.UI.Toolbox2.ToolboxCategory category)
                : base(category, workflow.Name, workflow.Description, workflow.WorkflowType == Obnevio.Workflow.Objects.PublishedWorkflowType.BusinessProcess ? "BusinessProcessItem" : "WorkflowItem", true) {
                this.workflowId = workflow.Id;
            }

            public int WorkflowId {
                get { return this.workflowId; }
            }

            public override bool IsCommonSearch {
                get { return true; }
            }

            /// <summary>
            /// Searches by the item's current name, which UpdatePublishedWorkflow keeps in step
            /// with the workflow; only WorkflowName is set here.
            /// </summary>
            public override Obnevio.Workflow.Objects.SearchFilterOptions CreateSearchOptions() {
                return new Obnevio.Workflow.Objects.SearchFilterOptions() { WorkflowName = base.Name };
            }
        }
        #endregion

        #region SearchToolboxItem
        /// <summary>
        /// Base for searchable items, able to draw a progress bar inside the item and to host a
        /// Cancel button while IsRunningSearch is true. The button and the progress percentage are
        /// static and shared by every item; the toolbox ends one item's display before starting
        /// another's.
        /// </summary>
        private abstract class SearchToolboxItem : Obnevio.UI.Toolbox2.ToolboxItem {
            static Button cancelButton;

            bool isRunningSearch;
            /// <summary>
            /// Set by the Cancel button; OnSearchProgressChanged then returns false, which
            /// HandleSearchRunning turns into e.Cancel.
            /// </summary>
            bool cancelSearch;
            /// <summary>
            /// Simulated progress in percent rather than measured progress: it starts at 10, is
            /// stepped up on each Running event and is set to 100 when the search ends.
            /// </summary>
            static int searchPercentComplete;
            public abstract bool IsCommonSearch { get; }
            public abstract Obnevio.Workflow.Objects.SearchFilterOptions CreateSearchOptions();

            public SearchToolboxItem(Obnevio.UI.Toolbox2.Toolbox toolbox, string name, string description, string category, string imageKey)
                : base(toolbox, name, Guid.NewGuid().ToString(), description, category, imageKey) {
            }

            /// <summary>
            /// With alphaSort the item is inserted before the first existing item whose name
            /// compares greater under culture-sensitive string.Compare; otherwise it is appended.
            /// Example: inserting Beta into [Alpha, Gamma] puts it at index 1.
            /// </summary>
            public SearchToolboxItem(Obnevio.UI.Toolbox2.ToolboxCategory category, string name, string description, string imageKey, bool alphaSort)
                : base(category.Toolbox, name, Guid.NewGuid().ToString(), description, category.Name, imageKey) {
                if (alphaSort) {
                    bool isPlaced = false;
                    for (int i = 0; i < category.Items.Count; ++i) {
                        Obnevio.UI.Toolbox2.IToolboxItem item = category.Items[i];
                        if (string.Compare(name, item.Name) < 0) {
                            category.AddItem(this, i);
                            isPlaced = true;
                            break;
                        }
                    }

                    if (!isPlaced) {
                        category.AddItem(this);
                    }
                } else {
                    category.AddItem(this);
                }
            }

            /// <summary>
            /// Created on first use and then reused by every item. It measures 65 by 22 pixels, and
            /// that width is also reserved in Padding and subtracted from the progress bar.
            /// </summary>
            protected static Button CancelButton {
                get {
                    if (cancelButton == null) {
                        cancelButton = new Button();
                        cancelButton.Text = Resources.CancelButtonText;
                        cancelButton.Name = "uxCancel";
                        cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                        cancelButton.Size = new Size(65, 22);
                        cancelButton.TabIndex = 2;
                    }

                    return cancelButton;
                }
            }

            /// <summary>
            /// Changing the value shows or removes the shared Cancel button. On start the button is
            /// placed over the item's trailing edge, this item's click handler is attached and the
            /// button joins the toolbox; on stop the handler is detached and the button is removed.
            /// Nothing happens when the value is unchanged or the item has no toolbox.
            /// </summary>
            protected bool IsRunningSearch {
                get { return isRunningSearch; }
                set {
                    if (isRunningSearch != value) {
                        isRunningSearch = value;

                        if (this.ToolboxInternal != null) {
                            if (isRunningSearch) {
                                CancelButton.Visible = true;
                                UpdateCancelButtonLocation();

                                // The handler is attached only on start and detached only on stop,
                                // so the shared button's Click reaches only the item whose search
                                // is running.
                                CancelButton.Click += this.CancelButton_Click;
                                this.ToolboxInternal.Controls.Add(CancelButton);

                                //If the user has tabbed onto the category, shift focus to the button.
                                // Otherwise keep the focus out of the Toolbox.
                                if (this.ToolboxInternal.ContainsFocus) {
                                    CancelButton.Focus();
                                }
                            } else {
                                CancelButton.Click -= this.CancelButton_Click;
                                this.ToolboxInternal.Controls.Remove(CancelButton);

                                //If the user has tabbed onto the button, shift focus to the category.
                                // Otherwise keep the focus out of the Toolbox.
                                if (CancelButton.ContainsFocus) {
                                    this.ToolboxInternal.Focus();
                                }
                            }
                            // Repaints the item so the progress bar appears or disappears.
                            this.ToolboxInternal.Invalidate(this.Bounds);
                        }
                    }
                }
            }

            /// <summary>
            /// While a search runs, the Cancel button's width is added on the trailing side, the
            /// right in left-to-right layout and the left in right-to-left layout, so the button
            /// gets its own space within the item.
            /// </summary>
            protected override System.Windows.Forms.Padding Padding {
                get {
                    if (this.IsRunningSearch) {
                        System.Windows.Forms.Padding padding = base.Padding;

                        //add the width of the cancel button to the margin
                        if (this.ToolboxInternal.RightToLeft == System.Windows.Forms.RightToLeft.No) {
                            padding.Right += CancelButton.Width;
                        } else {
                            padding.Left += CancelButton.Width;
                        }
                        return padding;
                    } else
                        return base.Padding;
                }
            }

            /// <summary>
            /// Resets the shared percentage to 10 and clears any earlier cancel request before
            /// showing the button.
            /// </summary>
            public void OnSearchStarted() {
                searchPercentComplete = 10;
                cancelSearch = false;
                this.IsRunningSearch = true;
            }
            /// <summary>
            /// Advances the simulated bar in steps that shrink as it fills: 5 points per event at
            /// or below 20%, then 4, 3, 2, 1, and none from 98%, which it never passes until
            /// OnSearchEnded. Example: from 10, events give 15, 20, 25, then 29. Each point
            /// invalidates the item and runs Update. Returns false once Cancel was clicked.
            /// </summary>
            public bool OnSearchProgressChanged() {
                if (!cancelSearch) {
                    int colorCount;
                    if (searchPercentComplete <= 20) {
                        colorCount = 5;
                    } else if (searchPercentComplete <= 35) {
                        colorCount = 4;
                    } else if (searchPercentComplete <= 50) {
                        colorCount = 3;
                    } else if (searchPercentComplete <= 65) {
                        colorCount = 2;
                    } else if (searchPercentComplete < 98) {
                        colorCount = 1;
                    } else {
                        colorCount = 0;
                    }

                    Obnevio.UI.Toolbox2.Toolbox toolbox = this.ToolboxInternal;
                    if (toolbox != null) {
                        for (int i = 0; i < colorCount; i++) {
                            ++searchPercentComplete;
                            toolbox.Invalidate(this.Bounds);
                            try {
                                // Invoke runs Update on the toolbox's UI thread even when the
                                // Running event arrives on another thread; any exception from it
                                // is ignored.
                                toolbox.Invoke(new Action(toolbox.Update));
                            } catch {
                            }
                        }
                    }
                    return true;
                } else {
                    return false;
                }
            }

            /// <summary>
            /// Sets the shared percentage to 100, hides the button and clears the cancel request.
            /// </summary>
            public void OnSearchEnded() {
                searchPercentComplete = 100;
                this.IsRunningSearch = false;
                this.cancelSearch = false;
            }

            /// <summary>
            /// Activation is ignored while this item's search runs, so a further click does not
            /// reach the base activation.
            /// </summary>
            public override void Activate() {
                if (!this.IsRunningSearch) {
                    base.Activate();
                }
            }

            /// <summary>
            /// Keeps the Cancel button visible only while the running item's category is expanded;
            /// the category is looked up by name.
            /// </summary>
            protected override void OnCategoryIsExpandedChanged() {
                base.OnCategoryIsExpandedChanged();

                if (this.IsRunningSearch) {
                    Obnevio.UI.Toolbox2.IToolboxCategory category = this.ToolboxInternal[this.Category];
                    if (category != null) {
                        CancelButton.Visible = category.IsExpanded;
                    }
                }
            }

            /// <summary>
            /// After the normal background, draws the progress bar when a search runs and visual
            /// styles support it. The bar begins after the leading padding and the image, is 20
            /// pixels high and vertically centred, and excludes the item indent and the Cancel
            /// button from its width.
            /// </summary>
            protected override void DrawBackground(System.Drawing.Graphics g, Obnevio.UI.Toolbox2.IToolboxDrawingInfo drawingInfo) {
                base.DrawBackground(g, drawingInfo);

                if (IsRunningSearch && System.Windows.Forms.ProgressBarRenderer.IsSupported) {
                    Rectangle bounds = Bounds;
                    System.Drawing.Image image = ImageInternal;

                    //draw the progress bar
                    const int barHeight = 20;
                    int barIndent = (this.ToolboxInternal.RightToLeft == System.Windows.Forms.RightToLeft.No ?
                        Padding.Left : Padding.Right) + (image != null ? image.Width + Settings.ImageTextSpace : 0);
                    int barTop = bounds.Y + (bounds.Height - barHeight) / 2;
                    int barWidth = bounds.Width - barIndent - this.ToolboxInternal.ItemIndent - CancelButton.Width;
                    // The chunks fill the inner width, two pixels less than the bar, by the
                    // percentage. Example: width 300 with leading padding 3, a 16-pixel image, 4
                    // pixels image-text space and item indent 10 gives a bar of 300-23-10-65 = 202
                    // pixels, and 40% fills round(200 x 0.4) = 80 pixels.
                    int progressWidth = (int)Math.Round(((barWidth - 2) * searchPercentComplete) / 100.0);
                    // In right-to-left layout the bar is mirrored, ending barIndent pixels before
                    // the item's right edge.
                    int barLeft = ((this.ToolboxInternal.RightToLeft == System.Windows.Forms.RightToLeft.No) ?
                        bounds.X + barIndent : bounds.Right - barIndent - barWidth);

                    System.Windows.Forms.ProgressBarRenderer.DrawHorizontalBar(g, new Rectangle(barLeft, barTop, barWidth, barHeight));
                    System.Windows.Forms.ProgressBarRenderer.DrawHorizontalChunks(g, new Rectangle(barLeft + 1, barTop + 1, progressWidth, barHeight - 2));
                }
            }

            /// <summary>
            /// Keeps the Cancel button on the item whenever the item's bounds change during a
            /// search.
            /// </summary>
            protected override void OnBoundsChanged(System.Drawing.Rectangle oldBounds, System.Drawing.Rectangle newBounds) {
                base.OnBoundsChanged(oldBounds, newBounds);

                if (IsRunningSearch) {
                    UpdateCancelButtonLocation();
                }
            }

            /// <summary>
            /// Places the button flush with the item's right edge in left-to-right layout, or its
            /// left edge otherwise, one pixel above the item's top. Example: bounds X 0, width 200,
            /// Y 40 give (135, 39) in left-to-right layout.
            /// </summary>
            protected void UpdateCancelButtonLocation() {
                Rectangle bounds = this.Bounds;

                int left = this.ToolboxInternal.RightToLeft == System.Windows.Forms.RightToLeft.No ?
                    bounds.Right - CancelButton.Width : bounds.X;

                CancelButton.Location = new Point(left, bounds.Y - 1);
            }

            /// <summary>
            /// Only records the request; the search stops when the next Running event polls
            /// OnSearchProgressChanged.
            /// </summary>
            void CancelButton_Click(object sender, EventArgs e) {
                cancelSearch = true;
            }
        }
        #endregion

        #endregion
    }
}
