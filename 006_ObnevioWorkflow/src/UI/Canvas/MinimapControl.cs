/*
 * Draws a scaled-down copy of another control's workflow canvas, frames the part that control
 * currently shows, and scrolls that control when clicked. The minimap subscribes to the followed
 * control's Paint event, so every repaint there repaints the minimap too. Drawing and clicks both
 * go through MinimapScale, which is 0 while there is nothing to show.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The minimap tool window: the canvas of the control it follows, drawn small enough to fit,
    /// with the part in view framed; a click scrolls the canvas to that point.
    /// </summary>
    public class MinimapControl : BackendUserControl
    {
        private WorkflowUIControl target;

        public MinimapControl()
        {
            this.DoubleBuffered = true;
            this.BackColor = SystemColors.Window;
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>The canvas control shown (null: none).</summary>
        public WorkflowUIControl Target
        {
            get { return this.target; }
            set
            {
                // The handler is removed from the previous control before the new control gets it,
                // so a control that is no longer followed stops repainting the minimap.
                if (this.target != null)
                    this.target.Paint -= this.HandleTargetPaint;
                this.target = value;
                if (value != null)
                    value.Paint += this.HandleTargetPaint;
                this.Invalidate();
            }
        }

        private CanvasUIBase Canvas
        {
            get { return this.target == null ? null : this.target.WorkflowUI as CanvasUIBase; }
        }

        private decimal MinimapScale
        {
            get
            {
                CanvasUIBase canvas = this.Canvas;
                if (canvas == null || canvas.Width == 0 || canvas.Height == 0)
                    return 0m;
                // Capped at 1, so a small canvas is never enlarged. Example: a 2000×1000 canvas in
                // a 200×150 minimap gives min(1, 0.1, 0.15) = 0.1.
                return Math.Min(1m, Math.Min((decimal)this.ClientSize.Width / canvas.Width, (decimal)this.ClientSize.Height / canvas.Height));
            }
        }

        private void HandleTargetPaint(object sender, PaintEventArgs e)
        {
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            decimal scale = this.MinimapScale;
            if (scale == 0m)
                return;
            this.Canvas.DrawMinimap(e.Graphics, scale, this.ClientRectangle);
            // The view rectangle is in canvas coordinates: the followed control's scroll offset (0
            // for a hidden bar) and its client size.
            Rectangle view = new Rectangle(this.target.EffectiveHorizontalScrollBarValue, this.target.EffectiveVerticalScrollBarValue, this.target.ClientSize.Width, this.target.ClientSize.Height);
            // One pixel is taken off width and height because DrawRectangle with a 1-pixel pen
            // covers one pixel more than the given width and height.
            e.Graphics.DrawRectangle(SystemPens.Highlight, DrawingUtil.ScaleValue(scale, view.X), DrawingUtil.ScaleValue(scale, view.Y),
                DrawingUtil.ScaleValue(scale, view.Width) - 1, DrawingUtil.ScaleValue(scale, view.Height) - 1);
        }

        /// <summary>Centres the canvas's view on the point clicked.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            decimal scale = this.MinimapScale;
            if (scale == 0m)
                return;
            // Dividing by the scale turns the click into canvas coordinates, and subtracting half
            // the visible size centres that point. At scale 0.1 a click at y 40 asks for 400 less
            // half the height. CanvasScrollBar's setter clamps results outside the range.
            this.target.VerticalScrollBar.Value = (int)(e.Y / scale) - this.target.ClientSize.Height / 2;
            this.target.HorizontalScrollBar.Value = (int)(e.X / scale) - this.target.ClientSize.Width / 2;
            this.target.Invalidate();
        }
    }
}
