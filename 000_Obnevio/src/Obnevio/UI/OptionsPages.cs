using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project;

namespace Obnevio.UI
{
    /// <summary>How early a page of options (or its group) stands in the options dialog.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionPriorityAttribute : Attribute
    {
        public enum OptionPriority
        {
            High,
            Medium,
            Low
        }

        public OptionPriorityAttribute(OptionPriority priority)
        {
            this.Priority = priority;
        }

        public OptionPriority Priority { get; private set; }
    }

    /// <summary>How early the group of a page stands in the options dialog.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OptionGroupPriorityAttribute : OptionPriorityAttribute
    {
        public OptionGroupPriorityAttribute(OptionPriority priority)
            : base(priority)
        {
        }
    }

    /// <summary>The place of a page within its group (lowest first).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OptionRankAttribute : Attribute
    {
        public OptionRankAttribute(int rank)
        {
            this.Rank = rank;
        }

        public int Rank { get; private set; }
    }

    /// <summary>
    /// A page of the options dialog. The dialog calls OnBeforeShow each time the page comes up,
    /// OnApplyChanges on OK or Apply and OnCancelChanges on Cancel; the page calls SetDirty when the
    /// user changes a value.
    /// </summary>
    public class OptionsPageBase : UserControl
    {
        public event EventHandler DirtyChanged;

        public string HelpTopic { get; set; }

        /// <summary>The image shown beside the page's name.</summary>
        public Image Image { get; set; }

        /// <summary>Whether the page holds changes not applied yet.</summary>
        public bool IsDirty { get; private set; }

        protected void SetDirty()
        {
            this.SetDirty(true);
        }

        private void SetDirty(bool dirty)
        {
            if (this.IsDirty == dirty)
                return;
            this.IsDirty = dirty;
            this.DirtyChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnBeforeShow()
        {
        }

        protected virtual void OnApplyChanges()
        {
        }

        protected virtual void OnCancelChanges()
        {
        }

        internal void BeforeShow()
        {
            this.OnBeforeShow();
        }

        internal void ApplyChanges()
        {
            this.OnApplyChanges();
            this.SetDirty(false);
        }

        internal void CancelChanges()
        {
            if (this.IsDirty)
                this.OnCancelChanges();
            this.SetDirty(false);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (!hevent.Handled && !string.IsNullOrEmpty(this.HelpTopic))
            {
                LfHelpProvider.ShowHelp(this, HelpNavigator.Topic, this.HelpTopic, true, HelpEventSource.F1, null);
                hevent.Handled = true;
            }
            base.OnHelpRequested(hevent);
        }
    }

    /// <summary>
    /// The options dialog: the pages listed by group (groups by OptionGroupPriority, pages by
    /// OptionRank) on one side, the chosen page on the other; OK and Apply apply the changed pages,
    /// Cancel drops their changes.
    /// </summary>
    public class OptionsDialog : AbstractDialogForm
    {
        private readonly TreeView pageList = new TreeView { Dock = DockStyle.Left, Width = 180, HideSelection = false, ShowLines = false };
        private readonly Panel pageHost = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6) };
        private readonly Button applyButton = new Button { Text = "&Apply", Enabled = false };
        private readonly List<OptionsPageBase> pages = new List<OptionsPageBase>();

        public OptionsDialog(IEnumerable<Type> pageTypes)
        {
            this.Size = new Size(640, 500);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { this.applyButton, cancel, ok });
            this.Controls.AddRange(new Control[] { this.pageHost, this.pageList, buttons });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.applyButton.Click += (s, e) => this.Apply();
            this.pageList.AfterSelect += (s, e) => this.ShowPage(e.Node.Tag as OptionsPageBase ?? (e.Node.Nodes.Count > 0 ? e.Node.Nodes[0].Tag as OptionsPageBase : null));
            foreach (var group in pageTypes.Where(Loads).Select(t => (OptionsPageBase)Activator.CreateInstance(t))
                .GroupBy(p => GetAttribute<OptionGroupAttribute>(p)?.Group ?? p.Text)
                .OrderBy(g => GetAttribute<OptionGroupPriorityAttribute>(g.First())?.Priority ?? OptionPriorityAttribute.OptionPriority.Medium)
                .ThenBy(g => g.Key, StringComparer.CurrentCulture))
            {
                TreeNode groupNode = this.pageList.Nodes.Add(group.Key);
                foreach (OptionsPageBase page in group.OrderBy(p => GetAttribute<OptionRankAttribute>(p)?.Rank ?? int.MaxValue))
                {
                    page.Dock = DockStyle.Fill;
                    page.DirtyChanged += (s, e) => this.applyButton.Enabled = this.pages.Any(p => p.IsDirty);
                    this.pages.Add(page);
                    if (group.Count() == 1)
                        groupNode.Tag = page;
                    else
                        groupNode.Nodes.Add(new TreeNode(page.Text) { Tag = page });
                }
            }
            this.pageList.ExpandAll();
        }

        /// <summary>Asked for each page type (the sender) before its page is made; a cancelled type gets no page.</summary>
        public static event CancelEventHandler LoadOptionsType;

        private static bool Loads(Type pageType)
        {
            CancelEventArgs e = new CancelEventArgs();
            LoadOptionsType?.Invoke(pageType, e);
            return !e.Cancel;
        }

        /// <summary>The page shown now.</summary>
        public OptionsPageBase CurrentPage { get; private set; }

        public IList<OptionsPageBase> Pages
        {
            get { return this.pages.AsReadOnly(); }
        }

        /// <summary>Shows the dialog with the pages of the types, the page of selectedPage first (else the first page).</summary>
        public static DialogResult ShowOptionsDialogWithPages(IWin32Window owner, string caption, Type[] pageTypes, Type selectedPage)
        {
            using (OptionsDialog dialog = new OptionsDialog(pageTypes))
            {
                if (caption != null)
                    dialog.Text = caption;
                dialog.SelectPage(selectedPage);
                return dialog.ShowDialog(owner);
            }
        }

        /// <summary>Brings up the page of the type (the first page when there is none).</summary>
        public void SelectPage(Type pageType)
        {
            OptionsPageBase page = this.pages.FirstOrDefault(p => p.GetType() == pageType) ?? this.pages.FirstOrDefault();
            TreeNode node = this.pageList.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).FirstOrDefault(n => n.Tag == page);
            if (node != null)
                this.pageList.SelectedNode = node;
            this.ShowPage(page);
        }

        private void ShowPage(OptionsPageBase page)
        {
            if (page == null || page == this.CurrentPage)
                return;
            page.BeforeShow();
            this.pageHost.Controls.Clear();
            this.pageHost.Controls.Add(page);
            this.CurrentPage = page;
            this.HelpTopic = page.HelpTopic;
        }

        /// <summary>Applies the changes of every changed page.</summary>
        public void Apply()
        {
            foreach (OptionsPageBase page in this.pages.Where(p => p.IsDirty))
                page.ApplyChanges();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
                this.Apply();
            else
                this.pages.ForEach(p => p.CancelChanges());
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.pages.ForEach(p => p.Dispose());
            base.Dispose(disposing);
        }

        private static T GetAttribute<T>(OptionsPageBase page) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(page.GetType(), typeof(T), true);
        }
    }
}
