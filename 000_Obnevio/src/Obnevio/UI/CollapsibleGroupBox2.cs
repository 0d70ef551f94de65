using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>
    /// A group whose title ("+"/"-" and ExpandedText or CollapsedText) opens and closes it:
    /// closed, only the title shows and the group is CollapsedHeight high; open, its content
    /// shows at ExpandedHeight.
    /// </summary>
    public class CollapsibleGroupBox2 : RtlPanel
    {
        private readonly LinkLabel title = new LinkLabel { Dock = DockStyle.Top, Height = 20, LinkBehavior = LinkBehavior.HoverUnderline, TextAlign = ContentAlignment.MiddleLeft };
        private bool expanded = true;
        private string expandedText = string.Empty, collapsedText;
        private int expandedHeight;

        public CollapsibleGroupBox2()
        {
            this.Controls.Add(this.title);
            this.title.LinkClicked += (s, e) => { if (!this.ReadOnly) this.Expanded = !this.expanded; };
            this.expandedHeight = this.Height;
            this.UpdateTitle();
        }

        public event EventHandler ExpandedChanged;

        public bool ReadOnly { get; set; }

        public string ExpandedText
        {
            get { return this.expandedText; }
            set { this.expandedText = value ?? string.Empty; this.UpdateTitle(); }
        }

        /// <summary>The title while closed; ExpandedText when not set.</summary>
        public string CollapsedText
        {
            get { return this.collapsedText ?? this.expandedText; }
            set { this.collapsedText = value; this.UpdateTitle(); }
        }

        public int CollapsedHeight
        {
            get { return this.title.Height + this.Padding.Vertical; }
        }

        public int ExpandedHeight
        {
            get { return this.expandedHeight; }
        }

        /// <summary>The height that shows the title and all the content open.</summary>
        public int ExpandedPreferredHeight
        {
            get
            {
                int bottom = this.title.Bottom;
                foreach (Control c in this.Controls)
                    if (c != this.title)
                        bottom = Math.Max(bottom, c.Bottom + c.Margin.Bottom);
                return bottom + this.Padding.Bottom;
            }
        }

        public bool Expanded
        {
            get { return this.expanded; }
            set
            {
                if (this.expanded == value)
                    return;
                this.expanded = value;
                foreach (Control c in this.Controls)
                    if (c != this.title)
                        c.Visible = value;
                this.Height = value ? this.expandedHeight : this.CollapsedHeight;
                this.UpdateTitle();
                this.ExpandedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Takes out (and disposes of) everything but the title.</summary>
        public void ClearContents()
        {
            foreach (Control c in this.Controls.Cast<Control>().Where(c => c != this.title).ToList())
            {
                this.Controls.Remove(c);
                c.Dispose();
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != this.title)
            {
                e.Control.Visible = this.expanded;
                // Docking goes from the back: the title, at the back, takes the top before a content that fills the rest.
                this.title.SendToBack();
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            if (this.expanded)
                this.expandedHeight = this.Height;
        }

        private void UpdateTitle()
        {
            this.title.Text = (this.expanded ? "- " : "+ ") + (this.expanded ? this.expandedText : this.CollapsedText);
        }
    }
}
