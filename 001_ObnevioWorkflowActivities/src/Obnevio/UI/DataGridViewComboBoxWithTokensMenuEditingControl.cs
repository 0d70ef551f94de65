using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.UI;


namespace Obnevio.UI
{
	/// <summary>
	/// Component used to edit PER design-time lookup cells. It contains a <see cref="TokenComboBoxControl"/>
	/// control.
	/// </summary>
	public class DataGridViewComboBoxWithTokensMenuEditingControl : ControlWithTokensMenu, IDataGridViewEditingControl
	{
		private DataGridView dataGridView;
        private bool valueChanged;
        private int rowIndex = -1;
        private TokenComboBoxControl uxComboBox;

        /// <summary>
        /// Occurs when the text is changed and tokens need to be resolved
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewComboBoxWithTokensMenuEditingControl"/> class
        /// </summary>
        public DataGridViewComboBoxWithTokensMenuEditingControl()
        {
            TabStop = false;
            BorderStyle = BorderStyle.None;
            ShowTokenButton = true;
            ShowTokenDialogItem = true;

            uxComboBox = new TokenComboBoxControl();
            uxComboBox.BorderStyle = BorderStyle.None;
            // Both events are wired so that typed text and picked items each mark the cell dirty.
            // A single pick can notify twice, and each time it sets the same flag.
            uxComboBox.TextChanged += ValueChanged;
            uxComboBox.SelectedIndexChanged += ValueChanged;
            uxComboBox.ResolveTokens += Textbox_ResolveTokens;
            uxComboBox.SupportsGoToDefinition = false;

            InputControl = uxComboBox;
            uxComboBox.ValidateToken += HandleValidateToken;
        }

        /// <summary>
        /// Handler for value changed event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event data</param>
		protected void ValueChanged(object sender, EventArgs e)
		{
            NotifyDataGridViewOfValueChange();
        }

        /// <summary>
        /// Unlike the checked list editor, this notifies on every change, not only the first. It
        /// requires dataGridView to be assigned.
        /// </summary>
        private void NotifyDataGridViewOfValueChange()
        {
            valueChanged = true;
            dataGridView.NotifyCurrentCellDirty(true);
        }

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Gets or sets the DataGridView that contains this cell
        /// </summary>
        public DataGridView EditingControlDataGridView
        {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        /// <summary>
        /// Gets or sets the formatted value of the cell being edited
        /// </summary>
        public object EditingControlFormattedValue
        {
            // The formatted value is always the combo text, and the context is ignored.
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            // The cell must supply a string. Any other type throws, while null is passed to the
            // combo's Text.
            set { Text = (string)value; }
        }

        /// <summary>
        /// Gets or sets the index of the cell being edited
        /// </summary>
        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of the current editing control has changed
        /// </summary>
        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the editing panel
        /// </summary>
        public Cursor EditingPanelCursor
        {
            get { return Cursors.Default; }
        }

        /// <summary>
        /// Gets a value indicating whether the editing control needs to be repositioned when its value changes
        /// </summary>
        public Boolean RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the associated text of the underyling <see cref="ComboBox"/> control
        /// </summary>
        public override string Text
        {
            get
            {
                return uxComboBox.Text;
            }
            set
            {
                uxComboBox.Text = value;
            }
        }

        /// <summary>
        /// Gets the formatted value of the cell being edited
        /// </summary>
        /// <param name="context">Formatting context</param>
        /// <returns>Returns the cell text</returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        /// <summary>
        /// Sets the dataGridViewCellStyle to the editing control
        /// </summary>
        /// <param name="dataGridViewCellStyle">The style to apply</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Debug.Assert(dataGridViewCellStyle != null);

            Font = dataGridViewCellStyle.Font;
            if (dataGridViewCellStyle.BackColor.A < 0xff)
            {
                // color must be fully opaque to show up in the control
                Color c = Color.FromArgb(0xff, dataGridViewCellStyle.BackColor);
                BackColor = c;
                dataGridView.EditingPanel.BackColor = c;
            }
            else
                BackColor = dataGridViewCellStyle.BackColor;
            ForeColor = dataGridViewCellStyle.ForeColor;
            TokenButton.BackColor = SystemColors.ButtonFace;
        }

