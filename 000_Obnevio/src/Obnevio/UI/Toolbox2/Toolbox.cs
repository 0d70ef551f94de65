using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;

namespace Obnevio.UI.Toolbox2
{
    /// <summary>A category or an item of a toolbox.</summary>
    public interface IToolboxMember
    {
        string Name { get; set; }
        string Description { get; }
        Toolbox Toolbox { get; }
        Rectangle Bounds { get; }
        bool CanRename { get; }
        bool CanDelete { get; }
        bool CanMoveUp { get; }
        bool CanMoveDown { get; }
        bool CanPaste { get; }

        /// <summary>Lets the user type a new name over the member.</summary>
        void BeginEdit();
    }

    /// <summary>An entry of a toolbox category; DataKey is what a drag from it carries.</summary>
    public interface IToolboxItem : IToolboxMember
    {
        string DataKey { get; }
        string Category { get; }
        string ImageKey { get; }
        bool CanCut { get; }
        bool CanCopy { get; }
    }

    public interface IToolboxCategory : IToolboxMember
    {
        IList<IToolboxItem> Items { get; }
        bool IsExpanded { get; set; }
        bool Visible { get; set; }
    }

    /// <summary>The font and colours a toolbox draws with.</summary>
    public interface IToolboxDrawingInfo
    {
        Font Font { get; }
        Color TextColor { get; }
        Color BackColor { get; }
        Color HeaderColor { get; }
        Color SelectedColor { get; }
    }

    public enum ToolboxTabHandling
    {
        Default,
        AllowFocusAndRespondToActivationKeys
    }

    public class ToolboxSettings
    {
        public ToolboxSettings()
        {
            this.UseToolTipTitle = true;
        }

        /// <summary>Whether an item's tool tip shows its name as title above its description.</summary>
        public bool UseToolTipTitle { get; set; }

        public ToolboxTabHandling TabHandling { get; set; }
    }


    /// <summary>
    /// A list of categories, each a header that opens and closes a list of items with their
    /// images. A click selects, a double click (or Enter) activates an item, a drag carries its
    /// data key.
    /// </summary>
    public class Toolbox : BackendUserControl, IToolboxDrawingInfo
    {
        protected const int RowHeight = 20;
        private readonly List<IToolboxCategory> categories = new List<IToolboxCategory>();
        private readonly ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        private readonly ToolTip toolTip = new ToolTip();
        private int suspended;
        private Point dragStart;
        private IToolboxItem toolTipItem;
        private IToolboxItem draggedItem;
        private Pair<IToolboxCategory, int> dropIndex;
        private int dropIndicatorY = -1;
        private TextBox nameEditor;
        private IToolboxMember editedMember;

        public Toolbox()
        {
            this.Settings = new ToolboxSettings();
            this.DoubleBuffered = true;
            this.AutoScroll = true;
            this.BackColor = SystemColors.Window;
            this.AllowDrop = true;
            this.EmptyCategoryFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
        }

        public event EventHandler<ItemActivatedEventArgs> ItemActivated;

        public ToolboxSettings Settings { get; private set; }

        public ImageList Images
        {
            get { return this.images; }
        }

        public ReadOnlyCollection<IToolboxCategory> Categories
        {
            get { return this.categories.AsReadOnly(); }
        }

        public IToolboxMember SelectedMember { get; set; }

        /// <summary>The client y of the line showing where a dragged item would be dropped; -1 for none.</summary>
        public int DropIndicatorY
        {
            get { return this.dropIndicatorY; }
            set
            {
                if (this.dropIndicatorY == value)
                    return;
                this.dropIndicatorY = value;
                this.Invalidate();
            }
        }

        /// <summary>How a category's empty message is laid out.</summary>
        public TextFormatFlags EmptyCategoryFlags { get; set; }

        Color IToolboxDrawingInfo.TextColor { get { return this.ForeColor; } }

        Color IToolboxDrawingInfo.HeaderColor { get { return SystemColors.Control; } }

        Color IToolboxDrawingInfo.SelectedColor { get { return SystemColors.Highlight; } }

