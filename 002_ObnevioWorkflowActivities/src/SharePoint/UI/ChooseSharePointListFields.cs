/*
 * Presents a grid of SharePoint list fields from which the user picks fields to include, either by
 * ticking check boxes in multi-select mode or by selecting one row in single-select mode. A caller
 * sets SelectedSharePointList and optionally FieldFilter, fills the rows through one Initialize
 * overload, may preset ticks through FieldsToInclude or CheckFields, shows the dialog, and reads
 * FieldsToInclude afterwards. Each row carries its SharePointListField in Tag and its include flag
 * in cell 0, and the filter, select-all and key handlers all read those. Filters hide rows only
 * after OnShown sets the loaded flag, and a shared reentrancy flag stops the select-all box and
 * the row ticks from rewriting each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Activities.SharePoint;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.SharePoint;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.SharePoint.UI
{
    /// <summary>
    /// Rows mark required fields with a trailing asterisk and give them a read-only include cell,
    /// so such fields stay included unless code clears them.
    /// </summary>
    public class ChooseSharePointListFields : AbstractDialogForm
    {
        /// <summary>
        /// Callback function used to determine which fields should be shown.
        /// </summary>
        public delegate bool FieldFilterCallback(SharePointListField field);

        /// <summary>
        /// Reentrancy guard shared by UpdateSelectAllState and uxSelectAll_CheckedChanged: while
        /// one of them is writing, the other returns at once, so setting uxSelectAll.Checked does
        /// not retick every row and each row write does not recompute the box mid-loop.
        /// </summary>
        private bool updatingSelectAllState = false;
        private bool showRetrievalIndexColumn = false;
        /// <summary>
        /// Stays false until OnShown finishes; until then IsRowFiltered reports every row as
        /// visible, so rows added by Initialize before the dialog appears are not hidden by any
        /// filter.
        /// </summary>
        private bool loaded = false;

        /// <summary>
        /// Optional predicate applied by Initialize(out ...); when null every field is kept.
        /// </summary>
        private FieldFilterCallback filterCallback;
        private SharePointList selectedSharePointList;
        /// <summary>
        /// True by default; when false the include and type columns are hidden and the result is
        /// the single selected row.
        /// </summary>
        private bool allowMultiSelect = true;

        private System.ComponentModel.IContainer components = null;
        private Button uxHelp;
        private Button uxOK;
        private Button uxCancel;
        private CheckBox uxSelectAll;
        private FlowPanelWithLabels uxSearchFieldsFlowPanel;
        private SearchTextBox uxNameFilter;
        private Label uxNameFilterLabel;
        private CheckBox uxOnlyShowIncludedFilter;
        /// <summary>
        /// Columns are added in the order include, name, type, so cell 0 is the include tick and
        /// cell 1 the displayed name; code throughout reads cells by these indexes.
        /// </summary>
        private DataGridViewExEx uxFields;
        private Label uxRequiredLabel;
        private DataGridViewCheckBoxColumn uxColumnInclude;
        private DataGridViewTextBoxColumn uxColumnName;
        private DataGridViewTextBoxColumn uxColumnType;

        /// <summary>
        /// Initializes the ChooseSharePointListFields form.
        /// </summary>
        public ChooseSharePointListFields()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the field selected in the dialog
        /// </summary>
        public SharePointListField[] FieldsToInclude
        {
            get
            {
                // In multi-select mode each row whose include cell is true is returned in grid
                // order, hidden rows included; in single-select mode only the first selected row
                // is returned, or an empty array when nothing is selected.
                var retVal = new List<SharePointListField>();

                if (this.allowMultiSelect)
                {
                    foreach (DataGridViewRow row in uxFields.Rows)
                    {
                        bool include = (bool)row.Cells[0].Value;
                        if (include)
                        {
                            retVal.Add((SharePointListField)row.Tag);
                        }
                    }
                }
                else if (uxFields.SelectedRows.Count > 0)
                {
                    retVal.Add((SharePointListField)uxFields.SelectedRows[0].Tag);
                }
                return retVal.ToArray();
            }
            set
            {
                // Null changes nothing. Otherwise a row is ticked when any given field matches it,
                // and unmatched rows keep their current value, so this setter only adds ticks and
                // never clears them.
                if (value != null)
                {
                    uxFields.SuspendLayout();
                    DataGridViewAutoSizeColumnMode[] outSizeDataGridViewColumnModesArray;
                    // Auto-sizing is suspended so that ticking many rows does not re-measure the
                    // columns on each change; the saved modes are restored after the loop.
                    uxFields.SuspendColumnAutoSizing(out outSizeDataGridViewColumnModesArray);

                    foreach (DataGridViewRow row in uxFields.Rows)
                    {
                        foreach (SharePointListField @field in value)
                        {
                            // A row matches the same object or any field with the same Name, so a
                            // different instance describing the same field also ticks it.
                            if (@field == (SharePointListField)row.Tag || @field.Name == ((SharePointListField)row.Tag).Name)
                            {
                                row.Cells[0].Value = true;
                                break;
                            }
                        }
                    }

                    uxFields.ResumeColumnAutoSizing(outSizeDataGridViewColumnModesArray);
                    uxFields.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter callback function.
        /// </summary>
        public FieldFilterCallback FieldFilter
        {
            get
            {
                return this.filterCallback;
            }
            set
            {
                this.filterCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected SharePoint list.
        /// </summary>
        public SharePointList SelectedSharePointList
        {
            get
            {
                return this.selectedSharePointList;
            }
            set
            {
                this.selectedSharePointList = value;
            }
        }

        /// <summary>
        /// Gets or sets a flag that indicates if the control allows either multi-select or single select
        /// </summary>
        public bool AllowMultiSelect
        {
            get
            {
                return this.allowMultiSelect;
            }
            set
            {
                this.allowMultiSelect = value;
                // The select-all box and the included-only filter act only on the include column,
                // so they are hidden together with it; the grid's MultiSelect is switched to
                // match.
                this.uxColumnInclude.Visible = allowMultiSelect;
                this.uxColumnType.Visible = allowMultiSelect;
                this.uxSelectAll.Visible = allowMultiSelect;
                this.uxFields.MultiSelect = allowMultiSelect;
                this.uxOnlyShowIncludedFilter.Visible = allowMultiSelect;
            }
        }

        /// <summary>
        /// Gets or sets the text entered in the name filter'
        /// </summary>
        public string FieldNameFilter
        {
            get
            {
                return this.uxNameFilter.Text;
            }
            set
            {
                this.uxNameFilter.Text = value;
            }
        }

        private bool ShowRetrievalIndexColumn
        {
            get
            {
                return this.showRetrievalIndexColumn;
            }
            set
            {
                // Assigning the current value does nothing; a change toggles the grid's
                // row-selection-changed event and recomputes the name column width.
                if (this.showRetrievalIndexColumn != value)
                {
                    this.showRetrievalIndexColumn = value;
                    this.uxFields.EnableRowSelectionChangedEvent = value;
                    this.UpdateFieldNameColumnWidth();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the dialog.
        /// </summary>
        /// <param name="sharePointListFields">returns the Fields that initialize the form</param>
        public void Initialize(out ReadOnlyCollection<SharePointListField> sharePointListFields)
        {
            sharePointListFields = null;

            List<SharePointListField> allowedFields = new List<SharePointListField>();
            // Fields come from GetAllFieldsForCreation on SelectedSharePointList, so that property
            // must be set before this call.
            List<SharePointListField> allFields = new List<SharePointListField>(this.SelectedSharePointList.GetAllFieldsForCreation());
            foreach (SharePointListField field in allFields)
            {
                // Fields keep their original order; with a callback set, only those for which it
                // returns true are kept.
                if (this.filterCallback == null || this.filterCallback(field))
                {
                    allowedFields.Add(field);
                }
            }
            // The caller receives the same filtered list that builds the rows, so it matches what
            // the grid shows.
            sharePointListFields = allowedFields.AsReadOnly();
            Initialize(sharePointListFields);
        }

        /// <summary>
        /// Initialize the dialog.
        /// </summary>
        /// <param name="fields">Fields that initialize the form</param>
        public void Initialize(IEnumerable<SharePointListField> fields)
        {
            // Existing rows are removed first, so a second call replaces the list instead of
            // appending to it.
            uxFields.Rows.Clear();
            string displayName;
            foreach (SharePointListField field in fields)
            {
                displayName = SharePointListField.GetTypeDisplayName(field);
                if (displayName == null)
                {
                    // When GetTypeDisplayName returns null, the type column shows
                    // field.Type.ToString() instead.
                    displayName = field.Type.ToString();
                }
                DataGridViewRowEx row = new DataGridViewRowEx();
                string fieldName = field.DisplayName;
                if (field.HasAttribute(SharePointListFieldAttributes.Required))
                {
                    // A required field named Title is shown as "Title*"; the name filter searches
                    // this shown text, asterisk included.
                    fieldName = string.Format("{0}*", fieldName);
                }
                // Every row starts with include set to true; CheckFields can clear it later.
                row.CreateCells(uxFields, new object[] { true, fieldName, displayName });
                row.Tag = field;
                // Before OnShown this is always true, because loaded is still false.
                row.Visible = this.IsRowFiltered(row);

                if (field.HasAttribute(SharePointListFieldAttributes.Required))
                {
                    // The read-only include cell keeps the user from unticking a required field;
                    // HandleFieldsCellMouseClickedEvent shows a message when they try.
                    row.Cells[0].ReadOnly = true;
                }

                uxFields.Rows.Add(row);
            }

            UpdateFieldNameColumnWidth();
        }

        /// <summary>
        /// Check the given values in the list of check boxes
        /// </summary>
        /// <param name="itemsToCheck">Items to be checked</param>
        public void CheckFields(string[] itemsToCheck)
        {
            string name;
            foreach (DataGridViewRow row in uxFields.Rows)
            {
                name = ((SharePointListField)row.Tag).Name;
                // Each row's tick becomes whether its Name is in itemsToCheck, using an exact,
                // case-sensitive match, but read-only rows stay ticked. With itemsToCheck ["ID"]
                // and a required Title, ID and Title end up ticked and every other row cleared.
                row.Cells[0].Value = itemsToCheck.Contains(name) || row.Cells[0].ReadOnly;
            }

            // Recomputes the select-all box from the finished tick states.
            this.UpdateSelectAllState();
        }

        #endregion

        #region Events

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            // In read-only mode the whole grid is read-only and select-all is disabled; the
            // filters are left as they are.
            uxFields.ReadOnly = this.ReadOnly;
            uxSelectAll.Enabled = !this.ReadOnly;
        }

        protected override void OnShown(EventArgs e)
        {
            // NOTE: Make sure to call the base class implmentation so that subscribers to the event get it
            base.OnShown(e);

            // Column widths are settled first, so the dialog width below is based on their final
            // sizes.
            this.UpdateFieldNameColumnWidth();

            // Find the width of the vertical scrollbar, and account for it, if present
            int vScrollbarWidth = 0;
            // The grid's vertical scrollbar is taken to be its second child control, and its width
            // counts only while it is visible.
            if (uxFields.Controls.Count > 1 && uxFields.Controls[1] is VScrollBar)
            {
                vScrollbarWidth = uxFields.Controls[1].Visible ? uxFields.Controls[1].Width : 0;
            }

            // Resize the dialog to fit the column widths
            Rectangle currentBounds = Bounds;
            int extraDialogSpace = currentBounds.Width - uxFields.Width;
            int maxFieldWidth = this.uxColumnName.Width + this.uxColumnInclude.Width + this.uxColumnType.Width + vScrollbarWidth + 2 /* control border */;
            // The dialog fits all three columns plus scrollbar and border, capped at the primary
            // monitor width minus 200 pixels. With 40 pixels of extra space, columns of 30, 300
            // and 120 and no scrollbar, the new width is 40 + 452 = 492.
            int newDialogWidth = Math.Min(extraDialogSpace + maxFieldWidth, SystemInformation.PrimaryMonitorSize.Width - 200);
            // X shifts by half the width change, so the dialog stays centred on where it was;
            // growing from 400 to 492 moves X left by 46.
            Bounds = new Rectangle(currentBounds.X - (newDialogWidth - currentBounds.Width) / 2,
                                   currentBounds.Y,
                                   newDialogWidth,
                                   currentBounds.Height);

            // Filters take effect only from here, and the call below applies any filter text or
            // option set before the dialog was shown.
            loaded = true;

            UpdateRowVisibility();
        }

        /// <summary>
        /// Returns true when the row should be shown, not when it is hidden. Both filters must
        /// pass: the included-only box requires a ticked include cell, and the name filter is a
        /// trimmed, lower-cased substring test on the shown name. A filter of " tit " keeps
        /// "Title*" and hides "Name".
        /// </summary>
        private bool IsRowFiltered(DataGridViewRow row)
        {
            // Must be loaded before any filters are checked
            if (!this.loaded)
            {
                return true;
            }

            bool rowVisible = true;

            string nameFilter = uxNameFilter.Text.Trim().ToLower();
            string fieldName = (string)row.Cells[1].Value;

            if (uxOnlyShowIncludedFilter.Checked)
            {
                rowVisible &= (bool)row.Cells[0].Value;
            }
            if (rowVisible && !string.IsNullOrEmpty(nameFilter))
            {
                rowVisible &= fieldName.ToLower().Contains(nameFilter);
            }

            return rowVisible;
        }

        /// <summary>
        /// Handles when the value of any of the filters, including search text change, filtering options selected, etc.
        /// </summary>
        private void UpdateRowVisibility()
        {
            // The wait cursor covers the row loop and the width update, which touch every row.
            Cursor.Current = Cursors.WaitCursor;

            this.uxFields.SuspendLayout();

            DataGridViewAutoSizeColumnMode[] outSizeDataGridViewColumnModesArray;
            this.uxFields.SuspendColumnAutoSizing(out outSizeDataGridViewColumnModesArray);

            foreach (DataGridViewRow row in uxFields.Rows)
            {
                row.Visible = this.IsRowFiltered(row);
            }

            this.uxFields.ResumeColumnAutoSizing(outSizeDataGridViewColumnModesArray);
            this.uxFields.ResumeLayout();

            // Select-all is recomputed because hidden rows count as unchecked for it.
            UpdateSelectAllState();

            UpdateFieldNameColumnWidth();
            Cursor.Current = Cursors.Default;

            // In single-select mode the selection moves to the first displayed row after each
            // filter change; when no rows are displayed nothing stays selected.
            if (!this.allowMultiSelect)
            {
                uxFields.ClearSelection();
                if (uxFields.DisplayedRowCount(true) > 0)
                {
                    uxFields.Rows[uxFields.FirstDisplayedCell.RowIndex].Selected = true;
                }
            }
        }

        /// <summary>
        /// Updates the states of 'Select All' checkbox by checking if [visible] and [checked] states of all rows are true.
        /// </summary>
        private void UpdateSelectAllState()
        {
            // The box is ticked only when every row is both visible and ticked, so a hidden row
            // clears it even if it is ticked; an empty grid leaves it ticked.
            if (updatingSelectAllState)
            {
                return;
            }
            // Setting uxSelectAll.Checked raises CheckedChanged, and this flag makes that handler
            // return instead of rewriting every row.
            updatingSelectAllState = true;

            bool allItemsVisibleAndChecked = true;
            foreach (DataGridViewRow row in uxFields.Rows)
            {
                if (!row.Visible || !(bool)row.Cells[0].Value)
                {
                    allItemsVisibleAndChecked = false;
                    break;
                }
            }
            uxSelectAll.Checked = allItemsVisibleAndChecked;

            updatingSelectAllState = false;
        }

        #endregion

        #region Event Handlers

        private void NameFilter_SearchTextChanged(object sender, EventArgs e)
        {
            UpdateRowVisibility();
        }

        private void uxOnlyShowIncludedFilter_CheckedChanged(object sender, EventArgs e)
        {
            UpdateRowVisibility();
        }

        private void uxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the box state to visible rows only. A read-only cell is written only while
            // it holds false, so select-all can tick a required row but never untick one.
            if (updatingSelectAllState)
            {
                return;
            }
            // While the flag is set, the CellValueChanged calls raised for each written cell
            // return early from UpdateSelectAllState.
            updatingSelectAllState = true;

            this.uxFields.SuspendLayout();

            DataGridViewAutoSizeColumnMode[] outSizeDataGridViewColumnModesArray;
            this.uxFields.SuspendColumnAutoSizing(out outSizeDataGridViewColumnModesArray);

            foreach (DataGridViewRow row in uxFields.Rows)
            {
                if (row.Visible)
                {
                    if (!row.Cells[0].ReadOnly || ((row.Cells[0].Value is bool) && (!(bool)row.Cells[0].Value)))
                    {
                        row.Cells[0].Value = uxSelectAll.Checked;
                    }
                }
            }

            this.uxFields.ResumeColumnAutoSizing(outSizeDataGridViewColumnModesArray);
            this.uxFields.ResumeLayout();

            updatingSelectAllState = false;
        }

        private void uxFields_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Every include change, from the user or from code, re-evaluates select-all unless the
            // select-all handler is in the middle of its loop.
            UpdateSelectAllState();
        }

        private void UpdateFieldNameColumnWidth()
        {
            // Skipped while the name column does not belong to a grid, when its Index is negative.
            if (uxColumnName.Index >= 0)
            {
                // Find the width of the vertical scrollbar, and account for it, if present
                int vScrollbarWidth = 0;
                if (uxFields.Controls.Count > 1 && uxFields.Controls[1] is VScrollBar)
                {
                    vScrollbarWidth = uxFields.Controls[1].Visible ? uxFields.Controls[1].Width : 0;
                }

                // Width left for the name column after the 2-pixel border, a visible scrollbar and
                // every other visible column. A 500-pixel grid with no scrollbar and columns of 30
                // and 120 leaves 348.
                int availableWidth = (uxFields.Width - vScrollbarWidth - 2 /* control border */);

                foreach (DataGridViewColumn column in uxFields.Columns)
                {
                    if (column != uxColumnName && column.Visible)
                    {
                        availableWidth -= column.Width;
                    }
                }

                // The minimum is raised just for AutoResizeColumn, so the column fits its content
                // but is never narrower than the free space or 100 pixels, then lowered to 5 so
                // the user can still narrow it by hand.
                uxColumnName.MinimumWidth = Math.Max(availableWidth, 100);
                uxFields.AutoResizeColumn(uxColumnName.Index, DataGridViewAutoSizeColumnMode.AllCells);
                uxColumnName.MinimumWidth = 5;
            }
        }

        private void Fields_Resize(object sender, EventArgs e)
        {
            this.UpdateFieldNameColumnWidth();
        }

        private void Fields_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Width changes of the name column itself are skipped, because
            // UpdateFieldNameColumnWidth sets that width and would otherwise be entered again.
            if (e.Column != uxColumnName)
            {
                this.UpdateFieldNameColumnWidth();
            }
        }

        /// <summary>
        /// Shows a prompt stating that a required list item cannot be unchecked.
        /// </summary>
        /// <param name="sender">the source of this event</param>
        /// <param name="e">data for this event</param>
        private void HandleFieldsCellMouseClickedEvent(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (allowMultiSelect)
            {
                // Is the column that was clicked on the check box column?
                if (e.ColumnIndex == this.uxColumnInclude.Index && e.RowIndex >= 0)
                {
                    // Is the value of the read only cell false? (Note that the value could be set to null if the check box was clicked on but the mouse
                    // was moved before releasing it. That should be taken care of by the cell validating event.)
                    var checkBoxCell = uxFields.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCheckBoxCell;
                    // The message appears only for a required field's include cell that is
                    // read-only and still true; the cell value itself is left as it is.
                    if (checkBoxCell != null && checkBoxCell.ReadOnly && (checkBoxCell.Value is bool) && (bool)checkBoxCell.Value)
                    {
                        // Show the error
                        using (MessagePromptDialog dialog = new MessagePromptDialog(Obnevio.Workflow.Resources.SharePoint_RequiredItem, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1, MessageBoxIcon.Exclamation))
                        {
                            // With the do-not-show-again option turned off, the message appears on
                            // every such click.
                            dialog.AllowDoNotShowAgain = false;
                            dialog.ShowDialogRtl(this);
                        }
                    }
                }
            }
        }

        private void uxFields_SelectionChanged(object sender, EventArgs e)
        {
            CheckIfItemIsSelected();
        }

        private void CheckIfItemIsSelected()
        {
            // In single-select mode OK is enabled only while a row is selected; in multi-select
            // mode its state is left unchanged.
            if (!this.allowMultiSelect)
            {
                uxOK.Enabled = uxFields.SelectedRows.Count > 0;
            }
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only when one was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, applies localized layout and text from the form's resources, and
        /// wires the grid, select-all and filter events; the column order set here fixes the cell
        /// indexes the rest of the class uses.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseSharePointListFields));
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            this.uxHelp = new Button();
            this.uxOK = new Button();
            this.uxCancel = new Button();
            this.uxFields = new DataGridViewExEx();
            this.uxColumnInclude = new DataGridViewCheckBoxColumn();
            this.uxColumnName = new DataGridViewTextBoxColumn();
            this.uxColumnType = new DataGridViewTextBoxColumn();
            this.uxSelectAll = new CheckBox();
            this.uxSearchFieldsFlowPanel = new FlowPanelWithLabels();
            this.uxNameFilter = new SearchTextBox();
            this.uxNameFilterLabel = new Label();
            this.uxOnlyShowIncludedFilter = new CheckBox();
            this.uxRequiredLabel = new Label();
            ((ISupportInitialize)(this.uxFields)).BeginInit();
            this.uxSearchFieldsFlowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxFields
            // 
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.BackgroundColor = SystemColors.Window;
            this.uxFields.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.uxFields.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.False;
            this.uxFields.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.uxFields.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxFields.Columns.AddRange(new DataGridViewColumn[] {
                this.uxColumnInclude,
                this.uxColumnName,
                this.uxColumnType});
            this.uxFields.CustomSecondarySortColumn = null;
            this.uxFields.CustomSecondarySortDescending = true;
            this.uxFields.CustomSortColumn = null;
            this.uxFields.CustomSortDescending = true;
            this.uxFields.DefaultCustomSortOrder = SortOrder.Descending;
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowTemplate.Height = 17;
            this.uxFields.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.uxFields.StandardTab = true;
            this.uxFields.CellMouseClick += new DataGridViewCellMouseEventHandler(this.HandleFieldsCellMouseClickedEvent);
            this.uxFields.CellValueChanged += new DataGridViewCellEventHandler(this.uxFields_CellValueChanged);
            // 
            // uxColumnInclude
            // 
            this.uxColumnInclude.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            resources.ApplyResources(this.uxColumnInclude, "uxColumnInclude");
            this.uxColumnInclude.Name = "uxColumnInclude";
            this.uxColumnInclude.Resizable = DataGridViewTriState.False;
            // 
            // uxColumnName
            // 
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            // 
            // uxColumnType
            // 
            this.uxColumnType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxColumnType, "uxColumnType");
            this.uxColumnType.Name = "uxColumnType";
            this.uxColumnType.ReadOnly = true;
            this.uxColumnType.Resizable = DataGridViewTriState.False;
            // 
            // uxSelectAll
            // 
            resources.ApplyResources(this.uxSelectAll, "uxSelectAll");
            this.uxSelectAll.Name = "uxSelectAll";
            this.uxSelectAll.UseVisualStyleBackColor = true;
            this.uxSelectAll.CheckedChanged += new EventHandler(this.uxSelectAll_CheckedChanged);
            // 
            // uxSearchFieldsFlowPanel
            // 
            resources.ApplyResources(this.uxSearchFieldsFlowPanel, "uxSearchFieldsFlowPanel");
            this.uxSearchFieldsFlowPanel.Control1 = this.uxNameFilter;
            this.uxSearchFieldsFlowPanel.Controls.Add(this.uxNameFilter);
            this.uxSearchFieldsFlowPanel.Controls.Add(this.uxNameFilterLabel);
            this.uxSearchFieldsFlowPanel.Label1 = this.uxNameFilterLabel;
            this.uxSearchFieldsFlowPanel.MinimumControlWidth = 0;
            this.uxSearchFieldsFlowPanel.Name = "uxSearchFieldsFlowPanel";
            // 
            // uxNameFilter
            // 
            resources.ApplyResources(this.uxNameFilter, "uxNameFilter");
            this.uxNameFilter.AutoCompleteMode = AutoCompleteMode.None;
            this.uxNameFilter.AutoCompleteSource = AutoCompleteSource.None;
            this.uxNameFilter.BackColor = SystemColors.Window;
            this.uxNameFilter.InstructionsColor = SystemColors.GrayText;
            this.uxNameFilter.Name = "uxNameFilter";
            this.uxNameFilter.RightToLeftLayout = false;
            this.uxNameFilter.SearchTextChanged += new EventHandler(this.NameFilter_SearchTextChanged);
            // 
            // uxNameFilterLabel
            // 
            resources.ApplyResources(this.uxNameFilterLabel, "uxNameFilterLabel");
            this.uxNameFilterLabel.Name = "uxNameFilterLabel";
            // 
            // uxOnlyShowIncludedFilter
            // 
            resources.ApplyResources(this.uxOnlyShowIncludedFilter, "uxOnlyShowIncludedFilter");
            this.uxOnlyShowIncludedFilter.Name = "uxOnlyShowIncludedFilter";
            this.uxOnlyShowIncludedFilter.UseVisualStyleBackColor = true;
            this.uxOnlyShowIncludedFilter.CheckedChanged += new EventHandler(this.uxOnlyShowIncludedFilter_CheckedChanged);
            // 
            // uxRequiredLabel
            // 
            resources.ApplyResources(this.uxRequiredLabel, "uxRequiredLabel");
            this.uxRequiredLabel.Name = "uxRequiredLabel";
            // 
            // ChooseSharePointListFields
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxRequiredLabel);
            this.Controls.Add(this.uxOnlyShowIncludedFilter);
            this.Controls.Add(this.uxSearchFieldsFlowPanel);
            this.Controls.Add(this.uxSelectAll);
            this.Controls.Add(this.uxFields);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Resources/Activities/List%20Item";
            this.Name = "ChooseSharePointListFields";
            ((ISupportInitialize)(this.uxFields)).EndInit();
            this.uxSearchFieldsFlowPanel.ResumeLayout(false);
            this.uxSearchFieldsFlowPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region DataGridViewRowEx and DataGridViewExEx Class

        /// <summary>
        /// Utility custom data grid view row that handles new line in cell
        /// </summary>
        private class DataGridViewRowEx : DataGridViewRow
        {
            /// <summary>
            /// Every grid row is built as this type, so OnRowSelectionChanged in DataGridViewExEx
            /// can cast each row to it.
            /// </summary>
            private bool useErrorColor = false;

            /// <summary>
            /// Gets or sets whether to use the error color instead of the default link color, for this cell.
            /// </summary>
            public bool UseErrorColor
            {
                get
                {
                    return useErrorColor;
                }
                set
                {
                    // A real change recolours the link at once, based on the cell's current
                    // selection state.
                    if (this.useErrorColor != value)
                    {
                        this.useErrorColor = value;
                        UpdateLinkColor(null);
                    }
                }
            }

            /// <summary>
            /// Updates the color of link used in the link cell.
            /// </summary>
            /// <param name="isSelected">true if this row was selected</param>
            public void UpdateLinkColor(bool? isSelected)
            {
                var cell = (DataGridViewLinkCell)Cells[3];

                // With no value given, the cell's own Selected state is used.
                if (!isSelected.HasValue)
                {
                    isSelected = cell.Selected;
                }

                // The error colour wins, then highlight text for a selected row, else blue; all
                // three link states get the same colour, so the link looks the same after it is
                // clicked.
                System.Drawing.Color color = this.UseErrorColor ? Color.FromArgb(225, 0, 40) : (isSelected.Value) ? System.Drawing.SystemColors.HighlightText : System.Drawing.Color.Blue;
                cell.ActiveLinkColor = color;
                cell.LinkColor = color;
                cell.VisitedLinkColor = color;
            }
        }

        /// <summary>
        /// Utility custom data grid view that allows for check boxes to be toggles via space key.
        /// </summary>
        private class DataGridViewExEx : DataGridViewEx
        {
            /// <summary>
            /// This method is called when a key is pressed. We override this method so users can check/uncheck checkbox by pressing the space key.
            /// </summary>
            /// <param name="keyData">the value of the key that was pressed</param>
            /// <returns>true if a key has been processed</returns>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                // Space sets the include cell of each selected, visible, non-read-only row to the
                // opposite of the current row's tick, so a mixed selection ends up uniform. When
                // the current row is ticked and three rows are selected, all three become
                // unticked.
                if (keyData == Keys.Space)
                {
                    DataGridViewCell currentCell = CurrentCell;

                    if (currentCell != null && currentCell.ColumnIndex >= 0 && currentCell.RowIndex >= 0)
                    {
                        // Check if this cell is a link cell, and if there are more than one row highlighted when the space bar is pressed
                        if (currentCell.ColumnIndex != 3 || string.IsNullOrEmpty((string)CurrentCell.Value) || this.SelectedRows.Count != 1)
                        {
                            DataGridViewCell checkCell = Rows[currentCell.RowIndex].Cells[0];

                            if (checkCell != null)
                            {
                                bool value = (bool)checkCell.Value;

                                foreach (DataGridViewRow row in this.SelectedRows)
                                {
                                    if (row.Visible && !row.Cells[0].ReadOnly)
                                    {
                                        row.Cells[0].Value = !value;
                                    }
                                }
                                // Returning true marks the key as handled, so base processing is
                                // skipped.
                                return true;
                            }
                        }
                    }
                }

                return base.ProcessDialogKey(keyData);
            }

            /// <summary>
            /// When a selected row is changed, the font-color of any link cell in that row is changed as well
            /// </summary>
            /// <param name="row">the row whose selection changed</param>
            /// <param name="isSelected">true if the row is selected</param>
            protected override void OnRowSelectionChanged(DataGridViewRow row, bool isSelected)
            {
                // The row's link colour is updated to follow its new selection state.
                base.OnRowSelectionChanged(row, isSelected);

                ((DataGridViewRowEx)row).UpdateLinkColor(isSelected);
            }

            /// <summary>
            /// Override OnCurrentCellDirtyStateChanged to fix the bug where multiple selection and row visibility update breaks check-ability of check boxes.
            /// </summary> 
            /// <param name="e">event args</param> 
            protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
            {
                // A dirty check box edit is committed at once, so CellValueChanged, select-all and
                // the included-only filter see the new tick straight away instead of when the cell
                // loses focus.
                base.OnCurrentCellDirtyStateChanged(e);
                if (this.CurrentCell is DataGridViewCheckBoxCell)
                {
                    this.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }
        #endregion
    }
}
