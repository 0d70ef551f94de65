/*
 * A WinForms user control for editing a list of mail-merge fields in a grid with four columns:
 * field name, value, field type and an options link. Each row's options object lives on the
 * options cell's Tag, while the cell's Value shows only a summary of its render type. Clicking the
 * link shows a context menu that hosts an options editor. The menu's Opening handler loads that
 * cell's options, and its Closed handler writes them back unless the editor asked to close with
 * Cancel. MergeItems turns rows into SimpleMergeItem objects and back, and InitializeTokenControls
 * supplies the activity proxy that the value column and the editor use.
 */
using Obnevio;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.ControlHost;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.DataGridView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DataGridViewHitTestInfo = System.Windows.Forms.DataGridView.HitTestInfo;

namespace Obnevio.Workflow.Activities.DocumentEditing.UI
{
    public class SimpleMailMergePanel : RtlUserControl
    {
        /// <summary>
        /// Created in the constructor rather than in InitializeComponent, and shown inside
        /// uxIndexSelector.
        /// </summary>
        private readonly FieldOptionsControlHost uxFieldOptionsItem;

        /// <summary>
        /// Set by the editor's close request and reset on each Opening, so a menu dismissed any
        /// other way (for example by clicking elsewhere) still commits its options.
        /// </summary>
        private bool indexSelectorCloseWasCancel;

        /// <summary>
        /// Holds one Display instance per enum value, the same instance added to the type combo's
        /// Items, so rows added through the setter or the import hold a value the combo recognizes.
        /// </summary>
        private Dictionary<MergeFieldType, Display<MergeFieldType>> typeMap = new Dictionary<MergeFieldType, Display<MergeFieldType>>();

        private bool readOnly;

        private IContainer components;

        private DataGridViewEx uxFieldsGrid;

        private LfLinkLabel uxImportFields;

        private ThemedContextMenuStrip uxIndexSelector;

        private DataGridViewTextWithTokensMenuColumn dataGridViewTextWithTokensMenuColumn1;

        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;

        private DataGridViewTextWithTokensMenuColumn dataGridViewTextWithTokensMenuColumn2;

        private MailMergeOptionsPanel uxOptionsPanel;

        private DataGridViewTextBoxColumn uxFieldColumn;

        private DataGridViewTextWithTokensMenuColumn uxValueColumn;

        private DataGridViewComboBoxColumn uxTypeColumn;

        private DataGridViewLinkColumn uxOptionsColumn;

        public List<SimpleMergeItem> MergeItems
        {
            get
            {
                List<SimpleMergeItem> list = new List<SimpleMergeItem>();
                foreach (DataGridViewRow row in uxFieldsGrid.Rows)
                {
                    string fieldName = Convert.ToString(row.Cells[uxFieldColumn.Index].Value);
                    if (row.IsNewRow)
                    {
                        continue;
                    }
                    string fieldValue = Convert.ToString(row.Cells[uxValueColumn.Index].Value);
                    // Options come from the cell's Tag, because the cell's Value holds only the
                    // summary string.
                    MailMergeFieldOptions mailMergeFieldOptions = GetMailMergeFieldOptions(row.Cells[uxOptionsColumn.Index]);
                    MergeFieldType fieldType = GetFieldType(row.Cells[uxTypeColumn.Index]);
                    list.Add(new SimpleMergeItem
                    {
                        FieldName = fieldName,
                        FieldValue = fieldValue,
                        FieldOptions = mailMergeFieldOptions,
                        FieldType = fieldType
                    });
                }
                return list;
            }
            set
            {
                // Appends rows without clearing existing ones. Each Rows.Add raises RowsAdded,
                // which moves the passed options object from the cell Value into its Tag before
                // the Value is replaced by a summary.
                foreach (SimpleMergeItem item in value)
                {
                    // Every defined enum value is in typeMap, so only an undefined numeric
                    // FieldType would throw here.
                    Display<MergeFieldType> value2 = typeMap[item.FieldType];
                    uxFieldsGrid.Rows.Add(item.FieldName, item.FieldValue, value2, item.FieldOptions);
                }
            }
        }