        public void AddCategory(IToolboxCategory category)
        {
            this.categories.Add(category);
            this.UpdateLayout();
        }

        public void RemoveCategory(IToolboxCategory category)
        {
            if (this.categories.Remove(category))
                this.UpdateLayout();
        }

        /// <summary>The category of the name, made (expanded) when there is none.</summary>
        public IToolboxCategory GetCategory(string name)
        {
            IToolboxCategory category = this.categories.FirstOrDefault(c => c.Name == name);
            if (category == null)
                this.AddCategory(category = new ToolboxCategory(this, name, string.Empty, true));
            return category;
        }

        /// <summary>Makes an item and puts it at the end of its category.</summary>
        protected virtual IToolboxItem CreateItem(string name, string dataKey, string description, string category, string imageKey)
        {
            return new ToolboxItem(this, name, dataKey, description, category, imageKey);
        }

        public IToolboxItem AddItem(string name, string dataKey, string description, string category, string imageKey)
        {
            IToolboxItem item = this.CreateItem(name, dataKey, description, category, imageKey);
            ((ToolboxCategory)this.GetCategory(category)).AddItem(item, -1);
            return item;
        }

        public void SuspendLayoutUpdates()
        {
            this.suspended++;
        }

        public void ResumeLayoutUpdates(bool update)
        {
            if (this.suspended > 0)
                this.suspended--;
            if (update)
                this.UpdateLayout();
        }

        /// <summary>Places the headers and the items of the open categories one under another.</summary>
        public void UpdateLayout()
        {
            if (this.suspended > 0)
                return;
            int y = 0, width = Math.Max(0, this.ClientSize.Width);
            foreach (ToolboxCategory category in this.categories.OfType<ToolboxCategory>())
            {
                if (!category.Visible)
                    continue;
                category.Bounds = new Rectangle(0, y, width, RowHeight);
                y += RowHeight;
                category.EmptyBounds = Rectangle.Empty;
                if (!category.IsExpanded)
                    continue;
                if (category.Items.Count == 0)
                {
                    category.EmptyBounds = new Rectangle(0, y, width, RowHeight * 2);
                    y += RowHeight * 2;
                }
                foreach (ToolboxItem item in category.Items.OfType<ToolboxItem>())
                {
                    item.Bounds = new Rectangle(0, y, width, RowHeight + item.RowPadding.Vertical);
                    y += item.Bounds.Height;
                }
            }
            this.AutoScrollMinSize = new Size(0, y);
            this.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.TranslateTransform(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);
            foreach (ToolboxCategory category in this.categories.OfType<ToolboxCategory>().Where(c => c.Visible))
            {
                category.Draw(e.Graphics, this);
                if (!category.IsExpanded)
                    continue;
                if (category.Items.Count == 0)
                    category.DrawEmpty(e.Graphics, this);
                foreach (ToolboxItem item in category.Items.OfType<ToolboxItem>())
                    item.Draw(e.Graphics, this);
            }
            if (this.dropIndicatorY >= 0)
            {
                e.Graphics.ResetTransform();
                using (Pen pen = new Pen(this.ForeColor, 2))
                    e.Graphics.DrawLine(pen, 0, this.dropIndicatorY, this.ClientSize.Width, this.dropIndicatorY);
            }
        }

