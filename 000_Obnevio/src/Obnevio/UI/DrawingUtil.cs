using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>Drawing helpers of the canvas: lines at a zoom scale, arrow heads, diamonds, focus rectangles, colours.</summary>
    public static class DrawingUtil
    {
        public static int ScaleValue(decimal scale, int value)
        {
            return (int)Math.Round(value * scale);
        }

        private static Point Scale(decimal scale, Point origin, int x, int y)
        {
            return new Point(origin.X + ScaleValue(scale, x), origin.Y + ScaleValue(scale, y));
        }

        /// <summary>Draws the line between two points given at scale 1, scaled and moved to the origin.</summary>
        public static void DrawLineScaled(Graphics g, decimal scale, Point origin, Pen pen, int x1, int y1, int x2, int y2)
        {
            g.DrawLine(pen, Scale(scale, origin, x1, y1), Scale(scale, origin, x2, y2));
        }

        public static void DrawLinesScaled(Graphics g, decimal scale, Point origin, Pen pen, Point[] points)
        {
            if (points == null || points.Length < 2)
                return;
            Point[] scaled = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                scaled[i] = Scale(scale, origin, points[i].X, points[i].Y);
            g.DrawLines(pen, scaled);
        }

        /// <summary>Fills an arrow head whose tip is at the point, pointing in the direction, pushed back by offset.</summary>
        public static void DrawArrowHead(Graphics g, Brush brush, Point tip, ArrowDirection direction, int width, int length, int offset = 0, Pen outline = null)
        {
            Point[] head;
            switch (direction)
            {
                case ArrowDirection.Up:
                    tip.Y += offset;
                    head = new[] { tip, new Point(tip.X - width / 2, tip.Y + length), new Point(tip.X + width / 2, tip.Y + length) };
                    break;
                case ArrowDirection.Left:
                    tip.X += offset;
                    head = new[] { tip, new Point(tip.X + length, tip.Y - width / 2), new Point(tip.X + length, tip.Y + width / 2) };
                    break;
                case ArrowDirection.Right:
                    tip.X -= offset;
                    head = new[] { tip, new Point(tip.X - length, tip.Y - width / 2), new Point(tip.X - length, tip.Y + width / 2) };
                    break;
                default:
                    tip.Y -= offset;
                    head = new[] { tip, new Point(tip.X - width / 2, tip.Y - length), new Point(tip.X + width / 2, tip.Y - length) };
                    break;
            }
            g.FillPolygon(brush, head);
            if (outline != null)
                g.DrawPolygon(outline, head);
        }

        /// <summary>Fills a diamond centred on the point.</summary>
        public static void DrawDiamond(Graphics g, Brush brush, int centerX, int centerY, int width, int height)
        {
            g.FillPolygon(brush, new[]
            {
                new Point(centerX, centerY - height / 2),
                new Point(centerX + width / 2, centerY),
                new Point(centerX, centerY + height / 2),
                new Point(centerX - width / 2, centerY),
            });
        }

        /// <summary>Draws a dotted focus rectangle in the colour (inside the rectangle unless outside is set).</summary>
        public static void DrawFocusRectangle(Graphics g, Rectangle rectangle, Color color, bool outside)
        {
            if (outside)
                rectangle.Inflate(1, 1);
            using (Pen pen = new Pen(color) { DashStyle = DashStyle.Dot })
                g.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
        }

        /// <summary>The colour that is percent of the way from the first colour to the second.</summary>
        public static Color BlendColors(Color from, Color to, int percent)
        {
            Func<int, int, int> mix = (a, b) => a + (b - a) * percent / 100;
            return Color.FromArgb(mix(from.A, to.A), mix(from.R, to.R), mix(from.G, to.G), mix(from.B, to.B));
        }

        /// <summary>The pen if it has the colour and width, else a new one (the caller disposes the old).</summary>
        public static Pen CheckPen(Pen pen, Color color, float width)
        {
            if (pen != null && pen.Color.ToArgb() == color.ToArgb() && pen.Width == width)
                return pen;
            Pen made = new Pen(color, width);
            if (pen != null)
            {
                made.DashStyle = pen.DashStyle;
                if (pen.DashStyle == DashStyle.Custom)
                    made.DashPattern = pen.DashPattern;
            }
            return made;
        }

        /// <summary>The brush if it is a solid brush of the colour, else a new one (the caller disposes the old).</summary>
        public static SolidBrush CheckBrush(SolidBrush brush, Color color)
        {
            return brush != null && brush.Color.ToArgb() == color.ToArgb() ? brush : new SolidBrush(color);
        }
    }
}
