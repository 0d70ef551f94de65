using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Obnevio.Project
{
    public enum LfToolbarItemType
    {
        Button,
        SplitButton,
        Toggle,
        Label,
        ComboBox,
        Separator
    }

    /// <summary>The name under which a toolbar is registered.</summary>
    public class LfResourceName
    {
        private readonly LfToolbar toolbar;

        internal LfResourceName(LfToolbar toolbar)
        {
            this.toolbar = toolbar;
        }

        public string ID
        {
            get { return this.toolbar.Name; }
        }
    }

    /// <summary>
    /// A toolbar: its items (commands, separators, status texts) in order, with which of them are
    /// shown, the icon size and whether texts are shown. GenerateToolStrip makes the strip.
    /// </summary>
    public class LfToolbar : IDisposable
    {
        private readonly LfToolbarItemCollection items = new LfToolbarItemCollection();
        private bool visible = true;

        public LfToolbar()
        {
            this.ResourceName = new LfResourceName(this);
        }

        public event EventHandler VisibleChanged;

        public string Name { get; set; }

        public LfResourceName ResourceName { get; private set; }

        public bool LargeIcon { get; set; }

        public bool ShowText { get; set; }

        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible == value)
                    return;
                this.visible = value;
                this.VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public LfToolbarItemCollection Items
        {
            get { return this.items; }
        }

        /// <summary>Takes the items as they are.</summary>
        public void Load(IEnumerable<LfToolbarItem> defaultItems)
        {
            this.items.Clear();
            this.items.AddRange(defaultItems);
        }

        /// <summary>Reads the layout that Save wrote, over the items it has.</summary>
        public void Load(XmlReader reader)
        {
            this.Load(reader, this.items.ToList());
        }

        /// <summary>
        /// Reads the layout that Save wrote: the saved items in their saved order and visibility,
        /// then the default items the layout does not name.
        /// </summary>
        public void Load(XmlReader reader, IList<LfToolbarItem> defaultItems)
        {
            reader.ReadStartElement("Layout");
            this.LargeIcon = reader.ReadElementContentAsBoolean("LargeIcon", string.Empty);
            this.ShowText = reader.ReadElementContentAsBoolean("ShowText", string.Empty);
            List<LfToolbarItem> loaded = new List<LfToolbarItem>();
            while (reader.IsStartElement("Item"))
            {
                string id = reader.GetAttribute("ID");
                bool shown = XmlConvert.ToBoolean(reader.GetAttribute("Visible"));
                reader.Skip();
                LfToolbarItem item = defaultItems.FirstOrDefault(i => i.ID == id && !loaded.Contains(i));
                if (item == null)
                    continue;
                item.Visible = shown;
                loaded.Add(item);
            }
            reader.ReadEndElement();
            loaded.AddRange(defaultItems.Where(i => !loaded.Contains(i)));
            this.Load(loaded);
        }

        public void Save(XmlWriter writer)
        {
            writer.WriteStartElement("Layout");
            writer.WriteElementString("LargeIcon", XmlConvert.ToString(this.LargeIcon));
            writer.WriteElementString("ShowText", XmlConvert.ToString(this.ShowText));
            foreach (LfToolbarItem item in this.items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ID", item.ID ?? string.Empty);
                writer.WriteAttributeString("Visible", XmlConvert.ToString(item.Visible));
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>The toolbar as a tool strip; its command items follow their commands' state, brought up to date while the application is idle.</summary>
        public static ToolStrip GenerateToolStrip(LfToolbar toolbar)
        {
            ToolStrip strip = toolbar.Fill(new ToolStrip { Dock = DockStyle.Top, Visible = toolbar.Visible });
            // Mono's layout that moves items to or from the overflow lays the overflow out with the items it held before: an
            // item back on the strip keeps its place there and is drawn over the first ones. Laid out once more, it moves none.
            string placements = null;
            strip.LayoutCompleted += (s, e) =>
            {
                string now = string.Join(",", strip.Items.Cast<ToolStripItem>().Select(item => item.Placement));
                if (placements != null && now != placements && strip.IsHandleCreated)
                    strip.BeginInvoke((Action)strip.PerformLayout);
                placements = now;
            };
            return strip;
        }

        protected T Fill<T>(T strip) where T : ToolStrip
        {
            int size = this.LargeIcon ? 24 : 16;
            strip.ImageScalingSize = new Size(size, size);
            foreach (LfToolbarItem item in this.items)
            {
                ToolStripItem stripItem = item.CreateToolStripItem(this);
                if (stripItem != null)
                    strip.Items.Add(stripItem);
            }
            EventHandler idle = (s, e) =>
            {
                foreach (LfToolbarItem item in this.items)
                    item.OnIdle();
            };
            Application.Idle += idle;
            strip.Disposed += (s, e) => Application.Idle -= idle;
            return strip;
        }

        public void Dispose()
        {
            this.items.Clear();
        }
    }

    /// <summary>The status bar of a main window: a toolbar shown as a status strip.</summary>
    public class LfStatusBar : LfToolbar
    {
        public static StatusStrip GenerateStatusStrip(LfStatusBar statusBar)
        {
            return statusBar.Fill(new StatusStrip { Visible = statusBar.Visible });
        }
    }

    public class LfToolbarItemCollection : List<LfToolbarItem>
    {
        public int IndexOf(string id)
        {
            return this.FindIndex(i => i.ID == id);
        }

        /// <summary>Puts in an item for the command of the ID, shown or not.</summary>
        public void Insert(int index, string commandId, bool visible)
        {
            this.Insert(index, new LfToolbarItem(commandId) { Visible = visible });
        }
    }

    /// <summary>An item of a toolbar, for a command (button, toggle, split button, label) or a separator.</summary>
    public class LfToolbarItem
    {
        private readonly string id;
        private ToolStripItem stripItem;

        protected LfToolbarItem()
        {
            this.Visible = true;
        }

        public LfToolbarItem(Command command) : this()
        {
            this.Command = command;
        }

        /// <summary>An item for the command of the ID, looked up when the strip is made.</summary>
        public LfToolbarItem(string commandId) : this()
        {
            this.id = commandId;
        }

        private LfToolbarItem(string separatorId, LfToolbarItemType type) : this(separatorId)
        {
            this.ItemType = type;
        }

        public static LfToolbarItem ConstructSeparator(string id)
        {
            return new LfToolbarItem(id, LfToolbarItemType.Separator);
        }

        public Command Command { get; set; }

        public string ID
        {
            get { return this.Command != null ? this.Command.ID : this.id; }
        }

        public LfToolbarItemType ItemType { get; set; }

        public bool Visible { get; set; }

        /// <summary>Another item shown and hidden with this one (a label with its box).</summary>
        public LfToolbarItem LinkedItem { get; set; }

        /// <summary>The tool strip item made last for this item.</summary>
        protected ToolStripItem StripItem
        {
            get { return this.stripItem; }
        }

        internal ToolStripItem CreateToolStripItem(LfToolbar toolbar)
        {
            if (this.Command == null && this.id != null && this.ItemType != LfToolbarItemType.Separator)
                this.Command = BaseProject.CommandManager[this.id];
            this.stripItem = this.CreateItem(toolbar);
            if (this.stripItem == null)
                return null;
            this.stripItem.Tag = this;
            this.stripItem.Visible = this.Visible && (this.Command == null || this.Command.Visible);
            if (this.Command != null)
            {
                Command command = this.Command;
                EventHandler sync = (s, e) => this.Synchronize(this.stripItem);
                sync(null, EventArgs.Empty);
                command.StateChanged += sync;
                this.stripItem.Disposed += (s, e) => command.StateChanged -= sync;
            }
            return this.stripItem;
        }

        protected virtual ToolStripItem CreateItem(LfToolbar toolbar)
        {
            if (this.ItemType == LfToolbarItemType.Separator)
                return new ToolStripSeparator();
            if (this.Command == null)
                return null;
            Command command = this.Command;
            if (this.ItemType == LfToolbarItemType.Label)
                return new ToolStripLabel(command.Text);
            ToolStripItem item = this.ItemType == LfToolbarItemType.SplitButton ? new ToolStripSplitButton() : (ToolStripItem)new ToolStripButton { CheckOnClick = false };
            item.Image = command.GetCommandImage(toolbar.LargeIcon ? 24 : 16);
            item.Text = command.Text;
            item.ToolTipText = command.Description ?? command.Text;
            item.DisplayStyle = item.Image == null ? ToolStripItemDisplayStyle.Text : toolbar.ShowText ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
            if (item is ToolStripSplitButton)
                ((ToolStripSplitButton)item).ButtonClick += (s, e) => command.Execute();
            else
                item.Click += (s, e) => command.Execute();
            return item;
        }

        /// <summary>Gives the strip item the command's state.</summary>
        protected virtual void Synchronize(ToolStripItem item)
        {
            item.Enabled = this.Command.Enabled;
            item.Visible = this.Visible && this.Command.Visible;
            if (item is ToolStripButton)
                ((ToolStripButton)item).Checked = this.Command.Checked;
        }

        /// <summary>While the application is idle the command's update handler tells its state.</summary>
        protected internal virtual void OnIdle()
        {
            if (this.Command != null && this.stripItem != null && !this.stripItem.IsDisposed)
                this.Command.UpdateState();
        }
    }

    /// <summary>A toolbar box offering the choices of a command.</summary>
    public class LfToolbarComboBoxItem : LfToolbarItem
    {
        public LfToolbarComboBoxItem(CommandChoice command) : base(command)
        {
            this.ItemType = LfToolbarItemType.ComboBox;
        }

        /// <summary>Whether a choice is taken as soon as it is picked, not only when the box is left.</summary>
        public bool UpdateSelectionsImmediately { get; set; }

        protected override ToolStripItem CreateItem(LfToolbar toolbar)
        {
            CommandChoice command = (CommandChoice)this.Command;
            ToolStripComboBox box = new ToolStripComboBox { ToolTipText = command.Description ?? command.Text };
            box.DropDownStyle = command.AllowCustomEdit ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            box.Items.AddRange(command.Choices.ToArray());
            box.SelectedItem = command.SelectedObject;
            Action take = () =>
            {
                command.SelectedObject = box.SelectedItem ?? (command.AllowCustomEdit ? box.Text : command.SelectedObject);
                command.Execute();
            };
            box.SelectedIndexChanged += (s, e) => { if (this.UpdateSelectionsImmediately && !Equals(box.SelectedItem, command.SelectedObject)) take(); };
            box.Leave += (s, e) => { if (!Equals(box.SelectedItem ?? box.Text, command.SelectedObject)) take(); };
            return box;
        }

        protected override void Synchronize(ToolStripItem item)
        {
            base.Synchronize(item);
            ToolStripComboBox box = (ToolStripComboBox)item;
            CommandChoice command = (CommandChoice)this.Command;
            if (!Equals(box.SelectedItem, command.SelectedObject))
            {
                if (box.Items.Contains(command.SelectedObject))
                    box.SelectedItem = command.SelectedObject;
                else
                    box.Text = Convert.ToString(command.SelectedObject);
            }
        }
    }

    /// <summary>A text of a status bar; IdleUpdate lets its owner bring it up to date while the application is idle.</summary>
    public class LfToolbarStatusItem : LfToolbarItem
    {
        private readonly ToolStripStatusLabel label = new ToolStripStatusLabel();

        public LfToolbarStatusItem()
        {
            this.label.Click += (s, e) => this.Clicked?.Invoke(this, e);
        }

        public event EventHandler IdleUpdate;

        public event EventHandler Clicked;

        public string Text
        {
            get { return this.label.Text; }
            set { this.label.Text = value; }
        }

        public bool Spring
        {
            get { return this.label.Spring; }
            set { this.label.Spring = value; }
        }

        public ContentAlignment TextAlignment
        {
            get { return this.label.TextAlign; }
            set { this.label.TextAlign = value; }
        }

        public ToolStripItemAlignment Alignment
        {
            get { return this.label.Alignment; }
            set { this.label.Alignment = value; }
        }

        protected override ToolStripItem CreateItem(LfToolbar toolbar)
        {
            return this.label;
        }

        protected internal override void OnIdle()
        {
            this.IdleUpdate?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A progress bar of a status bar.</summary>
    public class LfToolbarProgressItem : LfToolbarItem
    {
        private readonly ToolStripProgressBar bar = new ToolStripProgressBar();

        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; this.bar.Visible = value; }
        }

        public ToolStripItemAlignment Alignment
        {
            get { return this.bar.Alignment; }
            set { this.bar.Alignment = value; }
        }

        public int Max
        {
            get { return this.bar.Maximum; }
            set { this.bar.Maximum = value; }
        }

        public int Min
        {
            get { return this.bar.Minimum; }
            set { this.bar.Minimum = value; }
        }

        public int Step
        {
            get { return this.bar.Step; }
            set { this.bar.Step = value; }
        }

        public int Position
        {
            get { return this.bar.Value; }
            set { this.bar.Value = Math.Max(this.bar.Minimum, Math.Min(this.bar.Maximum, value)); }
        }

        /// <summary>The text of the work in progress, shown as the bar's tool tip.</summary>
        public string Text
        {
            get { return this.bar.ToolTipText; }
            set { this.bar.ToolTipText = value; }
        }

        /// <summary>Set when the bar changed and must be painted again.</summary>
        public bool Dirty { get; set; }

        public void Increment()
        {
            this.bar.PerformStep();
        }

        /// <summary>Paints the bar now.</summary>
        public void Update()
        {
            if (this.bar.ProgressBar != null)
                this.bar.ProgressBar.Update();
            this.Dirty = false;
        }

        protected override ToolStripItem CreateItem(LfToolbar toolbar)
        {
            return this.bar;
        }
    }

    /// <summary>The toolbars of the main windows, by name.</summary>
    public class ToolbarSystem
    {
        private readonly Dictionary<string, LfToolbar> toolbars = new Dictionary<string, LfToolbar>(StringComparer.Ordinal);

        public void AddFrameToolbar(string name, LfToolbar toolbar)
        {
            this.toolbars[name] = toolbar;
        }

        public LfToolbar GetFrameToolbar(string name)
        {
            LfToolbar toolbar;
            return this.toolbars.TryGetValue(name, out toolbar) ? toolbar : null;
        }

        public void RemoveFrameToolbar(string name)
        {
            this.toolbars.Remove(name);
        }
    }
}
