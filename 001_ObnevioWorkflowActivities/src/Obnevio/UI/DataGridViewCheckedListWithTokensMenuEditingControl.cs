using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


namespace Obnevio.UI
{
    /// <summary>
    /// Component used to edit multi value lookup cells. It contains a token-enabled checked list box
    /// control to allow editing lookups during design time. At runtime, the lookup will be a simple
    /// list box without any textboxes.
    /// </summary>
    public class DataGridViewCheckedListWithTokensMenuEditingControl : ControlWithTokensMenu, IDataGridViewEditingControl
    {
        /// <summary>
        /// Assigned by the grid through EditingControlDataGridView. ValueChanged and
        /// ApplyCellStyleToEditingControl dereference it, so it must be set before the list raises
        /// ValueChanged or a style is applied.
        /// </summary>
        private DataGridView dataGridView;
        private bool valueChanged;
        /// <summary>
        /// Stays -1 until the grid assigns the row. ApplyCellStyleToEditingControl indexes Rows
        /// with it, so a style must not be applied before the row is set.
        /// </summary>
        private int rowIndex = -1;
        private Collection<string> checkedItems = new Collection<string>();
        private TokenCheckedListBoxControl uxCheckListBox;

        /// <summary>
        /// Occurs when the text is changed and tokens need to be resolved
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridViewCheckedListWithTokensMenuEditingControl"/> class
        /// </summary>
        public DataGridViewCheckedListWithTokensMenuEditingControl()
        {
            TabStop = false;
            BorderStyle = BorderStyle.None;
            ShowTokenButton = true;
            ShowTokenDialogItem = true;

            uxCheckListBox = new TokenCheckedListBoxControl();
            uxCheckListBox.SetBorderStyle(BorderStyle.None);
            uxCheckListBox.ValueChanged += ValueChanged;
            uxCheckListBox.ResolveTokens += Textbox_ResolveTokens;
            uxCheckListBox.SupportsGoToDefinition = false;

            InputControl = uxCheckListBox;
            uxCheckListBox.ValidateToken += HandleValidateToken;
        }

        /// <summary>
        /// Handler for value changed event
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event data</param>
        protected void ValueChanged(object sender, ChangedEventArgs<List<string>> e)
        {
            // Only the first change in an edit session notifies the grid. The grid clears the flag
            // through EditingControlValueChanged after a commit, and later edits then notify
            // again.
            if (!valueChanged)
            {
                valueChanged = true;
                dataGridView.NotifyCurrentCellDirty(true);
            }
        }

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Gets or sets the DataGridView that contains this cell
        /// </summary>
        public DataGridView EditingControlDataGridView {
            get { return dataGridView; }
            set { dataGridView = value; }
        }

        /// <summary>
        /// Gets or sets the formatted value of the cell being edited
        /// </summary>
        public object EditingControlFormattedValue
        {
            get { return uxCheckListBox.Value; }
            set {
                // The cell must supply a List<string>. Any other type throws InvalidCastException,
                // while null passes the cast.
                uxCheckListBox.Value = (List<string>)value;
            }
        }

