using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Project
{
    public delegate void CommandClickHandler(object sender, CommandClickedArgs args);

    public delegate void CommandUpdateHandler(object source, CommandUpdateArgs e);

    /// <summary>What the handlers of a command are told: the command.</summary>
    public class CommandArgs : EventArgs
    {
        public CommandArgs(Command command)
        {
            this.Command = command;
        }

        public Command Command { get; private set; }

        public string ID
        {
            get { return this.Command.ID; }
        }
    }

    /// <summary>A command was chosen from a menu, a tool bar or a key.</summary>
    public class CommandClickedArgs : CommandArgs
    {
        public CommandClickedArgs(Command command)
            : base(command)
        {
        }
    }

    /// <summary>
    /// Asks the update handler of a command for its state; the handler sets Enabled, Checked and
    /// Visible, which start from the command's current state.
    /// </summary>
    public class CommandUpdateArgs : CommandArgs
    {
        public CommandUpdateArgs(Command command)
            : base(command)
        {
            this.Enabled = command.Enabled;
            this.Checked = command.Checked;
            this.Visible = command.Visible;
        }

        public bool Enabled { get; set; }

        public bool Checked { get; set; }

        public bool Visible { get; set; }
    }

    /// <summary>
    /// An action of the application, shown as menu items and tool bar buttons: its ID places it
    /// ("File.New.Workflow" is under "File.New"), its metadata names the menus it belongs to, and
    /// its update handler decides, each time the user interface is brought up to date, whether it
    /// is enabled, checked and visible.
    /// </summary>
    public class Command
    {
        private readonly List<string> metadata = new List<string>();
        private readonly Dictionary<int, Image> images = new Dictionary<int, Image>();
        private bool enabled = true, isChecked, visible = true;
        private string text;

        public event CommandClickHandler Clicked;

        public event CommandUpdateHandler Update;

        /// <summary>Raised when Enabled, Checked, Visible or Text change.</summary>
        public event EventHandler StateChanged;

        public string ID { get; set; }

        /// <summary>The command's name; its items show it (unless Text is set) as it changes (the recent files' slots).</summary>
        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (this.displayName == value)
                    return;
                this.displayName = value;
                this.OnStateChanged();
            }
        }

        private string displayName;

        public string Description { get; set; }

        /// <summary>The text of the command's items; its display name unless set.</summary>
        public string Text
        {
            get { return this.text ?? this.DisplayName; }
            set
            {
                if (this.text == value)
                    return;
                this.text = value;
                this.OnStateChanged();
            }
        }

        /// <summary>The order of the command among those of its menu; lower comes first.</summary>
        public int SuggestedRank { get; set; }

        /// <summary>The icon of the command's items.</summary>
        public Icon IconFile { get; set; }

        public Keys ShortcutKeys { get; set; }

        /// <summary>A further key that runs the command without being shown beside it; None for none.</summary>
        public Keys AlternateShortcutKeys { get; set; }

        public IList<string> Metadata
        {
            get { return this.metadata.AsReadOnly(); }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { if (this.enabled != value) { this.enabled = value; this.OnStateChanged(); } }
        }

        public bool Checked
        {
            get { return this.isChecked; }
            set { if (this.isChecked != value) { this.isChecked = value; this.OnStateChanged(); } }
        }

        public bool Visible
        {
            get { return this.visible; }
            set { if (this.visible != value) { this.visible = value; this.OnStateChanged(); } }
        }

        /// <summary>Files the command under a menu (or other grouping) name.</summary>
        public void AddMetadata(string name)
        {
            if (!this.metadata.Contains(name))
                this.metadata.Add(name);
        }

        public bool HasMetadata(string name)
        {
            return this.metadata.Contains(name);
        }

        public void SetCommandImage(int size, Image image)
        {
            this.images[size] = image;
        }

        /// <summary>The image of the given size: one set for it, else one made from the icon.</summary>
        public Image GetCommandImage(int size)
        {
            Image image;
            if (this.images.TryGetValue(size, out image))
                return image;
            if (this.IconFile == null)
                return null;
            using (Icon icon = new Icon(this.IconFile, size, size))
                return this.images[size] = icon.ToBitmap();
        }

        /// <summary>Asks the update handler for the command's state and takes it.</summary>
        public void UpdateState()
        {
            CommandUpdateHandler handler = this.Update;
            if (handler == null)
                return;
            CommandUpdateArgs e = new CommandUpdateArgs(this);
            handler(this, e);
            this.Enabled = e.Enabled;
            this.Checked = e.Checked;
            this.Visible = e.Visible;
        }

        /// <summary>Runs the command, when it is enabled, after bringing its state up to date.</summary>
        public virtual void Execute()
        {
            this.UpdateState();
            if (this.Enabled)
                this.Clicked?.Invoke(this, new CommandClickedArgs(this));
        }

        protected void OnStateChanged()
        {
            this.StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return this.ID;
        }
    }

    /// <summary>A command that offers a drop-down of choices.</summary>
    public class CommandChoice : Command
    {
        private readonly List<object> choices = new List<object>();
        private object selectedObject;

        public event EventHandler SelectionChanged;

        public List<object> Choices
        {
            get { return this.choices; }
        }

        /// <summary>Whether the user may type a value that is not among the choices.</summary>
        public bool AllowCustomEdit { get; set; }

        public object SelectedObject
        {
            get { return this.selectedObject; }
            set
            {
                if (Equals(this.selectedObject, value))
                    return;
                this.selectedObject = value;
                this.SelectionChanged?.Invoke(this, EventArgs.Empty);
                this.OnStateChanged();
            }
        }
    }

    /// <summary>A command whose item is a text box; TextChanged tells of what the user typed.</summary>
    public class CommandText : Command
    {
        private string value;

        public event EventHandler TextChanged;

        /// <summary>The text typed into the command's box.</summary>
        public string SelectedText
        {
            get { return this.value; }
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The commands of the application, by ID.</summary>
    public class CommandCollection : IEnumerable<Command>
    {
        private readonly List<Command> commands = new List<Command>();

        public event EventHandler<EventArgs<Command>> CommandAdded;

        public event EventHandler<EventArgs<Command>> CommandRemoved;

        public int Count
        {
            get { return this.commands.Count; }
        }

        public Command this[string id]
        {
            get { return this.commands.Find(c => string.Equals(c.ID, id, StringComparison.Ordinal)); }
        }

        public void Add(Command command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));
            if (this[command.ID] != null)
                throw new ArgumentException(string.Format("A command with the ID '{0}' is registered already.", command.ID), nameof(command));
            this.commands.Add(command);
            this.CommandAdded?.Invoke(this, new EventArgs<Command>(command));
        }

        public bool Remove(Command command)
        {
            if (!this.commands.Remove(command))
                return false;
            this.CommandRemoved?.Invoke(this, new EventArgs<Command>(command));
            return true;
        }

        public bool Contains(Command command)
        {
            return this.commands.Contains(command);
        }

        /// <summary>The commands directly under the ID ("File" has "File.New" but not "File.New.Workflow"), by rank.</summary>
        public List<Command> GetChildren(string parentId)
        {
            List<Command> children = this.commands.FindAll(c => c.ID != null && c.ID.StartsWith(parentId + ".", StringComparison.Ordinal) && c.ID.IndexOf('.', parentId.Length + 1) < 0);
            children.Sort((a, b) => a.SuggestedRank.CompareTo(b.SuggestedRank));
            return children;
        }

        /// <summary>The commands filed under the metadata name, by rank.</summary>
        public List<Command> GetByMetadata(string name)
        {
            List<Command> found = this.commands.FindAll(c => c.HasMetadata(name));
            found.Sort((a, b) => a.SuggestedRank.CompareTo(b.SuggestedRank));
            return found;
        }

        /// <summary>Brings the state of every command up to date through its update handler.</summary>
        public void UpdateAll()
        {
            foreach (Command command in this.commands.ToArray())
                command.UpdateState();
        }

        /// <summary>Runs the command that the keys are assigned to; true when there is one.</summary>
        public bool ProcessKeys(Keys keys)
        {
            Command command = this.commands.Find(c => (c.ShortcutKeys == keys || c.AlternateShortcutKeys == keys) && keys != Keys.None);
            if (command == null)
                return false;
            command.Execute();
            return true;
        }

        public IEnumerator<Command> GetEnumerator()
        {
            return this.commands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
