/*
 * Draws a flat button entirely by hand: background, optional border, image, text and focus
 * rectangle all come from OnPaint, driven by hot and pressed flags that the mouse handlers set and
 * clear and that each change repaints. When disabled, the image is drawn from DisabledImage if
 * set, otherwise through a colour matrix chosen by DisabledStyle and scaled by DisabledAlpha, or
 * left out for Hidden. ValidationButton builds on it to show an error or warning sign whose tool
 * tip carries the message, and can hide itself while the message is empty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// A borderless image button: it shows a hot and a pressed background, a border when asked,
    /// and draws its image faded (DisabledStyle) when disabled.
    /// </summary>
    public class FlatButton : Button
    {
        /// <summary>
        /// Only Alpha, Tint and ColorAlpha get their own matrices; Normal and Accessible share the
        /// default grey-and-lighten matrix, and Hidden skips the image.
        /// </summary>
        public enum DisabledDrawStyle
        {
            Normal,
            Hidden,
            Alpha,
            ColorAlpha,
            Tint,
            Accessible,
        }

        /// <summary>
        /// pressed is set only by the left button and cleared on release or when the mouse leaves,
        /// so dragging off the button drops the pressed look.
        /// </summary>
        private bool hot, pressed, rightToLeftLayout;
        /// <summary>
        /// Blocks a nested pass if the extra Click leads back into the double-click handler.
        /// </summary>
        private bool pendingDouble;

        public FlatButton()
        {
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderSize = 0;
            this.HotColor = SystemColors.ControlLight;
            this.PressedColor = SystemColors.ControlDark;
            this.BorderColor = SystemColors.ControlDark;
            // DisabledAlpha is on a 0–255 scale and is divided by 255 when drawing; 128 gives
            // about 0.5 opacity.
            this.DisabledAlpha = 128;
            this.DisabledStyle = DisabledDrawStyle.Alpha;
            // UserPaint hands all drawing to OnPaint; double buffering keeps the repaint on each
            // hover change from flickering, and SupportsTransparentBackColor lets BackColor be
            // Transparent.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public Color HotColor { get; set; }

        public Color PressedColor { get; set; }

        public Color BorderColor { get; set; }

        public bool DrawBorder { get; set; }

        public bool StretchImage { get; set; }

        public int DisabledAlpha { get; set; }

        public DisabledDrawStyle DisabledStyle { get; set; }

        /// <summary>The image shown while disabled; made from Image by DisabledStyle when not set.</summary>
        public Image DisabledImage { get; set; }

        /// <summary>A double click counts as two clicks instead of a click and a double click.</summary>
        public bool TreatDoubleClicksAsTwoSingleClicks { get; set; }

        public bool RightToLeftLayout
        {
            get { return this.rightToLeftLayout; }
            // Repaints because the setting moves the image when there is text.
            set { this.rightToLeftLayout = value; this.Invalidate(); }
        }

        /// <summary>Whether the mouse is over the button.</summary>
        public bool IsHot
        {
            get { return this.hot; }
        }

        protected override void OnMouseEnter(EventArgs e) { this.hot = true; this.Invalidate(); base.OnMouseEnter(e); }

        protected override void OnMouseLeave(EventArgs e) { this.hot = false; this.pressed = false; this.Invalidate(); base.OnMouseLeave(e); }

        protected override void OnMouseDown(MouseEventArgs mevent) { if (mevent.Button == MouseButtons.Left) this.pressed = true; this.Invalidate(); base.OnMouseDown(mevent); }

        protected override void OnMouseUp(MouseEventArgs mevent) { this.pressed = false; this.Invalidate(); base.OnMouseUp(mevent); }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // When a double click is reported, one more Click is raised so the presses count as
            // two clicks.
            if (this.TreatDoubleClicksAsTwoSingleClicks && !this.pendingDouble)
            {
                this.pendingDouble = true;
                try { this.OnClick(EventArgs.Empty); }
                finally { this.pendingDouble = false; }
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;
            Rectangle r = this.ClientRectangle;
            // A transparent BackColor paints the parent's colour instead.
            Color back = this.Parent != null && this.BackColor == Color.Transparent ? this.Parent.BackColor : this.BackColor;
            // Pressed wins over hot, and hot also covers keyboard focus; a disabled button always
            // gets the plain background.
            using (Brush b = new SolidBrush(this.Enabled && this.pressed ? this.PressedColor : this.Enabled && (this.hot || this.Focused) ? this.HotColor : back))
                g.FillRectangle(b, r);
            // Width − 1 and Height − 1 keep the outline inside, since DrawRectangle covers one
            // pixel more than its size.
            if (this.DrawBorder || (this.Enabled && this.hot))
                using (Pen p = new Pen(this.BorderColor))
                    g.DrawRectangle(p, 0, 0, r.Width - 1, r.Height - 1);
            Image image = this.Image;
            if (image != null && !(this.DisabledStyle == DisabledDrawStyle.Hidden && !this.Enabled))
            {
                // Stretch fills the client area less 2 pixels on each side; otherwise the image is
                // centred, e.g. a 16×16 image in a 24×24 button lands at (4, 4).
                Rectangle target = this.StretchImage ? Rectangle.Inflate(r, -2, -2) : new Rectangle((r.Width - image.Width) / 2, (r.Height - image.Height) / 2, image.Width, image.Height);
                // With text, the image moves to x 2 so the text can take the rest.
                if (this.Text.Length > 0 && !this.StretchImage)
                    target.X = 2;
                // Right-to-left moves the image to the right edge: width 100 with a 16-wide image
                // gives x 82.
                if (this.rightToLeftLayout && this.RightToLeft == RightToLeft.Yes && this.Text.Length > 0)
                    target.X = r.Width - target.Width - 2;
                if (this.Enabled)
                    g.DrawImage(image, target);
                else if (this.DisabledImage != null)
                    g.DrawImage(this.DisabledImage, target);
                else
                    using (ImageAttributes attributes = this.DisabledAttributes())
                        g.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
            if (this.Text.Length > 0)
            {
                // Text gets the space right of image.Width + 4, or the whole area without an
                // image; a Hidden disabled image still reserves this space.
                Rectangle text = image == null ? r : new Rectangle(image.Width + 4, 0, r.Width - image.Width - 4, r.Height);
                TextRenderer.DrawText(g, this.Text, this.Font, text, this.Enabled ? this.ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
            }
            if (this.Focused && this.ShowFocusCues)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(r, -2, -2));
        }

        private ImageAttributes DisabledAttributes()
        {
            float alpha = this.DisabledAlpha / 255f;
            ColorMatrix matrix;
            switch (this.DisabledStyle)
            {
                case DisabledDrawStyle.Alpha:
                    // The default ColorMatrix is the identity, so only opacity is scaled and
                    // colours stay.
                    matrix = new ColorMatrix { Matrix33 = alpha };
                    break;
                case DisabledDrawStyle.Tint:
                case DisabledDrawStyle.ColorAlpha:
                    // Red, green and blue each spread into all three outputs by the weights 0.3,
                    // 0.59 and 0.11, turning the image grey while alpha is scaled; Tint and
                    // ColorAlpha therefore draw alike.
                    matrix = new ColorMatrix(new[]
                    {
                        new[] { 0.3f, 0.3f, 0.3f, 0, 0 },
                        new[] { 0.59f, 0.59f, 0.59f, 0, 0 },
                        new[] { 0.11f, 0.11f, 0.11f, 0, 0 },
                        new[] { 0, 0, 0, alpha, 0 },
                        new[] { 0, 0, 0, 0, 1f },
                    });
                    break;
                default:
                    // The same grey with alpha kept; the last row adds 0.2 to each colour channel,
                    // lightening the grey.
                    matrix = new ColorMatrix(new[]
                    {
                        new[] { 0.3f, 0.3f, 0.3f, 0, 0 },
                        new[] { 0.59f, 0.59f, 0.59f, 0, 0 },
                        new[] { 0.11f, 0.11f, 0.11f, 0, 0 },
                        new[] { 0, 0, 0, 1f, 0 },
                        new[] { 0.2f, 0.2f, 0.2f, 0, 1f },
                    });
                    break;
            }
            // The caller disposes these attributes through its using block.
            ImageAttributes attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return attributes;
        }
    }

    /// <summary>A flat button showing an error sign whose tool tip is ErrorMessage; hidden without an error when asked.</summary>
    public class ValidationButton : FlatButton
    {
        /// <summary>
        /// Never null: the setter turns null into empty, so Length can always be read.
        /// </summary>
        private string errorMessage = string.Empty;
        private bool autoHide;
        private bool isWarning;
        /// <summary>
        /// Owned by this button and disposed with it.
        /// </summary>
        private readonly System.Windows.Forms.ToolTip tip = new System.Windows.Forms.ToolTip();

        public ValidationButton()
        {
            this.Image = SystemIcons.Error.ToBitmap();
            this.StretchImage = true;
            // Kept out of the tab order; the message is reached by hovering or clicking.
            this.TabStop = false;
        }

        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set
            {
                this.errorMessage = value ?? string.Empty;
                this.tip.SetToolTip(this, this.errorMessage);
                // While auto-hide is on, an empty message hides the button and any other shows it.
                if (this.autoHide)
                    this.Visible = this.errorMessage.Length > 0;
            }
        }

        /// <summary>Whether the button shows a warning sign instead of the error sign.</summary>
        public bool IsWarning
        {
            get { return this.isWarning; }
            set
            {
                this.isWarning = value;
                this.Image = (value ? SystemIcons.Warning : SystemIcons.Error).ToBitmap();
            }
        }

        public bool AutoHideWhenNoError
        {
            get { return this.autoHide; }
            set
            {
                this.autoHide = value;
                // Turning it on applies the rule at once; turning it off leaves Visible as it is.
                if (value)
                    this.Visible = this.errorMessage.Length > 0;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // A click also shows the tip just below the button (y = Height), besides the hover tip
            // set above.
            if (this.errorMessage.Length > 0)
                this.tip.Show(this.errorMessage, this, 0, this.Height);
        }

        protected override void Dispose(bool disposing)
        {
            // The tool tip is disposed only on an explicit Dispose, not from the finaliser.
            if (disposing)
                this.tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