        public MailMergeFlags Flags
        {
            get
            {
                return uxOptionsPanel.Flags;
            }
            set
            {
                uxOptionsPanel.Flags = value;
            }
        }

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
                    uxFieldsGrid.ReadOnly = value;
                    // The import link is hidden rather than disabled while read-only.
                    uxImportFields.Visible = !readOnly;
                    uxFieldOptionsItem.Enabled = !value;
                    uxOptionsPanel.IsReadOnly = value;
                }
            }
        }

        public SimpleMailMergePanel()
        {
            InitializeComponent();
            uxFieldOptionsItem = new FieldOptionsControlHost();
            uxFieldOptionsItem.OnBeforeCloseByRequest += uxFieldOptionsItem_OnBeforeCloseByRequest;
            uxFieldOptionsItem.SetContextMenu(uxIndexSelector);
            uxFieldsGrid.EnableRowSelectionChangedEvent = true;
            // Cancelling data errors suppresses the grid's default error handling, for example
            // when a type cell holds a value that is not among the combo items.
            uxFieldsGrid.DataError += uxFieldsGrid_DataError;
            // Items are Display objects, so the combo shows DisplayValue and stores Value.
            uxTypeColumn.DisplayMember = "DisplayValue";
            uxTypeColumn.ValueMember = "Value";
            foreach (MergeFieldType value in Enum.GetValues(typeof(MergeFieldType)))
            {
                Display<MergeFieldType> display = new Display<MergeFieldType>(value, AttributeHelper.GetEnumDisplayName(value));
                uxTypeColumn.Items.Add(display);
                typeMap[value] = display;
            }
            // The placeholder row existed before the combo items were filled, so it is given a
            // default summary and the first type here.
            uxFieldsGrid.Rows[0].Cells[uxOptionsColumn.Index].Value = GetSummary(new MailMergeFieldOptions());
            uxFieldsGrid.Rows[0].Cells[uxTypeColumn.Index].Value = uxTypeColumn.Items[0];
        }

        private void uxFieldsGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        private void uxFieldOptionsItem_OnBeforeCloseByRequest(object sender, Obnevio.EventArgs<DialogResult> e)
        {
            // Must be recorded before Close, because Close raises Closed, which reads this flag.
            indexSelectorCloseWasCancel = e.Value == DialogResult.Cancel;
            uxIndexSelector.Close();
        }

        private void uxFieldsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == uxOptionsColumn.Index && e.RowIndex >= 0)
            {
                DataGridViewRow dataGridViewRow = uxFieldsGrid.Rows[e.RowIndex];
                Rectangle cellDisplayRectangle = uxFieldsGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                // The menu's Tag carries the clicked cell to the Opening and Closed handlers.
                uxIndexSelector.Tag = uxFieldsGrid[e.ColumnIndex, e.RowIndex];
                // In right-to-left layout the menu is anchored at the cell's right edge, otherwise
                // at its left; in both cases it opens below the cell.
                uxIndexSelector.Show(uxFieldsGrid, (base.RightToLeft != RightToLeft.No) ? cellDisplayRectangle.Right : cellDisplayRectangle.Left, cellDisplayRectangle.Bottom);
            }
        }

        private void uxFieldsGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == uxOptionsColumn.Index && e.RowIndex >= 0)
            {
                // Keeps the displayed summary in step with the options stored in the Tag whenever
                // the cell's Value changes.
                UpdateMailMergeFieldOptions(e.RowIndex, e.ColumnIndex);
            }
        }

        private MailMergeFieldOptions UpdateMailMergeFieldOptions(int rowIndex, int colIndex)
        {
            DataGridViewRow dataGridViewRow = uxFieldsGrid.Rows[rowIndex];
            DataGridViewCell cell = dataGridViewRow.Cells[colIndex];
            MailMergeFieldOptions mailMergeFieldOptions = GetMailMergeFieldOptions(cell);
            cell.Value = GetSummary(mailMergeFieldOptions);
            return mailMergeFieldOptions;
        }

        private string GetSummary(MailMergeFieldOptions options)
        {
            return AttributeHelper.GetEnumDisplayName(options.RenderType);
        }

        private void UxIndexSelectorOpening(object sender, CancelEventArgs e)
        {
            indexSelectorCloseWasCancel = false;
            DataGridViewCell cell = (DataGridViewCell)uxIndexSelector.Tag;
            uxFieldOptionsItem.Value = GetMailMergeFieldOptions(cell);
        }

        private void UxIndexSelectorOpened(object sender, EventArgs e)
        {
            uxFieldOptionsItem.Focus();
        }

        private void UxIndexSelectorClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (!indexSelectorCloseWasCancel)
            {
                DataGridViewCell dataGridViewCell = (DataGridViewCell)uxIndexSelector.Tag;
                MailMergeFieldOptions value = uxFieldOptionsItem.Value;
                // Tag is set before Value, so the CellValueChanged raised by the Value change
                // summarizes the new options.
                dataGridViewCell.Tag = value;
                dataGridViewCell.Value = GetSummary(value);
            }
            // Clears the cell reference so the next Opening works only with the cell set by the
            // next click.
            uxIndexSelector.Tag = null;
        }

        /// <summary>
        /// Checks the Tag first, then a Value that is itself an options object, and otherwise
        /// creates defaults. Every path leaves the result in Tag, so later calls return the same
        /// instance.
        /// </summary>
        private static MailMergeFieldOptions GetMailMergeFieldOptions(DataGridViewCell cell)
        {
            MailMergeFieldOptions mailMergeFieldOptions = null;
            mailMergeFieldOptions = (MailMergeFieldOptions)cell.Tag;
            if (mailMergeFieldOptions == null)
            {
                mailMergeFieldOptions = (cell.Value as MailMergeFieldOptions);
                if (mailMergeFieldOptions != null)
                {
                    cell.Tag = mailMergeFieldOptions;
                }
                else
                {
                    mailMergeFieldOptions = new MailMergeFieldOptions();
                    cell.Tag = mailMergeFieldOptions;
                }
            }
            return mailMergeFieldOptions;
        }

        private void uxImportFields_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Any failure while importing fields is shown in an error dialog and does not
                // propagate.
                UIHelper.ImportFields(this, uxFieldsGrid, uxOptionsPanel, typeMap, uxFieldColumn.Index, uxValueColumn.Proxy, null);
            }
            catch (Exception e2)
            {
                ShortErrorDialog.ShowDialog(e2, this);
            }
        }

        /// <summary>
        /// Gives both the value column and the options editor the activity proxy they need for
        /// their token lists.
        /// </summary>
        internal void InitializeTokenControls(IActivityProxyEx activity)
        {
            uxValueColumn.Proxy = activity;
            uxFieldOptionsItem.HostedControl.SetProxyTokens(activity);
        }

        private void uxFieldsGrid_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            DataGridViewRow dataGridViewRow = uxFieldsGrid.Rows[e.RowIndex];
            // Called only for its side effect: it caches any options object passed as the cell
            // Value into the Tag before the next line overwrites that Value.
            GetMailMergeFieldOptions(dataGridViewRow.Cells[uxOptionsColumn.Index]);
            // Always writes the default summary. The CellValueChanged this raises then rewrites it
            // from the cached options, for example a row added with non-default options.
            dataGridViewRow.Cells[uxOptionsColumn.Index].Value = GetSummary(new MailMergeFieldOptions());
            if (dataGridViewRow.IsNewRow)
            {
                // Only the new-row placeholder gets the first type. Rows added with values keep
                // the type they were given.
                dataGridViewRow.Cells[uxTypeColumn.Index].Value = uxTypeColumn.Items[0];
            }
        }

        /// <summary>
        /// Accepts a raw enum value or a Display wrapper, and returns Default for anything else,
        /// including null.
        /// </summary>
        private MergeFieldType GetFieldType(DataGridViewCell dataGridViewCell)
        {
            object value = dataGridViewCell.Value;
            if (value is MergeFieldType)
            {
                return (MergeFieldType)value;
            }
            if (value is Display<MergeFieldType>)
            {
                return ((Display<MergeFieldType>)value).Value;
            }
            return MergeFieldType.Default;
        }

        private void uxFieldsGrid_MouseClick(object sender, MouseEventArgs e)
        {
            DataGridViewHitTestInfo dataGridViewHitTestInfo = uxFieldsGrid.HitTest(e.X, e.Y);
            // A click on a row header switches the grid to keystroke editing and ends any edit, so
            // the row can be selected without a cell editor opening. A click anywhere else
            // restores edit-on-enter.
            if (dataGridViewHitTestInfo.Type == DataGridViewHitTestType.RowHeader)
            {
                uxFieldsGrid.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
                uxFieldsGrid.EndEdit();
            }
            else
            {
                uxFieldsGrid.EditMode = DataGridViewEditMode.EditOnEnter;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which includes uxIndexSelector.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleMailMergePanel));
            this.uxFieldsGrid = new Obnevio.UI.DataGridViewEx();
            this.uxFieldColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxValueColumn = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn();
            this.uxTypeColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.uxOptionsColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.uxImportFields = new Obnevio.UI.LfLinkLabel();
            this.uxIndexSelector = new Obnevio.UI.ThemedContextMenuStrip(this.components);
            this.dataGridViewTextWithTokensMenuColumn1 = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextWithTokensMenuColumn2 = new Obnevio.Workflow.UI.DataGridView.DataGridViewTextWithTokensMenuColumn();
            this.uxOptionsPanel = new MailMergeOptionsPanel();
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsGrid)).BeginInit();
            this.SuspendLayout();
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
            this.uxFieldsGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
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
            resources.ApplyResources(this.uxValueColumn, "uxValueColumn");
            this.uxValueColumn.Name = "uxValueColumn";
            this.uxValueColumn.Proxy = null;
            this.uxValueColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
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
            // uxIndexSelector
            // 
            this.uxIndexSelector.Name = "uxIndexSelector";
            this.uxIndexSelector.ShowImageMargin = false;
            resources.ApplyResources(this.uxIndexSelector, "uxIndexSelector");
            this.uxIndexSelector.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.UxIndexSelectorClosed);
            this.uxIndexSelector.Opening += new System.ComponentModel.CancelEventHandler(this.UxIndexSelectorOpening);
            this.uxIndexSelector.Opened += new System.EventHandler(this.UxIndexSelectorOpened);
            // 
            // dataGridViewTextWithTokensMenuColumn1
            // 
            this.dataGridViewTextWithTokensMenuColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextWithTokensMenuColumn1, "dataGridViewTextWithTokensMenuColumn1");
            this.dataGridViewTextWithTokensMenuColumn1.Name = "dataGridViewTextWithTokensMenuColumn1";
            this.dataGridViewTextWithTokensMenuColumn1.Proxy = null;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextWithTokensMenuColumn2
            // 
            this.dataGridViewTextWithTokensMenuColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextWithTokensMenuColumn2, "dataGridViewTextWithTokensMenuColumn2");
            this.dataGridViewTextWithTokensMenuColumn2.Name = "dataGridViewTextWithTokensMenuColumn2";
            this.dataGridViewTextWithTokensMenuColumn2.Proxy = null;
            // 
            // uxOptionsPanel
            // 
            resources.ApplyResources(this.uxOptionsPanel, "uxOptionsPanel");
            this.uxOptionsPanel.Flags = MailMergeFlags.None;
            this.uxOptionsPanel.IsReadOnly = false;
            this.uxOptionsPanel.Name = "uxOptionsPanel";
            this.uxOptionsPanel.RightToLeftLayout = false;
            this.uxOptionsPanel.ShowMergeDuplicateRegions = false;
            // 
            // SimpleMailMergePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxOptionsPanel);
            this.Controls.Add(this.uxImportFields);
            this.Controls.Add(this.uxFieldsGrid);
            this.DoubleBuffered = true;
            this.Name = "SimpleMailMergePanel";
            ((System.ComponentModel.ISupportInitialize)(this.uxFieldsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
