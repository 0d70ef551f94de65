using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Obnevio.ComponentModel;

namespace Obnevio.UI
{
    /// <summary>A label that can paint its text itself, without the default padding.</summary>
    public class LfLabel : Label
    {
        private bool useCustomPainting, cutDefaultPadding;

        /// <summary>Paints the text with TextRenderer, word-wrapped, instead of the system label.</summary>
        public bool UseCustomPainting
        {
            get { return useCustomPainting; }
            set { useCustomPainting = value; Invalidate(); }
        }

        /// <summary>Drops the few pixels a label normally keeps around its text.</summary>
        public bool CutDefaultPadding
        {
            get { return cutDefaultPadding; }
            set { cutDefaultPadding = value; Invalidate(); }
        }

        internal TextFormatFlags Flags
        {
            get
            {
                TextFormatFlags f = TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl;
                if (cutDefaultPadding) f |= TextFormatFlags.NoPadding;
                if (RightToLeft == RightToLeft.Yes) f |= TextFormatFlags.RightToLeft | TextFormatFlags.Right;
                if (!UseMnemonic) f |= TextFormatFlags.NoPrefix;
                return f;
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (!useCustomPainting) return base.GetPreferredSize(proposedSize);
            Size s = TextRenderer.MeasureText(Text, Font, new Size(proposedSize.Width > 0 ? proposedSize.Width : int.MaxValue, int.MaxValue), Flags);
            return new Size(s.Width + Padding.Horizontal, s.Height + Padding.Vertical);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!useCustomPainting)
            {
                base.OnPaint(e);
                return;
            }
            Rectangle r = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? ForeColor : SystemColors.GrayText, Flags);
        }
    }

    /// <summary>A link label that is clicked with the space bar and can look like the standard one.</summary>
    public class LfLinkLabel : LinkLabel
    {
        private bool lookStandard;

        public LfLinkLabel()
        {
            this.SpaceClicksLink = true;
            this.LinkBehavior = LinkBehavior.HoverUnderline;
        }

        /// <summary>Keeps the standard always-underlined look instead of underlining on hover.</summary>
        public bool LookStupidLikeStandardLinkLabel
        {
            get { return lookStandard; }
            set { lookStandard = value; LinkBehavior = value ? LinkBehavior.SystemDefault : LinkBehavior.HoverUnderline; }
        }

        /// <summary>Lets the system paint the link (flat style System) instead of the control itself.</summary>
        public bool UseSystemPainting
        {
            get { return FlatStyle == FlatStyle.System; }
            set { FlatStyle = value ? FlatStyle.System : FlatStyle.Standard; }
        }

        /// <summary>Whether pressing the space bar clicks the focused link.</summary>
        public bool SpaceClicksLink { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (SpaceClicksLink && e.KeyCode == Keys.Space && Links.Count > 0 && Enabled)
            {
                e.Handled = true;
                OnLinkClicked(new LinkLabelLinkClickedEventArgs(Links[0]));
                return;
            }
            base.OnKeyDown(e);
        }
    }

    /// <summary>A link label whose height follows its text for the width it is given.</summary>
    public class AutoSizingLinkLabel : LfLinkLabel
    {
        private int prevHeight;

        public AutoSizingLinkLabel()
        {
            this.AutoSize = false;
            this.prevHeight = this.Height;
        }

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Height == this.prevHeight)
                return;
            int old = this.prevHeight;
            this.prevHeight = this.Height;
            this.HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, this.Height));
        }

        public int GetHeight(int width)
        {
            return TextRenderer.MeasureText(Text, Font, new Size(Math.Max(1, width - Padding.Horizontal), int.MaxValue), TextFormatFlags.WordBreak).Height + Padding.Vertical;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Height = GetHeight(Width);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int h = GetHeight(Width);
            if (h != Height) Height = h;
        }
    }

    /// <summary>A check box whose glyph is aligned vertically and mirrored for right-to-left languages.</summary>
    public class LfCheckBox : CheckBox
    {
        private VerticalAlignment checkAlign = VerticalAlignment.Top;

        public new VerticalAlignment CheckAlign
        {
            get { return checkAlign; }
            set { checkAlign = value; UpdateAlign(); }
        }

        public bool RightToLeftLayout { get; set; }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            UpdateAlign();
        }

        private void UpdateAlign()
        {
            bool right = RightToLeft == RightToLeft.Yes && !RightToLeftLayout;
            switch (checkAlign)
            {
                case VerticalAlignment.Center: base.CheckAlign = right ? System.Drawing.ContentAlignment.MiddleRight : System.Drawing.ContentAlignment.MiddleLeft; break;
                case VerticalAlignment.Bottom: base.CheckAlign = right ? System.Drawing.ContentAlignment.BottomRight : System.Drawing.ContentAlignment.BottomLeft; break;
                default: base.CheckAlign = right ? System.Drawing.ContentAlignment.TopRight : System.Drawing.ContentAlignment.TopLeft; break;
            }
        }
    }

    /// <summary>A numeric up-down that exposes its spin buttons and can offer the edit menu itself.</summary>
    public class LfNumericUpDown : NumericUpDown
    {
        private bool useCustomContextMenu;

        /// <summary>The spin buttons, the first child of every up-down control.</summary>
        public Control UpDownButtons
        {
            get { return Controls[0]; }
        }

        /// <summary>Replaces the text part's system context menu with the product's edit menu.</summary>
        public bool UseCustomContextMenu
        {
            get { return useCustomContextMenu; }
            set
            {
                useCustomContextMenu = value;
                TextBox box = Controls.Count > 1 ? Controls[1] as TextBox : null;
                if (box != null) box.ContextMenuStrip = value ? EditContextMenu.Create(box) : null;
            }
        }
    }

    /// <summary>A list view with double buffering and mirrored layout for right-to-left languages.</summary>
    public class LfListView : ListView
    {
        public LfListView()
        {
            this.DoubleBuffered = true;
        }

        /// <summary>Whether the items' check marks and labels are kept from being changed.</summary>
        public bool ReadOnly { get; set; }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            if (ReadOnly)
                ice.NewValue = ice.CurrentValue;
            base.OnItemCheck(ice);
        }

        protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
        {
            if (ReadOnly)
                e.CancelEdit = true;
            base.OnBeforeLabelEdit(e);
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            RightToLeftLayout = RightToLeft == RightToLeft.Yes;
        }
    }

    /// <summary>A rich text box that can offer the product's edit menu.</summary>
    public class LfRichTextBox : RichTextBox, ISupportEditMenu
    {
        private bool useInternalContextMenu;

        public bool UseInternalContextMenu
        {
            get { return useInternalContextMenu; }
            set { useInternalContextMenu = value; ContextMenuStrip = value ? EditContextMenu.Create((ISupportEditMenu)this) : null; }
        }

        public bool CanDelete() { return !ReadOnly && SelectionLength > 0; }
        public bool CanSelectAll() { return TextLength > 0; }
        bool ISupportEditMenu.CanUndo() { return CanUndo; }
        bool ISupportEditMenu.CanRedo() { return CanRedo; }
        bool ISupportEditMenu.CanCut() { return !ReadOnly && SelectionLength > 0; }
        bool ISupportEditMenu.CanCopy() { return SelectionLength > 0; }
        bool ISupportEditMenu.CanPaste() { return !ReadOnly && Clipboard.ContainsText(); }
        public void Delete() { if (CanDelete()) SelectedText = string.Empty; }
    }
}
