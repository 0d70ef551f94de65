using System.Drawing;
using Obnevio.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Exceptions
{
    /// <summary>
    /// A drop zone for the catch branches of a try catch exceptions block.
    /// </summary>
    public class ExceptionCatchDropZone : Obnevio.Workflow.UI.DropZones.AnchorDropZone
    {
        #region Constructors

        public ExceptionCatchDropZone(Obnevio.Workflow.ComponentModel.ICompositeActivityUI target, int index) : base(target, index)
        {
        }

        #endregion

        #region Base class overrides

        public override System.Drawing.Rectangle InvalidateBounds
        {
            get
            {
                return Target.Bounds;
            }
        }

        public override void DrawActive(System.Drawing.Graphics g, bool currentlySnappedTo)
        {
            base.DrawActive(g, currentlySnappedTo);

            Rectangle bounds = this.Bounds;
            var segmentX = bounds.X + Ceiling(bounds.Width / 2.0) - 1;
            var itemHeight = 2; // the height of the lines in the drop zone

            //check if the drop zone is snapped
            if (!currentlySnappedTo)
            {
                //unsnapped drop zone has one dark line in the middle
                itemHeight = UseCompactLayout ? 1 : 2;

                Rectangle targetComponentBounds = this.Target.ComponentBounds["Image"];

                //draw the upper half of the drop zone
                g.FillRectangle(CanvasTheme.ActivityDropZoneLineBrush,
                    segmentX,
                    bounds.Top,
                    itemHeight,
                    (bounds.Height - targetComponentBounds.Height) / 2);
                //draw the lower half of the drop zone
                g.FillRectangle(CanvasTheme.ActivityDropZoneLineBrush,
                    segmentX,
                    bounds.Top + (bounds.Height - targetComponentBounds.Height) / 2 + targetComponentBounds.Height,
                    itemHeight,
                    Ceiling((bounds.Height - targetComponentBounds.Height) / 2.0));
            }
            else
            {
                //snapped drop zone has two grey lines

                var children = Target.Children;
                var lastChild = children[children.Count - 1];

                var spaceAboveChildren = Target.LayoutConstants["SpaceAboveChildren"];
                var spaceBelowChildren = Target.LayoutConstants["SpaceBelowChildren"];

                var contentBounds = Target.ComponentBounds["Contents"];
                var belowLineY = Target.Top + contentBounds.Bottom - Ceiling(spaceBelowChildren / 2.0);

                var aboveLineX = children[1].Left + Ceiling((lastChild.Bounds.Right - children[1].Left) / 2.0) - 1;
                var aboveLineY = Target.Top + contentBounds.Top + Target.LayoutConstants["HeaderToLinesGap"];
                
                var catchY = aboveLineY + Ceiling(spaceAboveChildren * 3 / 5.0);
                
                bool errorState = Target.Activity.Enabled && !Target.IsAncestorDisabled;

                var defaultPen = CompositeActivityUI.GetConnectingLinePen(true, 1.0M, Target.ZoomLevel);
                var pen = errorState ? ExceptionCompositeUI.GetErrorPen(1.0M, Target.ZoomLevel) : defaultPen;

                //draw top lines
                g.DrawLine(pen, segmentX, catchY, aboveLineX, catchY);
                g.DrawLine(pen, segmentX, catchY, segmentX, bounds.Y + (bounds.Height / 2) - 8 - (itemHeight - 1)); // 8 pts = PLUS_MINUSTOGGLE_RADIUS

                //draw bottom lines
                g.DrawLine(defaultPen, segmentX, belowLineY, aboveLineX, belowLineY);
                g.DrawLine(defaultPen, segmentX, belowLineY, segmentX, bounds.Bottom - (bounds.Height / 2) + 8 - (itemHeight - 1)); // 8 pts = PLUS_MINUSTOGGLE_RADIUS
            }
        }

        #endregion
    }
}
