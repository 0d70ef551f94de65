/*
 * A Windows Forms grid control that lists PDF fields to read. Each row holds an editable token
 * name, a value cell built for the field's type, and a remove link. AddRow builds a row from a
 * PDFFieldProxy: it makes the token name unique among the other selected fields, sizes the row for
 * multi-select list boxes and multiline text boxes, and tags the row with the field name and the
 * name cell with the proxy itself. Edits flow back through DataGridViewCellValueChangedCore, which
 * finds the proxy whose Name equals the row tag and copies the token name and value onto it. While
 * its handler is attached, every dirty-state change of the current cell runs ValidateAllRows,
 * which puts error text on empty or repeated token names.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using ResourcesStrings = Obnevio.Workflow.Resources;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class PDFFieldReaderDataGridView : PDFFieldDataGridViewBase
    {
        /// <summary>
        /// The int constants must match the order in which InitializeComponent adds the columns
        /// (token name 0, value 1, remove 2), and the string constants must match the column Name
        /// values set there.
        /// </summary>
        private const int TokenNameColumnIntIndexer = 0;
        private const string TokenNameColumnIndexer = "uxTokenName";
        private const int RemoveColumnIndexer = 2;
        private const string ValueColumnIndexer = "uxValue";

        private IContainer components = null;
        private DragDataGridView uxFields;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxTokenName;
        private DataGridViewTextBoxColumn uxValue;
        private DataGridViewLinkColumn uxRemove;

        /// <summary>
        /// These overrides give the base class the inner grid and the positions or names of the
        /// name, value and remove columns it works with.
        /// </summary>
        protected override DataGridView DataGridView
        {
            get { return this.uxFields; }
        }
        protected override int ToggleColumnIndex
        {
            get { return PDFFieldReaderDataGridView.RemoveColumnIndexer; }
        }
        protected override int NameColumnIndex
        {
            get { return PDFFieldReaderDataGridView.TokenNameColumnIntIndexer; }
        }
        protected override string ValueFieldIndexer
        {
            get { return PDFFieldReaderDataGridView.ValueColumnIndexer; }
        }

        /// <summary>
        /// The setter passes the flag both to the base class and to the inner grid, so cell editing
        /// is blocked as well.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                this.uxFields.ReadOnly = value;
            }
        }

        protected override bool ForAddingFields
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// This constructor skips InitializeComponent, so no grid or columns are created; only the
        /// proxy constructor builds the UI.
        /// </summary>
        protected PDFFieldReaderDataGridView() : base()
        {

        }

        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="proxy">Proxy for this Widget</param>
        public PDFFieldReaderDataGridView(IActivityProxyEx proxy)
            : base(proxy)
        {
            // Required for windows form designer support.
            this.InitializeComponent();
        }

        /// <summary>
        /// Add a row for the pdf field.
        /// </summary>
        /// <param name="pdfField">Pdf field for this row</param>
        /// <returns>Row was added at</returns>
        protected override int AddRow(PDFFieldProxy pdfField)
        {
            // The counter starts at 2, so the first clash becomes "Name(2)". Example: if another
            // selected field already uses "total", "Total" becomes "Total(2)"; if that is also
            // taken, it becomes "Total(3)". The suffix is always added to the saved original name,
            // so suffixes never stack.
            int counter = 2;
            string tokenName = pdfField.TokenName;

            // The check ignores case, skips the field itself and looks only at selected fields,
            // and a null or empty token name skips the loop. The loop renames the proxy itself,
            // not only the text shown in the row.
            while (!string.IsNullOrEmpty(pdfField.TokenName) &&
                this.PDFFields.Find(x => x != pdfField && x.Selected && string.Compare(x.TokenName, pdfField.TokenName, true) == 0) != null)
            {
                pdfField.TokenName = string.Format("{0}({1})", tokenName, counter);
                counter++;
            }

            // The value cell is added as null because the next statements replace it with a
            // type-specific cell; Rows.Add returns the new row's index, which every later
            // statement uses.
            int rowAdded = this.uxFields.Rows.Add(pdfField.TokenName, null, ResourcesStrings.RemovePdfField);
            this.uxFields[PDFFieldReaderDataGridView.TokenNameColumnIndexer, rowAdded].ToolTipText = pdfField.Caption;
            this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded] =
                CreateDataGridViewCellForField(pdfField, true);
            
            // Resize listbox
            if ((pdfField is PDFListBoxFieldProxy) && ((PDFListBoxFieldProxy)pdfField).MultiSelect)
            {
                // The row height is multiplied by the option count, capped at 4. Example: a base
                // height of 22 with 2 options gives 44, and 10 options give 88.
                int itemCount = ((PDFListBoxFieldProxy)pdfField).FieldOptionValues.Count;
                this.uxFields.Rows[rowAdded].Height = this.uxFields.Rows[rowAdded].Height *
                (itemCount < 4 ? itemCount : 4);
            }
            else if (pdfField is PDFCheckBoxFieldProxy)
            {
                // If Checkbox field, set column style as middle align.
                ((DataGridViewCheckBoxCell)this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded]).ThreeState = true;
                // The cell was made three-state above, which lets it hold
                // CheckState.Indeterminate. It is locked read-only and given its own tooltip, so
                // the generic type tooltip below does not replace it.
                this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded].Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded].Value = CheckState.Indeterminate;
                this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded].ReadOnly = true;
                this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded].ToolTipText = ResourcesStrings.PDFReadFieldActivity_CheckboxValueTooltip;
            }
            else if (pdfField is PDFTextBoxFieldProxy)
            {
                 PDFTextBoxFieldProxy pdfTextBoxField = pdfField as PDFTextBoxFieldProxy;
                if (pdfTextBoxField.IsMultiline)
                {
                    // Resizable True overrides the grid-wide AllowUserToResizeRows false for this
                    // row only. MinimumHeight is set before doubling, so the user can shrink the
                    // row back to single-line height but no further.
                    this.uxFields.Rows[rowAdded].Resizable = DataGridViewTriState.True;
                    this.uxFields.Rows[rowAdded].MinimumHeight = this.uxFields.Rows[rowAdded].Height ;
                    this.uxFields.Rows[rowAdded].Height = this.uxFields.Rows[rowAdded].Height * 2;
                }
            }


            // DataGridViewCellValueChangedCore finds the proxy by comparing its Name with this tag
            // and stops at the first match.
            this.uxFields.Rows[rowAdded].Tag = pdfField.Name;
            // This is a fallback that applies only when no type-specific tooltip was set; so far
            // only the checkbox branch sets one.
            if (string.IsNullOrEmpty(this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded].ToolTipText))
            {
                this.uxFields[PDFFieldReaderDataGridView.ValueColumnIndexer, rowAdded].ToolTipText =
                Obnevio.AttributeHelper.GetEnumDisplayName(pdfField.Type);
            }
            // Signature fields show their type but their value cannot be edited.
            if (pdfField.Type == PDFFieldType.Signature)
            {
                this.uxFields[ValueColumnIndexer, rowAdded].ReadOnly = true;
            }
            // The name cell keeps the proxy object itself, while the row tag above keeps only the
            // field name.
            this.uxFields[this.NameColumnIndex, rowAdded].Tag = pdfField;
            return rowAdded;
        }

        protected override void AttachEvents()
        {
            base.AttachEvents();
            // Removing a new delegate instance in DetachEvents works because delegates compare
            // equal when their target and method match.
            this.DataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridView_CurrentCellDirtyStateChanged);
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();
            this.DataGridView.CurrentCellDirtyStateChanged -= new System.EventHandler(this.DataGridView_CurrentCellDirtyStateChanged);
        }

        #region DataGridView events handlers
        /// <summary>
        /// The message to warn user that invalid token name.
        /// </summary>
        private void DataGridView_CurrentCellDirtyStateChanged(object sender,
            System.EventArgs e)
        {
            // Validation runs on every dirty-state change, so errors update while the user is
            // still typing.
            this.ValidateAllRows();
        }

        /// <summary>
        /// Foreach token name column in all rows, check whether the form data is empty or not unique
        /// </summary>
        public void ValidateAllRows()
        {
            // The method exits early unless a current cell exists and lies in the token name
            // column, so edits to value cells never revalidate.
            DataGridViewCell currentCell = this.DataGridView.CurrentCell;
            if (currentCell == null || this.DataGridView.Rows.Count == 0)
            {
                return;
            }
            if (!string.Equals(this.uxFields.Columns[currentCell.ColumnIndex].Name,
                    PDFFieldReaderDataGridView.TokenNameColumnIndexer))
            {
                return;
            }
            // Make sure the data is committed to the underlying datasource
            this.DataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            
            // The first row with a given name is accepted and later rows with the same name in any
            // case are flagged. Example: rows "Amount", "amount", "" get no error,
            // TokenNameExisted and NameIsNull. FormattedValue is read because CommitEdit has just
            // pushed the edit.
            List<string> tokenNames = new List<string>();
            foreach (DataGridViewRow row in this.uxFields.Rows)
            {
                string name = row.Cells[currentCell.ColumnIndex].FormattedValue as string;
                string errorText;
                if (string.IsNullOrEmpty(name))
                {
                    errorText = ResourcesStrings.NameIsNull;
                }
                else if (tokenNames.Exists(x => string.Compare(x, name, true) == 0))
                {
                    errorText = string.Format(ResourcesStrings.TokenNameExisted, name);
                }
                else
                {
                    errorText = string.Empty;
                    tokenNames.Add(name);
                }
                // An empty string clears any error left from an earlier pass, so fixed rows lose
                // their marker.
                row.Cells[currentCell.ColumnIndex].ErrorText = errorText;
            }
        }

        /// <summary>
        /// When user change any value in the datagridview, the token name and value
        /// of the matching field will be updated.
        /// </summary>
        /// <param name="e"></param>
        protected override void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e)
        {
            // The row is matched to its proxy through the field name stored in the row tag by
            // AddRow. Both the token name and the value are copied back, whichever cell changed.
            DataGridViewRow row = this.uxFields.Rows[e.RowIndex];
            foreach (PDFFieldProxy fieldProxy in this.PDFFields)
            {
                if (fieldProxy.Name.Equals(row.Tag))
                {
                    if (row.Cells[PDFFieldReaderDataGridView.TokenNameColumnIndexer] != null)
                    {
                        // The cast takes the raw cell value, so an emptied cell sets TokenName to
                        // null.
                        fieldProxy.TokenName = (string)row.Cells[PDFFieldReaderDataGridView.TokenNameColumnIndexer].Value;
                    }
                    if (row.Cells[PDFFieldReaderDataGridView.ValueColumnIndexer] != null)
                    {
                        PDFUtility.SetFieldValue(fieldProxy, row.Cells[PDFFieldReaderDataGridView.ValueColumnIndexer].Value);
                    }
                    break;
                }
            }
        }
        #endregion

        #region GUI MEMBER CALLS NOT SUPPORTED!     
        /// <summary>
        /// Note: not supported.
        /// </summary>        
        protected override void UpdateLayout()
        {
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose, and base.Dispose always
            // runs last.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFieldReaderDataGridView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxFields = new Obnevio.Workflow.Activities.PDF.UI.DragDataGridView();
            this.uxTokenName = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uxRemove = new System.Windows.Forms.DataGridViewLinkColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.SuspendLayout();
            // 
            // uxFields
            // 
            this.uxFields.AllowDrop = true;
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeRows = false;
            this.uxFields.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.uxFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.uxFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxFields.ColumnHeadersHeight = 18;
            this.uxFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxTokenName,
            this.uxValue,
            this.uxRemove});
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxFields.GridColor = Color.FromArgb(225, 225, 225);
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxTokenName
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxTokenName.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.uxTokenName, PDFFieldReaderDataGridView.TokenNameColumnIndexer);
            this.uxTokenName.MaxInputLength = 32767;
            this.uxTokenName.Name = PDFFieldReaderDataGridView.TokenNameColumnIndexer;
            this.uxTokenName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.uxValue, PDFFieldReaderDataGridView.ValueColumnIndexer);
            this.uxValue.Name = PDFFieldReaderDataGridView.ValueColumnIndexer;
            this.uxValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxRemove
            // 
            this.uxRemove.ActiveLinkColor = System.Drawing.Color.Blue;
            this.uxRemove.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
            this.uxRemove.DefaultCellStyle = dataGridViewCellStyle2;
            this.uxRemove.FillWeight = 5F;
            this.uxRemove.HeaderText = "";
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.ReadOnly = true;
            this.uxRemove.Resizable = DataGridViewTriState.False;
            this.uxRemove.Text = "";
            this.uxRemove.TrackVisitedState = false;
            this.uxRemove.ActiveLinkColor = Color.Blue;

            // 
            // PDFFieldReaderDataGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFields);
            this.Name = "PDFFieldReaderDataGridView";
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
