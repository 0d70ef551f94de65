/*
 * Edits a WorkflowFileData value with two controls: a drop-down of FilePathType values and a token
 * text box for the path. OnLoadValue turns the value's IsAttachment and IsLocalPath flags into a
 * selection and fills the box. A change in either control calls Save, and OnSaveValue writes the
 * flags and path back and assigns Value only when something differs. The path box is disabled
 * while None is selected, and UpdateControlTokens reloads the tokens it offers from the context
 * activity.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Collections;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The file a file activity reads or writes on the workflow server: a workflow attachment or a
    /// path on the server's disk (with tokens), kept as WorkflowFileData.
    /// </summary>
    public class ServerFilePathBrowserEditControl : ActivityEditPanelControl
    {
        /// <summary>Where the file is: nowhere yet, a workflow attachment, a path on the server's disk.</summary>
        public enum FilePathType
        {
            None,
            Server,
            Local
        }

        private readonly ComboBox uxPathType = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TokenTextboxWithMenu uxPath = new TokenTextboxWithMenu { Dock = DockStyle.Top };

        public ServerFilePathBrowserEditControl()
        {
            // Items are added in the enum's declaration order, so index 0 is None and the
            // drop-down starts on None.
            foreach (FilePathType type in Enum.GetValues(typeof(FilePathType)))
                this.uxPathType.Items.Add(new Display<FilePathType>(type, AttributeHelper.GetEnumDisplayName(type)));
            // This runs before the SelectedIndexChanged handler is attached, so the initial
            // selection does not call Save.
            this.uxPathType.SelectedIndex = 0;
            this.Controls.Add(this.uxPath);
            // uxPathType is added after uxPath, so with both docked Top the type drop-down sits
            // above the path box.
            this.Controls.Add(this.uxPathType);
            this.Height = this.uxPathType.Height + this.uxPath.Height;
            this.uxPathType.SelectedIndexChanged += (s, e) => this.Save();
            this.uxPath.ValueChanged += (s, e) => this.Save();
        }

        public override Type ExpectedValueType
        {
            get { return typeof(WorkflowFileData); }
        }

        private FilePathType SelectedType
        {
            get { return ((Display<FilePathType>)this.uxPathType.SelectedItem).Value; }
        }

        protected override void OnLoadValue()
        {
            WorkflowFileData file = this.Value as WorkflowFileData ?? new WorkflowFileData();
            // IsAttachment is tested first, so a value with both flags shows as Server; with
            // neither flag it shows as None.
            FilePathType type = file.HasFlag(WorkflowFileFlags.IsAttachment) ? FilePathType.Server : file.HasFlag(WorkflowFileFlags.IsLocalPath) ? FilePathType.Local : FilePathType.None;
            // First would throw on no match, but every enum value was added as an item in the
            // constructor, so a match always exists.
            this.uxPathType.SelectedItem = this.uxPathType.Items.Cast<Display<FilePathType>>().First(d => d.Value == type);
            this.uxPath.Value = file.WorkflowPath ?? string.Empty;
            this.uxPath.Enabled = type != FilePathType.None;
        }

        protected override void OnSaveValue()
        {
            WorkflowFileData current = this.Value as WorkflowFileData;
            // A missing or non-WorkflowFileData value starts from a new WorkflowFileData; current
            // itself is only read, for the comparison below.
            WorkflowFileData file = current == null ? new WorkflowFileData() : current.Clone();
            FilePathType type = this.SelectedType;
            // At most one flag ends up set: Server sets IsAttachment, Local sets IsLocalPath, None
            // clears both.
            file.SetFlag(WorkflowFileFlags.IsAttachment, type == FilePathType.Server);
            file.SetFlag(WorkflowFileFlags.IsLocalPath, type == FilePathType.Local);
            // Choosing None drops any typed path, so switching back to Server or Local starts from
            // an empty box.
            file.WorkflowPath = type == FilePathType.None ? string.Empty : this.uxPath.Value;
            this.uxPath.Enabled = type != FilePathType.None;
            // With no current value the result is always assigned; otherwise a Save raised with
            // unchanged flags and path leaves Value alone.
            if (current == null || current.Flags != file.Flags || current.WorkflowPath != file.WorkflowPath)
                this.Value = file;
        }

        protected override void UpdateControlTokens()
        {
            // Old proxy tokens are cleared before the new ones are set, and the text is reparsed
            // so tokens already typed are matched against the new set.
            this.uxPath.ClearProxyTokens();
            this.uxPath.SetProxyTokens(this.ContextActivity);
            this.uxPath.TextBox.ReparseTokens();
        }

        protected override void OnReadOnlyChanged()
        {
            // The drop-down is disabled, but the path box is only made read-only.
            this.uxPathType.Enabled = !this.ReadOnly;
            this.uxPath.ReadOnly = this.ReadOnly;
            base.OnReadOnlyChanged();
        }
    }
}
