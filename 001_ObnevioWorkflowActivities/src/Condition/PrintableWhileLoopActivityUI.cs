/*
 * A printable form of the while-loop activity UI that lays out and draws in logical inches at
 * explicit printer DPIs instead of screen settings. Setting DpiX or DpiY pushes the value down to
 * every printable child, and DpiY also rebuilds the name and description fonts from the base
 * fonts, the zoom level and that DPI. Layout is skipped until both DPIs are non-negative, so both
 * must be assigned before a layout counts. Text is measured and drawn by converting bounds from
 * inches to pixels and back through LfPrintManager. Background, hot, selection and adornment
 * painting are suppressed, and children are built as printable UIs using the current DPIs.
 */
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Adornments;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.Printing;

namespace Obnevio.Workflow.Activities.Condition
{
    public class PrintableWhileLoopActivityUI : WhileLoopActivityUI, IPrintableActivityUI
    {
        /// <summary>
        /// -1 marks a DPI as not yet set; UpdateLayout returns early while either value is
        /// negative.
        /// </summary>
        private float dpiX = -1;
        private float dpiY = -1;
        /// <summary>
        /// Starts as the system default font; UpdateFonts disposes only non-system fonts, so this
        /// first value is never disposed.
        /// </summary>
        private Font nameFont = SystemFonts.DefaultFont;
        private Font descriptionFont = SystemFonts.DefaultFont;

        public override bool IsExpanded
        {
            get
            {
                // With no children the UI reports collapsed even when the base value is expanded;
                // the setter still stores the requested state.
                return base.IsExpanded && Children.Count > 0;
            }
            set
            {
                base.IsExpanded = value;
            }
        }

        public float DpiX
        {
            get
            {
                return dpiX;
            }
            set
            {
                // Setting DpiX only propagates to children and does not rebuild fonts, because
                // UpdateFonts sizes fonts from dpiY alone.
                if (dpiX != value)
                {
                    dpiX = value;
                    foreach (IActivityUI child in this.Children)
                    {
                        if (child is IPrintableActivityUI)
                        {
                            ((IPrintableActivityUI)child).DpiX = dpiX;
                        }
                    }
                }
            }
        }

        public float DpiY
        {
            get
            {
                return dpiY;
            }
            set
            {
                if (dpiY != value)
                {
                    dpiY = value;
                    // Fonts are rebuilt before the children get the new DPI, so this UI's own
                    // fonts match the value it just stored.
                    UpdateFonts();
                    foreach (IActivityUI child in this.Children)
                    {
                        if (child is IPrintableActivityUI)
                        {
                            ((IPrintableActivityUI)child).DpiY = dpiY;
                        }
                    }
                }
            }
        }

        protected override System.Drawing.Font NameFont
        {
            get
            {
                return nameFont;
            }
        }

        protected override System.Drawing.Font DescriptionFont
        {
            get
            {
                return descriptionFont;
            }
        }

