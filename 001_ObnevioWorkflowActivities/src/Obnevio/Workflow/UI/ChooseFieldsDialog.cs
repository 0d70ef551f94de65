/*
 * Shows repository fields in a grid where the user picks fields to include and, for multivalued
 * fields, which value indices to retrieve. The profile-based Initialize reads templates and fields
 * over a connection and passes them to the collection-based Initialize, which builds one row per
 * field. Each row keeps its FieldDefinition in row.Tag, the include flag as a bool in cell 0, and
 * the chosen indices as an int[] in the index cell's Tag. The index link opens a context-menu
 * popup that edits that array. Name, template and included-only filters set row visibility only
 * once the form has been shown, and the include/index property setters affect only rows that
 * already exist, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    public partial class ChooseFieldsDialog : Form
    {
        /// <summary>
        /// Return false to leave a template field out of the grid; only the profile-based
        /// Initialize consults it.
        /// </summary>
        public delegate bool FieldFilterCallback(LFTemplateField field);

        /// <summary>
        /// Row type used for every grid row, so the casts in the grid's selection override and in
        /// the value-changed handler rely on Initialize adding only these.
        /// </summary>
        private class DataGridViewRowEx : DataGridViewRow
        {
            private bool useErrorColor;
            /// <summary>
            /// Recolors the link only when the flag actually changes, so repeated assignments from
            /// cell-value events cost nothing.
            /// </summary>
            public bool UseErrorColor
            {
                get { return useErrorColor; }
                set
                {
                    if (useErrorColor != value)
                    {
                        useErrorColor = value;
                        UpdateLinkColor();
                    }
                }
            }

            /// <summary>
            /// Precedence is error color, then selection highlight, then plain blue. The caller may
            /// pass the new selection state; when it is null the cell's own Selected flag is read.
            /// Cell 3 is the index link column, given the designer's column order of include, name,
            /// type, index.
            /// </summary>
            public void UpdateLinkColor(bool? isSelected = null)
            {
                DataGridViewLinkCell linkCell = (DataGridViewLinkCell)Cells[3];
                if (!isSelected.HasValue)
                    isSelected = linkCell.Selected;

                Color color;

                if (UseErrorColor)
                    color = Color.FromArgb(225, 0, 40);
                else if (isSelected.Value)
                    color = SystemColors.HighlightText;
                else
                    color = Color.Blue;

                // Active, normal and visited colors are set to the same value so the link does not
                // change color when clicked or visited.
                linkCell.ActiveLinkColor = color;
                linkCell.LinkColor = color;
                linkCell.VisitedLinkColor = color;
            }
        }

        /// <summary>
        /// Grid that toggles include boxes with Space and commits checkbox edits at once.
        /// </summary>
        private class DataGridViewExEx : DataGridViewEx
        {
            public DataGridViewExEx()
            {
                this.HandlesEditMode = true;
            }

            /// <summary>
            /// Space sets the include box of every visible selected row to the inverse of the
            /// current row's box, so a mixed selection becomes uniform. Example: current row
            /// checked and three rows selected holding true, false, true: all three become false.
            /// Returning true marks the key as handled.
            /// </summary>
            protected override bool ProcessDialogKey( Keys keyData )
            {
                if (keyData == Keys.Space)
                {
                    DataGridViewCell currentCell = this.CurrentCell;
                    if ((currentCell != null) && (currentCell.ColumnIndex >= 0) && (currentCell.RowIndex >= 0))
                    {
                        // Space goes to the base handling only when the current cell is a
                        // non-empty index link and exactly one row is selected; in every other
                        // case it toggles.
                        if ((currentCell.ColumnIndex != 3) || (string.IsNullOrEmpty((string)this.CurrentCell.Value)) || (this.SelectedRows.Count != 1))
                        {
                            DataGridViewCell checkBoxCell = this.Rows[currentCell.RowIndex].Cells[0];

                            if (checkBoxCell != null)
                            {
                                // If spacebar is pressed, toggle the checkboxes in the selected rows
                                foreach (DataGridViewRow row in this.SelectedRows.Cast<DataGridViewRow>().Where(row => row.Visible))
                                    row.Cells[0].Value = ! (bool)checkBoxCell.Value;

                                return true;
                            }
                        }
                    }
                }

                return base.ProcessDialogKey(keyData);
            }

            /// <summary>
            /// Passes the new selection state explicitly instead of having the row read it back
            /// from the cell.
            /// </summary>
            protected override void OnRowSelectionChanged( DataGridViewRow row, bool isSelected )
            {
                base.OnRowSelectionChanged( row, isSelected );

                ((DataGridViewRowEx)row).UpdateLinkColor(isSelected);
            }

            /// <summary>
            /// A checkbox change only raises CellValueChanged after it is committed, so committing
            /// here makes the include logic run on the click itself rather than when the cell loses
            /// focus.
            /// </summary>
            protected override void OnCurrentCellDirtyStateChanged( EventArgs e )
            {
                base.OnCurrentCellDirtyStateChanged( e );

                if (this.CurrentCell is DataGridViewCheckBoxCell)
                    this.CommitEdit( DataGridViewDataErrorContexts.Commit );
            }
        }

        /// <summary>
        /// Control hosted inside the uxIndexSelector menu; its Value is the int[] being edited.
        /// </summary>
        private readonly FieldIndexListControlHost uxIndexSelectorItem;
        /// <summary>
        /// Fixed at construction. When false the index column stays hidden and RetrieveFieldIndices
        /// reports {1} for every included multivalued field.
        /// </summary>
        private readonly bool allowRetrievalIndexColumn;

        private bool readOnly = false;
        /// <summary>
        /// Template name to the names of its fields; null until Initialize runs, and IsRowFiltered
        /// skips template filtering while it is null.
        /// </summary>
        private ReadOnlyDictionary<string, ReadOnlyCollection<string>> templateToFieldsMapping;
        /// <summary>
        /// Reentrancy guard: setting uxSelectAll.Checked raises CheckedChanged, and changing row
        /// boxes raises CellValueChanged, which calls UpdateSelectAllState; the flag stops each
        /// side from feeding back into the other.
        /// </summary>
        private bool updatingSelectAllState = false;
        private bool showRetrievalIndexColumn = false;
        /// <summary>
        /// Set by the hosted control's close request, read by the Closed handler, and reset on
        /// every Opening, so a close that comes from anything else counts as accepted.
        /// </summary>
        private bool indexSelectorCloseWasCancel = false;
        /// <summary>
        /// False until OnShown, so rows added during Initialize are all visible and the filters
        /// first apply when the form is shown.
        /// </summary>
        private bool loaded = false;
        private string helpTopic = "Field Name";
        private bool allowMultiSelect = true;
        private FieldFilterCallback filterCallback = null;

        /// <summary>
        /// InitializeComponent must run first because it creates uxIndexSelector, which the hosted
        /// selector control is attached to.
        /// </summary>
        public ChooseFieldsDialog( bool allowRetrievalIndexColumn = true )
        {
            InitializeComponent();

            this.uxFields.ColumnIndexForNavigation = this.uxColumnName.Index;

            // Create index selector
            uxIndexSelectorItem = new FieldIndexListControlHost();
            uxIndexSelectorItem.OnBeforeCloseByRequest += IndexSelectorItem_OnBeforeCloseByRequest;
            uxIndexSelectorItem.SetContextMenu(uxIndexSelector);

            this.allowRetrievalIndexColumn = allowRetrievalIndexColumn;
            if (!this.allowRetrievalIndexColumn)
                CloseRetrievalIndexColumn();
        }

        /// <summary>
        /// Getter: in multi-select mode it returns every row whose include box is true, hidden rows
        /// included; in single-select mode it returns the first selected row's field. It is empty
        /// when nothing matches.
        /// </summary>
        public FieldDefinition[] FieldsToInclude
        {
            get
            {
                List<FieldDefinition> fieldsToInclude = new List<FieldDefinition>();

                if (allowMultiSelect)
                {
                    fieldsToInclude.AddRange(this.uxFields.Rows.Cast<DataGridViewRow>().Where(row => (bool)row.Cells[0].Value).Select(row => (FieldDefinition)row.Tag));
                }
                else if (uxFields.SelectedRows.Count > 0)
                {
                    fieldsToInclude.Add((FieldDefinition)uxFields.SelectedRows[0].Tag);
                }

                return fieldsToInclude.ToArray();
            }
            // Only checks matching rows and never unchecks the others; a row matches by reference
            // or by equal Name. Null is ignored. Each assignment raises CellValueChanged. Column
            // auto-sizing is suspended so the bulk change does not resize the columns row by row.
            set
            {
                if (value != null)
                {
                    this.uxFields.SuspendLayout();

                    DataGridViewAutoSizeColumnMode[] columnSizing;
                    this.uxFields.SuspendColumnAutoSizing(out columnSizing);

                    foreach (DataGridViewRow row in this.uxFields.Rows)
                    {
                        FieldDefinition rowField = ((FieldDefinition)row.Tag);
                        foreach (FieldDefinition fieldToInclude in value)
                        {
                            if (fieldToInclude == rowField ||
                                fieldToInclude.Name == rowField.Name)
                            {
                                row.Cells[0].Value = true;
                                break;
                            }
                        }
                    }

                    this.uxFields.ResumeColumnAutoSizing(columnSizing);
                    this.uxFields.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Read only by the profile-based Initialize, so set it before that call.
        /// </summary>
        public FieldFilterCallback FieldFilter
        {
            get { return filterCallback; }
            set { filterCallback = value; }
        }

        /// <summary>
        /// Turning it off hides the include, type, select-all and included-only controls and makes
        /// the grid single-select; FieldsToInclude then returns the selected row, a double-click
        /// accepts the dialog and OK is enabled only while a row is selected.
        /// </summary>
        public bool AllowMultiSelect
        {
            get { return allowMultiSelect; }
            set
            {
                allowMultiSelect = value;
                uxColumnInclude.Visible = allowMultiSelect;
                uxColumnType.Visible = allowMultiSelect;
                uxSelectAll.Visible = allowMultiSelect;
                uxFields.MultiSelect = allowMultiSelect;
                uxOnlyShowIncludedFilter.Visible = allowMultiSelect;
            }
        }

        /// <summary>
        /// Getter: maps the Name of each included multivalued field, hidden rows included, to the
        /// array in its index cell Tag. Field names must be unique, because a duplicate makes
        /// Dictionary.Add throw.
        /// </summary>
        public ReadOnlyDictionary<string, int[]> RetrieveFieldIndices
        {
            get
            {
                Dictionary<string, int[]> result = new Dictionary<string, int[]>();

                foreach (DataGridViewRow row in this.uxFields.Rows)
                {
                    FieldDefinition @field = (FieldDefinition)row.Tag;
                    if ((bool)row.Cells[0].Value && @field.IsMultivalued)
                    {
                        DataGridViewCell indexCell = row.Cells[uxColumnIndex.Index];
                        // Without the index column the stored array is overwritten with {1}, so
                        // reading this property also changes the cell's Tag.
                        if (!allowRetrievalIndexColumn)
                            indexCell.Tag = new int[] { 1 };

                        int[] indices = (int[])indexCell.Tag;
                        result.Add(@field.Name, indices);
                    }
                }

                return result.AsReadOnly();
            }
            // Setter: for each multivalued row with an entry, stores the array and refreshes the
            // summary text from the row's current include state, then shows the index column; null
            // hides it. Set FieldsToInclude first so the summaries reflect the include boxes.
            // Example: include true and {0, 2, 5} give the "all and some" text listing "2, 5".
            set
            {
                if (value != null)
                {
                    foreach (DataGridViewRow row in this.uxFields.Rows)
                    {
                        FieldDefinition @field = (FieldDefinition)row.Tag;
                        int[] indices;
                        if (value.TryGetValue(@field.Name, out indices) &&
                            @field.IsMultivalued)
                        {
                            DataGridViewCell indexCell = row.Cells[uxColumnIndex.Index];
                            
                            // The caller's array is stored as it is, not copied.
                            int[] newIndices = indices;
                            
                            bool include = (bool) row.Cells[uxColumnInclude.Index].Value;
                            
                            indexCell.Tag = newIndices;
                            indexCell.Value = GetMultivaluedIndexSummary(include, newIndices);
                        }
                    }

                    ShowRetrievalIndexColumn = true;
                }
                else
                {
                    ShowRetrievalIndexColumn = false;
                }
            }
        }

        /// <summary>
        /// Locks editing of the grid, Select All and the index selector; the filter controls stay
        /// usable.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                if (readOnly != value)
                {
                    readOnly = value;

                    uxFields.ReadOnly = value;
                    uxSelectAll.Enabled = !value;
                    uxIndexSelectorItem.Enabled = !value;
                }
            }
        }

        /// <summary>
        /// Re-registers the form with LfHelpProvider under the new topic. ShowHelp reads HelpTopic
        /// directly, so the default topic is used even if this setter never runs.
        /// </summary>
        public string HelpTopic
        {
            get
            {
                return helpTopic;
            }
            set
            {
                if (helpTopic != value)
                {
                    if (LfHelpProvider.IsControlRegistered(this))
                        LfHelpProvider.UnregisterControl(this);

                    helpTopic = value;

                    LfHelpProvider.RegisterControl(this, helpTopic);
                }
            }
        }

        /// <summary>
        /// The empty-string item that Initialize adds stands for no template filter; changing the
        /// selection reaches UpdateRowVisibility through the ValueChanged handler.
        /// </summary>
        public string TemplateFilter
        {
            get { return (string)uxTemplateFilter.SelectedItem; }
            set { uxTemplateFilter.SelectedItem = value; }
        }

        public string FieldNameFilter
        {
            get { return this.uxNameFilter.Text; }
            set { this.uxNameFilter.Text = value; }
        }

        /// <summary>
        /// Acts only on a real change, so the form width is adjusted once per show or hide. Showing
        /// widens the form by the column's width, though the column itself stays hidden unless
        /// allowRetrievalIndexColumn is set; hiding narrows it again. The name column is then
        /// refitted.
        /// </summary>
        private bool ShowRetrievalIndexColumn
        {
            get
            {
                return showRetrievalIndexColumn;
            }
            set
            {
                if (showRetrievalIndexColumn != value)
                {
                    showRetrievalIndexColumn = value;
                    uxFields.EnableRowSelectionChangedEvent = value;

                    if (showRetrievalIndexColumn)
                    {
                        this.Width += uxColumnIndex.Width;
                        uxColumnIndex.Visible = this.allowRetrievalIndexColumn;
                    }
                    else
                    {
                        uxColumnIndex.Visible = false;
                        this.Width -= uxColumnIndex.Width;
                    }

                    UpdateFieldNameColumnWidth();
                }
            }
        }

        /// <summary>
        /// connects to the server, gets the field definitions for all fields in the repository
        /// as well as a mapping of each template's field names
        /// </summary>
        /// <param name="profile">the connection profile to use to connect to a repository</param>
        /// <param name="fieldDefinitions">an readonly collection of all the field definitions on the repository</param>
        /// <param name="templateMapping">
        ///     a mapping of template names to a readonlycollection of field names on that template
        /// </param>
        public void Initialize(ConnectionProfile profile, out ReadOnlyCollection<FieldDefinition> fieldDefinitions, out ReadOnlyDictionary<string, ReadOnlyCollection<string>> templateMapping)
        {
            // With a null profile both outputs stay null and the grid is left untouched.
            fieldDefinitions = null;
            templateMapping = null;

            if (profile != null)
            {
                List<FieldDefinition> internalFieldDefinitions = new List<FieldDefinition>();
                Dictionary<string, ReadOnlyCollection<string>> internalTemplateMapping = new Dictionary<string, ReadOnlyCollection<string>>();

                ConnectionInfo connectionInfo = profile.ToConnectionInfo();
                // The using block closes the connection as soon as templates and fields have been
                // read.
                using (LFConnection lfConnection = LFConnection.OpenConnection(connectionInfo, connectionInfo.Version))
                {
                    LFDatabase lfDatabase = lfConnection.Repository;

                    LFCollection<LFTemplate> templates = lfDatabase.GetAllTemplates();

                    foreach (LFTemplate template in templates)
                    {
                        List<string> templateFieldIndices = new List<string>();

                        // Template fields are indexed from 1 to Count inclusive.
                        for (int loop = 1; loop <= template.Count; loop++)
                        {
                            LFTemplateField templateField = template[loop];

                            templateFieldIndices.Add(templateField.Name);
                        }

                        // Template names must be unique, because Dictionary.Add throws on a
                        // repeat. The mapping lists every template field; the filter callback
                        // trims only the field definitions.
                        internalTemplateMapping.Add(template.Name, templateFieldIndices.AsReadOnly());
                    }

                    LFCollection<LFTemplateField> templateFields = lfDatabase.GetAllTemplateFields();

                    // A null callback keeps every field.
                    internalFieldDefinitions.AddRange(templateFields
                                                        .Where(field => this.filterCallback == null || this.filterCallback(field))    // Apply custom filtering, if applicable
                                                        .Select(field => new FieldDefinition(field)));
                }

                fieldDefinitions = internalFieldDefinitions.AsReadOnly();
                templateMapping = internalTemplateMapping.AsReadOnly();

                // Hands the freshly read data to the overload that fills the grid.
                Initialize(fieldDefinitions, templateMapping);
            }
        }

        /// <summary>
        /// set every row to not included, 
        /// </summary>
        public void Initialize(IEnumerable<FieldDefinition> fields, ReadOnlyDictionary<string, ReadOnlyCollection<string>> fieldsMapping)
        {
            // Add the definitions to the fields
            uxFields.Rows.Clear();

            // Caches one display name per FieldType, so AttributeHelper runs once per distinct
            // type rather than once per field.
            Dictionary<FieldType, string> fieldTypeToDisplayName = new Dictionary<FieldType, string>();
            foreach (FieldDefinition field in fields)
            {
                if (!fieldTypeToDisplayName.ContainsKey(field.FieldType))
                    fieldTypeToDisplayName[field.FieldType] = AttributeHelper.GetDisplayName(typeof(FieldType), field.FieldType);

                DataGridViewRowEx row = new DataGridViewRowEx();
                // Cell values follow the column order: include false, name, type display name,
                // then the "nothing" summary for multivalued fields and empty text otherwise.
                row.CreateCells(this.uxFields, false, field.Name, fieldTypeToDisplayName[field.FieldType], (field.IsMultivalued ? Resources.RetrieveMVField_Nothing : string.Empty));
                row.Tag = field;
                // Before the form is shown IsRowFiltered returns true, so every row starts
                // visible.
                row.Visible = IsRowFiltered(row);

                // A one-element array holds 0, which GetMultivaluedIndexSummary reads as "all
                // values"; it still shows as nothing until the row is included.
                if (field.IsMultivalued)
                    row.Cells[uxColumnIndex.Index].Tag = new int[1];

                uxFields.Rows.Add(row);
            }

            this.templateToFieldsMapping = fieldsMapping;

            // fieldsMapping must not be null, since its Keys are enumerated. The empty item is the
            // "no template" choice.
            uxTemplateFilter.Enabled = true;
            uxTemplateFilter.Items.Add(string.Empty);
            foreach (string templateName in this.templateToFieldsMapping.Keys)
                uxTemplateFilter.Items.Add(templateName);

            UpdateFieldNameColumnWidth();
        }

        /// <summary>
        /// Uses the first row whose name matches exactly and case-sensitively; making its name cell
        /// current selects the row under FullRowSelect. Does nothing when no row matches.
        /// </summary>
        public void SelectFieldByName( string name )
        {
            foreach (DataGridViewRow row in this.uxFields.Rows)
            {
                if ((row.Cells[uxColumnName.Index].Value as string) == name)
                {
                    this.uxFields.CurrentCell = row.Cells[uxColumnName.Index];
                    break;
                }
            }
        }

        /// <summary>
        /// Marks F1 help as handled and opens the topic as control-sourced help.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            hevent.Handled = true;

            ShowHelp(false);

            base.OnHelpRequested(hevent);
        }

        protected override void OnShown( EventArgs e )
        {
            base.OnShown(e);

            // The name column is refitted first so the width sum below uses its content-based
            // width.
            UpdateFieldNameColumnWidth();

            // this formats the selector so that no column is wider than it needs to
            // be, and forces the field name selector to expand and take up the wasted space
            int scrollbarWidth = 0;

            // The grid's child control at index 1 is taken as the vertical scrollbar only if its
            // type checks out, and its width counts only while it is visible.
            if ((this.uxFields.Controls.Count > 1) &&
                (this.uxFields.Controls[1] is VScrollBar))
            {
                scrollbarWidth = (this.uxFields.Controls[1].Visible) ? this.uxFields.Controls[1].Width : 0;
            }

            Rectangle bounds = Bounds;

            // formBorder is the space around the grid; the target width is the sum of the visible
            // column widths, the scrollbar and 2 pixels, capped at the primary screen width minus
            // 200. Example: form 500 and grid 460 give a border of 40; columns 20+300+80 with no
            // scrollbar give 402, so the form becomes 442 wide and X moves right by 29, which
            // keeps it centered.
            int formBorder = bounds.Width - this.uxFields.Width;
            int formWidth = uxColumnName.Width + uxColumnInclude.Width + uxColumnType.Width + (uxColumnIndex.Visible ? uxColumnIndex.Width : 0) + scrollbarWidth + 2;

            int max = Math.Min(formBorder + formWidth, SystemInformation.PrimaryMonitorSize.Width - 200);
            Bounds = new Rectangle(bounds.X - ((max - bounds.Width) / 2), bounds.Y, max, bounds.Height);

            // From here on the filters apply, so filter values set before showing take effect now.
            loaded = true;
            UpdateRowVisibility();
        }

        /// <summary>
        /// Summary text for a multivalued link cell; a 0 in the array means "all values" and every
        /// other entry is listed. Examples: not included or null gives nothing; {} gives nothing;
        /// {0} gives all; {3} gives one with "3"; {0, 3} gives all and one; {2, 5} gives some with
        /// "2, 5".
        /// </summary>
        private static string GetMultivaluedIndexSummary(bool include, int[] indices)
        {
            if (include && indices != null)
            {
                bool includesAll = indices.Length > 0 && indices.Contains(0);
                // count excludes the 0 marker, so it is the number of listed indices.
                int count = includesAll ? indices.Length - 1 : indices.Length;

                if (count > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    for (int loop = 0; loop < indices.Length; loop++)
                    {
                        int v = indices[loop];
                        if (v == 0)
                            continue;

                        if (builder.Length > 0)
                            builder.Append(", ");

                        builder.Append(v);
                    }

                    if (count > 1)
                        return String.Format(includesAll ? Resources.RetrieveMVField_AllAndSome : Resources.RetrieveMVField_Some, builder);
                    else
                        return String.Format(includesAll ? Resources.RetrieveMVField_AllAndOne : Resources.RetrieveMVField_One, builder);
                }
                else if (!includesAll)
                {
                    return Resources.RetrieveMVField_Nothing;
                }
                else
                {
                    return Resources.RetrieveMVField_All;
                }
            }

            return Resources.RetrieveMVField_Nothing;
        }

        /// <summary>
        /// Returns true when the row should be visible. All active filters must pass:
        /// included-only, membership in the selected template's field list (exact, case-sensitive),
        /// and a case-insensitive substring match on the trimmed name filter. A template name
        /// missing from the mapping filters nothing.
        /// </summary>
        private bool IsRowFiltered(DataGridViewRow row)
        {
            if (!loaded)
                return true;

            bool visible = true;

            string templateFilter = (string)this.uxTemplateFilter.SelectedItem;
            string nameFilter = this.uxNameFilter.Text.Trim().ToLower();

            string rowName = (string)row.Cells[1].Value;

            if (this.uxOnlyShowIncludedFilter.Checked)
                visible &= (bool)row.Cells[0].Value;

            ReadOnlyCollection<string> templateFieldIndices;
            if (visible &&
                !string.IsNullOrEmpty(templateFilter) &&
                this.templateToFieldsMapping != null &&
                this.templateToFieldsMapping.TryGetValue(templateFilter, out templateFieldIndices))
            {
                visible &= templateFieldIndices.Contains(rowName);
            }

            if (visible && !string.IsNullOrEmpty(nameFilter))
                visible &= rowName.ToLower().Contains(nameFilter);

            return visible;
        }

        /// <summary>
        /// Reapplies the filters to every row with column auto-sizing suspended, then refreshes
        /// Select All and the name column width.
        /// </summary>
        private void UpdateRowVisibility()
        {
            Cursor.Current = Cursors.WaitCursor;

            this.uxFields.SuspendLayout();

            DataGridViewAutoSizeColumnMode[] columnSizing;
            this.uxFields.SuspendColumnAutoSizing(out columnSizing);

            foreach (DataGridViewRow row in this.uxFields.Rows)
            {
                row.Visible = IsRowFiltered(row);
            }

            this.uxFields.ResumeColumnAutoSizing(columnSizing);
            this.uxFields.ResumeLayout();

            UpdateSelectAllState();
            UpdateFieldNameColumnWidth();

            Cursor.Current = Cursors.Default;

            // In single-select mode a visible row must stay selected. If none is, the selection is
            // cleared and the first displayed row is selected, then OK is enabled or disabled to
            // match.
            if (!allowMultiSelect)
            {
                // Verify that an item is selected
                bool visibleRowSelected = false;
                foreach (DataGridViewRow row in this.uxFields.Rows)
                {
                    if (row.Visible && row.Selected)
                        visibleRowSelected = true;
                }

                if (!visibleRowSelected)
                {
                    // Clear the selection first so that the SelectionChanged event gets fired when necessary
                    uxFields.ClearSelection();

                    // DisplayedRowCount(true) also counts partly visible rows; when it is zero,
                    // for example because every row is filtered out, nothing is selected and OK
                    // ends up disabled.
                    if (this.uxFields.DisplayedRowCount(true) > 0)
                        this.uxFields.Rows[this.uxFields.FirstDisplayedCell.RowIndex].Selected = true;
                }

                CheckIfItemIsSelected();
            }
        }

        /// <summary>
        /// Checks Select All only when every row, hidden ones included, is visible and included, so
        /// while any filter hides a row the box shows unchecked.
        /// </summary>
        private void UpdateSelectAllState()
        {
            if (!updatingSelectAllState)
            {
                updatingSelectAllState = true;

                bool allRowsSelected = this.uxFields.Rows.Cast<DataGridViewRow>().All((row) => row.Visible && (bool)row.Cells[0].Value);

                this.uxSelectAll.Checked = allRowsSelected;
                updatingSelectAllState = false;
            }
        }

        private void NameFilterSearchTextChanged(object sender, EventArgs e)
        {
            UpdateRowVisibility();
        }

        private void UxTemplateFilterSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateRowVisibility();
        }

        private void UxOnlyShowIncludedFilterCheckedChanged(object sender, EventArgs e)
        {
            UpdateRowVisibility();
        }

        /// <summary>
        /// Applies the box's state to visible rows only. The guard makes the CellValueChanged calls
        /// into UpdateSelectAllState do nothing during the loop.
        /// </summary>
        private void UxSelectAllCheckedChanged(object sender, EventArgs e)
        {
            if (!updatingSelectAllState)
            {
                updatingSelectAllState = true;

                this.uxFields.SuspendLayout();

                DataGridViewAutoSizeColumnMode[] columnSizing;
                this.uxFields.SuspendColumnAutoSizing(out columnSizing);

                foreach (DataGridViewRow row in this.uxFields.Rows.Cast<DataGridViewRow>().Where(row => row.Visible))
                {
                    row.Cells[0].Value = uxSelectAll.Checked;
                }

                this.uxFields.ResumeColumnAutoSizing(columnSizing);
                this.uxFields.ResumeLayout();

                updatingSelectAllState = false;
            }
        }

        /// <summary>
        /// In multi-select mode a left double-click on the name or type cell of a data row toggles
        /// its include box. In single-select mode any double-click accepts and closes the dialog.
        /// </summary>
        private void UxFieldsCellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (allowMultiSelect)
            {
                if (e.ColumnIndex != uxColumnInclude.Index &&
                    e.ColumnIndex != uxColumnIndex.Index &&
                    e.RowIndex >= 0 &&
                    e.Button == MouseButtons.Left)
                {
                    DataGridViewCell cell = uxFields[0, e.RowIndex];
                    cell.Value = !(bool)cell.Value;
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Handles include or index changes only while the index column is visible, and only for
        /// multivalued rows. A newly included field with an empty index array is reset to {0},
        /// meaning all values, before its summary is rebuilt.
        /// </summary>
        private void UxFieldsCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            UpdateSelectAllState();

            if (e.ColumnIndex == uxColumnInclude.Index &&
                e.RowIndex >= 0 &&
                uxColumnIndex.Visible)
            {
                DataGridViewRowEx row = (DataGridViewRowEx)this.uxFields.Rows[e.RowIndex];
                FieldDefinition field = (FieldDefinition)row.Tag;
                if (field.IsMultivalued)
                {
                    DataGridViewCell indexCell = row.Cells[uxColumnIndex.Index];
                    bool include = (bool)row.Cells[uxColumnInclude.Index].Value;
                    int[] indices = (int[])row.Cells[uxColumnIndex.Index].Tag;

                    if (include &&
                        indices != null &&
                        indices.Length == 0 &&
                        e.ColumnIndex == 0)
                    {
                        // if the checkbox is newly checked, and there
                        // are no indexes, then check all of them
                        indexCell.Tag = new int[1];
                    }

                    indexCell.Value = GetMultivaluedIndexSummary(include, (int[])indexCell.Tag);
                }
            }

            // A row shows the error color when it is included with an empty index array. Example:
            // RetrieveFieldIndices stores {} for an included field; setting the summary raises
            // this event for the index column and turns the link to the error color.
            if ((e.ColumnIndex == uxColumnInclude.Index || e.ColumnIndex == uxColumnIndex.Index) && 
                e.RowIndex >= 0 && uxColumnIndex.Visible)
            {
                DataGridViewRowEx row = (DataGridViewRowEx) this.uxFields.Rows[e.RowIndex];
                FieldDefinition field = (FieldDefinition) row.Tag;
                if (field.IsMultivalued)
                {
                    int[] indices = (int[]) row.Cells[uxColumnIndex.Index].Tag;
                    bool include = (bool) row.Cells[uxColumnInclude.Index].Value;

                    row.UseErrorColor = include && indices.Length == 0;
                }
            }
        }

        /// <summary>
        /// Clicking the link of a multivalued row opens the selector under the cell, at its left
        /// edge for left-to-right layouts and its right edge otherwise. The menu's Tag carries the
        /// cell to the Opening and Closed handlers.
        /// </summary>
        private void UxFieldsCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == uxColumnIndex.Index &&
                e.RowIndex >= 0)
            {
                FieldDefinition field = (FieldDefinition)this.uxFields.Rows[e.RowIndex].Tag;
                if (field.IsMultivalued)
                {
                    Rectangle displayRectangle = uxFields.GetCellDisplayRectangle(uxColumnIndex.Index, e.RowIndex, false);

                    // Show retrieval index selector
                    uxIndexSelector.Tag = uxFields[uxColumnIndex.Index, e.RowIndex];
                    uxIndexSelector.Show(uxFields, (RightToLeft == RightToLeft.No ? displayRectangle.Left : displayRectangle.Right), displayRectangle.Bottom);
                    
                }
            }
        }

        /// <summary>
        /// Relies on Tag having been set by the content-click handler before Show. The cancel flag
        /// is reset so each opening starts out as "accept".
        /// </summary>
        private void UxIndexSelectorOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            indexSelectorCloseWasCancel = false;

            DataGridViewCell indexCell = (DataGridViewCell)uxIndexSelector.Tag;

            // Set index selector value
            if (indexCell.Tag is int[])
            {
                int[] indices = (int[])indexCell.Tag;
                uxIndexSelectorItem.Value = indices;
            }
        }

        private void UxIndexSelectorOpened(object sender, EventArgs e)
        {
            uxIndexSelectorItem.Focus();
        }

        /// <summary>
        /// Unless cancelled, stores the edited array and sets the include box to whether any index
        /// was chosen; that assignment raises CellValueChanged, which already sees the new array.
        /// Example: {} leaves the field unchecked with the nothing summary. Tag is cleared on every
        /// close, cancelled or not.
        /// </summary>
        private void UxIndexSelectorClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (!indexSelectorCloseWasCancel)
            {
                int[] indices = this.uxIndexSelectorItem.Value;

                DataGridViewCell indexCell = (DataGridViewCell)uxIndexSelector.Tag;
                DataGridViewCell includeCell = indexCell.OwningRow.Cells[uxColumnInclude.Index];
                    
                indexCell.Tag = indices;
                includeCell.Value = indices.Length != 0;

                indexCell.Value = GetMultivaluedIndexSummary((bool)includeCell.Value, indices);
            }

            uxIndexSelector.Tag = null;
        }

        /// <summary>
        /// The flag is recorded before Close, so the Closed handler can tell whether to keep the
        /// edit.
        /// </summary>
        private void IndexSelectorItem_OnBeforeCloseByRequest(object sender, Obnevio.EventArgs<DialogResult> e)
        {
            indexSelectorCloseWasCancel = e.Value == DialogResult.Cancel;
            uxIndexSelector.Close();
        }

        private void HelpClick(object sender, EventArgs e)
        {
            ShowHelp(true);
        }

        /// <summary>
        /// The help source passed along tells whether the help came from the button or from F1.
        /// </summary>
        private void ShowHelp(bool fromButton)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, HelpTopic, true, fromButton ? HelpEventSource.HelpButton : HelpEventSource.Control, null);
        }

        // The name column is sized manually so that it fills the width left over by the other visible columns.
        private void UpdateFieldNameColumnWidth()
        {
            // Leftover width is the grid width minus the visible scrollbar, 2 pixels and every
            // other visible column, with a floor of 100. It is set as a temporary minimum, the
            // column is auto-sized to its content (never below that minimum), and the minimum then
            // drops to 5 so later recalculations and user resizing can shrink it. Example: grid
            // 460, scrollbar 17, others 20+80 give a 341 minimum.
            if (uxColumnName.Index >= 0)
            {
                int scrollbarWidth = 0;

                if ((this.uxFields.Controls.Count > 1) &&
                    (this.uxFields.Controls[1] is VScrollBar))
                {
                    scrollbarWidth = (this.uxFields.Controls[1].Visible) ? this.uxFields.Controls[1].Width : 0;
                }

                int max = this.uxFields.Width - scrollbarWidth - 2;
                max = this.uxFields.Columns.Cast<DataGridViewColumn>()
                                           .Where(column => column != uxColumnName && column.Visible)
                                           .Aggregate(max, (current, column) => current - column.Width);

                uxColumnName.MinimumWidth = Math.Max(max, 100);
                this.uxFields.AutoResizeColumn(uxColumnName.Index, DataGridViewAutoSizeColumnMode.AllCells);
                uxColumnName.MinimumWidth = 5;
            }
        }

        /// <summary>
        /// Only hides the column; the form width and showRetrievalIndexColumn are left as they are.
        /// </summary>
        private void CloseRetrievalIndexColumn()
        {
            uxColumnIndex.Visible = false;
        }

        private void FieldsResize(object sender, EventArgs e)
        {
            UpdateFieldNameColumnWidth();
        }

        /// <summary>
        /// Skipping the name column also keeps UpdateFieldNameColumnWidth from being re-entered by
        /// its own resize.
        /// </summary>
        private void FieldsColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Ignore the name column because it's automatically going to resize when the dialog is shown
            if (e.Column != uxColumnName)
                UpdateFieldNameColumnWidth();
        }

        private void UxFieldsSelectionChanged(object sender, EventArgs e)
        {
            CheckIfItemIsSelected();
        }

        /// <summary>
        /// In multi-select mode this never changes OK's state.
        /// </summary>
        private void CheckIfItemIsSelected()
        {
            if (!allowMultiSelect)
                uxOK.Enabled = (uxFields.SelectedRows.Count > 0);
        }

        /// <summary>
        /// Unregisters from the help provider on both the disposing and finalizing paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            LfHelpProvider.UnregisterControl(this);

            base.Dispose(disposing);
        }
    }
}