        /// <summary>
        /// Gets the formatted value of the cell being edited
        /// </summary>
        /// <param name="context">Formatting context</param>
        /// <returns>Returns the cell text</returns>
        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        /// <summary>
        /// Gets or sets the index of the cell being edited
        /// </summary>
        public int EditingControlRowIndex {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of the current editing control has changed
        /// </summary>
        public bool EditingControlValueChanged {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        /// <summary>
        /// Gets the cursor used when the mouse pointer is over the editing panel
        /// </summary>
        public Cursor EditingPanelCursor {
            get { return Cursors.Default; }
        }

        /// <summary>
        /// Gets a value indicating whether the editing control needs to be repositioned when its value changes
        /// </summary>
        public Boolean RepositionEditingControlOnValueChange {
            get { return false; }
        }

        /// <summary>
        /// Sets the dataGridViewCellStyle to the editing control
        /// </summary>
        /// <param name="dataGridViewCellStyle">The style to apply</param>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Debug.Assert(dataGridViewCellStyle != null);

            Font = dataGridViewCellStyle.Font;

            Color backColor;
            Color foreColor;
            // When the row is selected, the selection colors are used so the editor matches the
            // row highlight.
            if (EditingControlDataGridView.Rows[EditingControlRowIndex].Selected)
            {
                backColor = dataGridViewCellStyle.SelectionBackColor;
                foreColor = dataGridViewCellStyle.SelectionForeColor;
            }
            else
            {
                backColor = dataGridViewCellStyle.BackColor;
                foreColor = dataGridViewCellStyle.ForeColor;
            }
            // Opacity is tested on the cell's BackColor, not on the chosen backColor. Forcing
            // alpha to 0xff turns ARGB(128,200,200,200) into (255,200,200,200).
            if (dataGridViewCellStyle.BackColor.A < 0xff)
                backColor = Color.FromArgb(0xff, backColor);
            uxCheckListBox.BackColor = backColor;
            // The editing panel is painted too, so the area around the editor has the same color.
            dataGridView.EditingPanel.BackColor = backColor;
            uxCheckListBox.ForeColor = foreColor;
            // The token button keeps the system button face whatever the cell style is.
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
            // In token text mode, the caret keys stay in the editor while they can still move
            // within the text.
            if( uxCheckListBox.ShowingTokenTextbox )
            {
                switch (key & Keys.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Home:
                    case Keys.End:
                    case Keys.Return:
                        return true;
                    case Keys.Left:
                        // Left stays in the editor when there is a selection or the caret is not
                        // at the start, mirrored for right-to-left. For "abc" in LTR, caret 3
                        // keeps the key, while caret 0 with no selection lets the grid move cells.
                        if (RightToLeft == RightToLeft.No && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart > 0) ||
                            RightToLeft == RightToLeft.Yes && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart < uxCheckListBox.Text.Length))
                        {
                            return true;
                        }
                        break;
                    case Keys.Right:
                        if (RightToLeft == RightToLeft.No && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart < uxCheckListBox.Text.Length) ||
                           uxCheckListBox.RightToLeft == RightToLeft.Yes && (uxCheckListBox.SelectionLength > 0 || uxCheckListBox.SelectionStart > 0))
                        {
                            return true;
                        }
                        break;
                }
                // Any other key goes to the editor only when the grid does not want it.
                return !dataGridViewWantsInputKey;
            }
            else
            {
                switch (key & Keys.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Prior:
                        // In list mode, Up and PageUp stay in the editor until the first item is
                        // reached. At index 0 or -1 the grid moves the row instead.
                        if (uxCheckListBox.SelectedIndex > 0)
                            return true;
                        break;
                    case Keys.Down:
                    case Keys.Next:
                        // Down and PageDown are kept only while an item other than the last is
                        // selected. With no selection (-1) the key goes to the grid.
                        if (uxCheckListBox.SelectedIndex >= 0 && uxCheckListBox.SelectedIndex < uxCheckListBox.Items.Count-1)
                            return true;
                        break;
                }
                return !dataGridViewWantsInputKey;
            }
        }

        /// <summary>
        /// Prepares the currently selected cell for editing
        /// </summary>
        /// <param name="selectAll">True to select all text</param>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // selectAll is ignored. Text mode selects all the text, and list mode highlights the
            // first item. An empty list gets no selection.
            if (uxCheckListBox.ShowingTokenTextbox)
            {
                uxCheckListBox.SelectAll();
            }
            else if (uxCheckListBox.Items.Count > 0)
            {
                uxCheckListBox.SelectedIndex = 0;
            }
        }

        #endregion

        /// <summary>
        /// Resolves tokens to an MenuItemWithTokens list from the owning Table Element
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Context specific data</param>
        private void Textbox_ResolveTokens(object sender, TokenTextBox.ResolveTokensEventArgs e)
        {
            // Offers the same token set as this control's AllTokens to the inner list.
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
            // rather than the inner list.
            if( ValidateToken != null )
            {
                ValidateToken(this, e);
            }
        }

        /// <summary>
        /// Gets the items collection
        /// </summary>
        public CheckedListBox.ObjectCollection Items
        {
            get
            {
                return uxCheckListBox.Items;
            }
        }
    }
}
