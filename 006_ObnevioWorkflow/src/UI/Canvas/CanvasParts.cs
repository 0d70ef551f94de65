using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>A place of a composite shape where an activity can be dropped: at Index among its children.</summary>
    public interface IDropZone
    {
        ICompositeActivityUI Target { get; }

        int Index { get; }

        /// <summary>Where the zone stands (canvas coordinates).</summary>
        Rectangle Bounds { get; set; }

        /// <summary>What to redraw when the zone is shown or hidden.</summary>
        Rectangle InvalidateBounds { get; }

        /// <summary>Draws the zone while something is dragged; currentlySnappedTo when the drop would land in it.</summary>
        void DrawActive(Graphics g, bool currentlySnappedTo);
    }

    /// <summary>Brushes of the canvas.</summary>
    public static class CanvasTheme
    {
        private static SolidBrush dropZoneLineBrush;

        public static Brush ActivityDropZoneLineBrush
        {
            get { return dropZoneLineBrush = DrawingUtil.CheckBrush(dropZoneLineBrush, Theme.UseSafeWindowsColors ? SystemColors.Highlight : Color.FromArgb(60, 140, 220)); }
        }
    }

    /// <summary>Makes the shapes of activities (from the ActivityUI attribute of their proxy class), their fonts and images.</summary>
    public static class ActivityUIFactory
    {
        private static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

        /// <summary>The shape of the activity: the class its ActivityUI attribute names, else the plain or composite shape.</summary>
        public static ActivityUI CreateActivityUI(IActivityProxyEx activity)
        {
            ActivityUIAttribute attribute = (ActivityUIAttribute)Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityUIAttribute), true);
            if (attribute != null)
                return (ActivityUI)Activator.CreateInstance(attribute.Type, activity);
            ICompositeActivityProxyEx composite = activity as ICompositeActivityProxyEx;
            return composite != null ? new CompositeActivityUI(composite) : new ActivityUI(activity);
        }

        /// <summary>The printable shape of the activity (the PrintableActivityUI attribute of its shape class), at the printer's resolution.</summary>
        public static ActivityUI CreatePrintableActivityUI(IActivityProxyEx child, float dpiX, float dpiY)
        {
            ActivityUI ui = CreateActivityUI(child);
            PrintableActivityUIAttribute attribute = (PrintableActivityUIAttribute)Attribute.GetCustomAttribute(ui.GetType(), typeof(PrintableActivityUIAttribute), false);
            if (attribute == null)
                return ui;
            ui.Dispose();
            ActivityUI printable = (ActivityUI)Activator.CreateInstance(attribute.Type, child);
            IPrintableActivityUI dpi = printable as IPrintableActivityUI;
            if (dpi != null)
            {
                dpi.DpiX = dpiX;
                dpi.DpiY = dpiY;
            }
            return printable;
        }

        /// <summary>The font at the zoom level (and printer resolution, when dpi is above 0); one shared object per size.</summary>
        public static Font GetFont(Font font, decimal zoomLevel, float dpi)
        {
            float size = font.SizeInPoints * (float)zoomLevel * (dpi > 0 ? 96f / dpi : 1f);
            string key = font.FontFamily.Name + "|" + font.Style + "|" + size;
            Font made;
            if (!fonts.TryGetValue(key, out made))
                fonts.Add(key, made = new Font(font.FontFamily, Math.Max(1f, size), font.Style, GraphicsUnit.Point));
            return made;
        }

        /// <summary>The image of the activity type: a blank placeholder, greyed when disabled.</summary>
        public static Image GetActivityImage(Type type, decimal zoomLevel, bool disabled = false)
        {
            int size = Math.Max(1, (int)(32 * zoomLevel));
            Bitmap image = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(image))
            using (Pen pen = new Pen(disabled ? SystemColors.GrayText : SystemColors.ControlDark))
            {
                g.FillRectangle(disabled ? SystemBrushes.Control : SystemBrushes.Window, 0, 0, size - 1, size - 1);
                g.DrawRectangle(pen, 0, 0, size - 1, size - 1);
            }
            return image;
        }

        public static Image GetActivityImage(IActivityProxyEx activity, decimal zoomLevel, bool disabled)
        {
            return GetActivityImage(activity.GetType(), zoomLevel, disabled);
        }
    }
}

namespace Obnevio.Workflow.UI.DropZones
{
    /// <summary>A drop zone drawn as a round anchor with a plus in the middle of its bounds.</summary>
    public class AnchorDropZone : IDropZone
    {
        public AnchorDropZone(ICompositeActivityUI target, int index)
        {
            this.Target = target;
            this.Index = index;
        }

        public ICompositeActivityUI Target { get; private set; }

        public int Index { get; private set; }

        public Rectangle Bounds { get; set; }

        public virtual Rectangle InvalidateBounds
        {
            get { return this.Bounds; }
        }

        protected bool UseCompactLayout
        {
            get { return this.Target is ActivityUI && ((ActivityUI)this.Target).UseCompactLayout; }
        }

