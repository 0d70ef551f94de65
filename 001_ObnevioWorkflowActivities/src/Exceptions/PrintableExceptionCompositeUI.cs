/*
 * Renders a try-catch block for printing. Layout sizes are in inches, while measuring and drawing
 * convert to device pixels at DpiX and DpiY. Both DPI values start at -1, so UpdateLayout does
 * nothing until both have been set. Setting either value pushes it to printable child UIs, and
 * setting DpiY or changing the zoom rebuilds the fonts. Children are created as printable UIs with
 * the current DPI, and the background, adornments, hot indicator and selection indicator are not
 * drawn.
 */
using Obnevio.UI.Printing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Adornments;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Exceptions
{
    internal class PrintableExceptionCompositeUI : ExceptionCompositeUI, IPrintableActivityUI
    {
        /// <summary>
        /// A value of -1 means the DPI has not been set yet. UpdateLayout returns early while
        /// either value is negative.
        /// </summary>
        private float dpiX = -1.0f;
        private float dpiY = -1.0f;
        /// <summary>
        /// UpdateFonts disposes only fonts that are not system fonts, so these initial defaults are
        /// never disposed.
        /// </summary>
        private Font nameFont = SystemFonts.DefaultFont;
        private Font descriptionFont = SystemFonts.DefaultFont;

        public PrintableExceptionCompositeUI(ExceptionCompositeProxy activity)
            : base(activity)
        {
            this.UpdatePadding();
        }

        public override bool IsExpanded
        {
            // Reports the block as collapsed when it has no children, whatever expanded state is
            // stored.
            get => base.IsExpanded && this.Children.Count > 0;
            set => base.IsExpanded = value;
        }

        public float DpiX
        {
            get => this.dpiX;
            set
            {
                // Only a real change is propagated. DpiX does not rebuild the fonts, because
                // UpdateFonts scales them by dpiY alone.
                if (this.dpiX != value)
                {
                    this.dpiX = value;
                    foreach (IActivityUI child in this.Children)
                    {
                        if (child is IPrintableActivityUI ui)
                        {
                            ui.DpiX = this.dpiX;
                        }
                    }
                }
            }
        }

        public float DpiY
        {
            get => this.dpiY;
            set
            {
                if (this.dpiY != value)
                {
                    this.dpiY = value;
                    // The fonts are rebuilt before the children receive the new value.
                    this.UpdateFonts();
                    foreach (IActivityUI child in this.Children)
                    {
                        if (child is IPrintableActivityUI ui)
                        {
                            ui.DpiY = this.dpiY;
                        }
                    }
                }
            }
        }

        protected override Font NameFont => this.nameFont;

        protected override Font DescriptionFont => this.descriptionFont;

        protected override TextFormatFlags NameFlags => base.NameFlags | TextFormatFlags.PreserveGraphicsClipping;

        protected override TextFormatFlags DescriptionFlags => base.DescriptionFlags | TextFormatFlags.PreserveGraphicsClipping;

        public override void UpdateLayout()
        {
            if (this.DpiX < 0 || this.DpiY < 0)
            {
                return;
            }

            base.UpdateLayout();
        }

        protected override void OnZoomLevelChanged(decimal oldZoomLevel, decimal newZoomLevel)
        {
            this.UpdateFonts();

            base.OnZoomLevelChanged(oldZoomLevel, newZoomLevel);
        }

        protected virtual void UpdateFonts()
        {
            // Each old font is disposed before it is replaced, unless it is a system font. Compact
            // layout fixes the scale at 1.0 instead of using the zoom level, and both fonts are
            // derived from the base fonts at dpiY.
            if (this.nameFont != null && !this.nameFont.IsSystemFont)
            {
                this.nameFont.Dispose();
            }
            this.nameFont = ActivityUIFactory.GetFont(base.NameFont, this.UseCompactLayout ? 1.0M : this.ZoomLevel, this.dpiY);
            if (this.descriptionFont != null && !this.descriptionFont.IsSystemFont)
            {
                this.descriptionFont.Dispose();
            }
            this.descriptionFont = ActivityUIFactory.GetFont(base.DescriptionFont, this.UseCompactLayout ? 1.0M : this.ZoomLevel, this.dpiY);
        }

        protected override IActivityUIAdornment[] CreateAdornments()
        {
            IActivityUIAdornment[] adornments = base.CreateAdornments();

            // Hide the expand/collapse adornment, because for printing, all child activities will be shown (even when collapsed in the flow chart)
            ((AdornmentBase)this.ExpandCollapseAdornment).Visible = false;

            return adornments;
        }

        protected override void DrawAdornments(Graphics g)
        {
            // Don't draw any adornments for printing
        }

        protected override void DrawBackground(Graphics g)
        {
            // Don't draw the background for printing
        }

        protected override void DrawHotIndicator(Graphics g)
        {
            // Don't draw the hot indicator for printing
        }

        protected override void DrawSelectionIndicator(Graphics g)
        {
            // Don't draw the selection indicator for printing
        }

        /// <summary>
        /// Uses the same font choice as DrawText, so measured and drawn text agree. The result is
        /// in the same units as proposedSize.
        /// </summary>
        protected override Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont)
        {
            // Convert from inches to pixels
            Size proposedSizePixels = LfPrintManager.ConvertToPixels(proposedSize, this.dpiX, this.dpiY);

            // Calculate the text
            Size actualSizePixels = TextRenderer.MeasureText(text, useDescriptionFont ? this.DescriptionFont : this.NameFont, proposedSizePixels, flags);

            // Convert back to inches
            return LfPrintManager.ConvertToInches(actualSizePixels, this.dpiX, this.dpiY);
        }

        protected override int GetNameFontHeight()
        {
            // The DPI values are truncated first, so 100.9 on both axes also takes this branch.
            // The height then comes from measuring a sample string with the name font and flags
            // and no size limit. Any other DPI uses the base calculation.
            if ((int)this.dpiX == 100 && (int)this.dpiY == 100)
            {
                return TextRenderer.MeasureText("Test", this.NameFont, new Size(int.MaxValue, int.MaxValue), this.NameFlags).Height;
            }
            else
            {
                return base.GetNameFontHeight();
            }
        }

        /// <summary>
        /// Text is always drawn on a white background.
        /// </summary>
        protected override void DrawText(Graphics g, string text, Rectangle bounds, Color foreColor, TextFormatFlags flags, bool useDescriptionFont)
        {
            // Convert from inches to pixels
            Rectangle boundsPixels = LfPrintManager.ConvertToPixels(bounds, dpiX, dpiY);

            // When printing, the highlight color is not distinguishable from black (because of the dull grayscale printing), so we
            // need to special case it for the print color
            if (foreColor == SystemColors.HighlightText)
            {
                foreColor = Color.Black;
            }

            // Draw the text
            TextRenderer.DrawText(g, text, useDescriptionFont ? this.DescriptionFont : this.NameFont, boundsPixels, foreColor, Color.White, flags);
        }

        protected override IActivityUI CreateActivityUI(IActivityProxyEx child)
        {
            // A child gets the DPI at creation time. Later changes reach it only through the DpiX
            // and DpiY setters, and only if it implements IPrintableActivityUI.
            return ActivityUIFactory.CreatePrintableActivityUI(child, this.dpiX, this.dpiY);
        }

        protected override void DrawImage(Graphics g, Image image, Rectangle bounds)
        {
            // Draws the whole image into bounds from a source rectangle shifted two pixels up and
            // left and enlarged by two pixels on each axis.
            g.DrawImage(image, bounds, new Rectangle(-2, -2, image.Width + 2, image.Height + 2), GraphicsUnit.Pixel);
        }
    }
}
