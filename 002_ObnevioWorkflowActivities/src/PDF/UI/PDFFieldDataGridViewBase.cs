namespace Obnevio.Workflow.Activities.PDF.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Obnevio.Collections;
    using Obnevio.UI;
    using Obnevio.Workflow.Activities.PDF.Field;
    using Obnevio.Workflow.ComponentModel;

    /// <summary>
    /// Base contrl for DataGrid View
    /// </summary>
    public abstract class PDFFieldDataGridViewBase : RtlUserControl, IPDFFieldControl, ISupportPaging
    {
        /// <summary>Justification of the code-analysis suppressions on designer-made code.</summary>
        protected const string DesignerGeneratedCodeMessageIdJustification = WinForms.Util.SuppressReasons.DesignerGeneratedCode;

        /// <summary>
        /// Type of column sorting
        /// </summary>
        private enum ColumnSortType
        {
            /// <summary>
            /// Tab order sorting
            /// </summary>
            TabOrder,

            /// <summary>
            /// Alphabetical, Accending
            /// </summary>
            AlphaAscending,

            /// <summary>
            ///  Alphabetical, Descending
            /// </summary>
            AlphaDescending
        }

        /// <summary>
        /// Field we are working on
        /// </summary>
        private PDFFieldProxyCollection pdfFields;

        /// <summary>
        /// Curent page
        /// </summary>
        private int currentPage = 1;

        /// <summary>
        /// Column sorting type
        /// </summary>
        private ColumnSortType columnSortOrder;

        /// <summary>
        /// Read Only control
        /// </summary>
        private bool readOnly;

        /// <summary>
        /// Document we are working on
        /// </summary>
        private IActivityProxyEx proxy;

        /// <summary>
        /// Selected fields on the document
        /// </summary>
        private List<string> selectedFields = new List<string>();

        /// <summary>
        /// Visible fields on the document
        /// </summary>
        private List<string> visibleFields = new List<string>();

        /// <summary>
        /// Line selected on current page
        /// </summary>
        private List<int> selectedRowsCache = new List<int>();

        /// <summary>
        /// Available rows loading
        /// </summary>
        private bool loading;

        /// <summary>
        ///  Initializes a new instance of the PDFFieldDataGridViewBase class.
        /// </summary>
        protected PDFFieldDataGridViewBase()
        {
        }

        /// <summary>
        ///  Initializes a new instance of the PDFFieldDataGridViewBase class.
        /// </summary>
        /// <param name="proxy">The activity proxy of the PDF Document</param>
        protected PDFFieldDataGridViewBase(IActivityProxyEx proxy)
        {
            // The proxy is required because the cells created for fields are built from it.
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy");
            }

            this.proxy = proxy;
        }

        /// <summary>
        /// Gets the DataGriView control we use
        /// </summary>
        protected abstract DataGridView DataGridView { get; }

        /// <summary>
        /// Gets the index of the column used for toggle
        /// </summary>
        protected abstract int ToggleColumnIndex { get; }

        /// <summary>
        /// Gets the index of the column used for name display
        /// </summary>
        protected abstract int NameColumnIndex { get; }

        /// <summary>
        /// Gets the field we are working on
        /// </summary>
        protected PDFFieldProxyCollection PDFFields
        {
            get
            {
                return this.pdfFields;
            }
        }

        /// <summary>
        /// Gets the document we are working on
        /// </summary>
        protected IActivityProxyEx Proxy
        {
            get
            {
                return this.proxy;
            }
        }

        /// <summary>
        /// Gets the selected rows
        /// </summary>
        protected System.Collections.ObjectModel.ReadOnlyCollection<int> SelectedRowsCache
        {
            get
            {
                return selectedRowsCache.AsReadOnly();
            }
        }


        /// <summary>
        /// Create the cell for the row we met
        /// </summary>
        /// <param name="pdfField">Field we met</param>
        /// <param name="forReader">True when apply to reader </param>
        /// <returns>Cell we create</returns>
        protected DataGridViewCell CreateDataGridViewCellForField(PDFFieldProxy pdfField, bool forReader)
        {
            return PDFFieldDataGridViewCellFactory.CreateDataGridViewCellForField(pdfField, this.proxy, this.readOnly, forReader);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        /// <param name="disposing">Should dispose explicitly</param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed before the base class disposes the child grid. DetachEvents
            // checks that the grid is not null.
            DetachEvents();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Update the internal cache based on the current selections
        /// </summary>
        protected virtual void DataGridViewSelectionChangedCore()
        {
            this.UpdateSelectedFields();
        }

        /// <summary>
        /// Add called back
        /// </summary>
        protected virtual void AttachEvents()
        {
            this.DataGridView.DragDrop += new DragEventHandler(DataGridViewDragDrop);
            this.DataGridView.Leave += new EventHandler(DataGridViewLeave);
            this.DataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(DataGridViewCellMouseDown);
            this.DataGridView.CellContentClick += new DataGridViewCellEventHandler(DataGridViewCellContentClick);
            this.DataGridView.CellValueChanged += new DataGridViewCellEventHandler(DataGridViewCellValueChanged);
            this.DataGridView.CurrentCellDirtyStateChanged += new EventHandler(DataGridViewCurrentCellDirtyStateChanged);
            this.DataGridView.ColumnHeaderMouseDoubleClick += new DataGridViewCellMouseEventHandler(ToggleSortType);
            this.DataGridView.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(ToggleSortType);
            this.DataGridView.SortCompare += new DataGridViewSortCompareEventHandler(SortCompare);
            this.DataGridView.SelectionChanged += new EventHandler(DataGridViewSelectionChanged);
            this.DataGridView.GotFocus += new EventHandler(DataGridViewSelectionChanged);
            this.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridViewCellFormatting);
        }

        /// <summary>
        /// Remove called back
        /// </summary>
        protected virtual void DetachEvents()
        {
            if (this.DataGridView != null)
            {
                this.DataGridView.DragDrop -= new DragEventHandler(DataGridViewDragDrop);
                this.DataGridView.Leave -= new EventHandler(DataGridViewLeave);
                this.DataGridView.CellMouseDown -= new DataGridViewCellMouseEventHandler(DataGridViewCellMouseDown);
                this.DataGridView.CellContentClick -= new DataGridViewCellEventHandler(DataGridViewCellContentClick);
                this.DataGridView.CellValueChanged -= new DataGridViewCellEventHandler(DataGridViewCellValueChanged);
                this.DataGridView.CurrentCellDirtyStateChanged -= new EventHandler(DataGridViewCurrentCellDirtyStateChanged);
                this.DataGridView.ColumnHeaderMouseDoubleClick -= new DataGridViewCellMouseEventHandler(ToggleSortType);
                this.DataGridView.ColumnHeaderMouseClick -= new DataGridViewCellMouseEventHandler(ToggleSortType);
                this.DataGridView.SortCompare -= new DataGridViewSortCompareEventHandler(SortCompare);
                this.DataGridView.SelectionChanged -= new EventHandler(DataGridViewSelectionChanged);
                this.DataGridView.GotFocus -= new EventHandler(DataGridViewSelectionChanged);
                this.DataGridView.CellFormatting -= new DataGridViewCellFormattingEventHandler(DataGridViewCellFormatting);
            }
        }

        /// <summary>
        /// Gets whether this control has rows
        /// </summary>
        internal bool HasRows
        {
            get
            {
                return this.DataGridView.Rows.Count > 0;
            }
        }

        /// <summary>
        /// Toggle the sorting type
        /// </summary>
        /// <param name="sender">caller</param>
        /// <param name="e">Arguments</param>
        private void ToggleSortType(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn column = this.DataGridView.Columns[e.ColumnIndex];

            // skip if not sortable
            if (column.SortMode == DataGridViewColumnSortMode.NotSortable)
            {
                return;
            }

            // Each header click moves through the cycle TabOrder, then AlphaAscending, then
            // AlphaDescending, then back to TabOrder.
            if (this.columnSortOrder == ColumnSortType.TabOrder)
            {
                this.columnSortOrder = ColumnSortType.AlphaAscending;
                column.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                this.DataGridView.Sort(column, ListSortDirection.Ascending);
            }
            else if (this.columnSortOrder == ColumnSortType.AlphaAscending)
            {
                this.columnSortOrder = ColumnSortType.AlphaDescending;
                column.HeaderCell.SortGlyphDirection = SortOrder.Descending;
                this.DataGridView.Sort(column, ListSortDirection.Descending); ;
            }
            else
            {
                this.columnSortOrder = ColumnSortType.TabOrder;
                column.HeaderCell.SortGlyphDirection = SortOrder.None;
                // In TabOrder mode the sort direction is ascending, but SortCompare replaces the
                // name comparison with the fields' tab order.
                this.DataGridView.Sort(column, ListSortDirection.Ascending);
            }

            this.DataGridView.Refresh();
        }

        /// <summary>
        /// Called when need to compare two columns
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            // Only TabOrder mode is handled here. In the alphabetical modes, Handled stays false,
            // so the grid's default value comparison applies.
            if (this.columnSortOrder == ColumnSortType.TabOrder)
            {
                PDFFieldProxy first = this.DataGridView[this.NameColumnIndex, e.RowIndex1].Tag as PDFFieldProxy;
                PDFFieldProxy second = this.DataGridView[this.NameColumnIndex, e.RowIndex2].Tag as PDFFieldProxy;
                if (first != null && second != null)
                {
                    // This applies only when both name cells carry a PDFFieldProxy in Tag.
                    // Otherwise the default comparison is used for that pair.
                    e.SortResult = PDFFieldProxy.Comparer.CompareField(first, second, PDFFieldProxyCompareOptions.FieldTabOrder);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Update the slected fields in local cache
        /// </summary>
        private void UpdateSelectedFields()
        {
            this.selectedFields.Clear();
            foreach (DataGridViewRow row in this.DataGridView.SelectedRows)
            {
                this.selectedFields.Add((string)row.Tag);
            }

            OnFieldsSelectionChanged();
        }

        /// <summary>
        /// Called when need to notify we are dirty
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewCurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Checkbox edits are committed at once so that CellValueChanged fires on the click
            // itself, rather than when the cell loses focus.
            if (this.DataGridView.CurrentCell is DataGridViewCheckBoxCell)
            {
                this.DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Called when need to format the cell (e.g. display different color to indicate it is not usable or usable)
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (this.DataGridView.Columns[e.ColumnIndex].GetType() == typeof(DataGridViewLinkColumn))
            {
                DataGridViewRow row = this.DataGridView.Rows[e.RowIndex];
                if (row.Selected)
                {
                    ((DataGridViewLinkCell)row.Cells[e.ColumnIndex]).LinkColor = System.Drawing.SystemColors.HighlightText;
                }
                else
                {
                    if (this.ReadOnly)
                    {
                        ((DataGridViewLinkCell)row.Cells[e.ColumnIndex]).LinkColor = System.Drawing.Color.Gray;
                    }
                    else
                    {
                        ((DataGridViewLinkCell)row.Cells[e.ColumnIndex]).LinkColor = ((DataGridViewLinkColumn)this.DataGridView.Columns[e.ColumnIndex]).LinkColor;
                    }
                }
            }
        }

        /// <summary>
        /// Called when leaving this control
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewLeave(object sender, EventArgs e)
        {
            if (this.DataGridView != null && this.DataGridView.CurrentCell != null)
            {
                // On leaving, the current cell moves to the name column of the same row. This ends
                // any edit in another column.
                this.DataGridView.CurrentCell = this.DataGridView[this.NameColumnIndex, this.DataGridView.CurrentCell.RowIndex];
            }
        }

        /// <summary>
        /// Called when need to change the selection
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewSelectionChanged(object sender, EventArgs e)
        {
            // loading is true between OnBeforeAddRows and OnAfterAddRows. This stops bulk row
            // changes from rebuilding the selection and notifying listeners for each row.
            if (!this.loading)
            {
                this.DataGridViewSelectionChangedCore();

                // when selection change, refresh the grid to avoid drawing issue
                this.DataGridView.Refresh();
            }
        }

        /// <summary>
        /// Called when cell value changed
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == this.NameColumnIndex)
            {
                this.AdjustColumnWidth();
            }

            DataGridViewCellValueChangedCore(e);
        }

        /// <summary>
        /// Called when need to drag and drop
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewDragDrop(object sender, DragEventArgs e)
        {
            if (this.readOnly)
            {
                return;
            }

            // The selection handler is detached so that ClearSelection and the per-field toggles
            // below do not each trigger UpdateSelectedFields and a refresh. It is reattached only
            // after one final update at the end.
            this.DataGridView.SelectionChanged -= DataGridViewSelectionChanged;
            this.DataGridView.ClearSelection();

            DataGridViewSelectedRowCollection rows = (DataGridViewSelectedRowCollection)e.Data.GetData(typeof(DataGridViewSelectedRowCollection));
            foreach (DataGridViewRow row in rows)
            {
                PDFFieldProxy pdfField = this.PDFFields.Find(x => x.Name == (string)row.Tag);
                if (pdfField != null)
                {
                    // A drop into this grid gives each field the opposite of ForAddingFields,
                    // which is the value that makes AddDataGridViewRows show it here. This is the
                    // reverse of SelectFocusedFields, which sets ForAddingFields and so moves the
                    // fields out of this grid.
                    pdfField.Selected = !this.ForAddingFields;
                }
            }

            // Order matters here. The field states change first, then listeners hear the status
            // change, and only then is selectedFields rebuilt from whatever rows the grid still
            // has selected.
            this.selectedFields.Clear();
            OnFieldsStatusChanged();
            this.UpdateSelectedFields();
            this.DataGridView.SelectionChanged += new EventHandler(DataGridViewSelectionChanged);
        }

        /// <sumary>
        /// When mouse down, we save the selected rows so we can restore later.
        /// With multiselect listviews, when you're dragging items, you can accidently cause the
        /// wrong items to be selected. This saves the selected items so we give the proper ones
        /// to the drag function.
        /// <sumary/>
        private void DataGridViewCellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The selection is captured at mouse down, before the grid changes it in response to
            // the click. A later drag or toggle then acts on the rows the user had selected.
            this.RefreshSelectedRowsCache();
        }

        /// <summary>
        /// Refresh the selected rows cache
        /// </summary>
        protected void RefreshSelectedRowsCache()
        {
            // When the control is read-only, the cache is left unchanged.
            if (this.readOnly)
            {
                return;
            }

            selectedRowsCache.Clear();
            foreach (DataGridViewRow row in this.DataGridView.SelectedRows)
            {
                selectedRowsCache.Add(row.Index);
            }
        }

        /// <summary>
        /// Called when cell content of this control is clicked
        /// </summary>
        /// <param name="sender">Caller</param>
        /// <param name="e">Arguments</param>
        private void DataGridViewCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == ToggleColumnIndex && e.RowIndex >= 0)
            {
                // save the state information to learn if its shift-clicking
                if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    // With Shift held, the grid has already extended the selection by the time
                    // this runs, so the cache is refreshed to include the whole range.
                    RefreshSelectedRowsCache();
                }

                // call even its not selected
                SelectFocusedFields(e.RowIndex);
            }
        }

        /// <summary>
        /// Select rows
        /// </summary>
        /// <param name="currentRowIndex">Row we use as context</param>
        protected void SelectFocusedFields(int currentRowIndex)
        {
            if (this.readOnly)
            {
                return;
            }

            // If the clicked row is not part of the selection cached at mouse down, only that row
            // is acted on. Otherwise the whole cached multi-selection is acted on, so a click
            // inside a multi-selection moves every selected row.
            if (!this.SelectedRowsCache.Contains(currentRowIndex))
            {
                selectedRowsCache.Clear();
                selectedRowsCache.Add(currentRowIndex);
            }

            // The selection handler is detached for the same reason as in the drop handler and is
            // reattached at the end. The cache is read by index, so the rows must not be removed
            // or resorted while this loop runs.
            this.DataGridView.SelectionChanged -= DataGridViewSelectionChanged;
            for (int i = 0; i < selectedRowsCache.Count; i++)
            {
                DataGridViewRow row = this.DataGridView.Rows[selectedRowsCache[i]];
                PDFFieldProxy pdfField = this.PDFFields.Find(x => x.Name == (string)row.Tag);
                if (pdfField != null)
                {
                    // The row indexes in selectedRowsCache refer to the grid as it was when the
                    // cache was last refreshed. Each one must still be a valid row index, or the
                    // indexer throws.
                    pdfField.Selected = this.ForAddingFields;
                }
            }

            this.selectedFields.Clear();
            OnFieldsStatusChanged();
            this.UpdateSelectedFields();
            this.DataGridView.SelectionChanged += new EventHandler(DataGridViewSelectionChanged);
        }

        /// <summary>
        /// Occurs when the selected field is changed
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> FieldsSelectionChanged;

        /// <summary>
        /// Occurs when the selected field status is changed
        /// </summary>
        public event EventHandler<FieldsChangedEventArgs> FieldsStatusChanged;

        /// <summary>
        /// Gets the selected rows
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> SelectedFields
        {
            get
            {
                return this.selectedFields.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets a value indicates whether this control is readonly
        /// </summary>
        public virtual bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }

            set
            {
                if (this.readOnly != value)
                {
                    this.readOnly = value;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this control can resize name column width
        /// </summary>
        public virtual bool AutoResizeColumnWidth
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Initialize control with visible fields on current page
        /// </summary>
        /// <param name="pdfFields">Fields we are initializing for</param>
        public void Initialize(PDFFieldProxyCollection pdfFields)
        {
            if (pdfFields == null)
            {
                // A null argument is replaced by an empty collection, so PDFFields is never null
                // after Initialize.
                this.pdfFields = new PDFFieldProxyCollection();
            }
            else
            {
                this.pdfFields = pdfFields;
            }

            this.AddDataGridViewRows();
            this.UpdateLayout();
            // Events are attached only after the first rows are added and the layout is set, so
            // the initial load raises no handlers.
            AttachEvents();
        }

        /// <summary>
        /// Update the control based on field selection
        /// </summary>
        /// <param name="fieldsSelection">Fields selection</param>
        /// <param name="lastSelected">The field that should be scrol into view</param>
        public void UpdateControlBasedOnFieldsSelection(System.Collections.ObjectModel.ReadOnlyDictionary<string, bool> fieldsSelection, string lastSelected)
        {
            foreach (DataGridViewRow row in DataGridView.Rows)
            {
                // fieldsSelection must contain the tag of every row in the grid, or its indexer
                // throws.
                row.Selected = fieldsSelection[(string)row.Tag];
                if (lastSelected != null && (string)row.Tag == lastSelected)
                {
                    // When several rows match lastSelected, the last match decides the scroll
                    // position.
                    DataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                }
            }
        }

        /// <summary>
        /// Update the fields that this control should display
        /// </summary>
        /// <param name="adding">Whether the caller is in Adding stage</param>
        public void UpdateVisibleFields(bool adding)
        {
            DataGridViewAutoSizeColumnMode[] stateInfo = OnBeforeAddRows();

            // Any pending edit is ended before rows are removed or added below.
            this.DataGridView.EndEdit();

            // used for keyboard navigation
            bool set = false;
            DataGridViewCell toEdit = null;

            foreach (PDFFieldProxy pdfField in pdfFields)
            {
                // Only fields on the current page are reconciled; rows for other pages are never
                // touched here.
                if (pdfField.Page != this.currentPage)
                {
                    continue;
                }

                // visibleFields must stay in step with the grid rows; every add and remove below
                // updates both together.
                bool hasRow = visibleFields.Contains(pdfField.Name);

                // add but the field selected or read but not selected
                if (hasRow == pdfField.Selected == ForAddingFields)
                {
                    // The test above parses as (hasRow == pdfField.Selected) == ForAddingFields,
                    // so it passes exactly when the grid's row state disagrees with the rule "show
                    // a field when Selected != ForAddingFields". For example, with ForAddingFields
                    // true, Selected true and hasRow true, it gives (true == true) == true, and
                    // this branch removes the row. With ForAddingFields true, Selected false and
                    // hasRow false, it gives (false == false) == true, and the else branch adds
                    // the row. Fields whose row state already matches the rule are left alone.
                    if (pdfField.Selected == ForAddingFields)
                    {
                        // remove
                        DataGridViewRow row = GetRowByTag(pdfField.Name);
                        if (row != null)
                        {
                            DataGridView.Rows.Remove(row);
                            visibleFields.Remove(pdfField.Name);
                        }
                    }
                    else
                    {
                        int index = AddRow(pdfField);
                        visibleFields.Add(pdfField.Name);

                        // select as focused
                        DataGridView.Rows[index].Selected = true;
                        // Only the first added row becomes the current cell and the scroll target,
                        // while every added row is selected.
                        if (!set)
                        {
                            if (ForAddingFields)
                            {
                                if (!adding)
                                {
                                    toEdit = DataGridView[NameColumnIndex, index];
                                    DataGridView.CurrentCell = toEdit;
                                }
                            }
                            else
                            {
                                if (adding)
                                {
                                    toEdit = DataGridView[ValueFieldIndexer, index];
                                    DataGridView.CurrentCell = toEdit;
                                }
                            }

                            set = true;
                        }
                    }
                }
            }

            // Focus and editing happen only when a row was added and the caller's stage differs
            // from this grid's role. For example, when adding is true and this is the non-adding
            // grid, the value cell of the new row is opened for editing.
            if (set && this.ForAddingFields != adding)
            {
                this.DataGridView.Focus();

                // auto open for editing
                // It causes a duplication navigation issue when auto open for editing.
                // so for review we disable this convenient functionality
                if (!ForAddingFields)
                {
                    this.DataGridView.BeginEdit(true);
                }

                DataGridViewSelectionChangedCore();
            }

            // resort if we need to
            this.DataGridView.Sort(this.DataGridView.Columns[NameColumnIndex], this.columnSortOrder == ColumnSortType.AlphaDescending ? ListSortDirection.Descending : ListSortDirection.Ascending);

            // ensure visible when using Keyboard navigation
            if (toEdit != null)
            {
                // This runs after the sort, so toEdit.RowIndex is the row's sorted position.
                this.DataGridView.FirstDisplayedScrollingRowIndex = toEdit.RowIndex;
            }

            OnAfterAddRows(stateInfo);

            this.DataGridView.RefreshEdit();
        }

        /// <summary>
        /// Update control layout
        /// </summary>
        protected abstract void UpdateLayout();

        /// <summary>
        /// Add a row for the field
        /// </summary>
        /// <param name="pdfField">The field we need to add</param>
        /// <returns>The index of the added row</returns>
        protected abstract int AddRow(PDFFieldProxy pdfField);

        /// <summary>
        /// Gets the indexer for the target value field of this control. When set, the value
        /// field of this control is the only field allowed to modify, and the corresponding 
        /// automatic task when onFieldSelect or onFieldsSelect will be ignored.
        /// </summary>
        protected abstract string ValueFieldIndexer { get; }

        /// <summary>
        /// Gets a value indicating whether this control is for adding fields
        /// </summary>
        protected abstract bool ForAddingFields { get; }

        /// <summary>
        /// Get desired height of this control
        /// </summary>
        /// <returns>The height this control suggests</returns>
        public int GetDesiredHeight()
        {
            return this.DataGridView.PreferredSize.Height;
        }

        /// <summary>
        /// Called when value changed for this control
        /// </summary>
        /// <param name="e">Arguments</param>
        protected abstract void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e);

        /// <summary>
        /// Get specific row
        /// </summary>
        /// <param name="name">Tag of the row</param>
        /// <returns>Retrieved row</returns>
        private DataGridViewRow GetRowByTag(string name)
        {
            foreach (DataGridViewRow row in DataGridView.Rows)
            {
                if ((string)row.Tag == name)
                {
                    return row;
                }
            }

            return null;
        }

        /// <summary>
        /// This method will cause the user to automatically edit they can continue typing.
        /// </summary>
        public void BeginEditFieldOnControl()
        {
            // do nothing for non-edit control
            if (string.IsNullOrEmpty(this.ValueFieldIndexer))
            {
                return;
            }

            // At least one row must be selected; with none, the index is -1 and the collection
            // throws. The last entry in SelectedRows is the row that receives the edit.
            DataGridViewRow row = this.DataGridView.SelectedRows[this.DataGridView.SelectedRows.Count - 1];
            this.DataGridView.CurrentCell = row.Cells[ValueFieldIndexer];
            this.DataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Add visible fields
        /// </summary>
        protected void AddDataGridViewRows()
        {
            DataGridViewAutoSizeColumnMode[] stateInfo = OnBeforeAddRows();
            // visibleFields is rebuilt from scratch, so the grid must hold no rows from an earlier
            // fill when this is called.
            this.visibleFields.Clear();
            foreach (PDFFieldProxy pdfField in PDFFields)
            {
                // A field is shown here when it is on the current page and its Selected value
                // differs from ForAddingFields.
                if ((pdfField.Page == this.CurrentPage) && pdfField.Selected != this.ForAddingFields)
                {
                    this.visibleFields.Add(pdfField.Name);
                    AddRow(pdfField);
                }
            }

            OnAfterAddRows(stateInfo);
        }

        private DataGridViewAutoSizeColumnMode[] OnBeforeAddRows()
        {
            // This must be paired with OnAfterAddRows, which clears loading and restores the
            // column auto-size modes returned here.
            loading = true;
            this.DataGridView.SuspendLayout();
            DataGridViewAutoSizeColumnMode[] columnWidthChanged;
            this.DataGridView.SuspendColumnAutoSizing(out columnWidthChanged);

            return columnWidthChanged;
        }

        private void OnAfterAddRows(DataGridViewAutoSizeColumnMode[] stateInfo)
        {
            // The name column is sized while column auto-sizing is still suspended. The saved
            // modes are restored only after layout resumes.
            AdjustColumnWidth();
            this.DataGridView.ResumeLayout();
            this.DataGridView.ResumeColumnAutoSizing(stateInfo);
            loading = false;
        }

        /// <summary>
        /// Adjust the column width to appropriate size
        /// </summary>
        public void AdjustColumnWidth()
        {
            // Derived controls can turn off resizing by overriding AutoResizeColumnWidth.
            // Otherwise this runs after every bulk add and every edit of the name column.
            if (!AutoResizeColumnWidth)
            {
                return;
            }

            // get the column we manage
            DataGridViewColumn column = this.DataGridView.Columns[NameColumnIndex];

            int scrollBarWidth = 0;
            // The scroll bar width is subtracted only when the grid's second child control is a
            // visible VScrollBar; otherwise nothing is subtracted.
            if (this.DataGridView.Controls.Count > 1 && this.DataGridView.Controls[1] is VScrollBar)
            {
                scrollBarWidth = this.DataGridView.Controls[1].Visible ? this.DataGridView.Controls[1].Width : 0;
            }

            // get the width without horizontal scroll bar
            int width = this.Parent.Width - scrollBarWidth - 5;

            // exclude width from columns not managed
            foreach (DataGridViewColumn c in DataGridView.Columns)
            {
                if (c.Index != NameColumnIndex && c.Visible)
                {
                    width -= c.MinimumWidth;
                }
            }

            // Calculate return width
            this.DataGridView.AutoResizeColumn(NameColumnIndex, DataGridViewAutoSizeColumnMode.AllCells);

            // let it fit in header
            column.MinimumWidth = column.HeaderCell.PreferredSize.Width;

            // set width to width, it will not smaller than smallest width
            if (column.Width > width)
            {
                column.Width = width;
            }
        }

        /// <summary>
        /// Called when selection changed
        /// </summary>
        protected virtual void OnFieldsSelectionChanged()
        {
            EventHandler<SelectionChangedEventArgs> handler = this.FieldsSelectionChanged;
            // Listeners are told only while focus is inside this control, so selection changes
            // made from code elsewhere do not echo back. The current row's tag is sent, or null
            // when there is no current row.
            if (handler != null && this.ContainsFocus)
            {
                if (this.DataGridView != null && this.DataGridView.CurrentRow != null)
                {
                    handler(DataGridView, new SelectionChangedEventArgs(this.DataGridView.CurrentRow.Tag as string));
                }
                else
                {
                    handler(DataGridView, new SelectionChangedEventArgs(null));
                }
            }
        }

        /// <summary>
        /// Called when status changed
        /// </summary>
        protected virtual void OnFieldsStatusChanged()
        {
            EventHandler<FieldsChangedEventArgs> handler = this.FieldsStatusChanged;
            if (handler != null)
            {
                // Listeners receive ForAddingFields, which tells them which grid's fields changed.
                handler(DataGridView, new FieldsChangedEventArgs(this.ForAddingFields));
            }
        }

        /// <summary>
        /// Gets Current page number
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return this.currentPage;
            }
        }

        /// <summary>
        /// Update control when page changed
        /// </summary>
        /// <param name="page">New page number</param>
        public void UpdateControlBasedOnPage(int page)
        {
            // Asking for the page already shown does nothing.
            if (this.currentPage != page)
            {
                this.currentPage = page;
                // The old page's rows are cleared first. AddDataGridViewRows then resets
                // visibleFields and adds the rows for the new page.
                this.DataGridView.Rows.Clear();
                AddDataGridViewRows();
            }
        }
    }
}