        protected static int Ceiling(double value)
        {
            return (int)Math.Ceiling(value);
        }

        public virtual void DrawActive(Graphics g, bool currentlySnappedTo)
        {
            const int radius = 8;
            Rectangle bounds = this.Bounds;
            int x = bounds.X + Ceiling(bounds.Width / 2.0) - 1, y = bounds.Y + bounds.Height / 2;
            Rectangle circle = new Rectangle(x - radius, y - radius, 2 * radius, 2 * radius);
            g.FillEllipse(currentlySnappedTo ? CanvasTheme.ActivityDropZoneLineBrush : SystemBrushes.Window, circle);
            using (Pen pen = new Pen(currentlySnappedTo ? SystemColors.Window : ((SolidBrush)CanvasTheme.ActivityDropZoneLineBrush).Color, 2))
            {
                g.DrawLine(pen, x - radius / 2, y, x + radius / 2, y);
                g.DrawLine(pen, x, y - radius / 2, x, y + radius / 2);
            }
        }
    }
}

namespace Obnevio.Workflow.UI.Adornments
{
    /// <summary>Something drawn over a shape (validation mark, expand/collapse box); Bounds in canvas coordinates.</summary>
    public interface IActivityUIAdornment
    {
        bool Visible { get; set; }

        Rectangle Bounds { get; set; }

        /// <summary>Where the adornment stands for a shape laid out at the size.</summary>
        Rectangle GetBounds(int width, int height, int size);

        void Draw(Graphics g);

        /// <summary>The user clicked the adornment; true when it handled the click.</summary>
        bool OnClick();
    }

    /// <summary>What the adornments share: whether they show.</summary>
    public abstract class AdornmentBase
    {
        public bool Visible { get; set; }
    }

    /// <summary>A red mark beside an activity that has validation errors; clicking it selects the activity.</summary>
    public class ValidationAdornment : AdornmentBase, IActivityUIAdornment
    {
        public ValidationAdornment(ActivityUI owner)
        {
            this.Owner = owner;
            this.Visible = true;
        }

        public ActivityUI Owner { get; private set; }

        public Rectangle Bounds { get; set; }

        public Rectangle GetBounds(int width, int height, int size)
        {
            return this.Bounds;
        }

        public void Draw(Graphics g)
        {
            if (this.Bounds.IsEmpty)
                return;
            g.FillEllipse(Brushes.Red, this.Bounds);
            TextRenderer.DrawText(g, "!", Control.DefaultFont, this.Bounds, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        public bool OnClick()
        {
            CanvasUIBase canvas = this.Owner.Canvas;
            if (canvas == null)
                return false;
            canvas.SelectionManager.SelectActivity(this.Owner.Activity, true);
            return true;
        }
    }

    /// <summary>The box at the right of a composite's name that shows (-) or hides (+) its children.</summary>
    public class ExpandCollapseAdornment : AdornmentBase, IActivityUIAdornment
    {
        private readonly CompositeActivityUI owner;

        public ExpandCollapseAdornment(CompositeActivityUI owner)
        {
            this.owner = owner;
            this.Visible = true;
        }

        public Rectangle Bounds { get; set; }

        public Rectangle GetBounds(int width, int height, int size)
        {
            Rectangle name;
            if (!this.owner.ComponentBounds.TryGetValue("Name", out name))
                return Rectangle.Empty;
            int box = Math.Max(9, size * 9 / 16);
            int x = this.owner.RightToLeft ? name.Left - box - 4 : name.Right + 4;
            return new Rectangle(this.owner.Left + x, this.owner.Top + name.Top + (name.Height - box) / 2, box, box);
        }

        public void Draw(Graphics g)
        {
            Rectangle r = this.Bounds;
            if (r.IsEmpty)
                return;
            g.FillRectangle(SystemBrushes.Window, r);
            g.DrawRectangle(SystemPens.ControlDark, r);
            int y = r.Top + r.Height / 2, x = r.Left + r.Width / 2;
            g.DrawLine(SystemPens.ControlText, r.Left + 2, y, r.Right - 2, y);
            if (!this.owner.IsExpanded)
                g.DrawLine(SystemPens.ControlText, x, r.Top + 2, x, r.Bottom - 2);
        }

        public bool OnClick()
        {
            this.owner.IsExpanded = !this.owner.IsExpanded;
            this.owner.PerformLayout();
            return true;
        }
    }
}

namespace Obnevio.Workflow.UI.Drawing
{
    /// <summary>Brushes of the minimap.</summary>
    public static class MinimapTheme
    {
        private static SolidBrush start, finish;

        public static Brush StartIndicatorBrush
        {
            get { return start = DrawingUtil.CheckBrush(start, Color.FromArgb(40, 160, 60)); }
        }

        public static Brush FinishIndicatorBrush
        {
            get { return finish = DrawingUtil.CheckBrush(finish, Color.FromArgb(200, 40, 40)); }
        }
    }
}
