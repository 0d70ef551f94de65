/*
 * Draws a text cell with a small push button at its trailing edge and routes clicks and token
 * events between the grid and an editing control. Paint lays out the text and the button from the
 * cell bounds. The mouse handlers keep the hot and pressed state that DrawTokenButton reads, and
 * they invalidate the cell whenever that state changes. A click checks where the mouse was pressed
 * to decide between starting a plain edit and starting an edit that also presses the editor's
 * token button. InitializeEditingControl wires the editor's token events and proxy tokens, and
 * DetachEditingControl unwires them, so the two must stay paired.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.DataGridView
{
    public abstract class DataGridViewControlWithTokensMenuCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Shared by every cell of this type and created lazily by ButtonFont.
        /// </summary>
        private static Font font;

        /// <summary>
        /// Button size and insets in pixels. ButtonBounds, Paint and DrawTokenButton must agree on
        /// these so the hit area matches the drawn button.
        /// </summary>
        private const int ButtonWidth = 20;
        private const int ButtonHeight = 20;
        private const int Border = 1;
        private const int TextBoxLeftBorder = 3;
        private const int TextBoxRightBorder = 3;

        /// <summary>
        /// True while the pointer is over the button; DrawTokenButton uses it to choose the Hot or
        /// Pressed look.
        /// </summary>
        private bool hot;
        /// <summary>
        /// Cell-relative point of the last mouse press on this cell, whatever the mouse button.
        /// OnClick tests it against ButtonBounds.
        /// </summary>
        private Point mouseDownLoc = Point.Empty;
        /// <summary>
        /// Set only by a left press on this cell and cleared on release. It hides the focus
        /// rectangle and shows the button pressed.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Error icon area from the last Paint, placed at the origin and sized like the text area.
        /// GetErrorIconBounds returns it.
        /// </summary>
        private Rectangle errorBounds = Rectangle.Empty;
        /// <summary>
        /// Token source for the editor. When null, InitializeEditingControl falls back to the
        /// column's proxy.
        /// </summary>
        private IActivityProxyEx proxy;
        /// <summary>
        /// This filter state and the filter below are passed unchanged to SetProxyTokens with
        /// whichever proxy is used.
        /// </summary>
        private object tokenFilterState;
        private Func<Token, object, bool> tokenFilter;

        /// <summary>
        /// Raised with the editing control as sender when that control asks for its tokens, but
        /// only while this cell is attached to it.
        /// </summary>
        public event EventHandler<RequestEventArgs<TokenCollection>> CustomizeTokens;

        public event HandledEventHandler ShowTokenDialog;

        public DataGridViewControlWithTokensMenuCell()
            : this(null)
        { }

        public DataGridViewControlWithTokensMenuCell(IActivityProxyEx proxy)
            : base()
        {
            this.proxy = proxy;
        }

        public IActivityProxyEx Proxy
        {
            get { return this.proxy; }
            set { this.proxy = value; }
        }


        /// <summary>
        /// This base edits plain strings, and a new row starts with an empty string.
        /// </summary>
        public override Type EditType
        {
            get
            {
                return typeof(DataGridViewTextWithTokensMenuEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(string);
            }
        }

        public override Object DefaultNewRowValue
        {
            get
            {
                return string.Empty;
            }
        }

        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                // Repaints at once so the text turns gray and the button shows as disabled. A cell
                // not yet in a grid has nothing to repaint.
                if (this.DataGridView != null)
                {
                    this.DataGridView.InvalidateCell(this);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Func<Token, object, bool> TokenFilter
        {
            get { return this.tokenFilter; }
            set { this.tokenFilter = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object TokenFilterUserState
        {
            get { return this.tokenFilterState; }
            set { this.tokenFilterState = value; }
        }

        /// <summary>
        /// When false, Flags adds SingleLine and VerticalCenter. When true, neither is set, so text
        /// starts at the top and may span several lines.
        /// </summary>
        public bool IsMultiLine { get; set; }

        private static Font ButtonFont
        {
            get
            {
                if (font == null)
                {
                    font = new Font("Microsoft Sans Serif", 6.25F);
                }
                return font;
            }
        }

        private bool Hot
        {
            get { return this.hot; }
            set
            {
                // Invalidating only on a real change stops mouse moves inside the button from
                // repainting the cell at every pixel.
                if (hot != value)
                {
                    hot = value;
                    this.DataGridView.InvalidateCell(this);
                }
            }
        }

        protected bool MouseDown
        {
            get { return this.mouseDown; }
            set
            {
                if (mouseDown != value)
                {
                    mouseDown = value;
                    this.DataGridView.InvalidateCell(this);
                }
            }
        }

        private Rectangle ButtonBounds
        {
            get
            {
                // Cell-relative so it can be compared with mouse locations. For a 100-px column in
                // left-to-right layout the button covers x 79 to 98 and y 0 to 19, which is where
                // DrawTokenButton paints it.
                int maxX = this.DataGridView.Columns[this.ColumnIndex].Width;
                if (this.DataGridView.RightToLeft == RightToLeft.No)
                {
                    return new Rectangle(maxX - ButtonWidth - Border, 0, ButtonWidth, ButtonHeight);
                }
                else
                {
                    return new Rectangle(Border, 0, ButtonWidth, ButtonHeight);
                }
            }
        }

        private TextFormatFlags Flags
        {
            get
            {
                // NoPrefix shows an ampersand as itself rather than as a mnemonic underline.
                // EndEllipsis trims text that overflows the text rectangle.
                TextFormatFlags flags = TextFormatFlags.NoPadding |
                    TextFormatFlags.EndEllipsis |
                    TextFormatFlags.NoPrefix |
                    (this.IsMultiLine ? 0 : TextFormatFlags.VerticalCenter);
                if (this.DataGridView.RightToLeft == RightToLeft.Yes)
                {
                    flags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
                }
                if (!IsMultiLine)
                {
                    flags |= TextFormatFlags.SingleLine;
                }
                return flags;
            }
        }

        private string ButtonText
        {
            get
            {
                if (this.DataGridView.RightToLeft == RightToLeft.Yes)
                {
                    return @"<";
                }
                else
                {
                    return @">";
                }
            }
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // Removing before adding keeps one subscription per event when the same editor is
            // initialized again.
            ControlWithTokensMenu tokenControl = this.DataGridView.EditingControl as ControlWithTokensMenu;
            tokenControl.CustomizeTokens -= HandleCustomizeTokens;
            tokenControl.CustomizeTokens += HandleCustomizeTokens;
            tokenControl.ShowTokenDialogEvent -= HandleShowTokenDialog;
            tokenControl.ShowTokenDialogEvent += HandleShowTokenDialog;

            // Derived cells see the editor after the handlers are wired but before any proxy
            // tokens are loaded.
            this.OnAttachingEditor(tokenControl);
            if (proxy != null)
            {

                tokenControl.SetProxyTokens(proxy, this.tokenFilter, this.tokenFilterState);
            }
            else
            {
                // The fallback reads the column of the grid's current cell and uses it only if it
                // is a DataGridViewTextWithTokensMenuColumn with a proxy. Otherwise no proxy
                // tokens are set here.
                DataGridViewTextWithTokensMenuColumn column = this.DataGridView.Columns[this.DataGridView.CurrentCell.ColumnIndex] as DataGridViewTextWithTokensMenuColumn;
                if (column != null && column.Proxy != null)
                {
                    tokenControl.SetProxyTokens(column.Proxy, this.tokenFilter, this.tokenFilterState);
                }
            }
        }

        /// <summary>
        /// Both the CustomizeTokens and the ShowTokenDialog handlers are removed here.
        /// </summary>
        public override void DetachEditingControl()
        {
            ControlWithTokensMenu tokenControl = this.DataGridView.EditingControl as ControlWithTokensMenu;

            if (tokenControl != null)
            {
                // The hook runs while the handlers are still attached, in the reverse of the order
                // used in InitializeEditingControl.
                this.OnDetachingEditor(tokenControl);
                tokenControl.CustomizeTokens -= HandleCustomizeTokens;
                tokenControl.ShowTokenDialogEvent -= HandleShowTokenDialog;
            }

            base.DetachEditingControl();
        }

        protected virtual void OnAttachingEditor(ControlWithTokensMenu control) { }

        protected virtual void OnDetachingEditor(ControlWithTokensMenu control) { }

        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Recorded on every press, before the left-button check, so OnClick can tell a button
            // click from a text click.
            this.mouseDownLoc = e.Location;

            if (e.Button == MouseButtons.Left && e.ColumnIndex == this.ColumnIndex && e.RowIndex == this.RowIndex)
            {
                this.MouseDown = true;
            }
        }

        protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.ColumnIndex == this.ColumnIndex && e.RowIndex == this.RowIndex)
            {
                this.MouseDown = false;
            }
        }

        /// <summary>
        /// Invoke the customize tokens event handler.
        /// </summary>
        protected virtual void OnCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            if (this.CustomizeTokens != null)
            {
                this.CustomizeTokens(sender, e);
            }
        }

        /// <summary>
        /// Invoke the show token dialog event handler.
        /// </summary>
        protected virtual void OnShowTokenDialog(object sender, HandledEventArgs args)
        {
            if (this.ShowTokenDialog != null)
            {
                this.ShowTokenDialog(sender, args);
            }
        }

        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            base.OnClick(e);

            if (e.ColumnIndex == this.ColumnIndex && e.RowIndex == this.RowIndex)
            {
                // A press inside the button starts editing with selectAll false and then clicks
                // the editor's token button. A press anywhere else starts an ordinary edit with
                // the text selected. The button is clicked only when the editor is a
                // DataGridViewTextWithTokensMenuEditingControl.
                bool forEdit = !this.ButtonBounds.Contains(this.mouseDownLoc);
                this.DataGridView.BeginEdit(forEdit);
                if (!forEdit)
                {
                    DataGridViewTextWithTokensMenuEditingControl tokenControl = this.DataGridView.EditingControl as DataGridViewTextWithTokensMenuEditingControl;
                    if (tokenControl != null)
                    {
                        tokenControl.TokenButton.PerformClick();
                    }
                }
            }
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Location is cell-relative, which matches ButtonBounds.
            this.Hot = this.ButtonBounds.Contains(e.Location);
        }

        protected override void OnMouseLeave(int rowIndex)
        {
            base.OnMouseLeave(rowIndex);

            this.Hot = false;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // A zero-size cell has nothing to draw.
            if (cellBounds.Height == 0 || cellBounds.Width == 0)
            {
                return;
            }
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
                    this.DataGridView.Focused && !this.MouseDown)
                {
                    //set the position of the focus rectangle
                    Rectangle focusRect = new Rectangle(cellBounds.X, cellBounds.Y, cellBounds.Width - 1, cellBounds.Height - 1);
                    // Width and height less one keep the dotted rectangle inside the cell. In
                    // right-to-left layout it moves one pixel right.
                    if (this.DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        focusRect.X = cellBounds.X + 1;
                    }
                    ControlPaint.DrawFocusRectangle(graphics, focusRect, Color.Empty, gridBrush.Color);
                }

                //Calculate position of textbox
                Rectangle textRect = new Rectangle(cellBounds.X + TextBoxLeftBorder, cellBounds.Y, cellBounds.Width - TextBoxLeftBorder - TextBoxRightBorder - ButtonWidth, cellBounds.Height);

                if ((paintParts & DataGridViewPaintParts.ContentForeground) != 0)
                {
                    if (this.DataGridView.RightToLeft == RightToLeft.Yes)
                    {
                        textRect.X = cellBounds.X + ButtonWidth + TextBoxLeftBorder;
                    }

                    // Draw the text in the textbox
                    Color textColor;
                    // Read-only text is gray whatever the selection. The same color is passed to
                    // DrawTokenButton for the arrow.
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
                    TextRenderer.DrawText(graphics, (string)formattedValue, cellStyle.Font, textRect, textColor, Flags);
                    

                    DrawTokenButton(cellBounds, graphics, gridBrush, textColor);
                }

                //check to see if the cell value has been marked as invalid
                if (this.DataGridView.ShowCellErrors && (paintParts & DataGridViewPaintParts.ErrorIcon) != 0)
                {
                    // Recorded for GetErrorIconBounds. The icon is painted within textRect, which
                    // excludes the button area.
                    this.errorBounds = new Rectangle(0, 0, textRect.Width, textRect.Height);
                    this.PaintErrorIcon(graphics, textRect, textRect, errorText);
                }
                else
                {
                    // Empty bounds report no icon area when errors are hidden or the icon part is
                    // not being painted.
                    this.errorBounds = Rectangle.Empty;
                }
            }
        }

        protected override Rectangle GetErrorIconBounds(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex)
        {
            return this.errorBounds;
        }

        protected void DrawTokenButton(Rectangle cellBounds, Graphics graphics, Brush brush, Color textColor)
        {
            // Same place as ButtonBounds but in grid coordinates. The button's height is a fixed
            // 20 px at the cell's top, whatever the row height.
            Rectangle buttonRect = new Rectangle(cellBounds.Right - ButtonWidth - Border, cellBounds.Top, ButtonWidth, ButtonHeight);
            if (this.DataGridView.RightToLeft == RightToLeft.Yes)
            {
                buttonRect.X = cellBounds.Left + Border;
            }

            // Maintain the back color in the button area.
            graphics.FillRectangle(brush, buttonRect);

            // Draw the button
            PushButtonState state = PushButtonState.Normal;
            // Read-only takes precedence, then pressed while hot, then hot. A press with the
            // pointer outside the button leaves it Normal.
            if (ReadOnly)
            {
                state = PushButtonState.Disabled;
            }
            else if (this.Hot)
            {
                state = this.MouseDown ? PushButtonState.Pressed : PushButtonState.Hot;
            }
            // For a read-only cell the disabled face is drawn without text, then the arrow is
            // drawn with TextRenderer in textColor, which Paint sets to gray.
            if (ReadOnly)
            {
                ButtonRenderer.DrawButton(graphics, buttonRect, state);
                TextRenderer.DrawText(graphics, this.ButtonText, DataGridViewControlWithTokensMenuCell.ButtonFont, buttonRect, textColor);
            }
            else
            {
                ButtonRenderer.DrawButton(graphics, buttonRect, this.ButtonText, DataGridViewControlWithTokensMenuCell.ButtonFont, false, state);
            }
        }

        private void HandleCustomizeTokens(object sender, RequestEventArgs<TokenCollection> e)
        {
            // Forwards the editing control as sender, not this cell.
            this.OnCustomizeTokens(sender, e);
        }

        private void HandleShowTokenDialog(object sender, HandledEventArgs e)
        {
            this.OnShowTokenDialog(sender, e);
        }
    }
}
