/*
 * Computes the pixel position and size of a sticky note, textbox or stamp on a page image, then
 * looks for an existing annotation it collides with. Calculate first runs one of the
 * Determine*Location methods, which fill ImageWidth, ImageHeight, X, Y, the center and the
 * annotation size. DetectConflictingAnnotation then reads those properties. Depending on the merge
 * option, it either records the colliding annotation in MergeAnnotation or, for Cascade, steps X
 * and Y away from every collision. Problems that should not stop placement, such as bad custom
 * coordinates, are collected in Warnings rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Annotations.Runtime
{
    /// <summary>
    /// Results stay on the instance after Calculate returns. Calculate does not clear
    /// MergeAnnotation or Warnings, so values from an earlier call on the same instance remain.
    /// </summary>
    public class PagePlacement
    {
        /// <summary>
        /// Top-left corner of the placement in page image pixels; for a sticky note it is the
        /// note's point itself. Cascading may move it after the location methods set it.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }
        /// <summary>
        /// Center of the placement as first computed; cascading changes X and Y but leaves these
        /// two unchanged.
        /// </summary>
        public int CenterX { get; set; }
        public int CenterY { get; set; }
        /// <summary>
        /// Page image size, used as the bounds for grid positions, clamping and cascade wrapping.
        /// </summary>
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        /// <summary>
        /// Sticky notes use 1 by 1; textboxes and stamps use their measured or scaled size.
        /// </summary>
        public int AnnotationWidth { get; set; }
        public int AnnotationHeight { get; set; }
        public bool AppendText { get; set; }
        public bool Replace { get; set; }
        /// <summary>
        /// Only existing annotations whose private and protected flags match this setting are
        /// compared for conflicts.
        /// </summary>
        public AnnotationSecurityType Protection { get; set; }
        /// <summary>
        /// The existing annotation found to collide. With several matches the last one scanned
        /// wins, and it stays null when none collides or after cascading.
        /// </summary>
        public LFAnnotation MergeAnnotation { get; set; }
        /// <summary>
        /// The annotation being placed; its ID keeps a textbox or stamp from colliding with itself.
        /// </summary>
        public ILFAnnotation ThisAnnotation { get; set; }
        private List<Exception> warnings = new List<Exception>();
        /// <summary>
        /// Assigning this replaces the list that AddWarning appends to.
        /// </summary>
        public List<Exception> Warnings { get { return warnings; } set { warnings = value; } }

        public PagePlacement()
        {
            // Public means only annotations that are neither private nor protected take part in
            // conflict detection.
            Protection = AnnotationSecurityType.Public;
        }
        /// <summary>
        /// Placement must run before conflict detection, because DetectConflictingAnnotation
        /// compares against the X, Y and size that placement sets. Textbox and stamp placement
        /// throw if the annotation is null or of the wrong interface; sticky note placement does
        /// not use the annotation.
        /// </summary>
        public void Calculate(AnnotationPlacement options, LFPage page, ILFAnnotation annotation, AnnotationType annotationType)
        {
            ThisAnnotation = annotation;
            switch (annotationType)
            {
                // Any type other than Textbox or Stamp is placed as a sticky note, since default
                // shares this case.
                case AnnotationType.StickyNote:
                default:
                    DetermineStickyNoteLocation(options, page);
                    break;
                case AnnotationType.Textbox:
                    DetermineTextboxLocation(options, page, annotation);
                    break;
                case AnnotationType.Stamp:
                    DetermineStampLocation(options, page, annotation);
                    break;
            }

            // Replace and AppendText only record the colliding annotation; Cascade also moves the
            // placement. A value not listed here does nothing further.
            switch (options.MergingOptions)
            {
                case AnnotationMergingOption.None:
                    return;
                case AnnotationMergingOption.AppendText:
                case AnnotationMergingOption.Replace:
                    {
                        DetectConflictingAnnotation(annotationType, page);
                        break;
                    }
                case AnnotationMergingOption.Cascade:
                    {
                        DetectConflictingAnnotation(annotationType, page, true);
                        break;
                    }
            }
        }
        /// <summary>
        /// Only the three placeable types map directly; anything else becomes Shape, which the
        /// conflict loop has no case for.
        /// </summary>
        private LFAnnotationType GetAnnotationType(AnnotationType type)
        {
            //notes this class is for sticky notes, textbox, and stamps only
            switch (type)
            {
                case AnnotationType.StickyNote:
                    return LFAnnotationType.StickyNote;
                case AnnotationType.Stamp:
                    return LFAnnotationType.Stamp;
                case AnnotationType.Textbox:
                    return LFAnnotationType.Textbox;
                default:
                    return LFAnnotationType.Shape;
            }
        }

        /// <summary>
        /// Walks every existing annotation of the same type on the page, filters each by Protection
        /// and collects their positions. Without cascade, the last colliding one is left in
        /// MergeAnnotation.
        /// </summary>
        private void DetectConflictingAnnotation(AnnotationType type, LFPage page, bool cascade = false)
        {
            LFAnnotationType annotationType = GetAnnotationType(type);
            // Sticky notes are compared as exact points, and textboxes and stamps as rectangles,
            // so each kind gets its own set; the sets drop duplicate positions.
            HashSet<Point> stickyConflicts = new HashSet<Point>();
            HashSet<Rectangle> otherConflicts = new HashSet<Rectangle>();
            if (page.HasAnnotations())
            {
                int annCount = page.GetAnnotationCount(annotationType);
                // Annotation indices run from 1 up to and including the count.
                for (int i = 1; i <= annCount; i++)
                {
                    var annotation = page.GetAnnotation(annotationType, i);
                    if (!MatchesProtectionOptions(annotation, Protection)) { continue; } //impossible combo (default to public)
                    switch (annotation.Type)
                    {
                        case LFAnnotationType.StickyNote:
                            // A sticky note collides only when its point equals X and Y exactly.
                            // Without cascade, the match is not added to the set while
                            // non-matching notes are; with cascade, every note is added so the
                            // relocation loop avoids them all.
                            var sticky = ((ILFStickyNote)annotation).Position;
                            if (sticky.X == X && sticky.Y == Y)
                            {
                                MergeAnnotation = annotation;
                                if (!cascade) { continue; } //if not cascade, we don't care about other conflicts
                            }
                            stickyConflicts.Add(new Point(sticky.X, sticky.Y)); //else add to the conflicts
                            continue;
                        case LFAnnotationType.Stamp:
                        case LFAnnotationType.Textbox:
                            {
                                //comparing best rectangle metric - mid points and corners
                                var dimensions = (annotation.Type == LFAnnotationType.Stamp) ? ((ILFStampAnnotation)annotation).Rectangle : ((ILFTextboxAnnotation)annotation).Rectangle;
                                // Skips the annotation being placed, which may already be on the
                                // page, so it is not reported as colliding with itself.
                                if (((ILFAnnotation)annotation).ID == ThisAnnotation.ID) { continue; } //recent vs old
                                if (IsConflict(new Rectangle(X, Y, AnnotationWidth, AnnotationHeight), new Rectangle(dimensions.Left, dimensions.Top, dimensions.Width, dimensions.Height)))
                                {
                                    MergeAnnotation = annotation;
                                    if (!cascade) { continue; } //if not cascade, we don't care about other conflicts
                                }
                                // Collected whether or not it collided, so cascading avoids every
                                // rectangle of this type.
                                otherConflicts.Add(new Rectangle(dimensions.Left, dimensions.Top, dimensions.Width, dimensions.Height));
                            }
                            continue;
                    }
                }
            }
            // Cascading only runs when something collided. MergeAnnotation is cleared because the
            // annotation is moved instead of merged.
            if (cascade && MergeAnnotation != null) //reset merge annotation and reset the location to not overlap
            {
                var options = ServerApplication.GetOptions();
                MergeAnnotation = null;
                int iteration = 0;
                // Server options supply the number of passes, the diagonal step, an amount added
                // to the step after a wrap, and the divisor of the image height used as the row
                // jump. For example, an image height of 1100 and a height factor of 10 moves the
                // row down by 110 pixels on each wrap; a factor of 0 throws DivideByZeroException
                // when a wrap happens.
                int maxIterations = (int)options.GetServerOption(WorkflowServerOptionType.AnnotationCascadePasses);
                int newX = (int)options.GetServerOption(WorkflowServerOptionType.AnnotationCascadeStep);
                int resetX = (int)options.GetServerOption(WorkflowServerOptionType.StickyNoteCascadeWidthFactor);
                int resetY = (int)options.GetServerOption(WorkflowServerOptionType.StickyNoteCascadeHeightFactor);
                // newY tracks the row used after wrapping and starts at the current Y.
                int newY = Y;
                bool noConflicts = false;
                switch (annotationType)
                {

                    // Each pass tests the point against every collected point; on the first equal
                    // one it moves to that point plus the step on both axes, then starts a new
                    // pass. Example with step 10 and notes at (100,100) and (110,110): (100,100)
                    // moves to (110,110), then to (120,120), and the third pass finds no
                    // collision. When the passes run out, the last point is kept even if it still
                    // collides.
                    case LFAnnotationType.StickyNote://sticky notes are points
                        var point = new Point(X, Y);
                        while (iteration < maxIterations && !noConflicts)
                        {
                            noConflicts = true;
                            foreach (Point therePoint in stickyConflicts)
                            {
                                if (IsConflict(point, therePoint))
                                {
                                    int higherX = therePoint.X + newX; //increment this
                                    int higherY = therePoint.Y + newX;
                                    // Past the right or bottom edge, the point returns to x 0 on a
                                    // lower row. Once newY reaches ImageWidth, the row restarts at
                                    // 0 and the step grows by the width factor.
                                    if (higherX >= ImageWidth || higherY >= ImageHeight) //reset+change up the outer
                                    {
                                        higherX = 0;
                                        newY += ImageHeight / resetY;
                                        higherY = newY;
                                        if (newY >= ImageWidth)
                                        {
                                            newX += resetX;
                                            newY = 0;
                                        }
                                    }
                                    point = new Point(higherX, higherY); //test again unless done!
                                    noConflicts = false;
                                    break;
                                }
                            }
                            iteration++;
                        }
                        X = point.X;
                        Y = point.Y;
                        return;
                    // Rectangles step from their own position rather than from the rectangle they
                    // hit. A 50 by 30 box at (100,100) with step 20 is retested at (120,120), then
                    // (140,140), until a full pass finds no collision or the passes run out.
                    // Wrapping follows the same rules as for sticky notes.
                    case LFAnnotationType.Textbox:
                    case LFAnnotationType.Stamp:
                        int xVal = X;
                        int yVal = Y;
                        while (iteration < maxIterations && !noConflicts)
                        {
                            noConflicts = true;
                            foreach (Rectangle rectangle in otherConflicts)
                            {
                                if (IsConflict(new Rectangle(xVal, yVal, AnnotationWidth, AnnotationHeight), rectangle))
                                {
                                    xVal += newX;
                                    yVal += newX;
                                    if (xVal >= ImageWidth || yVal >= ImageHeight)
                                    {
                                        xVal = 0;
                                        newY += ImageHeight / resetY;
                                        yVal = newY;
                                        if (newY >= ImageWidth)
                                        {
                                            newX += resetX;
                                            newY = 0;
                                        }
                                    }
                                    noConflicts = false;
                                    break;
                                }
                            }
                            iteration++;
                        }
                        // Only X and Y change here; the center and size keep the values from
                        // placement.
                        X = xVal;
                        Y = yVal;
                        return;
                }
            }
        }

        /// <summary>
        /// Public needs neither flag, Protected needs only the protected flag, and Private needs
        /// only the private flag. An annotation with both flags set matches none of them, and any
        /// other setting matches every annotation.
        /// </summary>
        private bool MatchesProtectionOptions(LFAnnotation testAnnotation, AnnotationSecurityType annotationSecurityType)
        {
            switch (annotationSecurityType)
            {
                case AnnotationSecurityType.Public:
                    return (!testAnnotation.IsPrivate && !testAnnotation.Protected);
                case AnnotationSecurityType.Protected:
                    return (testAnnotation.Protected && !testAnnotation.IsPrivate);
                case AnnotationSecurityType.Private:
                    return (!testAnnotation.Protected && testAnnotation.IsPrivate);
                default:
                    return true;
            }
        }
        /// <summary>
        /// Sticky notes collide only on an exact point match; no distance tolerance applies.
        /// </summary>
        public bool IsConflict(Point me, Point them)
        {
            return (me.Equals(them));
        }
        /// <summary>
        /// Two rectangles collide when their top-left corners match, when their centers are within
        /// 20 pixels on both axes, or when either rectangle passes the edge check against the
        /// other.
        /// </summary>
        public bool IsConflict(Rectangle myRectangle, Rectangle otherRectangle)
        {
            //topX and topY will represent the top left corner of the rectangle
            //PLEASE NOTE THAT IN A RECTANGLE, TOP IS < VALUE THAN BOTTOM
            int topX = otherRectangle.Left + (otherRectangle.Width / 2);
            // topX, set above, and topY hold the other rectangle's center, and X and Y hold this
            // rectangle's center, with half sizes rounded down; these locals hide the X and Y
            // properties inside this method. Because && binds tighter than ||, the 20-pixel test
            // needs both axes. Example: (100,100,40,20) has center (120,110) and (110,105,40,20)
            // has center (130,115); the centers differ by 10 and 5, so they collide.
            int topY = otherRectangle.Top + (otherRectangle.Height / 2);
            int X = myRectangle.Left + (myRectangle.Width / 2);
            int Y = myRectangle.Top + (myRectangle.Height / 2);
            //conflict: matching points
            //topLeft to bottomright
            //topright to bottomleft
            //all of our annotations are visibly small, which is why we are adjusting if the center points (duke approach) or the corners are within 20 pixels (superman punch approach) - might be too strict for a 1 by 1
            if ((otherRectangle.Left == myRectangle.Left && otherRectangle.Top == myRectangle.Top) || (Math.Abs(topX - X) <= (20)) && Math.Abs(topY - Y) <= 20 || EdgeConflictExists(myRectangle, otherRectangle) || EdgeConflictExists(otherRectangle, myRectangle))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether one side of myRectangle lies within otherRectangle, boundaries included,
        /// with Bottom as Top plus Height and Right as Left plus Width. The first two tests need my
        /// whole vertical span inside theirs, with my left or right x inside theirs. The last two
        /// need my whole horizontal span inside theirs, with my top or bottom y inside theirs.
        /// IsConflict calls it in both directions, so either rectangle may be the overlapping one.
        /// </summary>
        private bool EdgeConflictExists(Rectangle myRectangle, Rectangle otherRectangle)
        {
            //bottom left of me is within them
            // x in them.left to them.rightand y is between them.top and them.bottom
            if (otherRectangle.Top <= myRectangle.Top && otherRectangle.Bottom >= myRectangle.Top + myRectangle.Height
                && myRectangle.Left >= otherRectangle.Left && myRectangle.Left <= otherRectangle.Right)
            {
                return true;
            }
            //bottom right of me is within them
            if (otherRectangle.Top <= myRectangle.Top && otherRectangle.Bottom >= myRectangle.Top + myRectangle.Height
               && (myRectangle.Left + myRectangle.Width) >= otherRectangle.Left && (myRectangle.Left +

                myRectangle.Width) <= otherRectangle.Right)
            {
                return true;
            }
            //top
            if (myRectangle.Left >= otherRectangle.Left && myRectangle.Left + myRectangle.Width <=

            otherRectangle.Right
              && myRectangle.Top >= otherRectangle.Top && myRectangle.Top <= otherRectangle.Bottom)
            {
                return true;
            }
            //bottom
            if (myRectangle.Left >= otherRectangle.Left && myRectangle.Left + myRectangle.Width <=
           otherRectangle.Right
            && myRectangle.Top + myRectangle.Height >= otherRectangle.Top && myRectangle.Top +
            myRectangle.Height <= otherRectangle.Bottom)
            {
                return true;
            }
            // Rectangles that cross without one side fitting inside the other return false here
            // and can still collide through the center test in IsConflict.
            return false;

        }

        /// <summary>
        /// Sizes a stamp from the width and height in its bitmap header, swapped for quarter turns,
        /// and shrinks it to the page if needed. Otherwise it centers the stamp on the chosen grid
        /// point.
        /// </summary>
        private void DetermineStampLocation(AnnotationPlacement options, LFPage page, ILFAnnotation annotation)
        {
            if (annotation == null) { throw new Exception("Annotation object is null"); }
            if (!(annotation is ILFStampAnnotation)) {throw new Exception("Method should only be used for Stamps");}
            var stampCast = (ILFStampAnnotation)annotation;
            var image = page.Image;
            ImageWidth = image.Width;
            ImageHeight = image.Height;
            var stampLocation = stampCast.Rectangle;
            // Data must be a byte array or the cast throws.
            var stampData = (byte[])stampCast.Data;
            if (stampData.Length <= 48) { return; } // PNG file is returning 48 bytes
            int width, height, headerSize;
            // Reads little-endian 32-bit values: the header size first, then width and height.
            // When the data is 48 bytes or less, or the header size is under 40, the method
            // returns before setting position and size, so X, Y and the sizes keep their earlier
            // values (0 on a new instance).
            using (var reader = new BinaryReader(new MemoryStream(stampData)))
            {
                //refer to http://formats.kaitai.io/bmp/bmp.png for header
                headerSize = reader.ReadInt32();
                if (headerSize < 40) { return; }//only accepting v3 that contains width and height - ignore PNG
                width = reader.ReadInt32();
                height = reader.ReadInt32();

            }
            //swap width and height if rotated
            if (stampCast.Rotation == 90 || stampCast.Rotation == 270)
            {
                // A rotation of 90 or 270 degrees swaps the footprint on the page.
                int swap = width;
                width = height;
                height = swap;
            }
            if (image.Width < width || image.Height < height)
            {
                // In this branch the stamp's rectangle is not recomputed, so X and Y come from its
                // existing Left and Top while the size is the scaled one.
                AdjustAnnotationSizeToPage(ref width, ref height, image.Width, image.Height);
            }
            else
            {
                //height and width is MUCH smaller than the page - good to go
                int baseX = 0;
                int baseY = 0;
                GetPositionCoordinates(out baseX, out baseY, options);
                // Centers the stamp on the grid point and pulls it back to 0 when it would start
                // off the page. Example: a 1200 by 1500 image with MiddleMiddle gives (600,750); a
                // 200 by 100 stamp then starts at (500,700) and ends at (700,800).
                int x = baseX - width / 2;
                int y = baseY - height / 2;
                if (x < 0) { x = 0; }
                if (y < 0) { y = 0; }
                stampLocation.Bottom = y + height;
                stampLocation.Right = x + width;
                //sanity cases if our x and y go past the corners
                if (stampLocation.Bottom > image.Height - 1)
                {
                    // Clamps the far edge to the last pixel and shifts the start back so the size
                    // is kept.
                    stampLocation.Bottom = image.Height - 1;
                    y = stampLocation.Bottom - height;
                }
                if (stampLocation.Right > image.Width - 1)
                {
                    stampLocation.Right = image.Width - 1;
                    x = stampLocation.Right - width;
                }
                stampLocation.Left = x;
                stampLocation.Top = y;
            }
            X = stampLocation.Left;
            Y = stampLocation.Top;
            AnnotationHeight = height;
            AnnotationWidth = width;
            CenterX = stampLocation.Left + (width / 2);
            CenterY = stampLocation.Top + (height / 2);
            ImageHeight = image.Height;
            ImageWidth = image.Width;
        }
        /// <summary>
        /// Scales an oversized annotation to fit one page dimension while keeping the
        /// width-to-height ratio. Example: 3000 by 1000 on a 2550 by 3300 page has ratio 3, so it
        /// becomes 2550 by 850. When both sides are too large it takes the page size exactly, and
        /// the ratio is not kept.
        /// </summary>
        private void AdjustAnnotationSizeToPage(ref int width, ref int height, int imgWidth, int imgHeight)
        {
            //adjust if the item is too big, maintain the proportions that we can
            double ratio = (double)width / (double)height;
            if (width > imgWidth && height > imgHeight) //both greater
            {
                width = imgWidth;
                height = imgHeight;
                return; //just keep image dimensions
            }
            if(width > imgWidth)
            {
                width = imgWidth;
                height = (int)(width / ratio);
                return;
            }
            if(height > imgHeight)
            {
                height = imgHeight;
                width = (int)(height * ratio);
            }
        }
        /// <summary>
        /// Sizes a textbox by measuring its text and scales it by the image resolution. It then
        /// centers the box on the grid point with the same edge clamping as stamps.
        /// </summary>
        private void DetermineTextboxLocation(AnnotationPlacement options, LFPage page, ILFAnnotation annotation)
        {
            if (annotation == null) { throw new Exception("Annotation object is null"); }
            if (!(annotation is ILFTextboxAnnotation)) { throw new Exception("Method should only be used for Textboxes"); }
            var image = page.Image;
            ImageWidth = image.Width;
            ImageHeight = image.Height;
            var text = (ILFTextboxAnnotation)annotation;
            var textBlockRectangle = text.Rectangle;
            // Create font and string
            var font = new Font("Arial", (float)text.TextSize);
            // Calculate max width of the textbox before wrap, reserve 1/6 of the image width.
            var maxWidth = image.Width / 6;
            // Measure string.
            Size stringSize;
            // Text wraps at a sixth of the image width. Empty text is measured as a single
            // character so the box still gets one line of height.
            if (!string.IsNullOrEmpty(text.Text))
            {
                stringSize = TextRenderer.MeasureText(text.Text, font, new Size(maxWidth, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.LeftAndRightPadding);
            }
            else
            {
                stringSize = TextRenderer.MeasureText("l", font, new Size(maxWidth, int.MaxValue), TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.LeftAndRightPadding);
            }

            var options = ServerApplication.GetOptions();
            // The measured size is scaled by the image DPI over the configured default DPI, held
            // between 1 and 5. Example: 300 DPI against a default of 100 gives 3; 600 against 100
            // is capped at 5; 72 against 100 rises to 1.
            double scalingFactorX = image.DPIX / (double)options.GetServerOption(WorkflowServerOptionType.DefaultImageDPIX);
            double scalingFactorY = image.DPIY / (double)options.GetServerOption(WorkflowServerOptionType.DefaultImageDPIY);
            scalingFactorX = Math.Max(1, scalingFactorX);
            scalingFactorY = Math.Max(1, scalingFactorY);
            scalingFactorX = Math.Min(5, scalingFactorX);
            scalingFactorY = Math.Min(5, scalingFactorY);

            // Empty text takes the full wrap width, unscaled.
            var width = string.IsNullOrEmpty(text.Text) ? maxWidth : (int)(stringSize.Width * scalingFactorX);
            var height = (int)(stringSize.Height * scalingFactorY);

            //swap width and height if rotated
            if (text.Rotation == 90 || text.Rotation == 270)
            {
                int swap = width;
                width = height;
                height = swap;
            }

            // Make sure the textbox is within the page image.
            if (width > image.Width) { width = image.Width - 1; }

            // A size larger than the image is cut to one pixel less than the image size.
            if (height > image.Height) { height = image.Height - 1; }

            int baseX, baseY;
            GetPositionCoordinates(out baseX, out baseY, options);

            int x = baseX - width / 2;
            int y = baseY - height / 2;

            // Make the rectangle doesn't go out of boundary.
            if (x < 0) { x = 0; }
            if (y < 0) { y = 0; }
            textBlockRectangle.Bottom = y + height;
            textBlockRectangle.Right = x + width;
            if (textBlockRectangle.Bottom > image.Height - 1)
            {
                textBlockRectangle.Bottom = image.Height - 1;
                y = textBlockRectangle.Bottom - height;
            }
            if (textBlockRectangle.Right > image.Width - 1)
            {
                textBlockRectangle.Right = image.Width - 1;
                x = textBlockRectangle.Right - width;
            }

            textBlockRectangle.Left = x;
            textBlockRectangle.Top = y;
            X = textBlockRectangle.Left;
            Y = textBlockRectangle.Top;
            CenterX = textBlockRectangle.Left + (width / 2);
            CenterY = textBlockRectangle.Top + (height / 2);
            AnnotationHeight = height;
            AnnotationWidth = width;
            ImageHeight = image.Height;
            ImageWidth = image.Width;
        }

        /// <summary>
        /// Places a sticky note as a single point on the grid, with no size measurement. The using
        /// block disposes the image taken from page.Image once its size is read.
        /// </summary>
        private void DetermineStickyNoteLocation(AnnotationPlacement options, LFPage page)
        {
            using (var image = page.Image)
            {
                ImageWidth = image.Width;
                ImageHeight = image.Height;
                bool pageNotFound = false;
                // A zero image width or height is reported as a warning after placement, unless
                // the placement is Custom.
                if (ImageWidth == 0 || ImageHeight == 0)
                {
                    pageNotFound = true;
                }
                //Give these warnings later
                int xPosition = 0;
                int yPosition = 0;
                if (options.PagePart == PagePart.Custom) { pageNotFound = false; }
                GetPositionCoordinates(out xPosition, out yPosition, options);
                X = xPosition;
                Y = yPosition;
                CenterY = yPosition;
                CenterX = xPosition;
                AnnotationHeight = 1;
                AnnotationWidth = 1;
                if (pageNotFound)
                {
                    AddWarning(WER.FormatTrackingMessage(WFErr.AnnotationPositionWarning));
                }
            }
        }

        /// <summary>
        /// Splits the image into sixths and uses the odd multiples 1, 3 and 5, so the nine named
        /// parts land on the centers of a 3 by 3 grid. Example: width 1200 gives x of 200, 600 or
        /// 1000. A value not handled here gives (0,0) without a warning.
        /// </summary>
        private void GetPositionCoordinates(out int x, out int y, AnnotationPlacement options)
        {
            x = 0;
            y = 0;
            var onTenthWidth = ImageWidth / 6;
            var onTenthHeight = ImageHeight / 6;
            switch (options.PagePart)
            {
                case PagePart.TopLeft:
                    x = onTenthWidth;
                    y = onTenthHeight;
                    break;
                case PagePart.TopMiddle:
                    x = onTenthWidth * 3;
                    y = onTenthHeight;
                    break;
                case PagePart.TopRight:
                    x = onTenthWidth * 5;
                    y = onTenthHeight;
                    break;
                case PagePart.MiddleLeft:
                    x = onTenthWidth;
                    y = onTenthHeight * 3;
                    break;
                case PagePart.MiddleMiddle:
                    x = onTenthWidth * 3;
                    y = onTenthHeight * 3;
                    break;
                case PagePart.MiddleRight:
                    x = onTenthWidth * 5;
                    y = onTenthHeight * 3;
                    break;
                case PagePart.BottomLeft:
                    x = onTenthWidth;
                    y = onTenthHeight * 5;
                    break;
                case PagePart.BottomMiddle:
                    x = onTenthWidth * 3;
                    y = onTenthHeight * 5;
                    break;
                case PagePart.BottomRight:
                    x = onTenthWidth * 5;
                    y = onTenthHeight * 5;
                    break;
                // Custom uses only the first custom point; with none, it returns (0,0) and a
                // warning.
                case PagePart.Custom:
                    if (options.CustomPoints.Count == 0)
                    {
                        x = 0;
                        y = 0;
                        AddWarning(WER.NewInvalidOperationException(WFErr.AnnotationPositionNoCustomPoints));
                        return;
                    }
                    var newCoordinates = options.CustomPoints[0];
                    // Coordinates are stored as strings. One that does not parse becomes 0, with a
                    // warning naming the axis and the value.
                    if (!int.TryParse(newCoordinates.X, out x))
                    {
                        x = 0;
                        AddWarning(WER.NewArgumentException(WFErr.AnnotationPositionValueParseError, "X", newCoordinates.X));
                    }
                    if (!int.TryParse(newCoordinates.Y, out y))
                    {
                        y = 0;
                        AddWarning(WER.NewArgumentException(WFErr.AnnotationPositionValueParseError, "Y", newCoordinates.Y));
                    }
                    if (x < 0) { x = 0; }
                    if (y < 0) { y = 0; }
                    // A value at or past the edge is pulled to five pixels inside it; for example,
                    // 1500 on a 1200-wide image becomes 1195.
                    if (x >= ImageWidth) { x = ImageWidth - 5; }
                    if (y >= ImageHeight) { y = ImageHeight - 5; }
                    // This second clamp matters for images narrower or shorter than five pixels,
                    // where the line above yields a negative value.
                    if (x < 0) { x = 0; }
                    if (y < 0) { y = 0; }
                    break;
                default:
                    x = 0;
                    y = 0;
                    break;
            }
        }

        /// <summary>
        /// Both overloads append to Warnings; the string overload wraps the message in a plain
        /// Exception.
        /// </summary>
        private void AddWarning(Exception ex)
        {
            Warnings.Add(ex);
        }

        private void AddWarning(string warning)
        {
            Warnings.Add(new Exception(warning));
        }
    }
}
