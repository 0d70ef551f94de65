/*
 * Shows PDF fields the user can pick to add. Each row shows a field's caption in a read-only name
 * column and an add link in column 1. The class plugs into PDFFieldDataGridViewBase by supplying
 * the grid, the column indexes and AddRow. It leaves the value-change and layout overrides empty.
 * Double-click, Enter or Space select the focused fields through the base class, and Tab and
 * Shift+Tab move between rows. Painting replaces the grid's focus rectangle with a dotted outline
 * around the current row.
 */
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WinForms.Util;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = WinForms.Util.SuppressReasons.DesignerGeneratedCode)]
    public class PDFAddFieldDataGridView : PDFFieldDataGridViewBase
    {
        #region Private Fields
        /// <summary>
        /// These indexes must match the order in which InitializeComponent adds the columns: the
        /// name column first, then the add link.
        /// </summary>
        private const int FieldNameColumnIntIndexer = 0;
        private const int AddColumnIndexer = 1;
        private const string FieldNameColumnIndexer = "uxFieldName";
        private IContainer components;
        private DragDataGridView uxFields;
        private Obnevio.UI.DataGridViewLfTextBoxColumn uxFieldName;
        private DataGridViewLinkColumn uxAdd;
        #endregion Private Fields

        #region Protected Properties
        protected override DataGridView DataGridView
        {
            get { return uxFields; }
        }

        protected override int ToggleColumnIndex
        {
            get { return AddColumnIndexer; }
        }

        protected override int NameColumnIndex
        {
            get { return FieldNameColumnIntIndexer; }
        }

        /// <summary>
        /// Returns an empty string; this grid defines only a name column and a link column, with no
        /// value column.
        /// </summary>
        protected override string ValueFieldIndexer
        {
            get { return string.Empty; }
        }
        #endregion Protected Properties

        #region Public Properties
        public override bool ReadOnly
        {
            get { return base.ReadOnly; }
            set
            {
                base.ReadOnly = value;

                uxFields.ReadOnly = value;
                // The name column stays read-only whatever is assigned; only the grid itself
                // follows the ReadOnly value.
                uxFieldName.ReadOnly = true;
            }
        }

        public override bool AutoResizeColumnWidth
        {
            get { return false; }
        }
        #endregion Public Properties

        #region Protected Properties
        protected override bool ForAddingFields
        {
            get { return true; }
        }
        #endregion Protected Properties

        #region Constructor

        /// <summary>
        /// Does not call InitializeComponent, so uxFields stays null and DataGridView returns null;
        /// DetachEvents checks for that case.
        /// </summary>
        protected PDFAddFieldDataGridView()
        {
        }

        public PDFAddFieldDataGridView(IActivityProxyEx proxy)
            : base(proxy)
        {
            InitializeComponent();

            // Full-row selection keeps SelectedRows filled, and ProcessCmdKey checks SelectedRows
            // before handling Enter and Space.
            DataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        #endregion Constructor

        #region Protected Methods

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = BaseActivities.CommonSuppressMessages.LiteralStrParam, Justification = DesignerGeneratedCodeMessageIdJustification)]
        protected override int AddRow(PDFFieldProxy pdfField)
        {
            // The name column gets the caption and the link column gets the localized add text.
            // The row Tag then holds the field name, and the name cell Tag holds the proxy object
            // itself.
            int index = uxFields.Rows.Add(pdfField.Caption, Resources.AddPdfField);
            uxFields.Rows[index].Tag = pdfField.Name;

            uxFields[NameColumnIndex, index].Tag = pdfField;

            return index;
        }

        #region Event Handlers
        /// <summary>
        /// Left empty, so cell value changes trigger no work in this grid.
        /// </summary>
        protected override void DataGridViewCellValueChangedCore(DataGridViewCellEventArgs e)
        {
        }

        protected override void UpdateLayout()
        {
        }
        #endregion Event Handlers
        #endregion Protected Methods

        #region Private Methods

        #region Attach/Detach

        /// <summary>
        /// Adds double-click and row painting handlers on top of the base handlers; DetachEvents
        /// removes the same three.
        /// </summary>
        protected override void AttachEvents()
        {
            base.AttachEvents();
            DataGridView.MouseDoubleClick += new MouseEventHandler(DataGridViewMouseDoubleClick);

            DataGridView.RowPrePaint += new DataGridViewRowPrePaintEventHandler(DataGridViewRowPrePaint);
            DataGridView.RowPostPaint += new DataGridViewRowPostPaintEventHandler(DataGridViewRowPostPaint);
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();
            if (DataGridView != null)
            {
                DataGridView.MouseDoubleClick -= new MouseEventHandler(DataGridViewMouseDoubleClick);

                DataGridView.RowPrePaint -= new DataGridViewRowPrePaintEventHandler(DataGridViewRowPrePaint);
                DataGridView.RowPostPaint -= new DataGridViewRowPostPaintEventHandler(DataGridViewRowPostPaint);
            }
        }
        #endregion Attach/Detach

        private void DataGridViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (DataGridView.CurrentCell != null)
            {
                DataGridView.HitTestInfo info = DataGridView.HitTest(e.X, e.Y);
                // A click on the add link column is ignored here, and so is a click on the header
                // or empty space, where RowIndex is -1. With Shift held, RefreshSelectedRowsCache
                // runs before the fields are selected from the current row.
                if ((info.ColumnIndex != ToggleColumnIndex) && (info.RowIndex >= 0))
                {
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        RefreshSelectedRowsCache();
                    }

                    SelectFocusedFields(DataGridView.CurrentCell.RowIndex);
                }
            }
        }

        /// <summary>
        /// With rows selected, Enter or Space refreshes the selection cache, selects fields from
        /// the current row and consumes the key. Tab moves to column 0 of the next row and
        /// Shift+Tab to the previous row. For example, with 5 rows and row 4 current, Tab is passed
        /// on to the base class, and Shift+Tab on row 0 is passed on too.
        /// </summary>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (DataGridView.SelectedRows.Count > 0)
            {
                if (keyData == Keys.Enter || keyData == Keys.Space)
                {
                    RefreshSelectedRowsCache();
                    SelectFocusedFields(DataGridView.CurrentCell.RowIndex);
                    return true;
                }
            }

            if (keyData == Keys.Tab)
            {
                if (DataGridView.CurrentCell != null && DataGridView.CurrentCell.RowIndex < DataGridView.Rows.Count - 1)
                {
                    DataGridView.CurrentCell = DataGridView[0, DataGridView.CurrentCell.RowIndex + 1];
                    return true;
                }
            }

            if (keyData == (Keys.Tab | Keys.Shift))
            {
                if (DataGridView.Rows.Count > 0 && DataGridView.CurrentCell.RowIndex > 0)
                {
                    DataGridView.CurrentCell = DataGridView[0, DataGridView.CurrentCell.RowIndex - 1];
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = DesignerGeneratedCodeMessageIdJustification)]
        private void DataGridViewRowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Removing Focus from PaintParts stops the grid drawing its own focus rectangle, since
            // RowPostPaint draws a custom outline instead.
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
        }

        // Draw dotted line around the row 
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = DesignerGeneratedCodeMessageIdJustification)]
        private void DataGridViewRowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (DataGridView.CurrentCell != null && DataGridView.CurrentCell.RowIndex == e.RowIndex)
            {
                // Width and height are reduced by 1 and 2 because DrawRectangle covers Width+1 by
                // Height+1 pixels; this keeps the outline inside the row.
                Rectangle rectHighlight = new Rectangle(e.RowBounds.X,
                    e.RowBounds.Y,
                    e.RowBounds.Width - 1,
                    e.RowBounds.Height - 2);

                Pen p = new Pen(Color.Black, 1);
                // On a selected row, a solid black rectangle is drawn first. The pen then switches
                // to a light colour, so the dots alternate dark and light. Unselected rows get
                // black dots only.
                if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    e.Graphics.DrawRectangle(p, rectHighlight);
                    p.Color = Color.FromArgb(245, 219, 149);
                }
                p.DashStyle = DashStyle.Dot;
                e.Graphics.DrawRectangle(p, rectHighlight);
            }
        }

        #endregion Private Methods

        #region Designer generated code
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFAddFieldDataGridView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.uxFields = new Obnevio.Workflow.Activities.PDF.UI.DragDataGridView();
            this.uxFieldName = new Obnevio.UI.DataGridViewLfTextBoxColumn();
            this.uxAdd = new System.Windows.Forms.DataGridViewLinkColumn();
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).BeginInit();
            this.SuspendLayout();
            // 
            // uxFields
            // 
            this.uxFields.AllowDrop = true;
            this.uxFields.AllowUserToAddRows = false;
            this.uxFields.AllowUserToDeleteRows = false;
            this.uxFields.AllowUserToResizeColumns = false;
            this.uxFields.AllowUserToResizeRows = false;
            this.uxFields.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            this.uxFields.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.uxFields.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.uxFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.uxFields.ColumnHeadersHeight = 18;
            this.uxFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uxFieldName,
            this.uxAdd});
            resources.ApplyResources(this.uxFields, "uxFields");
            this.uxFields.GridColor = System.Drawing.Color.FromArgb(225, 225, 225);
            this.uxFields.Name = "uxFields";
            this.uxFields.RowHeadersVisible = false;
            this.uxFields.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.uxFields.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.uxFields.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // uxFieldName
            // 
            this.uxFieldName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.uxFieldName.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.uxFieldName, "uxFieldName");
            this.uxFieldName.MaxInputLength = 32767;
            this.uxFieldName.Name = "uxFieldName";
            this.uxFieldName.ReadOnly = true;
            this.uxFieldName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            // 
            // uxAdd
            // 
            this.uxAdd.ActiveLinkColor = System.Drawing.Color.Empty;
            this.uxAdd.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.White;
            this.uxAdd.DefaultCellStyle = dataGridViewCellStyle4;
            this.uxAdd.FillWeight = 5F;
            this.uxAdd.HeaderText = string.Empty;
            resources.ApplyResources(this.uxAdd, "uxAdd");
            this.uxAdd.Name = "uxAdd";
            this.uxAdd.ReadOnly = true;
            this.uxAdd.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.uxAdd.Text = string.Empty;
            this.uxAdd.TrackVisitedState = false;
            this.uxAdd.VisitedLinkColor = System.Drawing.Color.Empty;
            // 
            // PDFAddFieldDataGridView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxFields);
            this.Name = "PDFAddFieldDataGridView";
            ((System.ComponentModel.ISupportInitialize)(this.uxFields)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion Designer generated code
    }
}
