/*
 * Edits one table mail merge setup: a source data file binding, a grid that maps document field
 * names to data tokens with a field type and per-field options, a merge region name and merge
 * flags. SetItem loads a MailMergeOptions by setting the binding, rebuilding the value column's
 * token list and then filling the grid rows, and GetItem reads the same pieces back. The options
 * cell opens a context menu that hosts an options editor; the menu's Opening handler loads that
 * cell's options and its Closed handler writes them back unless the close was a cancel. The menu's
 * Tag (the cell being edited) and the cancel flag are shared by those handlers. Changing the
 * source binding rebuilds the token list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Collections;
using Obnevio.Workflow.UI;
using Obnevio.UI;
using System.Globalization;
using Obnevio.Workflow;
using Obnevio;

using Obnevio.Project;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    /// <summary>
    /// Provides a control for user input of a mail merge operation,
    /// including which data file to merge into a template and what document variable(s) to use.
    /// </summary>
    public class DataMailMergePanel : RtlUserControl
    {
        /// <summary>
        /// Editor hosted inside uxIndexSelector; its close request tells the Closed handler whether
        /// to keep the edited options.
        /// </summary>
        private readonly FieldOptionsControlHost uxFieldOptionsItem;
        /// <summary>
        /// Reset on each menu Opening and set only by a close request, so a menu closed any other
        /// way keeps the edits.
        /// </summary>
        private bool indexSelectorCloseWasCancel = false;
        private bool readOnly = false;
        private System.ComponentModel.IContainer components;
        private Obnevio.Workflow.UI.BindingControl uxSourceDataFile;
        private Obnevio.UI.LfLabel uxSourceDataFileLabel;
        private Obnevio.UI.LfLinkLabel uxImportFields;
        private Obnevio.UI.DataGridViewEx uxFieldsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
        private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
        private Obnevio.UI.ThemedContextMenuStrip uxIndexSelector;
        private Obnevio.UI.FlowPanel uxRegionNameFlowPanel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxMergeRegion;
        private Obnevio.UI.LfLabel uxMergeRegionLabel;
        private Obnevio.UI.LfLabel uxNoBindingSelectedLabel;
        private MailMergeOptionsPanel uxOptionsPanel;
        private System.Windows.Forms.DataGridViewTextBoxColumn uxFieldColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxValueColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn uxTypeColumn;
        private System.Windows.Forms.DataGridViewLinkColumn uxOptionsColumn;
        private Obnevio.UI.RtlPanel uxHelpPanel;
        private System.Windows.Forms.PictureBox uxHelpIcon;
        private Obnevio.UI.LfLabel uxHelpPanelLabel;
        /// <summary>
        /// Holds the one Display instance per MergeFieldType that was added to the type column, so
        /// rows built by the MergeItems setter and by field import reuse the combo box's own items.
        /// </summary>
        private Dictionary<MergeFieldType, Display<MergeFieldType>> typeMap = new Dictionary<MergeFieldType, Display<MergeFieldType>>();

        public DataMailMergePanel()
        {
            // Must run first: every following line configures controls that InitializeComponent
            // creates.
            InitializeComponent();

            uxFieldOptionsItem = new FieldOptionsControlHost();
            uxSourceDataFile.AllowedBindingTypes = new Type[] { typeof(WorkflowFileData) };
            // The hosted editor asks to close through this event; the handler records the result
            // and closes the menu.
            uxFieldOptionsItem.OnBeforeCloseByRequest += new EventHandler<Obnevio.EventArgs<DialogResult>>(uxFieldOptionsItem_OnBeforeCloseByRequest);
            uxFieldOptionsItem.SetContextMenu(uxIndexSelector);

            // Cell values of the type and value columns are Display objects, so the combo boxes
            // show DisplayValue and bind Value.
            uxFieldsGrid.EnableRowSelectionChangedEvent = true;
            uxFieldsGrid.DataError += new DataGridViewDataErrorEventHandler(uxFieldsGrid_DataError);

            uxTypeColumn.DisplayMember = "DisplayValue";
            uxTypeColumn.ValueMember = "Value";

            uxOptionsPanel.ShowMergeDuplicateRegions = true;
            uxFieldsGrid.AllowUserToAddRows = false;

            uxValueColumn.DisplayMember = "DisplayValue";
            uxValueColumn.ValueMember = "Value";

            // Adds one item per enum value in declaration order; item 0 becomes the default type
            // of the grid's new row in RowsAdded.
            foreach (MergeFieldType fieldType in Enum.GetValues(typeof(MergeFieldType)))
            {
                Display<MergeFieldType> typeDisplay = new Display<MergeFieldType>(fieldType, AttributeHelper.GetEnumDisplayName(fieldType));
                uxTypeColumn.Items.Add(typeDisplay);
                this.typeMap[fieldType] = typeDisplay;
            }

            uxHelpIcon.Image = CommonWorkflowIcons.Help;
        }

        public List<SimpleMergeItem> MergeItems
        {
            get
            {
                // Skips the grid's new row. An empty value cell gives an empty string, because
                // Convert.ToString(null) returns string.Empty.
                List<SimpleMergeItem> mergeItems = new List<SimpleMergeItem>();
                foreach (DataGridViewRow row in uxFieldsGrid.Rows)
                {
                    string fieldName = Convert.ToString(row.Cells[uxFieldColumn.Index].Value);
                    string fieldValue = string.Empty;
                    if (!row.IsNewRow)
                    {
                        // A cell holding a DataToken is stored by its ColumnName; any other value
                        // is stored as its string form.
                        DataToken valueToken = row.Cells[uxValueColumn.Index].Value as DataToken;
                        fieldValue = Convert.ToString(row.Cells[uxValueColumn.Index].Value);

                        if (valueToken != null)
                        {
                            fieldValue = valueToken.ColumnName;
                        }

                        // Reading has a side effect: a cell with no options gets a new default
                        // options object cached in its Tag.
                        MailMergeFieldOptions options = GetMailMergeFieldOptions(row.Cells[uxOptionsColumn.Index]);
                        MergeFieldType fieldType = GetFieldType(row.Cells[uxTypeColumn.Index]);

                        mergeItems.Add(new SimpleMergeItem() { FieldName = fieldName, FieldValue = fieldValue, FieldOptions = options, FieldType = fieldType });
                    }
                }

                return mergeItems;
            }
            set
            {
                // Rows are cleared before the null check, so assigning null leaves an empty grid.
                uxFieldsGrid.Rows.Clear();

                // Built from the current value column items, so SetDataColumnValues must have
                // filled them first; with duplicate column names the last item wins.
                Dictionary<string, Display<DataToken>> activityColumnLookupByColumnName = new Dictionary<string, Display<DataToken>>();

                foreach (Display<DataToken> column in this.uxValueColumn.Items)
                {
                    activityColumnLookupByColumnName[column.Value.ColumnName] = column;
                }

                if (value == null)
                    return;

                foreach (SimpleMergeItem item in value)
                {
                    Display<DataToken> valueDisplay;
                    // A column name with no matching token leaves valueDisplay null, so the row
                    // shows an empty value cell.
                    activityColumnLookupByColumnName.TryGetValue(item.FieldValue, out valueDisplay);

                    // typeMap holds every defined MergeFieldType, so this lookup fails only for an
                    // undefined numeric value.
                    Display<MergeFieldType> typeDisplay = this.typeMap[item.FieldType];
                    // Order matches the columns: field, value, type, options. The options object
                    // goes in as the cell value; GetMailMergeFieldOptions later moves it into the
                    // cell's Tag and the value becomes a summary text.
                    uxFieldsGrid.Rows.Add(new object[] { item.FieldName, valueDisplay, typeDisplay, item.FieldOptions });
                }
            }
        }

        public bool ReadOnly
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
                    // Without a binding the grid stays read-only even when the panel is editable.
                    this.uxFieldsGrid.ReadOnly = value || this.Binding == null;
                    this.uxImportFields.Visible = !this.readOnly;
                    this.uxFieldOptionsItem.Enabled = !value;
                    this.uxSourceDataFile.ReadOnly = value;
                    this.uxOptionsPanel.IsReadOnly = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActivityBindingProxy Binding
        {
            get
            {
                return uxSourceDataFile.Binding;
            }
            set
            {
                uxSourceDataFile.Binding = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IActivityProxyEx ContextActivity { get; set; }

        internal void SetItem(MailMergeOptions dataMergeItem)
        {
            this.Binding = dataMergeItem.Binding;
            this.SetDataColumnValues(); // must call before we set uxFieldsGrid.Rows, when Binding is null, this clears exactly the Rows being added below
            this.MergeItems = dataMergeItem.SimpleMergeItems;
            this.uxMergeRegion.Value = dataMergeItem.TableName;
            this.uxOptionsPanel.Flags = dataMergeItem.Flags;
        }
        internal MailMergeOptions GetItem()
        {
            // Fields
            MailMergeOptions result = new MailMergeOptions();
            result.SimpleMergeItems = this.MergeItems;
            // Always a region merge, whatever the grid holds.
            result.ItemType = ManipulationItemType.RegionMerge;
            result.Binding = this.Binding;
            result.TableName = this.uxMergeRegion.Value;
            result.Flags = this.uxOptionsPanel.Flags;
            return result;
        }
        /// <summary>
        /// Rebuilds the value column's token list from the current binding and sets whether the
        /// grid can be edited. With no binding the list is empty and the grid is disabled,
        /// read-only and has no new row.
        /// </summary>
        private void SetDataColumnValues()
        {
            ActivityBindingProxy bindingProxy = this.Binding;

            this.uxValueColumn.Items.Clear();
            this.uxFieldsGrid.Enabled = !(bindingProxy == null);
            this.uxFieldsGrid.ReadOnly = this.ReadOnly || bindingProxy == null;
            this.uxNoBindingSelectedLabel.Visible = bindingProxy == null;
            this.uxFieldsGrid.AllowUserToAddRows = !(bindingProxy == null);

            if (bindingProxy != null)
            {
                // Tokens come only from a bound activity that implements ISupportDataTokens; any
                // other activity leaves the list empty while the grid stays enabled.
                ISupportDataTokens data = bindingProxy.BoundActivityProxy as ISupportDataTokens;
                if (data != null)
                {
                    foreach (DataToken token in data.GetTokens(this.ContextActivity, bindingProxy, System.Globalization.CultureInfo.CurrentUICulture))
                    {
                        // Each item shows the token's DisplayName, but the MergeItems getter and
                        // setter match tokens by ColumnName.
                        Display<DataToken> display = new Display<DataToken>(token, token.DisplayName);
                        this.uxValueColumn.Items.Add(display);

                    }
                }
            }
        }

        private void uxFieldOptionsItem_OnBeforeCloseByRequest(object sender, Obnevio.EventArgs<DialogResult> e)
        {
            // Recorded before Close because Close raises the Closed handler, which reads this
            // flag.
            indexSelectorCloseWasCancel = e.Value == DialogResult.Cancel;
            uxIndexSelector.Close();
        }

        private void uxFieldsGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Cancels the grid's default handling of cell values it cannot format or parse.
            e.Cancel = true;
        }

        private void uxFieldsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the options column of data rows; header clicks have row index -1.
            if (e.ColumnIndex == this.uxOptionsColumn.Index && e.RowIndex >= 0)
            {
                DataGridViewRow gridrow = this.uxFieldsGrid.Rows[e.RowIndex];
                Rectangle r = uxFieldsGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                // The menu's Tag carries the clicked cell to the Opening and Closed handlers.
                this.uxIndexSelector.Tag = this.uxFieldsGrid[e.ColumnIndex, e.RowIndex];
                // Anchors the menu below the cell, at its left edge for left-to-right layout and
                // its right edge for right-to-left.
                this.uxIndexSelector.Show(this.uxFieldsGrid, this.RightToLeft == RightToLeft.No ? r.Left : r.Right, r.Bottom);
            }
        }

        private void uxFieldsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Keeps the options object in the cell's Tag and a summary in its visible value
            // whenever the options column changes.
            if (e.ColumnIndex == uxOptionsColumn.Index && e.RowIndex >= 0)
            {
                UpdateMailMergeFieldOptions(e.RowIndex, e.ColumnIndex);
            }
        }

        private MailMergeFieldOptions UpdateMailMergeFieldOptions(int rowIndex, int colIndex)
        {
            DataGridViewRow row = uxFieldsGrid.Rows[rowIndex];
            DataGridViewCell cell = row.Cells[colIndex];
            MailMergeFieldOptions options = GetMailMergeFieldOptions(cell);
            cell.Value = GetSummary(options);
            return options;
        }

        private String GetSummary(MailMergeFieldOptions options)
        {
            // The summary is only the display name of the render type; other options are not
            // shown.
            return AttributeHelper.GetEnumDisplayName(options.RenderType);
        }

        private void uxIndexSelectorOpening(object sender, CancelEventArgs e)
        {
            // Clears the previous cancel result, then loads the clicked cell's options into the
            // hosted editor.
            indexSelectorCloseWasCancel = false;
            DataGridViewCell cell = (DataGridViewCell)uxIndexSelector.Tag;
            this.uxFieldOptionsItem.Value = GetMailMergeFieldOptions(cell);
        }

        private void uxIndexSelectorOpened(object sender, EventArgs e)
        {
            this.uxFieldOptionsItem.Focus();
        }

        private void uxIndexSelectorClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // On any close that was not a cancel, the edited options replace the cell's Tag and
            // the summary is refreshed.
            if (!indexSelectorCloseWasCancel)
            {
                DataGridViewCell cell = (DataGridViewCell)uxIndexSelector.Tag;
                MailMergeFieldOptions value = this.uxFieldOptionsItem.Value;
                cell.Tag = value;
                cell.Value = this.GetSummary(value);

            }
            // Cleared so a later click sets the cell afresh.
            uxIndexSelector.Tag = null;
        }

        /// <summary>
        /// Looks in the Tag first, then for an options object in the cell value, and otherwise
        /// makes a default one. The result is always cached in the Tag, so later reads return the
        /// same instance. Because of the direct cast, the Tag may hold only MailMergeFieldOptions
        /// or null.
        /// </summary>
        private static MailMergeFieldOptions GetMailMergeFieldOptions(DataGridViewCell cell)
        {
            MailMergeFieldOptions options = null;
            options = (MailMergeFieldOptions)cell.Tag;
            if (options == null)
            {
                options = cell.Value as MailMergeFieldOptions;
                if (options != null)
                    cell.Tag = options;
                else
                {
                    options = new MailMergeFieldOptions();
                    cell.Tag = options;
                }
            }
            return options;
        }

        private void uxImportFields_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Same column-name lookup as the MergeItems setter, but null items are skipped.
                Dictionary<string, Display<DataToken>> activityColumnLookupByColumnName = new Dictionary<string, Display<DataToken>>();

                foreach (Display<DataToken> column in this.uxValueColumn.Items)
                {
                    if (column != null)
                        activityColumnLookupByColumnName[column.Value.ColumnName] = column;
                }

                UIHelper.ImportFields(
                    this,
                    this.uxFieldsGrid,
                    this.uxOptionsPanel,
                    this.typeMap,
                    this.uxFieldColumn.Index,
                    this.ContextActivity,
                    activityColumnLookupByColumnName);
            }
            catch (Exception exc)
            {
                // Import errors are shown in a short error dialog instead of propagating out of
                // the click handler.
                ShortErrorDialog.ShowDialog(exc, this);
            }
        }

        /// <summary>
        /// Maps a CLR type to a field type: float, double and decimal give Number; short, int and
        /// long give Integer. For example, typeof(long) gives Integer and typeof(byte) falls
        /// through to Default.
        /// </summary>
        private MergeFieldType GetMergeFieldType(Type type)
        {
            if (type == typeof(string))
            {
                return MergeFieldType.String;
            }
            else if (type == typeof(DateTime))
            {
                return MergeFieldType.DateTime;
            }
            else if (type == typeof(bool))
            {
                return MergeFieldType.Boolean;
            }
            else if (type == typeof(decimal) || type == typeof(float) || type == typeof(double))
            {
                return MergeFieldType.Number;
            }
            else if (type == typeof(short) || type == typeof(int) || type == typeof(long))
            {
                return MergeFieldType.Integer;
            }
            else
            {
                return MergeFieldType.Default;
            }
        }

        /// <summary>
        /// Supplies the activity whose tokens the editors offer. It also sets ContextActivity,
        /// which SetDataColumnValues passes to GetTokens and import passes on, so it should be
        /// called before SetItem.
        /// </summary>
        internal void InitializeTokenControls(IActivityProxyEx activity)
        {
            this.uxFieldOptionsItem.HostedControl.SetProxyTokens(activity);
            this.uxMergeRegion.SetProxyTokens(activity);
            // Reparses text already in the box against the newly supplied tokens.
            this.uxMergeRegion.TextBox.ReparseTokens();
            this.ContextActivity = activity;
            this.uxSourceDataFile.Context = activity;
        }

        private void uxFieldsGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            DataGridViewRow row = uxFieldsGrid.Rows[e.RowIndex];
            MailMergeFieldOptions options = GetMailMergeFieldOptions(row.Cells[uxOptionsColumn.Index]);
            row.Cells[uxOptionsColumn.Index].Value = GetSummary(new MailMergeFieldOptions());
            // Only the grid's new row gets the first type item as a default; rows added with
            // values keep their own type.
            if (row.IsNewRow)
                row.Cells[uxTypeColumn.Index].Value = uxTypeColumn.Items[0];
        }

        private MergeFieldType GetFieldType(DataGridViewCell dataGridViewCell)
        {
            object value = dataGridViewCell.Value;

            // Accepts either the raw enum or its Display wrapper as the cell value; anything else,
            // including null, gives Default.
            if (value is MergeFieldType)
                return (MergeFieldType)value;
            else if (value is Display<MergeFieldType>)
                return ((Display<MergeFieldType>)value).Value;

            return MergeFieldType.Default;
        }

        private void uxSourceDataFile_ValueChanged(object sender, EventArgs e)
        {
            // A new data file binding means a new token list, so the value column items and grid
            // state are rebuilt.
            this.SetDataColumnValues();
        }

        private void uxFieldsGrid_MouseClick(object sender, MouseEventArgs e)
        {
            // Show the custom drop down when the cell is clicked, and don't show it when the row header is clicked.
            if (uxFieldsGrid.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.RowHeader)
            {
                // Clicking a row header switches to keystroke editing and ends any edit, so
                // selecting a row does not open a cell editor.
                uxFieldsGrid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
                this.uxFieldsGrid.EndEdit();
            }
            else
            {
                // Any other click restores EditOnEnter, so entering a cell opens its editor at
                // once.
                uxFieldsGrid.EditMode = DataGridViewEditMode.EditOnEnter;
            }
        }

        private void uxHelpPanel_Click(object sender, EventArgs e)
        {
            LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, "Setup Table Mail Merge");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // The help icon is disposed explicitly on the disposing path.
                this.uxHelpIcon.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls, wires their events and applies layout and text from the
        /// form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataMailMergePanel));
            this.uxSourceDataFileLabel = new Obnevio.UI.LfLabel();
            this.uxImportFields = new Obnevio.UI.LfLinkLabel();
            this.uxFieldsGrid = new Obnevio.UI.DataGridViewEx();
            this.uxFieldColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValueColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxOptionsColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.uxIndexSelector = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.uxRegionNameFlowPanel = new Obnevio.UI.FlowPanel();
            this.uxMergeRegion = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxMergeRegionLabel = new Obnevio.UI.LfLabel();
            this.uxNoBindingSelectedLabel = new Obnevio.UI.LfLabel();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxOptionsPanel = new Obnevio.Workflow.Activities.DocumentEditing.UI.MailMergeOptionsPanel();
            this.uxSourceDataFile = new Obnevio.Workflow.UI.BindingControl();
            this.uxHelpPanel = new Obnevio.UI.RtlPanel();
            this.uxHelpPanelLabel = new Obnevio.UI.LfLabel();
            this.uxHelpIcon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsGrid)).BeginInit();
            this.uxRegionNameFlowPanel.SuspendLayout();
            this.uxHelpPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uxHelpIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // uxSourceDataFileLabel
            // 
            resources.ApplyResources(this.uxSourceDataFileLabel, "uxSourceDataFileLabel");
            this.uxSourceDataFileLabel.Name = "uxSourceDataFileLabel";
            // 
            // uxImportFields
            // 
            resources.ApplyResources(this.uxImportFields, "uxImportFields");
            this.uxImportFields.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxImportFields.LookStupidLikeStandardLinkLabel = true;
            this.uxImportFields.Name = "uxImportFields";
            this.uxImportFields.TabStop = true;
            this.uxImportFields.UseSystemPainting = true;
            this.uxImportFields.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uxImportFields_LinkClicked);
            // 
            // uxFieldsGrid
            // 
            this.uxFieldsGrid.AllowUserToResizeRows = false;
            resources.ApplyResources(this.uxFieldsGrid, "uxFieldsGrid");
            this.uxFieldsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.uxFieldsGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.uxFieldsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uxFieldsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxFieldColumn,
            this.uxValueColumn,
            this.uxTypeColumn,
            this.uxOptionsColumn});
            this.uxFieldsGrid.CustomSecondarySortColumn = null;
            this.uxFieldsGrid.CustomSecondarySortDescending = true;
            this.uxFieldsGrid.CustomSortColumn = null;
            this.uxFieldsGrid.CustomSortDescending = true;
            this.uxFieldsGrid.DefaultCustomSortOrder = System.Windows.Forms.SortOrder.Descending;
            this.uxFieldsGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxFieldsGrid.EnableHeadersVisualStyles = false;
            this.uxFieldsGrid.Name = "uxFieldsGrid";
            this.uxFieldsGrid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.uxFieldsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.uxFieldsGrid.ShowEditingIcon = false;
            this.uxFieldsGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxFieldsGrid_CellContentClick);
            this.uxFieldsGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.uxFieldsGrid_CellValueChanged);
            this.uxFieldsGrid.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.uxFieldsGrid_RowsAdded);
            this.uxFieldsGrid.MouseClick += new System.Windows.Forms.MouseEventHandler(this.uxFieldsGrid_MouseClick);
            // 
            // uxFieldColumn
            // 
            this.uxFieldColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxFieldColumn, "uxFieldColumn");
            this.uxFieldColumn.Name = "uxFieldColumn";
            this.uxFieldColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // uxValueColumn
            // 
            this.uxValueColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxValueColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.uxValueColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.uxValueColumn, "uxValueColumn");
            this.uxValueColumn.Name = "uxValueColumn";
            // 
            // uxTypeColumn
            // 
            this.uxTypeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.uxTypeColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.uxTypeColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.uxTypeColumn, "uxTypeColumn");
            this.uxTypeColumn.Name = "uxTypeColumn";
            // 
            // uxOptionsColumn
            // 
            this.uxOptionsColumn.ActiveLinkColor = System.Drawing.Color.Blue;
            this.uxOptionsColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.uxOptionsColumn, "uxOptionsColumn");
            this.uxOptionsColumn.Name = "uxOptionsColumn";
            this.uxOptionsColumn.ReadOnly = true;
            this.uxOptionsColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxOptionsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.uxOptionsColumn.TrackVisitedState = false;
            this.uxOptionsColumn.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // uxIndexSelector
            // 
            this.uxIndexSelector.Name = "uxIndexSelector";
            this.uxIndexSelector.ShowImageMargin = false;
            resources.ApplyResources(this.uxIndexSelector, "uxIndexSelector");
            this.uxIndexSelector.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.uxIndexSelectorClosed);
            this.uxIndexSelector.Opening += new System.ComponentModel.CancelEventHandler(this.uxIndexSelectorOpening);
            this.uxIndexSelector.Opened += new System.EventHandler(this.uxIndexSelectorOpened);
            // 
            // uxRegionNameFlowPanel
            // 
            resources.ApplyResources(this.uxRegionNameFlowPanel, "uxRegionNameFlowPanel");
            this.uxRegionNameFlowPanel.ArrangeByTabOrder = true;
            this.uxRegionNameFlowPanel.Controls.Add(this.uxMergeRegion);
            this.uxRegionNameFlowPanel.Controls.Add(this.uxMergeRegionLabel);
            this.uxRegionNameFlowPanel.Name = "uxRegionNameFlowPanel";
            this.uxRegionNameFlowPanel.ResizeControlsToFitHorizontally = Obnevio.UI.FlowPanel.AutoResize.Both;
            // 
            // uxMergeRegion
            // 
            resources.ApplyResources(this.uxMergeRegion, "uxMergeRegion");
            this.uxMergeRegion.ArrangeByTabOrder = true;
            this.uxMergeRegion.AutoSizeWidth = true;
            this.uxMergeRegion.BackColor = System.Drawing.Color.Transparent;
            this.uxMergeRegion.CacheTokensForTextBox = false;
            this.uxMergeRegion.IsValidationWarning = false;
            this.uxMergeRegion.LoadChildrentActivityTokens = false;
            this.uxMergeRegion.Name = "uxMergeRegion";
            this.uxMergeRegion.ShowTokenDialogItem = true;
            this.uxMergeRegion.SupportsGoToDefinition = false;
            this.uxMergeRegion.SupportsTokenEditor = true;
            this.uxMergeRegion.TokenMenuModifier = null;
            this.uxMergeRegion.ValidationError = "";
            this.uxMergeRegion.ValidationErrors = null;
            // 
            // uxMergeRegionLabel
            // 
            resources.ApplyResources(this.uxMergeRegionLabel, "uxMergeRegionLabel");
            this.uxMergeRegionLabel.Name = "uxMergeRegionLabel";
            // 
            // uxNoBindingSelectedLabel
            // 
            resources.ApplyResources(this.uxNoBindingSelectedLabel, "uxNoBindingSelectedLabel");
            this.uxNoBindingSelectedLabel.BackColor = System.Drawing.SystemColors.Window;
            this.uxNoBindingSelectedLabel.Name = "uxNoBindingSelectedLabel";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewComboBoxColumn1
            // 
            this.dataGridViewComboBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewComboBoxColumn1.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.dataGridViewComboBoxColumn1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.dataGridViewComboBoxColumn1, "dataGridViewComboBoxColumn1");
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            this.dataGridViewComboBoxColumn1.ReadOnly = true;
            // 
            // dataGridViewComboBoxColumn2
            // 
            this.dataGridViewComboBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewComboBoxColumn2.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.dataGridViewComboBoxColumn2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.dataGridViewComboBoxColumn2, "dataGridViewComboBoxColumn2");
            this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
            // 
            // uxOptionsPanel
            // 
            resources.ApplyResources(this.uxOptionsPanel, "uxOptionsPanel");
            this.uxOptionsPanel.Flags = Obnevio.Workflow.Activities.DocumentEditing.MailMergeFlags.None;
            this.uxOptionsPanel.IsReadOnly = false;
            this.uxOptionsPanel.Name = "uxOptionsPanel";
            this.uxOptionsPanel.RightToLeftLayout = false;
            this.uxOptionsPanel.ShowMergeDuplicateRegions = false;
            // 
            // uxSourceDataFile
            // 
            resources.ApplyResources(this.uxSourceDataFile, "uxSourceDataFile");
            this.uxSourceDataFile.AutoSizeHeight = true;
            this.uxSourceDataFile.Clearable = false;
            this.uxSourceDataFile.HandleNullBindingAsStartingEntry = false;
            this.uxSourceDataFile.HelpTopic = null;
            this.uxSourceDataFile.MinimumControlWidth = 0;
            this.uxSourceDataFile.Name = "uxSourceDataFile";
            this.uxSourceDataFile.ReadOnly = false;
            this.uxSourceDataFile.WarningPromptForBindingChange = null;
            this.uxSourceDataFile.ValueChanged += new System.EventHandler(this.uxSourceDataFile_ValueChanged);
            // 
            // uxHelpPanel
            // 
            resources.ApplyResources(this.uxHelpPanel, "uxHelpPanel");
            this.uxHelpPanel.Controls.Add(this.uxHelpPanelLabel);
            this.uxHelpPanel.Controls.Add(this.uxHelpIcon);
            this.uxHelpPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxHelpPanel.Name = "uxHelpPanel";
            this.uxHelpPanel.RightToLeftLayout = false;
            this.uxHelpPanel.Click += new System.EventHandler(this.uxHelpPanel_Click);
            // 
            // uxHelpPanelLabel
            // 
            resources.ApplyResources(this.uxHelpPanelLabel, "uxHelpPanelLabel");
            this.uxHelpPanelLabel.AutoEllipsis = true;
            this.uxHelpPanelLabel.Name = "uxHelpPanelLabel";
            this.uxHelpPanelLabel.Click += new System.EventHandler(this.uxHelpPanel_Click);
            // 
            // uxHelpIcon
            // 
            resources.ApplyResources(this.uxHelpIcon, "uxHelpIcon");
            this.uxHelpIcon.Name = "uxHelpIcon";
            this.uxHelpIcon.TabStop = false;
            this.uxHelpIcon.Click += new System.EventHandler(this.uxHelpPanel_Click);
            // 
            // DataMailMergePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxHelpPanel);
            this.Controls.Add(this.uxOptionsPanel);
            this.Controls.Add(this.uxNoBindingSelectedLabel);
            this.Controls.Add(this.uxRegionNameFlowPanel);
            this.Controls.Add(this.uxImportFields);
            this.Controls.Add(this.uxFieldsGrid);
            this.Controls.Add(this.uxSourceDataFileLabel);
            this.Controls.Add(this.uxSourceDataFile);
            this.Name = "DataMailMergePanel";
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsGrid)).EndInit();
            this.uxRegionNameFlowPanel.ResumeLayout(false);
            this.uxRegionNameFlowPanel.PerformLayout();
            this.uxHelpPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uxHelpIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
