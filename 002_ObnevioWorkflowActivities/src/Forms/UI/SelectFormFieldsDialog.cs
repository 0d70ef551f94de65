/*
 * Shows a grid of form fields, one row per ObnevioFormProcessAttribute, where the user ticks
 * fields to include or, when multi-select is off, picks a single row. Initialize builds the rows
 * and stores each attribute in its row's Tag, which every later step casts back. The
 * FieldsToInclude setter ticks rows by matching names. Reading FieldsToInclude rebuilds
 * FormAttributeInfo objects from the ticked rows and attaches their child rows. The name, form,
 * included-only and no-form filters all go through IsRowFiltered, which only starts filtering
 * after OnShown sets loaded. The updatingSelectAllState flag stops the select-all checkbox and the
 * include column from driving each other in a loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.Objects.Forms;
using ObnevioFormAttributeType = Obnevio.Workflow.Activities.Forms.FormFieldType;

namespace Obnevio.Workflow.Activities.Forms.UI
{
    public partial class SelectFormFieldsDialog : AbstractDialogForm
    {
        /// <summary>
        /// Grid that lets Space toggle the include checkbox, which is cell 0 of each row, across
        /// every selected row at once, and that commits checkbox edits as soon as they are made.
        /// </summary>
        class DataGridViewExEx : DataGridViewEx
        {
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if (keyData == Keys.Space)
                {
                    DataGridViewCell cell = this.CurrentCell;
                    // A negative index means the current cell is a header, so Space falls through
                    // to the base handling.
                    if (cell != null && cell.ColumnIndex >= 0 && cell.RowIndex >= 0)
                    {
                        DataGridViewCell checkBoxCell = this.Rows[cell.RowIndex].Cells[0];

                        if (checkBoxCell != null)
                        {
                            // Read new value before setting, to detect change.
                            bool currentValue = (bool)checkBoxCell.Value;

                            // When read-only, nothing changes, but the method still returns true
                            // below, so Space is swallowed and does nothing else.
                            if (!ReadOnly)
                            {
                                // Set all visible rows that are part of the selection to the opposite of the current value.
                                foreach (DataGridViewRow row in this.SelectedRows)
                                {
                                    // Rows hidden by a filter can still be selected; skipping them
                                    // keeps a toggle from changing fields the user cannot see.
                                    if (row.Visible)
                                    {
                                        row.Cells[0].Value = !currentValue;
                                    }
                                }
                            }

                            // The key has been handled.
                            return true;
                        }
                    }
                }

                return base.ProcessDialogKey(keyData);
            }

            protected override void OnCurrentCellDirtyStateChanged(EventArgs e)
            {
                base.OnCurrentCellDirtyStateChanged(e);

                // A DataGridView checkbox cell keeps a pending value until the cell is left.
                // Committing here makes CellValueChanged fire at once, so the select-all state
                // updates on each click.
                if (CurrentCell is DataGridViewCheckBoxCell)
                {
                    CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        /// <summary>
        /// Form filter combo box whose item 0 is a blank entry and whose SelectedIndex -1 stands
        /// for no form filter. The key and wheel overrides keep navigation from stopping on the
        /// blank entry.
        /// </summary>
        private class FilterDropDown : ComboBoxEx
        {
            /// <summary>
            /// Set only around the wheel-driven change below, so uxFormFilter_SelectedIndexChanged
            /// can tell that change apart and keep index 0 instead of resetting it to -1.
            /// </summary>
            public bool ChangeWasFromMouseWheel
            {
                get;
                set;
            }

            public bool ChangeWasFromKeyPress
            {
                get;
                set;
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // If up is pressed and the current selection is "All forms", change the value
                // to <From multiple forms>.
                if (keyData == Keys.Up)
                {
                    // Index 1 is the first real form, so Up from it jumps to -1 and skips the
                    // blank entry at 0. Up from -1 is swallowed, because there is nothing above
                    // it.
                    if (SelectedIndex == 1)
                    {
                        SelectedIndex = -1;
                        return true;
                    }
                    else if (SelectedIndex == -1)
                    {
                        return true;
                    }
                }
                // If down is pressed and the current selection is <From multiple forms>,
                // change the value to "All forms".
                else if (keyData == Keys.Down)
                {
                    // Down from -1 goes straight to the first real form at index 1 rather than to
                    // the blank entry.
                    if (SelectedIndex == -1)
                    {
                        SelectedIndex = 1;
                        return true;
                    }
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }

            protected override void OnMouseWheel(MouseEventArgs e)
            {
                // If the scrolling up and the current value is "All forms", change
                // the value to <From multiple forms>.
                if (e.Delta > 0)
                {
                    if (SelectedIndex == 1)
                    {
                        // Leave the selection as is.
                    }
                }
                // If the scrolling down and the current value is <From multiple forms>,
                // change the value to "All forms".
                else
                {
                    // Scrolling down from -1 moves to the blank entry with the flag raised, so the
                    // change handler keeps index 0 and refreshes rows. The flag is cleared right
                    // after, because SelectedIndexChanged is raised while the index is being set.
                    if (SelectedIndex == -1)
                    {
                        ChangeWasFromMouseWheel = true;
                        SelectedIndex = 0;
                        ChangeWasFromMouseWheel = false;
                    }
                }

                base.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// Re-entrancy guard shared by UpdateSelectAllState and uxSelectAll_CheckedChanged. Each
        /// sets values that raise the other's event.
        /// </summary>
        private bool updatingSelectAllState = false;
        /// <summary>
        /// False until OnShown has run, so IsRowFiltered leaves every row visible while rows are
        /// first being added.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Backing field for AllowMultiSelect. It is read directly by the selection and
        /// double-click handlers.
        /// </summary>
        private bool allowMultiSelect = true;

        public SelectFormFieldsDialog( )
        {
            InitializeComponent( );
            // Points the grid's navigation column at the name column's index.
            uxFields.ColumnIndexForNavigation = uxColumnName.Index;
        }

        /// <summary>
        /// Gets or sets the fields that are being included for export.
        /// </summary>
        public FormAttributeInfo[] FieldsToInclude
        {
            get
            {
                List<FormAttributeInfo> fieldsToInclude = new List<FormAttributeInfo>( );

                // Scans every row, not only visible ones, so ticked fields hidden by a filter are
                // still returned. The result follows the grid's current sort order.
                foreach ( DataGridViewRow row in uxFields.Rows )
                {
                    if ((bool)row.Cells[uxColumnInclude.Index].Value)
                    {
                        FormAttributeInfo included = RetrieveFormFieldInfo( row );

                        fieldsToInclude.Add( included );
                    }
                }

                return fieldsToInclude.ToArray( );
            }
            set
            {
                // A null value leaves the grid as it is. Rows that match nothing are not unticked,
                // so this only adds ticks to whatever Initialize or the user left.
                if ( value != null )
                {
                    // Suspend layout, since there could be a lot of rows we will modify.
                    uxFields.SuspendLayout( );
                    DataGridViewAutoSizeColumnMode[] columnModes;
                    uxFields.SuspendColumnAutoSizing( out columnModes );

                    // Keys compare without regard to case. Any list left with exactly one entry
                    // after the scan has that row ticked in the second pass.
                    Dictionary<string, List<Pair<FormAttributeInfo, DataGridViewRow>>> namedRows = 
                        new Dictionary<string, List<Pair<FormAttributeInfo, DataGridViewRow>>>( StringComparer.OrdinalIgnoreCase );

                    foreach ( DataGridViewRow row in uxFields.Rows )
                    {
                        ObnevioFormProcessAttribute rowInfo = (ObnevioFormProcessAttribute)row.Tag;
                        string formattedAttributeName = rowInfo.FormattedAttributeName;

                        // Each row is ticked by at most one entry: the inner loop stops at the
                        // first include whose formatted name equals the row's exactly. For
                        // example, a row "Email" is matched by an include "Email" but not by
                        // "EMAIL".
                        foreach ( FormAttributeInfo include in value )
                        {
                            // First match direct matches on attribute name
                            if ( string.Equals( formattedAttributeName, include.FormattedAttributeName, StringComparison.OrdinalIgnoreCase ) &&
                                 formattedAttributeName == include.FormattedAttributeName ) // Without this exception, control can update the wrong attribute if the named field is in multiple forms with different case
                            {
                                SetFieldToInclude( row, include, rowInfo );

                                // Since this is a direct name match, we can break out of the loop comparing to everything else 
                                break;
                            }
                            else if ( formattedAttributeName == include.FormattedAttributeName )
                            {
                                List<Pair<FormAttributeInfo, DataGridViewRow>> matchingRows;
                                if ( !namedRows.TryGetValue( formattedAttributeName, out matchingRows ) )
                                {
                                    matchingRows = new List<Pair<FormAttributeInfo, DataGridViewRow>>( );
                                    namedRows[formattedAttributeName] = matchingRows;
                                }

                                matchingRows.Add( new Pair<FormAttributeInfo, DataGridViewRow>( include, row ) );

                                // Since we are storing the matching columns, we can break out of the loop comparing
                                // to everything else.
                                break;
                            }
                        }
                    }

                    // For the name matches, if there is only one row from a given form name, use it.
                    if ( namedRows.Count > 0 )
                    {
                        // The second pass ticks a name's only pending row, so that name is not
                        // applied to several rows from different forms.
                        foreach ( List<Pair<FormAttributeInfo, DataGridViewRow>> matchingRows in namedRows.Values )
                        {
                            if ( matchingRows.Count == 1 )
                            {
                                Pair<FormAttributeInfo, DataGridViewRow> rowToUpdate = matchingRows[0];
                                ObnevioFormProcessAttribute actualField = (ObnevioFormProcessAttribute)rowToUpdate.Second.Tag;
                                SetFieldToInclude( rowToUpdate.Second, rowToUpdate.First, actualField );
                            }
                        }
                    }

                    // Restores the auto-size modes saved before the loop, so column widths are
                    // recalculated once instead of once per changed row.
                    uxFields.ResumeColumnAutoSizing( columnModes );
                    uxFields.ResumeLayout( );
                }
            }
        }

        /// <summary>
        /// Retrieves the field information from the row in the control.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private FormAttributeInfo RetrieveFormFieldInfo( DataGridViewRow row )
        {
            // Copies the attribute's properties into a new FormAttributeInfo, with its choices,
            // child fields and parent labels.
            ObnevioFormProcessAttribute rowInfo = (ObnevioFormProcessAttribute)row.Tag;

            FormAttributeInfo ret = new FormAttributeInfo();
            ret.AttributeId = rowInfo.AttributeId;
            ret.FieldType = rowInfo.FieldType;
            ret.Label = rowInfo.Label;
            ret.IsRepeatable = rowInfo.IsRepeatable;
            ret.HasPrimaryOptionSet = rowInfo.HasPrimaryOptionSet;
            ret.IsComplex = rowInfo.IsComplex;
            ret.IsComplexField = rowInfo.IsComplexField;
            ret.MemberPath = rowInfo.MemberPath;
            ret.AttributeName = rowInfo.AttributeName;
            ret.AreChoiceValuesUsed = rowInfo.AreChoiceValuesUsed;
            ret.IsOtherChoiceAllowed = rowInfo.IsOtherChoiceAllowed;
            ret.FormName = rowInfo.AssociatedFormName;
            
            if ( rowInfo.Choices != null )
            {
                // Labels and values are paired by position, up to the shorter array. For example,
                // three labels and two values give two choices, and the third label is dropped.
                for ( int i = 0 ; i < rowInfo.Choices.Length && i < rowInfo.ChoiceValues.Length ; i++ )
                {
                    FormAttributeFieldChoice choice = new FormAttributeFieldChoice( );
                    choice.ChoiceLabel = rowInfo.Choices[i];
                    choice.ChoiceValue = rowInfo.ChoiceValues[i];

                    ret.Choices.Add( choice );
                }
            }

            // Collection and complex fields collect their children by calling PopulateChildFields,
            // which calls back into this method for each child row. Nested children are therefore
            // built recursively.
            if ( ret.FieldType.IsCollectionAttribute( ) ||
                 ret.IsComplex )
            {
                PopulateChildFields( ret );
            }

            // The parent collection's names are read only when a direct parent exists. A field
            // with a collection parent but no direct parent gets neither.
            if ( rowInfo.ParentField != null )
            {
                ret.ParentAttributeLabel = rowInfo.ParentField.Label;
                ret.ParentAttributeName = rowInfo.ParentField.AttributeName;
                ret.ParentMemberPath = rowInfo.ParentField.MemberPath;
                if ( rowInfo.ParentCollectionField != null )
                {
                    ret.ParentCollectionAttributeLabel = rowInfo.ParentCollectionField.Label;
                    ret.ParentCollectionAttributeName = rowInfo.ParentCollectionField.AttributeName;
                }
            }

            return ret;
        }

        /// <summary>
        /// Fills a complex field's MemberAttributes or a collection field's ChildAttributes with
        /// one entry per row whose ParentAttributeId equals the parent's AttributeId. Child rows
        /// are added whether or not they are ticked or visible.
        /// </summary>
        private void PopulateChildFields( FormAttributeInfo parentField )
        {
            List<FormAttributeInfo> childList;
            if ( parentField.IsComplex )
            {
                childList = parentField.MemberAttributes;
            }
            else
            {
                childList = parentField.ChildAttributes;
            }

            // We use a hash to record the added attributes to ensure no duplicates.
            HashSet<string> addedAttributeIds = new HashSet<string>( );

            // Each call scans the whole grid, so the cost grows with the number of rows times the
            // number of collection or complex fields built.
            foreach ( DataGridViewRow row in uxFields.Rows )
            {
                ObnevioFormProcessAttribute rowInfo = (ObnevioFormProcessAttribute)row.Tag;
                if ( string.Equals( rowInfo.ParentAttributeId, parentField.AttributeId ) )
                {
                    FormAttributeInfo child = RetrieveFormFieldInfo( row );
                    // HashSet.Add returns false for an id already seen, so two rows with the same
                    // AttributeId under one parent produce a single child.
                    if ( addedAttributeIds.Add( child.AttributeId ) )
                    {
                        childList.Add( child );
                    }
                }
            }

        }

        private void SetFieldToInclude( DataGridViewRow row, FormAttributeInfo field, ObnevioFormProcessAttribute actualField )
        {
            // Rows are only ever ticked here, never unticked.
            row.Cells[uxColumnInclude.Index].Value = true;
            // A row with no form is hidden unless the no-form option is on. Ticking that option
            // raises its CheckedChanged handler, which refreshes visibility so the newly included
            // row can be shown.
            if ( string.IsNullOrEmpty( actualField.AssociatedFormName ) )
            {
                uxIncludeDeletedVariables.Checked = true;
            }
        }

        /// <summary>
        /// Gets or sets if multiple fields can be selected.
        /// </summary>
        /// <remarks>
        /// The default is <c>true</c>.
        /// </remarks>
        public bool AllowMultiSelect
        {
            get
            {
                return allowMultiSelect;
            }
            set
            {
                // In single-select mode, the include column, the type column, select-all and the
                // included-only filter are hidden. The grid allows one selected row, and
                // CheckIfItemIsSelected then enables OK only while a row is selected.
                allowMultiSelect = value;
                uxColumnInclude.Visible = allowMultiSelect;
                uxColumnType.Visible = allowMultiSelect;
                uxSelectAll.Visible = allowMultiSelect;
                uxFields.MultiSelect = allowMultiSelect;
                uxOnlyShowIncludedFilter.Visible = allowMultiSelect;
            }
        }

        /// <summary>
        /// Gets or sets the text of the field name filter.
        /// </summary>
        public string FieldNameFilter
        {
            get
            {
                return uxNameFilter.Text;
            }
            set
            {
                // Setting the text raises the search box's change event when it differs, which
                // refreshes row visibility through NameFilter_SearchTextChanged.
                uxNameFilter.Text = value;
            }
        }
        /// <summary>
        /// Initializes the dialog form with information about the fields.
        /// </summary>
        /// <param name="fields">The list of information about the fields.</param>
        public void Initialize( IEnumerable<ObnevioFormProcessAttribute> fields )
        {
            // Clear all existing rows in the grid
            uxFields.Rows.Clear( );

            // Caches one display name per field type, so GetEnumDisplayName runs once per distinct
            // type rather than once per field.
            Dictionary<ObnevioFormAttributeType, string> typeNames = 
                new Dictionary<ObnevioFormAttributeType, string>( );

            // For each form info, build out a corresponding DataGridViewRow to insert
            // into the grid.
            foreach ( ObnevioFormProcessAttribute field in fields )
            {
                try
                {
                    if ( !typeNames.ContainsKey( field.FieldType ) )
                    {
                        typeNames[field.FieldType] = AttributeHelper.GetEnumDisplayName( field.FieldType );
                    }

                    string fieldType = typeNames[field.FieldType];
                    string parentName = null;
                    string parentCollectionName = null;
                    FormFieldType? parentFieldType = null;

                    if ( field.FieldType == ObnevioFormAttributeType.Checkbox ||
                         field.FieldType == ObnevioFormAttributeType.Select )
                    {
                        // Checkbox and Select fields get a trailing asterisk on their type name,
                        // for example a display name "X" becomes "X*".
                        fieldType += '*';
                    }

                    if ( field.ParentField != null )
                    {
                        parentName = field.ParentField.Label;
                        parentFieldType = field.ParentField.FieldType;
                    }

                    if ( field.ParentCollectionField != null )
                    {
                        parentCollectionName = field.ParentCollectionField.Label;
                    }

                    //Create the DataGridViewRow for this field and store field type
                    //information for use in filtering the field list based on the type.
                    string fIDname = FormAttributeInfo.GetDisplayName(field.Label, field.AttributeName, (FormFieldType)(int)field.FieldType, parentName, parentFieldType, parentCollectionName);

                    string fAttributeName = field.FormattedAttributeName;
                    
                    DataGridViewRow rowToAdd = new DataGridViewRow( );
                    // Cell values follow the designer's column order: include (unticked), display
                    // name, type, form name, attribute name. Other methods read cell 0 as the
                    // include flag, so this order must stay in step with the designer.
                    rowToAdd.CreateCells( uxFields, false, fIDname, fieldType, field.AssociatedFormName, fAttributeName );
                    // The Tag holds the source attribute. FieldsToInclude, RetrieveFormFieldInfo,
                    // PopulateChildFields and UpdateFormColumnVisibility all cast it back.
                    rowToAdd.Tag = field;
                    if (!string.IsNullOrEmpty(field.ToolTip))
                    {
                        rowToAdd.Cells[uxColumnName.Index].ToolTipText = field.ToolTip;
                        // Tooltips are switched on for the whole grid as soon as any field has
                        // one.
                        uxFields.ShowCellToolTips = true;
                    }

                    // Before OnShown, IsRowFiltered returns true, so every row starts out visible.
                    rowToAdd.Visible = IsRowFiltered( rowToAdd );

                    uxFields.Rows.Add( rowToAdd );
                }
                catch(Exception exc)
                {
                    // The exception is given the field's label, attribute name and type but is not
                    // thrown again. That field gets no row, and the loop goes on with the next
                    // one.
                    exc.Data["Label"] = field.Label;
                    exc.Data["AttributeName"] = field.AttributeName;
                    exc.Data["Type"] = field.FieldType;
                }
            }
            UpdateFieldNameColumnWidth();
            // Sorts by the name column once, after all rows are added, rather than as each row
            // arrives.
            uxFields.Sort(uxColumnName, ListSortDirection.Ascending);
            
        }
        public void SelectFieldByName(string name)
        {
            foreach (DataGridViewRow row in uxFields.Rows)
            {
                // Matches the display name exactly, with case. The first match becomes the current
                // cell, and no match leaves the current cell as it was.
                if (row.Cells[uxColumnName.Index].Value as string == name)
                {
                    uxFields.CurrentCell = row.Cells[uxColumnName.Index];
                    return;
                }
            }
        }
        #region Dialog form overrides

        protected override void OnShown( EventArgs e )
        {
            base.OnShown(e);

            // Runs before the bounds change below, because that code reads the columns' current
            // widths.
            UpdateFieldNameColumnWidth();

            UpdateFormColumnVisibility( );

            // Expand the dialog horizontally.
            int verticalScrollbarWidth = 0;

            // Looks for the grid's vertical scrollbar as its second child control. It counts only
            // when visible, and is otherwise treated as zero width.
            if (uxFields.Controls.Count > 1 && uxFields.Controls[1] is VScrollBar)
            {
                verticalScrollbarWidth = uxFields.Controls[1].Visible ? uxFields.Controls[1].Width : 0;
            }

            Rectangle bounds = Bounds;

            // Inset is the width of everything around the grid. For example, a 600-wide dialog
            // with a 560-wide grid has an inset of 40.
            int windowInset = bounds.Width - uxFields.Width;
            int requestedColumnsWidth = uxColumnInclude.Width +
                                        uxColumnName.Width +
                                        uxColumnType.Width +
                                        (uxColumnForm.Visible ? uxColumnForm.Width : 0) +
                                        uxColumnAttribute.Width +
                                        verticalScrollbarWidth + 2;
            // Continuing the example, columns 30+200+80+120, no form column and a 17-wide
            // scrollbar give 447, plus 2 makes 449. The desired width is min(489, screen width -
            // 200).
            int desiredWidth = Math.Min(windowInset + requestedColumnsWidth,
                                        SystemInformation.PrimaryMonitorSize.Width - 200
                                       );

            // Moves X by half the width change, so the dialog stays centred where it was. For
            // example, shrinking from 600 to 489 gives (489-600)/2 = -55 with integer division, so
            // X moves right by 55.
            Bounds = new Rectangle(bounds.X - (desiredWidth - bounds.Width) / 2,
                            bounds.Y,
                            desiredWidth,
                            bounds.Height);
            
            // Filtering is turned on only now, and UpdateRowVisibility applies it to every row for
            // the first time.
            loaded = true;
            UpdateRowVisibility();
            
        }
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            uxFields.ReadOnly = ReadOnly;
            uxSelectAll.Enabled = !ReadOnly;
            uxOK.Visible = !ReadOnly;

            // If in read only mode, allow esc to close the control.
            AcceptButton = ReadOnly ? uxCancel : uxOK;
            uxCancel.Text = ReadOnly ? Obnevio.Workflow.CommonWorkflowStrings.Close : Obnevio.Workflow.CommonWorkflowStrings.Cancel;
        }
        #endregion

        #region Layout/Filtering/Data logic

        /// <summary>
        /// Returns true when the row should be shown. The name is inverted relative to what it
        /// returns.
        /// </summary>
        private bool IsRowFiltered( DataGridViewRow row )
        {
            // Don't process the rows until after we've loaded, else filtering will
            // take a performance hit.
            if ( !loaded )
            {
                return true;
            }

            bool filtered = true;

            // Trimmed and upper-cased with the invariant culture, so matching ignores case and
            // surrounding spaces. For example, " addr " becomes "ADDR" and matches "Home Address".
            string nameFilter = uxNameFilter.Text.Trim( ).ToUpperInvariant( );
            // The blank entry and index -1 both give null, which means no form filtering. A hidden
            // form filter is ignored as well.
            string formName = uxFormFilter.Visible && !string.IsNullOrEmpty( (string)uxFormFilter.SelectedItem ) ? (string)uxFormFilter.SelectedItem : null;

            bool include = (bool) row.Cells[uxColumnInclude.Index].Value;
            string fieldName = (string) row.Cells[uxColumnName.Index].Value;
            string associatedFormName = (string) row.Cells[uxColumnForm.Index].Value;
            string attributeName = (string)row.Cells[uxColumnAttribute.Index].Value;
            
            if ( uxOnlyShowIncludedFilter.Checked )
            {
                // Each test below runs only while filtered is still true, so the first test that
                // fails decides the result.
                filtered &= include;
            }

            // A row with no form is shown only when the no-form option is ticked.
            if ( filtered && 
                 string.IsNullOrEmpty( associatedFormName ) )
            {
                filtered &= uxIncludeDeletedVariables.Checked;
            }

            if (filtered && !string.IsNullOrEmpty( nameFilter ))
            {
                // The filter text can appear in either the display name or the attribute name.
                filtered &= fieldName.ToUpperInvariant( ).Contains( nameFilter ) ||
                            attributeName.ToUpperInvariant().Contains(nameFilter);
            }

            if ( filtered && !string.IsNullOrEmpty( formName ) )
            {
                // Exact, case-sensitive comparison with the chosen form name.
                filtered &= associatedFormName == formName;
            }

            return filtered;
        }

        private void UpdateRowVisibility( )
        {
            // Shows a wait cursor and suspends layout and column auto-sizing while every row's
            // visibility is set. This avoids a relayout for each row.
            Cursor.Current = Cursors.WaitCursor;
            uxFields.SuspendLayout( );
            DataGridViewAutoSizeColumnMode[] columnModes;
            uxFields.SuspendColumnAutoSizing( out columnModes );

            foreach ( DataGridViewRow row in uxFields.Rows )
            {
                row.Visible = IsRowFiltered( row );
            }
            uxFields.ResumeColumnAutoSizing( columnModes );
            uxFields.ResumeLayout( );

            // Runs after the visibility loop, because the select-all state depends on which rows
            // are visible.
            UpdateSelectAllState( );
            UpdateFieldNameColumnWidth();
            Cursor.Current = Cursors.Default;

            // If multi-select is disabled, and there are no selected visible rows, then deselct them all and select the first row.
            if (!allowMultiSelect)
            {
                bool hasVisibleSelectedRow = false;
                foreach (DataGridViewRow row in uxFields.Rows)
                {
                    if (row.Visible && row.Selected)
                    {
                        hasVisibleSelectedRow = true;
                    }
                }

                // In single-select mode, a selection that has been filtered out is dropped. The
                // first displayed row is selected instead, if any row is displayed.
                if (!hasVisibleSelectedRow)
                {
                    uxFields.ClearSelection();
                    if (uxFields.DisplayedRowCount(true) > 0)
                    {
                        uxFields.Rows[uxFields.FirstDisplayedCell.RowIndex].Selected = true;
                    }
                }
                // OK is enabled only when a row ends up selected.
                CheckIfItemIsSelected();
            }
        }

        private void UpdateSelectAllState( )
        {
            // Record status - needed so we don't toggle the selection of all rows when
            // we change the selection all state.
            if ( !updatingSelectAllState )
            {
                // Raises the flag before setting Checked. That setter raises
                // uxSelectAll_CheckedChanged, which would otherwise set every visible row to the
                // new state.
                updatingSelectAllState = true;
                bool state = true;
                foreach ( DataGridViewRow row in uxFields.Rows )
                {
                    // A hidden row counts as not included, so select-all stays unticked whenever a
                    // filter hides any row. An empty grid leaves it ticked.
                    if ( !row.Visible || !(bool)row.Cells[0].Value )
                    {
                        state = false;
                        break;
                    }
                }
                uxSelectAll.Checked = state;
                updatingSelectAllState = false;
            }
        }

        private void uxOnlyShowIncludedFilter_CheckedChanged( object sender, EventArgs e )
        {
            UpdateRowVisibility( );
        }

        private void uxSelectAll_CheckedChanged( object sender, EventArgs e )
        {
            if ( !updatingSelectAllState )
            {
                // The flag stops each CellValueChanged from calling UpdateSelectAllState and
                // resetting the checkbox partway through the loop.
                updatingSelectAllState = true;
                //Suspend the layout while we mass update the visibility of all rows.
                uxFields.SuspendLayout( );
                DataGridViewAutoSizeColumnMode[] columnModes;
                uxFields.SuspendColumnAutoSizing( out columnModes );
                foreach ( DataGridViewRow row in uxFields.Rows )
                {
                    // Only visible rows change, so rows hidden by a filter keep their current
                    // include value.
                    if ( row.Visible )
                    {
                        row.Cells[uxColumnInclude.Index].Value = uxSelectAll.Checked;
                    }
                }
                uxFields.ResumeColumnAutoSizing( columnModes );
                uxFields.ResumeLayout( );
                updatingSelectAllState = false;
            }
        }

        private void uxFields_CellMouseDoubleClick( object sender, DataGridViewCellMouseEventArgs e )
        {
            // Toggle value if double clicking on anything but the action column.
            // Checking for whether the mouse is down catches when one traverses multiple cells through
            // double clicking.
            if (allowMultiSelect)
            {
                // Clicks on the include column itself are skipped, because the checkbox cell
                // already toggles on click. Only a left double-click on a data row of an editable
                // grid toggles.
                if (e.ColumnIndex != uxColumnInclude.Index && e.RowIndex >= 0 && e.Button == MouseButtons.Left && !ReadOnly)
                {
                    DataGridViewCell cell = uxFields[uxColumnInclude.Index, e.RowIndex];
                    cell.Value = !(bool)cell.Value;
                }
            }
            else
            {
                // Double-clicking should choose the field and close the dialog.
                DialogResult = DialogResult.OK;
                // In single-select mode, a double-click accepts the current selection and closes
                // the dialog at once.
                Close();
            }
        }

        private void uxFields_CellValueChanged( object sender, DataGridViewCellEventArgs e )
        {
            // Runs for each edited cell, including cells set from code. Bulk updates rely on the
            // updatingSelectAllState flag to skip the work here.
            UpdateSelectAllState();
        }

        private void UpdateFormColumnVisibility( )
        {
            // Build the set of all forms associated with the a specific field.
            // Determine if it is more than one.
            List<string> allForms = new List<string>( );
            // Records whether any row lacks a form. Only then is the no-form option shown.
            bool hasNoAssociatedForm = false;

            foreach ( DataGridViewRow row in uxFields.Rows )
            {
                ObnevioFormProcessAttribute rowInfo = (ObnevioFormProcessAttribute)row.Tag;
                if ( !string.IsNullOrEmpty( rowInfo.AssociatedFormName ) )
                {
                    // List.Contains compares names exactly, so names that differ only in case
                    // count as separate forms.
                    if ( !allForms.Contains( rowInfo.AssociatedFormName ) )
                    {
                        allForms.Add( rowInfo.AssociatedFormName );
                    }
                }
                else
                {
                    hasNoAssociatedForm = true;
                }
            }

            uxIncludeDeletedVariables.Visible = hasNoAssociatedForm;
            uxFormFilter.Items.Clear( );

            // The form filter and form column appear only when rows come from two or more forms.
            // Item 0 is the blank entry that the filter's key and wheel handling skip over.
            if ( allForms.Count > 1 )
            {
                uxFormFilter.Items.Add( string.Empty );
                uxFormFilter.Items.AddRange( allForms.ToArray( ) );
                uxFormFilter.Visible = true;
                uxColumnForm.Visible = true;
            }
            else
            {
                uxFormFilter.Visible = false;
                // With one form or none, the form column is shown only while no-form rows are
                // included, so those rows can be told apart by their empty form cell.
                uxColumnForm.Visible = uxIncludeDeletedVariables.Checked;
            }

            // Stacks the options panel under the form filter when it is shown, and otherwise under
            // the name filter. The group box is then sized to end just below the panel.
            int top = allForms.Count > 1 ? uxFormFilter.Bottom + uxFormFilter.Margin.Bottom : uxNameFilter.Bottom + uxNameFilter.Margin.Bottom;
            uxOptionsContainer.Top = top + uxOptionsContainer.Margin.Top;
            uxFilters.Height = uxOptionsContainer.Bottom + uxOptionsContainer.Margin.Bottom + uxFilters.Padding.Bottom;
            
            uxFields.Top = uxFilters.Bottom + uxFilters.Margin.Bottom + uxFields.Margin.Top;
            // Fills the space between the filter box and the select-all checkbox. For example,
            // select-all top 400 with margin 3, filters bottom 120 with margin 3, and grid
            // vertical margin 6 give 400-3-120-3-6 = 268.
            uxFields.Height = uxSelectAll.Top - uxSelectAll.Margin.Top - uxFilters.Bottom - uxFilters.Margin.Bottom - uxFields.Margin.Vertical;
        }

        private void UpdateFieldNameColumnWidth()
        {
            // A negative index means the column is not in the grid yet.
            if (uxColumnName.Index >= 0)
            {
                int verticalScrollbarWidth = 0;
                if (uxFields.Controls.Count > 1 && uxFields.Controls[1] is VScrollBar)
                {
                    verticalScrollbarWidth = uxFields.Controls[1].Visible ? uxFields.Controls[1].Width : 0;
                }
                // The name column gets whatever width the other visible columns and the scrollbar
                // leave. For example, a 500-wide grid with a 17 scrollbar and other columns of 230
                // gives 500-17-2-230 = 251.
                int spaceRemainingForNameColumn = uxFields.Width - verticalScrollbarWidth - 2;
                foreach (DataGridViewColumn col in uxFields.Columns)
                {
                    if ((col != uxColumnName) && col.Visible)
                    {
                        spaceRemainingForNameColumn -= col.Width;
                    }
                }

                // Temporarily raising the minimum to at least 100 makes the auto-size give the
                // column no less than the free space. The column grows past it when its contents
                // need more.
                uxColumnName.MinimumWidth = Math.Max(spaceRemainingForNameColumn, 100);
                uxFields.AutoResizeColumn(uxColumnName.Index, DataGridViewAutoSizeColumnMode.AllCells);
                // Dropping the minimum back to 5 lets later calls shrink the column again when the
                // other columns or the grid change size.
                uxColumnName.MinimumWidth = 5;
            }
        }

        private void Fields_Resize(object sender, EventArgs e)
        {
            UpdateFieldNameColumnWidth();
        }

        private void Fields_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Resizing the name column raises this event again, so changes to that column are
            // ignored to stop the method from calling itself.
            if (e.Column != uxColumnName)
            {
                UpdateFieldNameColumnWidth();
            }
        }

        private void NameFilter_SearchTextChanged( object sender, EventArgs e )
        {
            UpdateRowVisibility( );
        }

        private void uxFields_SelectionChanged(object sender, EventArgs e)
        {
            // In multi-select mode, OK is always enabled, so the selection check is skipped.
            if (allowMultiSelect)
            {
                // Normal behavior with no performance hit.
                return;
            }
            CheckIfItemIsSelected();
        }

        private void CheckIfItemIsSelected()
        {
            if (!allowMultiSelect)
            {
                uxOK.Enabled = uxFields.SelectedRows.Count > 0;
            }
        }

        private void uxFormFilter_SelectedIndexChanged( object sender, EventArgs e )
        {
            // The first option is blank, which has a value of null in the model. 
            // Update the control to have a SelectedIndex value of -1, which corresponds
            // to a value of null.

            // When using the mouse wheel to cycle through the options, the control may start
            // with a valid/normalized value, but if it's the blank, continue past it to the
            // preceeding form.
            if ( uxFormFilter.SelectedIndex == 0 && 
                 !uxFormFilter.ChangeWasFromMouseWheel )
            {
                uxFormFilter.SelectedIndex = -1;
            }
            else
            {
                UpdateRowVisibility( );
            }
        }

        private void uxIncludeDeletedVariables_CheckedChanged( object sender, EventArgs e )
        {
            // Also runs when SetFieldToInclude ticks this option, so a no-form row that was just
            // ticked becomes visible.
            UpdateRowVisibility( );
        }
        #endregion
    }
}
