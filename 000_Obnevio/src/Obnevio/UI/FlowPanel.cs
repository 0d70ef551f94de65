/*
 * Two panels place their own children in OnLayout rather than relying on docking. FlowPanel puts
 * its visible children in a single row or column and can widen one child to fill the row.
 * FlowPanelWithLabels aligns label/control pairs in a shared label column, and stacks each control
 * under its label when the panel is too narrow. Each measures with an Arrange(width, apply) pass
 * that can run without moving anything, which is how a parent asks a nested panel for its height
 * at a given width. Both guard layout with an inLayout flag, lay out again when a child's size or
 * visibility changes, and raise HeightChanged with the old and new height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// Lays its visible children out in one row (or one column when Orientation is Vertical),
    /// stretches them to the panel's width as ResizeControlsToFitHorizontally says, and keeps its
    /// height to its content when AutoSizeHeight is set.
    /// </summary>
    public class FlowPanel : RtlPanel
    {
        private Orientation orientation = Orientation.Horizontal;
        private AutoResize fitHorizontally, fitVertically;
        /// <summary>
        /// inLayout is set while this panel moves its children, so the SizeChanged and
        /// VisibleChanged events those moves raise do not start another layout pass.
        /// </summary>
        private bool arrangeByTabOrder, autoSizeHeight = true, inLayout;
        /// <summary>
        /// The last height OnSizeChanged saw, which gives HeightChanged its old value.
        /// </summary>
        private int prevHeight;
        /// <summary>
        /// The control currently widened in a horizontal row, and the width it had before it was
        /// widened. The width is kept so it can be given back when another control becomes the
        /// stretched one or stretching is turned off.
        /// </summary>
        private Control stretched;
        private int stretchedWidth;

        /// <summary>
        /// Which controls are stretched to fill the panel. None leaves sizes alone; First stretches
        /// the first control of a row; any other value stretches the last one (in a column, every
        /// control takes the full width).
        /// </summary>
        [Flags]
        public enum AutoResize : long
        {
            /// <summary>
            /// Of these flags only None, First, Left, Last and LastControl change the layout. First
            /// or Left picks the first control of a row, unless Last or LastControl is also set, in
            /// which case the last control wins; any other non-None value picks the last.
            /// </summary>
            None = 0,
            First = 1L << 0,
            Last = 1L << 1,
            LastControl = 1L << 2,
            CurrentControl = 1L << 3,
            Left = 1L << 4,
            Width = 1L << 5,
            Height = 1L << 6,
            Both = 1L << 7,
            Expand = 1L << 8,
            Shrink = 1L << 9,
            Grow = 1L << 10,
            GrowAndShrink = 1L << 11,
            Larger = 1L << 12,
            Smaller = 1L << 13,
            Fill = 1L << 14,
            FillWidth = 1L << 15,
            Stretch = 1L << 16,
            AutoFill = 1L << 17,
            AutoMargin = 1L << 18,
            AutoSpacing = 1L << 19,
            SpaceEvenly = 1L << 20,
            Margins = 1L << 21,
            MarginRight = 1L << 22,
            RightMarginMinimum = 1L << 23,
            Children = 1L << 24,
            FlowPanels = 1L << 25,
            TextBox = 1L << 26,
            TextBoxes = 1L << 27,
            UserControl = 1L << 28,
            Enabled = 1L << 29,
            LeftEnabled = 1L << 30,
            RightEnabled = 1L << 31,
            ResizeLeft = 1L << 32,
            ResizeRight = 1L << 33,
            ResizeWidth = 1L << 34,
            ResizeAll = 1L << 35,
            Horizontal = 1L << 36,
            HorizontalOnly = 1L << 37,
            VerticalOnly = 1L << 38,
            LeftToRight = 1L << 39,
            Left_And_Right = 1L << 40,
            ToLeftEdgeOfControlToLeft = 1L << 41,
            ControlAndLabelSnuggly = 1L << 42,
            ControlsToRightAndBottom = 1L << 43,
            LabelsToLeftAndTop = 1L << 44,
            AlignBelowPrevious = 1L << 45,
            AllControlsDocked = 1L << 46,
            AllControlsTabOrder1Size = 1L << 47,
            LastControlTabOrder1Fit = 1L << 48,
            LastControlVerticallyOnly = 1L << 49,
            AutoSizeOnAlignment = 1L << 50,
            ExpandToFit = 1L << 51,
            ShrinkToFit = 1L << 52,
            HorizontallyGrowAndShrinkAndMove = 1L << 53,
            Keep = 1L << 54,
            PreferredSize = 1L << 55,        }

        public FlowPanel()
        {
            // Seeds the last-seen height, so the first real resize reports the constructor-time
            // height as its old value.
            prevHeight = Height;
        }

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        public Orientation Orientation
        {
            get { return orientation; }
            // Each layout setter lays out again at once, so setting several of them in a row lays
            // out once per change unless the caller suspends layout.
            set { orientation = value; PerformLayout(); }
        }

        public bool ArrangeByTabOrder
        {
            get { return arrangeByTabOrder; }
            set { arrangeByTabOrder = value; PerformLayout(); }
        }

        public AutoResize ResizeControlsToFitHorizontally
        {
            get { return fitHorizontally; }
            set { fitHorizontally = value; PerformLayout(); }
        }

        public AutoResize ResizeControlsToFitVertically
        {
            get { return fitVertically; }
            set { fitVertically = value; PerformLayout(); }
        }

        [DefaultValue(true)]
        public bool AutoSizeHeight
        {
            get { return autoSizeHeight; }
            set { autoSizeHeight = value; PerformLayout(); }
        }

        private List<Control> Visible()
        {
            var list = new List<Control>();
            // Keeps the order of the Controls collection, which is the row or column order unless
            // ArrangeByTabOrder is set.
            foreach (Control c in Controls)
                if (ControlUtil.IsVisibleSet(c))
                    list.Add(c);
            if (arrangeByTabOrder)
            {
                // List.Sort is not stable, so ties on TabIndex are broken by position in this
                // untouched copy; looking positions up in list itself would read an order the sort
                // is still changing. Example: collection order A, B, C with tab indexes 2, 1, 1
                // sorts to B, C, A.
                var order = new List<Control>(list);
                list.Sort((a, b) => a.TabIndex != b.TabIndex ? a.TabIndex.CompareTo(b.TabIndex) : order.IndexOf(a).CompareTo(order.IndexOf(b)));
            }
            return list;
        }

        /// <summary>The height the content needs when the panel is the given width.</summary>
        public int GetHeight(int width)
        {
            // Only measures: Arrange with apply false reads sizes and sets none. The width is a
            // client width, since Arrange subtracts only Padding, and the result leaves out the
            // border.
            return Arrange(width, false);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Setting the children's bounds and this panel's Height below raises events that call
            // PerformLayout again; the flag reduces that nested pass to the base layout.
            if (inLayout) return;
            inLayout = true;
            try
            {
                int h = Arrange(ClientSize.Width, true);
                // Height - ClientSize.Height is the border thickness, so the outer height becomes
                // the content height plus the border. When the panel is docked to fill or to a
                // side, the parent owns the height and it is left alone.
                if (autoSizeHeight && Dock != DockStyle.Fill && Dock != DockStyle.Left && Dock != DockStyle.Right)
                    Height = h + (Height - ClientSize.Height);
            }
            finally
            {
                inLayout = false;
            }
        }

        /// <summary>Whether the panel's height is its parent's to give (docked to fill or to a side, or anchored top and bottom), not its content's.</summary>
        protected bool HeightSetByParent
        {
            get { return Dock == DockStyle.Fill || Dock == DockStyle.Left || Dock == DockStyle.Right || (Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == (AnchorStyles.Top | AnchorStyles.Bottom); }
        }

        private int Arrange(int width, bool apply)
        {
            List<Control> list = Visible();
            bool rtl = RightToLeft == RightToLeft.Yes;
            int inner = width - Padding.Horizontal;
            if (orientation == Orientation.Vertical)
            {
                int y = Padding.Top;
                for (int i = 0; i < list.Count; i++)
                {
                    Control c = list[i];
                    y += c.Margin.Top;
                    // Any flag other than None makes every control in a column span the inner
                    // width minus its margins; with None each control keeps its own width.
                    int w = fitHorizontally != AutoResize.None ? Math.Max(0, inner - c.Margin.Horizontal) : c.Width;
                    int h = c.Height;
                    var dep = c as Obnevio.ComponentModel.IHeightDependsOnWidth;
                    // A width-dependent child, or a nested FlowPanel that sizes its own height, is
                    // asked how tall it must be at width w, so wrapping content makes the column
                    // taller.
                    if (dep != null) h = dep.GetHeight(w);
                    else if (c is FlowPanel && ((FlowPanel)c).AutoSizeHeight) h = ((FlowPanel)c).GetHeight(w);
                    if (apply)
                    {
                        int x = Padding.Left + c.Margin.Left;
                        // Mirrors the left offset for right-to-left. Example: width 200,
                        // Padding.Left 10, Padding.Right 0 and no margin give w 190, and x goes
                        // from 10 to 200 - 10 - 190 = 0, so the 10-pixel gap moves to the right
                        // side.
                        if (rtl) x = width - x - w;
                        c.SetBounds(x, y, w, h);
                        // Reads the height back because the control may not take the height it was
                        // given, for example because of its MinimumSize. The next control then
                        // starts below the space this one really took.
                        h = c.Height;
                    }
                    y += h + c.Margin.Bottom;
                }
                // With no visible children this is just Padding.Top + Padding.Bottom.
                return y + Padding.Bottom;
            }

            int total = 0, bottom = Padding.Top;
            int stretch = -1;
            // Picks the one control a row stretches: index 0 when First or Left is set without
            // Last or LastControl, otherwise the last index. With no visible controls nothing is
            // stretched.
            if (fitHorizontally != AutoResize.None && list.Count > 0)
                stretch = (fitHorizontally & (AutoResize.First | AutoResize.Left)) != 0 && (fitHorizontally & (AutoResize.Last | AutoResize.LastControl)) == 0 ? 0 : list.Count - 1;
            // A control stretched before, when another is the one stretched now, gets its own width back.
            if (apply && stretched != null && (stretch < 0 || list[stretch] != stretched))
            {
                stretched.Width = stretchedWidth;
                stretched = null;
            }
            // Records the natural width only when a control first becomes the stretched one, so a
            // later pass does not record the already widened width as its own.
            if (apply && stretch >= 0 && stretched == null)
            {
                stretched = list[stretch];
                stretchedWidth = stretched.Width;
            }
            // total is the row's whole current width, margins included. So w + inner - total below
            // equals inner minus everything else in the row: the stretched control's own current
            // width cancels out, and repeated passes give the same result.
            foreach (Control c in list) total += c.Width + c.Margin.Horizontal;
            int left = Padding.Left;
            for (int i = 0; i < list.Count; i++)
            {
                Control c = list[i];
                int w = c.Width;
                // Example: inner 300, the other controls and all margins take 80, and the
                // stretched control is now 100 wide; total is 180 and the new width is 100 + 300 -
                // 180 = 220. If the others need more than inner, the result shrinks, but never
                // below MinimumSize.Width, and the row then overflows.
                if (i == stretch) w = Math.Max(c.MinimumSize.Width, w + inner - total);
                left += c.Margin.Left;
                int h = c.Height;
                if (apply)
                {
                    // Every control in a row shares the top edge Padding.Top plus its own top
                    // margin; in right-to-left the row runs inward from the right edge.
                    int x = rtl ? width - left - w : left;
                    c.SetBounds(x, Padding.Top + c.Margin.Top, w, h);
                    h = c.Height;
                }
                left += w + c.Margin.Right;
                // The row is as tall as its tallest control with its margins; an empty row returns
                // Padding.Vertical.
                bottom = Math.Max(bottom, Padding.Top + c.Margin.Vertical + h);
            }
            return bottom + Padding.Bottom;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Only height changes are reported; a width-only resize raises nothing. prevHeight is
            // updated before the event, so a handler that resizes the panel again is compared
            // against the new height.
            if (Height != prevHeight)
            {
                int old = prevHeight;
                prevHeight = Height;
                HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, Height));
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Layout follows the children: a child that resizes itself or is shown or hidden
            // starts a new pass.
            e.Control.VisibleChanged += HandleChildChanged;
            e.Control.SizeChanged += HandleChildChanged;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // Unsubscribes before the base removal, so a removed child no longer lays this panel
            // out.
            e.Control.VisibleChanged -= HandleChildChanged;
            e.Control.SizeChanged -= HandleChildChanged;
            base.OnControlRemoved(e);
        }

        private void HandleChildChanged(object sender, EventArgs e)
        {
            if (!inLayout) PerformLayout();
        }
    }

    /// <summary>
    /// Rows of a label and a control: the labels share one column as wide as the widest, the
    /// controls take the rest (at least MinimumControlWidth, else they go below their label), and
    /// the panel's height follows its rows when AutoSizeHeight is set.
    /// </summary>
    public class FlowPanelWithLabels : RtlPanel
    {
        /// <summary>
        /// labels[i] and controls[i] form row i. Either list may be shorter than the other or hold
        /// nulls, and the row count is the length of the longer list.
        /// </summary>
        private readonly List<Control> labels = new List<Control>();
        private readonly List<Control> controls = new List<Control>();
        /// <summary>
        /// The narrowest a control may be beside its label; if the label column plus this width
        /// does not fit the inner width, every row is stacked.
        /// </summary>
        private int minimumControlWidth = 100, prevHeight;
        private bool autoSizeHeight = true, inLayout;

        public FlowPanelWithLabels()
        {
            prevHeight = Height;
        }

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        public int MinimumControlWidth
        {
            get { return minimumControlWidth; }
            set { minimumControlWidth = value; UpdateLayout(); }
        }

        [DefaultValue(true)]
        public bool AutoSizeHeight
        {
            get { return autoSizeHeight; }
            set { autoSizeHeight = value; UpdateLayout(); }
        }

        /// <summary>
        /// Label1 to Label7 and Control1 to Control7 address rows 0 to 6; reading a row not yet set
        /// gives null.
        /// </summary>
        public Control Label1 { get { return GetAt(labels, 0); } set { SetLabel(0, value); } }
        public Control Label2 { get { return GetAt(labels, 1); } set { SetLabel(1, value); } }
        public Control Label3 { get { return GetAt(labels, 2); } set { SetLabel(2, value); } }
        public Control Label4 { get { return GetAt(labels, 3); } set { SetLabel(3, value); } }
        public Control Label5 { get { return GetAt(labels, 4); } set { SetLabel(4, value); } }
        public Control Label6 { get { return GetAt(labels, 5); } set { SetLabel(5, value); } }
        public Control Label7 { get { return GetAt(labels, 6); } set { SetLabel(6, value); } }
        public Control Control1 { get { return GetAt(controls, 0); } set { SetControl(0, value); } }
        public Control Control2 { get { return GetAt(controls, 1); } set { SetControl(1, value); } }
        public Control Control3 { get { return GetAt(controls, 2); } set { SetControl(2, value); } }
        public Control Control4 { get { return GetAt(controls, 3); } set { SetControl(3, value); } }
        public Control Control5 { get { return GetAt(controls, 4); } set { SetControl(4, value); } }
        public Control Control6 { get { return GetAt(controls, 5); } set { SetControl(5, value); } }
        public Control Control7 { get { return GetAt(controls, 6); } set { SetControl(6, value); } }

        private static Control GetAt(List<Control> list, int i)
        {
            return i < list.Count ? list[i] : null;
        }

        private void Put(List<Control> list, int index, Control c)
        {
            while (list.Count <= index) list.Add(null);
            list[index] = c;
            // Adds the control to the panel only once, so setting the same control again does not
            // add a duplicate.
            if (c != null && !Controls.Contains(c)) Controls.Add(c);
            UpdateLayout();
        }

        /// <summary>Puts the label of row index (0 for the first row), adding it to the panel.</summary>
        public void SetLabel(int index, Control label) { Put(labels, index, label); }

        /// <summary>Puts the control of row index (0 for the first row), adding it to the panel.</summary>
        public void SetControl(int index, Control control) { Put(controls, index, control); }

        /// <summary>Removes and disposes every label and control of the rows.</summary>
        public void ClearControlsAndLabels()
        {
            // Batches the removals. The UpdateLayout call afterwards measures again with no rows,
            // leaving only padding and border as the height when AutoSizeHeight is set.
            SuspendLayout();
            foreach (Control c in labels) if (c != null) { Controls.Remove(c); c.Dispose(); }
            foreach (Control c in controls) if (c != null) { Controls.Remove(c); c.Dispose(); }
            labels.Clear();
            controls.Clear();
            ResumeLayout();
            UpdateLayout();
        }

        /// <summary>Lays the rows out again; the panel's size after.</summary>
        public Size UpdateLayout()
        {
            UpdateLayout(false);
            return Size;
        }

        /// <summary>Lays the rows out again; force lays out even while the panel is hidden.</summary>
        public virtual void UpdateLayout(bool force)
        {
            // Once the handle exists, a hidden panel is skipped unless force is set; OnLayout and
            // child changes always pass force. The inLayout check stops the Height assignment
            // below from re-entering.
            if (inLayout || (!force && !Visible && IsHandleCreated)) return;
            inLayout = true;
            try
            {
                int h = Arrange(ClientSize.Width, true);
                // Unlike FlowPanel, Dock is not checked here: with AutoSizeHeight set, the height
                // is set even when the panel is docked.
                if (autoSizeHeight) Height = h + (Height - ClientSize.Height);
            }
            finally
            {
                inLayout = false;
            }
        }

        public int GetHeight(int width)
        {
            // Takes an outer width: the border width is removed before arranging and the border
            // height added back, so the result is an outer height. FlowPanel.GetHeight, by
            // contrast, works in client width and leaves out the border.
            return Arrange(width - (Width - ClientSize.Width), false) + (Height - ClientSize.Height);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // A zero or unbounded proposed width falls back to the panel's current Width.
            int w = proposedSize.Width > 0 && proposedSize.Width < int.MaxValue ? proposedSize.Width : Width;
            return new Size(w, GetHeight(w));
        }

        private static bool Shown(Control c)
        {
            return c != null && ControlUtil.IsVisibleSet(c);
        }

        private int Arrange(int width, bool apply)
        {
            int rows = Math.Max(labels.Count, controls.Count);
            int labelWidth = 0;
            // The label column is sized only by rows that show both a label and a control; a label
            // alone in its row spans the full width and so does not widen the column.
            for (int i = 0; i < rows; i++)
            {
                Control l = GetAt(labels, i);
                if (Shown(l) && Shown(GetAt(controls, i)))
                    labelWidth = Math.Max(labelWidth, l.GetPreferredSize(Size.Empty).Width + l.Margin.Horizontal);
            }
            int inner = width - Padding.Horizontal;
            // One decision for the whole panel. Example: inner 250, labelWidth 120 and
            // MinimumControlWidth 100 give 220, which fits, so controls start at Padding.Left +
            // 120 and get 130 minus their margins. At inner 200 it does not fit, so each label
            // gets the full width and its control goes below it.
            bool stacked = labelWidth + minimumControlWidth > inner;
            bool rtl = RightToLeft == RightToLeft.Yes;
            int y = Padding.Top;
            for (int i = 0; i < rows; i++)
            {
                Control l = GetAt(labels, i), c = GetAt(controls, i);
                bool hasLabel = Shown(l), hasControl = Shown(c);
                // A row with neither a label nor a control shown takes no space.
                if (!hasLabel && !hasControl) continue;
                int rowHeight = 0;
                if (hasLabel)
                {
                    // Beside a control, the label gets the shared column width minus its margins;
                    // alone or stacked, it gets the full inner width.
                    int lw = hasControl && !stacked ? labelWidth - l.Margin.Horizontal : inner - l.Margin.Horizontal;
                    int lh = HeightFor(l, lw);
                    if (apply) Place(l, Padding.Left + l.Margin.Left, y + l.Margin.Top, lw, lh, width, rtl);
                    rowHeight = lh + l.Margin.Vertical;
                }
                if (hasControl)
                {
                    int x = !stacked ? Padding.Left + labelWidth : Padding.Left;
                    int cy = hasLabel && stacked ? y + rowHeight : y;
                    // The control spans from x to the inner right edge minus its margins, clamped
                    // at 0 for very narrow panels.
                    int cw = Math.Max(0, Padding.Left + inner - x - c.Margin.Horizontal);
                    int ch = HeightFor(c, cw);
                    if (apply) Place(c, x + c.Margin.Left, cy + c.Margin.Top, cw, ch, width, rtl);
                    int used = ch + c.Margin.Vertical;
                    // A stacked row adds the label and control heights; side by side, the row is
                    // the taller of the two.
                    rowHeight = hasLabel && stacked ? rowHeight + used : Math.Max(rowHeight, used);
                }
                y += rowHeight;
            }
            return y + Padding.Bottom;
        }

        /// <summary>
        /// Asks width-aware controls how tall they must be at this width, so wrapped text makes its
        /// row taller; nested panels are asked only when they size their own height.
        /// </summary>
        private static int HeightFor(Control c, int width)
        {
            var dep = c as Obnevio.ComponentModel.IHeightDependsOnWidth;
            if (dep != null) return dep.GetHeight(width);
            if (c is AutoSizingLabel) return ((AutoSizingLabel)c).GetHeight(width);
            if (c is AutoSizingCheckBox) return ((AutoSizingCheckBox)c).GetHeight(width);
            if (c is AutoSizingRadioButton) return ((AutoSizingRadioButton)c).GetHeight(width);
            if (c is FlowPanel) return ((FlowPanel)c).AutoSizeHeight ? ((FlowPanel)c).GetHeight(width) : c.Height;
            if (c is FlowPanelWithLabels) return ((FlowPanelWithLabels)c).AutoSizeHeight ? ((FlowPanelWithLabels)c).GetHeight(width) : c.Height;
            return c.Height;
        }

        private static void Place(Control c, int x, int y, int w, int h, int width, bool rtl)
        {
            // Mirrors the left offset into a right offset for right-to-left, as FlowPanel does.
            if (rtl) x = width - x - w;
            c.SetBounds(x, y, w, h);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Passes force, so a layout request places the rows even while the panel is hidden.
            UpdateLayout(true);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (Height != prevHeight)
            {
                int old = prevHeight;
                prevHeight = Height;
                HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, Height));
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.VisibleChanged += HandleChildChanged;
            e.Control.SizeChanged += HandleChildChanged;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            e.Control.VisibleChanged -= HandleChildChanged;
            e.Control.SizeChanged -= HandleChildChanged;
            base.OnControlRemoved(e);
        }

        private void HandleChildChanged(object sender, EventArgs e)
        {
            if (!inLayout) UpdateLayout(true);
        }
    }
}
