using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.UI
{
    /// <summary>What a click on an image control does: choose subjects (SelectMode) or drag the image (PanMode).</summary>
    public enum ImageControlMode
    {
        SelectMode,
        PanMode,
    }

    /// <summary>
    /// Shows an image at a zoom factor, scrolled (or centered when smaller than the control); in pan mode the
    /// image is dragged. Subjects drawn over the image (ImageSubjectCollection.AttachEvents) are placed by
    /// ImageTopLeft, the image point at the control's top-left corner.
    /// </summary>
    public class ImageControl : Panel
    {
        private Image image;
        private double zoomFactor = 1;
        private Point dragStart;

        public ImageControl()
        {
            this.AutoScroll = true;
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.Selectable, true);
            this.TabStop = true;
        }

        /// <summary>Raised when the zoom factor changes.</summary>
        public event EventHandler ZoomFactorChanged;

        public Image Image
        {
            get { return this.image; }
            set { this.image = value; this.UpdateScrollSize(); }
        }

        public double ZoomFactor
        {
            get { return this.zoomFactor; }
            set
            {
                this.zoomFactor = value;
                this.UpdateScrollSize();
                this.ZoomFactorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The zoom factor at which the whole image fits in the control (1 without an image).</summary>
        public double ZoomFactorFit
        {
            get { return this.image == null ? 1 : Math.Min((double)this.ClientSize.Width / this.image.Width, (double)this.ClientSize.Height / this.image.Height); }
        }

        public bool CenterImage { get; set; }

        public bool RightToLeftLayout { get; set; }

        public ImageControlMode ControlMode { get; private set; }

        public void SetControlMode(ImageControlMode mode)
        {
            this.ControlMode = mode;
            this.Cursor = mode == ImageControlMode.PanMode ? Cursors.Hand : Cursors.Arrow;
        }

        /// <summary>The image point (at the zoom factor) that lies at the control's top-left corner.</summary>
        public Point ImageTopLeft
        {
            get
            {
                Size scaled = this.ScaledSize;
                int x = this.CenterImage && scaled.Width < this.ClientSize.Width ? -(this.ClientSize.Width - scaled.Width) / 2 : -this.AutoScrollPosition.X;
                int y = this.CenterImage && scaled.Height < this.ClientSize.Height ? -(this.ClientSize.Height - scaled.Height) / 2 : -this.AutoScrollPosition.Y;
                return new Point(x, y);
            }
        }

        private Size ScaledSize
        {
            get { return this.image == null ? Size.Empty : new Size((int)(this.image.Width * this.zoomFactor), (int)(this.image.Height * this.zoomFactor)); }
        }

        private void UpdateScrollSize()
        {
            this.AutoScrollMinSize = this.ScaledSize;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.image != null)
            {
                Point topLeft = this.ImageTopLeft;
                Size scaled = this.ScaledSize;
                e.Graphics.DrawImage(this.image, -topLeft.X, -topLeft.Y, scaled.Width, scaled.Height);
            }
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            this.dragStart = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.ControlMode == ImageControlMode.PanMode && e.Button == MouseButtons.Left)
            {
                Point scroll = new Point(-this.AutoScrollPosition.X - (e.X - this.dragStart.X), -this.AutoScrollPosition.Y - (e.Y - this.dragStart.Y));
                this.AutoScrollPosition = scroll;
                this.dragStart = e.Location;
                this.Invalidate();
            }
            base.OnMouseMove(e);
        }
    }

    /// <summary>
    /// The subjects of one image (e.g. the fields of a PDF page): drawn over the image control they are attached to,
    /// chosen there with the mouse in select mode (a click chooses the subject hit, Ctrl+click adds or removes it),
    /// resized with its zoom factor.
    /// </summary>
    internal class ImageSubjectCollection : Collection<ImageSubject>, IDisposable
    {
        private ImageControl host, zoomHost;

        public ImageSubject FocusedSubject { get; private set; }

        /// <summary>The names of the subjects chosen.</summary>
        public ReadOnlyCollection<string> SelectedSubjects
        {
            get { return this.Where(s => s.Selected).Select(s => s.GetSubjectName()).ToList().AsReadOnly(); }
        }

        /// <summary>Chooses the subjects of the names (and no other); the focused one is that of focusedName, if any.</summary>
        public void SetSelectedSubjects(IEnumerable<string> names, string focusedName)
        {
            HashSet<string> chosen = new HashSet<string>(names ?? Enumerable.Empty<string>());
            foreach (ImageSubject subject in this)
                subject.Selected = chosen.Contains(subject.GetSubjectName());
            this.FocusedSubject = this.FirstOrDefault(s => s.GetSubjectName() == focusedName);
        }

        public void AttachEvents(ImageControl host)
        {
            this.DetachEvents();
            this.host = host;
            host.Paint += this.HandlePaint;
            host.MouseDown += this.HandleMouseDown;
            this.UpdateBounds(host);
        }

        public void DetachEvents()
        {
            if (this.host == null)
                return;
            this.host.Paint -= this.HandlePaint;
            this.host.MouseDown -= this.HandleMouseDown;
            this.host = null;
        }

        public void AttachZoomFactorChangedEvent(ImageControl host)
        {
            if (this.zoomHost != null)
                this.zoomHost.ZoomFactorChanged -= this.HandleZoomFactorChanged;
            this.zoomHost = host;
            host.ZoomFactorChanged += this.HandleZoomFactorChanged;
            this.UpdateBounds(host);
        }

        private void UpdateBounds(ImageControl control)
        {
            foreach (ImageSubject subject in this)
                subject.UpdateBound(control.ZoomFactor);
        }

        private void HandleZoomFactorChanged(object sender, EventArgs e)
        {
            this.UpdateBounds((ImageControl)sender);
        }

        private void HandlePaint(object sender, PaintEventArgs e)
        {
            Point topLeft = this.host.ImageTopLeft;
            foreach (ImageSubject subject in this)
                subject.DrawSubject(e.Graphics, topLeft.X, topLeft.Y, subject == this.FocusedSubject);
        }

        private void HandleMouseDown(object sender, MouseEventArgs e)
        {
            if (this.host.ControlMode != ImageControlMode.SelectMode || e.Button != MouseButtons.Left)
                return;
            Point topLeft = this.host.ImageTopLeft;
            ImageSubject hit = this.FirstOrDefault(s => s.IsHit(e.X, e.Y, topLeft.X, topLeft.Y));
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                if (hit != null)
                    hit.Selected = !hit.Selected;
            }
            else
            {
                foreach (ImageSubject subject in this)
                    subject.Selected = subject == hit;
            }
            this.FocusedSubject = hit;
            this.host.Invalidate();
        }

        public void Dispose()
        {
            this.DetachEvents();
            if (this.zoomHost != null)
                this.zoomHost.ZoomFactorChanged -= this.HandleZoomFactorChanged;
            foreach (ImageSubject subject in this)
                subject.Dispose();
        }
    }
}
