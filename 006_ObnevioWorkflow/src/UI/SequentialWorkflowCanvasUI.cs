using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Obnevio.ComponentModel;
using Obnevio.Project.Feedback;
using Obnevio.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.UI.Adornments;
using Obnevio.Workflow.UI.Drawing;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Provides the graphical user interface for a <see cref="SequentialWorkflow"/>.
    /// </summary>
    [PrintableActivityUI(typeof(PrintableSequentialCanvasUI))]
    public class SequentialWorkflowCanvasUI : CanvasUIBase
    {
        /// <summary>
        /// Cache for the licenses of connection references used in the process.
        /// </summary>
        private Dictionary<string, bool> licenseCache = new Dictionary<string, bool>();

        /// <summary>
        /// The image to display in the header.
        /// </summary>
        private Image startImage;

        /// <summary>
        /// The image to display in the footer.
        /// </summary>
        private Image finishImage;

        private IWFScriptingService scriptManager;
        private ValidationAdornment validationAdornment;

        /// <summary>
        /// Initializes a new instance of the <see cref="SequentialWorkflowCanvasUI"/> class.
        /// </summary>
        /// <param name="canvas">The canvas associated with the UI.</param>
        public SequentialWorkflowCanvasUI(SequentialWorkflowCanvas canvas)
            : base(canvas)
        {
            // The script manager exists only for LfSequentialWorkflowProxy activities; for any
            // other activity it stays null, and GetService then returns null for
            // IWFScriptingService.
            if (this.Activity is LfSequentialWorkflowProxy)
            {
                scriptManager = new WFScriptManager((LfSequentialWorkflowProxy)this.Activity);
            }
        }

        /// <summary>
        /// Null when the activity is not an LfSequentialWorkflowProxy, and also after Dispose.
        /// </summary>
        public IWFScriptingService ScriptManager
        {
            get
            {
                return scriptManager;
            }
        }

        public override IPropertySelector PropertySelector
        {
            get
            {
                // In full-screen mode, property selection must go to the viewer inside the
                // full-screen dialog, because the docked viewer is hidden there.
                if (DUIManager.Instance.IsInFullScreenMode)
                {
                    return DUIManager.Instance.FullScreenDialog.PropertiesViewer;
                }
                else
                {
                    return DUIManager.Instance.PropertiesViewer;
                }
            }
        }

        protected override ValidationAdornment ValidationAdornment
        {
            get
            {
                return validationAdornment;
            }
        }

        /// <summary>
        /// Returns an object that represents a service provided by the activity or by its parent document.
        /// </summary>
        /// <param name="serviceType">A service provided by the activity or its document.</param>
        /// <returns>
        /// An <b>IServiceProvider</b> that represents a service provided by the activity or its parent document; otherwise, <b>null</b> if the service is not supported or <b>serviceType</b> is <b>null</b>.
        /// </returns>
        public override object GetService(Type serviceType)
        {
            // Return WFScriptManager for IWFScriptingService
            if (serviceType == typeof(IWFScriptingService))
            {
                // Checked before the base lookup so that this canvas answers IWFScriptingService
                // itself, even when the result is null.
                return this.ScriptManager;
            }

            return base.GetService(serviceType);
        }

        /// <summary>
        /// Releases all the resources used by the <see cref="SequentialWorkflowCanvasUI"/>.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Dropped after base.Dispose so that any base teardown that reads these members still
            // sees them.
            scriptManager = null;
            validationAdornment = null;

            // Both images are owned by this class, which creates them in UpdateImages, so they are
            // disposed here and nulled to guard against a second Dispose.
            if (startImage != null)
            {
                startImage.Dispose();
                startImage = null;
            }

            if (finishImage != null)
            {
                finishImage.Dispose();
                finishImage = null;
            }
        }

        /// <summary>
        /// Initializes the UI.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Images are built before layout because UpdateLayout reads finishImage.Height and
            // fails if finishImage is null.
            this.UpdateImages();
            this.UpdatePadding();
            this.Orientation = Orientation.Vertical;
        }


        /// <summary>
        /// Updates the layout of the activity, and the layout of all of its child activities.
        /// </summary>
        /// <param name="useVScrollBar">
        /// <b>true</b> if the layout should assume the presence of a vertical scrollbar; <b>false</b> otherwise.
        /// </param>
        protected override void UpdateLayout(bool useVScrollBar)
        {
            // Delay updating the layout if this activity or any parent activities are currently suspended
            if (this.IsLayoutSuspended)
            {
                // The deferred flag makes the layout run once the suspension ends; computing it
                // now would use stale sizes.
                this.UpdateOnResumeLayout = true;
                return;
            }

            // Store the previous bounds
            Rectangle oldBounds = (this.ComponentBounds.ContainsKey("StartImage")) ? new Rectangle(
                    this.Left + this.ComponentBounds["StartImage"].Left,
                    this.Top + this.ComponentBounds["StartImage"].Top,
                    this.ComponentBounds["StartImage"].Width,
                    this.Top + this.ComponentBounds["FinishImage"].Bottom) : Rectangle.Empty;

            // Find the max width of child activities
            int width = this.GetWidthBasedOnChildren();

            // Apply IContainerUI constraints, if this activity has IContainerUI
            if (this.Container != null)
            {
                // The canvas is at least as wide as the container's minimum size minus the
                // vertical scrollbar, so it fills the visible area. For example, a minimum of 800
                // with a 17-pixel scrollbar gives at least 783.
                width = Math.Max(this.Container.MinimumCanvasSize.Width - (useVScrollBar ? this.Container.VerticalScrollBar.Width : 0), width);
            }

            // If the width is odd then make it even by shrinking it by one
            if (width % 2 == 1 && this.Container != null && this.Container.DrawBorder)
            {
                // An even width keeps the centred icons on whole pixels when the container draws a
                // border. For example, 783 becomes 782.
                width--;
            }

            // Determine whether a horizontal scrollbar is needed for this width
            bool useHScrollBar = (this.Container != null) ? this.Container.IsHorizontalScrollBarNeeded(width, useVScrollBar) : false;

            // Pick layout constants based on whether or not we're in a compact layout
            int startFinishImageSize = this.UseCompactLayout ? 16 : (int)(32 * this.ZoomLevel);
            // Holds the vertical space taken by the start icon, plus the gap and description
            // height when a description is shown.
            int startImageSpace = startFinishImageSize;

            // Update the location of the ComponentBounds["Contents"]
            string description = this.GetDescriptionAndSummary();

            if (!this.UseCompactLayout // Do not show the description in a compact activeiy
                && !String.IsNullOrEmpty(description))
            {
                // If this Activity specified a word wrap width, respect it both vertically and horizontally. Otherwise, take a default text width and vertical word wrap.
                int punLayoutDescriptionWidth = this.MaxDescriptionWidth.HasValue ? this.MaxDescriptionWidth.Value : WFSettings.Current.DefaultMaxDescriptionSummaryWidth;
                // int.MaxValue means no wrap width is set, so lines are shortened by the summary
                // rule instead of being scaled. The measurement below wraps at the smaller of
                // punLayoutDescriptionWidth and the padded canvas width.
                if (punLayoutDescriptionWidth == int.MaxValue)
                {
                    description = ActivityDescription.EnforceSummaryLineLength(description);
                }
                else
                {
                    punLayoutDescriptionWidth = (int)Math.Ceiling(punLayoutDescriptionWidth * this.ZoomLevel);
                }

                // The unbounded height lets the text grow downward as far as wrapping at the
                // wrap width requires.
                Size descriptionSize = this.MeasureText(description, new Size(Math.Min(punLayoutDescriptionWidth, width - this.Padding.Horizontal), Int32.MaxValue), this.DescriptionFlags);

                // Always centers the description
                int descriptionX = (int)Math.Ceiling((width - descriptionSize.Width) / 2.0) - 1;

                // The description sits below the start icon, separated by the zoom-scaled gap.
                int descriptionY = this.Padding.Top + startFinishImageSize + this.LayoutConstants["StartImageToSummaryGap"];

                this.ComponentBounds["Description"] = new Rectangle(descriptionX, descriptionY, descriptionSize.Width, descriptionSize.Height);

                // Store a value indicating space taken up by the start image and description
                startImageSpace += this.LayoutConstants["StartImageToSummaryGap"] + descriptionSize.Height;
            }
            else
            {
                this.ComponentBounds.Remove("Description");
            }

            //-------------------------------------------------------------------//
            // Update the bounds for child activities
            // The value of spaceAboveChildren will depend on whether or not we're
            // in a compact layout.
            // (Children locations will be offset by Padding.Left and Padding.Top when accessed by IActivityUI.ChildBounds)
            Rectangle bounds = new Rectangle(this.Padding.Left, this.Padding.Top + startImageSpace, width - (this.Padding.Horizontal), 0);

            // This value does not depend on whether or not we're in a compact layout
            this.ComponentBounds["Contents"] = bounds;

            // Locations of the child activities
            Point[] childLocations;

            // If the activity is expanded, set the child locations and get the height of
            // the expanded area to fit child activities
            if (this.IsExpanded)
            {
                // Above/below spacing only applies when expanded; a collapsed canvas has a
                // Contents height of zero.
                int spaceAboveChildren = this.LayoutConstants["SpaceAboveChildren"];
                int spaceBelowChildren = this.LayoutConstants["SpaceBelowChildren"];

                if (this.Children.Count > 0)
                {
                    // Add space to bounds.Height for the child activities
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        // Update child activity locations horizontally across the canvas
                        int childrenHeight = this.UpdateChildLocationsHorizontally(width, out childLocations);
                        bounds.Height = spaceAboveChildren + childrenHeight + spaceBelowChildren;
                    }
                    else
                    {
                        // Update child activity locations vertically across the canvas
                        int childrenHeight = this.UpdateChildLocationsVertically(width, out childLocations);
                        bounds.Height = spaceAboveChildren + childrenHeight + spaceBelowChildren;
                    }
                }
                else
                {
                    // An empty canvas still reserves room for a drop zone, at least
                    // MinDropZoneHeight or three description lines plus spacing, whichever is
                    // larger.
                    bounds.Height = Math.Max(this.LayoutConstants["MinDropZoneHeight"],
                                      spaceAboveChildren + this.DescriptionFont.Height * 3 + spaceBelowChildren);
                    childLocations = null;
                }

                // Add bottom margin
                bounds.Height += this.LayoutConstants["HeaderToLinesGap"];
            }
            else
            {
                bounds.Height = 0;
                childLocations = null;
            }

            // Find the X and Y coordinates to center the start and finish image horizontally
            int startX = (int)Math.Ceiling((width - startFinishImageSize) / 2.0) - 1;
            int startY = this.Padding.Top;

            int finishX = (int)Math.Ceiling((width - startFinishImageSize) / 2.0) - 1;
            // The finish icon starts directly below Contents, so it moves down as children are
            // added.
            int finishY = bounds.Bottom;

            // Store a value for the height
            int height = this.Padding.Top + startImageSpace + bounds.Height +
                this.finishImage.Height + this.Padding.Bottom;

            // Apply IContainerUI constraints, if this activity has IContainerUI
            if (this.Container != null)
            {
                // As with width, the height is raised to fill the container's minimum height, less
                // the horizontal scrollbar when one is shown.
                height = Math.Max(this.Container.MinimumCanvasSize.Height - (useHScrollBar ? this.Container.HorizontalScrollBar.Height : 0), height);
            }

            // If the new height requires a vertical scrollbar to be visible then update the layout again to accomodate
            if (!useVScrollBar && this.Container != null && this.Container.IsVerticalScrollBarNeeded(height, false))
            {
                // Re-run the layout with the vertical scrollbar assumed, because it narrows the
                // usable width. The useVScrollBar guard limits this to a single recursion.
                this.UpdateLayout(true);
                return;
            }

            // Update the ComponentBounds collection
            this.ComponentBounds["StartImage"] = new Rectangle(startX, startY, startFinishImageSize, startFinishImageSize);
            // Bounds are stored only after the recursion check, so an abandoned pass does not
            // leave partial results behind.
            this.ComponentBounds["FinishImage"] = new Rectangle(finishX, finishY, startFinishImageSize, startFinishImageSize);
            this.ComponentBounds["Contents"] = bounds;

            //-------------
            // Update the location of the adornments
            this.UpdateAdornments(width, height, childLocations);

            // Update the location of the drop zones
            this.UpdateDropZones(width, height, childLocations);

            // Apply the size and height changes to the activity
            this.ApplyLayoutUpdate(width, height, childLocations);

            // Redraw bounds
            Rectangle newBounds = new Rectangle(this.Left + startX, this.Top + startY, startFinishImageSize, this.Top + finishY + startFinishImageSize);
            // Both the old and new icon spans are invalidated so that no trace of the previous
            // position stays on screen. The rectangle heights are absolute bottoms, not true
            // heights, which makes them cover at least the span.
            this.Invalidate(oldBounds);
            this.Invalidate(newBounds);
        }

        protected override void DrawContent(Graphics g)
        {
            base.DrawContent(g);

            // Draw the start image
            if (startImage != null && this.ComponentBounds.ContainsKey("StartImage"))
            {
                Rectangle imageBounds = this.ComponentBounds["StartImage"];
                g.DrawImage(startImage, this.Left + imageBounds.Left, this.Top + imageBounds.Top, imageBounds.Width, imageBounds.Height);
            }

            // Draw the finish image
            if (finishImage != null && this.ComponentBounds.ContainsKey("FinishImage"))
            {
                Rectangle imageBounds = this.ComponentBounds["FinishImage"];
                g.DrawImage(finishImage, this.Left + imageBounds.Left, this.Top + imageBounds.Top, imageBounds.Width, imageBounds.Height);
            }
        }

        public override void DrawMinimap(Graphics g, decimal scale, Rectangle bounds)
        {
            base.DrawMinimap(g, scale, bounds);

            // Take into account for horizontal offset due to scrolling 
            int horizontalOffset = 0;
            // RTL offsets are measured from the opposite side, so they are derived from the
            // distance to the scrollbar's maximum.
            if (!this.RightToLeft)
            {
                // LTR - A positve offset indicates a shift to right
                horizontalOffset = this.Container.EffectiveHorizontalScrollBarValue;
            }
            else
            {
                // RTL - A positive offset indicates a shift to left
                // The maximum offset occurs when we scroll all the way to the left which is proportional to
                // the horizontal scroll bar maximum and value
                horizontalOffset = (-this.Container.EffectiveVerticalScrollBarWidth) + (this.Container.HorizontalScrollBar.IsVisible ?
                    this.Container.HorizontalScrollBar.MaximumScrollValue - this.Container.HorizontalScrollBar.Value : 0);
            }

            // Get the center of the canvas assuming an unscrolled canvas 
            int x = DrawingUtil.ScaleValue(scale, this.Left + (int)Math.Ceiling(this.Width / 2.0) - 1 + horizontalOffset);

            // Without stored bounds, which exist only after the first full layout, no marker is
            // drawn.
            if (this.Container != null && this.ComponentBounds.ContainsKey("StartImage"))
            {
                Rectangle imageBounds = this.ComponentBounds["StartImage"];

                // Store the scaled width and height of the start image
                int width = DrawingUtil.ScaleValue(scale, imageBounds.Width);
                int height = DrawingUtil.ScaleValue(scale, imageBounds.Height);

                // If the width and height are even we round up to odd so that it has clear center
                if (width % 2 == 0)
                {
                    // An odd size gives a single centre pixel. Sizes above 3 shrink by one (for
                    // example 4 becomes 3), and smaller ones grow (for example 2 becomes 3 and 0
                    // becomes 1). The height is made equal to the width so the marker stays
                    // square.
                    width += width > 3 ? -1 : 1;
                    height = width;
                }

                // Get the left bounds of the start image rectangle indicator
                int left = x - (int)Math.Floor(width / 2.0);

                // Get the absolute and scaled starting y-position based on the rectangle for the start image,
                // taking to account for vertical offsets due to scrolling
                int top = DrawingUtil.ScaleValue(scale, this.Top + imageBounds.Top + this.Container.EffectiveVerticalScrollBarValue);

                g.FillRectangle(MinimapTheme.StartIndicatorBrush, left, top, width, height);
            }

            if (this.Container != null && this.ComponentBounds.ContainsKey("FinishImage"))
            {
                Rectangle imageBounds = this.ComponentBounds["FinishImage"];

                // Store the scaled width and height of the finish image
                int width = DrawingUtil.ScaleValue(scale, imageBounds.Width);
                int height = DrawingUtil.ScaleValue(scale, imageBounds.Height);

                // If the width and height are even we round up to odd (from 2) so that it has a clear center
                if (width % 2 == 0)
                {
                    // The same odd-size squaring as the start marker. For example, 6 becomes 5.
                    width += (width > 3) ? -1 : 1;
                    height = width;
                }

                // Get the left bounds of the finish image rectangle indicator
                int left = x - (int)Math.Floor(width / 2.0);

                // Get the absolute and scaled starting y-position based on the rectangle for the finish image,
                // taking to account for vertical offsets due to scrolling
                // Offset it by 1 pixel as the boundaries will always be odd-sized
                int top = DrawingUtil.ScaleValue(scale, (this.Top + imageBounds.Top + this.Container.EffectiveVerticalScrollBarValue)) + 1;

                // Clip the indicator box within the boundary, as we do not want the drawing to
                // extend past the canvas bounds
                top = Math.Min(top, bounds.Bottom - height);

                // Clamped so the finish marker stays within the minimap bounds, even when scrolled
                // to the bottom.
                g.FillRectangle(MinimapTheme.FinishIndicatorBrush, left, top, width, height);
            }
        }


        protected override void OnZoomLevelChanged(decimal oldZoomLevel, decimal newZoomLevel)
        {
            base.OnZoomLevelChanged(oldZoomLevel, newZoomLevel);

            // Update resources that depend on the zoom level
            this.UpdateImages();
        }

        protected override void OnRightToLeftChanged()
        {
            base.OnRightToLeftChanged();

            // The icons are mirrored in RTL mode, so they must be rebuilt when the direction
            // changes.
            this.UpdateImages();
        }

        protected override void UpdatePadding()
        {
            if (this.UseCompactLayout)
            {
                // Compact layout uses a fixed padding that ignores zoom. Otherwise 20 is scaled,
                // so at zoom 1.5 the padding is 30.
                this.Padding = new Padding(8);
            }
            else
            {
                this.Padding = new Padding((int)(20 * this.ZoomLevel));
            }
        }

        /// <summary>
        /// Updates layout constants that depend on the current zoom level.
        /// </summary>
        protected override void UpdateConstants()
        {
            // The base constants are set first, then the keys this canvas needs are added or
            // overridden.
            base.UpdateConstants();

            // Update header height depending on zoom level
            this.LayoutConstants["StartImageToSummaryGap"] = (int)Math.Ceiling(3 * this.ZoomLevel);

            // Update the adornment gap depending on the zoom level
            this.LayoutConstants["ValidationAdornmentGap"] = (int)Math.Ceiling(4 * this.ZoomLevel);

            // Note: The values above still apply even when switching to compact layout

            // Update dropzone constants depending on zoom level
            this.LayoutConstants["MinDropZoneHeight"] = (int)(90 * this.ZoomLevel);
            // Cast truncation: at zoom 1.25, 216 gives 270.
            this.LayoutConstants["MaxDropZoneWidth"] = (int)(216 * this.ZoomLevel);

        }


        protected override IActivityUIAdornment[] CreateAdornments()
        {
            // Kept in a field so that ValidationAdornment can return this same instance. It is
            // hidden until validation shows it.
            validationAdornment = new ValidationAdornment(this);
            validationAdornment.Visible = false;

            return new IActivityUIAdornment[]
                   {
                       validationAdornment
                   };
        }

        protected override Rectangle GetValidationAdornmentBounds(int width, int height, int adornmentWidth, int adornmentHeight)
        {
            if (this.ComponentBounds.ContainsKey("StartImage"))
            {
                Rectangle startImageBounds = this.ComponentBounds["StartImage"];
                int gap = this.LayoutConstants["ValidationAdornmentGap"];
                // The adornment is centred vertically on the start icon. For example, a 32-pixel
                // icon and a 16-pixel adornment give an offset of 8.
                int y = this.Top + startImageBounds.Top + (startImageBounds.Height - adornmentHeight) / 2;

                if (!this.RightToLeft)
                {
                    // In LTR the adornment sits after the icon's right edge; in RTL it mirrors to
                    // the left of the icon, with the same gap.
                    return new Rectangle(this.Left + startImageBounds.Right + gap, y, adornmentWidth, adornmentHeight);
                }
                else
                {
                    return new Rectangle(this.Left + startImageBounds.Left - gap - adornmentWidth, y, adornmentWidth, adornmentHeight);
                }
            }
            // Before the first layout there are no start bounds, so an empty rectangle is
            // returned.
            return Rectangle.Empty;
        }

        protected override CanvasMouseEventManager CreateMouseEventHandler()
        {
            return new MouseEventManager(this);
        }

        protected override CanvasCommandManager CreateCommandManager()
        {
            return new CommandManager(this);
        }

        private void UpdateImages()
        {
            // Update the start image
            if (startImage != null)
            {
                startImage.Dispose();
                startImage = null;
            }

            if (finishImage != null)
            {
                finishImage.Dispose();
                finishImage = null;
            }

            // Must match the icon size used in UpdateLayout, so the bitmap is drawn at its native
            // size without scaling.
            int imageSize = this.UseCompactLayout ? 16 : (int)(32 * this.ZoomLevel);

            using (Icon icon = new Icon(Obnevio.Workflow.Designer.Resources.Start, imageSize, imageSize))
            {
                // The Icon is disposed on leaving the using block, but the bitmap is a separate
                // object owned by this class.
                startImage = icon.ToBitmap();
            }

            using (Icon icon = new Icon(Obnevio.Workflow.Designer.Resources.Stop, imageSize, imageSize))
            {
                finishImage = icon.ToBitmap();
            }

            if (this.RightToLeft)
            {
                startImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
                finishImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
            }
        }

        /// <summary>
        /// Cached license results become invalid when the server's default registration changes.
        /// </summary>
        private void WorkflowServer_DefaultRegistrationChanged(object sender, EventArgs e)
        {
            // Clear the cache if license at server changed
            licenseCache.Clear();
        }

        #region MouseEventManager

        protected class MouseEventManager : CanvasMouseEventManager
        {
            public MouseEventManager(SequentialWorkflowCanvasUI canvas)
                : base(canvas)
            {
            }

            public override bool OnMouseDoubleClick(Point location, MouseButtons button)
            {
                bool result = base.OnMouseDoubleClick(location, button);
                // Only left double-clicks that the base did not handle, and only on the focused
                // activity, open the default editor.
                if (!result && button == MouseButtons.Left)
                {
                    IActivityUI underPointer = this.Canvas.GetActivityAtPoint(location);

                    if (underPointer != null && underPointer.IsSelectionFocus && underPointer.IsPointWithinBounds(location))
                    {
                        CommandTracker.RecordCommand("Canvas.Activity.EditDefault", "DoubleClick", null);

                        DUIManager.Instance.EditDefaultProperty();

                        result = true;
                    }
                }
                return result;
            }
        }

        #endregion

        #region CommandManager

        protected class CommandManager : CanvasCommandManager
        {
            public CommandManager(SequentialWorkflowCanvasUI canvas)
                : base(canvas)
            {
            }

            public override bool HandleDialogKeyPress(Keys key)
            {
                bool result = base.HandleDialogKeyPress(key);
                // Enter opens the default property editor only when the base handler did not
                // consume the key.
                if (!result && key == Keys.Return)
                {
                    CommandTracker.RecordCommand("Canvas.Activity.EditDefault", "CommandKey", null);

                    DUIManager.Instance.EditDefaultProperty();

                    return true;
                }
                return result;
            }

        }

        #endregion

    }
}
