/*
 * Edits a Criteria value: a drop-down lists the data source's tables, a grid shows each
 * criterion's column and value, and Add, Edit and Remove buttons, a refresh button and an optional
 * Test link act on it. The tables and columns come from a DataSourceDesigner that is fetched from
 * the edit context only when first needed and is dropped whenever the context changes. Each edit
 * builds a new Criteria copy and assigns it to Value only if it differs. OnValueChanged then calls
 * Load, which rebuilds the grid. Load sets the isLoading flag so that its own table selection is
 * not written back as a new value. The selectedColumn field lets a rebuilt grid select again the
 * row the user last worked on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Project.Data;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Objects.Data;
using ICollection = System.Collections.ICollection;
using ListControl = System.Windows.Forms.ListControl;

namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// Provides basic UI for editing a Criteria object.
    /// </summary>
    public class CriteriaEditControl81 : EditPanelControlBase
    {
        /// <summary>
        /// Set only after InitializeComponent returns. OnResize can run while the generated code
        /// applies sizes, and the guard keeps it from laying out children before they are
        /// configured.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// True while Load or the refresh handler runs. It makes HandleTableSelectionChanged ignore
        /// combo box selections that the code makes itself.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Cache behind the Designer property. RefreshContext and OnContextChanged set it to null
        /// so the next access reads the designer from the context again.
        /// </summary>
        private DataSourceDesigner designer;
        /// <summary>
        /// DataSourceId of the context when the table list was last filled (the Guid.Empty string
        /// if there was no context). RefreshContext compares it with the current id to decide
        /// whether the list must be marked unloaded.
        /// </summary>
        private string dataSourceAtTimeOfDataLoad;
        /// <summary>
        /// Column name of the criterion last edited or added. AddItem(criterion, isInTable) returns
        /// the grid row whose column matches it, so Load can select that row again.
        /// OnContextChanged clears it.
        /// </summary>
        private string selectedColumn;
        private IContainer components;
        private Button uxAdd;
        private ComboBoxEx uxTables;
        private Button uxRemove;
        private Button uxEdit;
        private DataGridViewEx uxCriteria;
        private LinkLabel uxTest;
        private DataGridViewTextBoxColumn uxColumnName;
        private DataGridViewTextBoxColumn uxValue;
        private FlatButton uxRefresh;

        /// <summary>
        /// Creates a new control with the "Test" link hidden.
        /// </summary>
        public CriteriaEditControl81()
            : this(false)
        {
        }

        /// <summary>
        /// Starts as true, so a constructor argument of false makes the ShowTestLink setter see a
        /// change, hide the link and shrink the control. Passing true leaves the height as
        /// designed.
        /// </summary>
        private bool showTestLink = true;

        /// <summary>
        /// Creates a new control.
        /// </summary>
        /// <param name="showTestLink">
        /// Determines whether to show link to "Test" the query.  If 
        /// data from the SQL instance is valid, this link will bring
        /// up a window showing the results of the query.
        /// </param>
        public CriteriaEditControl81(bool showTestLink)
        {
            // The initialized flag is raised only after this call, so resizes during component
            // setup skip button and column layout.
            this.InitializeComponent();
            this.initialized = true;

            // OnResize skipped layout during InitializeComponent, so the buttons are placed once
            // here.
            this.UpdateButtonLayout();
            // Set through the property rather than the field, so the control's height is adjusted
            // along with the link's visibility.
            this.ShowTestLink = showTestLink;

            this.uxCriteria.StandardEnter = true;
            // The Icon is disposed at once. The bitmap made by ToBitmap stays on the refresh
            // button and is disposed in Dispose.
            using (Icon icon = new Icon(CommonWorkflowIcons.Refresh, 16, 16))
            {
                this.uxRefresh.Image = icon.ToBitmap();
            }
        }

        /// <summary>
        /// Returns the designer for the data connection represented
        /// by this control.
        /// </summary>
        protected virtual DataSourceDesigner Designer
        {
            // Resolves the designer only when the context's instance is a DataActivityProxy, and
            // otherwise returns null. A null result is not cached, so every later access tries
            // again. UpdateEnabledStates treats null as having no data instance.
            get
            {
                if (designer == null && Context != null)
                {
                    DataActivityProxy cop = Context.Instance as DataActivityProxy;
                    if (cop != null)
                    {
                        designer = cop.Designer;
                    }
                }
                return designer;
            }
        }

        /// <summary>
        /// Determines whether the editor will show a link to test the query.
        /// If data from the SQL instance is valid, this link will bring
        /// up a window showing the results of the query.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowTestLink
        {
            get
            {
                return this.showTestLink;
            }
            set
            {
                if (this.showTestLink != value)
                {
                    this.showTestLink = value;

                    // Space the link takes: its height plus its top margin plus the Add button's
                    // bottom margin. For example, a 15 px link with 3 px margins gives 21 px,
                    // added to or removed from the control height.
                    int offset = this.uxTest.Height + this.uxTest.Margin.Top + this.uxAdd.Margin.Bottom;

                    // When showing, the control grows before the link becomes visible. When
                    // hiding, the link is hidden before the control shrinks.
                    if (showTestLink)
                    {
                        this.Height += offset;
                        this.uxTest.Visible = true;
                    }
                    else
                    {
                        this.uxTest.Visible = false;
                        this.Height -= offset;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the configuration into the control.
        /// </summary>
        public override void Load()
        {
            // Raised before the combo box selection is changed below, and reset in finally even
            // when a step throws.
            this.isLoading = true;
            try
            {
                // A hard cast: Load throws if Value is not a Criteria.
                Criteria info = (Criteria)this.Value;

                // Determine which columns actually exist in the table
                HashSet<string> columnNames = new HashSet<string>();
                // With no table, columnNames stays empty, so every criterion row is added with the
                // column-not-found error text.
                if (info.Table != null && !string.IsNullOrEmpty(info.Table.Name))
                {
                    this.uxTables.SelectItem(info.Table.Name, true);

                    foreach (Column column in info.Table.Columns)
                        columnNames.Add(column.Name);
                }
                else
                {
                    // Index -1 clears the combo box selection when the criteria have no named
                    // table.
                    this.uxTables.SelectedIndex = -1;
                }
                // The grid is rebuilt from scratch with one row per criterion, in the collection's
                // order.
                this.uxCriteria.Rows.Clear();

                DataGridViewRow selectedRow = null;
                foreach (Criterion criterion in info)
                {

                    DataGridViewRow row = this.AddItem(criterion, columnNames.Contains(criterion.Column.Name));
                    if (row != null)
                    {
                        // If more than one row matches selectedColumn, the last one added is the
                        // one selected.
                        selectedRow = row;
                    }
                }
                this.UpdateEnabledStates();
                this.UpdateValueColumnWidth();

                // Selecting the row raises SelectionChanged, which runs UpdateEnabledStates again,
                // so Edit and Remove become enabled for the selection.
                if (selectedRow != null)
                {
                    selectedRow.Selected = true;
                }
            }
            finally
            {
                this.isLoading = false;
            }

        }

        /// <summary>
        /// Refreshes any information about the current context.
        /// </summary>
        /// <remarks>
        /// This should be called when the UI might want to refresh
        /// itself without actually reloading all data.  Example: the
        /// input InstanceID changes because of a variable change.
        /// </remarks>
        public override void RefreshContext()
        {
            base.RefreshContext();

            // Dropped so the next Designer access reads it from the current context instance.
            this.designer = null;

            // With a context, the instance is cast straight to DataActivityProxy, and any other
            // instance type throws here.
            string dataSourceId = this.Context == null ? Guid.Empty.ToString() : ((DataActivityProxy)this.Context.Instance).DataSourceId;
            // The table list is marked unloaded when it was last loaded without a context or for a
            // different data source id.
            if (this.dataSourceAtTimeOfDataLoad == Guid.Empty.ToString() || this.dataSourceAtTimeOfDataLoad != dataSourceId)
            {
                this.uxTables.IsDataLoaded = false;
            }

            this.UpdateEnabledStates();
        }

        /// <summary>
        /// Selects/shows the part of the control where the user
        /// edits the property.
        /// </summary>
        public override void EditProperty()
        {
            this.uxTables.Focus();
        }

        /// <summary>
        /// Selects/shows the part of the control where the user
        /// edits the property.
        /// </summary>
        public override void EditValue()
        {
            // Moves focus through the control in a cycle: table selector or refresh button, then
            // the buttons, then the Test link if it is visible, then the next property. Focus
            // anywhere else returns to the table selector.
            if (this.uxTables.ContainsFocus || uxRefresh.Focused)
            {
                this.uxAdd.Focus();
            }
            else if (this.uxAdd.Focused || this.uxEdit.Focused || this.uxRemove.Focused)
            {
                if (this.uxTest.Visible)
                {
                    this.uxTest.Focus();
                }
                else
                {
                    this.SelectNextProperty();
                }
            }
            else if (this.uxTest.Focused)
            {
                this.SelectNextProperty();
            }
            else
            {
                this.uxTables.Focus();
            }
        }

        /// <summary>
        /// Called when the object underlying the property editor changes.
        /// </summary>
        protected override void OnContextChanged()
        {
            // The designer cache, remembered column and table list are all reset before base runs,
            // so whatever the base call triggers works against the new context.
            this.designer = null;
            this.selectedColumn = null;
            this.uxTables.IsDataLoaded = false;

            base.OnContextChanged();
        }

        /// <summary>
        /// Called when the RightToLeft property has been changed.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            this.UpdateButtonLayout();
        }

        /// <summary>
        /// Called when the size of the control is changed.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Skipped until the constructor has finished InitializeComponent.
            if (this.initialized)
            {
                this.UpdateButtonLayout();
                this.UpdateValueColumnWidth();
            }
        }
        /// <summary>
        /// Called when <see cref="StandardControlBase.ReadOnly"/> changes.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.UpdateEnabledStates();

            // When read-only the refresh button is hidden, so the combo box stretches to its right
            // edge. Otherwise it stops 3 px short of the button's left edge.
            this.uxTables.Width = ReadOnly ? this.uxRefresh.Right - this.uxTables.Left
            : this.uxRefresh.Left - this.uxTables.Left - 3;
            // Fixed grid heights: the taller one applies when read-only, when the buttons and link
            // below the grid are hidden.
            this.uxCriteria.Height = ReadOnly ? 175 : 128;

            this.uxAdd.Visible = !ReadOnly;
            this.uxEdit.Visible = !ReadOnly;
            this.uxRemove.Visible = !ReadOnly;
            this.uxTest.Visible = !ReadOnly;
            this.uxRefresh.Visible = !ReadOnly;
        }

        /// <summary>
        /// Adds an item to the criteria list.
        /// </summary>
        /// <param name="criterion">
        /// The criterion whose column will be added to the list.
        /// </param>
        /// <param name="isInTable">False if the table doesn't contain the column</param>
        /// <returns>Returns the DataGridViewRow that was added if it should be selected, otherwise null</returns>
        protected virtual DataGridViewRow AddItem(Criterion criterion, bool isInTable)
        {
            // Rows.Add returns the index of the new row, which is used to fetch the row and tag
            // it.
            int rowIndex = this.uxCriteria.Rows.Add(new object[] { criterion.Column, criterion.Value });
            DataGridViewRow row = this.uxCriteria.Rows[rowIndex];
            // The Tag carries the Criterion that the Add, Edit and Remove handlers read back from
            // the grid.
            row.Tag = criterion;
            // A non-null ErrorText marks the column cell of a criterion whose column is not in the
            // selected table's column list.
            row.Cells[this.uxColumnName.Index].ErrorText = isInTable ?
                null : string.Format("Column '{0}' is not found in the table.", criterion.Column.Name);

            // Runs for every added row, so Load recomputes states and widths once per criterion
            // and once more after its loop.
            this.UpdateEnabledStates();
            this.UpdateValueColumnWidth();
            if (criterion.Column != null // Always true, used to make sure we don't deref the object.
                && string.Equals(criterion.Column.Name, this.selectedColumn))
            {
                // Returned rather than selected here, so Load can select it once all rows exist.
                return row;
            }
            return null;
        }

        /// <summary>
        /// Reacts only to a non-empty selection made by the user, outside Load, that names a
        /// different table than the current value. It copies the criteria, attaches a fresh Table
        /// of that name, fills its columns from the designer, and assigns the copy only if the
        /// resulting table differs from the old one. The assignment reloads the grid through
        /// OnValueChanged.
        /// </summary>
        private void HandleTableSelectionChanged(object sender, EventArgs e)
        {
            try
            {
                object item = this.uxTables.SelectedItem;

                string table = Convert.ToString(item);
                if (!this.isLoading && !string.IsNullOrEmpty(table))
                {
                    Criteria info = this.Value as Criteria;
                    if (info.Table == null || !string.Equals(table, info.Table.Name))
                    {
                        Criteria newInfo = new Criteria(info);
                        newInfo.Table = new Table(table);
                        this.RefreshTable(newInfo);
                        if (!newInfo.Table.IsEqualTo(info.Table))
                        {
                            this.Value = newInfo;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog so they do not escape the event handler.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Fetches the table list from the designer if it has none yet, then fills the columns of
        /// info's table.
        /// </summary>
        private void RefreshTable(Criteria info)
        {
            DataSourceTable table = null;
            if (this.Designer.DataSourceTables == null)
            {
                this.Designer.RefreshTables();
            }
            table = this.RefreshTable(info, table);
        }

        /// <summary>
        /// Looks for the first designer table whose name equals info.Table.Name, with a
        /// case-sensitive ==. It replaces the table's Columns with a new collection built from the
        /// data source's columns for it. For example, a matching table with three data source
        /// columns leaves three Column objects. With no list or no match, the columns are left
        /// untouched and null is returned.
        /// </summary>
        private DataSourceTable RefreshTable(Criteria info, DataSourceTable table)
        {
            if (this.Designer.DataSourceTables != null)
            {
                foreach (DataSourceTable item in this.Designer.DataSourceTables)
                {
                    if (item.Name == info.Table.Name)
                    {
                        table = item;
                        info.Table.Columns = new ColumnCollection();
                        foreach (DataSourceColumn dsc in this.Designer.DataSource.GetTableColumns(table))
                        {
                            info.Table.Columns.Add(new Column(dsc.Name, dsc.Type, dsc.ReadOnly));
                        }
                        break;
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Fills the combo box when it asks for its items: it refreshes the designer's tables, adds
        /// each table name through the event arguments, and records the data source id that
        /// RefreshContext later compares.
        /// </summary>
        private void HandleTablesDelayLoaded(object sender, ComboBoxEx.DelayLoadEventArgs e)
        {
            this.Designer.RefreshTables();

            this.uxTables.Items.Clear();
            foreach (DataSourceTable table in this.Designer.DataSourceTables)
            {
                e.Add(table.Name);
            }
            this.dataSourceAtTimeOfDataLoad = this.Context == null ? Guid.Empty.ToString() : ((DataActivityProxy)this.Context.Instance).DataSourceId;
        }

        /// <summary>
        /// Reloads the tables from the data source and rebuilds the current table's columns. If the
        /// rebuilt criteria differ, they become the new Value. Otherwise the table is selected
        /// again in the now-empty list. Both happen with isLoading raised, so no selection change
        /// is written back. Load, reached through a Value assignment, resets isLoading to false in
        /// its own finally.
        /// </summary>
        private void HandleRefreshClicked(object sender, EventArgs e)
        {
            try
            {
                this.isLoading = true;

                Cursor.Current = Cursors.WaitCursor;

                this.uxTables.IsDataLoaded = false;
                this.Designer.RefreshTables();

                this.uxTables.Items.Clear();

                Criteria info = (Criteria)this.Value;

                if (info.Table != null)
                {
                    Criteria newInfo = new Criteria(info);
                    newInfo.Table = new Table(info.Table.Name);
                    this.RefreshTable(newInfo);
                    if (!newInfo.IsEqualTo(info))
                    {
                        this.Value = newInfo;
                    }
                    else
                    {
                        string table = info.Table.Name;
                        this.uxTables.SelectItem(table, true);
                    }
                }
                // Value is read again here because it may have just been replaced. Its table is
                // pushed to the instance when the instance supports IActivityProxyEx.
                if (this.Context.Instance is IActivityProxyEx)
                {
                    ((IActivityProxyEx)this.Context.Instance).SetProperty("Table", ((Criteria)this.Value).Table);
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
            finally
            {
                this.isLoading = false;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// A table with more columns than there are criteria leaves room to add another. For
        /// example, 5 columns and 3 criteria enable Add, but 5 and 5 disable it. Edit and Remove
        /// need a selected row. The grid's enabled state ignores ReadOnly and depends only on
        /// having a designer data source and a table.
        /// </summary>
        private void UpdateEnabledStates()
        {
            Criteria info = (Criteria)this.Value;
            bool hasDataInstance = this.Designer != null && this.Designer.DataSource != null;
            bool hasTable = info != null && info.Table != null;
            bool hasUnusedColumns = hasTable && info.Table.Columns.Count > info.Count;

            this.uxTables.Enabled = hasDataInstance && !this.ReadOnly;
            this.uxRefresh.Enabled = hasDataInstance && !this.ReadOnly;
            this.uxAdd.Enabled = hasDataInstance && hasUnusedColumns != false && !this.ReadOnly;
            this.uxEdit.Enabled = hasDataInstance && this.uxCriteria.SelectedRows.Count > 0 && !this.ReadOnly;
            this.uxRemove.Enabled = hasDataInstance && this.uxCriteria.SelectedRows.Count > 0 && !this.ReadOnly;
            this.uxCriteria.Enabled = !hasDataInstance ? false : hasTable;
            this.uxTest.Enabled = hasDataInstance && hasTable != false && !this.ReadOnly;
        }

        /// <summary>
        /// Gives the value column every pixel the name column and a visible vertical scroll bar
        /// leave free. For example, a 300 px grid, a 120 px name column and a 17 px scroll bar give
        /// 300 - 120 - 17 - 3 = 160 as the value column's minimum width. The scroll bar is found as
        /// the grid's second child control when that control is a VScrollBar.
        /// </summary>
        private void UpdateValueColumnWidth()
        {
            int scrollBarWidth = 0;

            if (this.uxCriteria.Controls.Count > 1 && this.uxCriteria.Controls[1] is VScrollBar)
            {
                scrollBarWidth = this.uxCriteria.Controls[1].Visible ? this.uxCriteria.Controls[1].Width : 0;
            }

            try
            {
                // The -3 is to make sure that if we're close to the edge, the ValueColumn gets a "too-wide" width
                int fillAmount = this.uxCriteria.Width - this.uxColumnName.Width - scrollBarWidth - 3;
                // DataGridViewColumn.MinimumWidth rejects values below 2, so smaller results leave
                // the minimum as it was. Any exception from the setter goes to DiagnosticException
                // instead of escaping a resize.
                if (fillAmount > 2)
                {
                    this.uxValue.MinimumWidth = this.uxCriteria.Width - this.uxColumnName.Width - scrollBarWidth - 3;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.DiagnosticException(ex);
            }

            // Column index 1 is the value column, the second one added to the grid.
            this.uxCriteria.AutoResizeColumn(1, DataGridViewAutoSizeColumnMode.DisplayedCells);
        }

        private void uxCriteria_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Only width changes of the name column trigger a recalculation. Changes to the value
            // column itself, including the one made by UpdateValueColumnWidth, are ignored, so the
            // handler does not call itself again.
            if (e.Column == this.uxColumnName)
            {
                this.UpdateValueColumnWidth();
            }
        }

        /// <summary>
        /// Called when the value of the <see cref="EditPanelControlBase.Value"/> property has changed.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            // Every assignment to Value, including those made by this control's own handlers,
            // rebuilds the grid.
            this.Load();
        }
        private void HandleRemoveClicked(object sender, EventArgs e)
        {
            try
            {
                Criteria info = this.Value as Criteria;
                Criteria newInfo = new Criteria(info);
                // Uses the first selected row. The grid allows one selection, and the Remove
                // button is enabled only when a row is selected.
                Criterion old = this.uxCriteria.SelectedRows[0].Tag as Criterion;

                // Only when the designer accepts the removal is the first criterion in the copy
                // that IsEqualTo the removed one dropped and the copy assigned. Otherwise Value is
                // unchanged.
                if (this.Designer.RemoveCriterion((Criteria)this.Value, old))
                {
                    for (int pos = 0; pos < newInfo.Count; pos++)
                    {
                        Criterion criterion = newInfo[pos];
                        if (criterion.IsEqualTo(old))
                        {
                            newInfo.RemoveAt(pos);
                            this.Value = newInfo;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void HandleEditClicked(object sender, EventArgs e)
        {
            this.EditItem();
        }

        private void HandleAddClicked(object sender, EventArgs e)
        {
            this.AddItem();
        }

        private void AddItem()
        {
            try
            {
                Criteria info = (Criteria)this.Value;

                // Sets IsMarked on each Column object of the current table in place: true when a
                // grid row already uses that column name, false otherwise.
                foreach (Column column in info.Table.Columns)
                {
                    bool isMarked = false;
                    foreach (DataGridViewRow row in this.uxCriteria.Rows)
                    {
                        if (column.Name == ((Criterion)row.Tag).Column.Name)
                        {
                            isMarked = true;
                            break;
                        }
                    }

                    column.IsMarked = isMarked;

                }

                string dialogText = Resources.QueryActivity_AddCriterionDialogText;
                string dialogInstructions = Resources.QueryActivity_AddCriterionDialogInstructions;
                string dialogLinkValue = "Query Criteria";

                // Update activities get their own dialog text and link value. Every other instance
                // uses the query wording.
                if (this.Context.Instance is UpdateDataActivityProxy)
                {
                    dialogText = Resources.UpdateActivity_AddRowToUpdateDialogText;
                    dialogInstructions = Resources.UpdateActivity_AddRowToUpdateDialogInstructions;
                    dialogLinkValue = "Rows to Update";
                }

                Criterion newCriterion;
                Criteria newValue;
                if (this.Designer.AddNewCriterion(this, info, out newCriterion, dialogText, dialogInstructions, dialogLinkValue))
                {
                    // The designer can report success without returning a criterion. In that case
                    // nothing is added.
                    if (newCriterion != null)
                    {
                        newValue = new Criteria(info);
                        newValue.Add(newCriterion);

                        this.Value = newValue;
                        // Set after the assignment, so the Load that the assignment triggered has
                        // already run. Only a later Load selects this column's row.
                        this.selectedColumn = newCriterion.Column.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void EditItem()
        {
            try
            {
                string dialogText = Resources.QueryActivity_EditCriterionDialogText;
                string instructions = Resources.QueryActivity_EditCriterionDialogInstructions;
                string linkValue = "Query Criteria";

                if (this.Context.Instance is UpdateDataActivityProxy)
                {
                    dialogText = Resources.UpdateActivity_EditRowToUpdateDialogText;
                    instructions = Resources.UpdateActivity_EditRowToUpdateDialogInstructions;
                    linkValue = "Rows to Update";
                }

                Criteria criteria = (Criteria)this.Value;

                // The wait cursor is set on this control and restored in finally, even if the
                // dialog throws.
                this.Cursor = Cursors.WaitCursor;
                DataGridViewRow row = this.uxCriteria.SelectedRows[0];
                // A clone is edited, so a cancelled dialog leaves the criterion tagged on the row
                // unchanged.
                Criterion criterion = ((Criterion)row.Tag).Clone();
                // Recorded before Value is assigned below, so the Load that the assignment
                // triggers selects the edited row again.
                this.selectedColumn = criterion.Column.Name;

                if (this.Designer.EditCriterion(this, (Criteria)this.Value, criterion, dialogText, instructions, linkValue))
                {
                    // A new Criteria is built only when the dialog succeeded and the value
                    // differs. The criterion with the same column is found with IsEqualTo, given
                    // the new value, and the copy is assigned.
                    if (criterion.Value != ((Criterion)row.Tag).Value)
                    {
                        Criteria newCriteria = new Criteria(criteria);

                        for (int i = 0; i < newCriteria.Count; i++)
                        {
                            if (newCriteria[i].Column.IsEqualTo(criterion.Column))
                            {
                                if (!string.Equals(criterion.Value, newCriteria[i].Value))
                                {
                                    newCriteria[i].Value = criterion.Value;
                                    this.Value = newCriteria;
                                }

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Updates the layout of the Add, Remove, Edit buttons.
        /// </summary>
        protected virtual void UpdateButtonLayout()
        {
            // Splits the control width, minus the margins between the three buttons, into three
            // equal widths. For example, width 300, Add's inner margin 3, Edit's horizontal
            // margins 6 and Remove's inner margin 3 give (300 - 12) / 3 = 96 px each. Which side's
            // margins count depends on the RightToLeft setting.
            int buttonWidth;
            if (this.RightToLeft == RightToLeft.Yes)
            {
                buttonWidth = (this.Width - (this.uxAdd.Margin.Left + this.uxEdit.Margin.Horizontal + this.uxRemove.Margin.Right)) / 3;
            }
            else
            {
                buttonWidth = (this.Width - (this.uxAdd.Margin.Right + this.uxEdit.Margin.Horizontal + this.uxRemove.Margin.Left)) / 3;
            }
            this.uxAdd.Width = buttonWidth;
            this.uxEdit.Width = buttonWidth;
            this.uxRemove.Width = buttonWidth;

            // The buttons sit in one row below the grid, separated from it by the grid's bottom
            // margin and the Add button's top margin.
            int y = this.uxCriteria.Bottom + this.uxCriteria.Margin.Bottom + this.uxAdd.Margin.Top;
            if (this.RightToLeft == RightToLeft.Yes)
            {
                // In right-to-left layout, Add is flush with the right edge and Edit and Remove
                // follow leftward, each separated by the two facing margins.
                this.uxAdd.Location = new Point(this.Width - this.uxAdd.Width, y);
                this.uxEdit.Location = new Point(this.uxAdd.Left - this.uxAdd.Margin.Left - this.uxEdit.Margin.Right - this.uxEdit.Width, y);
                this.uxRemove.Location = new Point(this.uxEdit.Left - this.uxEdit.Margin.Left - this.uxRemove.Margin.Right - this.uxRemove.Width, y);
            }
            else
            {
                this.uxAdd.Location = new Point(0, y);
                this.uxEdit.Location = new Point(this.uxAdd.Right + this.uxAdd.Margin.Right + this.uxEdit.Margin.Left, y);
                this.uxRemove.Location = new Point(this.uxEdit.Right + this.uxEdit.Margin.Right + this.uxRemove.Margin.Left, y);
            }
        }

        private void HandleCriteriaClicked(object sender, EventArgs e)
        {
            // Wired to SelectionChanged, so Edit and Remove follow whether a row is selected.
            this.UpdateEnabledStates();
        }

        private void HandleTestClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                this.Designer.TestQuery(this, this.Value as Criteria);
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void HandleCriteriaDoubleClick(object sender, MouseEventArgs e)
        {
            // A double-click edits the selected row, or opens the add dialog when no row is
            // selected. It does nothing when read-only.
            if (!this.ReadOnly)
            {
                if (this.uxCriteria.Rows.GetRowCount(DataGridViewElementStates.Selected) > 0)
                {
                    this.EditItem();
                }
                else
                {
                    this.AddItem();
                }
            }
        }

        private void UpdateDropDownWidth()
        {
            // Keeps the drop-down list inside the control. For example, a combo box at left 10 in
            // a 250 px control with a 300 px drop-down is cut to 240 px.
            if (this.uxTables.Left + this.uxTables.DropDownWidth > this.Width)
            {
                this.uxTables.DropDownWidth = this.Width - this.uxTables.Left;
            }
        }

        private void uxTables_DropDown(object sender, EventArgs e)
        {
            this.UpdateDropDownWidth();
        }
        #region Disposal of resources

        /// <summary>
        /// Called when the control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The refresh image is disposed whatever the value of disposing, since it holds the
            // bitmap made from the icon in the constructor.
            if (uxRefresh.Image != null)
            {
                uxRefresh.Image.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CriteriaEditControl81));
            this.uxAdd = new System.Windows.Forms.Button();
            this.uxTables = new Obnevio.UI.ComboBoxEx();
            this.uxRemove = new System.Windows.Forms.Button();
            this.uxEdit = new System.Windows.Forms.Button();
            this.uxCriteria = new Obnevio.UI.DataGridViewEx();
            this.uxColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxTest = new System.Windows.Forms.LinkLabel();
            this.uxRefresh = new Obnevio.UI.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.uxCriteria)).BeginInit();
            this.SuspendLayout();
            // 
            // uxAdd
            // 
            resources.ApplyResources(this.uxAdd, "uxAdd");
            this.uxAdd.Name = "uxAdd";
            this.uxAdd.UseVisualStyleBackColor = true;
            this.uxAdd.Click += new System.EventHandler(this.HandleAddClicked);
            // 
            // uxTables
            // 
            resources.ApplyResources(this.uxTables, "uxTables");
            this.uxTables.DropDownMaxExtraWidth = 39;
            this.uxTables.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxTables.DropDownWidth = 211;
            this.uxTables.FormattingEnabled = true;
            this.uxTables.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxTables.IsDataLoaded = false;
            this.uxTables.Name = "uxTables";
            this.uxTables.ShouldDelayLoad = true;
            this.uxTables.ShowMessageBoxOnDelayLoadError = true;
            this.uxTables.UseDisplayNameAttributeToDisplay = false;
            this.uxTables.UserDelayLoadData = null;
            this.uxTables.ValueChangedTimerTick = 1000;
            this.uxTables.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleTableSelectionChanged);
            this.uxTables.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleTablesDelayLoaded);
            this.uxTables.DropDown += new System.EventHandler(this.uxTables_DropDown);
            // 
            // uxRemove
            // 
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.UseVisualStyleBackColor = true;
            this.uxRemove.Click += new System.EventHandler(this.HandleRemoveClicked);
            // 
            // uxEdit
            // 
            resources.ApplyResources(this.uxEdit, "uxEdit");
            this.uxEdit.Name = "uxEdit";
            this.uxEdit.UseVisualStyleBackColor = true;
            this.uxEdit.Click += new System.EventHandler(this.HandleEditClicked);
            // 
            // uxCriteria
            // 
            this.uxCriteria.AllowUserToAddRows = false;
            this.uxCriteria.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxCriteria, "uxCriteria");
            this.uxCriteria.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxCriteria.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxColumnName,
            this.uxValue});
            this.uxCriteria.CustomSecondarySortColumn = null;
            this.uxCriteria.CustomSecondarySortDescending = true;
            this.uxCriteria.CustomSortColumn = null;
            this.uxCriteria.CustomSortDescending = true;
            this.uxCriteria.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxCriteria.MultiSelect = false;
            this.uxCriteria.Name = "uxCriteria";
            this.uxCriteria.ReadOnly = true;
            this.uxCriteria.RowHeadersVisible = false;
            this.uxCriteria.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxCriteria.StandardTab = true;
            this.uxCriteria.UseAdvancedKeyNavigation = false;
            this.uxCriteria.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.uxCriteria_ColumnWidthChanged);
            this.uxCriteria.SelectionChanged += new System.EventHandler(this.HandleCriteriaClicked);
            this.uxCriteria.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.HandleCriteriaDoubleClick);
            // 
            // uxColumnName
            // 
            this.uxColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.ReadOnly = true;
            // 
            // uxTest
            // 
            resources.ApplyResources(this.uxTest, "uxTest");
            this.uxTest.Name = "uxTest";
            this.uxTest.TabStop = true;
            this.uxTest.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleTestClicked);
            // 
            // uxRefresh
            // 
            resources.ApplyResources(this.uxRefresh, "uxRefresh");
            this.uxRefresh.DisabledAlpha = ((byte)(200));
            this.uxRefresh.HotColor = System.Drawing.SystemColors.Control;
            this.uxRefresh.Name = "uxRefresh";
            this.uxRefresh.PressedColor = System.Drawing.SystemColors.ControlDark;
            this.uxRefresh.RightToLeftLayout = false;
            this.uxRefresh.Click += new System.EventHandler(this.HandleRefreshClicked);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxRefresh);
            this.Controls.Add(this.uxCriteria);
            this.Controls.Add(this.uxTest);
            this.Controls.Add(this.uxAdd);
            this.Controls.Add(this.uxTables);
            this.Controls.Add(this.uxRemove);
            this.Controls.Add(this.uxEdit);
            this.Name = "CriteriaEditControl81";
            ((System.ComponentModel.ISupportInitialize)(this.uxCriteria)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion

    }
}
