/*
 * Draws a scrolling list of collapsible categories and their items in one control. It handles
 * selection, hot tracking, tool tips, activation, renaming, copy and paste, and drag-and-drop
 * reordering of items. Toolbox owns the category list and lays every header and item row out in
 * content coordinates in UpdateLayout; painting, hit testing and drop placement all shift by
 * AutoScrollPosition to match. ToolboxCategory and ToolboxItem keep a reference back to the
 * toolbox, draw themselves with its settings, and call UpdateLayout after every change to their
 * lists, which SuspendLayoutUpdates can hold back. Drags move only items picked up in this same
 * toolbox.
 */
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
        /// <summary>
        /// Each member answers the Can flags from its own position and type. The toolbox's Copy and
        /// Paste check CanCopy and CanPaste, BeginEdit checks CanRename, and MoveUp and MoveDown in
        /// the shown classes check the move flags.
        /// </summary>
        bool CanRename { get; }
        bool CanDelete { get; }
        bool CanMoveUp { get; }
        bool CanMoveDown { get; }
        bool CanPaste { get; }

        /// <summary>Lets the user type a new name over the member.</summary>
        void BeginEdit();

        /// <summary>Moves the member one place up (an item in its category, a category among the categories).</summary>
        void MoveUp();

        void MoveDown();
    }

    /// <summary>An entry of a toolbox category; DataKey is what a drag from it carries.</summary>
    public interface IToolboxItem : IToolboxMember
    {
        string DataKey { get; }
        /// <summary>
        /// The name of the holding category; ToolboxCategory.AddItem rewrites it on ToolboxItem
        /// objects, so it follows the item when the item moves.
        /// </summary>
        string Category { get; }
        string ImageKey { get; }
        bool CanCut { get; }
        bool CanCopy { get; }

        /// <summary>The item's place in its category (-1 outside one).</summary>
        int Index { get; }
    }

    public interface IToolboxCategory : IToolboxMember
    {
        /// <summary>
        /// ToolboxCategory gives a read-only view; items are added and removed through its AddItem
        /// and Delete.
        /// </summary>
        IList<IToolboxItem> Items { get; }
        bool IsExpanded { get; set; }
        /// <summary>
        /// Hidden categories are skipped by layout, painting, hit testing and drop placement, but
        /// FindItem still searches them.
        /// </summary>
        bool Visible { get; set; }
        int ItemCount { get; }
    }

    /// <summary>The font and colours a toolbox draws with.</summary>
    public interface IToolboxDrawingInfo
    {
        /// <summary>
        /// Toolbox answers Font and BackColor with its own Control properties.
        /// </summary>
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
            this.AllowDragDrop = true;
            this.LinkBehavior = LinkBehavior.SystemDefault;
            // Drawn by ToolboxCategory.DrawEmptyMessage inside the two-row gap that an open, empty
            // category gets.
            this.EmptyCategoryMessage = "There are no usable items in this group.";
        }

        /// <summary>Whether item names are drawn as links (underlined as LinkBehavior says, in the link colour).</summary>
        public bool ShowItemsAsLinks { get; set; }

        /// <summary>
        /// Read only when ShowItemsAsLinks is set. SystemDefault and AlwaysUnderline both underline
        /// every item, HoverUnderline underlines only the hot item, and NeverUnderline underlines
        /// none.
        /// </summary>
        public LinkBehavior LinkBehavior { get; set; }

        /// <summary>Whether items may be dragged (out of the toolbox, or to another place in it).</summary>
        public bool AllowDragDrop { get; set; }

        /// <summary>Whether categories are kept in name order as they are added.</summary>
        public bool AutomaticCategorySorting { get; set; }

        /// <summary>Whether items are kept in name order as they are added.</summary>
        public bool AutomaticItemSorting { get; set; }

        /// <summary>The text an open category without items shows.</summary>
        public string EmptyCategoryMessage { get; set; }

        /// <summary>Whether an item's tool tip shows its name as title above its description.</summary>
        public bool UseToolTipTitle { get; set; }

        public ToolboxTabHandling TabHandling { get; set; }
    }


    /// <summary>How a category or item is drawn in one state (normal, hot, selected, selected and hot); empty colours and a null font leave the toolbox's own.</summary>
    public class ToolboxMemberDrawingInfo
    {
        /// <summary>
        /// Color.Empty, the default, means the toolbox's own colour for the state is used.
        /// </summary>
        public Color BackgroundColor { get; set; }
        public bool DrawBorder { get; set; }
        /// <summary>
        /// An empty border colour falls back to the toolbox's text colour.
        /// </summary>
        public Color BorderColor { get; set; }
        public Color TextColor { get; set; }
        public Font Font { get; set; }
        public bool UseGradient { get; set; }
    }

    /// <summary>How the categories (or the items) of a toolbox look and what the user may do with them.</summary>
    public class ToolboxMemberSettings
    {
        public ToolboxMemberSettings()
        {
            // Each state has its own instance; the setters are private, so callers change these
            // objects in place.
            this.DrawingInfo = new ToolboxMemberDrawingInfo();
            this.HotDrawingInfo = new ToolboxMemberDrawingInfo();
            this.SelectedDrawingInfo = new ToolboxMemberDrawingInfo();
            this.SelectedAndHotDrawingInfo = new ToolboxMemberDrawingInfo();
            this.AllowCreation = this.AllowDeletion = this.AllowRenaming = this.AllowReordering = true;
            // Pixels between the 16-pixel image slot and the name.
            this.ImageTextSpace = 4;
        }

        /// <summary>Space around the member's row.</summary>
        public Padding Padding { get; set; }
        public ToolboxMemberDrawingInfo DrawingInfo { get; private set; }
        public ToolboxMemberDrawingInfo HotDrawingInfo { get; private set; }
        public ToolboxMemberDrawingInfo SelectedDrawingInfo { get; private set; }
        public ToolboxMemberDrawingInfo SelectedAndHotDrawingInfo { get; private set; }
        public bool AllowCreation { get; set; }
        public bool AllowDeletion { get; set; }
        public bool AllowRenaming { get; set; }
        public bool AllowReordering { get; set; }

        /// <summary>The space between an item's image and its name.</summary>
        public int ImageTextSpace { get; set; }

        /// <summary>The drawing of the state.</summary>
        internal ToolboxMemberDrawingInfo For(bool selected, bool hot)
        {
            // A selected category under the mouse uses SelectedAndHotDrawingInfo; an unselected
            // one away from the mouse uses DrawingInfo.
            return selected ? (hot ? this.SelectedAndHotDrawingInfo : this.SelectedDrawingInfo) : (hot ? this.HotDrawingInfo : this.DrawingInfo);
        }
    }

    /// <summary>The images of a toolbox's items, by key.</summary>
    public class ToolboxImageList
    {
        /// <summary>
        /// The toolbox's own ImageList; this class only reads and edits it by key.
        /// </summary>
        private readonly ImageList images;

        internal ToolboxImageList(ImageList images)
        {
            this.images = images;
        }

        public Image this[string key]
        {
            // A null key, or a key not in the list, gives null.
            get { return key != null && this.images.Images.ContainsKey(key) ? this.images.Images[key] : null; }
            set
            {
                // Assigning replaces any image under the key; assigning null only removes it.
                if (this.images.Images.ContainsKey(key))
                    this.images.Images.RemoveByKey(key);
                if (value != null)
                    this.images.Images.Add(key, value);
            }
        }
    }

    /// <summary>
    /// A list of categories, each a header that opens and closes a list of items with their
    /// images. A click selects, a double click (or Enter) activates an item, a drag carries its
    /// data key.
    /// </summary>
    public class Toolbox : BackendUserControl, IToolboxDrawingInfo
    {
        /// <summary>
        /// The height of a header, and of an item before its padding; an empty open category gets
        /// two of these.
        /// </summary>
        protected const int RowHeight = 20;
        /// <summary>
        /// The order here is the order of layout, painting and hit testing.
        /// </summary>
        private readonly List<IToolboxCategory> categories = new List<IToolboxCategory>();
        /// <summary>
        /// 32-bit depth keeps the images' alpha channel.
        /// </summary>
        private readonly ImageList images = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        /// <summary>
        /// This resolves to Obnevio.UI.ToolTip, the wrapping owner-drawn tip, because that
        /// namespace encloses this one.
        /// </summary>
        private readonly ToolTip toolTip = new ToolTip();
        /// <summary>
        /// The nesting count of SuspendLayoutUpdates; UpdateLayout does nothing while it is above
        /// zero.
        /// </summary>
        private int suspended;
        /// <summary>
        /// The client point of the last press, which the mouse must move away from by more than the
        /// system drag size before a drag starts.
        /// </summary>
        private Point dragStart;
        /// <summary>
        /// The item the tip was last set for; the tip is reset only when the mouse reaches a
        /// different item.
        /// </summary>
        private IToolboxItem toolTipItem;
        /// <summary>
        /// Non-null only while DoDragDrop runs for one of this toolbox's items; OnDragOver and
        /// OnDragDrop ignore any other drag.
        /// </summary>
        private IToolboxItem draggedItem;
        /// <summary>
        /// The category and insertion index from the last OnDragOver, used by OnDragDrop.
        /// </summary>
        private Pair<IToolboxCategory, int> dropIndex;
        private int dropIndicatorY = -1;
        /// <summary>
        /// The rename box and the member it edits; both are null when no rename is open.
        /// </summary>
        private TextBox nameEditor;
        private IToolboxMember editedMember;

        public Toolbox()
        {
            this.Settings = new ToolboxSettings();
            this.ItemSettings = new ToolboxMemberSettings();
            this.CategorySettings = new ToolboxMemberSettings();
            this.ImageList = new ToolboxImageList(this.images);
            // Double buffering keeps the full repaints from flickering, and AutoScroll scrolls
            // over the AutoScrollMinSize that UpdateLayout sets.
            this.DoubleBuffered = true;
            this.AutoScroll = true;
            this.BackColor = SystemColors.Window;
            this.AllowDrop = true;
            // The default layout of the empty-category message: centred both ways and wrapped.
            this.EmptyCategoryFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;
        }

        public event EventHandler<ItemActivatedEventArgs> ItemActivated;

        public ToolboxSettings Settings { get; private set; }

        public ToolboxMemberSettings ItemSettings { get; private set; }

        public ToolboxMemberSettings CategorySettings { get; private set; }

        /// <summary>The item images by key (those of Images).</summary>
        public ToolboxImageList ImageList { get; private set; }

        /// <summary>How far items stand in from the toolbox's edge.</summary>
        public int ItemIndent
        {
            // Fixed; ToolboxItem.Draw adds it to the item's left padding before the image.
            get { return 4; }
        }

        /// <summary>The category of the name; null when there is none.</summary>
        public IToolboxCategory this[string name]
        {
            // An exact, case-sensitive match; the first category with the name wins.
            get { return this.categories.FirstOrDefault(c => c.Name == name); }
        }

        /// <summary>The DataKey of the item last copied (Copy); null for none.</summary>
        public string ClipboardItemID { get; set; }

        /// <summary>The member under the mouse.</summary>
        protected IToolboxMember HotMember { get; private set; }

        internal bool IsHot(IToolboxMember member)
        {
            // Null is never hot, so nothing matches while the mouse is over no member.
            return member != null && member == this.HotMember;
        }

        /// <summary>Set while the toolbox's context menu shows: no tool tips then.</summary>
        protected bool ShowingContextMenu { get; set; }

        /// <summary>The item whose DataKey is the id; null when none is.</summary>
        public IToolboxItem FindItem(string id)
        {
            // Searches every category, hidden or not, in order and returns the first item whose
            // key matches.
            return this.categories.SelectMany(c => c.Items).FirstOrDefault(i => i.DataKey == id);
        }

        /// <summary>Remembers the selected item (if it may be copied) for Paste.</summary>
        public void Copy()
        {
            IToolboxItem item = this.SelectedMember as IToolboxItem;
            if (item != null && item.CanCopy)
                this.ClipboardItemID = item.DataKey;
        }

        /// <summary>Puts a new item made from the item copied (CreateItem) after the selected item, or at the end of the selected category.</summary>
        public void Paste()
        {
            // The copied item is looked up by key again, so if it was deleted after Copy, Paste
            // does nothing.
            IToolboxItem copied = string.IsNullOrEmpty(this.ClipboardItemID) ? null : this.FindItem(this.ClipboardItemID);
            IToolboxMember target = this.SelectedMember;
            if (copied == null || target == null || !target.CanPaste)
                return;
            // A selected category takes the paste itself; a selected item lends its category.
            ToolboxCategory category = (target as ToolboxCategory) ?? this.categories.OfType<ToolboxCategory>().FirstOrDefault(c => c.Items.Contains(target as IToolboxItem));
            if (category == null)
                return;
            // A fresh Guid key keeps the new item apart from its source, which FindItem would
            // otherwise find first.
            IToolboxItem item = this.CreateItem(copied.Name, Guid.NewGuid().ToString(), copied.Description, category.Name, copied.ImageKey);
            // The new item goes right after the selected item (a selected item at index 2 gives
            // index 3), or at the end of a selected category. With AutomaticItemSorting the list
            // is then re-sorted by name.
            category.AddItem(item, target is IToolboxItem ? ((IToolboxItem)target).Index + 1 : -1);
            this.SelectedMember = item;
        }

        /// <summary>Empties the category (its items disposed of); with removeCategory it goes too. With confirm the user is asked first.</summary>
        public void Delete(IToolboxCategory category, bool removeCategory, bool confirm)
        {
            if (confirm && RtlMessageBox.Show(this, string.Format("Delete '{0}'?", category.Name), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            ToolboxCategory owned = category as ToolboxCategory;
            if (owned != null)
            {
                // Each item's Delete would lay the toolbox out again; suspending turns this into
                // one layout at the end, done by RemoveCategory or UpdateLayout below.
                this.SuspendLayoutUpdates();
                // ToList copies the items, because Delete changes the list being walked.
                foreach (IToolboxItem item in owned.Items.ToList())
                    owned.Delete(item, true);
                this.ResumeLayoutUpdates(false);
            }
            // A category that is not a ToolboxCategory keeps its items; only its removal or the
            // new layout happens.
            if (removeCategory)
                this.RemoveCategory(category);
            else
                this.UpdateLayout();
        }

        /// <summary>Moves the category one place among the categories.</summary>
        internal void MoveCategory(IToolboxCategory category, int offset)
        {
            int index = this.categories.IndexOf(category);
            // Moves past either end are ignored: index 0 with offset -1 would give -1, so nothing
            // changes.
            if (index < 0 || index + offset < 0 || index + offset >= this.categories.Count)
                return;
            this.categories.RemoveAt(index);
            this.categories.Insert(index + offset, category);
            this.UpdateLayout();
        }

        public ImageList Images
        {
            get { return this.images; }
        }

        public ReadOnlyCollection<IToolboxCategory> Categories
        {
            // A read-only view of the live list, so later additions show through it.
            get { return this.categories.AsReadOnly(); }
        }

        /// <summary>
        /// A plain property: setting it repaints nothing, so callers invalidate the toolbox
        /// themselves.
        /// </summary>
        public IToolboxMember SelectedMember { get; set; }

        /// <summary>The client y of the line showing where a dragged item would be dropped; -1 for none.</summary>
        public int DropIndicatorY
        {
            get { return this.dropIndicatorY; }
            set
            {
                // Repaints only when the line actually moves, so repeated drag-over events at the
                // same place cause no repaint.
                if (this.dropIndicatorY == value)
                    return;
                this.dropIndicatorY = value;
                this.Invalidate();
            }
        }

        /// <summary>How a category's empty message is laid out.</summary>
        public TextFormatFlags EmptyCategoryFlags { get; set; }

        Color IToolboxDrawingInfo.TextColor { get { return this.ForeColor; } }

        /// <summary>
        /// Header and selection colours come from system colours, not from the control's
        /// properties.
        /// </summary>
        Color IToolboxDrawingInfo.HeaderColor { get { return SystemColors.Control; } }

        Color IToolboxDrawingInfo.SelectedColor { get { return SystemColors.Highlight; } }

        public void AddCategory(IToolboxCategory category)
        {
            this.categories.Add(category);
            // The whole list is sorted on each add, which keeps all categories, not only the new
            // one, in current-culture name order.
            if (this.Settings.AutomaticCategorySorting)
                this.categories.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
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
            // An exact name match, as with the indexer; a new category starts expanded with an
            // empty description.
            IToolboxCategory category = this.categories.FirstOrDefault(c => c.Name == name);
            if (category == null)
                this.AddCategory(category = new ToolboxCategory(this, name, string.Empty, true));
            return category;
        }

        /// <summary>Makes an item and puts it at the end of its category.</summary>
        protected virtual IToolboxItem CreateItem(string name, string dataKey, string description, string category, string imageKey)
        {
            // Only constructs the item; AddItem and Paste place it. An override may return its own
            // IToolboxItem type.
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
            // The count never drops below zero. With update true, the layout runs only once every
            // suspend has been matched by a resume.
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
            // Rows span the full client width, and y runs down in content coordinates. One
            // expanded category with two unpadded items, then a collapsed one, gives a header at
            // 0–20, items at 20–40 and 40–60, a second header at 60–80, and a scroll height of 80.
            int y = 0, width = Math.Max(0, this.ClientSize.Width);
            foreach (ToolboxCategory category in this.categories.OfType<ToolboxCategory>())
            {
                if (!category.Visible)
                    continue;
                category.Bounds = new Rectangle(0, y, width, RowHeight);
                y += RowHeight;
                // Cleared first, so a collapsed or non-empty category keeps no stale empty area
                // for drop tests.
                category.EmptyBounds = Rectangle.Empty;
                // Items of a collapsed category keep their last bounds; HitTest and GetDropIndex
                // check IsExpanded before looking at them.
                if (!category.IsExpanded)
                    continue;
                if (category.Items.Count == 0)
                {
                    category.EmptyBounds = new Rectangle(0, y, width, RowHeight * 2);
                    y += RowHeight * 2;
                }
                foreach (ToolboxItem item in category.Items.OfType<ToolboxItem>())
                {
                    // Each item's height adds its vertical padding, so rows may differ in height.
                    item.Bounds = new Rectangle(0, y, width, RowHeight + item.RowPadding.Vertical);
                    y += item.Bounds.Height;
                }
            }
            // Width 0 asks for no horizontal scrolling; the height is the sum of all rows.
            this.AutoScrollMinSize = new Size(0, y);
            this.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Rows span the client width, so every resize lays them out again.
            this.UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Bounds are in content coordinates; the scroll position, which is negative when
            // scrolled, moves them into view.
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
                // The drop line's y is already a client coordinate, so the scroll shift is undone
                // first.
                e.Graphics.ResetTransform();
                using (Pen pen = new Pen(this.ForeColor, 2))
                    e.Graphics.DrawLine(pen, 0, this.dropIndicatorY, this.ClientSize.Width, this.dropIndicatorY);
            }
        }

        /// <summary>The category or item under the point of the client area.</summary>
        public IToolboxMember HitTest(Point point)
        {
            // Turns a client point into a content point: scrolled down 100 pixels,
            // AutoScrollPosition.Y is -100, so a click at y 30 tests y 130.
            point.Offset(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y);
            foreach (IToolboxCategory category in this.categories.Where(c => c.Visible))
            {
                // Headers are tested before their items, and categories in list order; the first
                // hit wins.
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
            // Takes focus so that Enter reaches OnKeyDown.
            this.Focus();
            IToolboxMember member = this.HitTest(e.Location);
            // A press on empty space clears the selection.
            this.SelectedMember = member;
            this.dragStart = e.Location;
            IToolboxCategory category = member as IToolboxCategory;
            if (category != null && e.Button == MouseButtons.Left)
            {
                // A left press anywhere on a header opens or closes the category.
                category.IsExpanded = !category.IsExpanded;
                this.UpdateLayout();
            }
            // A right press selects the member first, then shows the menu for it.
            if (e.Button == MouseButtons.Right && member != null)
                this.ShowContextMenu(member, e.X, e.Y);
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            IToolboxItem item = this.HitTest(e.Location) as IToolboxItem;
            IToolboxMember hot = this.HitTest(e.Location);
            if (hot != this.HotMember)
            {
                this.HotMember = hot;
                this.Invalidate();
            }
            // A drag starts only when the left button is held on the selected item, drag-and-drop
            // is allowed, and the mouse has moved beyond the system drag size from the press in
            // either direction.
            if (e.Button == MouseButtons.Left && item != null && item == this.SelectedMember && this.Settings.AllowDragDrop
                && (Math.Abs(e.X - this.dragStart.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - this.dragStart.Y) > SystemInformation.DragSize.Height))
            {
                this.draggedItem = item;
                try
                {
                    // DoDragDrop runs until the drag ends, and the finally block clears the drag
                    // state however the drag ends.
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
            // The tip changes only when the mouse reaches a different item, or none, and is left
            // alone while the context menu shows.
            if (item == this.toolTipItem || this.ShowingContextMenu)
                return;
            this.toolTipItem = item;
            this.toolTip.ToolTipTitle = item != null && this.Settings.UseToolTipTitle ? item.Name : string.Empty;
            // Leaving the items clears the tip text; the title shows the item's name only when
            // UseToolTipTitle is set.
            this.toolTip.SetToolTip(this, item == null ? null : item.Description);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (this.HotMember != null)
            {
                this.HotMember = null;
                this.Invalidate();
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // Only items are activated here.
            ToolboxItem item = this.HitTest(e.Location) as ToolboxItem;
            if (item != null)
                item.Activate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            ToolboxItem item = this.SelectedMember as ToolboxItem;
            // Enter activates the selected item; nothing happens when a category, or nothing, is
            // selected.
            if (e.KeyCode == Keys.Enter && item != null)
                item.Activate();
        }

        /// <summary>Where an item dropped at the client point goes: its category and the index there; null off the categories.</summary>
        protected Pair<IToolboxCategory, int> GetDropIndex(Point point)
        {
            point.Offset(-this.AutoScrollPosition.X, -this.AutoScrollPosition.Y);
            foreach (IToolboxCategory category in this.categories.Where(c => c.Visible))
            {
                // Over a header, an open category takes the item at its start (index 0) and a
                // closed one at its end.
                if (category.Bounds.Contains(point))
                    return new Pair<IToolboxCategory, int>(category, category.IsExpanded ? 0 : category.Items.Count);
                if (!category.IsExpanded)
                    continue;
                // An empty open category's message area takes the item at index 0.
                if (category is ToolboxCategory && ((ToolboxCategory)category).EmptyBounds.Contains(point))
                    return new Pair<IToolboxCategory, int>(category, 0);
                for (int i = 0; i < category.Items.Count; i++)
                {
                    Rectangle bounds = category.Items[i].Bounds;
                    // The upper half of a row inserts before it and the lower half after it: with
                    // Top 40 and Height 20, y 49 gives i and y 50 gives i + 1.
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
            // The line is placed in content coordinates, then shifted into the client by the
            // scroll position.
            int y;
            // Closed or empty categories show the line under their header.
            if (!category.IsExpanded || category.Items.Count == 0)
                y = category.Bounds.Bottom;
            else if (index.Second < category.Items.Count)
                y = category.Items[index.Second].Bounds.Top;
            else
                y = category.Items[category.Items.Count - 1].Bounds.Bottom;
            this.DropIndicatorY = y + this.AutoScrollPosition.Y;
            // The base class accepts every place; an override may return false to refuse one.
            return true;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // Drags that did not start in this toolbox get no index, so they are refused.
            this.dropIndex = this.draggedItem == null ? null : this.GetDropIndex(this.PointToClient(new Point(e.X, e.Y)));
            if (this.dropIndex != null && this.UpdateDropIndicatorY(this.dropIndex, this.draggedItem))
            {
                // Move is the only effect offered for a drop inside the toolbox.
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
            // The source is found by searching the categories, because the item keeps only its
            // category's name.
            ToolboxCategory target = this.dropIndex == null ? null : this.dropIndex.First as ToolboxCategory;
            ToolboxCategory source = this.categories.OfType<ToolboxCategory>().FirstOrDefault(c => c.Items.Contains(item));
            if (item == null || target == null || source == null)
                return;
            int index = this.dropIndex.Second;
            // Removing the item first shifts the later items up, so a drop below it in the same
            // category lands one place earlier: an item at 1 dropped at index 3 (before the old
            // item 3) is inserted at 2.
            if (source == target && source.Items.IndexOf(item) < index)
                index--;
            // Removed without disposing, because the same object is put back in. Delete clears the
            // selection when it held this item, so the item is selected again afterwards.
            source.Delete(item, false);
            target.AddItem(item, index);
            this.SelectedMember = item;
        }

        /// <summary>Shows a box over the member to type its new name: Enter (or leaving the box) keeps it, where a category accepts it; Escape drops it.</summary>
        public void BeginEdit(IToolboxMember member)
        {
            if (member == null || !member.CanRename)
                return;
            // A rename that is already open is ended first, keeping its text.
            this.EndEdit(false);
            this.editedMember = member;
            Rectangle bounds = member.Bounds;
            // Member bounds are content coordinates, while the box is a child control, so its
            // bounds are moved into client coordinates.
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
            // Clicking elsewhere also keeps the typed name.
            box.LostFocus += (s, e) => this.EndEdit(true);
            this.nameEditor = box;
            this.Controls.Add(box);
            box.SelectAll();
            box.Focus();
        }

        /// <summary>
        /// keep is true from Enter and from losing focus, and false from Escape.
        /// </summary>
        private void EndEdit(bool keep)
        {
            TextBox box = this.nameEditor;
            IToolboxMember member = this.editedMember;
            if (box == null)
                return;
            // The fields are cleared before the box is removed and disposed, so a LostFocus raised
            // by the removal calls EndEdit again and finds nothing to do.
            this.nameEditor = null;
            this.editedMember = null;
            string name = box.Text, error = null;
            this.Controls.Remove(box);
            box.Dispose();
            // A cancelled or unchanged name leaves the member alone.
            if (!keep || name == member.Name)
                return;
            ToolboxCategory category = member as ToolboxCategory;
            // Only categories validate names: a rejected category name shows a warning and keeps
            // the old name, while an item takes whatever was typed.
            if (category != null && !category.ValidateName(name, out error))
                RtlMessageBox.Show(this, error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
                member.Name = name;
            this.Invalidate();
        }

        /// <summary>Shows the context menu of the member at the point; the toolbox has none of its own.</summary>
        public virtual void ShowContextMenu(IToolboxMember member, int x, int y)
        {
            // The menu is shown at the given client point; the member is not passed to it.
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
                // ToList copies the list before disposing; ToolboxCategory.Dispose disposes its
                // items too.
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
        /// <summary>
        /// The backing field of IsExpanded, set directly by the constructor so that no item is
        /// notified then.
        /// </summary>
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
                // Only the item notifications follow; the toolbox has to lay itself out again, as
                // OnMouseDown does after toggling.
                if (this.expanded == value)
                    return;
                this.expanded = value;
                foreach (ToolboxItem item in this.items.OfType<ToolboxItem>())
                    item.NotifyCategoryIsExpandedChanged();
            }
        }

        public IList<IToolboxItem> Items
        {
            // A read-only wrapper; ItemsInternal gives subclasses the list itself.
            get { return this.items.AsReadOnly(); }
        }

        protected List<IToolboxItem> ItemsInternal
        {
            get { return this.items; }
        }

        public virtual bool CanRename { get { return true; } }

        public virtual bool CanDelete { get { return true; } }

        /// <summary>
        /// IndexOf gives -1 for a category that is not in its toolbox, so such a category cannot
        /// move either way.
        /// </summary>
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

        /// <summary>
        /// Sorting fewer than two items would change nothing.
        /// </summary>
        public virtual bool CanSort { get { return this.items.Count > 1; } }

        public int ItemCount
        {
            get { return this.items.Count; }
        }

        public void MoveUp()
        {
            if (this.CanMoveUp)
                this.toolbox.MoveCategory(this, -1);
        }

        public void MoveDown()
        {
            if (this.CanMoveDown)
                this.toolbox.MoveCategory(this, 1);
        }

        /// <summary>Puts the item at the end of the category (in name order when the toolbox sorts items).</summary>
        public void AddItem(IToolboxItem item)
        {
            this.AddItem(item, -1);
        }

        /// <summary>Takes the item out of the category and disposes of it.</summary>
        public void Delete(IToolboxItem item)
        {
            this.Delete(item, true);
        }

        /// <summary>Sorts the items as the comparer orders them.</summary>
        public void Sort(IComparer<IToolboxItem> comparer)
        {
            // Ignores AutomaticItemSorting; a later AddItem with that setting on sorts the items
            // by name again.
            this.items.Sort(comparer);
            this.toolbox.UpdateLayout();
        }

        /// <summary>Moves the item by the offset within the category.</summary>
        internal void MoveItem(IToolboxItem item, int offset)
        {
            int index = this.items.IndexOf(item);
            // The same bounds rule as MoveCategory: the first item cannot move up and the last
            // cannot move down.
            if (index < 0 || index + offset < 0 || index + offset >= this.items.Count)
                return;
            this.items.RemoveAt(index);
            this.items.Insert(index + offset, item);
            this.toolbox.UpdateLayout();
        }

        public void BeginEdit()
        {
            this.toolbox.BeginEdit(this);
        }

        /// <summary>Whether the name may be given to the category: not empty, and no other category has it.</summary>
        public virtual bool ValidateName(string newName, out string validationError)
        {
            validationError = null;
            // Blank or whitespace-only names fail, and so does a name another category has in any
            // case. With 'Tools' present, 'tools' fails for every other category, while that
            // category may change the case of its own name.
            if (string.IsNullOrWhiteSpace(newName))
                validationError = "The name cannot be empty.";
            else if (this.toolbox.Categories.Any(c => c != this && string.Equals(c.Name, newName, StringComparison.CurrentCultureIgnoreCase)))
                validationError = string.Format("A category named '{0}' exists already.", newName);
            return validationError == null;
        }

        /// <summary>Puts the item in the category at the index (-1: at the end).</summary>
        public void AddItem(IToolboxItem item, int index)
        {
            // Out-of-range indexes, -1 included, mean the end: with 3 items, -1 and 7 both insert
            // at 3.
            if (index < 0 || index > this.items.Count)
                index = this.items.Count;
            this.items.Insert(index, item);
            // With sorting on, the item ends where its name sorts, so the index given to
            // OnItemAdded is the requested place, which may not be the final one.
            if (this.toolbox.Settings.AutomaticItemSorting)
                this.items.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
            ToolboxItem toolboxItem = item as ToolboxItem;
            if (toolboxItem != null)
                toolboxItem.Category = this.Name;
            this.OnItemAdded(item, index);
            this.toolbox.UpdateLayout();
        }

        /// <summary>Takes the item out of the category, disposing of it when asked.</summary>
        public void Delete(IToolboxItem item, bool dispose)
        {
            // An item that is not in this category is ignored.
            if (!this.items.Remove(item))
                return;
            this.OnItemRemoved(item);
            // Clears the toolbox's selection so that it does not point at a removed item.
            if (this.toolbox.SelectedMember == item)
                this.toolbox.SelectedMember = null;
            // Only IDisposable items are disposed, and only when asked; moves pass false.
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
            bool selected = this.toolbox.SelectedMember == this;
            ToolboxMemberDrawingInfo state = this.toolbox.CategorySettings.For(selected, this.toolbox.IsHot(this));
            // The background is the state's colour if set, else the highlight colour when
            // selected, else the header colour.
            using (Brush brush = new SolidBrush(!state.BackgroundColor.IsEmpty ? state.BackgroundColor : selected ? drawingInfo.SelectedColor : drawingInfo.HeaderColor))
                g.FillRectangle(brush, this.Bounds);
            // Width and height are one less so that the right and bottom edges fall inside the
            // header.
            if (state.DrawBorder)
                using (Pen pen = new Pen(state.BorderColor.IsEmpty ? drawingInfo.TextColor : state.BorderColor))
                    g.DrawRectangle(pen, this.Bounds.X, this.Bounds.Y, this.Bounds.Width - 1, this.Bounds.Height - 1);
            // The name is prefixed with '- ' when open and '+ ' when closed, drawn in bold and cut
            // short with an ellipsis.
            using (Font bold = new Font(state.Font ?? drawingInfo.Font, FontStyle.Bold))
                TextRenderer.DrawText(g, (this.IsExpanded ? "- " : "+ ") + this.Name, bold, this.Bounds, state.TextColor.IsEmpty ? drawingInfo.TextColor : state.TextColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        internal void DrawEmpty(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            this.DrawEmptyMessage(g, drawingInfo);
        }

        /// <summary>Draws the message of an empty category in EmptyBounds.</summary>
        protected virtual void DrawEmptyMessage(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            TextRenderer.DrawText(g, this.toolbox.Settings.EmptyCategoryMessage, drawingInfo.Font, this.EmptyBounds, SystemColors.GrayText, this.toolbox.EmptyCategoryFlags);
        }

        public virtual void Dispose()
        {
            // Copies the list first, then disposes every disposable item and empties the category.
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
            // The field is set directly, so OnNameChanged and the repaint do not run during
            // construction.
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
                // Setting the same name does nothing; a new name runs OnNameChanged with both
                // names and repaints the toolbox.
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
                // UpdateLayout assigns bounds on every pass; OnBoundsChanged runs only when they
                // differ.
                if (this.bounds == value)
                    return;
                Rectangle old = this.bounds;
                this.bounds = value;
                this.OnBoundsChanged(old, value);
            }
        }

        /// <summary>Space around the item's row (the toolbox's ItemSettings.Padding).</summary>
        protected virtual Padding Padding
        {
            get { return this.toolbox.ItemSettings.Padding; }
        }

        /// <summary>How the toolbox draws its items.</summary>
        protected ToolboxMemberSettings Settings
        {
            get { return this.toolbox.ItemSettings; }
        }

        /// <summary>The item's image (of its ImageKey); null when the toolbox has none.</summary>
        protected Image ImageInternal
        {
            // Null when ImageKey is null or not among the toolbox's images.
            get { return this.toolbox.ImageList[this.ImageKey]; }
        }

        public int Index
        {
            get
            {
                IToolboxCategory category = this.OwningCategory;
                return category == null ? -1 : category.Items.IndexOf(this);
            }
        }

        /// <summary>The item's place among the items its category shows.</summary>
        public int VisibleIndex
        {
            // The same as Index, because an expanded category lays out every one of its items.
            get { return this.Index; }
        }

        public void MoveUp()
        {
            ToolboxCategory category = this.OwningCategory as ToolboxCategory;
            // Only items held by a ToolboxCategory can move; any other item stays in place.
            if (category != null && this.CanMoveUp)
                category.MoveItem(this, -1);
        }

        public void MoveDown()
        {
            ToolboxCategory category = this.OwningCategory as ToolboxCategory;
            if (category != null && this.CanMoveDown)
                category.MoveItem(this, 1);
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
            // Searches the toolbox's categories for the one holding this item. It is null when
            // none does, which makes Index -1 and both move flags false.
            get { return this.toolbox.Categories.FirstOrDefault(c => c.Items.Contains(this)); }
        }

        /// <summary>
        /// An item may be cut exactly when it may be deleted.
        /// </summary>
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
            // Any text on the clipboard counts.
            return Clipboard.ContainsText();
        }

        /// <summary>Runs the item (double click, Enter).</summary>
        public void BeginEdit()
        {
            // Opens the toolbox's rename box over this item; this does nothing unless CanRename is
            // true.
            this.toolbox.BeginEdit(this);
        }

        public virtual void Activate()
        {
            // Raises the toolbox's ItemActivated with this item.
            this.toolbox.RaiseItemActivated(this);
        }

        /// <summary>Takes the item out of its category.</summary>
        public virtual void Delete()
        {
            // Removes and disposes the item; an item held by no ToolboxCategory stays as it is.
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
            // The row is the bounds without the vertical padding: with 2 pixels of top and bottom
            // padding, the bounds are 24 high and the 20-pixel row starts 2 pixels down.
            Rectangle row = new Rectangle(this.bounds.X, this.bounds.Y + this.Padding.Top, this.bounds.Width, RowHeightOf(this));
            int x = row.X + this.toolbox.ItemIndent + this.Padding.Left;
            // The image is drawn at 16 by 16 and centred in the row: (20 - 16) / 2 puts it 2
            // pixels below the top of a 20-pixel row.
            if (this.ImageKey != null && this.toolbox.Images.Images.ContainsKey(this.ImageKey))
            {
                g.DrawImage(this.toolbox.Images.Images[this.ImageKey], x, row.Y + (row.Height - 16) / 2, 16, 16);
            }
            // The image slot is skipped even when there is no image, so the names line up.
            x += 16 + this.Settings.ImageTextSpace;
            bool selected = this.toolbox.SelectedMember == this, hot = this.toolbox.IsHot(this);
            ToolboxMemberDrawingInfo state = this.Settings.For(selected, hot);
            // The text colour is the state's own if set; else the link colour with
            // ShowItemsAsLinks; else the highlight-text colour for a selected item with no state
            // background; else the toolbox's text colour.
            Color color = !state.TextColor.IsEmpty ? state.TextColor : this.toolbox.Settings.ShowItemsAsLinks ? SystemColors.HotTrack : state.BackgroundColor.IsEmpty && selected ? SystemColors.HighlightText : drawingInfo.TextColor;
            LinkBehavior links = this.toolbox.Settings.LinkBehavior;
            bool underline = this.toolbox.Settings.ShowItemsAsLinks && (links == LinkBehavior.AlwaysUnderline || links == LinkBehavior.SystemDefault || (links == LinkBehavior.HoverUnderline && hot));
            // The name runs from just after the image slot to the row's right edge less the right
            // padding, and is cut short with an ellipsis.
            using (Font font = new Font(state.Font ?? drawingInfo.Font, underline ? FontStyle.Underline : FontStyle.Regular))
                TextRenderer.DrawText(g, this.name, font, new Rectangle(x, row.Y, row.Right - this.Padding.Right - x, row.Height), color, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        private static int RowHeightOf(ToolboxItem item)
        {
            // Takes back the padding that UpdateLayout added; while the padding is unchanged since
            // layout, this is RowHeight.
            return item.bounds.Height - item.Padding.Vertical;
        }

        /// <summary>Fills the item's row: highlighted while selected.</summary>
        protected virtual void DrawBackground(Graphics g, IToolboxDrawingInfo drawingInfo)
        {
            bool selected = this.toolbox.SelectedMember == this;
            ToolboxMemberDrawingInfo state = this.Settings.For(selected, this.toolbox.IsHot(this));
            // Fills the whole bounds, padding included: with the state's colour if set, else the
            // highlight when selected, else the toolbox's back colour.
            using (Brush brush = new SolidBrush(!state.BackgroundColor.IsEmpty ? state.BackgroundColor : selected ? drawingInfo.SelectedColor : drawingInfo.BackColor))
                g.FillRectangle(brush, this.bounds);
            if (state.DrawBorder)
                using (Pen pen = new Pen(state.BorderColor.IsEmpty ? drawingInfo.TextColor : state.BorderColor))
                    g.DrawRectangle(pen, this.bounds.X, this.bounds.Y, this.bounds.Width - 1, this.bounds.Height - 1);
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
        /// <summary>
        /// Carries the activated item to ItemActivated handlers.
        /// </summary>
        public ItemActivatedEventArgs(IToolboxItem item)
        {
            this.Item = item;
        }

        public IToolboxItem Item { get; private set; }
    }
}
