/*
 * Edits a Criteria value. The user picks a table from a drop-down that is filled on demand from
 * the designer's data source, and the grid lists the activated criteria as column/value pairs.
 * Choosing a different table builds a fresh Criteria with one criterion per column and stores it
 * as Value. The Set Values button, or a click on the grid, opens InsertDataDialog and applies its
 * result to a copy. Refresh re-reads the table's columns and keeps the values of columns that were
 * activated. Assigning Value reaches OnValueChanged, which calls Load to rebuild the grid;
 * isLoading keeps selections made by code from being handled as user picks.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects.Data;
using Obnevio.Project.Data;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.Data
{
    public partial class InsertDataEditControl : EditPanelControlBase {
        /// <summary>
        /// True while Load or the refresh handler runs, so that HandleTableSelectionChanged ignores
        /// table selections made by code.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// Cached designer; OnContextChanged and RefreshContext reset it to null so the Designer
        /// property resolves it again.
        /// </summary>
        private DataSourceDesigner designer;
        /// <summary>
        /// Stays false until the constructor finishes, so resizes raised while the child controls
        /// are being set up skip column sizing.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Data source id recorded when the table list was last filled; RefreshContext compares it
        /// with the current id to tell whether the list is stale.
        /// </summary>
        private string dataSourceAtTimeOfDataLoad;

        public InsertDataEditControl() {
            InitializeComponent();
            this.uxInsertData.StandardEnter = true;
            // The icon is only needed to produce the bitmap and is disposed at once; the bitmap
            // stays on the button and is disposed in Dispose.
            using (Icon image = new Icon(CommonWorkflowIcons.Refresh, 16, 16)) {
                this.uxRefresh.Image = image.ToBitmap();
            }
            this.initialized = true;
        }

        /// <summary>
        /// Resolved lazily from the context instance when that is a DataActivityProxy. It returns
        /// null with no context or another instance type, which UpdateEnabledStates checks for.
        /// </summary>
        protected virtual DataSourceDesigner Designer {
            get {
                if (this.designer == null && this.Context != null) {
                    DataActivityProxy proxy = this.Context.Instance as DataActivityProxy;
                    if (proxy != null) {
                        this.designer = proxy.Designer;
                    }
                }
                return this.designer;
            }
        }

        /// <summary>
        /// Null when Value is not a Criteria.
        /// </summary>
        protected Criteria InsertData {
            get {
                return this.Value as Criteria;
            }
        }

        /// <summary>
        /// With a named table, selects that table in the drop-down and adds a row for each
        /// activated criterion; otherwise clears both the selection and the rows. isLoading is
        /// reset in finally, so an exception cannot leave selection handling switched off.
        /// </summary>
        public override void Load() {
            this.isLoading = true;
            try {
                if (this.InsertData.Table != null && !string.IsNullOrEmpty(this.InsertData.Table.Name)) {
                    this.uxTables.SelectItem(this.InsertData.Table.Name);
                    this.uxInsertData.Rows.Clear();
                    foreach (Criterion criterion in this.InsertData) {
                        this.AddItem(criterion);
                    }
                    this.ShowOrHideCreateIdentityTokenCheckBox(this.InsertData.Table);
                }
                else {
                    this.uxTables.SelectedIndex = -1;
                    this.uxInsertData.Rows.Clear();
                }
                this.UpdateEnabledStates();
                this.UpdateValueColumnWidth();
            }
            finally {
                this.isLoading = false;
            }
        }

        /// <summary>
        /// Marks the table list as not loaded in three cases: it was never filled (null), it was
        /// filled with no context (Guid.Empty), or it belongs to another data source. For example,
        /// a list filled for source A while the context now points to B is reloaded.
        /// </summary>
        public override void RefreshContext() {
            base.RefreshContext();
            this.designer = null;
            // The cast assumes the context instance is a DataActivityProxy and throws otherwise.
            string dataSourceId = (this.Context == null) ? Guid.Empty.ToString() : ((DataActivityProxy)this.Context.Instance).DataSourceId;
            if (this.dataSourceAtTimeOfDataLoad == Guid.Empty.ToString() || this.dataSourceAtTimeOfDataLoad != dataSourceId) {
                this.uxTables.IsDataLoaded = false;
            }
            this.UpdateEnabledStates();
        }

        public override void EditProperty() {
            this.uxTables.Focus();
        }

        /// <summary>
        /// Moves focus along a cycle: from the table list or refresh button to Set Values, from Set
        /// Values to the next property, and from anywhere else back to the table list.
        /// </summary>
        public override void EditValue() {
            if (this.uxTables.Focused || this.uxRefresh.Focused) {
                this.uxSetValues.Focus();
            }
            else if (this.uxSetValues.Focused) {
                this.SelectNextProperty();
            }
            else {
                this.uxTables.Focus();
            }
        }

        protected override void OnContextChanged() {
            this.designer = null;
            base.OnContextChanged();
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            if (this.initialized) {
                this.UpdateValueColumnWidth();
            }
        }

        /// <summary>
        /// Every value change reloads the grid, including changes made by this control's own
        /// handlers.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e) {
            base.OnValueChanged(e);
            this.Load();
        }

        /// <summary>
        /// In read-only mode, Set Values is hidden, the grid uses full-row multi-selection and it
        /// grows from 173 to 196 pixels high; in edit mode it uses row-header selection without
        /// multi-select.
        /// </summary>
        protected override void OnReadOnlyChanged() {
            base.OnReadOnlyChanged();
            this.UpdateEnabledStates();
            this.uxSetValues.Visible = !this.ReadOnly;
            this.uxInsertData.SelectionMode = this.ReadOnly ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.RowHeaderSelect;
            this.uxInsertData.MultiSelect = this.ReadOnly;
            this.uxInsertData.Height = this.ReadOnly ? 196 : 173;
            this.uxInsertData.AutoResizeColumns();
        }

        /// <summary>
        /// Only criteria flagged Activate become rows, and each row keeps its criterion in Tag.
        /// Enabled states and column widths are recomputed on every call, so Load pays for this
        /// once per criterion.
        /// </summary>
        protected virtual void AddItem(Criterion criterion) {
            if (criterion.HasFlag(CriterionFlags.Activate)) {
                int row = this.uxInsertData.Rows.Add(new object[] {
                                                    criterion.Column.Name, criterion.Value});
                this.uxInsertData.Rows[row].Tag = criterion;
                // Clears the selection of the new row's first cell.
                this.uxInsertData.Rows[row].Cells[0].Selected = false;
            }
            this.UpdateEnabledStates();
            this.UpdateValueColumnWidth();
        }

        /// <summary>
        /// The dialog reads InsertData, but its result is written into a copy. Value is assigned
        /// only when the copy differs, so an unchanged OK does not trigger a reload. Errors go to a
        /// short error dialog, and the cursor is restored in finally.
        /// </summary>
        protected virtual void EditItem() {
            try {
                this.Cursor = Cursors.WaitCursor;
                using (InsertDataDialog dialog = new InsertDataDialog(this.InsertData, (IActivityProxyEx)this.Context.Instance)) {
                    dialog.ReadOnly = this.ReadOnly;
                    if (dialog.ShowDialogRtl(this) == DialogResult.OK) {
                        Criteria updatedCriteria = new Criteria(this.InsertData);
                        dialog.UpdateCriteria(updatedCriteria);
                        this.UpdateValueColumnWidth();
                        if (!updatedCriteria.IsEqualTo(this.InsertData)) {
                            this.Value = updatedCriteria;
                        }
                    }
                }
            }
            catch (Exception ex) {
                ShortErrorDialog.ShowDialog(ex, this);
            }
            finally {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Ignores empty names and selections made while loading. When the name differs from the
        /// current table, it stores new criteria holding every column of the new table, none
        /// activated, so values entered for the previous table are dropped.
        /// </summary>
        private void HandleTableSelectionChanged(object sender, EventArgs e) {
            try {
                object selectedItem = this.uxTables.SelectedItem;
                string tableName = Convert.ToString(selectedItem);
                if (!this.isLoading && !string.IsNullOrEmpty(tableName)) {
                    if (this.InsertData.Table == null || !string.Equals(tableName, this.InsertData.Table.Name)) {
                        Criteria info = new Criteria();
                        info.Table = new Obnevio.Project.Data.Table(tableName);
                        RefreshTable(info);

                        Criteria criteria = this.InsertData;
                        // IsEqualTo also takes a null InsertData.Table, so a first pick always
                        // stores the new criteria.
                        if (!criteria.Table.IsEqualTo(info.Table)) {
                            this.Value = info;
                        }

                        this.ShowOrHideCreateIdentityTokenCheckBox(info.Table);
                    }
                }
            }
            catch (Exception error) {
                ShortErrorDialog.ShowDialog(error, this);
            }
        }

        /// <summary>
        /// For a table with an identity column, shows the box and syncs its check state from
        /// InsertData. Otherwise it unchecks the box, which also writes false into InsertData, and
        /// then hides it.
        /// </summary>
        private void ShowOrHideCreateIdentityTokenCheckBox(Obnevio.Project.Data.Table table) {
            if (table.HasIdentityColumn) {
                this.uxCreateIdentityToken.Show();
                if (this.InsertData.IsCreateIdentityTokenEnabled) {
                    CheckCreateIdentityCheckBox();
                }
                else {
                    UncheckCreateIdentityCheckBox();
                }
            }
            else {
                UncheckCreateIdentityCheckBox();
                this.uxCreateIdentityToken.Hide();
            }
        }

        /// <summary>
        /// Loads the table list only when the designer has none yet. It then fills info.Table's
        /// columns and identity flag from the matching table and replaces info's criteria with one
        /// new Criterion per column.
        /// </summary>
        private void RefreshTable(Criteria info) {
            DataSourceTable table = null;
            if (this.Designer.DataSourceTables == null) {
                this.Designer.RefreshTables();
            }

            table = RefreshTable(info, table);

            info.Clear();
            foreach (Obnevio.Project.Data.Column column in info.Table.Columns) {
                Criterion criterion = new Criterion(column);

                info.Add(criterion);
            }
        }

        /// <summary>
        /// Matches names with ordinal, case-sensitive ==, and stops at the first match. On a match
        /// it sets the identity flag and replaces Columns with a new collection built from
        /// GetTableColumns. With no match, info.Table is left untouched and the passed-in table is
        /// returned.
        /// </summary>
        private DataSourceTable RefreshTable(Criteria info, DataSourceTable table) {
            if (this.Designer.DataSourceTables != null) {
                foreach (DataSourceTable dataTable in this.Designer.DataSourceTables) {
                    if (dataTable.Name == info.Table.Name) {
                        table = dataTable;
                        info.Table.HasIdentityColumn = dataTable.SupportIdentityColumn;
                        info.Table.Columns = new Obnevio.Project.Data.ColumnCollection();
                        foreach (DataSourceColumn column in this.Designer.DataSource.GetTableColumns(table)) {
                            info.Table.Columns.Add(new Obnevio.Project.Data.Column(column.Name, column.Type, column.ReadOnly));
                        }
                        break;
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Always re-queries the designer's tables before handing the names to the combo box
        /// through e. It then records the data source id that RefreshContext compares against.
        /// </summary>
        private void HandleTablesDelayLoaded(object sender, ComboBoxEx.DelayLoadEventArgs e) {
            this.Designer.RefreshTables();
            this.uxTables.Items.Clear();
            foreach (DataSourceTable item in this.Designer.DataSourceTables) {
                e.Add(item.Name);
            }

            this.dataSourceAtTimeOfDataLoad = (this.Context == null) ? Guid.Empty.ToString() : ((DataActivityProxy)this.Context.Instance).DataSourceId;
        }

        /// <summary>
        /// Narrows the drop-down so it does not extend past the control's right edge. For example,
        /// Left 100 + width 211 = 311 &gt; Width 250, so the width becomes 150; it is never widened
        /// again here.
        /// </summary>
        private void UpdateDropDownWidth() {
            if (this.uxTables.Left + this.uxTables.DropDownWidth > this.Width) {
                this.uxTables.DropDownWidth = this.Width - this.uxTables.Left;
            }
        }

        /// <summary>
        /// Re-queries the tables and rebuilds the current table's criteria from the fresh column
        /// list, copying value and Activate by column name. For example, if Name was active with
        /// "x" and the table now has Id, Name and Date, only Name is reactivated with "x". Columns
        /// that no longer exist drop out.
        /// </summary>
        private void HandleRefreshClicked(object sender, EventArgs e) {
            try {
                this.isLoading = true;
                Cursor.Current = Cursors.WaitCursor;
                this.uxTables.IsDataLoaded = false;

                this.Designer.RefreshTables();
                // Clearing the items removes the selection, which is why the equal case below
                // re-selects the table name; isLoading stops that selection from resetting the
                // criteria.
                this.uxTables.Items.Clear();
                Criteria curCriteria = this.InsertData;
                if (curCriteria != null && curCriteria.Table != null) {
                    Criteria info = new Criteria();
                    info.Table = new Obnevio.Project.Data.Table(curCriteria.Table.Name);
                    RefreshTable(info);

                    Dictionary<string, string> selectedColumnValuePairs = new Dictionary<string, string>();
                    foreach (Criterion column in curCriteria) {

                        if (column.HasFlag(CriterionFlags.Activate)) {
                            // Indexer assignment means a duplicate column name keeps the last
                            // value.
                            selectedColumnValuePairs[column.Column.Name] = column.Value;
                        }
                    }

                    string value;
                    foreach (Criterion item in info) {
                        if (selectedColumnValuePairs.TryGetValue(item.Column.Name, out value)) {
                            item.Value = value;
                            item.SetFlag(CriterionFlags.Activate);
                        }
                    }

                    // Assigns Value only on a real difference, which triggers Load; otherwise the
                    // grid stays as it is.
                    if (!info.IsEqualTo(curCriteria)) {
                        Value = info;
                    }
                    else {
                        this.uxTables.SelectItem(info.Table.Name);
                    }
                }
            }
            catch (Exception error) {
                ShortErrorDialog.ShowDialog(error, this);
            }
            finally {
                this.isLoading = false;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The table picker and refresh button need a designer with a data source and an editable
        /// panel. Set Values needs a table and an editable panel, and the grid shows the hand
        /// cursor only when clicking it opens the dialog. The cast throws if Value is not a
        /// Criteria.
        /// </summary>
        private void UpdateEnabledStates() {
            Criteria info = (Criteria)this.Value;
            bool isDataSourceAvailable = this.Designer != null && this.Designer.DataSource != null;
            bool isTableAvailable = info != null && info.Table != null;

            this.uxTables.Enabled = isDataSourceAvailable && !this.ReadOnly;
            this.uxRefresh.Enabled = isDataSourceAvailable && !this.ReadOnly;
            this.uxSetValues.Enabled = this.ReadOnly ? false : isTableAvailable;
            this.uxInsertData.ReadOnly = this.ReadOnly;
            this.uxInsertData.Cursor = uxSetValues.Enabled ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// Gives the value column a minimum width of grid width − name column width − visible
        /// vertical scrollbar width − 3, floored at 3. For example, 300 − 120 − 17 − 3 = 160.
        /// Column 1 is then autosized to its displayed cells, but not below that minimum.
        /// </summary>
        private void UpdateValueColumnWidth() {
            int scrollWidth = 0;            
            if (this.uxInsertData.Controls.Count > 1 && this.uxInsertData.Controls[1] as VScrollBar != null) {
                scrollWidth = this.uxInsertData.Controls[1].Visible ? this.uxInsertData.Controls[1].Width : 0;
            }

            this.uxValue.MinimumWidth = Math.Max(this.uxInsertData.Width - this.uxColumnName.Width - scrollWidth - 3, 3);
            this.uxInsertData.AutoResizeColumn(1, DataGridViewAutoSizeColumnMode.DisplayedCells);
        }

        /// <summary>
        /// Only the name column's width affects the value column's minimum.
        /// </summary>
        private void uxInsertData_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
            if (e.Column == this.uxColumnName) {
                this.UpdateValueColumnWidth();
            }
        }

        /// <summary>
        /// In edit mode, deselects every selected row. It walks backwards because deselecting
        /// shrinks SelectedRows.
        /// </summary>
        private void uxInsertData_SelectionChanged(object sender, EventArgs e) {
            if (this.uxSetValues.Visible) {
                for (int i = this.uxInsertData.SelectedRows.Count - 1; i >= 0; i--) {
                    this.uxInsertData.SelectedRows[i].Selected = false;
                }
            }
        }

        /// <summary>
        /// Wired to both Click and DoubleClick, so a single click also opens the dialog when Set
        /// Values is enabled.
        /// </summary>
        private void HandleInsertDataDoubleClicked(object sender, EventArgs e) {
            if (this.uxSetValues.Enabled) {
                // edit the values by double clicking it
                foreach (DataGridViewCell cell in this.uxInsertData.SelectedCells) {
                    cell.Selected = false;
                }
                this.EditItem();
            }
        }

        private void HandleEditClicked(object sender, EventArgs e) {
            this.EditItem();
        }

        /// <summary>
        /// In edit mode, deselects the clicked cell; header clicks, which have index −1, are
        /// skipped.
        /// </summary>
        private void uxInsertData_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            if (this.uxSetValues.Visible && e.RowIndex >= 0 && e.ColumnIndex >= 0) {
                this.uxInsertData[e.ColumnIndex, e.RowIndex].Selected = false;
            }
        }

        private void uxTables_DropDown(object sender, EventArgs e) {
            this.UpdateDropDownWidth();
        }

        /// <summary>
        /// Writes the box state into InsertData in place rather than assigning Value.
        /// </summary>
        private void OnCheckChanged(object sender, EventArgs e)
        {
            if (this.uxCreateIdentityToken.Checked)
                CheckCreateIdentityCheckBox();
            else
                UncheckCreateIdentityCheckBox();
        }

        /// <summary>
        /// Sets the box and InsertData's flag together so the two stay in step.
        /// </summary>
        private void CheckCreateIdentityCheckBox()
        {
            this.uxCreateIdentityToken.Checked = true;
            this.InsertData.IsCreateIdentityTokenEnabled = true;
        }

        private void UncheckCreateIdentityCheckBox()
        {
            this.uxCreateIdentityToken.Checked = false;
            this.InsertData.IsCreateIdentityTokenEnabled = false;
        }
    }
}
