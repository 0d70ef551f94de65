using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// Represents the Exception Composite design view.
    /// </summary>
    [PrintableActivityUI(typeof(PrintableExceptionCompositeUI))]
    internal class ExceptionCompositeUI : HorizontalCompositeActivityUI
    {
        /// <summary>
        /// The cached red dashed pen.
        /// </summary>
        private static Pen errorPenDashed;

        /// <summary>
        /// The cached red dotted pen.
        /// </summary>
        private static Pen errorPenDotted;

        /// <summary>
        /// The cached red long dashed pen.
        /// </summary>
        private static Pen errorPenDashedLong;

        /// <summary>
        /// The cached red shortened dashed pen.
        /// </summary>
        private static Pen errorPenDashedShort;

        /// <summary>
        /// The cached red brush.
        /// </summary>
        private static SolidBrush errorBrush;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionCompositeUI"/> class.
        /// </summary>
        /// <param name="activity"></param>
        public ExceptionCompositeUI(ExceptionCompositeProxy activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Gets a 1px red dashed line.
        /// </summary>
        public static Pen ErrorConnectingLinePenDashed
        {
            // When the theme asks for safe Windows colors, the standard connector pen is returned
            // and no red pen is built or cached.
            get
            {
                if (Theme.UseSafeWindowsColors)
                {
                    return ConnectingLinePenDashed;
                }
                else
                {
                    // The old reference is kept so the dash pattern is copied only when CheckPen
                    // hands back a different pen object, not on every call.
                    var oldPen = errorPenDashed;
                    errorPenDashed = DrawingUtil.CheckPen(
                        errorPenDashed, Color.FromArgb(225, 0, 40), 1);

                    if (errorPenDashed != oldPen)
                    {
                        // A replaced pen starts without the base dash pattern, so it is copied
                        // across to keep the red line in step with the normal dashed line.
                        errorPenDashed.DashPattern = ConnectingLinePenDashed.DashPattern;
                    }

                    return errorPenDashed;
                }
            }
        }


        /// <summary>
        /// Gets a 1px red long dashed line.
        /// </summary>
        public static Pen ErrorConnectingLinePenDashedLong
        {
            get
            {
                if (Theme.UseSafeWindowsColors)
                {
                    return ConnectingLinePenDashedLong;
                }
                else
                {
                    // Same caching rule as the dashed pen: the pattern is copied only when
                    // CheckPen swaps the pen object.
                    var oldPen = errorPenDashedLong;
                    errorPenDashedLong = DrawingUtil.CheckPen(
                        errorPenDashedLong, Color.FromArgb(225, 0, 40), 1);

                    if (errorPenDashedLong != oldPen)
                    {
                        errorPenDashedLong.DashPattern = ConnectingLinePenDashedLong.DashPattern;
                    }

                    return errorPenDashedLong;
                }
            }
        }


        /// <summary>
        /// Gets a 1px red shortened dashed line.
        /// </summary>
        public static Pen ErrorConnectingLinePenDashedShort
        {
            get
            {
                if (Theme.UseSafeWindowsColors)
                {
                    return ConnectingLinePenDashedShort;
                }
                else
                {
                    // Same caching rule as the dashed pen: the pattern is copied only when
                    // CheckPen swaps the pen object.
                    var oldPen = errorPenDashedShort;
                    errorPenDashedShort = DrawingUtil.CheckPen(
                        errorPenDashedShort, Color.FromArgb(225, 0, 40), 1);

                    if (errorPenDashedShort != oldPen)
                    {
                        errorPenDashedShort.DashPattern = ConnectingLinePenDashedShort.DashPattern;
                    }

                    return errorPenDashedShort;
                }
            }
        }


        /// <summary>
        /// Gets a 1px red dotted line.
        /// </summary>
        public static Pen ErrorConnectingLinePenDotted
        {
            get
            {
                if (Theme.UseSafeWindowsColors)
                {
                    return ConnectingLinePenDotted;
                }
                else
                {
                    // Same caching rule as the dashed pen: the pattern is copied only when
                    // CheckPen swaps the pen object.
                    var oldPen = errorPenDotted;
                    errorPenDotted = DrawingUtil.CheckPen(
                        errorPenDotted, Color.FromArgb(225, 0, 40), 1);

                    if (errorPenDotted != oldPen)
                    {
                        errorPenDotted.DashPattern = ConnectingLinePenDotted.DashPattern;
                    }

                    return errorPenDotted;
                }
            }
        }


        /// <summary>
        /// Gets a red brush.
        /// </summary>
        public static Brush ErrorConnectingLineBrush
        {
            get
            {
                if (Theme.UseSafeWindowsColors)
                {
                    return ConnectingLineBrush;
                }
                else
                {
                    errorBrush = DrawingUtil.CheckBrush(errorBrush, Color.FromArgb(225, 0, 40));
                    return errorBrush;
                }
            }
        }

        /// <summary>
        /// Gets a connecting line pen for a given scale and zoom level.
        /// This method returns a red version of the
        /// base connecting line pen.
        /// </summary>
        /// <param name="scale">The scale</param>
        /// <param name="zoomLevel">The zoom level</param>
        /// <returns>The pen</returns>
        public static new Pen GetErrorPen(decimal scale, decimal zoomLevel)
        {
            // Only scale 1.0 picks a pen by zoom level; every other scale always gets the dotted
            // pen.
            if (scale == 1.0m)
            {
                if (zoomLevel == 2.0m)
                {
                    return ErrorConnectingLinePenDashedLong;
                }
                else if (zoomLevel == 1.0m || zoomLevel == 0.75m)
                {
                    return ErrorConnectingLinePenDashed;
                }
                else if (zoomLevel == 0.5m)
                {
                    return ErrorConnectingLinePenDashedShort;
                }
                else if (zoomLevel == 0.25m)
                {
                    return ErrorConnectingLinePenDotted;
                }
                else
                {
                    // The zoom levels are limited to 2, 1, 0.75, 0.5 and 0.25, and any other level
                    // throws instead of falling back to a default pen.
                    throw new InvalidOperationException(
                        string.Format("ZoomLevel of {0} is not valid.", zoomLevel));
                }
            }
            else
            {
                return ErrorConnectingLinePenDotted;
            }
        }

        /// <summary>
        /// Gets the index at which a new child activity being dragged will be inserted.
        /// </summary>
        /// <param name="point">The mouse position.</param>
        /// <returns>Returns the index at which the activity will be inserted.</returns>
        public override int GetInsertIndex(Point point)
        {
            var insertIndex = base.GetInsertIndex(point);
            // Index 0 is reserved for the protected section, so a drop left of it is clamped to
            // index 1, just after it.
            return Math.Max(insertIndex, 1);
        }

        /// <summary>
        /// Updates various metrics for the activity at its current zoom level.
        /// </summary>
        protected override void UpdateConstants()
        {
            base.UpdateConstants();

            // In compact layout the gap is a fixed 15; otherwise it grows with zoom, rounded up,
            // so 30 at zoom 1.0 and 8 at zoom 0.25 (7.5 rounded up).
            LayoutConstants["SpaceAboveChildren"] =
                this.UseCompactLayout ? 15 : (int)Math.Ceiling(30m * this.ZoomLevel);
        }

        /// <summary>
        /// Creates a drop zone for placing activities between other activities.
        /// This method is safe to call multiple times.
        /// </summary>
        /// <param name="target">The activity that will become the parent of the activity being dropped.</param>
        /// <param name="index">The index at which the activity being dropped will be placed.</param>
        /// <returns>Returns the drop zone.</returns>
        protected override IDropZone CreateLineDropZone(ICompositeActivityUI target, int index)
        {
            return new ExceptionCatchDropZone(target, index);
        }

        /// <summary>
        /// Updates persistent drop zones.
        /// </summary>
        /// <param name="width">The width of the design surface viewport.</param>
        /// <param name="height">The height of the design surface viewport.</param>
        /// <param name="additionalData">Additional data.</param>
        protected override void UpdateDropZones(int width, int height, object additionalData)
        {
            base.UpdateDropZones(width, height, additionalData);

            var zones = this.DropZones;
            // This removes drop zones at index 0 so nothing can be inserted before the protected
            // section; it pairs with the clamp in GetInsertIndex.
            for (int i = 0; i < zones.Count; i++)
            {
                if (zones[i].Index == 0)
                {
                    this.RemoveDropZone(zones[i]);
                }
            }
        }

        /// <summary>
        /// Draws connecting lines between child activities.
        /// </summary>
        /// <param name="g">The graphics context to draw on.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="origin">The origin.</param>
        protected override void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            // The drawing reads children[0] and children[1] without checks, so this method needs
            // at least two children.
            bool IsSmall = scale == 1.0m;
            bool IsEnabled = Activity.Enabled && !this.IsAncestorDisabled;
            bool HasArrows = !this.UseCompactLayout && IsSmall && this.ZoomLevel >= 1.0m;
            bool HasDiamonds = !this.UseCompactLayout && IsSmall && this.ZoomLevel >= 0.5m;

            var children = this.Children;
            int spaceAbove = this.LayoutConstants["SpaceAboveChildren"];
            int spaceBelow = this.LayoutConstants["SpaceBelowChildren"];
            var pen = GetConnectingLinePen(true, scale, this.ZoomLevel);

            var contents = this.ComponentBounds["Contents"];
            var child1 = children[0];
            var lastChild = children[children.Count - 1];

            int center = Left + Ceiling(Width / 2.0) - 1;
            int headerToLinesGap = Top + contents.Top + LayoutConstants["HeaderToLinesGap"];
            int contentsBottom = Top + contents.Bottom;
            int contentsBottomAdj = contentsBottom - Ceiling(spaceBelow / 2.0);
            int child2Connection = this.RightToLeft ? children[1].Bounds.Right + 2 : children[1].Bounds.Left - 2;
            // The top bus sits one fifth of SpaceAboveChildren below the header gap, and the two
            // error buses sit at two and three fifths; with 30 the offsets are 6, 12 and 18.
            int lineAtTop = headerToLinesGap + Ceiling(spaceAbove / 5.0);
            int child1Center = child1.Top + child1.Height / 2;
            int lineAboveChildrenMost = headerToLinesGap + Ceiling(spaceAbove * 2 / 5.0);
            int lineAboveChildrenLessRecent = headerToLinesGap + Ceiling(spaceAbove * 3 / 5.0);
            int child1CatchConnection = child1.Left + Ceiling(child1.Width / 2.0) - 1;
            // This is the midpoint of the span from the second child to the right edge of the last
            // child, and the error line drops from there to the lower bus.
            int child2ChildrenConnection = children[1].Left + Ceiling((lastChild.Bounds.Right - children[1].Left) / 2.0) - 1;
            int child2CatchConnection = children[1].Left + Ceiling(children[1].Width / 2.0) - 1;
            int lastChildConnection = lastChild.Left + Ceiling(lastChild.Width / 2.0) - 1;
            // Error paths are drawn red only while the activity and all of its ancestors are
            // enabled; otherwise they use the normal pen.
            var middlePen = IsEnabled ? GetErrorPen(scale, this.ZoomLevel) : pen;

            // Connect Try to header
            DrawingUtil.DrawLineScaled(
               g, scale, origin, ConnectingLinePenSolid,
               center, headerToLinesGap, center, lineAtTop);

            // Connect from line at top to child1
            DrawingUtil.DrawLineScaled(
               g, scale, origin, ConnectingLinePenSolid,
               child1CatchConnection, lineAtTop, center, lineAtTop);

            // Connect to child 1.
            DrawingUtil.DrawLineScaled(
                g, scale, origin, ConnectingLinePenSolid,
                child1CatchConnection, lineAtTop, child1CatchConnection, child1.Top - 1);

            if (HasArrows)
            {
                // Arrow size scales with zoom and is truncated to an int, so 6 at zoom 1.0 and 12
                // at zoom 2.0.
                int size = (int)(6 * this.ZoomLevel);
                DrawingUtil.DrawArrowHead(
                   g, ConnectingLineBrush, new Point(child1CatchConnection, child1.Top),
                   ArrowDirection.Down, size, size, 0, null);
            }

            // Connect from child1 to child2 connection.
            DrawingUtil.DrawLineScaled(
                g, scale, origin, middlePen,
                child1.Left + (this.RightToLeft ? 0 : child1.Width), child1Center,
                child2Connection, child1Center);

            // Connect from child2 connection to lineAboveChildrenMost.
            DrawingUtil.DrawLineScaled(
                g, scale, origin, middlePen,
                child2Connection, child1Center,
                child2Connection, lineAboveChildrenMost);

            // Connect from lineAboveChildrenMost to child2ChildrenConnection.
            DrawingUtil.DrawLineScaled(
                g, scale, origin, middlePen,
                child2Connection, lineAboveChildrenMost,
                child2ChildrenConnection, lineAboveChildrenMost);

            // Connect from child2ChildrenConnection to lineAboveChildrenLessRecent.
            DrawingUtil.DrawLineScaled(
                g, scale, origin, middlePen,
                child2ChildrenConnection, lineAboveChildrenMost,
                child2ChildrenConnection, lineAboveChildrenLessRecent);

            // The diamond is drawn only with more than two children, where the error path branches
            // to several catches.
            if (HasDiamonds && children.Count > 2)
            {
                int size = (int)(8 * this.ZoomLevel);
                DrawingUtil.DrawDiamond(g,
                   IsEnabled ? ErrorConnectingLineBrush : ConnectingLineBrush,
                   child2ChildrenConnection, lineAboveChildrenLessRecent,
                   size, size);
            }

            // Connect from child2CatchConnection to lastChildConnection along lineAboveChildrenLessRecent.
            DrawingUtil.DrawLineScaled(
                g, scale, origin, middlePen,
                child2CatchConnection, lineAboveChildrenLessRecent,
                lastChildConnection, lineAboveChildrenLessRecent);

            // Iterate over the children from child2 to the last one.
            for (int i = 1; i < children.Count; i++)
            {
                var child = children[i];
                int child2CatchesConnection = child.Left + Ceiling(child.Width / 2.0) - 1;

                // Connect from lineAboveChildrenLessRecent to Catch.
                DrawingUtil.DrawLineScaled(
                    g, scale, origin, middlePen,
                    child2CatchesConnection, lineAboveChildrenLessRecent,
                    child2CatchesConnection, child.Top);

                if (HasArrows)
                {
                    int size = (int)(6 * this.ZoomLevel);
                    DrawingUtil.DrawArrowHead(
                       g,
                       IsEnabled ? ErrorConnectingLineBrush : ConnectingLineBrush,
                       new Point(child2CatchesConnection, child.Top),
                       ArrowDirection.Down, size, size, 0, null);
                }
            }

            // Connect finally
            DrawingUtil.DrawLineScaled(
               g, scale, origin, pen,
               child1CatchConnection, contentsBottomAdj,
               lastChildConnection, contentsBottomAdj);

            // Connect the last Catch to the end of the catches.
            DrawingUtil.DrawLineScaled(
               g, scale, origin, ConnectingLinePenSolid,
               center, contentsBottom,
               center, contentsBottomAdj);

            // Connect each catch to the line that leads to the finally block.
            foreach (var child in children)
            {
                int connectCatchEnd = child.Left + Ceiling(child.Width / 2.0) - 1;
                DrawingUtil.DrawLineScaled(
                   g, scale, origin, pen,
                   connectCatchEnd, contentsBottomAdj,
                   connectCatchEnd, child.Top + child.Height);
            }
        }
    }
}
