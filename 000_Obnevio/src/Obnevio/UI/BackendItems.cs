using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    public delegate void TitleChangedEventHandler(object sender, EventArgs e);

    public delegate void DescriptionChangedEventHandler(object sender, EventArgs e);

    public delegate void SelectedDocumentChangedEventHandler(object sender, SelectedDocumentChangedEventArgs e);

    public class SelectedDocumentChangedEventArgs : EventArgs
    {
        public SelectedDocumentChangedEventArgs(IBackendItem document)
        {
            this.Document = document;
        }

        /// <summary>The document now selected; null when none is open.</summary>
        public IBackendItem Document { get; private set; }
    }

    /// <summary>
    /// A window of the main form: a tool window (docked, floating or hidden) or, when
    /// IsTabbedDocument, a document among the form's document tabs. Key names it in saved layouts.
    /// </summary>
    public interface IBackendItem
    {
        string Title { get; set; }
        string Description { get; set; }
        Image Image { get; }
        bool IsTabbedDocument { get; }
        bool Visible { get; set; }
        Control Control { get; }
        string Key { get; }
        event TitleChangedEventHandler TitleChanged;
        event DescriptionChangedEventHandler DescriptionChanged;
        event EventHandler VisibleChanged;
    }

    /// <summary>Where DockTo puts a window: a side of the form (or of the target window), or among the target's tabs.</summary>
    public enum DockLocation
    {
        Left,
        Right,
        Top,
        Bottom,
        Center,
        Fill_Left,
        Fill_Right,
        Fill_Top,
        Fill_Bottom,
        Fill_Tab
    }

    public enum ToolWindowState
    {
        Normal,
        AutoHiding,
        AutoHide = AutoHiding,
        Float,
        DockAsTabbedDocument,
        Hidden
    }

    /// <summary>What the user may do with a tool window.</summary>
    public enum ToolWindowSetting
    {
        AutoHide,
        Close,
        Float,
        Dock
    }

    /// <summary>The items of a backend; adding one shows it in the form that holds the collection.</summary>
    public class BackendItemCollection : Collection<IBackendItem>
    {
        public event EventHandler<BackendItemEventArgs> ItemAdded;

        public event EventHandler<BackendItemEventArgs> ItemRemoved;

        protected override void InsertItem(int index, IBackendItem item)
        {
            base.InsertItem(index, item);
            this.ItemAdded?.Invoke(this, new BackendItemEventArgs(item));
        }

        protected override void RemoveItem(int index)
        {
            IBackendItem item = this[index];
            base.RemoveItem(index);
            this.ItemRemoved?.Invoke(this, new BackendItemEventArgs(item));
        }
    }

    public class BackendItemEventArgs : EventArgs
    {
        public BackendItemEventArgs(IBackendItem item)
        {
            this.Item = item;
        }

        public IBackendItem Item { get; private set; }
    }

    /// <summary>A window of the main form is about to be closed by the user; Cancel keeps it open.</summary>
    public class BackendItemClosingEventArgs : BackendItemEventArgs
    {
        public BackendItemClosingEventArgs(IBackendItem item)
            : base(item)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>A user control shown as a window of the main form; setting Title also names the control.</summary>
    public class BackendUserControl : UserControl, IBackendItem
    {
        private string title = string.Empty, description = string.Empty;

        public BackendUserControl()
        {
        }

        /// <summary>A window that saved layouts name <paramref name="key"/>.</summary>
        public BackendUserControl(string key)
        {
            this.Key = key;
        }

        public event TitleChangedEventHandler TitleChanged;

        public event DescriptionChangedEventHandler DescriptionChanged;

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value ?? string.Empty;
                this.Name = this.title;
                this.Text = this.title;
                this.TitleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                this.description = value ?? string.Empty;
                this.DescriptionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Image Image { get; set; }

        public bool IsTabbedDocument { get; set; }

        public string Key { get; set; }

        public Control Control
        {
            get { return this; }
        }
    }

    /// <summary>A view whose content can be fetched again.</summary>
    public interface IRefreshView
    {
        bool CanRefresh { get; }

        void Refresh();
    }

    /// <summary>A control that takes the focus itself when the edit panel gives it (fromBack: reached going backwards).</summary>
    public interface ICustomSelectionFocus
    {
        void SetSelectionFocus(bool fromBack);
    }

    /// <summary>A control naming the text box that tokens are put into.</summary>
    public interface ISpecifyTextBoxTarget
    {
        LfTextBox TextBox { get; }
    }
}
