using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Collections;

namespace Obnevio.UI
{
    /// <summary>
    /// A list of records, each a title with one value per subject (the columns), and a button that
    /// adds one. Editing, adding and copying go through the HandleEditRecord event, whose handler
    /// fills in the new title, values and tag or cancels; records can be deleted and (when
    /// AllowReordering) moved up and down from their context menu.
    /// </summary>
    public class RecordList : RtlUserControl
    {
        private readonly ListView list = new ListView();
        private readonly Button addButton = new Button();
        private readonly List<Record> records = new List<Record>();
        private readonly ContextMenuStrip menu = new ThemedContextMenuStrip();
        private readonly List<KeyValuePair<ToolStripItem, Func<Record, bool>>> customItems = new List<KeyValuePair<ToolStripItem, Func<Record, bool>>>();
        private readonly ToolStripMenuItem editItem, copyItem, deleteItem, upItem, downItem;
        private string[] subjects = new string[0];
        private bool readOnly;
        private int lastHeight;

        public RecordList()
        {
            this.list.View = View.Details;
            this.list.FullRowSelect = true;
            this.list.HideSelection = false;
            this.list.MultiSelect = false;
            this.list.Dock = DockStyle.Fill;
            this.list.Columns.Add(string.Empty, 120);
            this.list.DoubleClick += (s, e) => this.EditSelected();
            this.list.KeyDown += this.HandleListKeyDown;
            this.addButton.AutoSize = true;
            // The add button keeps its own width at the list's bottom left (an edit control may put a button of its own beside it).
            this.addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.addButton.Text = "Add...";
            this.addButton.Click += (s, e) => this.AddNewRecord();
            this.editItem = new ToolStripMenuItem("Edit...", null, (s, e) => this.EditSelected());
            this.copyItem = new ToolStripMenuItem("Copy", null, (s, e) => this.CopySelected());
            this.deleteItem = new ToolStripMenuItem("Delete", null, (s, e) => this.DeleteSelected());
            this.upItem = new ToolStripMenuItem("Move Up", null, (s, e) => this.MoveSelected(-1));
            this.downItem = new ToolStripMenuItem("Move Down", null, (s, e) => this.MoveSelected(1));
            this.menu.Items.AddRange(new ToolStripItem[] { this.editItem, this.copyItem, this.deleteItem, this.upItem, this.downItem });
            this.menu.Opening += this.HandleMenuOpening;
            this.list.ContextMenuStrip = this.menu;
            this.Controls.Add(this.list);
            this.Controls.Add(this.addButton);
            this.DefaultTitle = "Item";
            this.ShowAddNew = true;
        }

        /// <summary>Asks for a record to be added, copied or edited.</summary>
        public event EventHandler<EditRecordEventArgs> HandleEditRecord;

        /// <summary>Asks whether no record has the title yet (besides the records' own titles).</summary>
        public event EventHandler<IsTitleUniqueArgs> IsTitleUnique;

        /// <summary>Raised when records are added, changed, deleted or moved by the user.</summary>
        public event EventHandler ContentsChanged;

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        public ReadOnlyCollection<Record> Records
        {
            get { return this.records.AsReadOnly(); }
        }

        /// <summary>The names of the values of each record, shown as column headers.</summary>
        public string[] Subjects
        {
            get { return this.subjects; }
            set
            {
                this.subjects = value ?? new string[0];
                while (this.list.Columns.Count > 1)
                    this.list.Columns.RemoveAt(1);
                foreach (string subject in this.subjects)
                    this.list.Columns.Add(subject, 100);
            }
        }

        /// <summary>The values a new record starts with, one per subject.</summary>
        public object[] DefaultValues { get; set; }

        /// <summary>The title a new record starts with, numbered to be unique.</summary>
        public string DefaultTitle { get; set; }

        public string AddButtonText
        {
            get { return this.addButton.Text; }
            set { this.addButton.Text = value; }
        }

