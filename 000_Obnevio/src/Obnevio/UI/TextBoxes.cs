/*
 * Gives text boxes a shared edit context menu, text drag-and-drop, a grey placeholder caption, a
 * delayed-search box and a word-wrapping owner-drawn tool tip. EditContextMenu builds a menu whose
 * items call an ISupportEditMenu and whose enabled states are read from it each time the menu
 * opens. LfTextBox answers that interface itself; other text boxes get the TextBoxEditMenu
 * adapter. DragDropTextBox builds on LfTextBox, and SearchTextBox wraps one and turns its typing
 * into a SearchTextChanged event through a timer. ToolTip measures its text in Popup with the same
 * margins it later draws with in Draw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.ComponentModel;

namespace Obnevio.UI
{
    /// <summary>The edit menu (undo, cut, copy, paste, delete, select all) for a text control.</summary>
    public static class EditContextMenu
    {
        public static ContextMenuStrip Create(ISupportEditMenu target)
        {
            // Each call builds a new menu; the lambdas capture target, so the menu acts on that
            // object for as long as it lives.
            var menu = new ThemedContextMenuStrip();
            ToolStripItem undo = menu.Items.Add("&Undo", null, (s, e) => target.Undo());
            ToolStripItem redo = menu.Items.Add("&Redo", null, (s, e) => target.Redo());
            menu.Items.Add(new ToolStripSeparator());
            ToolStripItem cut = menu.Items.Add("Cu&t", null, (s, e) => target.Cut());
            ToolStripItem copy = menu.Items.Add("&Copy", null, (s, e) => target.Copy());
            ToolStripItem paste = menu.Items.Add("&Paste", null, (s, e) => target.Paste());
            ToolStripItem delete = menu.Items.Add("&Delete", null, (s, e) => target.Delete());
            menu.Items.Add(new ToolStripSeparator());
            ToolStripItem all = menu.Items.Add("Select &All", null, (s, e) => target.SelectAll());
            // Enabled states are refreshed just before each showing, so they follow the selection,
            // the read-only state and the clipboard at that moment rather than when the menu was
            // built.
            menu.Opening += (s, e) =>
            {
                undo.Enabled = target.CanUndo();
                redo.Enabled = target.CanRedo();
                cut.Enabled = target.CanCut();
                copy.Enabled = target.CanCopy();
                paste.Enabled = target.CanPaste();
                delete.Enabled = target.CanDelete();
                all.Enabled = target.CanSelectAll();
            };
            return menu;
        }

        public static ContextMenuStrip Create(TextBoxBase box)
        {
            // A box that answers ISupportEditMenu itself, such as LfTextBox, is used directly; any
            // other box is wrapped in the TextBoxEditMenu adapter.
            return Create(box as ISupportEditMenu ?? new TextBoxEditMenu(box));
        }

        /// <summary>The edit menu operations of any text box.</summary>
        public class TextBoxEditMenu : ISupportEditMenu
        {
            private readonly TextBoxBase box;

            public TextBoxEditMenu(TextBoxBase box) { this.box = box; }

            public bool CanUndo() { return !box.ReadOnly && box.CanUndo; }
            /// <summary>
            /// Redo is always disabled and does nothing for a plain text box.
            /// </summary>
            public bool CanRedo() { return false; }
            public bool CanCut() { return !box.ReadOnly && box.SelectionLength > 0; }
            public bool CanCopy() { return box.SelectionLength > 0; }
            /// <summary>
            /// Paste needs text on the clipboard, checked each time the menu opens.
            /// </summary>
            public bool CanPaste() { return !box.ReadOnly && Clipboard.ContainsText(); }
            public bool CanDelete() { return !box.ReadOnly && box.SelectionLength > 0; }
            /// <summary>
            /// Select All is offered only when there is text and not all of it is selected: with 5
            /// characters of which all 5 are selected, it is disabled.
            /// </summary>
            public bool CanSelectAll() { return box.TextLength > 0 && box.SelectionLength < box.TextLength; }
            public void Undo() { box.Undo(); }
            public void Redo() { }
            public void Cut() { box.Cut(); }
            public void Copy() { box.Copy(); }
            public void Paste() { box.Paste(); }
            /// <summary>
            /// Replaces the selection with nothing; the menu keeps this item disabled while the box
            /// is read-only or nothing is selected.
            /// </summary>
            public void Delete() { box.SelectedText = string.Empty; }
            public void SelectAll() { box.SelectAll(); }
        }
    }

    /// <summary>A text box with the product's edit menu and a tool tip of its own.</summary>
    public class LfTextBox : TextBox, ISupportEditMenu
    {
        private bool useInternalContextMenu;
        private string toolTip;
        /// <summary>
        /// The full name is written out because the name ToolTip in this namespace means the
        /// owner-drawn class below. This one is created only once ToolTip is first set.
        /// </summary>
        private System.Windows.Forms.ToolTip tip;

        public bool UseInternalContextMenu
        {
            get { return useInternalContextMenu; }
            set
            {
                useInternalContextMenu = value;
                // True builds a fresh edit menu that works on this box through its own
                // ISupportEditMenu answers; false removes the menu.
                ContextMenuStrip = value ? EditContextMenu.Create((ISupportEditMenu)this) : null;
            }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                toolTip = value;
                if (tip == null) tip = new System.Windows.Forms.ToolTip();
                tip.SetToolTip(this, value);
            }
        }

        /// <summary>
        /// Only the members that need the read-only rule, or that TextBox lacks, are written here.
        /// Undo, Cut, Copy, Paste and SelectAll come from TextBoxBase's public methods.
        /// </summary>
        bool ISupportEditMenu.CanUndo() { return !ReadOnly && CanUndo; }
        bool ISupportEditMenu.CanRedo() { return false; }
        bool ISupportEditMenu.CanCut() { return !ReadOnly && SelectionLength > 0; }
        bool ISupportEditMenu.CanCopy() { return SelectionLength > 0; }
        bool ISupportEditMenu.CanPaste() { return !ReadOnly && Clipboard.ContainsText(); }
        bool ISupportEditMenu.CanDelete() { return !ReadOnly && SelectionLength > 0; }
        bool ISupportEditMenu.CanSelectAll() { return TextLength > 0 && SelectionLength < TextLength; }
        void ISupportEditMenu.Redo() { }
        /// <summary>
        /// Unlike the adapter's Delete, this Delete itself also refuses to change a read-only box.
        /// </summary>
        void ISupportEditMenu.Delete() { if (!ReadOnly) SelectedText = string.Empty; }

        protected override void Dispose(bool disposing)
        {
            // The tip exists only if ToolTip was ever set, hence the null check.
            if (disposing && tip != null) tip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A text box that takes dropped text and shows a grey caption while it is empty.</summary>
    public class DragDropTextBox : LfTextBox
    {
        private string captionText;

        public DragDropTextBox()
        {
            this.AllowDrop = true;
        }

        public string CaptionText
        {
            get { return captionText; }
            // Repaints so that the new caption, or its removal, shows at once.
            set { captionText = value; Invalidate(); }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            // Copy is offered only for text dropped onto an editable box; otherwise the effect is
            // left as it was.
            if (!ReadOnly && drgevent.Data.GetDataPresent(DataFormats.Text)) drgevent.Effect = DragDropEffects.Copy;
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (ReadOnly || !drgevent.Data.GetDataPresent(DataFormats.Text)) return;
            // The dropped text replaces the current selection, or is inserted at the caret when
            // nothing is selected; then the box takes focus.
            SelectedText = (string)drgevent.Data.GetData(DataFormats.Text);
            Focus();
        }

        protected override void WndProc(ref Message m)
        {
            // The caption is painted after the native control has drawn itself, so it lies on top
            // of the empty box. It shows only while the box is empty and unfocused, and only when
            // the caption is not empty.
            base.WndProc(ref m);
            const int WM_PAINT = 0xF;
            if (m.Msg == WM_PAINT && TextLength == 0 && !Focused && !string.IsNullOrEmpty(captionText))
                using (Graphics g = CreateGraphics())
                    TextRenderer.DrawText(g, captionText, Font, ClientRectangle, SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// A search box: shows instructions while empty and raises SearchTextChanged a moment after
    /// typing stops, or only on Enter when OnlySearchWhenCompleted is set.
    /// </summary>
    public class SearchTextBox : RtlUserControl
    {
        /// <summary>
        /// The inner box holds both the user's text and, while showingInstructions is true, the
        /// instruction text itself.
        /// </summary>
        private readonly LfTextBox box = new LfTextBox();
        /// <summary>
        /// Debounce timer: every edit restarts it, and its Tick stops it and raises
        /// SearchTextChanged once.
        /// </summary>
        private readonly Timer timer = new Timer();
        private string instructions = string.Empty;
        private Color instructionsColor = SystemColors.GrayText;
        private Font instructionsFont;
        /// <summary>
        /// True while the box holds the instruction text rather than a search; Text reads as empty
        /// then.
        /// </summary>
        private bool showingInstructions;

        public SearchTextBox()
        {
            box.BorderStyle = BorderStyle.None;
            box.Dock = DockStyle.Fill;
            box.UseInternalContextMenu = true;
            // The borderless inner box fills the control inside a 3-pixel padding.
            this.Padding = new Padding(3);
            this.BackColor = SystemColors.Window;
            this.Controls.Add(box);
            // A search fires after 400 ms without a change. Typing 'abc' quickly restarts the
            // count on each key, so one event follows the last key.
            timer.Interval = 400;
            timer.Tick += (s, e) => { timer.Stop(); OnSearchTextChanged(EventArgs.Empty); };
            box.TextChanged += HandleBoxTextChanged;
            box.GotFocus += (s, e) => ShowInstructions(false);
            // The instructions come back only when the user leaves the box empty.
            box.LostFocus += (s, e) => ShowInstructions(box.TextLength == 0);
            box.KeyDown += HandleBoxKeyDown;
            ShowInstructions(true);
        }

        public event EventHandler SearchTextChanged;

        public bool OnlySearchWhenCompleted { get; set; }

        public AutoCompleteMode AutoCompleteMode
        {
            get { return box.AutoCompleteMode; }
            set { box.AutoCompleteMode = value; }
        }

        public AutoCompleteSource AutoCompleteSource
        {
            get { return box.AutoCompleteSource; }
            set { box.AutoCompleteSource = value; }
        }

        [Localizable(true)]
        public string Instructions
        {
            get { return instructions; }
            // Null becomes empty. While the instructions show, ShowInstructions(true) runs again
            // and rewrites the box, because its text no longer matches.
            set { instructions = value ?? string.Empty; if (showingInstructions) ShowInstructions(true); }
        }

        public Color InstructionsColor
        {
            get { return instructionsColor; }
            set { instructionsColor = value; if (showingInstructions) box.ForeColor = value; }
        }

        public Font InstructionsFont
        {
            get { return instructionsFont ?? Font; }
            set { instructionsFont = value; if (showingInstructions) box.Font = InstructionsFont; }
        }

        /// <summary>The text searched for; empty while the instructions show.</summary>
        [Browsable(true)]
        public override string Text
        {
            get { return showingInstructions ? string.Empty : box.Text; }
            // Hides the instructions first, so the value is shown in the normal colour and font.
            // The text change restarts the timer, so a SearchTextChanged follows. If the box is
            // not focused and the value was empty, the instructions come back.
            set { ShowInstructions(false); box.Text = value; if (!box.Focused) ShowInstructions(box.TextLength == 0); }
        }

        protected virtual void OnSearchTextChanged(EventArgs e)
        {
            SearchTextChanged?.Invoke(this, e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            box.Focus();
        }

        private void ShowInstructions(bool show)
        {
            // Returns when nothing would change, except when asked to show instructions whose text
            // differs from the box. For example, a box showing 'Search' while Instructions is now
            // 'Find' runs through.
            if (show == showingInstructions && !(show && box.Text != instructions)) return;
            showingInstructions = show;
            // TextChanged is unhooked while the box text is swapped, so clearing the instructions
            // on focus does not start the timer and raise a search.
            box.TextChanged -= HandleBoxTextChanged;
            box.Text = show ? instructions : string.Empty;
            box.ForeColor = show ? instructionsColor : SystemColors.WindowText;
            box.Font = show ? InstructionsFont : Font;
            box.TextChanged += HandleBoxTextChanged;
        }

        private void HandleBoxTextChanged(object sender, EventArgs e)
        {
            if (showingInstructions) return;
            timer.Stop();
            // With OnlySearchWhenCompleted, any pending search is cancelled and only Enter raises
            // the event.
            if (!OnlySearchWhenCompleted) timer.Start();
        }

        private void HandleBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                timer.Stop();
                // Suppressing the key keeps Enter from reaching the box. The pending timer search
                // is dropped because the event is raised right now.
                e.SuppressKeyPress = true;
                OnSearchTextChanged(EventArgs.Empty);
            }
            else if (e.KeyCode == Keys.Escape && box.TextLength > 0)
            {
                // Escape empties the box. The text change then starts the timer as usual, unless
                // OnlySearchWhenCompleted is set, so listeners see the empty search.
                box.Clear();
                e.SuppressKeyPress = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to no container, so it is disposed here by hand.
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A tool tip that wraps its text at MaxWidth and follows the reading order it is made with.</summary>
    public class ToolTip : System.Windows.Forms.ToolTip
    {
        /// <summary>
        /// The width in pixels at which text wraps; the measured height is unbounded.
        /// </summary>
        private int maxWidth = 400;

        public ToolTip() : this(false) { }

        public ToolTip(IContainer container) : this(false)
        {
            // Registering with the container lets the container dispose of the tip.
            container.Add(this);
        }

        public ToolTip(bool rightToLeft)
        {
            this.RightToLeft = rightToLeft;
            // Owner drawing routes sizing and painting through HandlePopup and HandleDraw instead
            // of the system's own tip.
            this.OwnerDraw = true;
            this.Popup += HandlePopup;
            this.Draw += HandleDraw;
        }

        public bool RightToLeft { get; }

        public int MaxWidth
        {
            get { return maxWidth; }
            set { maxWidth = value; }
        }

        private static TextFormatFlags Flags(bool rtl)
        {
            // WordBreak wraps at the width and NoPrefix shows '&' as written; right-to-left adds
            // reversed reading order and right alignment.
            return TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | (rtl ? TextFormatFlags.RightToLeft | TextFormatFlags.Right : 0);
        }

        /// <summary>The size a tip with this text and title takes when wrapped at maxWidth.</summary>
        public static Size GetToolTipSize(string text, string title, int maxWidth)
        {
            // Measured with the status-bar font and left-to-right flags, with the width capped at
            // maxWidth and the height unlimited.
            Size s = TextRenderer.MeasureText(text ?? string.Empty, SystemFonts.StatusFont, new Size(maxWidth, int.MaxValue), Flags(false));
            if (!string.IsNullOrEmpty(title))
            {
                using (var bold = new Font(SystemFonts.StatusFont, FontStyle.Bold))
                {
                    Size t = TextRenderer.MeasureText(title, bold, new Size(maxWidth, int.MaxValue), Flags(false));
                    // A title stacks above the text with a 2-pixel gap, and the wider of the two
                    // sets the width.
                    s = new Size(Math.Max(s.Width, t.Width), s.Height + t.Height + 2);
                }
            }
            // Adds 4 pixels on each side and 3 at the top and bottom, matching the Inflate(-4, -3)
            // in HandleDraw: text measuring 200 by 30 gives a 208 by 36 tip.
            return new Size(s.Width + 8, s.Height + 6);
        }

        private void HandlePopup(object sender, PopupEventArgs e)
        {
            // Runs just before the tip shows and replaces the system's size with the wrapped size.
            e.ToolTipSize = GetToolTipSize(GetToolTip(e.AssociatedControl), ToolTipTitle, maxWidth);
        }

        private void HandleDraw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            Rectangle r = Rectangle.Inflate(e.Bounds, -4, -3);
            if (!string.IsNullOrEmpty(ToolTipTitle))
            {
                using (var bold = new Font(e.Font, FontStyle.Bold))
                {
                    // The title's measured height, plus the same 2-pixel gap that GetToolTipSize
                    // allows, moves the body text down.
                    Size t = TextRenderer.MeasureText(ToolTipTitle, bold, new Size(r.Width, int.MaxValue), Flags(RightToLeft));
                    TextRenderer.DrawText(e.Graphics, ToolTipTitle, bold, r, SystemColors.InfoText, Flags(RightToLeft));
                    r = new Rectangle(r.X, r.Y + t.Height + 2, r.Width, r.Height - t.Height - 2);
                }
            }
            TextRenderer.DrawText(e.Graphics, e.ToolTipText, e.Font, r, SystemColors.InfoText, Flags(RightToLeft));
        }
    }
}