        /// <summary>
        /// Returns true if the grid edit control wants to handle the specified key
        /// </summary>
        /// <param name="key">The key to check</param>
        /// <param name="dataGridViewWantsInputKey">True if the data grid wants the input key</param>
        /// <returns>Returns true if the grid edit control wants to handle the specified key</returns>
        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                    // When editable, Left follows the caret rules. When not editable, Left changes
                    // the selected item unless the first one is selected.
                    if (IsEditable)
                    {
                        if (RightToLeft == RightToLeft.No && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != 0) ||
                            RightToLeft == RightToLeft.Yes && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != Text.Length))
                            return true;
                    }
                    else if (uxComboBox.SelectedIndex != 0)
                        return true;
                    break;
                case Keys.Right:
                    if (IsEditable)
                    {
                        if (RightToLeft == RightToLeft.No && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != Text.Length) ||
                            RightToLeft == RightToLeft.Yes && (uxComboBox.SelectionLength != 0 || uxComboBox.SelectionStart != 0))
                            return true;
                    }
                    else if (uxComboBox.SelectedIndex < uxComboBox.Items.Count - 1)
                        return true;
                    break;
                // Home and End are always kept, in both drop-down styles.
                case Keys.Home:
                case Keys.End:
                    return true;
                // Delete is always kept by the editor and never passed to the grid.
                case Keys.Delete:
                    return true;
                // Example: with the list closed and the caret at 0, Up goes to the grid. With the
                // list open and item 0 selected, Up also goes to the grid.
                case Keys.Up:
                    // The control keeps the key while Alt is pressed or the selection can still move up
                    if (ModifierKeys == Keys.Alt || !((uxComboBox.DroppedDown && uxComboBox.SelectedIndex == 0) || (!uxComboBox.DroppedDown && uxComboBox.SelectionStart == 0)))
                        return true;
                    break;
                case Keys.Down:
                    // The control keeps the key while Alt is pressed or the selection can still move down
                    if (ModifierKeys == Keys.Alt || !((uxComboBox.DroppedDown && uxComboBox.SelectedIndex >= uxComboBox.Items.Count - 1) || (!uxComboBox.DroppedDown && uxComboBox.SelectionStart + uxComboBox.SelectionLength >= Text.Length)))
                        return true;
                    break;
                // PageUp is kept unless the first item is selected. Index -1 is also kept because
                // it is not 0.
                case Keys.Prior:
                    if (uxComboBox.SelectedIndex != 0)
                        return true;
                    break;
                case Keys.Next:
                    if (uxComboBox.SelectedIndex < uxComboBox.Items.Count - 1)
                        return true;
                    break;
                // Escape and Enter are kept only while the list is open, so they close the list
                // instead of cancelling or committing the cell edit.
                case Keys.Escape:
                case Keys.Enter:
                    if (uxComboBox.DroppedDown)
                        return true;
                    break;
            }
            // Any other key goes to the editor only when the grid does not want it.
            return !dataGridViewWantsInputKey;
        }

        /// <summary>
        /// Prepares the currently selected cell for editing
        /// </summary>
        /// <param name="selectAll">True to select all text</param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Select all the text  if this editing session stems from a cell already in edit mode; otherwise, put the caret at the end of the combo box edit text.
            if (selectAll)
                SelectAll();
            else
                uxComboBox.SelectionStart = Text.Length;
        }

        #endregion

        /// <summary>
        /// Gets or sets whether the user can type into the text of the combo box and so cause tokens to be resolved
        /// </summary>
		public bool IsEditable
		{
			get
			{
				// Editable means DropDown style. DropDownList does not allow typing.
				return uxComboBox.DropDownStyle == ComboBoxStyle.DropDown;
			}
			set
			{
                // Text that contains tokens forces DropDown even when false is set, so token text
                // that matches no item stays shown and editable.
                if (value || Obnevio.TokenParser.HasTokens(Text) )
                    uxComboBox.DropDownStyle = ComboBoxStyle.DropDown;
                else
                    uxComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			}
		}

        /// <summary>
        /// Resolves tokens to an MenuItemWithTokens list from the owning Table Element
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Context specific data</param>
		private void Textbox_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
		{
			e.Tokens = AllTokens;
		}

        /// <summary>
        /// Recalculates tokens when editing is complete
        /// </summary>
        /// <param name="sender">The object that sends the event</param>
        /// <param name="e">The event data</param>
		private void HandleValidateToken(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
		{
			// Re-raised with this control as the sender, so subscribers see the editing control
			// rather than the inner combo.
			if( ValidateToken != null )
			{
				ValidateToken( this, e );
			}
		}

        /// <summary>
        /// Gets the collection of items
        /// </summary>
		internal ComboBox.ObjectCollection Items
		{
			get
			{
				return uxComboBox.Items;
			}
		}
    }
}
