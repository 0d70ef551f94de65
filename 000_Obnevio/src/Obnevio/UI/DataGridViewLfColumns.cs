/*
 * Supplies grid column and cell types that change how cells are drawn or edited. Each column
 * installs its cell as the CellTemplate, and each cell reads its settings from its OwningColumn,
 * so a cell placed in another column type behaves like its base cell. The password text cell shows
 * dots in place of its characters and opens a system password text box for editing; the check box
 * cell draws read-only cells greyed; the text-and-image cell shifts its text to make room for the
 * column's image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>A text column whose cells can hide what they hold (passwords): shown and typed as dots.</summary>
    public class DataGridViewLfTextBoxColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewLfTextBoxColumn()
        {
            this.CellTemplate = new DataGridViewLfTextBoxCell();
        }

        public bool PasswordColumn { get; set; }

        /// <summary>
        /// base.Clone makes a copy with the standard column settings; copying PasswordColumn here
        /// keeps the flag on cloned columns.
        /// </summary>
        public override object Clone()
        {
            DataGridViewLfTextBoxColumn column = (DataGridViewLfTextBoxColumn)base.Clone();
            column.PasswordColumn = this.PasswordColumn;
            return column;
        }
    }

    public class DataGridViewLfTextBoxCell : DataGridViewTextBoxCell
    {
        private bool IsPassword
        {
            // Read from the owning column each time, so changing PasswordColumn affects every
            // existing cell.
            get { return this.OwningColumn is DataGridViewLfTextBoxColumn && ((DataGridViewLfTextBoxColumn)this.OwningColumn).PasswordColumn; }
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            object formatted = base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            string text = formatted as string;
            // Only display formatting is masked, one dot for each character, so "abc" shows as
            // three dots; other contexts get the base result unchanged.
            return this.IsPassword && text != null && (context & DataGridViewDataErrorContexts.Formatting) != 0 && (context & DataGridViewDataErrorContexts.ClipboardContent) == 0
                ? new string('\u25CF', text.Length) : formatted;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // A password cell's editor starts with the stored string rather than the dots, and a
            // value that is not a string starts it empty.
            base.InitializeEditingControl(rowIndex, this.IsPassword ? this.GetValue(rowIndex) as string : initialFormattedValue, dataGridViewCellStyle);
            TextBox box = this.DataGridView.EditingControl as TextBox;
            if (box != null)
                box.UseSystemPasswordChar = this.IsPassword;
        }
    }

    /// <summary>A check box column whose read-only cells show greyed.</summary>
    public class DataGridViewLfCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewLfCheckBoxColumn()
        {
            this.CellTemplate = new DataGridViewLfCheckBoxCell();
        }
    }

    public class DataGridViewLfCheckBoxCell : DataGridViewCheckBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Editable cells paint exactly as the base cell does.
            if (!this.ReadOnly)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // The base paints the background and borders but not the check mark, which is drawn
            // greyed below.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);
            const int size = 13;
            // Only Checked, or a true bool, shows as checked; Indeterminate and null show
            // unchecked.
            bool isChecked = formattedValue is CheckState ? (CheckState)formattedValue == CheckState.Checked : formattedValue is bool && (bool)formattedValue;
            // Centred in the cell: in an 80x22 cell the 13-pixel box is placed at X+33, Y+4.
            Rectangle box = new Rectangle(cellBounds.X + (cellBounds.Width - size) / 2, cellBounds.Y + (cellBounds.Height - size) / 2, size, size);
            ControlPaint.DrawCheckBox(graphics, box, ButtonState.Inactive | (isChecked ? ButtonState.Checked : ButtonState.Normal));
        }
    }

    /// <summary>A text column whose cells show the column's image before their text.</summary>
    public class DataGridViewLfTextAndImageColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewLfTextAndImageColumn()
        {
            this.CellTemplate = new DataGridViewLfTextAndImageCell();
        }

        /// <summary>
        /// One image shared by every cell in the column.
        /// </summary>
        public Image Image { get; set; }

        public override object Clone()
        {
            DataGridViewLfTextAndImageColumn column = (DataGridViewLfTextAndImageColumn)base.Clone();
            // Copied so that a cloned column keeps its image.
            column.Image = this.Image;
            return column;
        }
    }

    public class DataGridViewLfTextAndImageCell : DataGridViewTextBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            Image image = this.OwningColumn is DataGridViewLfTextAndImageColumn ? ((DataGridViewLfTextAndImageColumn)this.OwningColumn).Image : null;
            if (image != null)
            {
                Padding padding = cellStyle.Padding;
                // Widening the left padding by the image width plus 4 moves the base-drawn text
                // past the image.
                cellStyle.Padding = new Padding(padding.Left + image.Width + 4, padding.Top, padding.Right, padding.Bottom);
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            // The image is drawn after the base so that the background does not cover it, and only
            // when content is being painted; a 16-pixel image in a 22-pixel row sits at Y+3.
            if (image != null && (paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                graphics.DrawImage(image, cellBounds.X + 2, cellBounds.Y + (cellBounds.Height - image.Height) / 2, image.Width, image.Height);
        }
    }
}
