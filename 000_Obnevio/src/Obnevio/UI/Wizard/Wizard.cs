using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI.Wizard
{
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>A page is being left: Page is where the wizard goes (a handler may change it), Cancel keeps the page.</summary>
    public class PageEventArgs : CancelEventArgs
    {
        public PageEventArgs(WizardPage page)
        {
            this.Page = page;
        }

        public WizardPage Page { get; set; }
    }

    /// <summary>
    /// A series of pages with Back, Next (Finish on a finish page), Cancel and Help buttons. Next
    /// asks the page (CloseFromNext) where to go, the following page by default; Back goes to the
    /// page shown before. Finish and Cancel close the form holding the wizard with OK or Cancel.
    /// </summary>
    public class Wizard : RtlUserControl
    {
        private readonly List<WizardPage> pages = new List<WizardPage>();
        private readonly Stack<WizardPage> history = new Stack<WizardPage>();
        private readonly Button back = new Button { Text = "< Back" }, next = new Button { Text = "Next >" }, cancel = new Button { Text = "Cancel" }, help = new Button { Text = "Help", Visible = false };
        private readonly PictureBox headerImage = new PictureBox { Dock = DockStyle.Top, Height = 0, SizeMode = PictureBoxSizeMode.Zoom };
        private string nextButtonText;
        private WizardPage page;

        public Wizard()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { this.help, this.cancel, this.next, this.back });
            this.Controls.Add(this.headerImage);
            this.Controls.Add(buttons);
            this.back.Click += (s, e) => this.Back();
            this.next.Click += (s, e) => this.Next();
            this.cancel.Click += (s, e) => this.Close(DialogResult.Cancel);
            this.help.Click += (s, e) =>
            {
                if (this.HelpButtonClicked != null)
                    this.HelpButtonClicked(this, EventArgs.Empty);
                else
                    this.OnHelpRequested(new HelpEventArgs(Point.Empty));
            };
        }

        /// <summary>The Help button was clicked; without a handler the click asks for help as F1 does.</summary>
        public event EventHandler HelpButtonClicked;

        public PageCollection Pages
        {
            get { return new PageCollection(this); }
        }

        /// <summary>The page shown.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardPage Page
        {
            get { return this.page; }
        }

        public int PageIndex
        {
            get { return this.pages.IndexOf(this.page); }
            set { if (value >= 0 && value < this.pages.Count) this.ShowPage(this.pages[value]); }
        }

        public bool NextEnabled
        {
            get { return this.next.Enabled; }
            set { this.next.Enabled = value; }
        }

        public bool BackEnabled
        {
            get { return this.back.Enabled; }
            set { this.back.Enabled = value; }
        }

        public bool CancelEnabled
        {
            get { return this.cancel.Enabled; }
            set { this.cancel.Enabled = value; }
        }

        /// <summary>The text of the Next button on the page shown; Next, or Finish on a finish page, when not set.</summary>
        public string NextButtonText
        {
            get { return this.nextButtonText; }
            set { this.nextButtonText = value; this.UpdateButtons(); }
        }

        public bool ShowHelpButton
        {
            get { return this.help.Visible; }
            set { this.help.Visible = value; }
        }

        public Image PageHeaderImage
        {
            get { return this.headerImage.Image; }
            set { this.headerImage.Image = value; this.UpdateHeaderImage(); }
        }

        public bool ShowPageHeaderImage { get; set; }

        /// <summary>Goes to the page, as Next does, without asking the page shown.</summary>
        public void NextTo(WizardPage target)
        {
            if (this.page != null)
                this.history.Push(this.page);
            this.ShowPage(target);
            target.RaiseShowFromNext();
        }

        private void Next()
        {
            if (this.page == null)
                return;
            int index = this.pages.IndexOf(this.page);
            PageEventArgs e = new PageEventArgs(index + 1 < this.pages.Count ? this.pages[index + 1] : null);
            this.page.RaiseCloseFromNext(e);
            if (e.Cancel)
                return;
            if (this.page.IsFinishPage || e.Page == null)
            {
                this.Close(DialogResult.OK);
                return;
            }
            this.NextTo(e.Page);
        }

        private void Back()
        {
            if (this.page == null || this.history.Count == 0)
                return;
            PageEventArgs e = new PageEventArgs(this.history.Peek());
            this.page.RaiseCloseFromBack(e);
            if (e.Cancel || e.Page == null)
                return;
            while (this.history.Count > 0 && this.history.Peek() != e.Page)
                this.history.Pop();
            if (this.history.Count > 0)
                this.history.Pop();
            this.ShowPage(e.Page);
            e.Page.RaiseShowFromBack();
        }

        private void Close(DialogResult result)
        {
            Form form = this.FindForm();
            if (form == null)
                return;
            form.DialogResult = result;
            form.Close();
        }

        private void ShowPage(WizardPage target)
        {
            this.page = target;
            // A Next text set for a page lasts while it shows; its ShowFrom handlers set it again.
            this.nextButtonText = null;
            foreach (WizardPage each in this.pages)
                each.Visible = each == target;
            target.Dock = DockStyle.Fill;
            target.BringToFront();
            this.UpdateButtons();
            this.UpdateHeaderImage();
        }

        internal void UpdateButtons()
        {
            this.back.Enabled = this.history.Count > 0;
            this.next.Text = this.nextButtonText ?? (this.page != null && this.page.IsFinishPage ? "Finish" : "Next >");
        }

        private void UpdateHeaderImage()
        {
            this.headerImage.Height = this.ShowPageHeaderImage && this.headerImage.Image != null ? this.headerImage.Image.Height : 0;
        }

        /// <summary>The pages of a wizard, in order; adding one puts it in the wizard and shows the first.</summary>
        public sealed class PageCollection : IEnumerable<WizardPage>
        {
            private readonly Wizard wizard;

            internal PageCollection(Wizard wizard)
            {
                this.wizard = wizard;
            }

            public int Count
            {
                get { return this.wizard.pages.Count; }
            }

            public WizardPage this[int index]
            {
                get { return this.wizard.pages[index]; }
            }

            public void Add(WizardPage page)
            {
                this.wizard.pages.Add(page);
                page.Wizard = this.wizard;
                if (!this.wizard.Controls.Contains(page))
                    this.wizard.Controls.Add(page);
                if (this.wizard.page == null)
                    this.wizard.ShowPage(page);
                else
                    page.Visible = false;
            }

            public void AddRange(WizardPage[] range)
            {
                foreach (WizardPage each in range)
                    this.Add(each);
            }

            public IEnumerator<WizardPage> GetEnumerator()
            {
                return this.wizard.pages.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }

    /// <summary>A page of a wizard: its controls, an image, whether Next finishes the wizard here.</summary>
    public class WizardPage : RtlPanel
    {
        private bool isFinishPage;

        public event EventHandler ShowFromNext;

        public event EventHandler ShowFromBack;

        public event PageEventHandler CloseFromNext;

        public event PageEventHandler CloseFromBack;

        public Image Image { get; set; }

        public bool IsFinishPage
        {
            get { return this.isFinishPage; }
            set { this.isFinishPage = value; if (this.Wizard != null && this.Wizard.Page == this) this.Wizard.UpdateButtons(); }
        }

        internal Wizard Wizard { get; set; }

        internal void RaiseShowFromNext() { this.ShowFromNext?.Invoke(this, EventArgs.Empty); }

        internal void RaiseShowFromBack() { this.ShowFromBack?.Invoke(this, EventArgs.Empty); }

        internal void RaiseCloseFromNext(PageEventArgs e) { this.CloseFromNext?.Invoke(this, e); }

        internal void RaiseCloseFromBack(PageEventArgs e) { this.CloseFromBack?.Invoke(this, e); }
    }

    /// <summary>The title band of a wizard page: its text (Text) beside its image.</summary>
    public class Header : RtlUserControl
    {
        public Header()
        {
            this.Dock = DockStyle.Top;
            this.Height = 56;
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public Image Image { get; set; }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int imageWidth = this.Image == null ? 0 : Math.Min(this.Image.Width, this.Height);
            if (this.Image != null)
                e.Graphics.DrawImage(this.Image, this.Width - imageWidth, 0, imageWidth, imageWidth);
            using (Font bold = new Font(this.Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, this.Text, bold, new Rectangle(8, 0, this.Width - imageWidth - 16, this.Height), this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }

    /// <summary>The start or end page's content: its image on the left, its text (PageText) and controls beside.</summary>
    public class InfoPage : RtlPanel
    {
        private Image image;

        public InfoPage()
        {
            this.Dock = DockStyle.Fill;
            this.Padding = new Padding(170, 8, 8, 8);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public Image Image
        {
            get { return this.image; }
            set { this.image = value; this.Invalidate(); }
        }

        public string PageText { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.image != null)
                e.Graphics.DrawImage(this.image, 0, 0, 164, this.Height);
            if (!string.IsNullOrEmpty(this.PageText))
                TextRenderer.DrawText(e.Graphics, this.PageText, this.Font, new Rectangle(this.Padding.Left, this.Padding.Top, this.Width - this.Padding.Horizontal, this.Height - this.Padding.Vertical), this.ForeColor, TextFormatFlags.WordBreak);
        }
    }

    /// <summary>An info page (its image at the side) holding the page's own controls instead of a text.</summary>
    public class InfoContainer : InfoPage
    {
    }
}