        protected override TextFormatFlags NameFlags
        {
            get
            {
                // PreserveGraphicsClipping keeps the clip region already set on the Graphics when
                // TextRenderer draws the name.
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

        public PrintableWhileLoopActivityUI(ICompositeActivityProxyEx activity)
            : base(activity)
        {
            UpdatePadding();
        }

        public override void UpdateLayout()
        {
            // Any layout request made before both DPIs are assigned is dropped rather than run
            // with the -1 placeholders.
            if (DpiX < 0 || DpiY < 0)
            {
                return;
            }
            base.UpdateLayout();
        }

        protected override void OnZoomLevelChanged(decimal oldZoomLevel, decimal newZoomLevel)
        {
            // Fonts are rebuilt first, so whatever the base handler does already uses fonts sized
            // for the new zoom.
            UpdateFonts();
            base.OnZoomLevelChanged(oldZoomLevel, newZoomLevel);
        }

        protected virtual void UpdateFonts()
        {
            // Only fonts this class created are disposed; system fonts are shared and left alone.
            if (nameFont != null && !nameFont.IsSystemFont)
            {
                nameFont.Dispose();
            }
            // In compact layout a zoom of 1.0 is passed, so font size then depends only on dpiY
            // and not on ZoomLevel.
            nameFont = ActivityUIFactory.GetFont(base.NameFont,
                this.UseCompactLayout ? 1.0m : ZoomLevel, dpiY);

            if (descriptionFont != null && !descriptionFont.IsSystemFont)
            {
                descriptionFont.Dispose();
            }
            descriptionFont = ActivityUIFactory.GetFont(base.DescriptionFont,
                this.UseCompactLayout ? 1.0m : ZoomLevel, dpiY);
        }

        protected override IActivityUIAdornment[] CreateAdornments()
        {
            // The base adornments are still created and returned; only the expand/collapse
            // adornment is hidden.
            IActivityUIAdornment[] adornments = base.CreateAdornments();

            //turn off our expand/collapse functionality for printing
            ExpandCollapseAdornment.Visible = false;

            return adornments;
        }

        protected override void DrawAdornments(System.Drawing.Graphics g)
        {
            //turn off our expand/collapse functionality for PrintableWhileLoopActivityUI
        }

        protected override void DrawBackground(System.Drawing.Graphics g)
        {
            //we don't paint background or apply zoom level...instead we rely on embedded children to paint themsevles
        }

        protected override void DrawHotIndicator(System.Drawing.Graphics g)
        {
            //we don't paint background or apply zoom level...instead we rely on embedded children to paint themsevles
        }

        protected override void DrawSelectionIndicator(System.Drawing.Graphics g)
        {
            //we don't paint background or apply zoom level...instead we rely on embedded children to paint themsevles
        }

        protected override Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont)
        {
            // The proposed size arrives in logical inches, is converted to pixels at this UI's
            // DPIs, measured with the scaled font, and the result is converted back to inches for
            // the caller.
            Size convProposedSize = LfPrintManager.ConvertToPixels(proposedSize, dpiX, dpiY);
            Size measuredPixels = TextRenderer.MeasureText(text,
                (useDescriptionFont) ? DescriptionFont : NameFont,
                convProposedSize, flags);
            return LfPrintManager.ConvertToInches(measuredPixels, dpiX, dpiY);
        }

        protected override int GetNameFontHeight()
        {
            // Only when both DPIs truncate to 100 is the height measured directly with the scaled
            // name font; any other DPI pair falls back to the base calculation.
            if ((int)dpiX == 100 &&
                (int)dpiY == 100)
            {
                return TextRenderer.MeasureText("Test", NameFont, new Size(int.MaxValue, int.MaxValue), NameFlags).Height;
            }
            return base.GetNameFontHeight();
        }

        /// <param name="bounds">Bounds in logical inches for a 100% zoom sheet</param>
        protected override void DrawText(System.Drawing.Graphics g, string text, System.Drawing.Rectangle bounds, System.Drawing.Color foreColor, TextFormatFlags flags, bool useDescriptionFont)
        {
            Rectangle convBounds = LfPrintManager.ConvertToPixels(bounds, dpiX, dpiY);
            // Highlight text colour is swapped for black because the text is always drawn on a
            // white back colour below.
            if (foreColor == SystemColors.HighlightText)
            {
                foreColor = Color.Black;
            }
            //TextRenderer.DrawText measures text according to font DPIs so we should 
            //not apply a zoom level to the font at all..just measure the text and draw it
            TextRenderer.DrawText(g, text, (useDescriptionFont) ? DescriptionFont : NameFont,
                               convBounds, foreColor, System.Drawing.Color.White, flags);
        }

        protected override IActivityUI CreateActivityUI(IActivityProxyEx child)
        {
            // Children are created with the DPIs current at creation time; later DPI changes reach
            // them through the DpiX and DpiY setters.
            return ActivityUIFactory.CreatePrintableActivityUI(child, dpiX, dpiY);
        }

        protected override void DrawImage(System.Drawing.Graphics g, System.Drawing.Image image, System.Drawing.Rectangle bounds)
        {
            // The source rectangle starts two pixels above and left of the image origin and is two
            // pixels wider and taller, so that enlarged region of the image is scaled into bounds.
            g.DrawImage(image, bounds, new Rectangle(-2, -2, image.Width + 2, image.Height + 2), GraphicsUnit.Pixel);
        }
    }
}
