/*
 * Drop zone between branches of a composite target. While dragging it draws either a split line
 * around the target's image or, when snapped to, connectors tying the zone into the target's top
 * and bottom lines. Because those connectors reach outside the zone, invalidation covers the whole
 * target.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.DropZones;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Obnevio.Workflow.UI.DropZones
{
	public class ConditionalParalleBranchDropZone : AnchorDropZone
	{
        public ConditionalParalleBranchDropZone(ICompositeActivityUI target, int index) : base(target,index)
		{

		}

        public override System.Drawing.Rectangle InvalidateBounds
        {
            get
            {
                return Target.Bounds;
            }
        }

        public override void DrawActive(Graphics g, bool currentlySnappedTo)
        {
            base.DrawActive(g, currentlySnappedTo);

            Rectangle myBounds = Bounds;

            // Try to center the line beneath activity being dragged/dived.
            // Depends on the line being 1 or 2 pixels wide (see lineWidth variable below).
            int centerx = myBounds.X + (int)Math.Ceiling(myBounds.Width / 2.0) - 1;
            if (!currentlySnappedTo)
            {
                // Unsnapped: a 1- or 2-pixel line above and below the target's image, leaving a
                // gap its height. Example: zone height 100 and image 40 give 30 above, a 40 gap,
                // then 30 below; an odd remainder rounds up in the lower segment.
                int lineWidth = (UseCompactLayout ? 1 : 2);
                Rectangle middleImageBounds = Target.ComponentBounds["Image"];
                g.FillRectangle(CanvasTheme.ActivityDropZoneLineBrush, centerx, myBounds.Top, lineWidth, (myBounds.Height - middleImageBounds.Height) / 2);
                g.FillRectangle(CanvasTheme.ActivityDropZoneLineBrush, centerx, myBounds.Top + (myBounds.Height - middleImageBounds.Height) / 2 + middleImageBounds.Height, lineWidth, (int)Math.Ceiling((myBounds.Height - middleImageBounds.Height) / 2.0));
                return;
            }
            int spaceAboveChildren = Target.LayoutConstants["SpaceAboveChildren"];
            int spaceBelowChildren = Target.LayoutConstants["SpaceBelowChildren"];
            Rectangle contentRect = Target.ComponentBounds["Contents"];
            int topLineTop = Target.Top + contentRect.Top + Target.LayoutConstants["HeaderToLinesGap"];
            // Snapped: the top connector sits 6 pixels under the header gap line, and the bottom
            // one sits half the lower space above the content bottom.
            int topLargeLineBottom = topLineTop + 6;
            int bottomLineTop = Target.Top + contentRect.Bottom - (int)Math.Ceiling((double)(spaceBelowChildren / 2.0));
            int centerAboveChildrenX = (Target.Left + (int)Math.Ceiling((double)(Target.Width / 2.0))) - 1;
            Pen linePen = CompositeActivityUI.GetConnectingLinePen(true, 1.0M, Target.ZoomLevel);
            // Each pair draws a horizontal run from the zone's center to the target's center. A
            // vertical run then heads toward the zone's middle and stops about 8 pixels short of
            // it.
            g.DrawLine(linePen, centerx, topLargeLineBottom, centerAboveChildrenX, topLargeLineBottom);
            g.DrawLine(linePen, centerx, topLargeLineBottom, centerx, ((myBounds.Y + (myBounds.Height / 2)) - 8) - 1);
            g.DrawLine(linePen, centerx, bottomLineTop, centerAboveChildrenX, bottomLineTop);
            g.DrawLine(linePen, centerx, bottomLineTop, centerx, ((myBounds.Bottom - (myBounds.Height / 2)) + 8) - 1);
        }
	}
}
