/*
 * Provides four combo boxes that draw or fill their own lists. LfComboBox answers the edit-menu
 * queries (cut, copy, paste, delete, select all) from its text selection and the clipboard.
 * ComboBoxEx builds on it: it pulls its items from a DelayLoadData handler on first opening,
 * restores the selection after a reload, widens the drop-down to fit, paints hint text while
 * empty, and turns index changes into one ValueChanged per settled item through a timer and the
 * stored last value. LfWhiteComboBox and ColorCombo are owner-drawn lists. ColorCombo rebuilds its
 * items from Colors plus optional Transparent and "..." entries, and the "..." entry opens a
 * colour dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.UI
{
    /// <summary>A combo box with the product's edit menu for its text part.</summary>
    public class LfComboBox : ComboBox, ISupportEditMenu
    {
        /// <summary>
        /// Backs UseInternalContextMenu; the setter also swaps the ContextMenuStrip, so the two
        /// always agree.
        /// </summary>
        private bool useInternalContextMenu;

        public bool UseInternalContextMenu
        {
            get { return useInternalContextMenu; }
            // Turning the flag on assigns the menu EditContextMenu.Create returns for this box,
            // and turning it off removes any ContextMenuStrip, including one set elsewhere.
            set { useInternalContextMenu = value; ContextMenuStrip = value ? EditContextMenu.Create(this) : null; }
        }

        /// <summary>
        /// A DropDownList has no text part to change, and a disabled box takes no edits, so either
        /// one blocks cut, paste and delete.
        /// </summary>
        private bool Editable { get { return DropDownStyle != ComboBoxStyle.DropDownList && Enabled; } }

        public bool CanUndo() { return false; }
        public bool CanRedo() { return false; }
        /// <summary>
        /// There is no undo history, so only selection-based edits are offered; copy below skips
        /// the Editable test, so text can be copied from a disabled box too.
        /// </summary>
        public bool CanCut() { return Editable && SelectionLength > 0; }
        public bool CanCopy() { return SelectionLength > 0; }
        public bool CanPaste() { return Editable && Clipboard.ContainsText(); }
        public bool CanDelete() { return Editable && SelectionLength > 0; }
        /// <summary>
        /// Select all needs a text part and some text; a DropDownList never has a text part,
        /// whatever item it shows.
        /// </summary>
        public bool CanSelectAll() { return DropDownStyle != ComboBoxStyle.DropDownList && Text.Length > 0; }
        public void Undo() { }
        public void Redo() { }
        /// <summary>
        /// Cut is copy followed by delete: the selection goes to the clipboard, then replacing
        /// SelectedText with an empty string removes it from the box.
        /// </summary>
        public void Cut() { if (CanCut()) { Clipboard.SetText(SelectedText); SelectedText = string.Empty; } }
        public void Copy() { if (CanCopy()) Clipboard.SetText(SelectedText); }
        /// <summary>
        /// Pasting replaces the current selection, or inserts at the caret when nothing is
        /// selected.
        /// </summary>
        public void Paste() { if (CanPaste()) SelectedText = Clipboard.GetText(); }
        public void Delete() { if (CanDelete()) SelectedText = string.Empty; }
        public new void SelectAll() { base.SelectAll(); }
    }

    /// <summary>A drop-down list drawn on a white background even when it is not editable.</summary>
    public class LfWhiteComboBox : ComboBox
    {
        public LfWhiteComboBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            bool edit = (e.State & DrawItemState.ComboBoxEdit) != 0;
            // In the closed box's edit area (ComboBoxEdit), the highlight is shown only while the
            // control has focus; inside the open list, the selected row is always highlighted.
            bool selected = (e.State & DrawItemState.Selected) != 0 && !(edit && !Focused);
            // The unselected background is Window while enabled and Control while disabled; this
            // is what keeps a DropDownList white instead of grey.
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : Enabled ? SystemColors.Window : SystemColors.Control))
                e.Graphics.FillRectangle(back, e.Bounds);
            // Index -1 (no selection) paints the background only, leaving the box empty.
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), Font, e.Bounds,
                    !Enabled ? SystemColors.GrayText : selected ? SystemColors.HighlightText : SystemColors.WindowText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | (RightToLeft == RightToLeft.Yes ? TextFormatFlags.Right | TextFormatFlags.RightToLeft : TextFormatFlags.Left));
            if (selected && Focused) e.DrawFocusRectangle();
        }
    }

    /// <summary>
    /// A combo box that loads its items when first dropped down, shows instructions while nothing
    /// is selected, sizes its drop-down to its items and reports a settled selection through
    /// ValueChanged.
    /// </summary>
    public class ComboBoxEx : LfComboBox
    {
        /// <summary>
        /// Debounces keyboard selection: each index change restarts it, and its Tick stops it and
        /// raises ValueChanged once.
        /// </summary>
        private readonly Timer valueTimer = new Timer();
        private string toolTip;
        private System.Windows.Forms.ToolTip tip;
        /// <summary>
        /// The item last reported through ValueChanged; RaiseValueChanged compares against it so
        /// that several triggers for one change raise the event only once.
        /// </summary>
        private object lastValue;
        /// <summary>
        /// Guards LoadData against re-entry while a DelayLoadData handler is running.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Set when the items were loaded just before the list opened, so that OnDropDown does not
        /// load them a second time.
        /// </summary>
        private bool loadedForOpening;

        public ComboBoxEx()
        {
            this.ShouldDelayLoad = true;
            this.DropDownWidthAutoSize = true;
            this.InstructionTextColor = SystemColors.GrayText;
            this.ShowMessageBoxOnDelayLoadError = true;
            // With 500 ms, pressing Down three times 200 ms apart raises ValueChanged once, 500 ms
            // after the last key.
            valueTimer.Interval = 500;
            valueTimer.Tick += (s, e) => { valueTimer.Stop(); RaiseValueChanged(); };
        }

        /// <summary>Raised when the items are needed; the handler adds them to the event arguments.</summary>
        public event EventHandler<DelayLoadEventArgs> DelayLoadData;

        /// <summary>Raised once the selection has settled on a new item.</summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        public bool IsDataLoaded { get; set; }
        public bool ShouldDelayLoad { get; set; }
        public bool AlwaysDelayLoad { get; set; }
        public object UserDelayLoadData { get; set; }
        public bool ShowMessageBoxOnDelayLoadError { get; set; }
        public bool UseDisplayNameAttributeToDisplay { get; set; }
        public bool DropDownWidthAutoSize { get; set; }
        public int DropDownMaxExtraWidth { get; set; }
        public bool AlwaysApplyKeyNavigationSelection { get; set; }
        public bool UseSCR149144Fix { get; set; }

        /// <summary>Milliseconds a keyboard selection must stand before ValueChanged is raised.</summary>
        public int ValueChangedTimerTick
        {
            get { return valueTimer.Interval; }
            // Clamped to at least 1 so that zero or negative values never reach Timer.Interval.
            set { valueTimer.Interval = Math.Max(1, value); }
        }

        [Localizable(true)]
        public string InstructionText { get; set; }

        public Color InstructionTextColor { get; set; }

        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                toolTip = value;
                // The ToolTip component is created on first use and disposed in Dispose.
                if (tip == null) tip = new System.Windows.Forms.ToolTip();
                tip.SetToolTip(this, value);
            }
        }

        /// <summary>Selects the item, adding it first when the list does not hold it and add is set.</summary>
        public void SelectItem(object item, bool add = true)
        {
            // Null clears the selection.
            if (item == null)
            {
                SelectedIndex = -1;
                return;
            }
            int index = Items.IndexOf(item);
            // With add false, a missing item gives index -1, so the selection is cleared instead
            // of left unchanged.
            if (index < 0 && add) index = Items.Add(item);
            SelectedIndex = index;
        }

        /// <summary>Reloads the items now, keeping the selected one when it is still there.</summary>
        public void UpdateList()
        {
            // Clearing the flag lets LoadData pass its guard, even when ShouldDelayLoad is off.
            IsDataLoaded = false;
            LoadData();
        }

        protected void LoadData()
        {
            // Nothing happens without a handler, when the items are already loaded, or while a
            // load is in progress.
            if (IsDataLoaded || loading || DelayLoadData == null) return;
            loading = true;
            // The selection is taken before the handler runs, because clearing Items below loses
            // it.
            object selected = SelectedItem;
            try
            {
                var args = new DelayLoadEventArgs(UserDelayLoadData);
                DelayLoadData(this, args);
                // A cancelled load returns before IsDataLoaded is set, so the next opening asks
                // the handler again; the finally block still clears loading.
                if (args.Cancel) return;
                BeginUpdate();
                try
                {
                    // BeginUpdate and EndUpdate hold off repainting while the list is cleared and
                    // refilled.
                    Items.Clear();
                    foreach (object o in args.Items) Items.Add(o);
                    // An explicitly set SelectedItem wins over the earlier selection; either one
                    // gives index -1 when it is not among the new items, which clears the
                    // selection.
                    if (args.SelectedItemWasSet)
                    {
                        SelectedIndex = Items.IndexOf(args.SelectedItem);
                    }
                    else if (selected != null)
                    {
                        SelectedIndex = Items.IndexOf(selected);
                    }
                }
                finally
                {
                    EndUpdate();
                }
                // Reached only after a successful fill, so a failed or cancelled load is retried
                // on the next opening.
                IsDataLoaded = true;
            }
            catch (Exception ex)
            {
                // With ShowMessageBoxOnDelayLoadError off, the exception propagates to the caller;
                // otherwise the user sees its message and the box keeps whatever items the failed
                // load left.
                if (!ShowMessageBoxOnDelayLoadError) throw;
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                loading = false;
            }
        }

        protected override void OnDropDown(EventArgs e)
        {
            // Skips the load when LoadBeforeOpening already did it for this opening, then clears
            // the flag so the next opening loads again if needed.
            if (!loadedForOpening) DelayLoad();
            loadedForOpening = false;
            // Resizing runs after loading so that the new items are measured.
            if (DropDownWidthAutoSize) AutoSizeDropDown();
            base.OnDropDown(e);
        }

        private void DelayLoad()
        {
            // With AlwaysDelayLoad, every opening reloads; otherwise only the first opening does.
            if (ShouldDelayLoad && (AlwaysDelayLoad || !IsDataLoaded))
            {
                // Needed because LoadData returns early while IsDataLoaded is true, which would
                // stop the AlwaysDelayLoad reload.
                IsDataLoaded = false;
                Cursor old = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // The wait cursor is restored in finally, so a load that throws does not leave it
                // showing.
                try { LoadData(); }
                finally { Cursor.Current = old; }
            }
        }

        // Mono sizes and shows the list before it raises DropDown, and shows none while it is empty:
        // the items load when a click or Alt+Down is about to open the list, and that opening loads no more.
        private void LoadBeforeOpening()
        {
            // A click or key while the list is already open closes it, so nothing is loaded.
            if (DroppedDown) return;
            DelayLoad();
            loadedForOpening = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) LoadBeforeOpening();
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && e.Alt) LoadBeforeOpening();
            base.OnKeyDown(e);
        }

        // A click or a key that opened no list leaves no load behind for a later opening.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            loadedForOpening = false;
            base.OnMouseUp(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            loadedForOpening = false;
            base.OnKeyUp(e);
        }

        private void AutoSizeDropDown()
        {
            // Starting from the box width means the drop-down is never narrower than the box.
            int widest = Width;
            using (Graphics g = CreateGraphics())
                foreach (object o in Items)
                    widest = Math.Max(widest, TextRenderer.MeasureText(g, GetItemText(o), Font).Width + SystemInformation.VerticalScrollBarWidth);
            // For example, Width 120 and a longest item 150 wide plus a 17-pixel scroll bar gives
            // 167; with DropDownMaxExtraWidth 30 this is capped at 150, and with 0 there is no
            // cap.
            DropDownWidth = DropDownMaxExtraWidth > 0 ? Math.Min(widest, Width + DropDownMaxExtraWidth) : widest;
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            if (UseDisplayNameAttributeToDisplay && e.ListItem is Enum)
            {
                // Enum values are matched to their field by name; a combined flags value (such as
                // "A, B") has no field of that name, so it falls through to the default text.
                FieldInfo field = e.ListItem.GetType().GetField(e.ListItem.ToString());
                // DisplayName is tried first, then Description; a value with neither is shown as
                // the default formatting gives it.
                var attr = field == null ? null : (DisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute));
                if (attr != null)
                {
                    e.Value = attr.DisplayName;
                    return;
                }
                var desc = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (desc != null)
                {
                    e.Value = desc.Description;
                    return;
                }
            }
            base.OnFormat(e);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // While the list is open, arrowing through it reports nothing; closing it or
            // committing a choice raises ValueChanged instead. AlwaysApplyKeyNavigationSelection
            // turns this off.
            if (DroppedDown && !AlwaysApplyKeyNavigationSelection)
                return;
            valueTimer.Stop();
            // A change in the closed, focused box comes from the keyboard, so it waits for the
            // timer; a change without focus (one made by code) or with
            // AlwaysApplyKeyNavigationSelection is reported at once.
            if (Focused && !DroppedDown && !AlwaysApplyKeyNavigationSelection) valueTimer.Start();
            else RaiseValueChanged();
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            // A committed choice is final, so any pending timer is dropped and the change is
            // reported now.
            valueTimer.Stop();
            RaiseValueChanged();
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            valueTimer.Stop();
            RaiseValueChanged();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // A keyboard change still waiting on the timer is reported as soon as focus leaves,
            // instead of after the delay.
            if (valueTimer.Enabled)
            {
                valueTimer.Stop();
                RaiseValueChanged();
            }
        }

        private void RaiseValueChanged()
        {
            object now = SelectedItem;
            // Equals handles nulls, so clearing an already empty selection raises nothing.
            if (Equals(now, lastValue)) return;
            object old = lastValue;
            lastValue = now;
            ValueChanged?.Invoke(this, new ValueChangedEventArgs(old, now));
        }

        protected override void WndProc(ref Message m)
        {
            // The hint is drawn after the normal paint so that it sits on top of it.
            base.WndProc(ref m);
            const int WM_PAINT = 0xF;
            // The hint shows only while nothing is selected or typed and the box has no focus, so
            // it disappears as soon as the user enters the box.
            if (m.Msg == WM_PAINT && SelectedIndex < 0 && Text.Length == 0 && !string.IsNullOrEmpty(InstructionText) && !Focused)
                using (Graphics g = CreateGraphics())
                {
                    // The rectangle keeps 3 pixels of margin on the left and leaves room for the
                    // drop-down button on the right.
                    Rectangle r = new Rectangle(3, 0, Width - SystemInformation.VerticalScrollBarWidth - 6, Height);
                    TextRenderer.DrawText(g, InstructionText, Font, r, InstructionTextColor,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | (RightToLeft == RightToLeft.Yes ? TextFormatFlags.Right | TextFormatFlags.RightToLeft : 0));
                }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                valueTimer.Dispose();
                if (tip != null) tip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Collects the items that a DelayLoadData handler supplies.</summary>
        public class DelayLoadEventArgs : EventArgs, IEnumerable<object>
        {
            /// <summary>
            /// Filled by the DelayLoadData handler, either through Add or through
            /// collection-initializer syntax, which IEnumerable and Add make possible.
            /// </summary>
            private readonly List<object> items = new List<object>();

            public DelayLoadEventArgs(object userData) { UserData = userData; }

            public object UserData { get; }

            public IList<object> Items { get { return items; } }

            public void Add(object item) { items.Add(item); }

            public IEnumerator<object> GetEnumerator() { return items.GetEnumerator(); }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

            private object selectedItem;

            /// <summary>The item to select once loaded (instead of keeping the earlier selection).</summary>
            public object SelectedItem
            {
                get { return selectedItem; }
                // The separate flag lets LoadData tell an assigned SelectedItem apart from one
                // left unset, including an assignment of null.
                set { selectedItem = value; SelectedItemWasSet = true; }
            }

            public bool SelectedItemWasSet { get; private set; }

            /// <summary>Set by a handler that loads nothing: the list stays as it is and not loaded.</summary>
            public bool Cancel { get; set; }
        }

        /// <summary>The item selected before and after a change.</summary>
        public class ValueChangedEventArgs : EventArgs
        {
            public ValueChangedEventArgs(object oldItem, object selectedItem) { OldItem = oldItem; SelectedItem = selectedItem; }

            public object OldItem { get; }

            public object SelectedItem { get; }
        }
    }

    /// <summary>
    /// A drop-down of colour swatches; its last item offers any colour through the colour dialog
    /// when AllowChooseAnyColor is set.
    /// </summary>
    public class ColorCombo : ComboBox
    {
        /// <summary>
        /// The colours the user added; the Items list is rebuilt from them, so it can hold a colour
        /// that is not in this list only after SetToColor.
        /// </summary>
        private readonly List<Color> colors = new List<Color>();
        private bool allowChooseAnyColor = true, allowChooseTransparent;
        private string transparentItemLabel = "Transparent";
        /// <summary>
        /// A string item rather than a Color, so the drawing and selection code can tell it apart
        /// from the swatches.
        /// </summary>
        private const string AnyColorItem = "...";
        /// <summary>
        /// The last real selection; it is restored when the colour dialog is cancelled and used to
        /// preset the dialog.
        /// </summary>
        private int lastIndex = -1;

        public ColorCombo()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>Asks for the display name of a colour; the handler sets Value.</summary>
        public event EventHandler<RequestEventArgs<string, Color>> ResolveColorName;

        /// <summary>The colours offered; changing them takes effect on the next SetToColor or drop-down.</summary>
        public List<Color> Colors { get { return colors; } }

        public bool AllowChooseAnyColor
        {
            get { return allowChooseAnyColor; }
            set { allowChooseAnyColor = value; Rebuild(); }
        }

        public bool AllowChooseTransparent
        {
            get { return allowChooseTransparent; }
            set { allowChooseTransparent = value; Rebuild(); }
        }

        public string TransparentItemLabel
        {
            get { return transparentItemLabel; }
            set { transparentItemLabel = value; Invalidate(); }
        }

        /// <summary>Selects the colour, adding it to the list when it is not one of the offered colours.</summary>
        public void SetToColor(Color color)
        {
            // Rebuilding first means an item SetToColor added earlier disappears unless it is also
            // in Colors.
            Rebuild();
            for (int i = 0; i < Items.Count; i++)
                if (Items[i] is Color && ((Color)Items[i]).ToArgb() == color.ToArgb())
                {
                    SelectedIndex = i;
                    return;
                }
            // A colour not in the list goes just before the "..." item. For example, with three
            // colours and "..." there are 4 items; the colour is inserted at 3 and becomes index
            // 3, which is Count - 2 once Count is 5.
            Items.Insert(allowChooseAnyColor ? Items.Count - 1 : Items.Count, color);
            SelectedIndex = allowChooseAnyColor ? Items.Count - 2 : Items.Count - 1;
        }

        private void Rebuild()
        {
            // A selected Color is kept across the rebuild; the "..." string is not, and a colour
            // no longer listed gives index -1.
            object selected = SelectedItem;
            BeginUpdate();
            Items.Clear();
            if (allowChooseTransparent) Items.Add(Color.Transparent);
            foreach (Color c in colors) Items.Add(c);
            // Always the last item, which SetToColor relies on when it inserts before it.
            if (allowChooseAnyColor) Items.Add(AnyColorItem);
            EndUpdate();
            if (selected is Color) SelectedIndex = Items.IndexOf(selected);
        }

        protected override void OnDropDown(EventArgs e)
        {
            // A box whose properties were never set has no items yet, so the list is built on the
            // first opening.
            if (Items.Count == 0) Rebuild();
            base.OnDropDown(e);
        }

        private string NameOf(Color c)
        {
            // Any colour with alpha 0 is shown with the transparent label, not only
            // Color.Transparent.
            if (c.A == 0) return transparentItemLabel;
            // The default text is the colour's name when it has one, otherwise its HTML form, such
            // as "#FF8000" for Color.FromArgb(255, 128, 0); a ResolveColorName handler can replace
            // it through Value.
            var args = new RequestEventArgs<string, Color>(c.IsNamedColor ? c.Name : ColorTranslator.ToHtml(c), c);
            ResolveColorName?.Invoke(this, args);
            return args.Value;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedItem as string == AnyColorItem)
            {
                using (var dlg = new ColorDialog())
                {
                    // The dialog opens on the colour that was selected before "...", when there
                    // was one.
                    if (lastIndex >= 0 && Items[lastIndex] is Color) dlg.Color = (Color)Items[lastIndex];
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // SetToColor selects the chosen colour, which re-enters this method with a
                        // Color item and updates lastIndex there.
                        SetToColor(dlg.Color);
                    }
                    else
                    {
                        // Cancelling restores the earlier selection; the return skips the change
                        // event for the "..." item, and the nested call made by setting
                        // SelectedIndex has already raised one for the restored item.
                        SelectedIndex = lastIndex;
                        return;
                    }
                }
            }
            lastIndex = SelectedIndex;
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                object item = Items[e.Index];
                Rectangle text = e.Bounds;
                if (item is Color)
                {
                    Color c = (Color)item;
                    // A 20-pixel swatch with a 2-pixel inset; the text starts 4 pixels to its
                    // right.
                    Rectangle swatch = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, 20, e.Bounds.Height - 5);
                    using (Brush b = new SolidBrush(c)) e.Graphics.FillRectangle(b, swatch);
                    e.Graphics.DrawRectangle(SystemPens.WindowText, swatch);
                    text = new Rectangle(swatch.Right + 4, e.Bounds.Y, e.Bounds.Width - swatch.Width - 6, e.Bounds.Height);
                    TextRenderer.DrawText(e.Graphics, NameOf(c), Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                }
                else
                {
                    // Items that are not colours, such as "...", are drawn as plain text across
                    // the full row.
                    TextRenderer.DrawText(e.Graphics, Convert.ToString(item), Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                }
            }
            e.DrawFocusRectangle();
        }
    }
}
