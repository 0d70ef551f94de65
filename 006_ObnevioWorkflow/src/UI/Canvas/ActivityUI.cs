/*
 * Lays out, draws and hit-tests one activity's shape on a canvas, as a node in a tree of shapes
 * linked through Parent. Zoom, compact layout, reading order, description width and container are
 * read up the Parent chain, so a change at the root reaches every shape. Layout always starts at
 * the root: the tree is initialized once, the header is measured into ComponentBounds relative to
 * the shape, and then the size is applied and children are placed. Drawing moves those parts into
 * canvas coordinates. SuspendLayout and ResumeLayout nest through a counter and defer any layout
 * asked for in between.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.Adornments;
using Obnevio.Workflow.UI.DropZones;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Names the class that draws an activity (on its designer proxy class).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ActivityUIAttribute : Attribute
    {
        public ActivityUIAttribute(Type type)
        {
            this.Type = type;
        }

        /// <summary>
        /// This attribute is inherited, so a derived proxy class that has no attribute of its own
        /// can take its base's drawing class. The printing attribute is not inherited.
        /// </summary>
        public Type Type { get; private set; }
    }

    /// <summary>Names the class that prints an activity (on its UI class).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class PrintableActivityUIAttribute : Attribute
    {
        public PrintableActivityUIAttribute(Type type)
        {
            this.Type = type;
        }

        public Type Type { get; private set; }
    }
}

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The shape of an activity on a canvas: its image with the name under it and, unless the
    /// layout is compact, its description and summary. Left/Top are canvas coordinates,
    /// ComponentBounds are relative to them.
    /// </summary>
    public class ActivityUI : IActivityUI, IDisposable
    {
        /// <summary>
        /// Keys are "Image", "Name" and "Description". Each rectangle is relative to Left/Top and
        /// is rebuilt by LayoutHeader.
        /// </summary>
        private readonly Dictionary<string, Rectangle> componentBounds = new Dictionary<string, Rectangle>();
        /// <summary>
        /// Filled by UpdateConstants. LayoutHeader indexes it directly, so a layout run before
        /// Initialize would throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, int> layoutConstants = new Dictionary<string, int>();
        /// <summary>
        /// Adornment bounds are kept in canvas coordinates, which is why MoveTo offsets them.
        /// </summary>
        private readonly List<IActivityUIAdornment> adornments = new List<IActivityUIAdornment>();
        /// <summary>
        /// Location is in canvas coordinates and is changed only by MoveTo. Size is set by
        /// ApplyLayoutUpdate.
        /// </summary>
        private Rectangle bounds;
        /// <summary>
        /// A nesting counter: each SuspendLayout adds one and each ResumeLayout removes one.
        /// </summary>
        private int layoutSuspended;
        /// <summary>
        /// initialized guards the one-time Initialize call. readOnly is this shape's own flag only,
        /// without its ancestors.
        /// </summary>
        private bool initialized, readOnly;
        private ExecutionState executionState;

        /// <summary>
        /// The padding of 4 holds only until Initialize calls UpdatePadding. Expanded is the
        /// default, and ReadXml can override it.
        /// </summary>
        public ActivityUI(IActivityProxyEx activity)
        {
            this.Activity = activity;
            this.IsExpanded = true;
            this.Padding = new Padding(4);
            // A new summary (a property changed) may need more room: the shape is laid out again.
            activity.Description.SummaryChanged += this.HandleSummaryChanged;
        }

        /// <summary>
        /// Relays the layout from the root of the tree, not just this shape, because a taller
        /// summary moves its siblings too.
        /// </summary>
        private void HandleSummaryChanged(object sender, EventArgs e)
        {
            this.PerformLayout();
        }

        public IActivityProxyEx Activity { get; private set; }

        public CompositeActivityUI Parent { get; internal set; }

        ICompositeActivityUI IActivityUI.Parent
        {
            get { return this.Parent; }
        }

        /// <summary>The canvas this shape stands on (the root shape).</summary>
        public CanvasUIBase Canvas
        {
            // Walks to the top of the tree. The result is null when that top shape is not a
            // CanvasUIBase, for example in a subtree not yet attached.
            get
            {
                ActivityUI ui = this;
                while (ui.Parent != null)
                    ui = ui.Parent;
                return ui as CanvasUIBase;
            }
        }

        public bool Enabled
        {
            // Recursive through Parent.Enabled, so disabling any ancestor disables every shape
            // below it.
            get { return this.Activity.Enabled && !this.IsAncestorDisabled; }
        }

        public bool IsAncestorDisabled
        {
            get { return this.Parent != null && !this.Parent.Enabled; }
        }

        public bool IsAncestorCollapsed
        {
            // True when any ancestor, at any depth, is collapsed.
            get { return this.Parent != null && (!this.Parent.IsExpanded || this.Parent.IsAncestorCollapsed); }
        }

        /// <summary>Whether the children are shown (composites).</summary>
        public virtual bool IsExpanded { get; set; }

        public int Left
        {
            get { return this.bounds.Left; }
        }

        public int Top
        {
            get { return this.bounds.Top; }
        }

        public int Width
        {
            get { return this.bounds.Width; }
        }

        public int Height
        {
            get { return this.bounds.Height; }
        }

        public Rectangle Bounds
        {
            get { return this.bounds; }
        }

        /// <summary>Whether the shape (or the view it stands on) refuses changes.</summary>
        public bool ReadOnly
        {
            // The setter stores only this shape's flag. Reading false back therefore needs every
            // ancestor to be writable too.
            get { return this.readOnly || (this.Parent != null && this.Parent.ReadOnly); }
            set { this.readOnly = value; }
        }

        public ExecutionState ExecutionState
        {
            get { return this.executionState; }
            set
            {
                // Repaints so the execution frame drawn in DrawContent shows up: orange for
                // Running, green for any other state except None.
                this.executionState = value;
                this.Invalidate();
            }
        }

        public Padding Padding { get; set; }

        public Orientation Orientation { get; set; }

        public Dictionary<string, Rectangle> ComponentBounds
        {
            get { return this.componentBounds; }
        }

        public Dictionary<string, int> LayoutConstants
        {
            get { return this.layoutConstants; }
        }

        public virtual decimal ZoomLevel
        {
            // Inherited down the tree, with 1 at a root that has no parent. These settings are
            // virtual so that a root can supply its own values.
            get { return this.Parent != null ? this.Parent.ZoomLevel : 1m; }
        }

        public virtual bool UseCompactLayout
        {
            get { return this.Parent != null && this.Parent.UseCompactLayout; }
        }

        public virtual bool RightToLeft
        {
            get { return this.Parent != null && this.Parent.RightToLeft; }
        }

        public virtual int? MaxDescriptionWidth
        {
            get { return this.Parent != null ? this.Parent.MaxDescriptionWidth : null; }
        }

        public virtual IContainerUI Container
        {
            get { return this.Parent != null ? this.Parent.Container : null; }
        }

        public bool IsSelected
        {
            get { return this.Canvas != null && this.Canvas.SelectionManager.SelectedActivities.Contains(this); }
        }

        public bool IsSelectionFocus
        {
            get { return this.Canvas != null && this.Canvas.SelectionManager.SelectionFocus == this; }
        }

        protected virtual Font NameFont
        {
            // Compact layout ignores the zoom and uses a scale of 1.
            get { return ActivityUIFactory.GetFont(Control.DefaultFont, this.UseCompactLayout ? 1m : this.ZoomLevel, 0); }
        }

        protected virtual Font DescriptionFont
        {
            // The description uses 0.9 of the name's scale; for example, zoom 2 gives 1.8, and
            // compact layout gives 0.9.
            get { return ActivityUIFactory.GetFont(Control.DefaultFont, (this.UseCompactLayout ? 1m : this.ZoomLevel) * 0.9m, 0); }
        }

        protected virtual TextFormatFlags DescriptionFlags
        {
            // WordBreak wraps the description inside its width limit. NoPrefix draws "&" as
            // written instead of as a mnemonic; the name's flags keep it on one line.
            get { return TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix; }
        }

        protected virtual TextFormatFlags NameFlags
        {
            get { return TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix; }
        }

        protected bool IsLayoutSuspended
        {
            // Suspending any ancestor also suspends this shape, so suspending the root defers the
            // whole tree.
            get { return this.layoutSuspended > 0 || (this.Parent != null && this.Parent.IsLayoutSuspended); }
        }

        /// <summary>Set when a layout was asked for while suspended: ResumeLayout then lays out.</summary>
        protected bool UpdateOnResumeLayout { get; set; }

        public ReadOnlyCollection<IActivityUIAdornment> Adornments
        {
            // Callers get a read-only view, so only Initialize changes which adornments exist.
            get { return this.adornments.AsReadOnly(); }
        }

        /// <summary>The adornment marking an invalid activity.</summary>
        protected virtual ValidationAdornment ValidationAdornment { get; private set; }

        /// <summary>
        /// Rounds up to an int; for example, 4.5 becomes 5.
        /// </summary>
        protected static int Ceiling(double value)
        {
            return (int)Math.Ceiling(value);
        }

        public void SuspendLayout(bool suspendDrawing)
        {
            // Calls must be paired with ResumeLayout. Drawing is suspended on the container only
            // when asked and only when a container exists.
            this.layoutSuspended++;
            if (suspendDrawing && this.Container != null)
                this.Container.SuspendDrawing();
        }

        public void ResumeLayout(bool resumeDrawing, bool performLayout)
        {
            // Clamped at zero, so an extra ResumeLayout cannot push the counter negative and
            // swallow a later SuspendLayout.
            this.layoutSuspended = Math.Max(0, this.layoutSuspended - 1);
            if (resumeDrawing && this.Container != null)
                this.Container.ResumeDrawing();
            // Lays out only when the outermost suspension on this shape ends and either the caller
            // asked for it or a layout was deferred here. If an ancestor is still suspended, the
            // root defers the layout again.
            if (this.layoutSuspended == 0 && (performLayout || this.UpdateOnResumeLayout))
            {
                this.UpdateOnResumeLayout = false;
                this.PerformLayout();
            }
        }

        /// <summary>Lays the shape (and its children) out again, from the top of the tree.</summary>
        public void PerformLayout()
        {
            // The layout runs from the root because a shape's size moves its siblings and parents;
            // laying out one subtree would leave them stale.
            ActivityUI root = this;
            while (root.Parent != null)
                root = root.Parent;
            // Initialization comes first, since UpdateLayout reads the layout constants it fills.
            root.EnsureInitialized();
            root.UpdateLayout();
            // Repaints the root's bounds only after the new size is known, and then tells the
            // container that the canvas layout changed.
            root.Invalidate();
            if (root.Container != null)
                root.Container.OnCanvasLayoutChanged();
        }

        internal void EnsureInitialized()
        {
            // The flag is set before Initialize runs, so a call made from inside Initialize does
            // not run it twice.
            if (!this.initialized)
            {
                this.initialized = true;
                this.Initialize();
            }
            // Children are checked on every call, so shapes added to a composite later are
            // initialized before their first layout.
            CompositeActivityUI composite = this as CompositeActivityUI;
            if (composite != null)
                foreach (ActivityUI child in composite.ChildUIs)
                    child.EnsureInitialized();
        }

        /// <summary>Sets the constants, padding and adornments; called once before the first layout.</summary>
        protected virtual void Initialize()
        {
            this.UpdateConstants();
            this.UpdatePadding();
            // Clearing the list first means the adornments are exactly what CreateAdornments
            // returns.
            this.adornments.Clear();
            this.adornments.AddRange(this.CreateAdornments());
        }

        protected virtual void UpdateConstants()
        {
            decimal zoom = this.UseCompactLayout ? 1m : this.ZoomLevel;
            // At zoom 1.5 this gives ImageSize 48, gaps of ceil(4.5) = 5 and 6, space of 24 above
            // and below children, 36 between them, and a description width of 300. Compact layout
            // gives 16, 6, 6 and 8, with the rest at zoom 1.
            this.LayoutConstants["ImageSize"] = this.UseCompactLayout ? 16 : (int)(32 * zoom);
            this.LayoutConstants["ImageToNameGap"] = (int)Math.Ceiling(3 * zoom);
            this.LayoutConstants["HeaderToLinesGap"] = (int)Math.Ceiling(4 * zoom);
            this.LayoutConstants["SpaceAboveChildren"] = this.UseCompactLayout ? 6 : (int)(16 * zoom);
            this.LayoutConstants["SpaceBelowChildren"] = this.UseCompactLayout ? 6 : (int)(16 * zoom);
            this.LayoutConstants["SpaceBetweenChildren"] = this.UseCompactLayout ? 8 : (int)(24 * zoom);
            this.LayoutConstants["DefaultDescriptionWidth"] = (int)(200 * zoom);
        }

        protected virtual void UpdatePadding()
        {
            // For example, zoom 1.3 gives ceil(5.2) = 6 pixels on every side, and compact layout
            // gives 2.
            this.Padding = new Padding(this.UseCompactLayout ? 2 : (int)Math.Ceiling(4 * this.ZoomLevel));
        }

        protected virtual IActivityUIAdornment[] CreateAdornments()
        {
            // UpdateAdornments finds the validation adornment by comparing each adornment with
            // this property, so the two must refer to the same object.
            this.ValidationAdornment = new ValidationAdornment(this);
            return new IActivityUIAdornment[] { this.ValidationAdornment };
        }

        /// <summary>The description and summary shown under the name, as the canvas settings ask.</summary>
        protected string GetDescriptionAndSummary()
        {
            CanvasUIBase canvas = this.Canvas;
            // Without a canvas, both the description and the summary are shown. Otherwise each one
            // follows its canvas setting.
            string description = canvas == null || canvas.ShowActivityDescriptionsByDefault ? this.Activity.Description.Description : null;
            string summary = canvas == null || canvas.ShowActivitySummariesByDefault ? this.Activity.Description.Summary : null;
            // For example, description "A" with summary "B" gives "A", a newline, then "B". Only
            // one of them gives that one alone. Neither gives the summary value, which may be null
            // or empty.
            if (string.IsNullOrEmpty(description))
                return summary;
            return string.IsNullOrEmpty(summary) ? description : description + Environment.NewLine + summary;
        }

        protected Size MeasureText(string text, Size proposedSize, TextFormatFlags flags)
        {
            return this.MeasureText(text, proposedSize, flags, true);
        }

        protected virtual Size MeasureText(string text, Size proposedSize, TextFormatFlags flags, bool useDescriptionFont)
        {
            // Measures with the same font that DrawText will use, so the measured and drawn sizes
            // agree.
            return TextRenderer.MeasureText(text, useDescriptionFont ? this.DescriptionFont : this.NameFont, proposedSize, flags);
        }

        protected virtual int GetNameFontHeight()
        {
            return this.NameFont.Height;
        }

        /// <summary>Lays out the image, the name and the description, one under the other.</summary>
        public virtual void UpdateLayout()
        {
            // While suspended, the layout is only flagged; ResumeLayout runs it later through
            // PerformLayout.
            if (this.IsLayoutSuspended)
            {
                this.UpdateOnResumeLayout = true;
                return;
            }
            int width, height;
            this.LayoutHeader(out width, out height);
            // Only the bottom padding is added to the height, because LayoutHeader's bottom
            // already includes the top padding. Adornments are placed from Left/Top, which this
            // layout does not change.
            this.UpdateAdornments(width + this.Padding.Horizontal, height + this.Padding.Bottom, null);
            this.ApplyLayoutUpdate(width + this.Padding.Horizontal, height + this.Padding.Bottom, null);
        }

        protected void LayoutHeader(out int width, out int bottom)
        {
            this.LayoutHeader(0, out width, out bottom);
        }

        /// <summary>Places Image, Name and Description from the top padding, centred in at least the inner width; gives the width they take and the bottom of the last.</summary>
        protected void LayoutHeader(int innerWidth, out int width, out int bottom)
        {
            // The name is measured with no size limit as a single line; the description wraps at
            // MaxDescriptionWidth, or at DefaultDescriptionWidth when that is null.
            int imageSize = this.LayoutConstants["ImageSize"];
            Size name = this.MeasureText(this.Activity.DisplayName ?? string.Empty, new Size(int.MaxValue, int.MaxValue), this.NameFlags, false);
            // An empty name still takes a full line, so the shape's height does not collapse.
            name.Height = Math.Max(name.Height, this.GetNameFontHeight());
            string description = this.UseCompactLayout ? null : this.GetDescriptionAndSummary();
            int descriptionWidth = this.MaxDescriptionWidth ?? this.LayoutConstants["DefaultDescriptionWidth"];
            Size text = string.IsNullOrEmpty(description) ? Size.Empty : this.MeasureText(description, new Size(descriptionWidth, int.MaxValue), this.DescriptionFlags);
            // With padding 4, image 32, name 80 by 15 and no description, the width is 80. The
            // image goes to (28, 4) and the name to (4, 39), so bottom is 54 and the shape becomes
            // 88 by 58.
            width = Math.Max(innerWidth, Math.Max(imageSize, Math.Max(name.Width, text.Width)));
            int y = this.Padding.Top;
            this.ComponentBounds["Image"] = new Rectangle(this.Padding.Left + (width - imageSize) / 2, y, imageSize, imageSize);
            y += imageSize + this.LayoutConstants["ImageToNameGap"];
            this.ComponentBounds["Name"] = new Rectangle(this.Padding.Left + (width - name.Width) / 2, y, name.Width, name.Height);
            y += name.Height;
            // The description entry is removed rather than left stale, so DrawContent skips the
            // description once its text has gone.
            if (text.IsEmpty)
                this.ComponentBounds.Remove("Description");
            else
            {
                this.ComponentBounds["Description"] = new Rectangle(this.Padding.Left + (width - text.Width) / 2, y, text.Width, text.Height);
                y += text.Height;
            }
            bottom = y;
        }

        /// <summary>Takes the new size, moves the children to their locations (relative to this shape) and places the adornments.</summary>
        protected virtual void ApplyLayoutUpdate(int width, int height, object additionalData)
        {
            // Only the size changes here; the location is left for MoveTo.
            this.bounds.Size = new Size(width, height);
            Point[] childLocations = additionalData as Point[];
            CompositeActivityUI composite = this as CompositeActivityUI;
            // Child locations are relative to this shape and are paired with children by index.
            // Extra entries on either side are ignored, and the null passed by UpdateLayout moves
            // no child.
            if (composite != null && childLocations != null)
                for (int i = 0; i < childLocations.Length && i < composite.ChildUIs.Count; i++)
                    composite.ChildUIs[i].MoveTo(this.Left + childLocations[i].X, this.Top + childLocations[i].Y);
        }

        /// <summary>Moves the shape, and everything in it, to the point.</summary>
        internal void MoveTo(int left, int top)
        {
            // For example, moving from (10, 20) to (15, 18) gives a shift of (5, -2), and a child
            // at (30, 50) goes to (35, 48). A move to the current place returns at once.
            int dx = left - this.bounds.Left, dy = top - this.bounds.Top;
            if (dx == 0 && dy == 0)
                return;
            this.bounds.Location = new Point(left, top);
            CompositeActivityUI composite = this as CompositeActivityUI;
            if (composite != null)
                foreach (ActivityUI child in composite.ChildUIs)
                    child.MoveTo(child.Left + dx, child.Top + dy);
            // Adornment bounds are in canvas coordinates, so they shift by the same amount as the
            // shape.
            foreach (IActivityUIAdornment adornment in this.adornments)
            {
                Rectangle r = adornment.Bounds;
                r.Offset(dx, dy);
                adornment.Bounds = r;
            }
            // Drop zones of composite shapes shift with the rest.
            composite?.OffsetDropZones(dx, dy);
        }

        protected virtual void UpdateAdornments(int width, int height, object additionalData)
        {
            // Compact layout uses 12 pixels; otherwise the size is ceil(16 × zoom), which is 20 at
            // zoom 1.25.
            int size = this.UseCompactLayout ? 12 : (int)Math.Ceiling(16 * this.ZoomLevel);
            foreach (IActivityUIAdornment adornment in this.adornments)
            {
                if (adornment == this.ValidationAdornment)
                {
                    adornment.Bounds = this.GetValidationAdornmentBounds(width, height, size, size);
                    // The validation adornment is placed every time but shown only while the
                    // activity is invalid; other adornments work out their own bounds.
                    adornment.Visible = !this.Activity.IsValid;
                }
                else
                    adornment.Bounds = adornment.GetBounds(width, height, size);
            }
        }

        /// <summary>Where the validation adornment stands: at the right of the image (left when right to left).</summary>
        protected virtual Rectangle GetValidationAdornmentBounds(int width, int height, int adornmentWidth, int adornmentHeight)
        {
            Rectangle image;
            // Before the first layout there is no image entry, and an empty rectangle is returned.
            if (!this.ComponentBounds.TryGetValue("Image", out image))
                return Rectangle.Empty;
            // For example, a shape at (100, 200) with its image at (28, 4) and 32 wide, with a
            // size of 16, gives (160, 204). Right to left gives x 12, so (112, 204).
            int x = this.RightToLeft ? image.Left - adornmentWidth : image.Right;
            return new Rectangle(this.Left + x, this.Top + image.Top, adornmentWidth, adornmentHeight);
        }

        public bool IsPointWithinBounds(Point point)
        {
            return this.bounds.Contains(point);
        }

        /// <summary>The shape under the point: the deepest one whose bounds hold it, else null.</summary>
        public virtual IActivityUI GetActivityAtPoint(Point point)
        {
            // The base shape has no children to search, so it answers with itself or null. Bounds
            // and point are both in canvas coordinates.
            return this.IsPointWithinBounds(point) ? this : null;
        }

        public void Invalidate()
        {
            this.Invalidate(this.bounds);
        }

        public void Invalidate(Rectangle rectangle)
        {
            // A shape with no container, or an empty rectangle such as the all-zero bounds before
            // the first layout, repaints nothing.
            if (this.Container != null && !rectangle.IsEmpty)
                this.Container.Invalidate(rectangle);
        }

        /// <summary>Draws the shape, its lines and children, and its adornments.</summary>
        public virtual void Draw(Graphics g)
        {
            this.DrawContent(g);
            this.DrawAdornments(g);
        }

        /// <summary>The part of the shape (canvas coordinates), or empty.</summary>
        protected Rectangle GetComponentBounds(string name)
        {
            Rectangle r;
            // A missing part gives Rectangle.Empty, which callers use to skip drawing it.
            if (!this.ComponentBounds.TryGetValue(name, out r))
                return Rectangle.Empty;
            r.Offset(this.Left, this.Top);
            return r;
        }

        /// <summary>Draws the background, the hot and selection marks, the image, the name and the description.</summary>
        protected virtual void DrawContent(Graphics g)
        {
            // Order matters: each step draws over the one before, so the image and the text end up
            // above the hot, selection and execution marks.
            this.DrawBackground(g);
            if (this.Canvas != null && this.Canvas.HotActivity == this)
                this.DrawHotIndicator(g);
            if (this.IsSelected)
                this.DrawSelectionIndicator(g);
            // The frame surrounds the image and the name together, with 4 pixels of margin on
            // every side.
            if (this.ExecutionState != ExecutionState.None)
                using (Pen pen = new Pen(this.ExecutionState == ExecutionState.Running ? Color.Orange : Color.Green, 2))
                    g.DrawRectangle(pen, Rectangle.Inflate(Rectangle.Union(this.GetComponentBounds("Image"), this.GetComponentBounds("Name")), 4, 4));
            bool enabled = this.Enabled;
            Rectangle r = this.GetComponentBounds("Image");
            if (!r.IsEmpty)
                using (Image image = ActivityUIFactory.GetActivityImage(this.Activity, this.UseCompactLayout ? 0.5m : this.ZoomLevel, !enabled))
                    this.DrawImage(g, image, r);
            r = this.GetComponentBounds("Name");
            if (!r.IsEmpty)
                this.DrawText(g, this.Activity.DisplayName, r, enabled ? SystemColors.ControlText : SystemColors.GrayText, this.NameFlags, false);
            r = this.GetComponentBounds("Description");
            if (!r.IsEmpty)
                this.DrawText(g, this.GetDescriptionAndSummary(), r, SystemColors.GrayText, this.DescriptionFlags, true);
        }

        protected virtual void DrawBackground(Graphics g)
        {
        }

        /// <summary>Marks the shape under the mouse.</summary>
        protected virtual void DrawHotIndicator(Graphics g)
        {
            Rectangle r = Rectangle.Union(this.GetComponentBounds("Image"), this.GetComponentBounds("Name"));
            r.Inflate(2, 2);
            g.DrawRectangle(SystemPens.ControlLight, r);
        }

        /// <summary>Marks the selected shape (the focus in the highlight colour).</summary>
        protected virtual void DrawSelectionIndicator(Graphics g)
        {
            Rectangle r = Rectangle.Union(this.GetComponentBounds("Image"), this.GetComponentBounds("Name"));
            DrawingUtil.DrawFocusRectangle(g, Rectangle.Inflate(r, 2, 2), this.IsSelectionFocus ? SystemColors.Highlight : SystemColors.ControlDark, true);
        }

        protected virtual void DrawImage(Graphics g, Image image, Rectangle bounds)
        {
            g.DrawImage(image, bounds);
        }

        protected virtual void DrawText(Graphics g, string text, Rectangle bounds, Color foreColor, TextFormatFlags flags, bool useDescriptionFont)
        {
            TextRenderer.DrawText(g, text, useDescriptionFont ? this.DescriptionFont : this.NameFont, bounds, foreColor, flags);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>Reads the state of the shape the user chose (expanded or not).</summary>
        public void ReadXml(XmlReader reader)
        {
            // A missing attribute leaves IsExpanded as it was, which is true from the constructor.
            string expanded = reader.GetAttribute("Expanded");
            if (expanded != null)
                this.IsExpanded = XmlConvert.ToBoolean(expanded);
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only the expanded state is saved; layout and selection are rebuilt rather than
            // stored.
            writer.WriteAttributeString("Expanded", XmlConvert.ToString(this.IsExpanded));
        }

        protected virtual void DrawAdornments(Graphics g)
        {
            foreach (IActivityUIAdornment adornment in this.adornments)
                if (adornment.Visible)
                    adornment.Draw(g);
        }

        /// <summary>Draws the shape on the minimap: its image as a block, at the scale, from the origin of the bounds.</summary>
        public virtual void DrawMinimap(Graphics g, decimal scale, Rectangle bounds)
        {
            Rectangle r;
            // Only the image is drawn, scaled from canvas coordinates and offset by the minimap's
            // origin. Width and height are at least 1, so tiny shapes stay visible.
            if (this.ComponentBounds.TryGetValue("Image", out r))
                g.FillRectangle(SystemBrushes.ControlDark, bounds.X + DrawingUtil.ScaleValue(scale, this.Left + r.X), bounds.Y + DrawingUtil.ScaleValue(scale, this.Top + r.Y),
                    Math.Max(1, DrawingUtil.ScaleValue(scale, r.Width)), Math.Max(1, DrawingUtil.ScaleValue(scale, r.Height)));
        }

        /// <summary>The zoom level changed: constants and padding follow it.</summary>
        protected virtual void OnZoomLevelChanged(decimal oldZoomLevel, decimal newZoomLevel)
        {
            // Only the constants and padding are updated here; the caller still has to lay out
            // again for the sizes to change.
            this.UpdateConstants();
            this.UpdatePadding();
        }

        protected virtual void OnRightToLeftChanged()
        {
        }


        /// <summary>Tells the shape and those in it that the zoom level or the reading order changed.</summary>
        internal void NotifyViewChanged(decimal oldZoomLevel, decimal newZoomLevel, bool rightToLeftChanged)
        {
            // One call reports either a change in reading order or a change in zoom, never both.
            // The same notice then goes to every child.
            if (rightToLeftChanged)
                this.OnRightToLeftChanged();
            else
                this.OnZoomLevelChanged(oldZoomLevel, newZoomLevel);
            CompositeActivityUI composite = this as CompositeActivityUI;
            if (composite != null)
                foreach (ActivityUI child in composite.ChildUIs)
                    child.NotifyViewChanged(oldZoomLevel, newZoomLevel, rightToLeftChanged);
        }

        public virtual object GetService(Type serviceType)
        {
            return this.Parent != null ? this.Parent.GetService(serviceType) : null;
        }

        public virtual void Dispose()
        {
            // Detaching the handler stops summary changes on the proxy from laying out a disposed
            // shape. Children are disposed with it.
            this.Activity.Description.SummaryChanged -= this.HandleSummaryChanged;
            CompositeActivityUI composite = this as CompositeActivityUI;
            if (composite != null)
                foreach (ActivityUI child in composite.ChildUIs)
                    child.Dispose();
        }
    }
}
