/*
 * Shows one check box per entry kind and two for resolving shortcuts, and keeps a
 * FindEntriesFilterOptions in step with them. Every box change saves, loading sets the boxes from
 * the value, and read-only disables them all.
 */
namespace Obnevio.Workflow.Activities.FindEntry.UI
{
    using Obnevio.Workflow.UI;
    using System.Windows.Forms;

    /// <summary>
    /// Edits which kinds of entries are returned (documents, folders and their shortcuts) and
    /// whether shortcuts of each kind are resolved to their targets.
    /// </summary>
    public class FilterOptionsEditControl : ActivityEditPanelControl
    {
        /// <summary>
        /// The order here fixes which box stands for which flag: typeBoxes[i] always maps to
        /// types[i].
        /// </summary>
        private static readonly FindEntriesTypeOptions[] types =
        {
            FindEntriesTypeOptions.Documents, FindEntriesTypeOptions.Folders,
            FindEntriesTypeOptions.DocumentsShortcuts, FindEntriesTypeOptions.FoldersShortcuts
        };

        private readonly FlowLayoutPanel panel = new FlowLayoutPanel();
        private readonly CheckBox[] typeBoxes = new CheckBox[types.Length];
        private readonly CheckBox resolveDocumentShortcuts;
        private readonly CheckBox resolveFolderShortcuts;

        public FilterOptionsEditControl()
        {
            panel.Dock = DockStyle.Top;
            panel.AutoSize = true;
            panel.FlowDirection = FlowDirection.TopDown;
            for (int i = 0; i < types.Length; i++)
            {
                typeBoxes[i] = NewBox(Obnevio.AttributeHelper.GetEnumDisplayName(types[i]));
            }
            resolveDocumentShortcuts = NewBox("Resolve document shortcuts");
            resolveFolderShortcuts = NewBox("Resolve folder shortcuts");
            Controls.Add(panel);
            Height = panel.PreferredSize.Height;
        }

        private CheckBox NewBox(string text)
        {
            CheckBox box = new CheckBox();
            box.AutoSize = true;
            box.Text = text;
            // The handler runs on every change, including the changes OnLoadValue makes when it
            // sets Checked.
            box.CheckedChanged += (s, e) => Save();
            panel.Controls.Add(box);
            return box;
        }

        protected override void OnLoadValue()
        {
            // A missing value, or a value of another type, loads as default options.
            FindEntriesFilterOptions value = Value as FindEntriesFilterOptions ?? new FindEntriesFilterOptions();
            for (int i = 0; i < types.Length; i++)
                typeBoxes[i].Checked = value.Types.HasFlag(types[i]);
            resolveDocumentShortcuts.Checked = value.ResolveDocumentShortcuts;
            resolveFolderShortcuts.Checked = value.ResolveFolderShortcuts;
        }

        protected override void OnSaveValue()
        {
            FindEntriesFilterOptions old = Value as FindEntriesFilterOptions;
            // Starts from a clone of the old value, or a new value when there is none, then
            // overwrites only the settings these boxes show.
            FindEntriesFilterOptions value = old == null ? new FindEntriesFilterOptions() : old.Clone();
            // Types is rebuilt from nothing, so unchecking a box clears its flag. For example,
            // checking Documents and FoldersShortcuts gives Documents | FoldersShortcuts.
            value.Types = FindEntriesTypeOptions.None;
            for (int i = 0; i < types.Length; i++)
                if (typeBoxes[i].Checked)
                    value.Types |= types[i];
            value.ResolveDocumentShortcuts = resolveDocumentShortcuts.Checked;
            value.ResolveFolderShortcuts = resolveFolderShortcuts.Checked;
            Value = value;
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            foreach (Control control in panel.Controls)
                control.Enabled = !ReadOnly;
        }

        public override int GetHeight(int proposedWidth)
        {
            // The height follows the panel's preferred height, whatever width is proposed.
            return panel.PreferredSize.Height;
        }
    }
}
