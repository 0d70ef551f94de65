using System;
using Obnevio.UI;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using System.Drawing;

namespace Obnevio.Workflow.UI.DataGridView
{
    /// <summary>
    /// A <see cref="ControlWithTokensMenu"/> used to edit a cell inside a
    /// <see cref="System.Windows.Forms.DataGridView"/> instance.
    /// </summary>
    /// <remarks>This class is specifically designed to work with
    /// the <see cref="TokenTextBox"/> class.</remarks>
    public class DataGridViewTextWithTokensMenuEditingControl :
        ControlWithTokensMenu, IDataGridViewEditingControl
    {
        private System.Windows.Forms.DataGridView host;
        private bool valueChanged = false;
        private int rowIndex = -1;
        private TokenTextBox uxTextbox;

        public event EventHandler<TokenTextBox.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Builds the hosted TokenTextBox and wires its events; token validation from the textbox
        /// is re-raised from this control as the sender.
        /// </summary>
        public DataGridViewTextWithTokensMenuEditingControl()
        {
            this.Padding = new Padding(3, 0, 0, 0);
            ShowTokenButton = true;
            ShowTokenDialogItem = true;

            uxTextbox = new TokenTextBox();

            TokenResolver resolver = new TokenResolver();

            // The grid cell shows a single line, so new lines inside resolved token strings are
            // turned into spaces.
            resolver.ConvertStringNewLinesToSpaces = true;
            uxTextbox.TokenResolver = resolver;
            uxTextbox.BorderStyle = BorderStyle.None;
            uxTextbox.TextChanged += new EventHandler(Textbox_TextChanged);
            uxTextbox.ResolveTokens +=
                new EventHandler<TokenTextBox.ResolveTokensEventArgs>(Textbox_ResolveTokens);
            uxTextbox.SupportsGoToDefinition = false;

            // The textbox becomes the input control of the token menu, so inserted tokens land in
            // this textbox.
            this.InputControl = uxTextbox;

            uxTextbox.ValidateToken += new EventHandler<TokenTextBox.ValidateTokenEventArgs>(HandleValidateToken);
        }

        #region EventHandlers

        /// <summary>
        /// Resize the textbox when resizing the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The base constructor can raise a size change before the textbox field is assigned.
            if (uxTextbox != null)
            {
                uxTextbox.Size = this.Size;
            }
        }

