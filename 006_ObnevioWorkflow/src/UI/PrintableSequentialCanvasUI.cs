/*
 * Print-time variant of the sequential workflow canvas. It holds horizontal and vertical DPI,
 * passes them to printable children and builds fonts scaled by zoom and dpiY. Text is measured and
 * drawn by converting between layout units and printer pixels through LfPrintManager. Interactive
 * decorations are drawn as nothing, leaving content and connecting lines. Both DPI fields start at
 * -1 and both layout overrides do nothing until both are non-negative, so the constructor suspends
 * layout, assigns DpiX then DpiY, and resumes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.UI.Printing;

namespace Obnevio.Workflow.UI
{
    public class PrintableSequentialCanvasUI : SequentialWorkflowCanvasUI, IPrintableActivityUI
    {
        #region Constructor

        /// <summary>
        /// Constructor for PrintableSequentialCanvasUI
        /// </summary>
        public PrintableSequentialCanvasUI(SequentialWorkflowCanvas workflow, float dpiX, float dpiY)
            : base(workflow)
        {
            // Suspending first keeps the DPI assignments from starting layout; the ResumeLayout
            // call below comes after both values are set.
            SuspendLayout(true);

            //set the dpi before updating the components as updating
            //the components uses the dpi
            DpiX = dpiX;
            // Assigned second; its setter rebuilds the fonts, and only dpiY feeds GetFont.
            DpiY = dpiY;
            ResumeLayout(true, true);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The horizontal DPI.
        /// </summary>
        public float DpiX
        {
            get { return dpiX; }
            set
            {
                // The guard skips propagation when nothing changed; starting from -1, the first
                // real assignment always propagates.
                if (dpiX != value)
                {
                    dpiX = value;
                    // Only children implementing IPrintableActivityUI receive the value; children
                    // created later get it from CreateActivityUI.
                    foreach (IActivityUI child in Children)
                    {
                        if (child is IPrintableActivityUI)
                            (child as IPrintableActivityUI).DpiX = dpiX;
                    }
                }
            }
        }
        private float dpiX = -1;

        /// <summary>
        /// The vertical DPI.
        /// </summary>
        public float DpiY
        {
            get { return dpiY; }
            set
            {
                if (dpiY != value)
                {
                    dpiY = value;
                    // Fonts are rebuilt only on DpiY changes, and before the children are updated.
                    UpdateFonts();
                    foreach (IActivityUI child in Children)
                    {
                        if (child is IPrintableActivityUI)
                            (child as IPrintableActivityUI).DpiY = dpiY;
                    }
                }
            }
        }
        private float dpiY = -1;

        /// <summary>
        /// Get the font that is to be used to draw the name.
        /// </summary>
        protected override Font NameFont
        {
            get { return nameFont; }
        }
        /// <summary>
        /// Starts as the system default font, which UpdateFonts replaces without disposing because
        /// IsSystemFont is true.
        /// </summary>
        private Font nameFont = System.Drawing.SystemFonts.DefaultFont;

        /// <summary>
        /// Get the font that is to be used to draw the description.
        /// </summary>
        protected override Font DescriptionFont
        {
            get { return descriptionFont; }
        }
        private Font descriptionFont = System.Drawing.SystemFonts.DefaultFont;

        /// <summary>
        /// Gets the cached TextFormatFlags for drawing the name.
        /// </summary>
        protected override TextFormatFlags NameFlags
        {
            // PreserveGraphicsClipping makes TextRenderer keep the Graphics clip region when
            // drawing.
            get { return base.NameFlags | TextFormatFlags.PreserveGraphicsClipping; }
        }

        /// <summary>
        /// Gets the cached TextFormatFlags for drawing the description.
        /// </summary>
        protected override TextFormatFlags DescriptionFlags
        {
            get { return base.DescriptionFlags | TextFormatFlags.PreserveGraphicsClipping; }
        }

        #endregion //Properties

        #region Layout

        public override void UpdateLayout()
        {
            // -1 from the field initializers means not configured; layout is skipped until both
            // values are non-negative.
            if (DpiX < 0 || DpiY < 0)
                return;
            base.UpdateLayout();
        }

        protected override void OnZoomLevelChanged(decimal oldZoomLevel, decimal newZoomLevel)
        {
            // Fonts depend on ZoomLevel, so they are rebuilt before the base handler runs.
            UpdateFonts();
            base.OnZoomLevelChanged(oldZoomLevel, newZoomLevel);
        }

        protected virtual void UpdateFonts()
        {
            // A previous font is disposed only if it was not a system font such as the initial
            // SystemFonts.DefaultFont.
            if (nameFont != null && !nameFont.IsSystemFont)
            {
                nameFont.Dispose();
            }
            // Compact layout fixes the scale at 1.0 so text ignores zoom; otherwise ZoomLevel and
            // dpiY both go into the size.
            nameFont = ActivityUIFactory.GetFont(base.NameFont, this.UseCompactLayout ? (decimal)1.0 : this.ZoomLevel, this.dpiY);

            if (descriptionFont != null && !descriptionFont.IsSystemFont)
            {
                descriptionFont.Dispose();
            }
            descriptionFont = ActivityUIFactory.GetFont(base.DescriptionFont, this.UseCompactLayout ? (decimal)1.0 : this.ZoomLevel, this.dpiY);
        }

        protected override void UpdateLayout(bool useVScrollBar)
        {
            if (DpiX < 0 || DpiY < 0)
                return;

            base.UpdateLayout(useVScrollBar);
        }

        #endregion Layout

        #region Drawing

        /// <summary>
        /// This and the following empty overrides keep interactive-only visuals out of printed
        /// output.
        /// </summary>
        protected override void DrawAdornments(Graphics g)
        {
            return;
        }

        protected override void DrawBackground(Graphics g)
        {
            return;
        }

        protected override void DrawDropZones(Graphics g, ICompositeActivityUI activity)
        {
            return;
        }

        protected override void DrawHotIndicator(Graphics g)
        {
            return;
        }

        protected override void DrawSelectionIndicator(Graphics g)
        {
            return;
        }

        protected override void DrawCursorShadow(Graphics g)
        {
            return;
        }

        protected override void DrawConnectingLines(Graphics g, decimal scale, Point origin)
        {
            // An empty non-compact canvas still gets one solid vertical line, centred
            // horizontally, from the header gap below the top of Contents to one pixel above its
            // bottom; Left 10 and Width 101 give x = 10 + 51 - 1 = 60.
            if ((!this.UseCompactLayout) && (Children.Count == 0))
            {
                int left = Left + (int)Math.Ceiling((double)Width / 2) - 1;
                int top = Top + ComponentBounds["Contents"].Top + LayoutConstants["HeaderToLinesGap"];
                int bottom = Top + ComponentBounds["Contents"].Bottom;

                // vertical line
                g.DrawLine(CompositeActivityUI.ConnectingLinePenSolid, left, top, left, bottom - 1);
                return;
            }
            // Compact canvases, and canvases that have children, use the base drawing.
            base.DrawConnectingLines(g, scale, origin);
        }

        #endregion Drawing

        #region Factory Methods

        protected override IActivityUI CreateActivityUI(IActivityProxyEx child)
        {
            // Children take the DPI values current at creation; later changes reach them through
            // the DpiX and DpiY setters.
            return ActivityUIFactory.CreatePrintableActivityUI(child, dpiX, dpiY);
        }

        /// <summary>
        /// Measures the text in pixels at the print resolution.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="proposedSize"></param>
        /// <param name="flags"></param>
        /// <param name="useDescriptionFont"></param>
        /// <returns>The size of the text, specified in inches.</returns>
        protected override Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont)
        {
            // proposedSize arrives in layout units and is converted to pixels so TextRenderer
            // measures with the DPI-scaled fonts; the result is converted back so callers stay in
            // layout units.
            Size proposedSizeInPixels = LfPrintManager.ConvertToPixels(proposedSize, dpiX, dpiY);
            return LfPrintManager.ConvertToInches(TextRenderer.MeasureText(text, useDescriptionFont ? DescriptionFont : NameFont, proposedSizeInPixels, flags), dpiX, dpiY);
        }

        protected override void DrawText(Graphics g, string text, Rectangle bounds, Color foreColor, TextFormatFlags flags, bool useDescriptionFont)
        {
            Rectangle boundsInPixels = LfPrintManager.ConvertToPixels(bounds, dpiX, dpiY);
            // HighlightText belongs on a highlighted background; since the background here is
            // always white, it is printed as black instead.
            if (foreColor == SystemColors.HighlightText)
            {
                foreColor = Color.Black;
            }
            TextRenderer.DrawText(g, text, useDescriptionFont ? DescriptionFont : NameFont, boundsInPixels, foreColor, Color.White, flags);
        }

        #endregion Factory Methods

        #region IActivityUI Interface

        /// <summary>
        /// The explicit implementation passes through to base.ReadOnly, so the interface and the
        /// base share one value.
        /// </summary>
        bool IActivityUI.ReadOnly
        {
            get { return base.ReadOnly; }
            set { base.ReadOnly = value; }
        }

        #endregion IActivityUI Interface
    }
}