        /// <summary>The category or item under the point of the client area.</summary>
        public IToolboxMember HitTest(Point point)
        {
            point.Offset(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y);
            foreach (IToolboxCategory category in this.categories.Where(c => c.Visible))
            {
                if (category.Bounds.Contains(point))
                    return category;
                if (category.IsExpanded)
                    foreach (IToolboxItem item in category.Items)
                        if (item.Bounds.Contains(point))
                            return item;
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            IToolboxMember member = this.HitTest(e.Location);
            this.SelectedMember = member;
            this.dragStart = e.Location;
            IToolboxCategory category = member as IToolboxCategory;
            if (category != null && e.Button == MouseButtons.Left)
            {
                category.IsExpanded = !category.IsExpanded;
                this.UpdateLayout();
            }
            if (e.Button == MouseButtons.Right && member != null)
                this.ShowContextMenu(member, e.X, e.Y);
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            IToolboxItem item = this.HitTest(e.Location) as IToolboxItem;
            if (e.Button == MouseButtons.Left && item != null && item == this.SelectedMember
                && (Math.Abs(e.X - this.dragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - this.dragStart.Y) > SystemInformation.DragSize.Height))
            {
                this.draggedItem = item;
                try
                {
                    this.DoDragDrop(item.DataKey, DragDropEffects.Copy | DragDropEffects.Move);
                }
                finally
                {
                    this.draggedItem = null;
                    this.dropIndex = null;
                    this.DropIndicatorY = -1;
                }
                return;
            }
            if (item == this.toolTipItem)
                return;
            this.toolTipItem = item;
            this.toolTip.ToolTipTitle = item != null && this.Settings.UseToolTipTitle ? item.Name : string.Empty;
            this.toolTip.SetToolTip(this, item == null ? null : item.Description);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            ToolboxItem item = this.HitTest(e.Location) as ToolboxItem;
            if (item != null)
                item.Activate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            ToolboxItem item = this.SelectedMember as ToolboxItem;
            if (e.KeyCode == Keys.Enter && item != null)
                item.Activate();
        }

        /// <summary>Where an item dropped at the client point goes: its category and the index there; null off the categories.</summary>
        protected Pair<IToolboxCategory, int> GetDropIndex(Point point)
        {
            point.Offset(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y);
            foreach (IToolboxCategory category in this.categories.Where(c => c.Visible))
            {
                if (category.Bounds.Contains(point))
                    return new Pair<IToolboxCategory, int>(category, category.IsExpanded ? 0 : category.Items.Count);
                if (!category.IsExpanded)
                    continue;
                if (category is ToolboxCategory && ((ToolboxCategory)category).EmptyBounds.Contains(point))
                    return new Pair<IToolboxCategory, int>(category, 0);
                for (int i = 0; i < category.Items.Count; i++)
                {
                    Rectangle bounds = category.Items[i].Bounds;
                    if (bounds.Contains(point))
                        return new Pair<IToolboxCategory, int>(category, point.Y < bounds.Top + bounds.Height / 2 ? i : i + 1);
                }
            }
            return null;
        }

        /// <summary>Draws the drop line where the item would go (before the item at the index, else under the category's last row); false where it may not be dropped.</summary>
        protected virtual bool UpdateDropIndicatorY(Pair<IToolboxCategory, int> index, IToolboxItem item)
        {
            IToolboxCategory category = index.First;
            int y;
            if (!category.IsExpanded || category.Items.Count == 0)
                y = category.Bounds.Bottom;
            else if (index.Second < category.Items.Count)
                y = category.Items[index.Second].Bounds.Top;
            else
                y = category.Items[category.Items.Count - 1].Bounds.Bottom;
            this.DropIndicatorY = y + this.AutoScrollPosition.Y;
            return true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            this.dropIndex = this.draggedItem == null ? null : this.GetDropIndex(this.PointToClient(new Point(e.X, e.Y)));
            if (this.dropIndex != null && this.UpdateDropIndicatorY(this.dropIndex, this.draggedItem))
            {
                e.Effect = DragDropEffects.Move;
                return;
            }
            this.dropIndex = null;
            this.DropIndicatorY = -1;
            e.Effect = DragDropEffects.None;
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            this.dropIndex = null;
            this.DropIndicatorY = -1;
        }

        /// <summary>Moves the dragged item to where the drop line stands.</summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            IToolboxItem item = this.draggedItem;
            ToolboxCategory target = this.dropIndex == null ? null : this.dropIndex.First as ToolboxCategory;
            ToolboxCategory source = this.categories.OfType<ToolboxCategory>().FirstOrDefault(c => c.Items.Contains(item));
            if (item == null || target == null || source == null)
                return;
            int index = this.dropIndex.Second;
            if (source == target && source.Items.IndexOf(item) < index)
                index--;
            source.Delete(item, false);
            target.AddItem(item, index);
            this.SelectedMember = item;
        }

