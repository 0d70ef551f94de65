/*
 * Draws the designer shape of the alternative routing composite. The first child (the branch)
 * hangs directly under the header. From its side, a routed line feeds a horizontal bar above the
 * remaining children (the timers). Every child's bottom joins a shared bar that leads to the exit.
 * Insert positions are clamped and drop zones at index 0 are removed, so nothing can be placed
 * ahead of the first child. New line drops use AlternativeRoutingTimerDropZone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.UI;

using SR = Obnevio.Workflow.SR;


namespace Obnevio.Workflow.Activities.Deadline
{
    [PrintableActivityUI(typeof(PrintableAlternativeRoutingActivityUI))]
    public class AlternativeRoutingActivityUI : HorizontalCompositeActivityUI
    {
        public AlternativeRoutingActivityUI(AlternativeRoutingActivityProxy activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Clamps to at least 1. For example, a point left of the first child yields index 0, which
        /// becomes 1.
        /// </summary>
        public override int GetInsertIndex(Point point)
        {
            int index = base.GetInsertIndex(point);

            return Math.Max(index, 1);
        }

        protected override void UpdateConstants()
        {
            base.UpdateConstants();

            // Compact layout uses a fixed 15. Otherwise 30 is scaled by zoom and rounded up: zoom
            // 1.5 gives 45, zoom 0.7 gives 21.
            LayoutConstants["SpaceAboveChildren"] = UseCompactLayout ? 15 : (int)Math.Ceiling(30 * ZoomLevel);
        }

        protected override IDropZone CreateLineDropZone(ICompositeActivityUI target, int index)
        {
            return new AlternativeRoutingTimerDropZone(target, index);
        }

        /// <summary>
        /// Requires at least two children, because children[1] is read unconditionally.
        /// </summary>
        protected override void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            bool atActualSize = scale == 1.0M;
            bool enabled = Activity.Enabled && !IsAncestorDisabled;
            // Arrow heads appear only at actual print scale, outside compact layout, at zoom 0.1
            // or above. Diamonds use the lower threshold of 0.05.
            bool drawConnectingArrowHeads = !UseCompactLayout && atActualSize && ZoomLevel >= 0.1M;
            bool drawJoiningDiamonds = !UseCompactLayout && atActualSize && ZoomLevel >= 0.05M;

            var children = Children;

            int spaceAboveChildren = LayoutConstants["SpaceAboveChildren"];
            int spaceBelowChildren = LayoutConstants["SpaceBelowChildren"];

            // Lines that depend on the enabled state use this pen. The entry and exit stubs use
            // the solid pen regardless.
            Pen pen = GetConnectingLinePen(enabled, scale, ZoomLevel);

            Rectangle contents = ComponentBounds["Contents"];

            IActivityUI firstChild = children[0];
            IActivityUI finalChild = children[children.Count - 1];

            // Centre x of this shape. For example, a Width of 101 gives Left plus 51 minus 1,
            // which is Left + 50.
            int midX = Left + Ceiling(Width / 2.0D) - 1;
            int topY = Top + contents.Top + LayoutConstants["HeaderToLinesGap"];
            int bottomY = Top + contents.Bottom;
            int joinY = bottomY - Ceiling(spaceBelowChildren / 2.0D);
            // The vertical routing line runs 2 pixels outside the second child's edge that faces
            // the first child: its left edge normally, its right edge in right-to-left layout.
            int horizLineXToChildrenJoins = RightToLeft ? children[1].Bounds.Right + 2 : children[1].Bounds.Left - 2;

            // topmost line and arrow

            int y0 = topY + Ceiling(spaceAboveChildren / 5.0D);
            // y0, y2 and y3 sit 1/5, 2/5 and 3/5 of the space above the children below topY. With
            // a space of 30 they are topY+6, +12 and +18. y1 is the vertical middle of the first
            // child.
            int y1 = firstChild.Top + (firstChild.Height / 2);
            int y2 = topY + Ceiling(spaceAboveChildren * 2 / 5.0D);
            int y3 = topY + Ceiling(spaceAboveChildren * 3 / 5.0D); // also point of last line to children joins diamond

            int joinPoint1X = firstChild.Left + Ceiling(firstChild.Width / 2.0D) - 1;
            // Midpoint of the span from the second child's left edge to the last child's right
            // edge, where the routed line meets the bar above the timers.
            int joinPoint2X = children[1].Left + Ceiling((finalChild.Bounds.Right - children[1].Left) / 2.0D) - 1; // the x used for deciding where the children lines join
            int childrenWidthCenter = children[1].Left + Ceiling(children[1].Width / 2.0D) - 1;
            int finalChildCenter = finalChild.Left + Ceiling(finalChild.Width / 2.0D) - 1;

            // Solid entry path: down from the header centre to y0, across to the first child's
            // centre, then down to just above it.
            DrawingUtil.DrawLineScaled(g, scale, origin, ConnectingLinePenSolid, midX, topY, midX, y0);

            DrawingUtil.DrawLineScaled(g, scale, origin, ConnectingLinePenSolid, joinPoint1X, y0, midX, y0);
            DrawingUtil.DrawLineScaled(g, scale, origin, ConnectingLinePenSolid, joinPoint1X, y0, joinPoint1X, firstChild.Top - 1);

            if (drawConnectingArrowHeads)
            {
                int arrowSize = (int)(6 * ZoomLevel);
                DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, new Point(joinPoint1X, firstChild.Top), ArrowDirection.Down, arrowSize, arrowSize);
            }

            // Routed line from the first child's outer side at mid-height to the routing x, down
            // to y2, across to joinPoint2X, and down onto the timers' bar at y3.
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, firstChild.Left + (RightToLeft ? 0 : firstChild.Width), y1, horizLineXToChildrenJoins, y1);
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, horizLineXToChildrenJoins, y1, horizLineXToChildrenJoins, y2);
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, horizLineXToChildrenJoins, y2, joinPoint2X, y2);
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, joinPoint2X, y2, joinPoint2X, y3);

            // diamond at line joins
            if (drawJoiningDiamonds && children.Count > 2)
            {
                int size = (int)(8 * ZoomLevel);
                DrawingUtil.DrawDiamond(g, ConnectingLineBrush, joinPoint2X, y3, size, size);
            }

            // The bar at y3 spans from the second child's centre to the last child's centre.
            DrawingUtil.DrawLineScaled(g, scale, origin, pen, childrenWidthCenter, y3, finalChildCenter, y3);

            // lines to children
            for (int i = 1; i < children.Count; i++)
            {
                int childCenter = children[i].Left + Ceiling(children[i].Width / 2.0D) - 1;
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, childCenter, y3, childCenter, children[i].Top);

                if (drawConnectingArrowHeads)
                {
                    int arrowSize = (int)(6 * ZoomLevel);
                    DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, new Point(childCenter, children[i].Top), ArrowDirection.Down, arrowSize, arrowSize);
                }
            }

            // lines from children to join

            DrawingUtil.DrawLineScaled(g, scale, origin, pen, joinPoint1X, joinY, finalChildCenter, joinY);
            // The bottom bar runs from the first child's centre to the last child's centre. The
            // solid stub rises from the bottom of the shape at midX to meet it.
            DrawingUtil.DrawLineScaled(g, scale, origin, ConnectingLinePenSolid, midX, bottomY, midX, joinY);

            // Every child, including the first, connects from its bottom edge down to the join
            // bar.
            foreach (IActivityUI child in children)
            {
                int childCenter = child.Left + Ceiling(child.Width / 2.0D) - 1;
                DrawingUtil.DrawLineScaled(g, scale, origin, pen, childCenter, joinY, childCenter, child.Top + child.Height);
            }
        }

        /// <summary>
        /// After the base builds the drop zones, those at index 0 are removed so no drop can land
        /// before the first child.
        /// </summary>
        protected override void UpdateDropZones(int width, int height, object additionalData)
        {
            base.UpdateDropZones(width, height, additionalData);

            var dropzones = DropZones;

            for (int i = 0; i < dropzones.Count; i++)
            {
                if (dropzones[i].Index == 0)
                {
                    RemoveDropZone(dropzones[i]);
                }
            }
        }
    }
}
