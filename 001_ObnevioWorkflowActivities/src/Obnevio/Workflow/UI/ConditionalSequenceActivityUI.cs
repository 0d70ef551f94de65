/*
 * Designer view for a conditional sequence, drawn with dashed connecting lines. It sets the
 * spacing above and below the children, then adds a loop path running from bottom center out to a
 * side line, up, and back to top center. At full scale, outside compact layout and at enough zoom,
 * it adds an arrowhead at the bottom start and a diamond at the top.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Drawing;
using System.Windows.Forms;
using DrawingUtil = Obnevio.UI.DrawingUtil;

namespace Obnevio.Workflow.UI
{
    [PrintableActivityUIAttribute(typeof(PrintableConditionalSequenceActivityUI))]
	internal class ConditionalSequenceActivityUI : CompositeActivityUI
	{
		public ConditionalSequenceActivityUI(ICompositeActivityProxyEx activity) : base(activity)
        {
            // Dashed lines set the conditional sequence apart from a plain sequence; the printable
            // view does the same.
            this.DrawConnectingLinesDashed = true;
		}

        protected override void UpdateConstants()
        {
            base.UpdateConstants();
            // Compact layout uses a fixed 6 pixels; otherwise spacing scales with zoom. Example:
            // at ZoomLevel 1.5, 24 and 16 become 36 and 24.
            base.LayoutConstants["SpaceAboveChildren"] = UseCompactLayout ? 6 : (int)(24 * ZoomLevel);
            base.LayoutConstants["SpaceBelowChildren"] = UseCompactLayout ? 6 : (int)(16 * ZoomLevel);
        }

        protected override void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            base.DrawConnectingLines(g, scale, origin);
            if (((Orientation == Orientation.Vertical) && IsExpanded) && !IsAncestorCollapsed)
            {
                // In compact layout an empty sequence keeps only the base lines.
                if ((UseCompactLayout && (Children.Count == 0)))
                {
                    return;
                }
                // Arrow and diamond need unscaled drawing (scale exactly 1) and normal layout; the
                // arrow also needs zoom of at least 1, the diamond at least 0.5.
                bool drawSolid = scale == 1.0M;
                bool activityEnabled = Activity.Enabled && !IsAncestorDisabled;
                bool drawArrow = (!UseCompactLayout && (drawSolid) && (ZoomLevel >= 1.0M));
                bool drawDiamond = (!UseCompactLayout && (drawSolid) && (ZoomLevel >= 0.5M));
                int topLineTop = Top + ComponentBounds["Contents"].Top + LayoutConstants["HeaderToLinesGap"];
                int bottomLineBottom = Top + ComponentBounds["Contents"].Bottom;
                // With children in normal layout the gap shrinks by 8, and the top line sits a
                // third of it below topLineTop. Example: at zoom 1, 24 - 8 = 16, and ceil(16 / 3)
                // = 6.
                int iY = LayoutConstants["SpaceAboveChildren"] - ((Children.Count > 0 && !UseCompactLayout) ? 8 : 0);
                int singleLineY = topLineTop + (int)Math.Ceiling(iY / 3.0);
                // The bottom line sits half the lower space, plus one, above the content bottom.
                // Example: 16 gives 8 + 1 = 9 pixels up.
                int bottomLinesY = bottomLineBottom - (int)Math.Ceiling((double)(LayoutConstants["SpaceBelowChildren"] / 2.0)) - 1;
                int centerx = (Left + (int)Math.Ceiling((double)(Width / 2.0))) - 1;
                // The side line runs half the right padding in from the left edge, or from the
                // right edge in right-to-left layout.
                int masterLineX = !RightToLeft ? Left + (Padding.Right/2): Left + Width - (Padding.Right / 2);

                Point[] linePath = new Point[4];
                linePath[0] = new Point(centerx, bottomLinesY);
                linePath[1] = new Point(masterLineX, bottomLinesY);
                linePath[2] = new Point(masterLineX, singleLineY);
                linePath[3] = new Point(centerx, singleLineY);

                Pen linePen = GetConnectingLinePen(true, scale, ZoomLevel);
                DrawingUtil.DrawLinesScaled(g, scale, origin, linePen, linePath);
                if (drawArrow)
                {
                    int arrowSize = (int)(6 * ZoomLevel);
                    // The arrowhead sits at the bottom start point and faces right, or left in
                    // right-to-left layout.
                    DrawingUtil.DrawArrowHead(g, ConnectingLineBrush, linePath[0], (!RightToLeft ? ArrowDirection.Right : ArrowDirection.Left), arrowSize, arrowSize, 0, null);
                }
                if (drawDiamond)
                {
                    int diamondSize = (int)(10 * ZoomLevel);
                    // The diamond marks the top center where the loop rejoins.
                    DrawingUtil.DrawDiamond(g, ConnectingLineBrush, centerx, singleLineY, diamondSize, diamondSize);
                }
            }
        }
	}
}
