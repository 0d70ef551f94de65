/*
 * Print variant of the alternative-routing activity UI. Layout sizes are converted between inches
 * and device pixels using DPI values set from outside. Setting DpiX or DpiY forwards the value to
 * printable children, DpiY also rebuilds the fonts, and layout stays off until both values are
 * set. Background, hover, selection and expand/collapse drawing are suppressed, so the printed
 * output shows plain, fully expanded branches.
 */
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.UI.Adornments;
using Obnevio.UI.Printing;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Activities.Deadline
{
    public class PrintableAlternativeRoutingActivityUI : AlternativeRoutingActivityUI, IPrintableActivityUI, IXmlSerializable
    {
        /// <summary>
        /// A value of -1 means not yet set; UpdateLayout does nothing while either DPI value is
        /// negative.
        /// </summary>
        private float dpiX = -1;
        private float dpiY = -1;
        /// <summary>
        /// These start as system fonts, which UpdateFonts skips when disposing. Fonts it builds
        /// later are disposed when they are replaced.
        /// </summary>
        private Font nameFont = SystemFonts.DefaultFont;
        private Font descriptionFont = SystemFonts.DefaultFont;

        public PrintableAlternativeRoutingActivityUI(AlternativeRoutingActivityProxy activity)
            : base(activity)
        {
            UpdatePadding();
        }

        public override bool IsExpanded
        {
            get
            {
                // Reports the activity as collapsed whenever it has no children, even if the base
                // flag is set.
                return base.IsExpanded && base.Children.Count > 0;
            }
            set
            {
                base.IsExpanded = value;
            }
        }

        public float DpiX
        {
            get { return dpiX; }
            set
            {
                if (dpiX != value)
                {
                    dpiX = value;

                    // Only children implementing the printable interface receive the new value;
                    // all others are skipped.
                    foreach (IActivityUI childActivityUI in Children)
                    {
                        if (childActivityUI is IPrintableActivityUI)
                            ((IPrintableActivityUI)childActivityUI).DpiX = dpiX;
                    }
                }
            }
        }

        public float DpiY
        {
            get { return dpiY; }
            set
            {
                if (dpiY != value)
                {
                    dpiY = value;

                    // Fonts depend on DpiY, so they are rebuilt before the children are updated. A
                    // DpiX change does not rebuild them.
                    UpdateFonts();

                    foreach (IActivityUI childActivityUI in Children)
                    {
                        if (childActivityUI is IPrintableActivityUI)
                            ((IPrintableActivityUI)childActivityUI).DpiY = dpiY;
                    }
                }
            }
        }

        protected override Font NameFont
        {
            get { return nameFont; }
        }

        protected override Font DescriptionFont
        {
            get { return descriptionFont; }
        }

        protected override TextFormatFlags NameFlags
        {
            get
            {
                // Adding PreserveGraphicsClipping makes text rendering respect the clip region
                // already set on the Graphics.
                return base.NameFlags | TextFormatFlags.PreserveGraphicsClipping;
            }
        }

        protected override TextFormatFlags DescriptionFlags
        {
            get
            {
                return base.DescriptionFlags | TextFormatFlags.PreserveGraphicsClipping;
            }
        }

        public override void UpdateLayout()
        {
            // Measuring converts between inches and pixels with both DPI values, so layout waits
            // until each has been assigned.
            if (DpiX < 0 || DpiY < 0)
                return;

            base.UpdateLayout();
        }

        protected override void OnZoomLevelChanged(decimal oldZoomLevel, decimal newZoomLevel)
        {
            // Fonts are rebuilt first, so the base handling of the zoom change already sees fonts
            // for the new level.
            UpdateFonts();
            base.OnZoomLevelChanged(oldZoomLevel, newZoomLevel);
        }

        protected virtual void UpdateFonts()
        {
            // The initial system fonts are not disposed; a font created by an earlier call is
            // disposed before it is replaced.
            if (nameFont != null && !nameFont.IsSystemFont)
                nameFont.Dispose();

            // In compact layout the zoom is fixed at 1.0, so only DpiY scales the font.
            nameFont = ActivityUIFactory.GetFont(base.NameFont, UseCompactLayout ? 1.0m : ZoomLevel, dpiY);

            if (descriptionFont != null && !descriptionFont.IsSystemFont)
                descriptionFont.Dispose();

            descriptionFont = ActivityUIFactory.GetFont(base.DescriptionFont, UseCompactLayout ? 1.0m : ZoomLevel, dpiY);
        }

        protected override IActivityUIAdornment[] CreateAdornments()
        {
            IActivityUIAdornment[] adornments = base.CreateAdornments();

            // Hide the expand/collapse adornments for printing (so children are always expanded)
            ((AdornmentBase)ExpandCollapseAdornment).Visible = false;

            return adornments;
        }

        protected override void DrawAdornments(Graphics g)
        {
            // Override base behavior because we don't want to draw expand/collapse button during printing
        }

        protected override void DrawBackground(Graphics g)
        {
            // Override base behavior because we don't want to draw background rectangle during printing
        }

        protected override void DrawHotIndicator(Graphics g)
        {
            // Override base behavior because we don't want to draw hot rectangle during printing
        }

        protected override void DrawSelectionIndicator(Graphics g)
        {
            // Override base behavior because we don't want to draw selection rectangle during printing
        }

        protected override Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont)
        {
            // Text is measured in device pixels at the current DPI, then the result is converted
            // back to inches for layout.
            Size proposedSizePixels = LfPrintManager.ConvertToPixels(proposedSize, dpiX, dpiY);
            Size measuredSizePixels = TextRenderer.MeasureText(text, useDescriptionFont ? DescriptionFont : NameFont, proposedSizePixels, flags);
            return LfPrintManager.ConvertToInches(measuredSizePixels, dpiX, dpiY);
        }

        protected override int GetNameFontHeight()
        {
            // The (int) casts truncate, so a value such as 100.9 also counts as 100. At that DPI
            // the name-font height is measured directly in pixels with unbounded space; otherwise
            // the base calculation is used.
            if ((int)dpiX == 100 && (int)dpiY == 100)
                return TextRenderer.MeasureText("Test", NameFont, new Size(int.MaxValue, int.MaxValue), NameFlags).Height;
            else
                return base.GetNameFontHeight();
        }

        protected override void DrawText(Graphics g, string text, Rectangle bounds, Color foreColor, TextFormatFlags flags, bool useDescriptionFont)
        {
            // Bounds are converted to pixels at the current DPI before drawing.
            Rectangle boundsPixels = LfPrintManager.ConvertToPixels(bounds, dpiX, dpiY);

            // Don't draw selected text color for printing.  Always black.
            if (foreColor == SystemColors.HighlightText)
                foreColor = Color.Black;

            // Text is always drawn on a white background for print output.
            TextRenderer.DrawText(g, text, useDescriptionFont ? DescriptionFont : NameFont, boundsPixels, foreColor, Color.White, flags);
        }

        protected override IActivityUI CreateActivityUI(IActivityProxyEx child)
        {
            // Children are created as printable UIs with the current DPI, so they start with the
            // same values that DpiX and DpiY later forward.
            return ActivityUIFactory.CreatePrintableActivityUI(child, dpiX, dpiY);
        }

        protected override void DrawImage(Graphics g, Image image, Rectangle bounds)
        {
            // The source rectangle spans from -2 up to the image's width and height. The whole
            // image, plus a 2-pixel empty margin on its top and left, is scaled into bounds.
            g.DrawImage(image, bounds, new Rectangle(-2, -2, image.Width + 2, image.Height + 2), GraphicsUnit.Pixel);
        }
    }
}
