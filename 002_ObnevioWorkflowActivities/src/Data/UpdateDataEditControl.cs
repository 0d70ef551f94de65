using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project.Data;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Data
{
    /// <summary>
    /// Edit controls for a <see cref="UpdateDataActivityProxy"/>
    /// </summary>
    public class UpdateDataEditControl : Obnevio.UI.EditPanel.EditPanelControlBase, ICustomSelectionFocus
    {
        private bool initialized = false;
        private DataSourceDesigner designer;
        private string selectedColumn = null;

        private IContainer components = null;
        private DataGridViewEx uxUpdateColumns;
        private Button uxAdd;
        private Button uxRemove;
        private Button uxEdit;
        private DataGridViewTextBoxColumn uxColumnName;
        private DataGridViewTextBoxColumn uxValue;

        /// <summary>
        /// Creates a new instance of this edit control
        /// </summary>
        public UpdateDataEditControl()
        {
            InitializeComponent();

            // Set only after InitializeComponent, so the Resize events raised while the designer
            // code sizes the control skip layout work on buttons and columns not yet in place.
            initialized = true;

            uxUpdateColumns.StandardEnter = true;

            //design
            UpdateButtonLayout();
        }

        /// <summary>
        /// Gets the data source designer for this control
        /// </summary>
        protected virtual DataSourceDesigner Designer
        {
            get
            {
                // The designer is cached until the context changes; RefreshContext and
                // OnContextChanged clear it so the next read fetches it from the new proxy.
                if (designer == null && Context != null)
                {
                    // We cast to a data activity proxy in order to access the designer.
                    DataActivityProxy proxy = Context.Instance as DataActivityProxy;
                    if (proxy != null)
                        designer = proxy.Designer;
                }

                return designer;
            }
        }

        void ICustomSelectionFocus.SetSelectionFocus(bool fromBack)
        {
            uxAdd.Focus();
        }

        /// <summary>
        /// Performs initialization in the edit control based on current event activity and workflow
        /// context before the edit control is displayed to users.
        /// </summary>
        public override void Load()
        {
            // Value is cast directly, so this assumes the edited property always holds a Criteria;
            // a null Value fails at the Table check below.
            Criteria updateColumns = (Criteria)Value;

            // Get a lookup of column names in the table so that columns etc not found
            // in table can be flagged
            HashSet<string> lookup = new HashSet<string>();
            // With no table or an unnamed table the lookup stays empty, so every row is flagged as
            // not found in the table.
            if (updateColumns.Table != null && !String.IsNullOrEmpty(updateColumns.Table.Name))
            {
                Display<Table> disp = new Display<Table>(updateColumns.Table, updateColumns.Table.Name);
                foreach (Column c in updateColumns.Table.Columns)
                {
                    lookup.Add(c.Name);
                }
            }

            // The grid is rebuilt from scratch on every load, including after each Value change,
            // so rows never carry stale state between loads.
            uxUpdateColumns.Rows.Clear();

            DataGridViewRow firstRow = null;
            foreach (Criterion i in updateColumns)
            {
                // AddItem returns a row only when its column matches selectedColumn; if several
                // match, the last one wins.
                DataGridViewRow r = AddItem(i, lookup.Contains(i.Column.Name));
                if (r != null)
                    firstRow = r;
            }

            UpdateEnabledStates();
            UpdateValueColumnWidth();

            // Select the row of the previously selected column, if any.

            if (firstRow != null)
                firstRow.Selected = true;
        }

        /// <summary>
        /// Called whenever the current context has changed.  This method may be
        /// called before <see cref="ComponentModel.EditControlBase.Load"/>.
        /// </summary>
        public override void RefreshContext()
        {
            base.RefreshContext();
            // Cleared before UpdateEnabledStates so the button states are computed against the
            // designer of the new context, not a cached one.
            designer = null;
            UpdateEnabledStates();
        }

        /// <summary>
        /// Invoked when the edit control should display the value of the property.
        /// </summary>
        public override void EditProperty()
        {
            uxAdd.Focus();
        }

        /// <summary>
        /// Invoked when the edit control should display the value of the property.
        /// </summary>
        public override void EditValue()
        {
            // Pressing enter on a focused button moves on to the next property; otherwise focus
            // lands on the add button.
            if (uxAdd.Focused || uxEdit.Focused || uxRemove.Focused)
                SelectNextProperty();
            else if (uxUpdateColumns.ContainsFocus)
                uxAdd.Focus();
            else
                uxAdd.Focus();
        }

        /// <summary>
        /// Invoked whenever the current context changes.
        /// </summary>
	    protected override void OnContextChanged()
        {
            designer = null;
            // A remembered selection belongs to the previous activity, so it is dropped to avoid
            // selecting a same-named column in a different table.
            selectedColumn = null;
            base.OnContextChanged();
        }

        /// <summary>
        /// Called when the value of the RightToLeft property has changed on this control.
        /// Updates the buttons based upon the RTL setting.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            UpdateButtonLayout();
        }

        /// <summary>
        /// Raises the ResizeEvent
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> describing the event arguments</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (initialized)
            {
                UpdateButtonLayout();
                UpdateValueColumnWidth();
            }
        }

        /// <summary>
        /// Sets up the layout based on read only state
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            UpdateEnabledStates();
            // Read-only hides the buttons, so the grid grows down to the buttons' bottom edge;
            // otherwise it stops 6 pixels above them.
            uxUpdateColumns.Height = ReadOnly ? uxAdd.Bottom - uxUpdateColumns.Top :
                                                uxAdd.Top - uxUpdateColumns.Top - 6;

            uxAdd.Visible = !ReadOnly;
            uxEdit.Visible = !ReadOnly;
            uxRemove.Visible = !ReadOnly;
        }

        /// <summary>
        /// Adds one criterion item to the list view
        /// </summary>
        /// <param name="criterion">The criterion to add</param>
        /// <param name="isInTable">True if the column is a member of the
        ///  table, otherwise false.</param>
        /// <returns>The corresponding list view item if it was selected, else
        ///  null</returns>
        protected virtual DataGridViewRow AddItem(Criterion criterion, bool isInTable)
        {
            int newIndex = uxUpdateColumns.Rows.Add(new object[] { criterion.Column, criterion.Value });
            DataGridViewRow row = uxUpdateColumns.Rows[newIndex];
            // The tag keeps the criterion itself so edit and remove can find it from the selected
            // row.
            row.Tag = criterion;

            //If we don't clear the error text and the value is not in a table.
            //DataGridViewRow errorText will keep its value even if we remove the criterion from UpdateColumns
            row.Cells[uxColumnName.Index].ErrorText = isInTable ? null :
                String.Format("Column '{0}' is not found in the table.", criterion.Column.Name);

            UpdateEnabledStates();
            UpdateValueColumnWidth();

            if (criterion.Column != null && String.Equals(criterion.Column.Name, selectedColumn))
                return row;
            else
                return null;
        }

        /// <summary>
        /// Updates the enabled / disabled state of add, edit, and remove buttons
        /// </summary>
	    private void UpdateEnabledStates()
        {
            Criteria updateColumns = (Criteria)Value;

            bool connectionEstablished = Designer != null && Designer.DataSource != null;
            bool haveTable = updateColumns != null && updateColumns.Table != null;

            // Add stays enabled only while the table has more columns than there are update
            // columns, e.g. 5 columns and 4 chosen leaves one to add.
            bool anyUpdateColumnsLeft = haveTable && updateColumns.Table.Columns.Count > updateColumns.Count;

            uxAdd.Enabled = connectionEstablished && anyUpdateColumnsLeft && !ReadOnly;
            // Edit and remove both act on SelectedRows[0], so they are enabled only when a row is
            // selected.
            uxEdit.Enabled = connectionEstablished && uxUpdateColumns.SelectedRows.Count > 0 && !ReadOnly;
            uxRemove.Enabled = connectionEstablished && uxUpdateColumns.SelectedRows.Count > 0 && !ReadOnly;
            uxUpdateColumns.Enabled = connectionEstablished && haveTable;
        }

        /// <summary>
        /// Balances the width of both update columns (the column name and the value) in
        /// the Update Columns datagridview
        /// </summary>

        private void UpdateValueColumnWidth()
        {
            int scrollbarWidth = 0;
            //Check if the scrollbar is showing
            if (uxUpdateColumns.Controls.Count > 1 && uxUpdateColumns.Controls[1] is VScrollBar)
            {
                scrollbarWidth = (uxUpdateColumns.Controls[1].Visible) ? uxUpdateColumns.Controls[1].Width : 0;
            }

            //The size of the value column is the whole size of the datagridview except the first column's size, the scrollbar
            //and then removing some pixel to remove the inner horizontal scrollbar.
            uxValue.MinimumWidth = uxUpdateColumns.Width - uxColumnName.Width - scrollbarWidth - 3;
            uxUpdateColumns.AutoResizeColumn(1, DataGridViewAutoSizeColumnMode.DisplayedCells);
        }

        private void uxUpdateColumns_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Only a change in the name column's width changes the space left for the value
            // column.
            if (e.Column == uxColumnName)
                UpdateValueColumnWidth();
        }

        /// <summary>
        /// Occurs when the value of the property is changed.
        /// </summary>
        /// <param name="e">A <see cref="Obnevio.ComponentModel.PropertyValueChangedEventArgs"/> containing the event data.</param>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);

            // Reloading rebuilds the rows, so every assignment to Value redraws the grid and
            // reapplies the selection.
            Load();
        }

        /// <summary>
        /// Handler for the remove button's click event. Removes either a column from
        /// the currently selected table.
        /// </summary>
        private void HandleRemoveClicked(object sender, EventArgs e)
        {
            try
            {
                Criteria originalCriteria = Value as Criteria;

                // Create a deep clone of the original list in order to reset the value if
                // its not approved by the data source designer
                Criteria updateColumns = new Criteria(originalCriteria);

                DataGridViewRow row = uxUpdateColumns.SelectedRows[0];
                Criterion column = row.Tag as Criterion;

                // Refresh the list view
                if (Designer.RemoveCriterion((Criteria)Value, column))
                {
                    for (int i = 0; i < updateColumns.Count; i++)
                    {
                        Criterion newCol = updateColumns[i];
                        // Only the first matching criterion is removed.
                        if (newCol.IsEqualTo(column))
                        {
                            updateColumns.RemoveAt(i);
                            Value = updateColumns;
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

        /// <summary>
        /// Handler for the edit button's click event. Allows the user to edit the
        /// currently selected column using the data source designer handler.
        /// </summary>
        private void HandleEditClicked(object sender, EventArgs e)
        {
            EditItem();
        }

        /// <summary>
        /// Edits the currently selected column using the data source designer handler
        /// </summary>
        private void EditItem()
        {
            try
            {
                Criteria originalCriteria = (Criteria)Value;

                this.Cursor = Cursors.WaitCursor;

                DataGridViewRow row = uxUpdateColumns.SelectedRows[0];
                Criterion oldCriterion = (Criterion)row.Tag;

                // Clone the criterion and store the column so that it can be selected when the
                // control is reloaded later
                Criterion criterion = oldCriterion.Clone();
                // Remembered before the dialog opens so the edited row is selected again when the
                // control reloads.
                selectedColumn = criterion.Column.Name;

                // Open the edit dialog
                if (Designer.EditCriterion(
                    this, (Criteria)Value, criterion,
                    Resources.UpdateActivity_EditNewValueDialogText,
                    Resources.UpdateActivity_EditNewValueDialogInstructions,
                    "New Values"))
                {
                    // If a different value is desired
                    if (!String.Equals(criterion.Value, oldCriterion.Value))
                    {
                        Criteria updateColumns = new Criteria(originalCriteria);
                        for (int i = 0; i < updateColumns.Count; i++)
                        {
                            if (updateColumns[i].Column.IsEqualTo(criterion.Column))
                            {
                                // The stored value may differ from the row's tag; if it already
                                // equals the new value, Value is not reassigned.
                                if (String.Equals(criterion.Value, updateColumns[i].Value))
                                {
                                    // no changes were made
                                    break;
                                }

                                updateColumns[i].Value = criterion.Value;

                                // Set the new value to force a redraw
                                Value = updateColumns;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            } finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Handler for the add button's click event. Allows the user to add another
        /// column to the currently selected table.
        /// </summary>
        private void HandleAddClicked(object sender, EventArgs e)
        {
            AddItem();
        }

        /// <summary>
        /// Allows the user to add another column to the currently selected table.
        /// </summary>
        private void AddItem()
        {
            try
            {
                Criteria originalCriteria = (Criteria)Value;

                // Set up the columns as being used so that they don't show up
                foreach (Column c in originalCriteria.Table.Columns)
                {
                    bool marked = false;
                    foreach (DataGridViewRow r in uxUpdateColumns.Rows)
                    {
                        if (c.Name == ((Criterion)r.Tag).Column.Name)
                        {
                            marked = true;
                            break;
                        }
                    }

                    c.IsMarked = marked;
                }

                // Ask for another column
                Criterion criterion;
                if (Designer.AddNewCriterion(
                    this, originalCriteria, out criterion,
                    Resources.UpdateActivity_AddNewValueDialogText,
                    Resources.UpdateActivity_AddNewValueDialogInstructions,
                    "New Values"))
                {
                    // The dialog may report success without returning a criterion, and in that
                    // case nothing is added.
                    if (criterion != null)
                    {
                        Criteria updateColumns = new Criteria(originalCriteria);
                        updateColumns.Add(criterion);
                        Value = updateColumns;

                        // Set after Value is assigned, so the reload triggered by that assignment
                        // does not yet select the new column; it applies on the next load.
                        selectedColumn = criterion.Column.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        /// <summary>
        /// Lays out the add, edit, and remove buttons in the window
        /// </summary>
	    protected virtual void UpdateButtonLayout()
        {
            int buttonWidth;
            // The margins on the two outer sides of the row are excluded, and the remaining width
            // is split evenly among the three buttons.
            if (this.RightToLeft == RightToLeft.Yes)
                buttonWidth = (this.Width - (uxAdd.Margin.Left + uxEdit.Margin.Horizontal + uxRemove.Margin.Right)) / 3;
            else
                buttonWidth = (this.Width - (uxAdd.Margin.Right + uxEdit.Margin.Horizontal + uxRemove.Margin.Left)) / 3;

            uxAdd.Width = buttonWidth;
            uxEdit.Width = buttonWidth;
            uxRemove.Width = buttonWidth;

            // The buttons sit flush with the bottom edge of the control.
            int buttonTop = this.Height - uxAdd.Height;

            if (this.RightToLeft == RightToLeft.Yes)
            {
                uxAdd.Location = new Point(this.Width - uxAdd.Width, buttonTop);
                uxEdit.Location = new Point(uxAdd.Left - uxAdd.Margin.Left - uxEdit.Margin.Right - uxEdit.Width, buttonTop);
                uxRemove.Location = new Point(uxEdit.Left - uxEdit.Margin.Left - uxRemove.Margin.Right - uxRemove.Width, buttonTop);
            }
            else
            {
                uxAdd.Location = new Point(0, buttonTop);
                uxEdit.Location = new Point(uxAdd.Right + uxAdd.Margin.Right + uxEdit.Margin.Left, buttonTop);
                uxRemove.Location = new Point(uxEdit.Right + uxEdit.Margin.Right + uxRemove.Margin.Left, buttonTop);
            }
        }

        private void HandleSelectedItemChanged(object sender, EventArgs e)
        {
            // The one reason these buttons are disabled is that
            // nothing is selected, so this will do it properly
            UpdateEnabledStates();
        }

        private void HandleUpdateColumnsDoubleClicked(object sender, EventArgs e)
        {
            if (!this.ReadOnly)
            {
                if (uxUpdateColumns.Rows.GetRowCount(DataGridViewElementStates.Selected) > 0)
                {
                    EditItem();
                }
                else
                {
                    AddItem();
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateDataEditControl));
            this.uxUpdateColumns = new DataGridViewEx();
            this.uxColumnName = new DataGridViewTextBoxColumn();
            this.uxValue = new DataGridViewTextBoxColumn();
            this.uxAdd = new Button();
            this.uxRemove = new Button();
            this.uxEdit = new Button();
            ((ISupportInitialize)(this.uxUpdateColumns)).BeginInit();
            this.SuspendLayout();
            // 
            // uxUpdateColumns
            // 
            this.uxUpdateColumns.AllowUserToAddRows = false;
            this.uxUpdateColumns.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxUpdateColumns, "uxUpdateColumns");
            this.uxUpdateColumns.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxUpdateColumns.Columns.AddRange(new DataGridViewColumn[] {
            this.uxColumnName,
            this.uxValue});
            this.uxUpdateColumns.MultiSelect = false;
            this.uxUpdateColumns.Name = "uxUpdateColumns";
            this.uxUpdateColumns.ReadOnly = true;
            this.uxUpdateColumns.RowHeadersVisible = false;
            this.uxUpdateColumns.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.uxUpdateColumns.StandardTab = true;
            this.uxUpdateColumns.UseAdvancedKeyNavigation = false;
            this.uxUpdateColumns.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.uxUpdateColumns_ColumnWidthChanged);
            this.uxUpdateColumns.SelectionChanged += new EventHandler(this.HandleSelectedItemChanged);
            this.uxUpdateColumns.DoubleClick += new EventHandler(this.HandleUpdateColumnsDoubleClicked);
            // 
            // uxColumnName
            // 
            this.uxColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, "uxValue");
            this.uxValue.Name = "uxValue";
            this.uxValue.ReadOnly = true;
            // 
            // uxAdd
            // 
            resources.ApplyResources(this.uxAdd, "uxAdd");
            this.uxAdd.Name = "uxAdd";
            this.uxAdd.UseVisualStyleBackColor = true;
            this.uxAdd.Click += new EventHandler(this.HandleAddClicked);
            // 
            // uxRemove
            // 
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.UseVisualStyleBackColor = true;
            this.uxRemove.Click += new EventHandler(this.HandleRemoveClicked);
            // 
            // uxEdit
            // 
            resources.ApplyResources(this.uxEdit, "uxEdit");
            this.uxEdit.Name = "uxEdit";
            this.uxEdit.UseVisualStyleBackColor = true;
            this.uxEdit.Click += new EventHandler(this.HandleEditClicked);
            // 
            // UpdateDataEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxAdd);
            this.Controls.Add(this.uxRemove);
            this.Controls.Add(this.uxEdit);
            this.Controls.Add(this.uxUpdateColumns);
            this.Name = "UpdateDataEditControl";
            ((ISupportInitialize)(this.uxUpdateColumns)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
