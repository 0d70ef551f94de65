using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.DataGridView
{
    /// <summary>
    /// Cell that shows the choices in Items as a checked list. A value holding a single entry that
    /// is not one of the choices is shown as plain text instead, and is marked invalid unless it
    /// contains tokens.
    /// </summary>
    public class DataGridViewCheckedListWithTokensMenuCell : DataGridViewControlWithTokensMenuCell
    {
        /// <summary>
        /// Stores a StringCollection of possible values for the cell.
        /// </summary>
        public class StringCollection : System.Collections.Specialized.StringCollection
        {
            DataGridViewCheckedListWithTokensMenuCell owner;
            public StringCollection(DataGridViewCheckedListWithTokensMenuCell owner)
            {
                this.owner = owner;
            }
        }

        private const int ButtonWidth = 20;
        private const int Border = 2;
        private const int TextBoxLeftBorder = 4;
        private const int TextBoxRightBorder = 3;

        private static Type defaultEditType = typeof(DataGridViewCheckedListWithTokensMenuEditingControl);
        private static Type defaultFormattedValueType = typeof(List<string>);
        private static Type defaultValueType = typeof(List<string>);

        private StringCollection items;
        /// <summary>
        /// An off-screen list that is only used to paint a picture of the checked state; it is
        /// rebuilt whenever the value is set.
        /// </summary>
        CheckedListBox displayControl;
        /// <summary>
        /// True when the value is a lone entry that is not among Items; painting and editor
        /// placement then follow the plain text path of the base class.
        /// </summary>
        bool displayingToken;

        /// <summary>
        /// Occurs when the cell has succesfully validated the token entered.
        /// </summary>
        public event EventHandler<TokenTextBoxBase.ValidateTokenEventArgs> ValidateToken;

        /// <summary>
        /// Contructor for the class
        /// </summary>
        public DataGridViewCheckedListWithTokensMenuCell()
            : this(null)
        {
        }

        public DataGridViewCheckedListWithTokensMenuCell(IActivityProxyEx proxy)
            : base(proxy)
        {
            // The checked list needs several lines, so text in this cell wraps.
            this.IsMultiLine = true;
        }

        /// <summary>
        /// Returns the type of the editing control for the cell.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return defaultEditType;
            }
        }


        /// <summary>
        /// Returns the type of the formatted version of the cell data.
        /// </summary>
        public override Type FormattedValueType
        {
            get
            {
                return defaultFormattedValueType;
            }
        }


        /// <summary>
        /// Returns the type of the cell's underlying value.
        /// </summary>
        public override Type ValueType
        {
            get
            {
                return defaultValueType;
            }
        }

        /// <summary>
        /// Collection of possible items.
        /// </summary>
        [Browsable(false)]
        public StringCollection Items
        {
            get
            {
                if (items == null)
                {
                    items = new StringCollection(this);
                }
                return items;
            }
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            List<string> valList = value as List<string> ?? new List<string>();
            // A value that is not a List<string> is shown as a list with nothing checked. An
            // empty list or a lone empty string counts as a list of choices with none checked.
            displayingToken = valList.Count == 1 && !String.IsNullOrEmpty(valList[0]) && !Items.Contains(valList[0]);
            if (!displayingToken)
            {
                displayControl = new CheckedListBox();
                displayControl.BorderStyle = BorderStyle.None;
                // Checks every choice found anywhere in the value; entries in the value that are
                // not choices are dropped from the display.
                for (int i = 0; i < Items.Count; i++)
                {
                    displayControl.Items.Add(items[i]);
                    if (valList.Contains(items[i]))
                    {
                        displayControl.SetItemChecked(i, true);
                    }
                }
            }

            // A lone entry that is not a choice is accepted only if the token resolver finds a
            // token in it.
            if (displayingToken && !Obnevio.TokenParser.HasTokens(valList[0]))
            {
                this.ErrorText = Obnevio.Workflow.Resources.InvalidCellValue;
            }
            else
            {
                this.ErrorText = string.Empty;
            }
            return base.SetValue(rowIndex, value);
        }

        /// <summary>
        /// Initializes the editing control for the cell
        /// </summary>
        /// <param name="rowIndex">A zero based int used to initialize the cell.</param>
        /// <param name="initialFormattedValue">Used to pass the initial formatted value of the cell.</param>
        /// <param name="dataGridViewCellStyle">A System.Windows.Forms.DataGridViewCellStyle object representing the cell's style properties.</param>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            // Set the value of the editing control to the current cell value.
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            DataGridViewCheckedListWithTokensMenuEditingControl ctl = this.DataGridView.EditingControl as DataGridViewCheckedListWithTokensMenuEditingControl;
            if (ctl != null)
            {
                // The handler is attached for this edit and removed when the editor is detached.
                ctl.ValidateToken -= HandleValidateTokens;
                ctl.ValidateToken += HandleValidateTokens;

                // Gives the editing panel the selection colour so no gap of another colour shows
                // around the editor.
                if ((this.GetInheritedState(rowIndex) & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    this.DataGridView.EditingPanel.BackColor = dataGridViewCellStyle.SelectionBackColor;
                }

                // The editor is refilled with this cell's choices, because one editing control is
                // shared by all cells in the column.
                ctl.Items.Clear();

                foreach (string item in this.Items)
                {
                    ctl.Items.Add(item);
                }

                List<string> val = (initialFormattedValue as List<string>);
                // Any value that is not a List<string> leaves the editor's current value as it is.
                if (val != null)
                {
                    ctl.EditingControlFormattedValue = initialFormattedValue;
                }
            }
        }

        /// <summary>
        /// Detaches the editing control from the cell.
        /// </summary>
        public override void DetachEditingControl()
        {
            DataGridViewCheckedListWithTokensMenuEditingControl ctl = this.DataGridView == null ? null : this.DataGridView.EditingControl as DataGridViewCheckedListWithTokensMenuEditingControl;
            if (ctl != null)
            {
                ctl.ValidateToken -= HandleValidateTokens;
            }
            base.DetachEditingControl();
        }

        /// <summary>
        /// Positions the editing control for the cell
        /// </summary>
        /// <param name="setLocation">Indicates if the editing control’s location have to be changed.</param>
        /// <param name="setSize">Indicates if the editing control’s size have to be changed.</param>
        /// <param name="cellBounds">Current bounds of the cell, including borders.</param>
        /// <param name="cellClip">Current bounds of the visible part of the cell, excluding borders.</param>
        /// <param name="cellStyle">A System.Windows.Forms.DataGridViewCellStyle object representing the cell's style properties.</param>
        /// <param name="singleVerticalBorderAdded">Indicates if a border has been added to the data grid view, to the left of the cell, during the paint process.</param>
        /// <param name="singleHorizontalBorderAdded">Indicates if a border has been added to the data grid view, above the cell, during the paint process.</param>
        /// <param name="isFirstDisplayedColumn">Indicates if the cell’s column is the data grid view's first visible column.</param>
        /// <param name="isFirstDisplayedRow">Indicates if the cell’s row is the data grid view's first visible row.</param>
        public override void PositionEditingControl(bool setLocation, bool setSize, Rectangle cellBounds, Rectangle cellClip, DataGridViewCellStyle cellStyle, bool singleVerticalBorderAdded, bool singleHorizontalBorderAdded, bool isFirstDisplayedColumn, bool isFirstDisplayedRow)
        {
            // A token value is edited in the base text layout; a list gets its own placement and
            // height.
            if (displayingToken)
            {
                base.PositionEditingControl(setLocation, setSize, cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);
            }
            else
            {
                //Modify the editing control's settings
                Rectangle editingControlBounds = this.PositionEditingPanel(cellBounds, cellClip, cellStyle, singleVerticalBorderAdded, singleHorizontalBorderAdded, isFirstDisplayedColumn, isFirstDisplayedRow);

                editingControlBounds = this.GetAdjustedEditingControlBounds(editingControlBounds, cellStyle);
                this.DataGridView.EditingControl.Location = new Point(editingControlBounds.X, editingControlBounds.Y);
                this.DataGridView.EditingControl.Size = new Size(editingControlBounds.Width, editingControlBounds.Height);
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (cellBounds.Height == 0 || cellBounds.Width == 0)
            {
                return;
            }

            if (this.displayingToken)
            {
                List<string> valList = formattedValue as List<string>;
                if (valList != null && valList.Count > 0)
                {
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, valList[0], valList[0], errorText, cellStyle, advancedBorderStyle, paintParts);
                }
                else
                {
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, string.Empty, string.Empty, errorText, cellStyle, advancedBorderStyle, paintParts);
                }
            }
            else
            {
                bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
                using (SolidBrush gridBrush = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                {

                    //paint background
                    if ((paintParts & DataGridViewPaintParts.Background) != 0)
                    {
                        graphics.FillRectangle(gridBrush, cellBounds);
                    }

                    //paint border
                    if ((paintParts & DataGridViewPaintParts.Border) != 0)
                    {
                        this.PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
                    }

                    //check if the current cell, paints focus rectangle, && the focus to the grid, && not clicked
                    if (this.DataGridView.CurrentCell == this &&
                        (paintParts & DataGridViewPaintParts.Focus) != 0 &&
                        this.DataGridView.Focused && !this.MouseDown )
                    {
                        //set the position of the focus rectangle
                        Rectangle focusRect = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width - 1, cellBounds.Height - 1);
                        if (this.DataGridView.RightToLeft == RightToLeft.Yes)
                        {
                            focusRect.X = cellBounds.X + 1;
                        }
                        ControlPaint.DrawFocusRectangle(graphics, focusRect, Color.Empty, gridBrush.Color);
                    }

                    if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                    {
                        //calculate the bounds for the text value
                        if (displayControl != null)
                        {
                            // The list picture leaves room for the button and an inset of Border
                            // on each side. A 100 by 60 cell gives 100 - 4 - 20 = 76 by 60 - 4 =
                            // 56.
                            Rectangle listRect = new Rectangle(cellBounds.X + TextBoxLeftBorder / 2, cellBounds.Y + Border, cellBounds.Width - Border * 2 - ButtonWidth, cellBounds.Height - Border * 2);

                            if (this.DataGridView.RightToLeft == RightToLeft.Yes)
                            {
                                listRect.X = cellBounds.X + TextBoxRightBorder;
                            }

                            displayControl.Height = listRect.Height;
                            displayControl.Width = listRect.Width;

                            if (selected)
                            {
                                displayControl.BackColor = cellStyle.SelectionBackColor;
                                displayControl.ForeColor = cellStyle.SelectionForeColor;
                            }
                            else
                            {
                                displayControl.BackColor = cellStyle.BackColor;
                                displayControl.ForeColor = cellStyle.ForeColor;
                            }

                            // The list is drawn into a bitmap and copied onto the cell, since a
                            // control cannot paint straight into the grid's Graphics.
                            if (listRect.Width > 0 && listRect.Height > 0)
                            {
                                using (Bitmap bmp = new Bitmap(listRect.Width, listRect.Height))
                                using (ImageAttributes imgAttr = new ImageAttributes())
                                {
                                    displayControl.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));

                                    if (this.ReadOnly)
                                    {
                                        // When read-only only pixels of exactly the normal text colour are
                                        // turned grey; a selected cell draws with the selection text
                                        // colour, so it is not remapped.
                                        ColorMap defMap = new ColorMap();
                                        defMap.OldColor = cellStyle.ForeColor;
                                        defMap.NewColor = SystemColors.GrayText;
                                        imgAttr.SetRemapTable(new ColorMap[] { defMap });
                                    }

                                    graphics.DrawImage(bmp, listRect, 0, 0, listRect.Width, listRect.Height, GraphicsUnit.Pixel, imgAttr);
                                }
                            }
                        }

                        Color textColor;
                        if (this.ReadOnly)
                        {
                            textColor = Color.Gray;
                        }
                        else if (selected)
                        {
                            textColor = cellStyle.SelectionForeColor;
                        }
                        else
                        {
                            textColor = cellStyle.ForeColor;
                        }
                        DrawTokenButton(cellBounds, graphics, gridBrush, textColor);
                    }
                    //check to see if the cell value has been marked as invalid
                    if (this.DataGridView.ShowCellErrors && (paintParts & DataGridViewPaintParts.ErrorIcon) != 0)
                    {
                        this.PaintErrorIcon(graphics, cellBounds, cellBounds, errorText);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the editor inside the panel like the list picture, and centres it or puts it at
        /// the bottom by the cell alignment when the row is taller than one text line.
        /// </summary>
        private Rectangle GetAdjustedEditingControlBounds(Rectangle editingControlBounds, DataGridViewCellStyle cellStyle)
        {
            // Adjust the vertical location of the editing control:
            editingControlBounds.X += TextBoxLeftBorder / 2;
            editingControlBounds.Y += Border;

            // Adjust the width of the editing control:
            editingControlBounds.Width = Math.Max(0, editingControlBounds.Width - Border);

            // One line of the cell font plus 3 pixels. For a 13 pixel font in a 30 pixel high area
            // with middle alignment, Y moves down by (30 - 16) / 2 = 7.
            int preferredHeight = cellStyle.Font.Height + 3;
            if (preferredHeight < editingControlBounds.Height)
            {
                switch (cellStyle.Alignment)
                {
                    case DataGridViewContentAlignment.MiddleLeft:
                    case DataGridViewContentAlignment.MiddleCenter:
                    case DataGridViewContentAlignment.MiddleRight:
                        editingControlBounds.Y += (editingControlBounds.Height - preferredHeight) / 2;
                        editingControlBounds.Height -= (editingControlBounds.Height - preferredHeight) / 2;
                        break;
                    case DataGridViewContentAlignment.BottomLeft:
                    case DataGridViewContentAlignment.BottomCenter:
                    case DataGridViewContentAlignment.BottomRight:
                        editingControlBounds.Y += editingControlBounds.Height - preferredHeight;
                        editingControlBounds.Height = preferredHeight;
                        break;
                }
            }
            return editingControlBounds;
        }

        //
        // Summary:
        //     Raises the ValidateToken event.
        //
        // Parameters:
        //   e:
        //     A ValidateTokenEventArgs that contains the event data.
        protected virtual void OnValidateToken(TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            if (ValidateToken != null)
            {
                ValidateToken(this, e);
            }
        }

        private void HandleValidateTokens(object sender, TokenTextBoxBase.ValidateTokenEventArgs e)
        {
            OnValidateToken(e);
        }
    }
}
