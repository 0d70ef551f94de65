/*
 * Draws an activity that holds other activities. It builds a child shape for each child activity,
 * lays the children out under the header, places drop zones between them and draws the lines
 * joining them. Layout runs in a fixed order. UpdateLayout calls LayoutComposite, which first lays
 * out every child to learn the needed width. It then lays out the header, records the Contents
 * rectangle, positions the children relative to this shape, and passes those positions to the
 * adornments, drop zones and ApplyLayoutUpdate. The connecting-line pens and brush are static and
 * shared by all instances. The subclasses change only the orientation, the starting expanded
 * state, an extra loop-back line, or printer measuring and drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.Printing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.Adornments;
using Obnevio.Workflow.UI.DropZones;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The shape of an activity holding others: its header, then (when expanded) its children one
    /// under the other (or side by side when the orientation is horizontal) joined by connecting
    /// lines, with a drop zone at each place an activity can be inserted.
    /// </summary>
    public class CompositeActivityUI : ActivityUI, ICompositeActivityUI
    {
        /// <summary>
        /// Each pen getter passes its cached pen through DrawingUtil.CheckPen with the current line
        /// colour and stores what comes back, so all shapes reuse one pen per style.
        /// </summary>
        private static Pen solidPen, dashedPen, dashedLongPen, dashedShortPen, dottedPen;
        private static SolidBrush lineBrush;
        private readonly List<ActivityUI> children = new List<ActivityUI>();
        private readonly List<IDropZone> dropZones = new List<IDropZone>();

        public CompositeActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
            this.Orientation = Orientation.Vertical;
            this.CreateChildren();
        }

        public new ICompositeActivityProxyEx Activity
        {
            get { return (ICompositeActivityProxyEx)base.Activity; }
        }

        public ReadOnlyCollection<IActivityUI> Children
        {
            // A new list is built on every read, so callers get a snapshot rather than the live
            // collection.
            get { return this.children.Cast<IActivityUI>().ToList().AsReadOnly(); }
        }

        /// <summary>
        /// This is the live list; code in this assembly that changes it affects layout and drawing
        /// directly.
        /// </summary>
        internal List<ActivityUI> ChildUIs
        {
            get { return this.children; }
        }

        /// <summary>Whether the lines between the children are drawn dashed (children that may not all run).</summary>
        public bool DrawConnectingLinesDashed { get; set; }

        public ReadOnlyCollection<IDropZone> DropZones
        {
            get { return this.dropZones.AsReadOnly(); }
        }

        /// <summary>The adornment that expands or collapses the children.</summary>
        protected ExpandCollapseAdornment ExpandCollapseAdornment { get; private set; }

        private static Color LineColor
        {
            // When the theme asks for system colours, the lines use the control text colour
            // instead of the fixed blue-grey.
            get { return Theme.UseSafeWindowsColors ? SystemColors.ControlText : Color.FromArgb(90, 110, 140); }
        }

        public static Pen ConnectingLinePenSolid
        {
            get { return solidPen = DrawingUtil.CheckPen(solidPen, LineColor, 1); }
        }

        public static Pen ConnectingLinePenDashed
        {
            get { return dashedPen = DashedPen(dashedPen, 4f, 2f); }
        }

        public static Pen ConnectingLinePenDashedLong
        {
            get { return dashedLongPen = DashedPen(dashedLongPen, 8f, 4f); }
        }

        public static Pen ConnectingLinePenDashedShort
        {
            get { return dashedShortPen = DashedPen(dashedShortPen, 2f, 2f); }
        }

        public static Pen ConnectingLinePenDotted
        {
            get { return dottedPen = DashedPen(dottedPen, 1f, 1f); }
        }

        public static Brush ConnectingLineBrush
        {
            get { return lineBrush = DrawingUtil.CheckBrush(lineBrush, LineColor); }
        }

        private static Pen DashedPen(Pen pen, float dash, float space)
        {
            Pen checkedPen = DrawingUtil.CheckPen(pen, LineColor, 1);
            // The dash pattern is set only when CheckPen returned a different pen object. A cached
            // pen that is returned as-is keeps the pattern it already has.
            if (checkedPen != pen)
                checkedPen.DashPattern = new[] { dash, space };
            return checkedPen;
        }

        /// <summary>The pen of the connecting lines: solid, or dashed by the zoom level (dotted on a minimap).</summary>
        public static Pen GetConnectingLinePen(bool dashed, decimal scale, decimal zoomLevel)
        {
            if (!dashed)
                return ConnectingLinePenSolid;
            // Any scale other than 1, as on a minimap, gives dotted lines whatever the zoom. At
            // scale 1, a zoom of 1 gives 4/2 dashes, 0.6 gives 2/2, and 0.4 gives dotted.
            if (scale != 1m)
                return ConnectingLinePenDotted;
            if (zoomLevel >= 2m)
                return ConnectingLinePenDashedLong;
            if (zoomLevel >= 0.75m)
                return ConnectingLinePenDashed;
            return zoomLevel >= 0.5m ? ConnectingLinePenDashedShort : ConnectingLinePenDotted;
        }

        /// <summary>Makes the shapes of the children again (the activities changed).</summary>
        internal void CreateChildren()
        {
            // The old child shapes are disposed before the list is cleared. Each new shape is
            // parented to this one, which is what nested layout and drawing rely on.
            foreach (ActivityUI child in this.children)
                child.Dispose();
            this.children.Clear();
            foreach (IActivityProxyEx child in this.Activity.Children)
            {
                // Creation goes through the virtual CreateActivityUI, so a subclass such as the
                // printable one can substitute its own child shapes.
                ActivityUI ui = (ActivityUI)this.CreateActivityUI(child);
                ui.Parent = this;
                this.children.Add(ui);
            }
        }

        /// <summary>No padding below: the lines run on to the next shape.</summary>
        protected override void UpdatePadding()
        {
            base.UpdatePadding();
            // The base's left, top and right padding are kept; only the bottom is forced to zero.
            this.Padding = new Padding(this.Padding.Left, this.Padding.Top, this.Padding.Right, 0);
        }

        protected virtual IActivityUI CreateActivityUI(IActivityProxyEx child)
        {
            return ActivityUIFactory.CreateActivityUI(child);
        }

        protected override IActivityUIAdornment[] CreateAdornments()
        {
            // The adornment is stored in the property before it is appended after the base's
            // adornments.
            this.ExpandCollapseAdornment = new ExpandCollapseAdornment(this);
            return base.CreateAdornments().Concat(new IActivityUIAdornment[] { this.ExpandCollapseAdornment }).ToArray();
        }

        /// <summary>Lays the children out and gives the width they need, padding included.</summary>
        protected int GetWidthBasedOnChildren()
        {
            int width = 0;
            foreach (ActivityUI child in this.children)
            {
                // Each child is laid out here, so its Width and Height are current before the
                // location methods read them; LayoutComposite depends on this running first.
                child.UpdateLayout();
                width = this.Orientation == Orientation.Horizontal ? width + child.Width : Math.Max(width, child.Width);
            }
            // For example, horizontal children 100, 120 and 80 wide with a spacing of 20 give 300
            // + 2×20 = 340, before padding. Vertical children give the widest, 120.
            if (this.Orientation == Orientation.Horizontal && this.children.Count > 1)
                width += (this.children.Count - 1) * this.LayoutConstants["SpaceBetweenChildren"];
            return width + this.Padding.Horizontal;
        }

        private int ChildrenTop
        {
            // Child positions start below the top of Contents by the header-to-lines gap plus the
            // space above the children, in this shape's own coordinates.
            get { return this.ComponentBounds["Contents"].Top + this.LayoutConstants["HeaderToLinesGap"] + this.LayoutConstants["SpaceAboveChildren"]; }
        }

        /// <summary>Places the children one under the other, centred in the width, below the top of Contents; gives their height.</summary>
        protected int UpdateChildLocationsVertically(int width, out Point[] childLocations)
        {
            childLocations = new Point[this.children.Count];
            int y = this.ChildrenTop, gap = this.LayoutConstants["SpaceBetweenChildren"];
            for (int i = 0; i < this.children.Count; i++)
            {
                // Each child is centred in the full shape width; for example, a width of 300 and a
                // child 100 wide give x 100.
                childLocations[i] = new Point(Ceiling((width - this.children[i].Width) / 2.0), y);
                // The gap is added only between children, so the result ends at the last child's
                // bottom. For example, heights 50 and 60 with a gap of 20 give 130.
                y += this.children[i].Height + (i < this.children.Count - 1 ? gap : 0);
            }
            return y - this.ChildrenTop;
        }

        /// <summary>Places the children side by side (right to left when mirrored), centred in the width; gives the height of the highest.</summary>
        protected int UpdateChildLocationsHorizontally(int width, out Point[] childLocations)
        {
            childLocations = new Point[this.children.Count];
            // The total starts at minus one gap, so n children add n−1 gaps. For example, widths
            // 100 and 120 with a gap of 20 give −20 + 120 + 140 = 240.
            int gap = this.LayoutConstants["SpaceBetweenChildren"], total = -gap, height = 0;
            foreach (ActivityUI child in this.children)
            {
                total += child.Width + gap;
                height = Math.Max(height, child.Height);
            }
            // When the children are wider than the shape, the start is clamped to 0 instead of
            // going negative.
            int x = Math.Max(0, (width - total) / 2);
            for (int k = 0; k < this.children.Count; k++)
            {
                // When mirrored, the child indices are walked from the end, so the last child gets
                // the leftmost x while childLocations stays indexed by child.
                int i = this.RightToLeft ? this.children.Count - 1 - k : k;
                childLocations[i] = new Point(x, this.ChildrenTop);
                x += this.children[i].Width + gap;
            }
            return height;
        }

        public override void UpdateLayout()
        {
            this.LayoutComposite(0, 0);
        }

        /// <summary>Lays out the header and, when expanded, the children in Contents; the shape takes at least the size given.</summary>
        protected void LayoutComposite(int minimumWidth, int minimumHeight)
        {
            // While layout is suspended, the call only records that a layout is owed and returns
            // without changing anything.
            if (this.IsLayoutSuspended)
            {
                this.UpdateOnResumeLayout = true;
                return;
            }
            // A collapsed shape ignores its children, so its width comes from the header and
            // minimumWidth alone.
            int childrenWidth = this.IsExpanded ? this.GetWidthBasedOnChildren() : 0;
            int width, headerBottom;
            // The header receives the inner width, without padding, and returns its own inner
            // width and bottom. The padding is added back afterwards.
            this.LayoutHeader(Math.Max(0, Math.Max(childrenWidth, minimumWidth) - this.Padding.Horizontal), out width, out headerBottom);
            width += this.Padding.Horizontal;
            // Contents is stored with zero height at the header bottom before the children are
            // placed, because ChildrenTop reads its Top.
            Rectangle contents = new Rectangle(this.Padding.Left, headerBottom, width - this.Padding.Horizontal, 0);
            this.ComponentBounds["Contents"] = contents;
            Point[] childLocations = null;
            if (this.IsExpanded)
            {
                int childrenHeight = this.Orientation == Orientation.Horizontal
                    ? this.UpdateChildLocationsHorizontally(width, out childLocations)
                    : this.UpdateChildLocationsVertically(width, out childLocations);
                // For example, gaps of 10 and 8, children 130 high and a space below of 12 give a
                // Contents height of 160.
                contents.Height = this.LayoutConstants["HeaderToLinesGap"] + this.LayoutConstants["SpaceAboveChildren"] + childrenHeight + this.LayoutConstants["SpaceBelowChildren"];
                this.ComponentBounds["Contents"] = contents;
            }
            int height = Math.Max(minimumHeight, contents.Bottom + this.Padding.Bottom);
            // The child locations go on as additional data, in shape coordinates; they are null
            // when the shape is collapsed.
            this.UpdateAdornments(width, height, childLocations);
            this.UpdateDropZones(width, height, childLocations);
            this.ApplyLayoutUpdate(width, height, childLocations);
        }

        /// <summary>Makes a drop zone at each insert index between the children (none when collapsed; no locations: there are no children).</summary>
        protected virtual void UpdateDropZones(int width, int height, object additionalData)
        {
            // The list is cleared first, so a collapsed shape ends up with no drop zones.
            this.dropZones.Clear();
            // Null locations, which occur when the shape is collapsed, are treated as an empty
            // array.
            Point[] locations = additionalData as Point[] ?? new Point[0];
            if (!this.IsExpanded)
                return;
            Rectangle contents = this.ComponentBounds["Contents"];
            int size = this.LayoutConstants["ImageSize"];
            bool horizontal = this.Orientation == Orientation.Horizontal;
            // n children give n+1 zones, one for each insert index from 0 to n.
            for (int index = 0; index <= this.children.Count; index++)
            {
                Rectangle zone;
                if (horizontal)
                {
                    // A horizontal zone sits in the gap before the child at that index. For
                    // example, with size 16, a gap of 20 and a child at x 100, the zone starts at
                    // 100 − 8 − 10 = 82. The last zone follows the last child's right edge; with
                    // no children it sits at the middle of the shape.
                    int x = index < locations.Length ? locations[index].X : (locations.Length > 0 ? locations[locations.Length - 1].X + this.children[locations.Length - 1].Width : width / 2);
                    zone = new Rectangle(x - size / 2 - (index < locations.Length ? this.LayoutConstants["SpaceBetweenChildren"] / 2 : 0), contents.Top, size, contents.Height);
                }
                else
                {
                    // A vertical zone spans from the previous child's bottom, or Contents top, to
                    // the next child's top, or Contents bottom. Its height is at least the image
                    // size; for example, a 10-pixel gap with size 16 gives 16.
                    int top = index == 0 ? contents.Top : locations[index - 1].Y + this.children[index - 1].Height;
                    int bottom = index < locations.Length ? locations[index].Y : contents.Bottom;
                    zone = new Rectangle((width - size) / 2, top, size, Math.Max(bottom - top, size));
                }
                // Unlike the child locations, drop zone bounds are moved into the parent's
                // coordinates by this shape's Left and Top.
                zone.Offset(this.Left, this.Top);
                IDropZone dropZone = this.CreateLineDropZone(this, index);
                dropZone.Bounds = zone;
                this.dropZones.Add(dropZone);
            }
        }

        protected virtual IDropZone CreateLineDropZone(ICompositeActivityUI target, int index)
        {
            return new AnchorDropZone(target, index);
        }

        protected void RemoveDropZone(IDropZone dropZone)
        {
            this.dropZones.Remove(dropZone);
        }

        internal void OffsetDropZones(int dx, int dy)
        {
            foreach (IDropZone zone in this.dropZones)
            {
                Rectangle r = zone.Bounds;
                r.Offset(dx, dy);
                zone.Bounds = r;
            }
        }

        /// <summary>The drop zones of this shape and those inside it.</summary>
        internal IEnumerable<IDropZone> GetAllDropZones()
        {
            // Nested composites are always walked, and each one adds its own zones only if it is
            // itself expanded.
            IEnumerable<IDropZone> zones = this.IsExpanded ? this.dropZones : Enumerable.Empty<IDropZone>();
            foreach (CompositeActivityUI child in this.children.OfType<CompositeActivityUI>())
                zones = zones.Concat(child.GetAllDropZones());
            return zones;
        }

        /// <summary>The index at which an activity dropped at the point is inserted among the children.</summary>
        public virtual int GetInsertIndex(Point point)
        {
            // The index counts the children whose midpoint lies before the point. For example,
            // vertical midpoints at 100 and 200 with a point at y 150 give 1.
            int index = 0;
            foreach (ActivityUI child in this.children)
            {
                bool before = this.Orientation == Orientation.Horizontal
                    ? (this.RightToLeft ? point.X < child.Left + child.Width / 2 : point.X > child.Left + child.Width / 2)
                    : point.Y > child.Top + child.Height / 2;
                if (before)
                    index++;
            }
            return index;
        }

        public override IActivityUI GetActivityAtPoint(Point point)
        {
            // Children are tested first, so the innermost shape under the point wins; a collapsed
            // shape hit-tests only itself.
            if (this.IsExpanded)
                foreach (ActivityUI child in this.children)
                {
                    IActivityUI hit = child.GetActivityAtPoint(point);
                    if (hit != null)
                        return hit;
                }
            return base.GetActivityAtPoint(point);
        }

        public override void Draw(Graphics g)
        {
            // The drawing order layers the parts: content, then the lines, then the children over
            // the lines, then the adornments on top.
            this.DrawContent(g);
            if (this.IsExpanded)
            {
                this.DrawConnectingLines(g, 1m, Point.Empty);
                foreach (ActivityUI child in this.children)
                    child.Draw(g);
            }
            this.DrawAdornments(g);
        }

        public override void DrawMinimap(Graphics g, decimal scale, Rectangle bounds)
        {
            base.DrawMinimap(g, scale, bounds);
            if (!this.IsExpanded)
                return;
            this.DrawConnectingLines(g, scale, bounds.Location);
            foreach (ActivityUI child in this.children)
                child.DrawMinimap(g, scale, bounds);
        }

        /// <summary>Draws the lines from the header through the children to the bottom of Contents, with arrow heads at full size.</summary>
        protected virtual void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            // No lines are drawn inside a collapsed shape or under a collapsed ancestor.
            if (!this.IsExpanded || this.IsAncestorCollapsed)
                return;
            // Arrow heads are drawn only at full scale and outside compact layout.
            bool arrows = scale == 1m && !this.UseCompactLayout;
            Pen pen = GetConnectingLinePen(this.DrawConnectingLinesDashed, scale, this.ZoomLevel);
            Rectangle contents = this.ComponentBounds["Contents"];
            // This is the centre column of the shape in the parent's coordinates; for example, a
            // width of 100 gives Left + 49.
            int x = this.Left + Ceiling(this.Width / 2.0) - 1;
            int top = this.Top + contents.Top + this.LayoutConstants["HeaderToLinesGap"], bottom = this.Top + contents.Bottom;
            // The arrow size follows the zoom; for example, a zoom of 1.5 gives 9.
            int arrow = (int)(6 * this.ZoomLevel);
            if (this.Orientation == Orientation.Horizontal)
            {
                this.DrawForkAndJoin(g, scale, origin, pen, x, top, bottom, arrows ? arrow : 0);
                return;
            }
            // With no children, one line runs straight from below the header to the bottom of
            // Contents.
            if (this.children.Count == 0)
            {
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, top, x, bottom);
                return;
            }
            this.DrawTopmostLine(g, scale, origin, arrows);
            for (int i = 1; i < this.children.Count; i++)
            {
                // Each line stops one pixel above the next child, and the arrow tip touches that
                // child's top.
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, this.children[i - 1].Bounds.Bottom, x, this.children[i].Top - 1);
                if (arrows)
                    DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, new Point(x, this.children[i].Top), ArrowDirection.Down, arrow, arrow);
            }
            // The last line runs from the last child to the bottom of Contents without an arrow.
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, this.children[this.children.Count - 1].Bounds.Bottom, x, bottom);
        }

        /// <summary>Draws the line from the top of Contents to the first child.</summary>
        protected virtual void DrawTopmostLine(Graphics g, decimal scale, Point origin, bool drawArrowHeads)
        {
            Pen pen = GetConnectingLinePen(this.DrawConnectingLinesDashed, scale, this.ZoomLevel);
            int x = this.Left + Ceiling(this.Width / 2.0) - 1;
            int top = this.Top + this.ComponentBounds["Contents"].Top + this.LayoutConstants["HeaderToLinesGap"];
            // This method needs at least one child; DrawConnectingLines calls it only after
            // checking for that.
            int childTop = this.children[0].Top;
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, top, x, childTop - 1);
            if (drawArrowHeads)
            {
                int arrow = (int)(6 * this.ZoomLevel);
                DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, new Point(x, childTop), ArrowDirection.Down, arrow, arrow);
            }
        }

        private void DrawForkAndJoin(Graphics g, decimal scale, Point origin, Pen pen, int x, int top, int bottom, int arrow)
        {
            // The fork bar sits halfway down the space above the children, and the join bar
            // halfway up the space below them.
            int forkY = top + Ceiling(this.LayoutConstants["SpaceAboveChildren"] / 2.0);
            int joinY = bottom - Ceiling(this.LayoutConstants["SpaceBelowChildren"] / 2.0);
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, top, x, forkY);
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, joinY, x, bottom);
            if (this.children.Count == 0)
            {
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, x, forkY, x, joinY);
                return;
            }
            // These track the leftmost and rightmost child centre columns, so the bars can span
            // every branch.
            int first = int.MaxValue, last = int.MinValue;
            foreach (ActivityUI child in this.children)
            {
                int cx = child.Left + Ceiling(child.Width / 2.0) - 1;
                first = Math.Min(first, cx);
                last = Math.Max(last, cx);
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, cx, forkY, cx, child.Top - 1);
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, cx, child.Bounds.Bottom, cx, joinY);
                if (arrow > 0)
                    DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, new Point(cx, child.Top), ArrowDirection.Down, arrow, arrow);
            }
            // The bars also reach the shape's centre, so a single off-centre child still connects
            // to the vertical stubs.
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, Math.Min(first, x), forkY, Math.Max(last, x), forkY);
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, Math.Min(first, x), joinY, Math.Max(last, x), joinY);
        }
    }

    /// <summary>A composite whose children stand side by side (branches).</summary>
    public class HorizontalCompositeActivityUI : CompositeActivityUI
    {
        public HorizontalCompositeActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
            // The base constructor has already built the children; the orientation is read later,
            // at layout and drawing time.
            this.Orientation = Orientation.Horizontal;
        }
    }

    /// <summary>A composite shown collapsed until the user expands it.</summary>
    public class CollapsedCompositeActivityUI : CompositeActivityUI
    {
        public CollapsedCompositeActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
            // The shape starts collapsed, so its first layout and drawing leave out the children.
            this.IsExpanded = false;
        }
    }

    /// <summary>A composite whose children run again: a line leads from below the children back above them.</summary>
    public class LoopingActivityUI : CompositeActivityUI
    {
        public LoopingActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Subclasses can override this to return false and keep only the base lines.
        /// </summary>
        protected virtual bool DrawLoopbackLine
        {
            get { return true; }
        }

        protected override void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            base.DrawConnectingLines(g, scale, origin);
            // The loop is drawn only in vertical orientation and only when the base lines would be
            // drawn.
            if (!this.DrawLoopbackLine || !this.IsExpanded || this.IsAncestorCollapsed || this.Orientation != Orientation.Vertical)
                return;
            Rectangle contents = this.ComponentBounds["Contents"];
            int x = this.Left + Ceiling(this.Width / 2.0) - 1;
            // The loop runs down the middle of the left padding, or the right padding when
            // mirrored; for example, Left 0 with a left padding of 20 gives 10.
            int side = this.RightToLeft ? this.Left + this.Width - this.Padding.Right / 2 : this.Left + this.Padding.Left / 2;
            int top = this.Top + contents.Top + this.LayoutConstants["HeaderToLinesGap"] + Ceiling(this.LayoutConstants["SpaceAboveChildren"] / 3.0);
            int bottom = this.Top + contents.Bottom - Ceiling(this.LayoutConstants["SpaceBelowChildren"] / 2.0) - 1;
            // The path goes from the centre just above the join point out to the side, up to a
            // third of the way into the space above the children, and back to the centre.
            Point[] path = { new Point(x, bottom), new Point(side, bottom), new Point(side, top), new Point(x, top) };
            // The loop-back line is always drawn with a dashed pen, whatever
            // DrawConnectingLinesDashed is set to.
            DrawingUtil.DrawLinesScaled(g, scale, origin, GetConnectingLinePen(true, scale, this.ZoomLevel), path);
            if (scale == 1m && !this.UseCompactLayout)
            {
                int arrow = (int)(6 * this.ZoomLevel);
                // The arrow sits at the end of the path and points back toward the centre line.
                DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, path[3], this.RightToLeft ? ArrowDirection.Left : ArrowDirection.Right, arrow, arrow);
            }
        }
    }

    /// <summary>A composite drawn for a printer: fonts, measures and text at its resolution (page units of a hundredth of an inch), printable children, no marks of the screen.</summary>
    public class PrintableCompositeActivityUI : CompositeActivityUI, IPrintableActivityUI
    {
        /// <summary>
        /// The value −1 marks the resolution as unset. Field initialisers run before the base
        /// constructor, so the children built there receive −1 and get real values only through
        /// these setters.
        /// </summary>
        private float dpiX = -1, dpiY = -1;

        public PrintableCompositeActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
        }

        public float DpiX
        {
            get { return this.dpiX; }
            set
            {
                this.dpiX = value;
                // Setting the resolution passes it on to every printable child, which passes it on
                // to its own children in turn.
                foreach (IPrintableActivityUI child in this.Children.OfType<IPrintableActivityUI>())
                    child.DpiX = value;
            }
        }

        public float DpiY
        {
            get { return this.dpiY; }
            set
            {
                this.dpiY = value;
                foreach (IPrintableActivityUI child in this.Children.OfType<IPrintableActivityUI>())
                    child.DpiY = value;
            }
        }

        protected override Font NameFont
        {
            // The fonts are scaled to the printer's vertical resolution, so text measures and
            // draws at print size.
            get { return ActivityUIFactory.GetFont(base.NameFont, 1m, this.dpiY); }
        }

        protected override Font DescriptionFont
        {
            get { return ActivityUIFactory.GetFont(base.DescriptionFont, 1m, this.dpiY); }
        }

        public override void UpdateLayout()
        {
            // Layout is skipped until both resolutions are positive, so nothing is measured with
            // the −1 placeholder.
            if (this.dpiX > 0 && this.dpiY > 0)
                base.UpdateLayout();
        }

        protected override IActivityUI CreateActivityUI(IActivityProxyEx child)
        {
            return ActivityUIFactory.CreatePrintableActivityUI(child, this.dpiX, this.dpiY);
        }

        protected override Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont)
        {
            // The proposed size is converted to pixels at the printer's resolution, measured
            // there, and then converted back to page units.
            Size pixels = TextRenderer.MeasureText(text, useDescriptionFont ? this.DescriptionFont : this.NameFont, LfPrintManager.ConvertToPixels(proposedSize, this.dpiX, this.dpiY), flags);
            return LfPrintManager.ConvertToInches(pixels, this.dpiX, this.dpiY);
        }

        protected override void DrawText(Graphics g, string text, Rectangle bounds, Color foreColor, TextFormatFlags flags, bool useDescriptionFont)
        {
            // The text is drawn on white, and PreserveGraphicsClipping keeps it inside the clip
            // set by the print document for the current page.
            TextRenderer.DrawText(g, text, useDescriptionFont ? this.DescriptionFont : this.NameFont, LfPrintManager.ConvertToPixels(bounds, this.dpiX, this.dpiY), foreColor, Color.White, flags | TextFormatFlags.PreserveGraphicsClipping);
        }

        /// <summary>
        /// Adornments, hover marks and selection marks belong to the screen, so on paper these draw
        /// nothing.
        /// </summary>
        protected override void DrawAdornments(Graphics g)
        {
        }

        protected override void DrawHotIndicator(Graphics g)
        {
        }

        protected override void DrawSelectionIndicator(Graphics g)
        {
        }
    }
}
