using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI; 

namespace Obnevio.Workflow.Activities.Sequence.UI
{
    /// <summary>
    /// Common interface for painting activity instances.
    /// </summary>
    public class SynchronizingActivityUI : CompositeActivityUI
    {
        /// <summary>
        /// Creates a new instance of the activity UI object.
        /// </summary>
        /// <param name="activity">Activity proxy to host UI object.</param>
        public SynchronizingActivityUI( ICompositeActivityProxyEx activity) : base( activity)
        { }

        /// <summary>
        /// Draws top-most line for sequence activity.
        /// </summary>
        /// <param name="g">The graphics object to paint with.</param>
        /// <param name="scale">The scale at which to draw.</param>
        /// <param name="origin">The origin at which to draw the contents.</param>
        /// <param name="drawArrowHeads">Flag to turn arrow heads off while rendering.</param>
        /// <exception cref="ArgumentNullException"><paramref name="g"/> is <see langword="null"/>.</exception>
        /// <exception cref="ExternalException">
        /// A generic error occurred in GDI+.
        ///</exception>
        protected override void DrawTopmostLine(Graphics g, decimal scale, Point origin, bool drawArrowHeads)
        {
            // Get the pen to draw with.
            Pen pen = GetConnectingLinePen( this.DrawConnectingLinesDashed, scale, ZoomLevel);

            // Get the bounds of the contents
            Rectangle bounds = ComponentBounds[ "Contents"];

            // Get constants (adjusted for scale)
            int space = LayoutConstants[ "SpaceAboveChildren"];
            // Read but not used in the drawing below.
            int spaceBelow = LayoutConstants[ "SpaceBelowChildren"];
            // Arrow length is 6 units scaled by zoom, or 0 when no arrows are drawn, so the box is
            // then centred on the whole gap.
            int arrowLength = drawArrowHeads ? (int) (6 * ZoomLevel) : 0;
            
            // Calculate where the line should be drawn (in client coordinates) 
            int arrowLengthHeightAdjusted = space - arrowLength;

            // Example: Left 100 and Width 51 give x = 100 + 26 - 1 = 125.
            int x = Left + Ceiling(Width / 2.0) - 1;
            int y1 = Top + bounds.Top + LayoutConstants[ "HeaderToLinesGap"];
            int y2 = y1 + space - 1;

            int boxHeight = (int)Math.Ceiling(4 * ZoomLevel);
            // The box is centred within the line segment above the arrow head. Example: space 20,
            // arrow 6, box 4 gives by1 = y1 + 7 - 2 = y1 + 5.
            int by1 = y1 + (int)  Math.Floor(arrowLengthHeightAdjusted / 2.0) - (int) Math.Ceiling(boxHeight / 2.0);
            int by2 = by1 + boxHeight;

            // The lock symbol is a 10 by 4 box at zoom 1. The vertical line is split at by1 and
            // by2, so it never crosses the box.
            int boxWidth = (int)Math.Ceiling(10 * ZoomLevel);
            int lx = x - (int) Math.Ceiling(boxWidth / 2.0);
            int rx = x + (int) Math.Ceiling(boxWidth / 2.0);

            // The main part
            Point[] top = new Point[] { new Point( x, y1), new Point( x, by1)};

            // Lowest part
            Point[] bottom = new Point[] { new Point( x, by2), new Point( x, y2)};

            // Box top side
            Point[] leftBox = new Point[] { new Point( lx, by1), new Point(rx, by1)};

            // Box bottom side
            Point[] rightBox = new Point[] { new Point( lx, by2), new Point(rx, by2)};

            // If we are zoomed out and the lines would render as if they are
            // zoomed in, then draw the chain lines 
            Pen linesPen = GetConnectingLinePen( false, scale, ZoomLevel);

            // Creates pts based on scale - divide by gets screen point based on scale and offset - x , y
            DrawingUtil.DrawLinesScaled( g, scale, origin, linesPen, top);
            // The arrow head points down at y1 + space, one unit past y2.
            DrawingUtil.DrawLinesScaled( g, scale, origin, linesPen, bottom);

            // Check if decide to draw the arrows at the end of the connecting lines?
            if ( drawArrowHeads)
            {
                DrawingUtil.DrawArrowHead( g, ConnectingLineBrush, new Point( x, y1 + space), ArrowDirection.Down, arrowLength, arrowLength, 0, null);
            }

            // Only the top and bottom edges of the box are drawn, with no sides, so it reads as a
            // link in a chain.
            DrawingUtil.DrawLinesScaled( g, scale, origin, linesPen, leftBox);
            DrawingUtil.DrawLinesScaled( g, scale, origin, linesPen, rightBox);
        }
    }
}
