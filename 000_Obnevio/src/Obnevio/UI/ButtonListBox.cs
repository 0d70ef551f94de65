/*
 * Lays out a vertical column of owner-drawn buttons, each with an optional image on the left, a
 * bold wrapped title and a gray wrapped description below it. AddButton creates each button, hooks
 * its click handler and tracks it, and removing a control from the panel also drops it from that
 * list. SetButtonDescriptions later fills descriptions by button name and resizes each matched
 * button to fit. After every layout the panel recomputes PreferredHeight as an outer height and
 * raises PreferredHeightChanged only when it changes. A button that gets focus records itself as
 * SelectedItem, and it stays there after focus leaves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.UI
{
    /// <summary>
    /// A column of labels and buttons, each button an image, a title and a description under it.
    /// PreferredHeight is the height the content needs at the current width.
    /// </summary>
    public class ButtonListBox : FlowPanel
    {
        private readonly List<UserControl> buttons = new List<UserControl>();
        private int preferredHeight;

        public ButtonListBox()
        {
            this.Orientation = Orientation.Vertical;
            this.ResizeControlsToFitHorizontally = AutoResize.Last;
            this.AutoSizeHeight = false;
        }

        public event EventHandler PreferredHeightChanged;

        /// <summary>The space inside each button, around its image and texts.</summary>
        public Padding ButtonPadding { get; set; }

        /// <summary>The colour of the button under the mouse or with the focus.</summary>
        public Color HighlightColor { get; set; }

        /// <summary>The button that had the focus last.</summary>
        public UserControl SelectedItem { get; set; }

        public int PreferredHeight
        {
            get { return this.preferredHeight; }
            set
            {
                // Returning early on an equal value means every layout pass can assign this
                // without raising the event repeatedly.
                if (this.preferredHeight == value)
                    return;
                this.preferredHeight = value;
                this.PreferredHeightChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ReadOnlyCollection<UserControl> Buttons
        {
            get { return this.buttons.AsReadOnly(); }
        }

        /// <summary>Adds a button; name is the key of its description.</summary>
        public void AddButton(string name, string text, Bitmap image, MouseEventHandler click, Padding padding)
        {
            // The margin comes from the caller, and the inner padding is copied from ButtonPadding
            // now, so changing ButtonPadding later leaves existing buttons as they were.
            ListButton button = new ListButton(this, text, image) { Name = name, Margin = padding, Padding = this.ButtonPadding };
            button.MouseClick += click;
            this.buttons.Add(button);
            this.Controls.Add(button);
        }

        /// <summary>Sets the descriptions of the buttons by name; buttons not named keep theirs.</summary>
        public void SetButtonDescriptions(Dictionary<string, string> descriptions)
        {
            string description;
            // Every entry in the list was created by AddButton as a ListButton, which makes this
            // cast hold.
            foreach (ListButton button in this.buttons)
                if (descriptions.TryGetValue(button.Name, out description))
                {
                    button.Description = description;
                    // A description adds lines under the title, so the height is re-measured at
                    // the current width, and Invalidate redraws even when the height comes out the
                    // same.
                    button.Height = button.GetHeight(button.Width);
                    button.Invalidate();
                }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // Adding Height minus ClientSize.Height turns the content height into a height for the
            // whole control. For example, Height 120 with client height 116 adds 4 for the border.
            this.PreferredHeight = this.GetHeight(this.ClientSize.Width) + this.Height - this.ClientSize.Height;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // The as cast gives null for other controls, and removing null from the list changes
            // nothing.
            this.buttons.Remove(e.Control as UserControl);
            base.OnControlRemoved(e);
        }

        private sealed class ListButton : UserControl, IHeightDependsOnWidth
        {
            private readonly ButtonListBox owner;
            private readonly string text;
            private readonly Bitmap image;
            private bool hot;

            public ListButton(ButtonListBox owner, string text, Bitmap image)
            {
                this.owner = owner;
                this.text = text;
                this.image = image;
                // Selectable lets the button take focus and join the tab order, and ResizeRedraw
                // repaints it on resize because its text wraps to its width.
                this.SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
                this.TabStop = true;
            }

            public string Description { get; set; }

            private int TextLeft
            {
                // With an image, the text starts after the left padding, the image, and another
                // left padding as a gap. For example, padding 8 and a 32-pixel image put it at 48.
                get { return this.Padding.Left + (this.image == null ? 0 : this.image.Width + this.Padding.Left); }
            }

            public int GetHeight(int proposedWidth)
            {
                // The text width is what remains after TextLeft and the right padding, at least 1;
                // the same width is used in OnPaint so measuring and drawing wrap alike.
                int width = Math.Max(1, proposedWidth - this.TextLeft - this.Padding.Right);
                int textHeight;
                // The title is measured in a temporary bold font, disposed right after, since it
                // is drawn bold.
                using (Font bold = new Font(this.Font, FontStyle.Bold))
                    textHeight = TextRenderer.MeasureText(this.text ?? string.Empty, bold, new Size(width, 0), TextFormatFlags.WordBreak).Height;
                if (!string.IsNullOrEmpty(this.Description))
                    textHeight += TextRenderer.MeasureText(this.Description, this.Font, new Size(width, 0), TextFormatFlags.WordBreak).Height;
                // The height is the taller of the text stack and the image, plus vertical padding.
                // For example, a 15-pixel title, a 30-pixel description and a 32-pixel image give
                // 45 plus padding.
                return Math.Max(textHeight, this.image == null ? 0 : this.image.Height) + this.Padding.Vertical;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                // Hover or focus fills the button with HighlightColor at alpha 64 of 255, so the
                // color shows only faintly.
                if (this.hot || this.ContainsFocus)
                    using (Brush brush = new SolidBrush(Color.FromArgb(64, this.owner.HighlightColor)))
                        e.Graphics.FillRectangle(brush, this.ClientRectangle);
                if (this.image != null)
                    e.Graphics.DrawImage(this.image, this.Padding.Left, this.Padding.Top, this.image.Width, this.image.Height);
                int width = Math.Max(1, this.Width - this.TextLeft - this.Padding.Right);
                using (Font bold = new Font(this.Font, FontStyle.Bold))
                {
                    // The title rectangle's height is measured as in GetHeight so the description
                    // starts right under the title.
                    Rectangle title = new Rectangle(this.TextLeft, this.Padding.Top, width, TextRenderer.MeasureText(this.text ?? string.Empty, bold, new Size(width, 0), TextFormatFlags.WordBreak).Height);
                    TextRenderer.DrawText(e.Graphics, this.text, bold, title, this.ForeColor, TextFormatFlags.WordBreak);
                    // The description fills from the title's bottom to the button's bottom in the
                    // system gray-text color.
                    TextRenderer.DrawText(e.Graphics, this.Description, this.Font, new Rectangle(this.TextLeft, title.Bottom, width, this.Height - title.Bottom), SystemColors.GrayText, TextFormatFlags.WordBreak);
                }
            }

            protected override void OnMouseEnter(EventArgs e) { this.hot = true; this.Invalidate(); base.OnMouseEnter(e); }

            protected override void OnMouseLeave(EventArgs e) { this.hot = false; this.Invalidate(); base.OnMouseLeave(e); }

            /// <summary>
            /// Entering the button records it as the owner's SelectedItem; leaving only repaints,
            /// so the last focused button stays selected.
            /// </summary>
            protected override void OnEnter(EventArgs e) { this.owner.SelectedItem = this; this.Invalidate(); base.OnEnter(e); }

            protected override void OnLeave(EventArgs e) { this.Invalidate(); base.OnLeave(e); }

            /// <summary>
            /// Taking focus on mouse down makes a click select and highlight the button as keyboard
            /// focus would.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e) { this.Focus(); base.OnMouseDown(e); }
        }
    }
}
