/*
 * Shows records-management events in a grid with a checkbox column and reports which ones the user
 * chose. Initialize either reads every event through a connection opened from a ConnectionProfile
 * or takes a ready list. It builds one row per event and keeps the event object in the row's Tag.
 * EventsToInclude pre-checks rows by reference or name and later reads back the checked rows'
 * Tags. The nested grid commits checkbox clicks at once and lets Space set several selected rows
 * together. UpdateEventNameColumnWidth keeps the name column filling the remaining width.
 */
namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Obnevio.Connection;
    using Obnevio.Connection.Lfso.RepositoryAccess91;
    using Obnevio.UI;

    /// <summary>
    /// Dialog to choose events to set date values.
    /// </summary>
    public class ChooseEventsDialog : AbstractDialogForm
    {
        System.ComponentModel.IContainer components;
        DataGridViewExEx uxEvents;
        System.Windows.Forms.Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        /// <summary>
        /// Switches between checkbox mode (true) and single-row selection mode; the getter of
        /// EventsToInclude, the double-click handler and OK-button enabling each branch on it.
        /// </summary>
        private bool allowMultiSelect = true;
        private DataGridViewCheckBoxColumn uxColumnInclude;
        private DataGridViewTextBoxColumn uxColumnName;
        private DataGridViewTextBoxColumn uxColumnDescription;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public ChooseEventsDialog()
        {
            this.InitializeComponent();

            // Set after InitializeComponent because a column has a valid index only once it has
            // been added to the grid.
            this.uxEvents.ColumnIndexForNavigation = this.uxColumnName.Index;
        }

        /// <summary>
        /// Gets or sets the events to include in this dialog.
        /// </summary>
        public RecordsManagementEventDate[] EventsToInclude
        {
            get
            {
                List<RecordsManagementEventDate> results = new List<RecordsManagementEventDate>();
                if (this.allowMultiSelect)
                {
                    // Checkbox mode returns the Tag of each row whose first-column cell holds
                    // true, in row order. This relies on the cell value already being committed,
                    // which DataGridViewExEx does on every checkbox edit.
                    results.AddRange(this.uxEvents.Rows.Cast<DataGridViewRow>().Where(row => (bool)row.Cells[0].Value).Select(row => (RecordsManagementEventDate)row.Tag));
                }
                else
                {
                    // Single-row mode returns at most one event, taken from the first selected
                    // row, and an empty array when nothing is selected.
                    if (this.uxEvents.SelectedRows.Count > 0)
                    {
                        results.Add((RecordsManagementEventDate)this.uxEvents.SelectedRows[0].Tag);
                    }
                }

                return results.ToArray();
            }
            set
            {
                // A null value leaves the grid untouched. Matching rows are only checked, never
                // unchecked, so rows checked earlier stay checked. Layout and column autosizing
                // are suspended around the loop and restored afterwards.
                if (value != null)
                {
                    this.uxEvents.SuspendLayout();
                    DataGridViewAutoSizeColumnMode[] autoSizeModes;
                    ControlExtensions.SuspendColumnAutoSizing(this.uxEvents, out autoSizeModes);
                    foreach (DataGridViewRow row in this.uxEvents.Rows)
                    {
                        foreach (var item in value)
                        {
                            // An item matches by reference or by Name, so a different object with
                            // the same Name as a row's event still checks that row; the inner loop
                            // stops at the first match.
                            if (item == row.Tag || item.Name == ((RecordsManagementEventDate)row.Tag).Name)
                            {
                                row.Cells[0].Value = true;
                                break;
                            }
                        }
                    }
                    ControlExtensions.ResumeColumnAutoSizing(this.uxEvents, autoSizeModes);
                    this.uxEvents.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Initializes this dialog from connection profile.
        /// </summary>
        public void Initialize(ConnectionProfile profile, out ReadOnlyCollection<RecordsManagementEventDate> events)
        {
            // When profile is null, events stays null and the grid is left unchanged.
            events = null;

            if (profile != null)
            {
                List<RecordsManagementEventDate> newEvents = new List<RecordsManagementEventDate>();

                var connectionInfo = profile.ToConnectionInfo();
                // The using block closes the connection before the grid is filled, so rows hold
                // only the copied Id, Name and Description.
                using (var connection = Obnevio.Connection.Lfso.LFConnection.OpenConnection(connectionInfo, connectionInfo.Version))
                {
                    var database = connection.Repository;
                    var allEvents = database.GetAllRecordEvents();
                    foreach (var receivedEvent in allEvents)
                    {
                        // Each listed event is fetched again by Id for its full data, one
                        // repository call per event; with 20 events that makes 21 calls in all.
                        var fullEvent = database.GetRecordEvent(receivedEvent.Id);
                        RecordsManagementEventDate item = new RecordsManagementEventDate()
                        {
                            Id = fullEvent.Id,
                            Name = fullEvent.Name,
                            Description = fullEvent.Description
                        };

                        newEvents.Add(item);
                    }
                }

                // The caller receives the same list the grid is built from, wrapped read-only.
                events = newEvents.AsReadOnly();
                this.Initialize(events);
            }
        }

        /// <summary>
        /// Initializes this dialog from event list.
        /// </summary>
        public void Initialize(IEnumerable<RecordsManagementEventDate> events)
        {
            // Existing rows are discarded, so calling Initialize again replaces the list and drops
            // any earlier checks.
            this.uxEvents.Rows.Clear();

            foreach (var item in events)
            {
                DataGridViewRow row = new DataGridViewRow();
                // Values fill cells from left to right: the checkbox cell gets false, then the
                // name and the description, matching the column order set in InitializeComponent.
                row.CreateCells(this.uxEvents, false, item.Name, item.Description);
                // EventsToInclude reads the event back from Tag, so every row must keep its item
                // here.
                row.Tag = item;

                this.uxEvents.Rows.Add(row);
            }

            this.UpdateEventNameColumnWidth();
        }

        private void UxEventsCellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (this.allowMultiSelect)
            {
                DataGridViewCell cell;
                // The Include column is left out because clicks there already toggle its checkbox.
                // Header clicks (row index -1) and buttons other than the left one are ignored.
                if (e.ColumnIndex != this.uxColumnInclude.Index && e.RowIndex >= 0 && e.Button == MouseButtons.Left)
                {
                    cell = this.uxEvents[0, e.RowIndex];
                    cell.Value = !(bool)cell.Value;
                }
            }
            else
            {
                // In single-row mode a double-click accepts the dialog at once, and
                // EventsToInclude then returns the selected row's event.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void FieldsResize(object sender, EventArgs e)
        {
            this.UpdateEventNameColumnWidth();
        }

        private void FieldsColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // The name column is skipped because UpdateEventNameColumnWidth resizes it, and
            // reacting to that change would call it again.
            if (e.Column != this.uxColumnName)
            {
                this.UpdateEventNameColumnWidth();
            }
        }

        private void UxEventsSelectionChanged(object sender, EventArgs e)
        {
            this.CheckIfItemIsSelected();
        }

        private void CheckIfItemIsSelected()
        {
            if (!this.allowMultiSelect)
            {
                // OK is tied to selection only in single-row mode; in checkbox mode it keeps its
                // designer state even when nothing is checked.
                this.uxOK.Enabled = this.uxEvents.SelectedRows.Count > 0;
            }
        }

        private void UpdateEventNameColumnWidth()
        {
            //Stretch the name column to fill the width left by the other visible columns.
            if (this.uxColumnName.Index >= 0)
            {
                int scrollBarWidth = 0;
                // The grid's vertical scroll bar is looked for at Controls[1], and its width
                // counts only while it is visible.
                if (this.uxEvents.Controls.Count > 1 && this.uxEvents.Controls[1] is VScrollBar)
                {
                    scrollBarWidth = this.uxEvents.Controls[1].Visible ? this.uxEvents.Controls[1].Width : 0;
                }

                int width = this.uxEvents.Width - scrollBarWidth - 2;
                // Example: a 500-pixel grid with a visible 17-pixel scroll bar, a 30-pixel Include
                // column and a 200-pixel Description column leaves 500 - 17 - 2 - 30 - 200 = 251
                // pixels for the name column.
                width = this.uxEvents.Columns.Cast<DataGridViewColumn>().Where(column => column != this.uxColumnName && column.Visible).Aggregate(width, (current, column) => current - column.Width);
                // The minimum width forces the column to at least the free space, and never below
                // 100. AllCells sizing can then widen it further for long names. Afterwards the
                // minimum drops to 5 so the user can still narrow the column.
                this.uxColumnName.MinimumWidth = Math.Max(width, 100);
                this.uxEvents.AutoResizeColumn(this.uxColumnName.Index, DataGridViewAutoSizeColumnMode.AllCells);
                this.uxColumnName.MinimumWidth = 5;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Columns are added as Include, Name, Description, so the checkbox column has index 0,
        /// which EventsToInclude, the double-click handler and the Space handling read through
        /// Cells[0]. uxOK and uxCancel carry DialogResult values, so either one closes the dialog
        /// without a Click handler.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "System.Windows.Forms.Button.add_Click(System.EventHandler)",
            Justification = "Won't fix due to legacy Workflow Designer activity code.")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseEventsDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxEvents = new Obnevio.Workflow.Activities.RecordsManagement.UI.ChooseEventsDialog.DataGridViewExEx();
            this.uxColumnInclude = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.uxColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.uxEvents)).BeginInit();
            this.SuspendLayout();
            // 
            // uxEvents
            // 
            this.uxEvents.AllowUserToAddRows = false;
            this.uxEvents.AllowUserToDeleteRows = false;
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
            this.uxColumnInclude,
            this.uxColumnName,
            this.uxColumnDescription});
            this.uxEvents.CustomSecondarySortColumn = null;
            this.uxEvents.CustomSecondarySortDescending = true;
            this.uxEvents.CustomSortColumn = null;
            this.uxEvents.CustomSortDescending = true;
            this.uxEvents.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxEvents.Name = "uxEvents";
            this.uxEvents.RowHeadersVisible = false;
            this.uxEvents.RowTemplate.Height = 17;
            this.uxEvents.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxEvents.StandardTab = true;
            this.uxEvents.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.UxEventsCellMouseDoubleClick);
            this.uxEvents.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.FieldsColumnWidthChanged);
            this.uxEvents.SelectionChanged += new System.EventHandler(this.UxEventsSelectionChanged);
            this.uxEvents.Resize += new System.EventHandler(this.FieldsResize);
            // 
            // uxColumnInclude
            // 
            this.uxColumnInclude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            resources.ApplyResources(this.uxColumnInclude, "uxColumnInclude");
            this.uxColumnInclude.Name = "uxColumnInclude";
            this.uxColumnInclude.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxColumnName
            // 
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            // 
            // uxColumnDescription
            // 
            this.uxColumnDescription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxColumnDescription, "uxColumnDescription");
            this.uxColumnDescription.Name = "uxColumnDescription";
            this.uxColumnDescription.ReadOnly = true;
            this.uxColumnDescription.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = false;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // ChooseEventsDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxEvents);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/Set-Records-Management-Properties";
            this.Name = "ChooseEventsDialog";
            ((System.ComponentModel.ISupportInitialize)(this.uxEvents)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Data grid view extended to handle editing mode.
        /// </summary>
        private class DataGridViewExEx : DataGridViewEx
        {
            /// <summary>
            /// Initializes a new instance of this class.
            /// </summary>
            public DataGridViewExEx()
            {
                this.HandlesEditMode = true;
            }

            /// <summary>
            /// Overrides <see cref="Control.ProcessDialogKey"/> to handle keyboard shortcuts.
            /// </summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                // Space sets the checkbox of every visible selected row to the opposite of the
                // current row's checkbox, so a mixed selection becomes uniform. For example, if
                // the current row is unchecked and another selected row is checked, both end up
                // checked. Returning true consumes the key.
                if (keyData == Keys.Space)
                {
                    // Space selects events.
                    DataGridViewCell currentCell = this.CurrentCell;
                    if (currentCell != null && currentCell.ColumnIndex >= 0 && currentCell.RowIndex >= 0)
                    {
                        // Space falls through to the base handling only when the current cell is
                        // in column 3 with a non-empty string value and exactly one row is
                        // selected, or when there is no valid current cell.
                        if (currentCell.ColumnIndex != 3 || (string.IsNullOrEmpty((string)this.CurrentCell.Value) || this.SelectedRows.Count != 1))
                        {
                            DataGridViewCell cell = this.Rows[currentCell.RowIndex].Cells[0];
                            if (cell != null)
                            {
                                foreach (DataGridViewRow selectedRow in this.SelectedRows.Cast<DataGridViewRow>().Where(row => row.Visible))
                                {
                                    selectedRow.Cells[0].Value = !(bool)cell.Value;
                                }

                                return true;
                            }
                        }
                    }
                }

                return base.ProcessDialogKey(keyData);
            }

            protected override void OnRowSelectionChanged(DataGridViewRow row, bool isSelected)
            {
                base.OnRowSelectionChanged(row, isSelected);
            }

            protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
            {
                base.OnCurrentCellDirtyStateChanged(e);
                // A checkbox click is committed immediately, so the cell's Value, and with it
                // EventsToInclude, reflects the click before the cell loses focus.
                if (this.CurrentCell is DataGridViewCheckBoxCell)
                {
                    this.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }
    }
}
