/*
 * Lets the user choose and order sorting properties, moving each one between a sorted list box of
 * available properties (uxProperties) and a grid of chosen ones (uxPriorities) whose row order is
 * the sort priority and whose second column shows ascending or descending. InitColumns fills both
 * sides, and GetSortingPriorities reads the grid back in row order. Enter, Delete, double-clicks
 * and the Insert and Remove buttons all route through the two Move methods, which put a clone of
 * each property on the other side. RefreshUi runs after each change so that the four arrow buttons
 * match the current selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    /// <summary>
    /// Dialog for configuring the order of available sorting properties.
    /// </summary>
    public class SortColumnDialog : Obnevio.UI.AbstractDialogForm
    {
        /// <summary>
        /// Initializes a new instance of the sorting column dialog.
        /// </summary>
        /// <param name="selectedProperties">The selected properties.</param>
        /// <param name="allProperties">The all properties</param>
        public SortColumnDialog(List<SortingProperty> selectedProperties, List<SortingProperty> allProperties)
        {
            // This must run first because it creates every control that the rest of the
            // constructor touches.
            InitializeComponent();

            // Load button images.
            using (var resourceIcon = new Icon(Resources.NextFindResult, 16, 16))
            {
                // ToBitmap returns a separate bitmap, so the button keeps its image after the
                // using block disposes the icon.
                uxInsert.Image = resourceIcon.ToBitmap();
            }

            using (var resourceIcon = new Icon(Resources.ArrowUpIcon, 16, 16))
            {
                uxMoveUp.Image = resourceIcon.ToBitmap();
            }

            using (var resourceIcon = new Icon(Resources.ArrowDownIcon, 16, 16))
            {
                uxMoveDown.Image = resourceIcon.ToBitmap();
            }

            using (var resourceIcon = new Icon(Resources.PreviousFindResult, 16, 16))
            {
                uxRemove.Image = resourceIcon.ToBitmap();
            }

            // Set flat button background colour.
            uxInsert.BackColor = uxInsert.Parent.BackColor;
            // Parent is set only when InitializeComponent adds the buttons to their containers, so
            // this has to follow that call. It replaces the designer's Gray with the colour of
            // each container: the button panel for Insert and Remove, and the right split panel
            // for the move buttons.
            uxRemove.BackColor = uxRemove.Parent.BackColor;
            uxMoveUp.BackColor = uxMoveUp.Parent.BackColor;
            uxMoveDown.BackColor = uxMoveDown.Parent.BackColor;

            // Init column lists.
            InitColumns(selectedProperties, allProperties);
        }

        /// <summary>
        /// Inits the column lists.
        /// </summary>
        /// <param name="selectedProperties">The selected properties.</param>
        /// <param name="allProperties">The all properties</param>
        public void InitColumns(List<SortingProperty> selectedProperties, List<SortingProperty> allProperties)
        {
            // Init properties list.
            if (allProperties != null)
            {
                // The list is cleared only when a new list is given. A null allProperties leaves
                // the current items in place.
                uxProperties.Items.Clear();
                // Properties that SortingOptions.PropertyExistInList matches against
                // selectedProperties are left out, so a property already in the grid is not also
                // offered as available.
                foreach (var property in allProperties.Where(property => !SortingOptions.PropertyExistInList(property, selectedProperties)))
                {
                    // Each item wraps the property together with its display name. The list box
                    // has Sorted set, so the order of allProperties does not carry over.
                    uxProperties.Items.Add(new Collections.Display<SortingProperty>(property, property.GetPropertyName()));
                }
            }

            // Init prioprities list.
            if (selectedProperties != null)
            {
                // As with the property list, a null selectedProperties leaves the grid rows as
                // they are.
                uxPriorities.Rows.Clear();
                foreach (var property in selectedProperties)
                {
                    var row = new DataGridViewRow();
                    // The name cell holds the wrapper object, which GetSortingPriorities and the
                    // toggle code read back. The second cell holds the text that SortingText gives
                    // for the current SortAscending value.
                    row.CreateCells(uxPriorities, new Collections.Display<SortingProperty>(property, property.GetPropertyName()), SortingProperty.SortingText[property.SortAscending]);
                    uxPriorities.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Gets the sorting priorities.
        /// </summary>
        public List<SortingProperty> GetSortingPriorities()
        {
            // The result follows the grid's row order, so the top row comes first. OfType drops
            // any name cell whose value is not a wrapper, and a grid with no rows gives an empty
            // list.
            return uxPriorities.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[uxColumnName.Index].Value).OfType<Collections.Display<SortingProperty>>().Select(cell => cell.Value).ToList();
        }

        /// <summary>
        /// Processes the command key.
        /// </summary>
        /// <param name="msg">The message.</param>
        /// <param name="keyData">The key data.</param>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true consumes the key. This stops Enter from reaching the AcceptButton and
            // closing the dialog while either list has focus. If neither list has focus, the base
            // call lets Enter press OK.
            if (keyData == Keys.Return)
            {
                // Enter moves the selected items to the other list.
                if (uxProperties.Focused)
                {
                    MoveSelectedItemToPriorities();
                    return true;
                }
                if (uxPriorities.Focused)
                {
                    MoveSelectedItemsToProperties();
                    return true;
                }
            }
            else if (keyData == Keys.Delete)
            {
                // Delete removes the selected items from the sort columns.
                if (uxPriorities.Focused)
                {
                    MoveSelectedItemsToProperties();
                    return true;
                }
            }
            else if (keyData == Keys.Space)
            {
                // Toggle the sort order when spacebar is pressed from one of the selected rows in priority list.
                if (uxPriorities.Focused && uxPriorities.SelectedRows.Count > 0)
                {
                    // Every selected row is toggled, not only the current one.
                    var rows = uxPriorities.SelectedRows;
                    foreach (DataGridViewRow row in rows)
                    {
                        var cell = row.Cells[uxColumnName.Index].Value as Collections.Display<SortingProperty>;
                        if (cell != null)
                        {
                            var property = cell.Value;
                            property.SortAscending = !property.SortAscending;
                            // The cell text is refreshed from the new flag so that the grid and
                            // the property stay in step.
                            row.Cells[uxColumnAscending.Index].Value = SortingProperty.SortingText[property.SortAscending];
                        }
                    }

                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Moves the selected item to priorities.
        /// </summary>
        private void MoveSelectedItemToPriorities()
        {
            // When nothing is selected the method skips the move but still refreshes the buttons.
            if (uxProperties.SelectedItems.Count > 0)
            {
                // Add item to the priorities list.
                foreach (Collections.Display<SortingProperty> selectedItem in uxProperties.SelectedItems)
                {
                    // A clone goes into the grid, so the grid row and the list item it came from
                    // never share one object.
                    var property = selectedItem.Value.Clone();
                    var row = new DataGridViewRow();
                    row.CreateCells(uxPriorities, new Collections.Display<SortingProperty>(property, property.GetPropertyName()), SortingProperty.SortingText[property.SortAscending]);
                    // New rows are appended at the bottom, so newly added properties get the
                    // lowest priority.
                    uxPriorities.Rows.Add(row);
                }

                // Remove item from the property list.
                while (uxProperties.SelectedIndex >= 0)
                {
                    // SelectedIndex gives the first selected item. Removing it moves on to the
                    // next one, and the loop ends at -1 once no selected items are left. For
                    // example, with items 1 and 3 selected, item 1 is removed, then the former
                    // item 3, which is now at index 2.
                    uxProperties.Items.RemoveAt(uxProperties.SelectedIndex);
                }

                // Both selections are cleared so that no leftover selection keeps the Insert or
                // Remove button enabled.
                uxPriorities.ClearSelection();
                uxProperties.ClearSelected();
            }

            RefreshUi();
        }

        /// <summary>
        /// Moves the selected items to the properties list.
        /// </summary>
        private void MoveSelectedItemsToProperties()
        {
            // Does the reverse of MoveSelectedItemToPriorities. The clones first go back into the
            // sorted list box, and only then are the selected rows removed from the grid.
            if (uxPriorities.SelectedRows.Count > 0)
            {
                // Add item to the property list.
                foreach (DataGridViewRow row in uxPriorities.SelectedRows)
                {
                    // Rows whose name cell is not a wrapper are not copied back, though they are
                    // still removed below.
                    var property = row.Cells[uxColumnName.Index].Value as Collections.Display<SortingProperty>;
                    if (property != null)
                    {
                        var value = property.Value.Clone();
                        uxProperties.Items.Add(new Collections.Display<SortingProperty>(value, value.GetPropertyName()));
                    }
                }

                // Remove item from the priorities list.
                foreach (DataGridViewRow row in uxPriorities.SelectedRows)
                {
                    uxPriorities.Rows.Remove(row);
                }

                uxPriorities.ClearSelection();
                uxProperties.ClearSelected();
            }

            RefreshUi();
        }

        /// <summary>
        /// Determines whether [is uxMoveUp enable].
        /// </summary>
        private bool UxMoveUpEnable()
        {
            // Up needs more than one row, exactly one selected row and a current row below the top
            // one. With three rows, current row 0 disables Up, while rows 1 and 2 enable it.
            return uxPriorities.Rows.Count > 1 && uxPriorities.SelectedRows.Count == 1 && uxPriorities.CurrentCell.RowIndex >= 1 && uxPriorities.CurrentCell.RowIndex < uxPriorities.Rows.Count;
        }

        /// <summary>
        /// Determines whether [is uxMoveDown enable].
        /// </summary>
        private bool UxMoveDownEnable()
        {
            // Down is the mirror of Up: with three rows it is enabled for current rows 0 and 1 but
            // not 2, because the last row has nowhere to go.
            return uxPriorities.Rows.Count > 1 && uxPriorities.SelectedRows.Count == 1 && uxPriorities.CurrentCell.RowIndex >= 0 && uxPriorities.CurrentCell.RowIndex < uxPriorities.Rows.Count - 1;
        }

        /// <summary>
        /// Refreshes the UI.
        /// </summary>
        private void RefreshUi()
        {
            // Every path that changes either list ends here, so the four arrow buttons always
            // reflect the latest state.
            uxMoveUp.Enabled = UxMoveUpEnable();
            uxMoveDown.Enabled = UxMoveDownEnable();
            uxRemove.Enabled = uxPriorities.SelectedRows.Count > 0;
            uxInsert.Enabled = uxProperties.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Events the executed when the selected index in uxProperty is changed.
        /// </summary>
        private void UxPropertiesSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUi();
        }

        /// <summary>
        /// Events the executed when the selected index in uxPriorities is changed.
        /// </summary>
        private void UxPrioritiesSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshUi();
        }

        /// <summary>
        /// Events the executed when the user double clicks in properties.
        /// </summary>
        private void UxPropertiesDoubleClick(object sender, EventArgs e)
        {
            // Make sure that the user at least double clicks onto an item
            if (uxProperties.IndexFromPoint(((MouseEventArgs)e).Location) != -1)
            {
                // IndexFromPoint returns -1 for the empty space below the last item, so
                // double-clicking there moves nothing.
                MoveSelectedItemToPriorities();
            }
        }

        /// <summary>
        /// Events the executed when the user double clicks in priorities.
        /// </summary>
        private void UxPrioritiesCellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Make sure the user is double clicking on a valid item.
            if (e.RowIndex >= 0 && e.ColumnIndex == uxColumnName.Index)
            {
                // RowIndex is -1 on the header row. Only the name column moves rows out, while
                // clicks on the order column toggle the order instead.
                MoveSelectedItemsToProperties();
            }
        }

        /// <summary>
        /// Events the executed when the user clicks on the priorties cell.
        /// </summary>
        private void UxPrioritiesCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Make sure that the user clicks on valid cells and not the column header.
            if (e.RowIndex >= 0 && e.ColumnIndex == uxColumnAscending.Index)
            {
                // The SortAscending flag is read from the wrapper in the name column of the same
                // row, and only that row is toggled.
                var cell = uxPriorities.Rows[e.RowIndex].Cells[uxColumnName.Index].Value as Collections.Display<SortingProperty>;
                if (cell != null)
                {
                    var value = cell.Value;
                    value.SortAscending = !value.SortAscending;
                    uxPriorities.Rows[e.RowIndex].Cells[uxColumnAscending.Index].Value = SortingProperty.SortingText[value.SortAscending];
                }
            }
        }

        /// <summary>
        /// Events the executed when the user presses the Insert button.
        /// </summary>
        private void UxInsertButtonClick(object sender, EventArgs e)
        {
            MoveSelectedItemToPriorities();
        }

        /// <summary>
        /// Events the executed when the user presses Remove button.
        /// </summary>
        private void UxRemoveButtonClick(object sender, EventArgs e)
        {
            MoveSelectedItemsToProperties();
        }

        /// <summary>
        /// Events the executed when the user presses the down arrow.
        /// </summary>
        private void UxDownButtonClick(object sender, EventArgs e)
        {
            // This re-checks the enable rule in case the button is clicked in a state that
            // RefreshUi has not yet reflected.
            if (UxMoveDownEnable())
            {
                var selectedIndex = uxPriorities.CurrentCell.RowIndex;
                var selectedRow = uxPriorities.Rows[selectedIndex];
                var destinationIndex = selectedIndex + 1;
                // The row is removed first and then reinserted one place lower. For example, with
                // row 1 of 3, the row is removed, leaving 2 rows, and reinserted at index 2, so it
                // becomes last.
                uxPriorities.Rows.Remove(selectedRow);
                uxPriorities.Rows.Insert(destinationIndex, selectedRow);
                // Making the moved row current keeps it selected under full-row selection, so
                // repeated clicks keep moving the same row.
                uxPriorities.CurrentCell = uxPriorities[uxColumnName.Index, destinationIndex];
                RefreshUi();
            }
        }

        /// <summary>
        /// Events the executed when the user presses the up arrow.
        /// </summary>
        private void UxUpButtonClick(object sender, EventArgs e)
        {
            if (UxMoveUpEnable())
            {
                var selectedIndex = uxPriorities.CurrentCell.RowIndex;
                var selectedRow = uxPriorities.Rows[selectedIndex];
                // With row 2 of 3, the row is removed and reinserted at index 1, swapping it with
                // the row that was above it.
                var destinationIndex = selectedIndex - 1;
                uxPriorities.Rows.Remove(selectedRow);
                uxPriorities.Rows.Insert(destinationIndex, selectedRow);
                uxPriorities.CurrentCell = uxPriorities[uxColumnName.Index, destinationIndex];
                RefreshUi();
            }
        }

        /// <summary>
        /// Events the executed when propertise is resized.
        /// </summary>
        private void UxPropertiesResize(object sender, EventArgs e)
        {
            // Centres the Insert and Remove panel vertically on the list box. For example, Top 10,
            // Height 200 and a panel height of 60 give 10 + (200 − 60) / 2 = 80.
            var top = uxProperties.Top + (uxProperties.Height - uxButtonContainer.Height) / 2;
            uxButtonContainer.Top = top;
        }

        /// <summary>
        /// Events the executed when the properties list is clicked.
        /// </summary>
        private void UxPropertiesClick(object sender, EventArgs e)
        {
            // Clicking one side clears the selection on the other, which also updates the Insert
            // and Remove buttons through the selection-change handlers.
            uxPriorities.ClearSelection();
        }

        /// <summary>
        /// Events the executed when the priorities grid is clicked.
        /// </summary>
        private void UxPrioritiesClick(object sender, EventArgs e)
        {
            uxProperties.ClearSelected();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The base form disposes the child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortColumnDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxCancel = new System.Windows.Forms.Button();
            this.uxOK = new System.Windows.Forms.Button();
            this.uxHelp = new System.Windows.Forms.Button();
            this.uxProperties = new System.Windows.Forms.ListBox();
            this.uxInsert = new Obnevio.UI.FlatButton();
            this.uxMoveUp = new Obnevio.UI.FlatButton();
            this.uxMoveDown = new Obnevio.UI.FlatButton();
            this.uxLabelSelectFunction = new System.Windows.Forms.Label();
            this.uxContainer = new System.Windows.Forms.SplitContainer();
            this.uxButtonContainer = new System.Windows.Forms.Panel();
            this.uxRemove = new Obnevio.UI.FlatButton();
            this.uxPriorities = new Obnevio.UI.DataGridViewEx();
            this.uxColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxColumnAscending = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).BeginInit();
            this.uxContainer.Panel1.SuspendLayout();
            this.uxContainer.Panel2.SuspendLayout();
            this.uxContainer.SuspendLayout();
            this.uxButtonContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxPriorities)).BeginInit();
            this.SuspendLayout();
            // 
            // uxCancel
            // 
            resources.ApplyResources(this.uxCancel, "uxCancel");
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // uxOK
            // 
            resources.ApplyResources(this.uxOK, "uxOK");
            this.uxOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOK.Name = "uxOK";
            this.uxOK.UseVisualStyleBackColor = true;
            // 
            // uxHelp
            // 
            resources.ApplyResources(this.uxHelp, "uxHelp");
            this.uxHelp.Name = "uxHelp";
            this.uxHelp.UseVisualStyleBackColor = true;
            // 
            // uxProperties
            // 
            resources.ApplyResources(this.uxProperties, "uxProperties");
            this.uxProperties.FormattingEnabled = true;
            this.uxProperties.Name = "uxProperties";
            this.uxProperties.Sorted = true;
            this.uxProperties.Click += new System.EventHandler(this.UxPropertiesClick);
            this.uxProperties.SelectedIndexChanged += new System.EventHandler(this.UxPropertiesSelectedIndexChanged);
            this.uxProperties.DoubleClick += new System.EventHandler(this.UxPropertiesDoubleClick);
            this.uxProperties.Resize += new System.EventHandler(this.UxPropertiesResize);
            // 
            // uxInsert
            // 
            this.uxInsert.BackColor = System.Drawing.Color.Gray;
            this.uxInsert.DisabledAlpha = ((byte)(200));
            resources.ApplyResources(this.uxInsert, "uxInsert");
            this.uxInsert.Name = "uxInsert";
            this.uxInsert.RightToLeftLayout = false;
            this.uxInsert.Click += new System.EventHandler(this.UxInsertButtonClick);
            // 
            // uxMoveUp
            // 
            resources.ApplyResources(this.uxMoveUp, "uxMoveUp");
            this.uxMoveUp.BackColor = System.Drawing.Color.Gray;
            this.uxMoveUp.DisabledAlpha = ((byte)(200));
            this.uxMoveUp.Name = "uxMoveUp";
            this.uxMoveUp.RightToLeftLayout = false;
            this.uxMoveUp.Click += new System.EventHandler(this.UxUpButtonClick);
            // 
            // uxMoveDown
            // 
            resources.ApplyResources(this.uxMoveDown, "uxMoveDown");
            this.uxMoveDown.BackColor = System.Drawing.Color.Gray;
            this.uxMoveDown.DisabledAlpha = ((byte)(200));
            this.uxMoveDown.Name = "uxMoveDown";
            this.uxMoveDown.RightToLeftLayout = false;
            this.uxMoveDown.Click += new System.EventHandler(this.UxDownButtonClick);
            // 
            // uxLabelSelectFunction
            // 
            resources.ApplyResources(this.uxLabelSelectFunction, "uxLabelSelectFunction");
            this.uxLabelSelectFunction.AutoEllipsis = true;
            this.uxLabelSelectFunction.Name = "uxLabelSelectFunction";
            // 
            // uxContainer
            // 
            resources.ApplyResources(this.uxContainer, "uxContainer");
            this.uxContainer.Name = "uxContainer";
            // 
            // uxContainer.Panel1
            // 
            this.uxContainer.Panel1.Controls.Add(this.uxProperties);
            this.uxContainer.Panel1.Controls.Add(this.uxButtonContainer);
            // 
            // uxContainer.Panel2
            // 
            this.uxContainer.Panel2.Controls.Add(this.uxPriorities);
            this.uxContainer.Panel2.Controls.Add(this.uxMoveUp);
            this.uxContainer.Panel2.Controls.Add(this.uxMoveDown);
            // 
            // uxButtonContainer
            // 
            resources.ApplyResources(this.uxButtonContainer, "uxButtonContainer");
            this.uxButtonContainer.Controls.Add(this.uxRemove);
            this.uxButtonContainer.Controls.Add(this.uxInsert);
            this.uxButtonContainer.Name = "uxButtonContainer";
            // 
            // uxRemove
            // 
            this.uxRemove.BackColor = System.Drawing.Color.Gray;
            this.uxRemove.DisabledAlpha = ((byte)(200));
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.RightToLeftLayout = false;
            this.uxRemove.Click += new System.EventHandler(this.UxRemoveButtonClick);
            // 
            // uxPriorities
            // 
            this.uxPriorities.AllowUserToAddRows = false;
            this.uxPriorities.AllowUserToDeleteRows = false;
            this.uxPriorities.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxPriorities, "uxPriorities");
            this.uxPriorities.BackgroundColor = System.Drawing.SystemColors.Window;
            this.uxPriorities.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.uxPriorities.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.uxPriorities.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxPriorities.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.uxPriorities.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxPriorities.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxColumnName,
            this.uxColumnAscending});
            this.uxPriorities.CustomSecondarySortColumn = null;
            this.uxPriorities.CustomSecondarySortDescending = true;
            this.uxPriorities.CustomSortColumn = null;
            this.uxPriorities.CustomSortDescending = true;
            this.uxPriorities.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxPriorities.Name = "uxPriorities";
            this.uxPriorities.RowHeadersVisible = false;
            this.uxPriorities.RowTemplate.Height = 17;
            this.uxPriorities.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uxPriorities.StandardTab = true;
            this.uxPriorities.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.UxPrioritiesCellContentClick);
            this.uxPriorities.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.UxPrioritiesCellMouseDoubleClick);
            this.uxPriorities.SelectionChanged += new System.EventHandler(this.UxPrioritiesSelectedIndexChanged);
            this.uxPriorities.Click += new System.EventHandler(this.UxPrioritiesClick);
            // 
            // uxColumnName
            // 
            this.uxColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.uxColumnName, "uxColumnName");
            this.uxColumnName.Name = "uxColumnName";
            this.uxColumnName.ReadOnly = true;
            this.uxColumnName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxColumnAscending
            // 
            this.uxColumnAscending.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxColumnAscending, "uxColumnAscending");
            this.uxColumnAscending.Name = "uxColumnAscending";
            this.uxColumnAscending.ReadOnly = true;
            this.uxColumnAscending.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxColumnAscending.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // SortColumnDialog
            // 
            this.AcceptButton = this.uxOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uxCancel;
            this.Controls.Add(this.uxLabelSelectFunction);
            this.Controls.Add(this.uxHelp);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxContainer);
            this.HelpButton = this.uxHelp;
            this.HelpTopic = "Token Editor";
            this.Name = "SortColumnDialog";
            this.uxContainer.Panel1.ResumeLayout(false);
            this.uxContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxContainer)).EndInit();
            this.uxContainer.ResumeLayout(false);
            this.uxButtonContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxPriorities)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Marked as the form's CancelButton in InitializeComponent, so Escape triggers it.
        /// </summary>
        private Button uxCancel;
        /// <summary>
        /// Marked as AcceptButton, so Enter presses it unless ProcessCmdKey consumes the key first.
        /// </summary>
        private Button uxOK;
        private Button uxHelp;
        /// <summary>
        /// Holds the available properties, each as a wrapper with its display name, kept
        /// alphabetical by the Sorted setting.
        /// </summary>
        private ListBox uxProperties;
        private Obnevio.UI.FlatButton uxInsert;
        private Obnevio.UI.FlatButton uxMoveUp;
        private Obnevio.UI.FlatButton uxMoveDown;
        private Label uxLabelSelectFunction;
        private SplitContainer uxContainer;
        private Obnevio.UI.FlatButton uxRemove;
        /// <summary>
        /// Holds the Insert and Remove buttons. UxPropertiesResize repositions it vertically
        /// whenever the list box is resized.
        /// </summary>
        private Panel uxButtonContainer;
        /// <summary>
        /// Holds the chosen properties. Row order is the sort priority, and full-row selection is
        /// used.
        /// </summary>
        private Obnevio.UI.DataGridViewEx uxPriorities;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        /// <summary>
        /// Its cells hold the wrapper objects that carry the SortingProperty values.
        /// </summary>
        private DataGridViewTextBoxColumn uxColumnName;
        /// <summary>
        /// Its cells hold only the ascending or descending text taken from SortingText.
        /// </summary>
        private DataGridViewTextBoxColumn uxColumnAscending;
    }
}