        public Rectangle AddButtonBounds
        {
            get { return this.addButton.Bounds; }
        }

        public Padding AddButtonMargin
        {
            get { return this.addButton.Margin; }
        }

        public bool AddButtonEnabled
        {
            get { return this.addButton.Enabled; }
            set { this.addButton.Enabled = value; }
        }

        /// <summary>Whether the add button's size follows its text.</summary>
        public bool AddButtonAutoSize
        {
            get { return this.addButton.AutoSize; }
            set { this.addButton.AutoSize = value; }
        }

        /// <summary>Whether the list offers an add-new entry among its records: it has none (the controls that turn it off
        /// still use the add button, beside which they put a button of their own), so the add button shows either way.</summary>
        public bool ShowAddNew { get; set; }

        public bool AllowReordering { get; set; }

        /// <summary>Whether the menu offers to copy a record.</summary>
        public bool AllowCopyPaste { get; set; } = true;

        /// <summary>Settings of the designer code for collapsible records, row colours and fonts: the list shows each record as one row in the system style.</summary>
        public bool AllowExpandCollapseAll { get; set; }

        public bool AllowIndividualExpandCollapse { get; set; }

        public Color NormalColor { get; set; }

        public Color HotColor { get; set; }

        public Color PressedColor { get; set; }

        public Color SubjectColor { get; set; }

        public Color TitleColor { get; set; }

        public Color ValueColor { get; set; }

        public Font SubjectFont { get; set; }

        public Font TitleFont { get; set; }

        public Font ValueFont { get; set; }

        protected override void OnLayout(LayoutEventArgs e)
        {
            Padding room = new Padding(0, 0, 0, this.addButton.Visible ? this.addButton.Height + this.addButton.Margin.Vertical : 0);
            if (this.Padding != room)
                this.Padding = room;
            this.addButton.Location = new Point(this.addButton.Margin.Left, this.Height - this.addButton.Height - this.addButton.Margin.Bottom);
            base.OnLayout(e);
        }

        /// <summary>The height that shows every record (and the add button) at the width.</summary>
        public int GetHeight(int width)
        {
            int row = this.list.Font.Height + 6;
            return row * (this.records.Count + 1) + 4 + (this.addButton.Visible ? this.addButton.GetPreferredSize(new Size(width, 0)).Height + this.addButton.Margin.Vertical : 0);
        }

        /// <summary>Gives the list the height of its records; force does it even while the list is hidden.</summary>
        public void UpdateLayout(bool force)
        {
            if (force || this.Visible)
                this.Height = this.GetHeight(this.Width);
        }

        public bool ReadOnly
        {
            get { return this.readOnly; }
            set { this.readOnly = value; this.addButton.Enabled = !value; }
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get { return this.menu; }
            set { }
        }

        public Record SelectedRecord
        {
            get { return this.list.SelectedIndices.Count == 0 ? null : this.records[this.list.SelectedIndices[0]]; }
        }

        /// <summary>Adds an item to the records' context menu (a separator for a null text); isVisible decides per record.</summary>
        public void AddContextMenuItem(string text, int index, EventHandler click)
        {
            this.AddContextMenuItem(text, index, click, null);
        }

        public void AddContextMenuItem(string text, int index, EventHandler click, Func<Record, bool> isVisible)
        {
            ToolStripItem item = text == null ? (ToolStripItem)new ToolStripSeparator() : new ToolStripMenuItem(text, null, click);
            if (index < 0 || index > this.menu.Items.Count)
                this.menu.Items.Add(item);
            else
                this.menu.Items.Insert(index, item);
            this.customItems.Add(new KeyValuePair<ToolStripItem, Func<Record, bool>>(item, isVisible));
        }

        public void ClearRecords()
        {
            this.ClearRecords(true);
        }

        /// <summary>Removes every record; notify raises ContentsChanged.</summary>
        public void ClearRecords(bool notify)
        {
            this.records.Clear();
            this.list.Items.Clear();
            if (notify)
                this.OnRecordsChanged();
        }

