using System;
using System.Diagnostics;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.UI
{
    /// <summary>
    /// A small help link: "?" (Link) or its text underlined (Hyperlink). Pointing at it shows its
    /// tool tip (title and text) for ToolTipDuration milliseconds; a click opens its web site or
    /// video when one is set, and raises Click in any case.
    /// </summary>
    public class HelpLink : LinkLabel
    {
        private readonly ToolTip toolTip = new ToolTip();
        private HelpLinkStyle style;

        public HelpLink()
        {
            this.AutoSize = true;
            this.ToolTipDuration = 5000;
            this.HelpLinkStyle = HelpLinkStyle.Link;
        }

        public HelpLinkStyle HelpLinkStyle
        {
            get { return this.style; }
            set
            {
                this.style = value;
                if (value == HelpLinkStyle.Link)
                    this.Text = "?";
                this.LinkBehavior = value == HelpLinkStyle.Hyperlink ? LinkBehavior.AlwaysUnderline : LinkBehavior.HoverUnderline;
            }
        }

        public string ToolTipTitle
        {
            get { return this.toolTip.ToolTipTitle; }
            set { this.toolTip.ToolTipTitle = value ?? string.Empty; }
        }

        public string ToolTipText { get; set; }

        public int ToolTipDuration { get; set; }

        /// <summary>Whether the space bar clicks the link while it has the focus.</summary>
        public bool SpaceBarClicksLink { get; set; }

        public string WebsiteUrl { get; set; }

        public string VideoUrl { get; set; }

        public void HideToolTip()
        {
            this.toolTip.Hide(this);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (!string.IsNullOrEmpty(this.ToolTipText))
                this.toolTip.Show(this.ToolTipText, this, 0, this.Height, this.ToolTipDuration);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.HideToolTip();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && !this.SpaceBarClicksLink)
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            string url = !string.IsNullOrEmpty(this.WebsiteUrl) ? this.WebsiteUrl : this.VideoUrl;
            if (!string.IsNullOrEmpty(url))
                Process.Start(url);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
