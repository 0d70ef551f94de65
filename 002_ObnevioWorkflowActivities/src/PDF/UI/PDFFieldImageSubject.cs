using System.Collections.Generic;
using System.Drawing;
using Obnevio.Workflow.Activities.UI;

namespace Obnevio.Workflow.Activities.PDF.UI
{
    /// <summary>
    /// Represents the gui representation of <see cref="PDFFieldProxy"/> 
    /// </summary>
    internal class PDFFieldImageSubject : ImageSubject
    {
        /// <summary>
        /// Pens and brushes are static and shared by every subject, so Dispose must never release
        /// them.
        /// </summary>
        private static readonly Pen fieldSelectingPen = new Pen(Color.DarkGreen, 2);
        private static readonly Pen fieldFocusedPen = new Pen(Color.DarkOliveGreen, 3);
        /// <summary>
        /// Alpha 156 of 255 keeps the page content visible through the field fill.
        /// </summary>
        private static readonly Brush fieldDisableBrush = new SolidBrush(Color.FromArgb(156, Color.SkyBlue));
        private static readonly Brush fieldEnableBrush = new SolidBrush(Color.FromArgb(156, Color.DeepSkyBlue));
        
        /// <summary>
        /// Rectangles at zoom 1; they are never changed, so every zoom scales from these and
        /// rounding never accumulates.
        /// </summary>
        private readonly List<RectangleF> orgRectF;
        private List<RectangleF> drawRectF;
        /// <summary>
        /// One top-left point per rectangle, kept at the same index as drawRectF; drawing reads
        /// both lists by that shared index.
        /// </summary>
        private PointF[] adjustedPoints;
        private PDFFieldStatus status;
        private string fieldName;
        private int position;

        internal PDFFieldStatus Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        /// <summary>
        /// Constuctor for subject.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="orgRectF">The rectangles this field contain</param>
        /// <param name="status">The status of the field.</param>
        /// <param name="position">The index number of the field.</param>
        internal PDFFieldImageSubject(string fieldName, List<RectangleF> orgRectF, PDFFieldStatus status, int position)
        {
            this.fieldName = fieldName;
            this.orgRectF = orgRectF;
            // A copy, so rescaling the drawn rectangles never writes into the caller's list.
            this.drawRectF = new List<RectangleF>(orgRectF);
            // Points stay at (0,0) until AdjustTopLeftLocation runs, so drawing before then places
            // every rectangle at the origin.
            this.adjustedPoints = new PointF[drawRectF.Count];
            this.status = status;
            this.position = position;
        }

        /// <summary>
        /// Update the size of this subject
        /// </summary>
        /// <param name="zoomFactor"></param>
        internal override void UpdateBound(double zoomFactor)
        {
            // Each rectangle is rescaled from its zoom-1 original; with zoom 1.5, (10, 20, 100,
            // 30) becomes (15, 30, 150, 45).
            for (int i = 0; i < orgRectF.Count; i++)
            {
                float x = (float)(orgRectF[i].X * zoomFactor);
                float y = (float)(orgRectF[i].Y * zoomFactor);
                float width = (float)(orgRectF[i].Width * zoomFactor);
                float height = (float)(orgRectF[i].Height * zoomFactor);
                this.drawRectF[i] = new RectangleF(x, y, width, height);
            }
        }

        /// <summary>
        /// Update the top-left points of the rectangles, shifted by the displacement.
        /// </summary>
        /// <param name="displacementX">The delta difference of x-coordinate, compared with previous location</param>
        /// <param name="displacementY">The delta difference of y-coordinate, compared with previous location</param>
        protected override void AdjustTopLeftLocation(int displacementX, int displacementY)
        {
            // Only the drawn positions move by the displacement; drawRectF keeps the unshifted
            // scaled bounds that IsHit tests against.
            for (int i = 0; i < drawRectF.Count; i++)
            {
                // Subtracting turns a scrolled offset into a control position: a rectangle at x
                // 150 with displacement 40 is drawn at x 110.
                float x = drawRectF[i].X - displacementX;
                float y = drawRectF[i].Y - displacementY;
                this.adjustedPoints[i] = new PointF(x, y);
            }
        }

        /// <summary>
        /// Draw all rectangles which hosting this field.
        /// </summary>
        /// <param name="g"> The Graphics object of the pdf image control.</param>
        /// <param name="focused">Whether the field has the focus.</param>
        protected override void DrawSubject(Graphics g, bool focused)
        {
            // The fill is drawn first so the selection outline lies on top of it.
            DrawBackGround(g);
            if (Selected)
            {
                // The outline uses the shifted top-left point but the scaled width and height of
                // the same index.
                for (int i = 0; i < drawRectF.Count; i++)
                {
                    RectangleF rect = drawRectF[i];
                    PointF point = this.adjustedPoints[i];
                    g.DrawRectangle(focused ? fieldFocusedPen : fieldSelectingPen,
                        point.X, point.Y,
                        rect.Width, rect.Height);
                }
            }
        }

        /// <summary>
        /// Determines whether the input point is within one of the field's rectangles.
        /// </summary>
        /// <param name="x"> x coordinate</param>
        /// <param name="y"> y coordinate</param>
        /// <returns> True if the point is within this field.</returns>
        protected override bool IsHit(int x, int y)
        {
            // A field can span several rectangles; a hit in any one of them counts.
            foreach (RectangleF rect in this.drawRectF)
            {
                if (rect.Contains(x, y))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the field's name.
        /// </summary>
        /// <returns>The field's name</returns>
        protected override string GetUniqueName()
        {
            return this.fieldName;
        }
        protected internal override int Position
        {
            get { return position; }
        }

        #region IDisposable Members

        /// <summary>
        /// Nothing to release: the drawing objects are static and shared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

        }

        #endregion

        protected virtual void DrawBackGround(Graphics g)
        {
            // Any status other than Disable gets the enabled brush.
            Brush backGround = status == PDFFieldStatus.Disable? PDFFieldImageSubject.fieldDisableBrush :
                PDFFieldImageSubject.fieldEnableBrush;
            for (int i = 0; i < drawRectF.Count; i++)
            {
                RectangleF rect = drawRectF[i];
                PointF point = this.adjustedPoints[i];
                g.FillRectangle(backGround,
                    point.X, point.Y,
                    rect.Width, rect.Height);
            }
        }
    }
}
