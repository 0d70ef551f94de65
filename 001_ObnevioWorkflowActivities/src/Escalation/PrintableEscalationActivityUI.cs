/*
 * Draws an escalation block for printing instead of for the screen. It leaves out the background,
 * the hot and selection indicators and the adornments, and it measures and draws text at the
 * printer's resolution. DpiX and DpiY start at -1, which blocks layout until both are set. Setting
 * them passes the resolution down to every printable child, and setting DpiY also rebuilds the
 * name and description fonts. Children are created through the printable factory with the same
 * resolution, so a whole subtree prints at one resolution.
 */
using Obnevio.UI.Printing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Adornments;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Obnevio.Workflow.Activities.Escalation
{
    public class PrintableEscalationActivityUI : EscalationActivityUI, Obnevio.Workflow.ComponentModel.IPrintableActivityUI
    {
        /// <summary>
        /// -1 means "not yet assigned". UpdateLayout does nothing while either resolution is still
        /// negative.
        /// </summary>
        float dpiX = -1;
        float dpiY = -1;
        Font nameFont = SystemFonts.DefaultFont;
        Font descriptionFont = SystemFonts.DefaultFont;

        public PrintableEscalationActivityUI(EventSequenceProxy activity)
            : base(activity)
        {
            UpdatePadding();
        }

        public override bool IsExpanded
        {
            get
            {
                // A block with no children never reports itself as expanded, even when the base
                // state says it is.
                return base.IsExpanded && this.Children.Count > 0;
            }
            set
            {
                base.IsExpanded = value;
            }
        }

        #region Printing

        /// <summary>
        /// Gets or sets the horizontal resolution, in dots per inch, of the printing device.
        /// </summary>
        /// <value></value>
        public float DpiX
        {
            get
            {
                return this.dpiX;
            }
            set
            {
                // An unchanged value returns early, so setting the same resolution again does not
                // walk the children.
                if (dpiX != value)
                {
                    dpiX = value;
                    foreach (IActivityUI activityUI in this.Children)
                    {
                        IPrintableActivityUI printableActivityUI = activityUI as IPrintableActivityUI;
                        if (printableActivityUI != null)
                            printableActivityUI.DpiX = this.dpiX;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the vertical resolution, in dots per inch, of the printing device.
        /// </summary>
        /// <value></value>
        /// <returns> The vertical resolution, in dots per inch, of the printing device.</returns>
        public float DpiY
        {
            get
            {
                return this.dpiY;
            }
            set
            {
                if (dpiY != value)
                {
                    dpiY = value;
                    // Fonts depend on the vertical resolution, so they are rebuilt before the new
                    // value is pushed down to the children.
                    UpdateFonts();

                    foreach (IActivityUI activityUI in this.Children)
                    {
                        IPrintableActivityUI printableActivityUI = activityUI as IPrintableActivityUI;
                        if (printableActivityUI != null)
                            printableActivityUI.DpiY = this.dpiY;
                    }
                }
            }
        }

        protected override Font NameFont
        {
            get { return this.nameFont; }
        }

        protected override Font DescriptionFont
        {
            get { return this.descriptionFont; }
        }

        protected override TextFormatFlags NameFlags
        {
            get { return base.NameFlags | TextFormatFlags.PreserveGraphicsClipping; }
        }
        protected override TextFormatFlags DescriptionFlags
        {
            get { return base.DescriptionFlags | TextFormatFlags.PreserveGraphicsClipping; }
        }

        public override void UpdateLayout()
        {
            // Layout needs both resolutions. Without this guard, text would be measured at -1 DPI.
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

        /// <summary>
        /// Called when DpiY or the zoom level changes. Each old font is disposed only if it is not
        /// a system font, because the starting SystemFonts.DefaultFont instances are shared and
        /// must not be disposed.
        /// </summary>
        protected virtual void UpdateFonts()
        {
            if (this.nameFont != null && !this.nameFont.IsSystemFont) this.nameFont.Dispose();
            // Compact layout ignores zoom and scales at 1.0. Otherwise the current ZoomLevel and
            // the vertical resolution together set the font size.
            this.nameFont = ActivityUIFactory.GetFont(base.NameFont, (this.UseCompactLayout ? 1.0m : this.ZoomLevel), this.dpiY);

            if (this.descriptionFont != null && !this.descriptionFont.IsSystemFont) this.descriptionFont.Dispose();
            this.descriptionFont = ActivityUIFactory.GetFont(base.DescriptionFont, (this.UseCompactLayout ? 1.0m : this.ZoomLevel), this.dpiY);
        }

        protected override IActivityUIAdornment[] CreateAdornments()
        {
            IActivityUIAdornment[] adornments = base.CreateAdornments();
            //Always hide the expand/collapse adornment, no matter what zoom 
            this.ExpandCollapseAdornment.Visible = false;
            return adornments;
        }

        protected override void DrawAdornments(Graphics g)
        {
            // do nothing to render only activity.
        }

        protected override void DrawBackground(Graphics g)
        {
            // do nothing to show block with no fill.
        }

        protected override void DrawHotIndicator(Graphics g)
        {
            // do nothing to show block with no indicator.
        }

        protected override void DrawSelectionIndicator(Graphics g)
        {
            // do nothing to show block with no indicator.
        }

        protected override Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont = false)
        {
            // The proposed size is converted to device units at the print resolution and measured
            // with TextRenderer. The result is converted back, so the caller lays out in the same
            // units it passed in.
            Size deviceProposedSize = LfPrintManager.ConvertToPixels(proposedSize, this.dpiX, this.dpiY);
            Size deviceTextSize = TextRenderer.MeasureText(text, useDescriptionFont ? this.DescriptionFont : this.NameFont, deviceProposedSize, flags);
            return LfPrintManager.ConvertToInches(deviceTextSize, this.dpiX, this.dpiY);
        }

        protected override int GetNameFontHeight()
        {
            // Only at exactly 100 DPI in both directions, after truncating to int, is the height
            // measured directly. A sample string with an unbounded size and the current name flags
            // gives that height. Any other resolution uses the base calculation.
            if ((int)this.dpiX == 100 && (int)this.dpiY == 100)
                return TextRenderer.MeasureText("Test", this.NameFont, new Size(int.MaxValue, int.MaxValue), this.NameFlags).Height;
            else
                return base.GetNameFontHeight();
        }

        protected override void DrawText(Graphics g, string text, Rectangle bounds, Color foreColor, TextFormatFlags flags, bool useDescriptionFont = false)
        {
            Rectangle deviceBounds = LfPrintManager.ConvertToPixels(bounds, this.dpiX, this.dpiY);

            // Highlight text colour becomes black. On the white background passed below, selected
            // names stay readable on paper.
            if (foreColor == SystemColors.HighlightText)
                foreColor = Color.Black;

            TextRenderer.DrawText(g, text, useDescriptionFont ? this.DescriptionFont : this.NameFont, deviceBounds, foreColor, Color.White, flags);
        }

        protected override IActivityUI CreateActivityUI(Obnevio.Workflow.ComponentModel.IActivityProxyEx child)
        {
            // Children are built as printable views with this block's current resolution, rather
            // than the screen views the base would create.
            return Obnevio.Workflow.UI.ActivityUIFactory.CreatePrintableActivityUI(child, this.dpiX, this.dpiY);
        }

        protected override void DrawImage(Graphics g, Image image, Rectangle bounds)
        {
            // The source rectangle starts two pixels above and to the left of the image and is two
            // pixels larger in each direction, and that region is scaled into bounds.
            g.DrawImage(image, bounds, new Rectangle(-2, -2, image.Width + 2, image.Height + 2), GraphicsUnit.Pixel);
        }
        #endregion
    }
}
