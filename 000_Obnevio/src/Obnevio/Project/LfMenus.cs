/*
 * Turns menu descriptions into Windows Forms menu strips. GenerateMenuStrip makes one top item per
 * LfMenu and fills it through CreateToolStripItems; CreateToolStripItem recurses into sub menus
 * the same way. A command item looks up its command by ID when it is created, copies the command's
 * state, follows StateChanged, and stops following it when the strip item is disposed. Before any
 * drop-down opens, UpdateStates asks each command under it to refresh its state. MenuSystem keeps
 * main menus by name with ordinal comparison.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Project
{
    /// <summary>A menu: its key, its title (Name) and its items.</summary>
    public class LfMenu
    {
        /// <summary>
        /// Items returns this same list, so callers edit the menu in place and the change shows in
        /// the next strip made from it.
        /// </summary>
        private readonly LfMenuItemCollection items = new LfMenuItemCollection();

        public string Key { get; set; }

        public string Name { get; set; }

        public LfMenuItemCollection Items
        {
            get { return this.items; }
        }

        /// <summary>The menu's items as tool strip items, each bound to its command.</summary>
        public ToolStripItem[] CreateToolStripItems()
        {
            List<ToolStripItem> created = new List<ToolStripItem>();
            foreach (LfMenuItem item in this.items)
            {
                ToolStripItem stripItem = item.CreateToolStripItem();
                // Null comes back for an item whose command ID finds no command and that has no
                // sub menu or text, so such an entry is simply left out.
                if (stripItem != null)
                    created.Add(stripItem);
            }
            return created.ToArray();
        }
    }

    /// <summary>
    /// An item of a menu: a command, a sub menu (Menu) or, with neither, a separator. Text
    /// replaces the command's text.
    /// </summary>
    public class LfMenuItem
    {
        private string text, id;

        public LfMenuItem()
        {
        }

        public LfMenuItem(Command command)
        {
            this.Command = command;
        }

        /// <summary>An item for the command of the ID, looked up when the menu is made.</summary>
        public LfMenuItem(string commandId)
        {
            this.id = commandId;
        }

        public Command Command { get; set; }

        public LfMenu Menu { get; set; }

        public string ID
        {
            get { return this.Command != null ? this.Command.ID : this.id; }
        }

        public string Text
        {
            get { return this.text ?? (this.Command != null ? this.Command.Text : this.Menu != null ? this.Menu.Name : null); }
            set { this.text = value; }
        }

        public bool IsSeparator
        {
            // An item made from an ID counts as a non-separator even if its command is never
            // found; CreateToolStripItem then drops it.
            get { return this.ID == null && this.Menu == null && this.text == null; }
        }

        internal ToolStripItem CreateToolStripItem()
        {
            if (this.IsSeparator)
                return new ToolStripSeparator();
            // The ID is looked up anew on each call and the result is not kept on the item.
            Command command = this.Command ?? (this.id == null ? null : BaseProject.CommandManager[this.id]);
            if (command == null && this.Menu == null && this.text == null)
                return null;
            // The Tag lets UpdateStates get back from the strip item to this item and its command.
            ToolStripMenuItem item = new ToolStripMenuItem(this.text ?? (command != null ? command.Text : this.Menu.Name)) { Tag = this };
            if (this.Menu != null)
            {
                item.DropDownItems.AddRange(this.Menu.CreateToolStripItems());
                // Each sub menu refreshes its own children's commands when it opens, as the top
                // items do.
                item.DropDownOpening += (s, e) => UpdateStates(item.DropDownItems);
            }
            if (command != null)
            {
                item.Image = command.GetCommandImage(16);
                // A shortcut is kept only with Ctrl or Alt, or on F1 to F24, Delete or Insert:
                // Ctrl+S stays, while a plain A becomes Keys.None.
                item.ShortcutKeys = IsValidShortcut(command.ShortcutKeys) ? command.ShortcutKeys : Keys.None;
                item.ToolTipText = command.Description;
                EventHandler sync = (s, e) =>
                {
                    item.Enabled = command.Enabled;
                    item.Checked = command.Checked;
                    item.Visible = command.Visible;
                    // Text set on the item wins, so sync only takes the command's text when none
                    // was set.
                    if (this.text == null) item.Text = command.Text;
                };
                // Run once now so the item starts with the command's current state, not only after
                // its next change.
                sync(null, EventArgs.Empty);
                command.StateChanged += sync;
                // Without this, the command's event would keep holding and updating a disposed
                // item.
                item.Disposed += (s, e) => command.StateChanged -= sync;
                // An item whose sub menu has items only opens that menu; clicking it runs nothing.
                if (this.Menu == null || this.Menu.Items.Count == 0)
                    item.Click += (s, e) => command.Execute();
            }
            return item;
        }

        private static bool IsValidShortcut(Keys keys)
        {
            Keys code = keys & Keys.KeyCode;
            return keys != Keys.None && ((keys & (Keys.Control | Keys.Alt)) != 0 || (code >= Keys.F1 && code <= Keys.F24) || code == Keys.Delete || code == Keys.Insert);
        }

        /// <summary>Asks the commands of the items for their state before their menu opens.</summary>
        internal static void UpdateStates(ToolStripItemCollection items)
        {
            foreach (ToolStripItem stripItem in items)
            {
                LfMenuItem item = stripItem.Tag as LfMenuItem;
                Command command = item == null ? null : item.Command ?? (item.id == null ? null : BaseProject.CommandManager[item.id]);
                if (command != null)
                    command.UpdateState();
            }
        }
    }

    public class LfMenuItemCollection : List<LfMenuItem>
    {
        /// <summary>Adds an item for the command of the ID.</summary>
        public void Add(string commandId)
        {
            this.Add(new LfMenuItem(commandId));
        }

        public void Insert(int index, string commandId)
        {
            this.Insert(index, new LfMenuItem(commandId));
        }

        public void AddSeparator()
        {
            this.Add(new LfMenuItem());
        }

        /// <summary>Adds a separator.</summary>
        public void AddNew()
        {
            this.AddSeparator();
        }
    }

    /// <summary>The menu bar of a main window: its menus, with the look every menu bar takes.</summary>
    public class LfMainMenu
    {
        private readonly List<LfMenu> menus = new List<LfMenu>();

        public static ToolStripRenderer MenuRenderer { get; set; }

        public static Color MenuBackColor { get; set; }

        /// <summary>Whether menu titles are shown in capitals.</summary>
        public static bool CapitalizeTitles { get; set; }

        public List<LfMenu> Menus
        {
            get { return this.menus; }
        }

        /// <summary>The menu bar as a menu strip, its items bound to their commands.</summary>
        public static MenuStrip GenerateMenuStrip(LfMainMenu mainMenu)
        {
            MenuStrip strip = new MenuStrip { Dock = DockStyle.Top };
            if (MenuRenderer != null)
                strip.Renderer = MenuRenderer;
            // An empty color leaves the strip's own back color.
            if (!MenuBackColor.IsEmpty)
                strip.BackColor = MenuBackColor;
            foreach (LfMenu menu in mainMenu.Menus)
            {
                // Invariant upper-casing gives the same titles in any culture; a null name stays
                // null.
                string title = CapitalizeTitles && menu.Name != null ? menu.Name.ToUpperInvariant() : menu.Name;
                // The menu's key becomes the strip item's Name, so a top item can be found by key
                // in the strip's Items.
                ToolStripMenuItem item = new ToolStripMenuItem(title) { Name = menu.Key };
                item.DropDownItems.AddRange(menu.CreateToolStripItems());
                item.DropDownOpening += (s, e) => LfMenuItem.UpdateStates(item.DropDownItems);
                strip.Items.Add(item);
            }
            return strip;
        }
    }

    /// <summary>The main menus of the application, by name.</summary>
    public class MenuSystem
    {
        private readonly Dictionary<string, LfMainMenu> mainMenus = new Dictionary<string, LfMainMenu>(StringComparer.Ordinal);

        public void AddMainMenu(string name, LfMainMenu menu)
        {
            // The indexer replaces any menu already under this name instead of throwing.
            this.mainMenus[name] = menu;
        }

        public LfMainMenu GetMainMenu(string name)
        {
            LfMainMenu menu;
            // An unknown name gives null rather than an exception.
            return this.mainMenus.TryGetValue(name, out menu) ? menu : null;
        }
    }
}
