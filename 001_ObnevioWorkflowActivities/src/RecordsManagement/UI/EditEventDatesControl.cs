/*
 * A WinForms control that edits the records-management event dates of a workflow activity. A grid
 * lists the chosen events, and each row's Tag holds a RecordsManagementEventDate. A side editor
 * shows and commits the date of the one selected row. Events picked in the chooser dialog pass
 * through LoadEvents, which reads names and descriptions from the repository, and then through
 * SetEventDates, which rebuilds the rows and carries dates over by Id. Repository errors are
 * written to an error text box, and token dialog and validation requests from the editor are
 * passed on through this control's own events.
 */
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.UI;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    /// <summary>
    /// Composes a grid of events with a date editor for the selected row, inside a split container
    /// built by InitializeComponent.
    /// </summary>
    public class EditEventDatesControl : RtlUserControl
    {
        /// <summary>
        /// Backing field for ReadOnly; it changes only through that setter.
        /// </summary>
        private bool readOnly = false;
        /// <summary>
        /// Filled through the out parameter the first time the Choose Events dialog opens, then
        /// handed to the dialog on later openings, so the event list is read from the connection
        /// profile once per control instance.
        /// </summary>
        private ReadOnlyCollection<RecordsManagementEventDate> eventsCache;

        private IContainer components;
        private SplitContainer uxSplitContainer;
        private EditEventDateControl uxEventDateValue;
        private LfTextBox uxErrorMessage;
        private DataGridViewEx uxEvents;
        private Button uxChooseEvents;
        private Label uxNoEventsLabel;
        private RtlGroupBox uxEventDateValueContainer;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private ToolStripMenuItem uxDelete;
        private ToolStripMenuItem uxRefresh;
        private DataGridViewTextBoxColumn uxColumnEventName;
        private DataGridViewTextBoxColumn uxColumnDescription;
        private ThemedContextMenuStrip uxContextMenu;

        /// <summary>
        /// Handlers are attached after InitializeComponent because the editor and menu items are
        /// created there.
        /// </summary>
        public EditEventDatesControl()
        {
            InitializeComponent();
            this.uxEvents.UseAdvancedKeyNavigation = false;
            this.uxEvents.EnableRowSelectionChangedEvent = true;
            this.uxEvents.ColumnIndexForNavigation = this.uxColumnEventName.Index;
            this.uxEventDateValue.ValueCommitted += new EventHandler<ChangedEventArgs<string>>(this.EventDateValues_ValueCommitted);
            this.uxEventDateValue.ShowTokenDialog += new HandledEventHandler(this.EventValue_ShowTokenDialog);
            this.uxEventDateValue.ValidateToken += new EventHandler<TokenTextBoxBase.ValidateTokenEventArgs>(this.EventDateValue_ValidateToken);
            // ToBitmap makes a separate Bitmap, so the icon can be disposed at the end of the
            // using block while the menu item keeps the image.
            using (Icon deleteIcon = new Icon(Obnevio.Workflow.Resources.Delete, 16, 16))
            {
                this.uxDelete.Image = deleteIcon.ToBitmap();
            }
            using (Icon refreshIcon = new Icon(Obnevio.Workflow.CommonWorkflowIcons.Refresh, 16, 16))
            {
                this.uxRefresh.Image = refreshIcon.ToBitmap();
            }
        }

        /// <summary>
        /// Gets the connection profile of the activity being configured.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                // Returns null when the activity is unset or does not implement IWorkflowProfile;
                // LoadEvents shows the no-profile message in that case.
                var workflowProfile = this.activity as IWorkflowProfile;
                if (workflowProfile != null)
                {
                    return ((IConnectionProfile)workflowProfile).ConnectionProfile;
                }
                return null;
            }
        }

        /// <summary>
        /// The <see cref="IActivityProxyEx"/> being configured.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IActivityProxyEx Activity
        {
            get { return this.activity; }
            set
            {
                // The date editor gets the same activity so its token handling works against the
                // activity being configured.
                this.activity = value;
                this.uxEventDateValue.Activity = this.activity;
            }
        }
        private IActivityProxyEx activity = null;

        /// <summary>
        /// Gets or sets a value indicating whether the control is read-only.
        /// </summary>
        [Browsable(false)]
        public bool ReadOnly
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.readOnly; }
            set
            {
                // Only a real change touches the child controls.
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                    // The Choose Events button and the date editor follow ReadOnly here. Other
                    // paths check ReadOnly themselves.
                    this.uxChooseEvents.Enabled = !this.ReadOnly;
                    this.uxEventDateValue.ReadOnly = this.ReadOnly;
                }
            }
        }

        /// <summary>
        /// Event that is raised when the control wants to display a token input dialog
        /// </summary>
        public event HandledEventHandler ShowTokenDialog;

        /// <summary>
        /// Gets the event date types configured in the activity.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<RecordsManagementEventDate> EventDateValues
        {
            // Builds a new list in grid order from the row Tags. The list is new, but its items
            // are the same objects the rows hold, so changing an item's Date changes the grid's
            // state.
            get
            {
                var result = new List<RecordsManagementEventDate>();
                foreach (DataGridViewRow row in uxEvents.Rows)
                {
                    result.Add((RecordsManagementEventDate)row.Tag);
                }
                return result;
            }
            set
            {
                // Rows are cleared first, so a null or empty value leaves an empty grid.
                this.uxEvents.Rows.Clear();
                if (value != null && value.Count > 0)
                {
                    // The copied list holds the caller's objects, so LoadEvents overwrites their
                    // Name and Description. Because each event then matches itself by Id in
                    // SetEventDates, each keeps its own Date, for example Id 5 with Date "x" stays
                    // "x".
                    var events = new List<RecordsManagementEventDate>();
                    foreach (var eventValue in value)
                    {
                        events.Add(eventValue);
                    }
                    LoadEvents(events.AsReadOnly());
                    SetEventDates(events, value);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="ValidateToken"/> event.
        /// </summary>
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // Raised only when a handler is attached; the sender is this control, not the date
            // editor.
            if (this.ValidateToken != null)
            {
                this.ValidateToken(this, e);
            }
        }
        /// <summary>
        /// Event that is raised when the control wants to validate tokens in its sentence.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Resizes the control and sets the layout for it.
        /// </summary>
        /// <param name="e">The resize event.</param>
        protected override void OnResize(EventArgs e)
        {
            // Centers the Choose Events button in the left panel: a panel 200 wide and a button 80
            // wide give Left = 60. The null check skips this while the button field has not yet
            // been created.
            base.OnResize(e);
            if (this.uxChooseEvents != null)
            {
                this.uxChooseEvents.Left = (this.uxSplitContainer.Panel1.Width - this.uxChooseEvents.Width) / 2;
            }
        }

        /// <summary>
        /// Rebuilds every row from events. Each event's Date is taken from the first item in
        /// oldValues with the same Id, or an empty string if none matches. Each row's Tag is a new
        /// copy, so later edits made in the editor change the copy and not the objects passed in.
        /// </summary>
        private void SetEventDates(List<RecordsManagementEventDate> events, List<RecordsManagementEventDate> oldValues)
        {
            this.uxEvents.Rows.Clear();
            foreach (var eventRequest in events)
            {
                string date = String.Empty;
                foreach (var oldValue in oldValues)
                {
                    if (oldValue.Id == eventRequest.Id)
                    {
                        date = oldValue.Date;
                        break;
                    }
                }
                // The looked-up date is also written back onto the input object before it is
                // copied.
                eventRequest.Date = date;
                var eventItem = new RecordsManagementEventDate
                                    {
                                        Id = eventRequest.Id,
                                        Name = eventRequest.Name,
                                        Description = eventRequest.Description,
                                        Date = eventRequest.Date,
                                    };
                var newRow = new DataGridViewRow();
                newRow.CreateCells(this.uxEvents, eventItem.Name, eventItem.Description);
                newRow.Tag = eventItem;
                this.uxEvents.Rows.Add(newRow);
            }

            // Selecting the first row is what brings its date into the editor through
            // Events_SelectionChanged. With no rows, the placeholder label is shown instead.
            if (this.uxEvents.Rows.Count > 0)
            {
                this.uxEvents.Rows[0].Selected = true;
                this.uxNoEventsLabel.Visible = false;
            }
            else
            {
                this.uxNoEventsLabel.Visible = true;
            }
        }

        /// <summary>
        /// Updates Name and Description of each given event in place from the repository, looked up
        /// by Id. Its result is left on the objects themselves, plus any message in uxErrorMessage.
        /// </summary>
        private void LoadEvents(ReadOnlyCollection<RecordsManagementEventDate> eventItems)
        {
            // The old message is cleared first. That box's visibility is only recomputed in
            // Events_SelectionChanged, so new text appears on the next selection change.
            this.uxErrorMessage.Text = String.Empty;
            foreach (var eventItem in eventItems)
            {
                //Single select is required for this property, so we need to reset the value to null
                if (eventItem.Date == this.uxEventDateValue.Value)
                {
                    this.uxEventDateValue.Value = null;
                }
            }

            // A null profile skips the repository and only sets the no-profile message.
            var connectionProfile = this.ConnectionProfile;
            if (connectionProfile != null)
            {
                try
                {
                    var connectionInfo = connectionProfile.ToConnectionInfo();

                    // One connection serves every lookup in the batch and is disposed at the end
                    // of the using block.
                    using (LFConnection connection = LFConnection.OpenConnection(connectionInfo, connectionInfo.Version))
                    {
                        var repository = connection.Repository;
                        foreach (var eventItem in eventItems)
                        {
                            Obnevio.Connection.Lfso.RepositoryAccess91.LFEventRA eventRA = repository.GetRecordEvent(eventItem.Id);
                            if (eventRA != null)
                            {
                                eventItem.Name = eventRA.Name;
                                eventItem.Description = eventRA.Description;
                            }
                            else
                            {
                                // The message uses the event's existing Name, because the
                                // repository gave nothing to replace it. Each missing event
                                // overwrites the text, so only the last one found stays visible.
                                string invalidEvent = string.Format(
                                    Obnevio.Workflow.ActivityWarnings.RecordsManagement_RecordEventNotFound,
                                        eventItem.Name,
                                        connectionProfile.Server,
                                        connectionProfile.Repository);

                                this.uxErrorMessage.Text = invalidEvent;
                            }
                        }
                    }

                }
                catch (Exception exception)
                {
                    string connectionError = string.Format(
                        Obnevio.Workflow.ActivityWarnings.AssignTemplateActivity_ConnectionProfileError,
                        exception.Message);
                    this.uxErrorMessage.Text = CommonWorkflowSR.Formatting.FormatColonPair(
                        CommonWorkflowStrings.Error, connectionError);
                }
            }
            else
            {
                this.uxErrorMessage.Text = Obnevio.Workflow.ActivityWarnings.AssignTemplateActivity_NoConnectionProfile;
            }
        }

        /// <summary>
        ///  Gets or sets the help topic for the Choose Events dialog.
        /// </summary>
        public string ChooseEventsDialogHelpTopic { get; set; }

        /// <summary>
        /// Opens the event chooser with the current rows preselected. On OK, the picked events are
        /// refreshed and the grid is rebuilt.
        /// </summary>
        private void ChooseEvents_Click(object sender, EventArgs e)
        {
            try
            {
                using (var chooseEventsDialog = new ChooseEventsDialog())
                {
                    // The wait cursor covers dialog initialization, which may read events through
                    // the connection profile, and is reset before the modal dialog shows.
                    Cursor.Current = Cursors.WaitCursor;
                    if (this.eventsCache == null)
                    {
                        // Initialize writes straight into the eventsCache field through the out
                        // parameter.
                        chooseEventsDialog.Initialize(this.ConnectionProfile, out this.eventsCache);
                    }
                    else
                    {
                        chooseEventsDialog.Initialize(this.eventsCache);
                    }
                    chooseEventsDialog.EventsToInclude = this.GetConfiguredEvents();
                    if (this.ChooseEventsDialogHelpTopic != null)
                    {
                        chooseEventsDialog.HelpTopic = this.ChooseEventsDialogHelpTopic;
                    }

                    Cursor.Current = Cursors.Default;
                    if (((Form)chooseEventsDialog).ShowDialogRtl((IWin32Window)this) == DialogResult.OK)
                    {
                        var eventsToLoad = new List<RecordsManagementEventDate>(chooseEventsDialog.EventsToInclude);
                        LoadEvents(eventsToLoad.AsReadOnly());
                        // EventDateValues is evaluated before SetEventDates clears the rows, so
                        // existing dates survive by Id. For example, if the grid has Id 7 with
                        // date "D" and the dialog returns Ids 7 and 9, then 7 keeps "D" and 9 gets
                        // an empty date.
                        this.SetEventDates(eventsToLoad, this.EventDateValues);
                    }
                }
            }
            catch (Exception exception)
            {
                ShortErrorDialog.ShowDialog(exception, this);
            }
        }

        /// <summary>
        /// Same contents as the EventDateValues getter, as an array for the dialog's
        /// EventsToInclude.
        /// </summary>
        private RecordsManagementEventDate[] GetConfiguredEvents()
        {
            var result = new List<RecordsManagementEventDate>();
            foreach (DataGridViewRow row in this.uxEvents.Rows)
            {
                var value = (RecordsManagementEventDate)row.Tag;
                result.Add(value);
            }
            return result.ToArray();
        }

        #region Event Dates DataGridView

        /// <summary>
        /// True while Events_SelectionChanged loads a row's date into the editor, so
        /// ApplyValueChange ignores any commit raised by that load.
        /// </summary>
        private bool doingEventDateChange = false;

        private void Events_SelectionChanged(object sender, EventArgs e)
        {
            this.doingEventDateChange = true;

            // The editor is hidden first and shown again only when exactly one row is selected;
            // the group box stays visible whenever any row is selected.
            this.uxEventDateValue.Visible = false;
            this.uxErrorMessage.Visible = !String.IsNullOrEmpty(this.uxErrorMessage.Text);
            this.uxEventDateValueContainer.Visible = this.uxEvents.SelectedRows.Count > 0;

            // MultiSelect is off in InitializeComponent, so at most one row can be selected here.
            if (this.uxEvents.SelectedRows.Count == 1)
            {
                DataGridViewRow row = this.uxEvents.SelectedRows[0];
                var eventDate = (RecordsManagementEventDate)row.Tag;
                this.uxEventDateValue.Value = eventDate.Date;
                this.uxEventDateValue.Visible = true;
            }
            this.doingEventDateChange = false;
        }

        private void EventDateValues_ValueCommitted(object sender, ChangedEventArgs<string> e)
        {
            // The committed value is read from the editor in ApplyValueChange, not from the event
            // arguments.
            ApplyValueChange();
        }

        private void EventDates_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is the column header, so only data cells of the name column pass,
            // and only when not read-only.
            if (e.ColumnIndex == this.uxColumnEventName.Index && e.RowIndex >= 0 && !this.ReadOnly)
            {
                DataGridViewRow row = this.uxEvents.Rows[e.RowIndex];
                var eventDate = (RecordsManagementEventDate)row.Tag;
            }
        }

        private void EventDates_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Right-clicks on data rows of the name or description columns make that cell current
            // and selected first, so the context menu acts on the clicked row.
            if (!this.ReadOnly && e.Button == MouseButtons.Right && e.RowIndex >= 0)
            {
                if (e.ColumnIndex == this.uxColumnEventName.Index
                    || e.ColumnIndex == this.uxColumnDescription.Index)
                {
                    DataGridViewCell cell = this.uxEvents[e.ColumnIndex, e.RowIndex];
                    this.uxEvents.CurrentCell = cell;
                    cell.Selected = true;
                    // e.X and e.Y are relative to the cell, so the cell's display origin is added.
                    // A cell at (0, 30) clicked at (12, 5) opens the menu at (12, 35) in grid
                    // coordinates.
                    Rectangle rectangle = this.uxEvents.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    this.uxContextMenu.Show(this.uxEvents, rectangle.X + e.X, rectangle.Y + e.Y);
                }
            }
        }

        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Both items need a selected row; ItemClicked relies on this before reading
            // SelectedRows[0].
            this.uxDelete.Enabled = this.uxEvents.SelectedRows.Count > 0;
            this.uxRefresh.Enabled = this.uxEvents.SelectedRows.Count > 0;
        }

        private void ContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == this.uxDelete)
            {
                // SelectedRows is copied into an ArrayList because removing rows changes the live
                // selection collection during the loop.
                foreach (DataGridViewRow row in new System.Collections.ArrayList(this.uxEvents.SelectedRows))
                {
                    this.uxEvents.Rows.Remove(row);
                }
            }
            else if (e.ClickedItem == this.uxRefresh)
            {
                // Refresh re-reads only the first selected row's event. LoadEvents updates that
                // Tag object in place, so its Date is kept.
                var events = new List<RecordsManagementEventDate>();
                DataGridViewRow row = this.uxEvents.SelectedRows[0];
                events.Add((RecordsManagementEventDate)(row.Tag));
                this.LoadEvents(events.AsReadOnly());
                // The index is saved before removal so the rebuilt row goes back to the same
                // position, with cells taken from the refreshed Name and Description.
                int rowIndex = row.Index;
                this.uxEvents.Rows.Remove(row);
                DataGridViewRow newRow = new DataGridViewRow();
                newRow.CreateCells(this.uxEvents, events[0].Name, events[0].Description);
                newRow.Tag = events[0];
                this.uxEvents.Rows.Insert(rowIndex, newRow);
                // Selection is cleared and set on the new row so the editor reloads from it
                // through Events_SelectionChanged.
                this.uxEvents.ClearSelection();
                newRow.Selected = true;
            }
        }

        private void EventValue_ShowTokenDialog(object sender, HandledEventArgs args)
        {
            // Passes on the editor's request with the editor as sender, and only when a handler is
            // attached.
            if (this.ShowTokenDialog != null)
            {
                this.ShowTokenDialog(sender, args);
            }
        }

        private void EventDateValue_ValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            // Passes validation on through OnValidateToken, so this control's subscribers receive
            // it with this control as sender.
            this.OnValidateToken(e);
        }


        private void ApplyValueChange()
        {
            // Commits are ignored while a selection change is loading the editor or while the
            // control is read-only.
            if (!this.doingEventDateChange && !this.ReadOnly)
            {
                if (this.uxEvents.SelectedRows.Count > 0)
                {
                    DataGridViewRow row = this.uxEvents.SelectedRows[0];
                    RecordsManagementEventDate selectedevent = (RecordsManagementEventDate)row.Tag;
                    String errorMessage = String.Empty;
                    // The value goes into the row's own copy made by SetEventDates, which
                    // EventDateValues then returns.
                    selectedevent.Date = this.uxEventDateValue.Value;
                    row.Cells[this.uxColumnDescription.Index].Value = selectedevent.Description;
                }
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Builds the split layout: the events grid, placeholder label and Choose Events button in
        /// the fixed left panel, and the date editor with the error box in the right panel. Text
        /// and layout come from the resource file. The grid is set to single full-row selection,
        /// which the SelectedRows[0] lookups elsewhere depend on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditEventDatesControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxErrorMessage = new Obnevio.UI.LfTextBox();
            this.uxSplitContainer = new System.Windows.Forms.SplitContainer();
            this.uxNoEventsLabel = new System.Windows.Forms.Label();
            this.uxChooseEvents = new System.Windows.Forms.Button();
            this.uxEvents = new Obnevio.UI.DataGridViewEx();
            this.uxColumnEventName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxEventDateValueContainer = new Obnevio.UI.RtlGroupBox();
            this.uxEventDateValue = new EditEventDateControl();
            this.uxContextMenu = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.uxRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).BeginInit();
            this.uxSplitContainer.Panel1.SuspendLayout();
            this.uxSplitContainer.Panel2.SuspendLayout();
            this.uxSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxEvents)).BeginInit();
            this.uxEventDateValueContainer.SuspendLayout();
            this.uxContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxErrorMessage
            // 
            resources.ApplyResources(this.uxErrorMessage, "uxErrorMessage");
            this.uxErrorMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.uxErrorMessage.Name = "uxErrorMessage";
            this.uxErrorMessage.ReadOnly = true;
            this.uxErrorMessage.UseInternalContextMenu = true;
            // 
            // uxSplitContainer
            // 
            resources.ApplyResources(this.uxSplitContainer, "uxSplitContainer");
            this.uxSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.uxSplitContainer.Name = "uxSplitContainer";
            // 
            // uxSplitContainer.Panel1
            // 
            this.uxSplitContainer.Panel1.Controls.Add(this.uxNoEventsLabel);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxChooseEvents);
            this.uxSplitContainer.Panel1.Controls.Add(this.uxEvents);
            // 
            // uxSplitContainer.Panel2
            // 
            this.uxSplitContainer.Panel2.Controls.Add(this.uxEventDateValueContainer);
            // 
            // uxNoEventsLabel
            // 
            resources.ApplyResources(this.uxNoEventsLabel, "uxNoEventsLabel");
            this.uxNoEventsLabel.BackColor = System.Drawing.SystemColors.Window;
            this.uxNoEventsLabel.Name = "uxNoEventsLabel";
            // 
            // uxChooseEvents
            // 
            resources.ApplyResources(this.uxChooseEvents, "uxChooseEvents");
            this.uxChooseEvents.Name = "uxChooseEvents";
            this.uxChooseEvents.UseVisualStyleBackColor = true;
            this.uxChooseEvents.Click += new System.EventHandler(this.ChooseEvents_Click);
            // 
            // uxEvents
            // 
            this.uxEvents.AllowUserToAddRows = false;
            this.uxEvents.AllowUserToDeleteRows = false;
            this.uxEvents.AllowUserToResizeColumns = false;
            this.uxEvents.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxEvents, "uxEvents");
            this.uxEvents.BackgroundColor = System.Drawing.SystemColors.Window;
            this.uxEvents.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxEvents.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxEvents.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uxEvents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxEvents.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxColumnEventName,
            this.uxColumnDescription});
            this.uxEvents.CustomSecondarySortColumn = null;
            this.uxEvents.CustomSecondarySortDescending = true;
            this.uxEvents.CustomSortColumn = null;
            this.uxEvents.CustomSortDescending = true;
            this.uxEvents.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxEvents.MultiSelect = false;
            this.uxEvents.Name = "uxEvents";
            this.uxEvents.RowHeadersVisible = false;
            this.uxEvents.RowTemplate.Height = 15;
            this.uxEvents.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxEvents.StandardTab = true;
            this.uxEvents.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.EventDates_CellContentClick);
            this.uxEvents.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.EventDates_CellMouseUp);
            this.uxEvents.SelectionChanged += new System.EventHandler(this.Events_SelectionChanged);
            // 
            // uxColumnEventName
            // 
            this.uxColumnEventName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnEventName, "uxColumnEventName");
            this.uxColumnEventName.Name = "uxColumnEventName";
            this.uxColumnEventName.ReadOnly = true;
            this.uxColumnEventName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxColumnEventName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColumnDescription
            // 
            this.uxColumnDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxColumnDescription, "uxColumnDescription");
            this.uxColumnDescription.Name = "uxColumnDescription";
            this.uxColumnDescription.ReadOnly = true;
            this.uxColumnDescription.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxColumnDescription.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxEventDateValueContainer
            // 
            this.uxEventDateValueContainer.Controls.Add(this.uxEventDateValue);
            this.uxEventDateValueContainer.Controls.Add(this.uxErrorMessage);
            resources.ApplyResources(this.uxEventDateValueContainer, "uxEventDateValueContainer");
            this.uxEventDateValueContainer.Name = "uxEventDateValueContainer";
            this.uxEventDateValueContainer.RightToLeftLayout = false;
            this.uxEventDateValueContainer.TabStop = false;
            // 
            // uxEventDateValue
            // 
            resources.ApplyResources(this.uxEventDateValue, "uxEventDateValue");
            this.uxEventDateValue.Name = "uxEventDateValue";
            this.uxEventDateValue.ReadOnly = false;
            this.uxEventDateValue.RightToLeftLayout = false;
            // 
            // uxContextMenu
            // 
            this.uxContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxDelete,
            this.uxRefresh});
            this.uxContextMenu.Name = "uxContextMenu";
            resources.ApplyResources(this.uxContextMenu, "uxContextMenu");
            this.uxContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_Opening);
            this.uxContextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ContextMenu_ItemClicked);
            // 
            // uxDelete
            // 
            this.uxDelete.Name = "uxDelete";
            resources.ApplyResources(this.uxDelete, "uxDelete");
            // 
            // uxRefresh
            // 
            this.uxRefresh.Name = "uxRefresh";
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // EditEventDatesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxSplitContainer);
            this.DoubleBuffered = true;
            this.Name = "EditEventDatesControl";
            this.uxSplitContainer.Panel1.ResumeLayout(false);
            this.uxSplitContainer.Panel1.PerformLayout();
            this.uxSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxSplitContainer)).EndInit();
            this.uxSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxEvents)).EndInit();
            this.uxEventDateValueContainer.ResumeLayout(false);
            this.uxEventDateValueContainer.PerformLayout();
            this.uxContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
