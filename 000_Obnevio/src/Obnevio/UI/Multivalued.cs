/*
 * Editable lists of values, one row per value, stacked top to bottom. MultivaluedListBase owns the
 * rows as its child controls, places them at full width in OnLayout, and can keep a blank row last
 * for typing a new value. Each row (MultivaluedItemBase) wraps one value control with delete and
 * move buttons, and calls back into its list through IMultivaluedList to read or write its value,
 * delete itself or move. Derived lists choose which control edits a value and how a value is read
 * from it: MultivaluedControlBase does this for any type through IValueControl<T>, and
 * MultivaluedControl does it for text with a token text box by default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.UI
{
    /// <summary>A row of a multi-valued list was added.</summary>
    public class AddedItemEventArgs<T> : EventArgs
    {
        public AddedItemEventArgs(MultivaluedItemBase<T> control)
        {
            this.Control = control;
        }

        public MultivaluedItemBase<T> Control { get; private set; }
    }

    /// <summary>A row of a multi-valued list: the control editing its value, and buttons to delete it and move it.</summary>
    public class MultivaluedItemBase<T> : RtlPanel
    {
        private readonly FlatButton deleteButton = new FlatButton();
        private readonly FlatButton upButton = new FlatButton();
        private readonly FlatButton downButton = new FlatButton();
        private readonly IMultivaluedList<T> list;

        internal MultivaluedItemBase(IMultivaluedList<T> list, Control valueControl)
        {
            this.list = list;
            this.ValueControl = valueControl;
            this.deleteButton.Text = "X";
            this.upButton.Text = "\u25B2";
            this.downButton.Text = "\u25BC";
            // Each button docks to the right edge at a fixed 20 pixels and stays out of the tab
            // order, so Tab moves between value controls only.
            foreach (FlatButton button in new[] { this.downButton, this.upButton, this.deleteButton })
            {
                button.Dock = DockStyle.Right;
                button.Width = 20;
                button.TabStop = false;
                this.Controls.Add(button);
            }
            valueControl.Dock = DockStyle.Fill;
            this.Controls.Add(valueControl);
            // Docked controls are laid out from the back of the z-order to the front, so moving
            // the filling value control to index 0 makes it dock last and take only the space the
            // buttons leave.
            this.Controls.SetChildIndex(valueControl, 0);
            // A row is never shorter than 22 pixels. It tracks the value control's height, so a
            // taller editor makes the row taller, and through the list's layout, the list as well.
            this.Height = Math.Max(valueControl.Height, 22);
            valueControl.SizeChanged += (s, e) => this.Height = Math.Max(valueControl.Height, 22);
            // The buttons only forward to the list, which owns deleting and reordering.
            this.deleteButton.Click += (s, e) => this.list.DeleteItem(this);
            this.upButton.Click += (s, e) => this.list.MoveItem(this, -1);
            this.downButton.Click += (s, e) => this.list.MoveItem(this, 1);
        }

        /// <summary>The control editing the row's value.</summary>
        public Control ValueControl { get; private set; }

        public T Value
        {
            // The value is not stored in the row: the list reads and writes it through the value
            // control, so each list type decides how a control holds its value.
            get { return this.list.GetValue(this.ValueControl); }
            set { this.list.SetValue(this.ValueControl, value); }
        }

        internal void UpdateButtons(bool readOnly, bool allowReordering, bool canDelete, bool leaveSpace)
        {
            // With leaveSpace set, a row that may not be deleted still shows a disabled delete
            // button, which keeps the value controls of all rows the same width; without it the
            // button is hidden and that row's value control is wider. Read-only hides every
            // button.
            this.deleteButton.Visible = !readOnly && (canDelete || leaveSpace);
            this.deleteButton.Enabled = canDelete;
            this.upButton.Visible = this.downButton.Visible = allowReordering && !readOnly;
        }
    }

    /// <summary>What the rows of a multi-valued list ask of the list.</summary>
    internal interface IMultivaluedList<T>
    {
        T GetValue(Control valueControl);

        void SetValue(Control valueControl, T value);

        void DeleteItem(MultivaluedItemBase<T> item);

        void MoveItem(MultivaluedItemBase<T> item, int step);
    }

    /// <summary>
    /// A list of values, one row (TItem) each, edited by the controls that CreateValueControl
    /// makes. With AutomaticallyAddNewRow a blank row (IsItemValueDefault) always stands last for
    /// a new value; rows can be deleted and, with AllowReordering, moved. The rows stand one below
    /// the other at the full width; with AutoSizeHeight the list's height follows them.
    /// </summary>
    public abstract class MultivaluedListBase<T, TItem> : RtlUserControl, IMultivaluedList<T> where TItem : MultivaluedItemBase<T>
    {
        /// <summary>
        /// leaveSpace and autoSizeHeight start true. inLayout stops the layout pass from
        /// re-entering through its own SetBounds and Height changes.
        /// </summary>
        private bool readOnly, allowReordering, automaticallyAddNewRow, leaveSpace = true, autoSizeHeight = true, inLayout;
        private int prevHeight;

        public event EventHandler<ChangedEventArgs<int>> HeightChanged;

        [DefaultValue(true)]
        public bool AutoSizeHeight
        {
            get { return this.autoSizeHeight; }
            set { this.autoSizeHeight = value; this.PerformLayout(); }
        }

        /// <summary>The height that shows every row.</summary>
        public int GetSuggestedHeight()
        {
            // Starts with padding and border, then adds each visible child's height and margins.
            // ItemSpacing is included because AddNew puts it in each row's bottom margin.
            int h = this.Padding.Vertical + (this.Height - this.ClientSize.Height);
            foreach (Control c in this.Controls)
                if (ControlUtil.IsVisibleSet(c))
                    h += c.Margin.Vertical + c.Height;
            return h;
        }

        /// <summary>Lays the rows out again.</summary>
        protected void UpdateLayout()
        {
            this.PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (this.inLayout)
                return;
            this.inLayout = true;
            try
            {
                // AutoScrollPosition.Y is zero or negative, so when the list is scrolled the rows
                // start above the top by the scrolled amount. Example: scrolled by 30 with
                // Padding.Top 4, the first row sits at y = -26.
                int y = this.Padding.Top + this.AutoScrollPosition.Y, width = this.ClientSize.Width - this.Padding.Horizontal;
                // Rows stand in Controls order, which MoveItem changes by setting child indexes.
                foreach (Control c in this.Controls)
                {
                    if (!ControlUtil.IsVisibleSet(c))
                        continue;
                    int w = Math.Max(0, width - c.Margin.Horizontal), x = this.Padding.Left + c.Margin.Left;
                    // In right-to-left the left offset is mirrored against the client width, as in
                    // FlowPanel.
                    c.SetBounds(this.RightToLeft == RightToLeft.Yes ? this.ClientSize.Width - x - w : x, y + c.Margin.Top, w, c.Height);
                    y += c.Margin.Vertical + c.Height;
                }
                if (this.autoSizeHeight && this.Dock != DockStyle.Fill && this.Dock != DockStyle.Left && this.Dock != DockStyle.Right)
                    this.Height = y - this.AutoScrollPosition.Y + this.Padding.Bottom + (this.Height - this.ClientSize.Height);
            }
            finally
            {
                this.inLayout = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Height != this.prevHeight)
            {
                int old = this.prevHeight;
                this.prevHeight = this.Height;
                this.HeightChanged?.Invoke(this, new ChangedEventArgs<int>(old, this.Height));
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // A row that changes its height or visibility lays the list out again, unless the list
            // is already in layout.
            e.Control.SizeChanged += this.HandleChildChanged;
            e.Control.VisibleChanged += this.HandleChildChanged;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            e.Control.SizeChanged -= this.HandleChildChanged;
            e.Control.VisibleChanged -= this.HandleChildChanged;
            base.OnControlRemoved(e);
        }

        private void HandleChildChanged(object sender, EventArgs e)
        {
            if (!this.inLayout)
                this.PerformLayout();
        }

        public event EventHandler ItemAdded;

        public event EventHandler ItemRemoved;

        /// <summary>Raised when the user moved a row up or down.</summary>
        public event EventHandler ItemsReordered;

        public virtual bool ReadOnly
        {
            get { return this.readOnly; }
            set { this.readOnly = value; this.UpdateRows(); }
        }

        public bool AllowReordering
        {
            get { return this.allowReordering; }
            set { this.allowReordering = value; this.UpdateRows(); }
        }

        public bool HideMoveButtons
        {
            get { return !this.allowReordering; }
            set { this.AllowReordering = !value; }
        }

        public bool AutomaticallyAddNewRow
        {
            get { return this.automaticallyAddNewRow; }
            set { this.automaticallyAddNewRow = value; this.CheckForDefaultItem(); }
        }

        public bool LeaveSpaceForHiddenDeleteButton
        {
            get { return this.leaveSpace; }
            set { this.leaveSpace = value; this.UpdateRows(); }
        }

        /// <summary>Leaves the space of a margin before the value controls.</summary>
        public bool HasControlLeftMargin
        {
            get { return this.Padding.Left > 0; }
            // 16 pixels of left padding indent every row, since OnLayout places rows from
            // Padding.Left. Any existing left padding counts as having the margin.
            set { this.Padding = new Padding(value ? 16 : 0, this.Padding.Top, this.Padding.Right, this.Padding.Bottom); }
        }

        /// <summary>Stops rows from being added or deleted.</summary>
        public bool IsFrozen { get; set; }

        /// <summary>
        /// Read only by AddNew, so changing it affects rows added afterwards and not existing ones.
        /// </summary>
        public int ItemSpacing { get; set; }

        /// <summary>Enter in the last row goes to the first.</summary>
        public bool WrapEnterKeyNavigation { get; set; }

        public IList<TItem> Items
        {
            get
            {
                // Builds a new list on each call, in Controls order, skipping children that are
                // not rows. Callers may therefore remove rows while looping over it, as ClearItems
                // does.
                List<TItem> items = new List<TItem>();
                foreach (Control control in this.Controls)
                    if (control is TItem)
                        items.Add((TItem)control);
                return items;
            }
        }

        /// <summary>The values of the rows that are not blank.</summary>
        public T[] Values
        {
            get
            {
                List<T> values = new List<T>();
                foreach (TItem item in this.Items)
                    if (!this.IsItemValueDefault(item))
                        values.Add(item.Value);
                return values.ToArray();
            }
            set
            {
                // Suspending layout lets the whole replacement lay out once at ResumeLayout. A
                // null array just clears the rows; CheckForDefaultItem then adds the blank row if
                // AutomaticallyAddNewRow is set.
                this.SuspendLayout();
                this.ClearItems();
                if (value != null)
                    foreach (T each in value)
                        this.AddNew(each);
                this.CheckForDefaultItem();
                this.ResumeLayout();
            }
        }

        /// <summary>Adds a row with the value.</summary>
        public TItem AddNew(T value)
        {
            TItem item = this.CreateNewItem(value);
            // ItemSpacing becomes the row's bottom margin, which OnLayout and GetSuggestedHeight
            // count as the gap below the row.
            item.Margin = new Padding(0, 0, 0, this.ItemSpacing);
            IList<TItem> items = this.Items;
            // Finds the trailing blank row before the new row is added, since afterwards the new
            // row would be last.
            TItem blank = this.automaticallyAddNewRow && items.Count > 0 && this.IsItemValueDefault(items[items.Count - 1]) ? items[items.Count - 1] : null;
            this.Controls.Add(item);
            if (blank != null)
                this.Controls.SetChildIndex(item, this.Controls.GetChildIndex(blank));
            // The value is set only once the row is in the list. For the text control, setting it
            // changes Text, which raises ValueModified. If no blank row exists yet,
            // OnItemValueModified then appends one at once, and the next AddNew inserts before it.
            item.Value = value;
            // Refreshes the buttons of every row, since which row is last may have changed.
            this.UpdateRows();
            this.OnItemAdded(item);
            return item;
        }

        /// <summary>Removes every row.</summary>
        public void ClearItems()
        {
            // Rows are disposed as well as removed. ItemRemoved is not raised and no blank row is
            // added here; the Values setter adds the blank row afterwards.
            foreach (TItem item in this.Items)
            {
                this.Controls.Remove(item);
                item.Dispose();
            }
        }

        protected abstract Control CreateValueControl();

        protected abstract TItem CreateNewItem(T value);

        protected abstract T GetValue(Control valueControl);

        protected abstract void SetValue(Control valueControl, T value);

        /// <summary>Whether the row is blank (its value the type's default, or an empty text).</summary>
        protected virtual bool IsItemValueDefault(TItem item)
        {
            object value = item.Value;
            // value is boxed, so a null reference, the default of T (0 for numbers, false for
            // bool) or an empty string all count as blank.
            return value == null || Equals(value, default(T)) || (value is string && ((string)value).Length == 0);
        }

        protected virtual void OnItemAdded(TItem item)
        {
            this.ItemAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Removes the row (not the last blank row of AutomaticallyAddNewRow).</summary>
        public virtual void Delete(TItem item)
        {
            // Ignored while the list is frozen, and for a row that is not in this list, such as
            // one already deleted.
            if (this.IsFrozen || !this.Controls.Contains(item))
                return;
            this.Controls.Remove(item);
            item.Dispose();
            // If the deleted row was the blank one, or the list is now empty, a new blank row is
            // appended here.
            this.CheckForDefaultItem();
            this.UpdateRows();
            this.ItemRemoved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called by a row's value control when the user changed its value.</summary>
        protected void OnItemValueModified(TItem item)
        {
            // Only a row turning non-blank can need a new blank row, so typing into the trailing
            // blank row appends the next one.
            if (this.automaticallyAddNewRow && !this.IsItemValueDefault(item))
                this.CheckForDefaultItem();
        }

        /// <summary>Appends a blank row when AutomaticallyAddNewRow wants one and the last row is filled.</summary>
        protected void CheckForDefaultItem()
        {
            // No blank row is added to a read-only or frozen list, and turning ReadOnly or
            // IsFrozen off does not add one by itself.
            if (!this.automaticallyAddNewRow || this.readOnly || this.IsFrozen)
                return;
            IList<TItem> items = this.Items;
            if (items.Count == 0 || !this.IsItemValueDefault(items[items.Count - 1]))
                this.AddNew(default(T));
        }

        private void UpdateRows()
        {
            IList<TItem> items = this.Items;
            for (int i = 0; i < items.Count; i++)
            {
                // With AutomaticallyAddNewRow, the last row is treated as the blank one and cannot
                // be deleted, whether or not it is blank at this moment. A frozen list disables
                // every delete button.
                bool lastBlank = this.automaticallyAddNewRow && i == items.Count - 1;
                items[i].UpdateButtons(this.readOnly, this.allowReordering, !lastBlank && !this.IsFrozen, this.leaveSpace);
                IReadOnlyControl control = items[i].ValueControl as IReadOnlyControl;
                if (control != null)
                    control.ReadOnly = this.readOnly;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                IList<TItem> items = this.Items;
                for (int i = 0; i < items.Count; i++)
                    if (items[i].ContainsFocus && (i < items.Count - 1 || this.WrapEnterKeyNavigation))
                    {
                        items[(i + 1) % items.Count].ValueControl.Focus();
                        return true;
                    }
            }
            return base.ProcessDialogKey(keyData);
        }

        T IMultivaluedList<T>.GetValue(Control valueControl) { return this.GetValue(valueControl); }

        void IMultivaluedList<T>.SetValue(Control valueControl, T value) { this.SetValue(valueControl, value); }

        void IMultivaluedList<T>.DeleteItem(MultivaluedItemBase<T> item) { this.Delete((TItem)item); }

        void IMultivaluedList<T>.MoveItem(MultivaluedItemBase<T> item, int step)
        {
            // step is -1 for up and 1 for down. Indexes are child indexes in Controls, the order
            // OnLayout stacks, and a move past the first or last child is ignored.
            int index = this.Controls.GetChildIndex(item), target = index + step;
            if (target < 0 || target >= this.Controls.Count)
                return;
            this.Controls.SetChildIndex(item, target);
            // Lays out again so the row shows in its new place, then tells listeners.
            this.PerformLayout();
            this.ItemsReordered?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A value control that follows the list's ReadOnly.</summary>
        internal interface IReadOnlyControl
        {
            bool ReadOnly { get; set; }
        }
    }

    /// <summary>A multi-valued list of any value type, whose value controls are IValueControl&lt;T&gt;.</summary>
    public class MultivaluedControlBase<T> : MultivaluedListBase<T, MultivaluedItemBase<T>>
    {
        public event EventHandler<AddedItemEventArgs<T>> ItemAddedEx;

        public event EventHandler<ChangedEventArgs<T>> ItemValueChanged;

        /// <summary>A control that edits one value of a multi-valued list.</summary>
        public interface IValueControl<TValue>
        {
            event EventHandler<ChangedEventArgs<TValue>> ValueCommitted;

            event EventHandler ValueModified;

            event KeyEventHandler KeyPressed;

            TValue Value { get; set; }

            MultivaluedItemBase<TValue> Parent { get; set; }
        }

        protected override Control CreateValueControl()
        {
            // Throws on every call, so a list of this type works only when a derived class
            // overrides CreateValueControl.
            throw new NotSupportedException(this.GetType().Name + " must make its value controls.");
        }

        protected override MultivaluedItemBase<T> CreateNewItem(T value)
        {
            Control control = this.CreateValueControl();
            MultivaluedItemBase<T> item = new MultivaluedItemBase<T>(this, control);
            // A control that is not an IValueControl<T> still forms a row, but its edits are not
            // tracked and its value reads as default(T), so the row counts as blank.
            IValueControl<T> valueControl = control as IValueControl<T>;
            if (valueControl != null)
            {
                valueControl.Parent = item;
                // ValueModified lets typing in the blank row append the next one. ValueCommitted
                // passes the control's old and new values on unchanged as ItemValueChanged.
                valueControl.ValueModified += (s, e) => this.OnItemValueModified(item);
                valueControl.ValueCommitted += (s, e) => this.ItemValueChanged?.Invoke(this, e);
            }
            return item;
        }

        protected override T GetValue(Control valueControl)
        {
            IValueControl<T> control = valueControl as IValueControl<T>;
            return control == null ? default(T) : control.Value;
        }

        protected override void SetValue(Control valueControl, T value)
        {
            IValueControl<T> control = valueControl as IValueControl<T>;
            if (control != null)
                control.Value = value;
        }

        protected override void OnItemAdded(MultivaluedItemBase<T> item)
        {
            base.OnItemAdded(item);
            // ItemAdded carries no row; ItemAddedEx hands listeners the new row itself.
            this.ItemAddedEx?.Invoke(this, new AddedItemEventArgs<T>(item));
        }
    }

    /// <summary>A row of a multi-valued text list.</summary>
    public class MultivaluedItem : MultivaluedItemBase<string>
    {
        internal MultivaluedItem(IMultivaluedList<string> list, Control valueControl)
            : base(list, valueControl)
        {
        }
    }

    /// <summary>A multi-valued list of texts, whose value controls are IValueControl.</summary>
    public class MultivaluedControl : MultivaluedListBase<string, MultivaluedItem>
    {
        public event EventHandler<ChangedEventArgs<string>> ItemValueChanged;

        /// <summary>A control that edits one text of a multi-valued list.</summary>
        public interface IValueControl
        {
            event EventHandler<ChangedEventArgs<string>> ValueCommitted;

            event EventHandler ValueModified;

            event KeyEventHandler KeyPressed;

            string Value { get; set; }

            MultivaluedItem Parent { get; set; }
        }

        /// <summary>A token text box, unless a derived list makes its own controls.</summary>
        protected override Control CreateValueControl()
        {
            return new TextValueControl();
        }

        protected override MultivaluedItem CreateNewItem(string value)
        {
            Control control = this.CreateValueControl();
            MultivaluedItem item = new MultivaluedItem(this, control);
            IValueControl valueControl = control as IValueControl;
            if (valueControl != null)
            {
                valueControl.Parent = item;
                valueControl.ValueModified += (s, e) => this.OnItemValueModified(item);
                // Committed edits go through the virtual OnValueCommitted, so a derived list can
                // handle them before ItemValueChanged is raised.
                valueControl.ValueCommitted += (s, e) => this.OnValueCommitted(e);
            }
            return item;
        }

        protected virtual void OnValueCommitted(ChangedEventArgs<string> e)
        {
            this.ItemValueChanged?.Invoke(this, e);
        }

        protected override string GetValue(Control valueControl)
        {
            IValueControl control = valueControl as IValueControl;
            // A value control that is not an IValueControl is read and written through its Text.
            return control == null ? valueControl.Text : control.Value;
        }

        protected override void SetValue(Control valueControl, string value)
        {
            IValueControl control = valueControl as IValueControl;
            if (control != null)
                control.Value = value;
            else
                valueControl.Text = value;
        }

        /// <summary>The plain text row: commits its value when it loses the focus.</summary>
        private class TextValueControl : TokenTextBox, IValueControl, MultivaluedListBase<string, MultivaluedItem>.IReadOnlyControl
        {
            /// <summary>
            /// The last value reported or set from code; a focus loss raises ValueCommitted only
            /// when Text differs from it.
            /// </summary>
            private string committed = string.Empty;

            public event EventHandler<ChangedEventArgs<string>> ValueCommitted;

            public event EventHandler ValueModified;

            public event KeyEventHandler KeyPressed;

            public string Value
            {
                get { return this.Text; }
                // Setting from code updates committed too, so the new value is not later reported
                // as a user commit. Null becomes an empty string, which the list counts as blank.
                set { this.Text = this.committed = value ?? string.Empty; }
            }

            public MultivaluedItem Parent { get; set; }

            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                // Raised for every text change, including changes made through Value.
                this.ValueModified?.Invoke(this, EventArgs.Empty);
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                // Example: committed is "a", and the user types "ab" and leaves: ValueCommitted
                // reports "a" to "ab". Leaving again without edits raises nothing.
                if (this.Text != this.committed)
                {
                    string old = this.committed;
                    this.committed = this.Text;
                    this.ValueCommitted?.Invoke(this, new ChangedEventArgs<string>(old, this.committed));
                }
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                // Forwards each key press after the base handling, so the value control has
                // already seen it.
                this.KeyPressed?.Invoke(this, e);
            }
        }
    }
}