        /// <summary>Shows a box over the member to type its new name: Enter (or leaving the box) keeps it, where a category accepts it; Escape drops it.</summary>
        public void BeginEdit(IToolboxMember member)
        {
            if (member == null || !member.CanRename)
                return;
            this.EndEdit(false);
            this.editedMember = member;
            Rectangle bounds = member.Bounds;
            bounds.Offset(this.AutoScrollPosition);
            TextBox box = new TextBox { Bounds = bounds, Text = member.Name };
            box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    e.SuppressKeyPress = true;
                    this.EndEdit(e.KeyCode == Keys.Enter);
                }
            };
            box.LostFocus += (s, e) => this.EndEdit(true);
            this.nameEditor = box;
            this.Controls.Add(box);
            box.SelectAll();
            box.Focus();
        }

        private void EndEdit(bool keep)
        {
            TextBox box = this.nameEditor;
            IToolboxMember member = this.editedMember;
            if (box == null)
                return;
            this.nameEditor = null;
            this.editedMember = null;
            string name = box.Text, error = null;
            this.Controls.Remove(box);
            box.Dispose();
            if (!keep || name == member.Name)
                return;
            ToolboxCategory category = member as ToolboxCategory;
            if (category != null && !category.ValidateName(name, out error))
                RtlMessageBox.Show(this, error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
                member.Name = name;
            this.Invalidate();
        }

        /// <summary>Shows the context menu of the member at the point; the toolbox has none of its own.</summary>
        public virtual void ShowContextMenu(IToolboxMember member, int x, int y)
        {
            if (this.ContextMenuStrip != null)
                this.ContextMenuStrip.Show(this, x, y);
        }

        protected virtual void OnItemActivated(ItemActivatedEventArgs e)
        {
            this.ItemActivated?.Invoke(this, e);
        }

        internal void RaiseItemActivated(IToolboxItem item)
        {
            this.OnItemActivated(new ItemActivatedEventArgs(item));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDisposable category in this.categories.OfType<IDisposable>().ToList())
                    category.Dispose();
                this.images.Dispose();
                this.toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A category of a toolbox: a header and, while expanded, its items.</summary>
    public class ToolboxCategory : IToolboxCategory, IDisposable
    {
        private readonly List<IToolboxItem> items = new List<IToolboxItem>();
        private readonly Toolbox toolbox;
        private bool expanded;

        public ToolboxCategory(Toolbox toolbox, string defaultName, string description, bool expanded)
        {
            this.toolbox = toolbox;
            this.Name = defaultName;
            this.Description = description;
            this.expanded = expanded;
            this.Visible = true;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public Toolbox Toolbox
        {
            get { return this.toolbox; }
        }

        protected Toolbox ToolboxInternal
        {
            get { return this.toolbox; }
        }

        public Rectangle Bounds { get; internal set; }

        /// <summary>Where the message of an empty, expanded category stands.</summary>
        public Rectangle EmptyBounds { get; internal set; }

        public bool Visible { get; set; }

        public virtual bool IsExpanded
        {
            get { return this.expanded; }
            set
            {
                if (this.expanded == value)
                    return;
                this.expanded = value;
                foreach (ToolboxItem item in this.items.OfType<ToolboxItem>())
                    item.NotifyCategoryIsExpandedChanged();
            }
        }

        public IList<IToolboxItem> Items
        {
            get { return this.items.AsReadOnly(); }
        }

        protected List<IToolboxItem> ItemsInternal
        {
            get { return this.items; }
        }

        public virtual bool CanRename { get { return true; } }

        public virtual bool CanDelete { get { return true; } }

        public virtual bool CanMoveUp { get { return this.toolbox.Categories.IndexOf(this) > 0; } }

        public virtual bool CanMoveDown
        {
            get
            {
                int index = this.toolbox.Categories.IndexOf(this);
                return index >= 0 && index < this.toolbox.Categories.Count - 1;
            }
        }

        public virtual bool CanPaste { get { return true; } }

        public virtual bool CanSort { get { return this.items.Count > 1; } }

        public void BeginEdit()
        {
            this.toolbox.BeginEdit(this);
        }

        /// <summary>Whether the name may be given to the category: not empty, and no other category has it.</summary>
        public virtual bool ValidateName(string newName, out string validationError)
        {
            validationError = null;
            if (string.IsNullOrWhiteSpace(newName))
                validationError = "The name cannot be empty.";
            else if (this.toolbox.Categories.Any(c => c != this && string.Equals(c.Name, newName, StringComparison.CurrentCultureIgnoreCase)))
                validationError = string.Format("A category named '{0}' exists already.", newName);
            return validationError == null;
        }

        /// <summary>Puts the item in the category at the index (-1: at the end).</summary>
        public void AddItem(IToolboxItem item, int index)
        {
            if (index < 0 || index > this.items.Count)
                index = this.items.Count;
            this.items.Insert(index, item);
            ToolboxItem toolboxItem = item as ToolboxItem;
            if (toolboxItem != null)
                toolboxItem.Category = this.Name;
            this.OnItemAdded(item, index);
            this.toolbox.UpdateLayout();
        }

        /// <summary>Takes the item out of the category, disposing of it when asked.</summary>
        public void Delete(IToolboxItem item, bool dispose)
        {
            if (!this.items.Remove(item))
                return;
            this.OnItemRemoved(item);
            if (this.toolbox.SelectedMember == item)
                this.toolbox.SelectedMember = null;
            if (dispose && item is IDisposable)
                ((IDisposable)item).Dispose();
            this.toolbox.UpdateLayout();
        }

        /// <summary>Sorts the items by name.</summary>
        public void Sort()
        {
            this.items.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
            this.toolbox.UpdateLayout();
        }

        protected virtual void OnItemAdded(IToolboxItem item, int index)
        {
        }

        protected virtual void OnItemRemoved(IToolboxItem item)
        {
        }

        internal void Draw(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            using (Brush brush = new SolidBrush(this.toolbox.SelectedMember == this ? drawingInfo.SelectedColor : drawingInfo.HeaderColor))
                g.FillRectangle(brush, this.Bounds);
            using (Font bold = new Font(drawingInfo.Font, FontStyle.Bold))
                TextRenderer.DrawText(g, (this.IsExpanded ? "- " : "+ ") + this.Name, bold, this.Bounds, drawingInfo.TextColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        internal void DrawEmpty(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            this.DrawEmptyMessage(g, drawingInfo);
        }

        /// <summary>Draws the message of an empty category in EmptyBounds.</summary>
        protected virtual void DrawEmptyMessage(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            TextRenderer.DrawText(g, "There are no usable items in this group.", drawingInfo.Font, this.EmptyBounds, SystemColors.GrayText, this.toolbox.EmptyCategoryFlags);
        }

        public virtual void Dispose()
        {
            foreach (IDisposable item in this.items.OfType<IDisposable>().ToList())
                item.Dispose();
            this.items.Clear();
        }
    }

    /// <summary>An item of a toolbox: its name, image, description and data key.</summary>
    public class ToolboxItem : IToolboxItem, IDisposable
    {
        private readonly Toolbox toolbox;
        private string name;
        private Rectangle bounds;

        public ToolboxItem(Toolbox toolbox, string name, string dataKey, string description, string category, string imageKey)
        {
            this.toolbox = toolbox;
            this.name = name;
            this.DataKey = dataKey;
            this.Description = description;
            this.Category = category;
            this.ImageKey = imageKey;
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name == value)
                    return;
                string old = this.name;
                this.name = value;
                this.OnNameChanged(old, value);
                this.toolbox.Invalidate();
            }
        }

        public string DataKey { get; private set; }

        public string Description { get; set; }

        /// <summary>The name of the category holding the item.</summary>
        public string Category { get; internal set; }

        public string ImageKey { get; set; }

        public Toolbox Toolbox
        {
            get { return this.toolbox; }
        }

        public Rectangle Bounds
        {
            get { return this.bounds; }
            internal set
            {
                if (this.bounds == value)
                    return;
                Rectangle old = this.bounds;
                this.bounds = value;
                this.OnBoundsChanged(old, value);
            }
        }

        /// <summary>Space above and below the item's row.</summary>
        protected virtual Padding Padding
        {
            get { return Padding.Empty; }
        }

        protected Toolbox ToolboxInternal
        {
            get { return this.toolbox; }
        }

        internal Padding RowPadding
        {
            get { return this.Padding; }
        }

        protected IToolboxCategory OwningCategory
        {
            get { return this.toolbox.Categories.FirstOrDefault(c => c.Items.Contains(this)); }
        }

        public virtual bool CanCut { get { return this.CanDelete; } }

        public virtual bool CanCopy { get { return true; } }

        public virtual bool CanPaste { get { return true; } }

        public virtual bool CanRename { get { return true; } }

        public virtual bool CanDelete { get { return true; } }

        public virtual bool CanMoveUp
        {
            get
            {
                IToolboxCategory category = this.OwningCategory;
                return category != null && category.Items.IndexOf(this) > 0;
            }
        }

        public virtual bool CanMoveDown
        {
            get
            {
                IToolboxCategory category = this.OwningCategory;
                return category != null && category.Items.IndexOf(this) < category.Items.Count - 1;
            }
        }

        /// <summary>Whether the clipboard holds what may be pasted beside this item.</summary>
        protected virtual bool ClipboardHasValidData()
        {
            return Clipboard.ContainsText();
        }

        /// <summary>Runs the item (double click, Enter).</summary>
        public void BeginEdit()
        {
            this.toolbox.BeginEdit(this);
        }

        public virtual void Activate()
        {
            this.toolbox.RaiseItemActivated(this);
        }

        /// <summary>Takes the item out of its category.</summary>
        public virtual void Delete()
        {
            ToolboxCategory category = this.OwningCategory as ToolboxCategory;
            if (category != null)
                category.Delete(this, true);
        }

        protected virtual void OnNameChanged(string oldName, string newName)
        {
        }

        protected virtual void OnBoundsChanged(Rectangle oldBounds, Rectangle newBounds)
        {
        }

        /// <summary>Called when the item's category opens or closes.</summary>
        protected virtual void OnCategoryIsExpandedChanged()
        {
        }

        internal void NotifyCategoryIsExpandedChanged()
        {
            this.OnCategoryIsExpandedChanged();
        }

        internal void Draw(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            this.DrawBackground(g, drawingInfo);
            Rectangle row = new Rectangle(this.bounds.X, this.bounds.Y + this.Padding.Top, this.bounds.Width, RowHeightOf(this));
            int x = row.X + 4;
            if (this.ImageKey != null && this.toolbox.Images.Images.ContainsKey(this.ImageKey))
            {
                g.DrawImage(this.toolbox.Images.Images[this.ImageKey], x, row.Y + (row.Height - 16) / 2, 16, 16);
            }
            x += 20;
            bool selected = this.toolbox.SelectedMember == this;
            TextRenderer.DrawText(g, this.name, drawingInfo.Font, new Rectangle(x, row.Y, row.Right - x, row.Height), selected ? SystemColors.HighlightText : drawingInfo.TextColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        private static int RowHeightOf(ToolboxItem item)
        {
            return item.bounds.Height - item.Padding.Vertical;
        }

        /// <summary>Fills the item's row: highlighted while selected.</summary>
        protected virtual void DrawBackground(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            using (Brush brush = new SolidBrush(this.toolbox.SelectedMember == this ? drawingInfo.SelectedColor : drawingInfo.BackColor))
                g.FillRectangle(brush, this.bounds);
        }

        public virtual void Dispose()
        {
        }
    }
}

namespace Obnevio
{
    using Obnevio.UI.Toolbox2;

    /// <summary>An item of a toolbox was activated (double click, Enter).</summary>
    public class ItemActivatedEventArgs : EventArgs
    {
        public ItemActivatedEventArgs(IToolboxItem item)
        {
            this.Item = item;
        }

        public IToolboxItem Item { get; private set; }
    }
}
