/*
 * Provides a label, a check box and a radio button that wrap their text and size their own height
 * to it. Each turns AutoSize off, re-measures whenever text or size changes, and sets Height only
 * when the result differs. Because setting Height re-enters OnSizeChanged, the nested call settles
 * the height. Each control keeps the last height it reported and raises HeightChanged with the old
 * and new values once per real change. The two button controls share one measurement in
 * ButtonTextHeight.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>A label that wraps its text and keeps its height to the text at its width.</summary>
    public class AutoSizingLabel : LfLabel
    {
        private int maximumHeight;
        /// <summary>
        /// The last height reported through HeightChanged; seeded in the constructor so the first
        /// event compares against the starting height.
        /// </summary>
        private int prevHeight;
        private string toolTip;
        private System.Windows.Forms.ToolTip tip;

        public AutoSizingLabel()
        {
            this.AutoSize = false;
            this.UseCustomPainting = true;
            prevHeight = Height;
        }

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        /// <summary>The tallest the label grows; 0 for no limit.</summary>
        public int MaximumHeight
        {
            get { return maximumHeight; }
            // Setting the limit re-measures at once, so the label grows or shrinks to it right
            // away.
            set { maximumHeight = value; UpdateHeight(); }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                toolTip = value;
                // The ToolTip component is created on first use and disposed with the label.
                if (tip == null) tip = new System.Windows.Forms.ToolTip();
                tip.SetToolTip(this, value);
            }
        }

        /// <summary>The height the text needs at the given width.</summary>
        public int GetHeight(int width)
        {
            // Empty text is measured as a space so an empty label keeps one line's height. The
            // width excludes the horizontal padding and is at least 1, and the unbounded height
            // lets the text wrap fully. For example, width 100 with padding 3 on each side
            // measures at 94.
            int h = TextRenderer.MeasureText(Text.Length == 0 ? " " : Text, Font, new Size(Math.Max(1, width - Padding.Horizontal), int.MaxValue), Flags).Height + Padding.Vertical;
            return maximumHeight > 0 ? Math.Min(h, maximumHeight) : h;
        }

        private void UpdateHeight()
        {
            int h = GetHeight(Width);
            // Height is set only when it changes, which stops the recursion: this triggers
            // OnSizeChanged, whose own UpdateHeight finds nothing to change.
            if (h != Height) Height = h;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            UpdateHeight();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateHeight();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateHeight();
            // On a width change, the nested OnSizeChanged caused by the new Height already updates
            // prevHeight and raises the event, so this outer call sees no difference and the event
            // fires once.
            if (Height != prevHeight)
            {
                int old = prevHeight;
                prevHeight = Height;
                HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, Height));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && tip != null) tip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Measures the wrapped text of a check box or radio button beside its glyph.</summary>
    internal static class ButtonTextHeight
    {
        public static int Get(ButtonBase b, int width)
        {
            // The text width leaves out 18 pixels beside the glyph. For example, width 200 with no
            // padding measures at 182, and a 13-pixel line gives Max(13, 17) + 0 + 2 = 19.
            int glyph = 18;
            Size s = TextRenderer.MeasureText(b.Text.Length == 0 ? " " : b.Text, b.Font, new Size(Math.Max(1, width - glyph - b.Padding.Horizontal), int.MaxValue), TextFormatFlags.WordBreak);
            return Math.Max(s.Height, 17) + b.Padding.Vertical + 2;
        }
    }

    /// <summary>A check box that wraps its text and keeps its height to it.</summary>
    public class AutoSizingCheckBox : CheckBox
    {
        private int prevHeight;

        public AutoSizingCheckBox()
        {
            this.AutoSize = false;
            // Top-left alignment keeps the glyph level with the first line of wrapped text instead
            // of centering it on the whole block.
            this.CheckAlign = ContentAlignment.TopLeft;
            this.TextAlign = ContentAlignment.TopLeft;
            prevHeight = Height;
        }

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        public int GetHeight(int width) { return ButtonTextHeight.Get(this, width); }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Height = GetHeight(Width); }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // As in AutoSizingLabel, setting Height only on a change ends the re-entry, and the
            // nested call raises HeightChanged once.
            int h = GetHeight(Width);
            if (h != Height) Height = h;
            if (Height != prevHeight)
            {
                int old = prevHeight;
                prevHeight = Height;
                HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, Height));
            }
        }
    }

    /// <summary>A radio button that wraps its text and keeps its height to it.</summary>
    public class AutoSizingRadioButton : RadioButton
    {
        private int prevHeight;

        public AutoSizingRadioButton()
        {
            this.AutoSize = false;
            // Same layout and height rules as AutoSizingCheckBox, through the shared
            // ButtonTextHeight measurement.
            this.CheckAlign = ContentAlignment.TopLeft;
            this.TextAlign = ContentAlignment.TopLeft;
            prevHeight = Height;
        }

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        public int GetHeight(int width) { return ButtonTextHeight.Get(this, width); }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Height = GetHeight(Width); }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Same re-entry and single-event behaviour as in AutoSizingCheckBox.
            int h = GetHeight(Width);
            if (h != Height) Height = h;
            if (Height != prevHeight)
            {
                int old = prevHeight;
                prevHeight = Height;
                HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, Height));
            }
        }
    }
}
