using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>A context menu drawn with the renderer that the application's theme chose.</summary>
    public class ThemedContextMenuStrip : ContextMenuStrip
    {
        public ThemedContextMenuStrip()
        {
            if (DefaultRenderer != null) this.Renderer = DefaultRenderer;
        }

        public ThemedContextMenuStrip(IContainer container) : this()
        {
            container.Add(this);
        }

        /// <summary>The renderer every new menu of this kind takes; null for the system one.</summary>
        public static ToolStripRenderer DefaultRenderer { get; set; }
    }

    /// <summary>A tool strip drawn with the renderer that the application's theme chose.</summary>
    public class ThemedToolStrip : ToolStrip
    {
        public ThemedToolStrip()
        {
            if (DefaultRenderer != null) this.Renderer = DefaultRenderer;
        }

        public static ToolStripRenderer DefaultRenderer { get; set; }
    }

    /// <summary>A context menu that opens mirrored for right-to-left controls.</summary>
    public class RtlContextMenu : ContextMenuStrip
    {
        public RtlContextMenu()
        {
            if (DefaultRenderer != null) this.Renderer = DefaultRenderer;
        }

        public static ToolStripRenderer DefaultRenderer { get; set; }

        protected override void OnOpening(CancelEventArgs e)
        {
            if (SourceControl != null) RightToLeft = SourceControl.RightToLeft;
            base.OnOpening(e);
        }
    }

    /// <summary>The context menu of the product's list and tree controls.</summary>
    public class LfContextMenuStrip : RtlContextMenu
    {
        public LfContextMenuStrip()
        {
            if (DefaultRenderer != null) this.Renderer = DefaultRenderer;
        }

        public new static ToolStripRenderer DefaultRenderer { get; set; }
    }

    /// <summary>Colours and borders of a title bar drawn by TitleBarRenderer.</summary>
    public interface ITitleBarRendererSupportable
    {
        Color BackColor { get; }
        Color GradientColor { get; }
        LinearGradientMode GradientMode { get; }
        Color BorderColor { get; }
        int BorderWidth { get; }
    }

    /// <summary>Keys under which title bar renderers cache their brushes and pens.</summary>
    public static class TitleBarRenderer
    {
        public struct CachedBrush : IEquatable<CachedBrush>
        {
            private readonly Rectangle bounds;
            private readonly Color color, gradient;
            private readonly LinearGradientMode mode;

            public CachedBrush(Rectangle bounds, Color color, Color gradient, LinearGradientMode mode)
            {
                this.bounds = bounds;
                this.color = color;
                this.gradient = gradient;
                this.mode = mode;
            }

            public bool Equals(CachedBrush other)
            {
                return bounds == other.bounds && color.ToArgb() == other.color.ToArgb() && gradient.ToArgb() == other.gradient.ToArgb() && mode == other.mode;
            }

            public override bool Equals(object obj) { return obj is CachedBrush && Equals((CachedBrush)obj); }

            public override int GetHashCode() { return bounds.GetHashCode() ^ color.ToArgb() ^ (gradient.ToArgb() * 31) ^ (int)mode; }
        }

        public struct CachedPen : IEquatable<CachedPen>
        {
            private readonly Color color;
            private readonly int width;

            public CachedPen(Color color, int width)
            {
                this.color = color;
                this.width = width;
            }

            public bool Equals(CachedPen other) { return color.ToArgb() == other.color.ToArgb() && width == other.width; }

            public override bool Equals(object obj) { return obj is CachedPen && Equals((CachedPen)obj); }

            public override int GetHashCode() { return color.ToArgb() ^ width; }
        }
    }
}
