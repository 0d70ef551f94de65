/*
 * Edits where one entry or several are found, using one text box, a by-ID switch and a
 * resolve-shortcut switch, and saves on every change. OnSaveValue builds the value through
 * CreateValue and fills the shared fields. It then lets Fill add a subclass's fields before
 * assigning Value. FindEntriesEditControl overrides CreateValue and Fill to carry its
 * children-or-siblings choice.
 */
namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using Obnevio.Workflow.UI;
    using System.Windows.Forms;

    /// <summary>
    /// Edits where the entry is found: a path (or an entry ID, token text allowed) and whether a
    /// shortcut found there is resolved to its target.
    /// </summary>
    public class FindEntryEditControl : ActivityEditPanelControl
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel();
        private readonly CheckBox byId = new CheckBox();
        /// <summary>
        /// One box holds either the path or the entry ID, and byId decides which field it is read
        /// from and written to.
        /// </summary>
        private readonly TextBox path = new TextBox();
        private readonly CheckBox resolveShortcut = new CheckBox();

        public FindEntryEditControl()
        {
            panel.Dock = DockStyle.Top;
            panel.AutoSize = true;
            panel.FlowDirection = FlowDirection.TopDown;
            byId.AutoSize = true;
            byId.Text = "Find by entry ID";
            path.Width = 240;
            resolveShortcut.AutoSize = true;
            resolveShortcut.Text = "Resolve shortcut";
            AddControl(byId);
            AddControl(path);
            AddControl(resolveShortcut);
            byId.CheckedChanged += (s, e) => Save();
            path.TextChanged += (s, e) => Save();
            resolveShortcut.CheckedChanged += (s, e) => Save();
            Controls.Add(panel);
            Height = panel.PreferredSize.Height;
        }

        protected void AddControl(Control control)
        {
            panel.Controls.Add(control);
        }

        /// <summary>The value to edit: a copy of the property's, a new one when it has none.</summary>
        protected virtual FindEntryPathInformation CreateValue()
        {
            FindEntryPathInformation value = Value as FindEntryPathInformation;
            return value == null ? new FindEntryPathInformation() : value.Clone();
        }

        protected override void OnLoadValue()
        {
            FindEntryPathInformation value = Value as FindEntryPathInformation ?? new FindEntryPathInformation();
            byId.Checked = value.FindById;
            // For example, a value with FindById set shows its EntryID, and its Path is not shown.
            path.Text = value.FindById ? value.EntryID : value.Path;
            resolveShortcut.Checked = value.ResolveShortcut;
        }

        protected override void OnSaveValue()
        {
            FindEntryPathInformation value = CreateValue();
            value.FindById = byId.Checked;
            // Only the field the switch picks is written; the other stays as CreateValue returned
            // it. For example, ticking the ID box with the text 123 sets EntryID to 123 and leaves
            // Path untouched.
            if (byId.Checked)
                value.EntryID = path.Text;
            else
                value.Path = path.Text;
            value.ResolveShortcut = resolveShortcut.Checked;
            // Fill runs after the shared fields are set and before Value is assigned, so a
            // subclass sees the finished value and can extend it.
            Fill(value);
            Value = value;
        }

        /// <summary>Sets the value's further parts from the controls before it is saved.</summary>
        protected virtual void Fill(FindEntryPathInformation value)
        {
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            foreach (Control control in panel.Controls)
                control.Enabled = !ReadOnly;
        }

        public override int GetHeight(int proposedWidth)
        {
            return panel.PreferredSize.Height;
        }
    }

    /// <summary>Edits where the entries are found, and whether the entry's siblings or children are returned.</summary>
    public class FindEntriesEditControl : FindEntryEditControl
    {
        private readonly CheckBox children = new CheckBox();

        public FindEntriesEditControl()
        {
            children.AutoSize = true;
            children.Text = Obnevio.AttributeHelper.GetEnumDisplayName(FindEntriesReturnOptions.Children);
            children.CheckedChanged += (s, e) => Save();
            // Added after the base constructor's controls, so this box sits last in the top-down
            // panel.
            AddControl(children);
        }

        /// <summary>
        /// Always returns the subclass type, so the cast in Fill holds. A value that is only of the
        /// base type is not reused and a new one is made.
        /// </summary>
        protected override FindEntryPathInformation CreateValue()
        {
            FindEntriesPathInformation value = Value as FindEntriesPathInformation;
            return value == null ? new FindEntriesPathInformation() : value.Clone();
        }

        protected override void OnLoadValue()
        {
            base.OnLoadValue();
            FindEntriesPathInformation value = Value as FindEntriesPathInformation;
            // Checked only for a FindEntriesPathInformation set to Children. Any other value
            // leaves it clear.
            children.Checked = value != null && value.ReturnOption == FindEntriesReturnOptions.Children;
        }

        protected override void Fill(FindEntryPathInformation value)
        {
            ((FindEntriesPathInformation)value).ReturnOption = children.Checked ? FindEntriesReturnOptions.Children : FindEntriesReturnOptions.Siblings;
        }
    }
}