        #endregion

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Gets or sets the DataGridView that contains the cell being edited.
        /// </summary>
        public System.Windows.Forms.DataGridView EditingControlDataGridView
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        /// <summary>
        /// Gets or sets the formatted value of the cell being edited.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return uxTextbox.Text;
            }
            set
            {
                // The grid is expected to pass a string; any other type throws
                // InvalidCastException here.
                uxTextbox.Text = (String)value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the row that contains a cell that uses this as the editing control.
        /// </summary>
        public int EditingControlRowIndex
        {
            get
            {
                return this.rowIndex;
            }
            set
            {
                this.rowIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of the editing control has changed
        /// from its original value.
        /// </summary>
        public bool EditingControlValueChanged
        {
            get
            {
                return this.valueChanged;
            }
            set
            {
                this.valueChanged = value;
            }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the EditingPanel but not over the EditingControl.
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get
            {
                return Cursor;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the editing control's
        /// PositionEditingControl method should be called when the value of the editing control has changed.
        /// </summary>
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // Defaulted this value to false 
                // so that ValidateToken event would not fire twice if a message box is shown.
                return false;
            }
            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Required method should always return true in this control.
        /// </summary>
        /// <param name="keyData">A <see cref="T:System.Windows.Forms.Keys"></see> that represents the key that was pressed.</param>
        /// <param name="dataGridViewWantsInputKey">true when the <see cref="T:System.Windows.Forms.DataGridView"></see> wants to process the <see cref="T:System.Windows.Forms.Keys"></see> in keyData; otherwise, false.</param>
        /// <returns>true if the specified key is a regular input key that should be handled by the editing control; otherwise, false.</returns>
        public bool EditingControlWantsInputKey(
            Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Returning true keeps the key in the textbox; otherwise the grid may use it to move
            // to another cell.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                    // Left stays in the textbox unless the caret already sits at the start of the
                    // text with nothing selected, which is the end of the text in right-to-left
                    // mode.
                    if ((RightToLeft == RightToLeft.No && (uxTextbox.SelectionLength != 0 ||
                        uxTextbox.SelectionStart != 0)) ||
                    (RightToLeft == RightToLeft.Yes && (uxTextbox.SelectionLength != 0 ||
                     uxTextbox.SelectionStart != uxTextbox.Text.Length)))
                    {
                        return true;
                    }

                    break;

                case Keys.Up:
                    // Up stays in the textbox when the text holds a line break and the selection
                    // ends at or after the first one; otherwise the grid moves to the row above.
                    if (uxTextbox.Text.IndexOf("\r\n") >= 0 &&
                        uxTextbox.SelectionStart + uxTextbox.SelectionLength >= uxTextbox.Text.IndexOf("\r\n"))
                    {
                        return true;
                    }

                    break;

                case Keys.Right:
                    // Mirror of the Left case: the key leaves the cell only when the caret is at
                    // the end of the text, or at its start in right-to-left mode.
                    if (RightToLeft == RightToLeft.No && (uxTextbox.SelectionLength != 0 ||
                            uxTextbox.SelectionStart != uxTextbox.Text.Length) ||
                    (uxTextbox.RightToLeft == RightToLeft.Yes && (uxTextbox.SelectionLength != 0 ||
                            uxTextbox.SelectionStart != 0)))
                    {
                        return true;
                    }

                    break;
                case Keys.Down:
                    // Down stays in the textbox only while another line break follows the
                    // selection end.
                    int currentSelectionEnd = uxTextbox.SelectionStart + uxTextbox.SelectionLength;
                    if (uxTextbox.Text.IndexOf("\r\n", currentSelectionEnd) != -1)
                    {
                        return true;
                    }

                    break;
                case Keys.Return:
                    // Only Shift+Return with no Ctrl or Alt, and only on a multiline textbox that
                    // accepts returns, inserts a line break; plain Return commits the cell.
                    if ((keyData & (Keys.Shift | Keys.Control | Keys.Alt)) == Keys.Shift
                        && uxTextbox.Multiline && uxTextbox.AcceptsReturn)
                    {
                        return true;
                    }
                    break;
                case Keys.End:
                case Keys.Home:
                    // Home and End always move the caret inside the text and never move to another
                    // cell.
                    return true;
            }
            // For other keys the textbox takes the key unless the grid asked for it.
            return !dataGridViewWantsInputKey;
        }

        /// <summary>
        /// Keeps the return key for line breaks in multiline mode and opens
        /// the token menu on Ctrl+Space.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // this is for line breaks
            if (keyData == Keys.Return && IsMultiLine)
            {
                // Returning false leaves Return unhandled as a dialog key, so it reaches the
                // textbox as a line break instead of ending the edit.
                return false;
            }
            else if (keyData == (Keys.Space | Keys.Control))
            {
                // Ctrl+Space opens the token menu as if the token button had been clicked.
                this.TokenButton.PerformClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Returns the formatted value of the cell being edited.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        /// <summary>
        /// Some of the boiler plate code taken from Microsoft example at:
        /// http://msdn.microsoft.com/en-us/library/yy9k8zb1(VS.80).aspx
        /// </summary>
        /// <param name="selectAll"></param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {

            // Select all the text.
            uxTextbox.SelectAll();
            // Give the textbox control the focus.
            uxTextbox.Focus();
        }

        /// <summary>
        /// Applies the font and colors of the cell style to the textbox.
        /// </summary>
        /// <param name="dataGridViewCellStyle"></param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Trick from various microsoft websites to make the textbox 
            // look the same as it would in a non-editing state.
            uxTextbox.Font = dataGridViewCellStyle.Font;
            uxTextbox.ForeColor = dataGridViewCellStyle.ForeColor;
            uxTextbox.BackColor = dataGridViewCellStyle.BackColor;

            if (!Application.RenderWithVisualStyles)
            {
                // Without visual styles the button takes the system control color so it does not
                // pick up the cell background.
                TokenButton.BackColor = System.Drawing.SystemColors.Control;
            }
        }

        /// <summary>
        /// A boolean determining whether the resulting text box is multiline.
        /// </summary>
        public bool IsMultiLine
        {
            get { return uxTextbox.Multiline; }
            set { uxTextbox.Multiline = value; }
        }

        #endregion

        private void Textbox_TextChanged(object sender, EventArgs e)
        {
            // Marks the cell dirty on every edit so the grid commits the value when editing ends.
            this.valueChanged = true;
            // Throws NullReferenceException if text changes before the grid assigns itself as
            // host.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        private void Textbox_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            // Tokens offered for resolution are always the full token list of the menu.
            e.Tokens = AllTokens;
        }

        void HandleValidateToken(object sender, TokenTextBox.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
                ValidateToken(this, e);
        }

        /// <summary>
        /// When pressing the return key we want to check if we're allowed to go to a new line before
        /// attempting to bubble in the event.
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // The key code comes from WParam, combined with the current modifier keys.
            KeyEventArgs e = new
                KeyEventArgs((Keys)(int)m.WParam | ModifierKeys);

            // Return in multiline mode is not previewed by the parent, so it goes on to the
            // textbox as a line break.
            if (e.KeyCode == Keys.Return && IsMultiLine)
            {
                return false;
            }
            return base.ProcessKeyPreview(ref m);
        }
    }
}
