/*
 * Supplies a DataGridView column whose cells are edited through a text box paired with a
 * regular-expression button. The editing control implements IDataGridViewEditingControl: the grid
 * gives it a host and a row, pushes cell style and text in, and reads the text back as the
 * formatted value. Each text change marks the control changed and the cell dirty. Key routing
 * decides which arrow, Home and End keys stay in the text box and which go back to the grid. The
 * column class ties its cell template to the matching cell type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Obnevio.UI;
using System.Security;

namespace Obnevio.Workflow.UI.DataGridView
{
    public class DataGridViewTextWithRegularExpressionsEditingControl : ControlWithRegularExpressions, IDataGridViewEditingControl
    {
        private System.Windows.Forms.DataGridView host;
        private bool valueChanged = false;
        private LfTextBox uxTextbox;
        /// <summary>
        /// Holds -1 until the grid assigns the row being edited.
        /// </summary>
        private int rowIndex = -1; // default value

        /// <summary>
        /// Hosts a token-aware text box as the InputControl of the regex-button base control, with
        /// delimiters turned off.
        /// </summary>
        public DataGridViewTextWithRegularExpressionsEditingControl()
        {
            UseDelimiters = false;
            uxTextbox = new TokenTextBox();
            uxTextbox.BorderStyle = BorderStyle.None;
            uxTextbox.TextChanged += Textbox_TextChanged;
            InputControl = uxTextbox;
        }

        public System.Windows.Forms.DataGridView EditingControlDataGridView
        {
            get { return host; }
            set { host = value; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            if (uxTextbox != null)
            {
                // Shrinks the text box by the regex button's size to leave room for the button;
                // the null check covers any size change raised before the text box is created.
                uxTextbox.Size = Size - RegExButton.Size;
            }
        }

        public object EditingControlFormattedValue
        {
            get { return uxTextbox.Text; }
            // Casts to string, so a value that is not a string throws InvalidCastException; null
            // passes the cast.
            set { uxTextbox.Text = (string)value; }
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return Cursor; }
        }

        public bool RepositionEditingControlOnValueChange 
        {
            // Always reports false and ignores assignments, so the grid does not move the control
            // when the value changes.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Returns true to keep a key in the text box. Left and Right stay only while there is a
        /// selection or the caret is away from the edge in the reading direction, so at the edge
        /// the grid can move to another cell; with text "abc" and the caret at 0 in left-to-right
        /// layout, Left falls through. Keys not listed go to the text box unless the grid asked for
        /// them.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Let the text box handle the keys listed.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.End:
                case Keys.Home:
                    return true;
                case Keys.Left:
                    if (
                        ((RightToLeft == RightToLeft.No) &&
                            (uxTextbox.SelectionLength != 0 || uxTextbox.SelectionStart != 0)) ||
                        ((RightToLeft == RightToLeft.Yes) &&
                            (uxTextbox.SelectionLength != 0 || uxTextbox.SelectionStart != uxTextbox.Text.Length)))
                    {
                        return true;
                    }
                    break;

                case Keys.Up:
                    // Up stays when the text has a line break and the selection ends at or after
                    // the first one, so there is a line above; for "ab\r\ncd" the break is at 2,
                    // and a caret at 4 keeps Up.
                    if (uxTextbox.Text.IndexOf("\r\n") >= 0 && (uxTextbox.SelectionStart + uxTextbox.SelectionLength >= uxTextbox.Text.IndexOf("\r\n")))
                    {
                        return true;
                    }
                    break;

                case Keys.Right:
                    if (
                        ((RightToLeft == RightToLeft.No) &&
                            (uxTextbox.SelectionLength != 0 || uxTextbox.SelectionStart != uxTextbox.Text.Length)) ||
                        ((uxTextbox.RightToLeft == RightToLeft.Yes) &&
                            (uxTextbox.SelectionLength != 0 || uxTextbox.SelectionStart != 0)))
                    {
                        return true;
                    }
                    break;
                case Keys.Down:
                    // Down stays only when another line break lies at or after the selection end,
                    // meaning there is a line below.
                    int selectionEnd = uxTextbox.SelectionStart + uxTextbox.SelectionLength;
                    if (uxTextbox.Text.IndexOf("\r\n", selectionEnd) != -1)
                    {
                        return true;
                    }
                    break;
            }
            return !dataGridViewWantsInputKey;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Ctrl+Space clicks the regex button from the keyboard and consumes the key.
            if (keyData == (Keys.Control | Keys.Space))
            {
                RegExButton.PerformClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            uxTextbox.SelectAll();
            uxTextbox.Focus();
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            uxTextbox.Font = dataGridViewCellStyle.Font;
            uxTextbox.ForeColor = dataGridViewCellStyle.ForeColor;
            uxTextbox.BackColor = dataGridViewCellStyle.BackColor;

            // The button keeps the system control color whatever back color the cell uses.
            RegExButton.BackColor = System.Drawing.SystemColors.Control;
        }

        //
        // EDITING CONTROL EVENT HANDLERS
        //
        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            // EditingControlDataGridView must be set before the text changes, since it is
            // dereferenced here; marking the cell dirty lets the grid commit the text.
            valueChanged = true;
            EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }
    }

    public class DataGridViewTextWithRegularExpressionsColumn : System.Windows.Forms.DataGridViewColumn
    {
        /// <summary>
        /// Passes a new cell as the template, so rows added to this column get that cell type.
        /// </summary>
        public DataGridViewTextWithRegularExpressionsColumn() :
            base(new DataGridViewTextWithRegularExpressionsCell())
        {
        }
        public override System.Windows.Forms.DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Ensure that the cell used for the template is a DataGridViewTextWithRegularExpressionsCell
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(DataGridViewTextWithRegularExpressionsCell)))
                {
                    throw new ArgumentException("Must be a DataGridViewTextWithRegularExpressionsCell");
                }
                // A null template passes the check and is stored as is.
                base.CellTemplate = value;
            }
        }
    }
}