        public Record AddRecord(string title, object[] values, object tag)
        {
            Record record = new Record(title, values, tag);
            this.records.Add(record);
            this.list.Items.Add(this.CreateItem(record));
            this.OnRecordsChanged();
            return record;
        }

        /// <summary>Adds records (title and values) with their tags, without raising ContentsChanged; returns them.</summary>
        public Record[] AddRecordRange(Pair<string, object[]>[] items, object[] tags)
        {
            Record[] added = new Record[items.Length];
            this.list.BeginUpdate();
            for (int i = 0; i < items.Length; i++)
            {
                Record record = added[i] = new Record(items[i].First, items[i].Second, tags != null && i < tags.Length ? tags[i] : null);
                this.records.Add(record);
                this.list.Items.Add(this.CreateItem(record));
            }
            this.list.EndUpdate();
            return added;
        }

        /// <summary>Asks for a new record (HandleEditRecord with Add) and adds it unless cancelled.</summary>
        public void AddNewRecord()
        {
            if (this.readOnly)
                return;
            EditRecordEventArgs e = new EditRecordEventArgs(EditRecordSourceAction.Add, this.GetUniqueTitle(this.DefaultTitle), (object[])this.DefaultValues?.Clone(), null);
            this.OnEditRecord(e);
            if (!e.Cancel)
                this.AddRecord(e.NewTitle ?? e.Title, e.NewValues ?? e.Values, e.NewRecordTag);
        }

        /// <summary>The title numbered ("Title 2", "Title 3"...) so that no record or IsTitleUnique handler has it.</summary>
        public string GetUniqueTitle(string title)
        {
            string candidate = title;
            for (int i = 2; !this.TitleIsUnique(candidate); i++)
                candidate = title + " " + i;
            return candidate;
        }

        private bool TitleIsUnique(string title)
        {
            if (this.records.Exists(r => string.Equals(r.Title, title, StringComparison.OrdinalIgnoreCase)))
                return false;
            IsTitleUniqueArgs e = new IsTitleUniqueArgs(title);
            this.IsTitleUnique?.Invoke(this, e);
            return e.IsUnique;
        }

        public void EditSelected()
        {
            Record record = this.SelectedRecord;
            if (record == null)
                return;
            EditRecordEventArgs e = new EditRecordEventArgs(EditRecordSourceAction.Edit, record.Title, record.Values, record.Tag);
            this.OnEditRecord(e);
            if (e.Cancel)
                return;
            record.Title = e.NewTitle ?? record.Title;
            record.Values = e.NewValues ?? record.Values;
            record.Tag = e.NewRecordTag ?? record.Tag;
            this.list.Items[this.records.IndexOf(record)] = this.CreateItem(record);
            this.OnRecordsChanged();
        }

        private void CopySelected()
        {
            Record record = this.SelectedRecord;
            if (record == null || this.readOnly)
                return;
            EditRecordEventArgs e = new EditRecordEventArgs(EditRecordSourceAction.Copy, this.GetUniqueTitle(record.Title), record.Values, record.Tag);
            this.OnEditRecord(e);
            if (!e.Cancel)
                this.AddRecord(e.NewTitle ?? e.Title, e.NewValues ?? e.Values, e.NewRecordTag);
        }

        public void DeleteSelected()
        {
            Record record = this.SelectedRecord;
            if (record == null || this.readOnly)
                return;
            int index = this.records.IndexOf(record);
            this.records.RemoveAt(index);
            this.list.Items.RemoveAt(index);
            this.OnRecordsChanged();
        }

