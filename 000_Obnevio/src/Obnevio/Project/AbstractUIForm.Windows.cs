using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Project
{
    /// <summary>
    /// The windows of the main form: documents stand as tabs in the middle; tool windows stand as
    /// tabs of a panel on a side of the form (with a splitter), float in their own small window,
    /// or are closed until activated again.
    /// </summary>
    public partial class AbstractUIForm
    {
        private sealed class Window
        {
            public IBackendItem Item;
            public TabPage Page;
            public DockLocation Side = DockLocation.Right;
            public ToolWindowState State = ToolWindowState.Normal;
            public Point? FloatLocation;
            public Size FloatSize = new Size(250, 300), DockedSize, AutoHideSize;
            public Form FloatForm;
            public bool Closed = true;
            public readonly Dictionary<ToolWindowSetting, bool> Settings = new Dictionary<ToolWindowSetting, bool>();
        }

        private readonly Dictionary<IBackendItem, Window> windows = new Dictionary<IBackendItem, Window>();
        private readonly Dictionary<DockLocation, TabControl> sides = new Dictionary<DockLocation, TabControl>();
        private readonly BackendItemCollection items = new BackendItemCollection();
        private TabControl documentTabs;

        public event SelectedDocumentChangedEventHandler SelectedDocumentChanged;

        /// <summary>Raised before a window is closed (not when it is removed from Items); a handler may cancel.</summary>
        public event EventHandler<BackendItemClosingEventArgs> WindowClosing;

        /// <summary>Raised when something is dragged over or dropped on the document tabs.</summary>
        public event DragEventHandler TabContainerDragEnter, TabContainerDragDrop;

        /// <summary>The windows of the form; adding one opens it, removing one closes it for good.</summary>
        public BackendItemCollection Items
        {
            get { return this.items; }
        }

        /// <summary>The tab control holding the open documents.</summary>
        protected TabControl DocumentTabs
        {
            get
            {
                if (this.documentTabs == null)
                {
                    this.documentTabs = new TabControl { Dock = DockStyle.Fill, Name = "Documents", AllowDrop = true };
                    this.documentTabs.SelectedIndexChanged += (s, e) => this.SelectedDocumentChanged?.Invoke(this, new SelectedDocumentChangedEventArgs(this.SelectedDocument));
                    this.documentTabs.DragEnter += (s, e) => this.TabContainerDragEnter?.Invoke(this, e);
                    this.documentTabs.DragDrop += (s, e) => this.TabContainerDragDrop?.Invoke(this, e);
                    this.Controls.Add(this.documentTabs);
                    this.Controls.SetChildIndex(this.documentTabs, 0);
                }
                return this.documentTabs;
            }
        }

        /// <summary>The open documents, in tab order.</summary>
        public ReadOnlyCollection<IBackendItem> Documents
        {
            get { return this.DocumentTabs.TabPages.Cast<TabPage>().Select(p => (IBackendItem)p.Tag).ToList().AsReadOnly(); }
        }

        public IBackendItem SelectedDocument
        {
            get { return this.DocumentTabs.SelectedTab == null ? null : (IBackendItem)this.DocumentTabs.SelectedTab.Tag; }
        }

        /// <summary>The window holding the focus, else the selected document.</summary>
        public IBackendItem SelectedItem
        {
            get
            {
                foreach (Window window in this.windows.Values)
                    if (!window.Closed && window.Item.Control.ContainsFocus)
                        return window.Item;
                return this.SelectedDocument;
            }
        }

        private Window GetWindow(IBackendItem item)
        {
            Window window;
            if (!this.windows.TryGetValue(item, out window))
            {
                window = new Window { Item = item };
                window.Page = new TabPage(item.Title) { Tag = item };
                item.Control.Dock = DockStyle.Fill;
                item.TitleChanged += (s, e) => window.Page.Text = item.Title;
                if (item.IsTabbedDocument)
                    window.State = ToolWindowState.DockAsTabbedDocument;
                this.windows.Add(item, window);
            }
            return window;
        }

        private void OnItemAdded(object sender, BackendItemEventArgs e)
        {
            this.Activate(e.Item);
        }

        private void OnItemRemoved(object sender, BackendItemEventArgs e)
        {
            this.CloseWindow(e.Item, false);
            this.windows.Remove(e.Item);
        }

        /// <summary>The tab control of a side of the form, made (with its splitter) on first use.</summary>
        private TabControl GetSide(DockLocation side)
        {
            TabControl tabs;
            if (this.sides.TryGetValue(side, out tabs))
                return tabs;
            DockStyle dock = side == DockLocation.Left ? DockStyle.Left : side == DockLocation.Top ? DockStyle.Top : side == DockLocation.Bottom ? DockStyle.Bottom : DockStyle.Right;
            tabs = new TabControl { Dock = dock, Width = 250, Height = 250, Name = side + "ToolWindows" };
            Splitter splitter = new Splitter { Dock = dock };
            tabs.ControlRemoved += (s, e) => { bool empty = tabs.TabCount == 0; tabs.Visible = splitter.Visible = !empty; };
            tabs.ControlAdded += (s, e) => tabs.Visible = splitter.Visible = true;
            this.Controls.Add(tabs);
            this.Controls.Add(splitter);
            // docked inside the menus and tool bars, outside the documents
            this.Controls.SetChildIndex(tabs, 0);
            this.Controls.SetChildIndex(splitter, 0);
            this.Controls.SetChildIndex(this.DocumentTabs, 0);
            this.sides.Add(side, tabs);
            return tabs;
        }

        private static DockLocation SideOf(DockLocation location)
        {
            switch (location)
            {
                case DockLocation.Fill_Left: return DockLocation.Left;
                case DockLocation.Fill_Right: return DockLocation.Right;
                case DockLocation.Fill_Top: return DockLocation.Top;
                case DockLocation.Fill_Bottom: return DockLocation.Bottom;
                default: return location;
            }
        }

        /// <summary>
        /// Docks the window on a side of the form (target null) or of the target's side; Center and
        /// Fill_Tab make it a tab beside the target.
        /// </summary>
        public void DockTo(IBackendItem item, IBackendItem target, DockLocation location)
        {
            Window window = this.GetWindow(item);
            if (location == DockLocation.Center || location == DockLocation.Fill_Tab)
                window.Side = target == null ? DockLocation.Right : this.GetWindow(target).Side;
            else
                window.Side = SideOf(location);
            if (window.State == ToolWindowState.Float || window.State == ToolWindowState.DockAsTabbedDocument)
                window.State = ToolWindowState.Normal;
            if (!window.Closed)
                this.Show(window);
        }

        public void Float(IBackendItem item)
        {
            this.SetToolWindowState(item, ToolWindowState.Float);
        }

        public void SetToolWindowState(IBackendItem item, ToolWindowState state)
        {
            Window window = this.GetWindow(item);
            if (state == ToolWindowState.Hidden)
            {
                this.CloseWindow(item);
                return;
            }
            window.State = state;
            if (!window.Closed)
                this.Show(window);
        }

        /// <summary>The window's state; Hidden while it is closed.</summary>
        public ToolWindowState GetToolWindowState(IBackendItem item)
        {
            Window window;
            return !this.windows.TryGetValue(item, out window) || window.Closed ? ToolWindowState.Hidden : window.State;
        }

        public void SetToolWindowSetting(IBackendItem item, ToolWindowSetting setting, bool allowed)
        {
            this.GetWindow(item).Settings[setting] = allowed;
        }

        public void SetFloatLocation(IBackendItem item, Point location)
        {
            this.GetWindow(item).FloatLocation = location;
        }

        public void SetFloatSize(IBackendItem item, Size size)
        {
            this.GetWindow(item).FloatSize = size;
        }

        /// <summary>The width (left, right) or height (top, bottom) of the window's side; 0 leaves it as it is.</summary>
        public void SetDockedSize(IBackendItem item, Size size)
        {
            this.GetWindow(item).DockedSize = size;
        }

        public void SetAutoHideSize(IBackendItem item, Size size)
        {
            this.GetWindow(item).AutoHideSize = size;
        }

        /// <summary>Whether the window is open and shown in front of its tab set.</summary>
        public bool IsActive(IBackendItem item)
        {
            Window window;
            if (item == null || !this.windows.TryGetValue(item, out window) || window.Closed)
                return false;
            TabControl tabs = window.Page.Parent as TabControl;
            return tabs == null || tabs.SelectedTab == window.Page;
        }

        /// <summary>Opens the window where it stood last (a tool window on the right at first) and brings it to the front.</summary>
        public void Activate(IBackendItem item)
        {
            if (item == null)
                return;
            Window window = this.GetWindow(item);
            this.Show(window);
            TabControl tabs = window.Page.Parent as TabControl;
            if (tabs != null)
                tabs.SelectedTab = window.Page;
            else if (window.FloatForm != null)
                window.FloatForm.Activate();
            item.Control.Focus();
        }

        public void CloseWindow(IBackendItem item)
        {
            this.CloseWindow(item, true);
        }

        /// <summary>Closes the window; ask: the WindowClosing handlers may keep it open first.</summary>
        private void CloseWindow(IBackendItem item, bool ask)
        {
            Window window;
            if (item == null || !this.windows.TryGetValue(item, out window) || window.Closed)
                return;
            if (ask)
            {
                BackendItemClosingEventArgs closing = new BackendItemClosingEventArgs(item);
                this.WindowClosing?.Invoke(this, closing);
                if (closing.Cancel)
                    return;
            }
            window.Closed = true;
            this.Detach(window);
            item.Visible = false;
            // A document closes for good; a tool window waits to be opened again.
            if (window.State == ToolWindowState.DockAsTabbedDocument)
                this.items.Remove(item);
        }

        private void Detach(Window window)
        {
            TabControl tabs = window.Page.Parent as TabControl;
            if (tabs != null)
            {
                // Mono moves the focus out of a removed page into its tab control before the control selects another,
                // and then reads its selected tab past the end: a selected last page hands the selection on first.
                if (tabs.SelectedTab == window.Page && tabs.SelectedIndex == tabs.TabCount - 1)
                    tabs.SelectedIndex = tabs.TabCount - 2;
                tabs.TabPages.Remove(window.Page);
            }
            if (window.FloatForm != null)
            {
                window.FloatForm.Controls.Remove(window.Item.Control);
                Form floatForm = window.FloatForm;
                window.FloatForm = null;
                floatForm.Dispose();
            }
        }

        private void Show(Window window)
        {
            Control control = window.Item.Control;
            this.Detach(window);
            window.Closed = false;
            control.Visible = true;
            if (window.State == ToolWindowState.Float)
            {
                Form floatForm = new Form { FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, Text = window.Item.Title, Size = window.FloatSize, Owner = this };
                if (window.FloatLocation.HasValue)
                {
                    floatForm.StartPosition = FormStartPosition.Manual;
                    floatForm.Location = window.FloatLocation.Value;
                }
                floatForm.Controls.Add(control);
                floatForm.FormClosing += (s, e) =>
                {
                    if (e.CloseReason != CloseReason.UserClosing)
                        return;
                    e.Cancel = true;
                    this.CloseWindow(window.Item);
                };
                window.FloatForm = floatForm;
                if (this.Visible)
                    floatForm.Show(this);
                return;
            }
            window.Page.Controls.Add(control);
            if (window.State == ToolWindowState.DockAsTabbedDocument)
            {
                this.DocumentTabs.TabPages.Add(window.Page);
                return;
            }
            TabControl tabs = this.GetSide(window.Side);
            Size size = window.State == ToolWindowState.AutoHiding ? window.AutoHideSize : window.DockedSize;
            if (tabs.Dock == DockStyle.Left || tabs.Dock == DockStyle.Right)
            {
                if (size.Width > 0) tabs.Width = size.Width;
            }
            else if (size.Height > 0)
                tabs.Height = size.Height;
            tabs.TabPages.Add(window.Page);
        }
    }
}
