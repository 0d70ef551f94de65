/*
 * Draws the designer view of the escalation composite as a horizontal row of children, with the
 * first child held in place. GetInsertIndex and UpdateDropZones work together so that nothing can
 * be dropped or inserted in front of the first child. DrawConnectingLines draws a trunk from the
 * header down to a fork line and branches from it into each child. Each child then connects down
 * to a join line, which runs back into the trunk. Lines for the first child use the solid pen;
 * lines for every other child use the pen returned by GetConnectingLinePen.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Escalation
{
    [PrintableActivityUI(typeof(PrintableEscalationActivityUI))]
    public class EscalationActivityUI : HorizontalCompositeActivityUI
    {
        public EscalationActivityUI(EventSequenceProxy activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Clamps the base result so that position 0, in front of the first child, is never
        /// returned. For example, a base result of 0 becomes 1, while 3 stays 3.
        /// </summary>
        public override int GetInsertIndex(Point point)
        {
            int insertIndex = base.GetInsertIndex(point);
            return Math.Max(insertIndex, 1);
        }

        protected override void UpdateDropZones(int width, int height, object additionalData)
        {
            base.UpdateDropZones(width, height, additionalData);

            // Remove the drop zone that corresponds to insert index 0
            ReadOnlyCollection<IDropZone> dropZones = DropZones;
            // Drops every zone whose Index is 0, so the drop targets agree with the clamp in
            // GetInsertIndex.
            for (int i = 0; i < dropZones.Count; i++)
            {
                if (dropZones[i].Index == 0)
                {
                    RemoveDropZone(dropZones[i]);
                }
            }
        }

        protected override void DrawConnectingLines(
            Graphics g, decimal scale, Point origin)
        {

            bool normalScale = scale == 1.0m;
            bool activityEnabled = Activity.Enabled
                && !IsAncestorDisabled;
            // Arrowheads are drawn only outside compact layout, at a scale of exactly 1 and at a
            // zoom level of at least 1.
            bool drawArrows = !UseCompactLayout
                && normalScale && (ZoomLevel >= 1.0m);

            ReadOnlyCollection<IActivityUI> uiChildren = Children;
            Pen englishConnectingLinePen = CompositeActivityUI.GetConnectingLinePen(
                true, scale, ZoomLevel);

            Rectangle contentsBounds = ComponentBounds["Contents"];
            // Horizontal center of this activity, rounded up. For example, Left 100 and Width 41
            // give 100 + 21 - 1 = 120.
            int trunkX = Left + Ceiling(Width / 2.0) - 1;
            int forkLinesY = Top + contentsBounds.Top
                + LayoutConstants["HeaderToLinesGap"];
            int joinLinesY = Top + contentsBounds.Bottom;
            int spaceAboveChildren = LayoutConstants["SpaceAboveChildren"];
            int spaceBelowChildren = LayoutConstants["SpaceBelowChildren"];
            // Reads children 0 and 1 directly, so there must be at least two children;
            // EventSequenceProxy sets MinimumChildCount to 2.
            int leftChildUICenterX =
                uiChildren[0].Left + Ceiling(uiChildren[0].Width / 2.0) - 1;
            int assignedToChildUICenterX =
                uiChildren[1].Left + Ceiling(uiChildren[1].Width / 2.0) - 1;
            IActivityUI rightChildUI = uiChildren[uiChildren.Count - 1];
            int rightChildUICenterX = rightChildUI.Left
                + (int)Math.Ceiling(rightChildUI.Width / 2.0) - 1;
            // Fork line sits half of SpaceAboveChildren (rounded up) below forkLinesY. For
            // example, a gap of 15 gives an offset of 8.
            int startChildrenY = forkLinesY + Ceiling(spaceAboveChildren / 2.0);

            DrawingUtil.DrawLineScaled(g, scale, origin,
                CompositeActivityUI.ConnectingLinePenSolid,
                trunkX, forkLinesY, trunkX, startChildrenY);
            // The span from the first child to the trunk is solid, while the span from the trunk
            // to the last child uses the other pen; the same split is repeated on the join line
            // below.
            DrawingUtil.DrawLineScaled(g, scale, origin,
                CompositeActivityUI.ConnectingLinePenSolid,
                leftChildUICenterX, startChildrenY, trunkX, startChildrenY);
            DrawingUtil.DrawLineScaled(g, scale, origin,
                englishConnectingLinePen,
                trunkX, startChildrenY, rightChildUICenterX, startChildrenY);

            int endChildrenY = joinLinesY - Ceiling(spaceBelowChildren / 2.0);
            DrawingUtil.DrawLineScaled(g, scale, origin,
                CompositeActivityUI.ConnectingLinePenSolid,
                leftChildUICenterX, endChildrenY, trunkX, endChildrenY);
            DrawingUtil.DrawLineScaled(g, scale, origin,
                englishConnectingLinePen,
                trunkX, endChildrenY, rightChildUICenterX, endChildrenY);
            // Runs when child 1 lies on the leading side of the trunk (left in left-to-right,
            // right in right-to-left). That stretch is already drawn solid for the first child, so
            // a second line with the other pen is drawn one pixel inside the fork and join lines.
            if ((!RightToLeft && assignedToChildUICenterX < trunkX) ||
                (RightToLeft && assignedToChildUICenterX > trunkX))
            {
                DrawingUtil.DrawLineScaled(g, scale, origin,
                    englishConnectingLinePen,
                    assignedToChildUICenterX, startChildrenY + 1,
                    trunkX, startChildrenY + 1);
                DrawingUtil.DrawLineScaled(g, scale, origin,
                    englishConnectingLinePen,
                    assignedToChildUICenterX, endChildrenY - 1,
                    trunkX, endChildrenY - 1);
            }
            // Links the join line back up into the trunk.
            DrawingUtil.DrawLineScaled(g, scale, origin,
                CompositeActivityUI.ConnectingLinePenSolid,
                trunkX, joinLinesY, trunkX, endChildrenY);

            foreach (IActivityUI childUI in uiChildren)
            {
                int childUICenterX = childUI.Left
                    + Ceiling(childUI.Width / 2.0) - 1;
                // Only the first child gets the solid pen; every other child gets the pen from
                // GetConnectingLinePen.
                Pen connectingLinePen =
                    childUI == uiChildren[0]
                    ? CompositeActivityUI.ConnectingLinePenSolid
                    : englishConnectingLinePen;

                // topOfChildUI
                DrawingUtil.DrawLineScaled(g, scale, origin,
                    connectingLinePen,
                    childUICenterX, startChildrenY,
                    childUICenterX, childUI.Top - 1);

                // bottomOfChildUI
                DrawingUtil.DrawLineScaled(g, scale, origin,
                    connectingLinePen,
                    childUICenterX, endChildrenY,
                    childUICenterX, childUI.Top + childUI.Height);

                // arrowhead
                if (drawArrows)
                {
                    // Arrow size scales with zoom. For example, ZoomLevel 1.5 gives (int)9.0 = 9;
                    // since drawArrows requires a zoom of at least 1, the size is never below 6.
                    int arrowLength = (int)(6.0m * ZoomLevel);
                    DrawingUtil.DrawArrowHead(g,
                        CompositeActivityUI.ConnectingLineBrush,
                        new Point(childUICenterX, childUI.Top),
                        ArrowDirection.Down, arrowLength, arrowLength, 0,
                        null);
                }
            }
        }
    }
}
