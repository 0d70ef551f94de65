/*
 * A grid control that lists PDF fields to write. The first column shows each field's caption and
 * cannot be edited, the second holds a value cell built for the field type, and the third is a
 * remove link. AddRow builds each row, tags it with the field name, stores the proxy on the name
 * cell, and sizes rows for multiline text boxes and multi-select list boxes. Value edits come back
 * through DataGridViewCellValueChangedCore, which finds the proxy by the row tag and passes on
 * only the value; there is no token name to edit or check.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.Activities.PDF.Field;
using ResourcesStrings = Obnevio.Workflow.Resources;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    public class PDFFieldWriterDataGridView : PDFFieldDataGridViewBase
    {
        /// <summary>
        /// These constants must match the column order and Name values set in InitializeComponent:
        /// field name 0, value 1, remove 2.
        /// </summary>
        private const int FieldNameColumnIntIndexer = 0;
        private const string FieldNameColumnIndexer = "uxFieldName";
        private const int RemoveColumnIndexer = 2;
        private const string ValueColumnIndexer = "uxValue";

        private IContainer components = null;
        private DragDataGridView uxFields;
        private DataGridViewTextBoxColumn uxFieldName;
        private DataGridViewTextBoxColumn uxValue;
        private DataGridViewLinkColumn uxRemove;

        protected override DataGridView DataGridView
        {
            get { return this.uxFields; }
        }
        protected override string ValueFieldIndexer
        {
            get { return ValueColumnIndexer; }
        }
        protected override int NameColumnIndex
        {
            get { return FieldNameColumnIntIndexer; }
        }

        /// <summary>
        /// The name column is forced back to read-only whatever value is set, so turning ReadOnly
        /// off never makes captions editable.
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
                this.uxFieldName.ReadOnly = true;
            }
        }

        protected override bool ForAddingFields
        {
            get
            {
                return false;
            }
        }

        protected PDFFieldWriterDataGridView() : base()
        {
            
        }

        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="proxy">Proxy for this Widget</param>
        public PDFFieldWriterDataGridView(IActivityProxyEx proxy)
            : base(proxy)
        {
            // Required for windows form designer support.
            this.InitializeComponent();

            // InitializeComponent has just sized the column with AllCells. Fixing that width as
            // the minimum and switching to no auto-size lets the user widen the column but not
            // shrink it below its first width. This overrides the Resizable False set by the
            // designer code.
            this.uxFieldName.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.uxFieldName.MinimumWidth = this.uxFieldName.Width;
            this.uxFieldName.Resizable = DataGridViewTriState.True;
        }

        protected override int ToggleColumnIndex
        {
            get { return PDFFieldWriterDataGridView.RemoveColumnIndexer; }
        }

        protected override int AddRow(PDFFieldProxy pdfField)
        {
            // The row shows the Caption. No renaming is done here, because writer rows carry no
            // token name.
            int rowAdded = this.uxFields.Rows.Add(pdfField.Caption, null, ResourcesStrings.RemovePdfField);
            this.uxFields[PDFFieldWriterDataGridView.FieldNameColumnIndexer, rowAdded].ToolTipText = pdfField.Caption;
            // The value cell comes from the base class helper, called with false here; the reader
            // grid passes true.
            this.uxFields[PDFFieldWriterDataGridView.ValueColumnIndexer, rowAdded] = 
                CreateDataGridViewCellForField(pdfField, false);
            // Every row's value tooltip is the display name of the field type; there are no
            // type-specific tooltips here.
            this.uxFields[PDFFieldWriterDataGridView.ValueColumnIndexer, rowAdded].ToolTipText =
                Obnevio.AttributeHelper.GetEnumDisplayName(pdfField.Type);
            // DataGridViewCellValueChangedCore finds the proxy by comparing its Name with this
            // tag.
            this.uxFields.Rows[rowAdded].Tag = pdfField.Name;
            // Resize textbox
            if (pdfField is PDFTextBoxFieldProxy)
            {
                PDFTextBoxFieldProxy pdfTextBoxField = pdfField as PDFTextBoxFieldProxy;
                if (pdfTextBoxField.IsMultiline)
                {
                    // Only this row becomes resizable, against the grid-wide setting, and its
                    // first height is kept as the lower limit before doubling.
                    this.uxFields.Rows[rowAdded].Resizable = DataGridViewTriState.True;
                    this.uxFields.Rows[rowAdded].MinimumHeight = this.uxFields.Rows[rowAdded].Height;
                    this.uxFields.Rows[rowAdded].Height = this.uxFields.Rows[rowAdded].Height* 2;
                }
            }
            else if ((pdfField is PDFListBoxFieldProxy) && ((PDFListBoxFieldProxy)pdfField).MultiSelect)
            {
                // The height is capped at 4 times the base height. Example: a base of 22 with 3
                // options gives 66, and with 9 options gives 88.
                int itemCount = ((PDFListBoxFieldProxy)pdfField).FieldOptionValues.Count;
                this.uxFields.Rows[rowAdded].Height = this.uxFields.Rows[rowAdded].Height *
                    (itemCount < 4 ? itemCount : 4);
            }
            // The proxy object goes on the name cell, while the row tag keeps only the name.
            this.uxFields[this.NameColumnIndex, rowAdded].Tag = pdfField;
            return rowAdded;
        }

        protected override void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e)
        {
            // Only the value is written back, since the caption column cannot be edited; the loop
            // stops at the first proxy whose Name matches the row tag.
            DataGridViewRow row = this.uxFields.Rows[e.RowIndex];
            foreach (PDFFieldProxy fieldProxy in this.PDFFields)
            {
                if (fieldProxy.Name.Equals(row.Tag))
                {
                    if (row.Cells[ValueColumnIndexer] != null)
                    {
                        PDFUtility.SetFieldValue(fieldProxy, row.Cells[ValueColumnIndexer].Value);
                    }
                    break;
                }
            }
        }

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
            // Owned components are released only when disposing is true; base.Dispose always runs
            // afterwards.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFFieldWriterDataGridView));
            this.uxFields = new Obnevio.Workflow.Activities.PDF.UI.DragDataGridView();
            this.uxFieldName = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            this.uxFieldName,
            this.uxValue,
            this.uxRemove});
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxFields.GridColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxFieldName
            // 
            this.uxFieldName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlDark;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxFieldName.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.uxFieldName, PDFFieldWriterDataGridView.FieldNameColumnIndexer);
            this.uxFieldName.Name = PDFFieldWriterDataGridView.FieldNameColumnIndexer;
            this.uxFieldName.ReadOnly = true;
            this.uxFieldName.Resizable = DataGridViewTriState.False;
            this.uxFieldName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // uxValue
            // 
            this.uxValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uxValue.FillWeight = 76.875F;
            resources.ApplyResources(this.uxValue, PDFFieldWriterDataGridView.ValueColumnIndexer);
            this.uxValue.Name = PDFFieldWriterDataGridView.ValueColumnIndexer;
            this.uxValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // uxRemove
            // 
            this.uxRemove.ActiveLinkColor = System.Drawing.Color.Blue;
            this.uxRemove.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.uxRemove.FillWeight = 28.125F;
            this.uxRemove.HeaderText = "";
            resources.ApplyResources(this.uxRemove, "uxRemove");
            this.uxRemove.Name = "uxRemove";
            this.uxRemove.ReadOnly = true;
            this.uxRemove.Resizable = DataGridViewTriState.False;
            this.uxRemove.Text = "";
            this.uxRemove.TrackVisitedState = false;
            this.uxRemove.VisitedLinkColor = System.Drawing.Color.Blue;
            // 
            // PDFFieldWriterDataGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFields);
            this.Name = "PDFFieldWriterDataGridView";
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
