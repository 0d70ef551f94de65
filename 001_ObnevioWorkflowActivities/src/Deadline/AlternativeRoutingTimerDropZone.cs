using Obnevio.Workflow.ComponentModel;
using System.Drawing;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.DropZones;

namespace Obnevio.Workflow.Activities.Deadline
{
    public class AlternativeRoutingTimerDropZone : Obnevio.Workflow.UI.DropZones.AnchorDropZone
    {
        public AlternativeRoutingTimerDropZone(ICompositeActivityUI target, int index)
            : base(target, index)
        {
        }

        /// <summary>
        /// Gets the bounds of the IRegion to invalidate.
        /// </summary>
        public override Rectangle InvalidateBounds
        {
            get { return Target.Bounds; }
        }

        /// <summary>
        /// Draws the drop zone marker. When snapped, it draws connector lines spanning the
        /// branches; otherwise it draws a short line above and below the icon.
        /// </summary>
        public override void DrawActive(Graphics g, bool currentlySnappedTo)
        {
            base.DrawActive(g, currentlySnappedTo);

            Rectangle bounds = this.Bounds;
            // Horizontal centre of the zone, rounded up and then shifted one pixel left. For
            // example, a width of 15 gives X + 8 - 1 = X + 7.
            int x = bounds.X + Ceiling((double)bounds.Width / 2) - 1;
            
            if (currentlySnappedTo)
            {
                // Find last branch
                System.Collections.ObjectModel.ReadOnlyCollection<IActivityUI> branches = Target.Children;
                // Assumes Target has at least two children, since branches[1] is read below. With
                // fewer children the indexing throws.
                IActivityUI lastBranch = branches[branches.Count - 1];

                // Calculate positions of lines
                int spaceAboveChildren = Target.LayoutConstants["SpaceAboveChildren"];
                int spaceBelowChildren = Target.LayoutConstants["SpaceBelowChildren"];
                Rectangle activityContentBounds = Target.ComponentBounds["Contents"];

                // Calculate position of bottom line, which is the same as the bottom of the Branch Name
                int lastBranchNameY = Target.Top + activityContentBounds.Bottom - Ceiling((double)spaceBelowChildren / 2);

                // Calculate the relative X position of the last branch
                int lastBranchX = branches[1].Left + Ceiling((double)(lastBranch.Bounds.Right - branches[1].Left) / 2) - 1;

                // Calculate position of first line, which is placed so that it aligns with the Branch Name text
                int firstBranchNameY = Target.Top + activityContentBounds.Top
                    + Target.LayoutConstants["HeaderToLinesGap"];

                // The top line sits three fifths of the way into the space above the children. For
                // example, 20 gives firstBranchNameY + 12.
                int firstLineY = firstBranchNameY + Ceiling((double)spaceAboveChildren * 3 / 5);

                // Get connecting lines pen
                Pen connectingLinesPen = CompositeActivityUI.GetConnectingLinePen(true, (decimal)1.0, Target.ZoomLevel);

                /* Lines drawn:
                 * 1.  Horizontal line at top of drag zone that covers from the top of the first branch to the attaching spot of the drag zone
                 * 1a. Vertical line connecting the first line to the icon
                 * 2   Horizontal line at bottom of drag zone that covers from the attaching spot of the drag zone to the top of the last branch.
                 * 2a  Vertical line connecting the second line to the icon */

                // Draw line 1
                g.DrawLine(connectingLinesPen, x, firstLineY, lastBranchX, firstLineY);

                // Draw line 1a
                g.DrawLine(connectingLinesPen, x, firstLineY, x, (bounds.Y) + (bounds.Height / 2) - 8 - 1);


                // Draw line 2
                g.DrawLine(connectingLinesPen, x, lastBranchNameY, lastBranchX, lastBranchNameY);

                // Draw line 2a
                g.DrawLine(connectingLinesPen, x, lastBranchNameY, x, (bounds.Bottom) - (bounds.Height / 2) + 8 - 1);


            }
            else
            {
                // Draw the drop zone line above and below the image
                int lineWidth = UseCompactLayout ? 1 : 2;
                // The fill lines leave a gap the height of the image. The upper part rounds down
                // and the lower part rounds up, so an odd leftover still fills the full height.
                Rectangle imageBounds = Target.ComponentBounds["Image"];
                g.FillRectangle(CanvasTheme.ActivityDropZoneLineBrush, x, bounds.Top, lineWidth, (bounds.Height - imageBounds.Height) / 2);
                g.FillRectangle(CanvasTheme.ActivityDropZoneLineBrush, x, bounds.Top + (bounds.Height - imageBounds.Height) / 2 + imageBounds.Height, lineWidth, Ceiling((double)(bounds.Height - imageBounds.Height) / 2));
            }
        }
    }
}