        private void MoveSelected(int step)
        {
            Record record = this.SelectedRecord;
            if (record == null || this.readOnly)
                return;
            int index = this.records.IndexOf(record), target = index + step;
            if (target < 0 || target >= this.records.Count)
                return;
            this.records.RemoveAt(index);
            this.records.Insert(target, record);
            ListViewItem item = this.list.Items[index];
            this.list.Items.RemoveAt(index);
            this.list.Items.Insert(target, item);
            item.Selected = true;
            this.OnRecordsChanged();
        }

        private ListViewItem CreateItem(Record record)
        {
            ListViewItem item = new ListViewItem(record.Title);
            if (record.Values != null)
                foreach (object value in record.Values)
                    item.SubItems.Add(Convert.ToString(value));
            item.Tag = record;
            return item;
        }

        protected virtual void OnEditRecord(EditRecordEventArgs e)
        {
            if (this.HandleEditRecord == null)
                e.Cancel = true;
            else
                this.HandleEditRecord(this, e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Height == this.lastHeight)
                return;
            int old = this.lastHeight;
            this.lastHeight = this.Height;
            this.HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, this.Height));
        }

        protected virtual void OnRecordsChanged()
        {
            this.ContentsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HandleMenuOpening(object sender, CancelEventArgs e)
        {
            Record record = this.SelectedRecord;
            this.editItem.Enabled = record != null;
            this.copyItem.Enabled = this.deleteItem.Enabled = record != null && !this.readOnly;
            this.copyItem.Visible = this.AllowCopyPaste;
            this.upItem.Visible = this.downItem.Visible = this.AllowReordering;
            int index = record == null ? -1 : this.records.IndexOf(record);
            this.upItem.Enabled = !this.readOnly && index > 0;
            this.downItem.Enabled = !this.readOnly && index >= 0 && index < this.records.Count - 1;
            foreach (KeyValuePair<ToolStripItem, Func<Record, bool>> custom in this.customItems)
                custom.Key.Visible = custom.Value == null || (record != null && custom.Value(record));
        }

        private void HandleListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                this.DeleteSelected();
            else if (e.KeyCode == Keys.Enter)
                this.EditSelected();
        }

        /// <summary>A record: its title, its values (one per subject) and the object it stands for.</summary>
        public class Record
        {
            public Record(string title, object[] values, object tag)
            {
                this.Title = title;
                this.Values = values;
                this.Tag = tag;
            }

            public string Title { get; set; }

            public object[] Values { get; set; }

            public object Tag { get; set; }
        }

        /// <summary>What asked for a record to be edited.</summary>
        public enum EditRecordSourceAction
        {
            Add,
            Edit,
            Copy,
            Create = Add,
            CreateNew = Add,
            New = Add,
            NewRecord = Add,
            AddButtonClicked = Add,
            Modify = Edit,
            EditExistingRecord = Edit,
            Duplicate = Copy,
            CopyRecord = Copy,
            NewCopyOf = Copy,
            DuplicateMenuClicked = Copy,
            CreateFromExisting = Copy,
        }

        /// <summary>
        /// A record to add, copy or edit: its title, values and tag as they are, and the new ones a
        /// handler gives back (or Cancel).
        /// </summary>
        public class EditRecordEventArgs : CancelEventArgs
        {
            public EditRecordEventArgs(EditRecordSourceAction action, string title, object[] values, object recordTag)
            {
                this.Action = action;
                this.Title = title;
                this.Values = values;
                this.RecordTag = recordTag;
            }

            public EditRecordSourceAction Action { get; private set; }

            public string Title { get; private set; }

            public object[] Values { get; private set; }

            public object RecordTag { get; private set; }

            public string NewTitle { get; set; }

            public object[] NewValues { get; set; }

            public object NewRecordTag { get; set; }
        }

        /// <summary>Asks whether a title is free; a handler that finds it taken clears IsUnique.</summary>
        public class IsTitleUniqueArgs : EventArgs
        {
            public IsTitleUniqueArgs(string title)
            {
                this.Title = title;
                this.IsUnique = true;
            }

            public string Title { get; private set; }

            public bool IsUnique { get; set; }
        }
    }
}
