/*
 * Dialog that lists a canvas metadata store as name/value rows, then one row per saved version,
 * with a check box bound to the store's ValidateDesign attribute flag. Assigning MetadataStore
 * fills the list and the check box. Toggling the box writes the flag straight into that same store
 * object, so after OK the caller reads the change back through MetadataStore. The check box is
 * enabled only when neither the constructor's read-only flag nor the ReadOnly property is set.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI.Canvas
{
    /// <summary>
    /// The properties of a workflow kept in its canvas metadata: the values the server and the
    /// designer recorded (versions, server ids), who saved it where and when, and whether its
    /// design is validated. Only the validation switch can change (not in read-only mode); OK
    /// gives the edited MetadataStore back.
    /// </summary>
    public class WorkflowMetadataProperties : AbstractDialogForm
    {
        /// <summary>
        /// Fixed at construction; unlike ReadOnly it cannot be lifted later.
        /// </summary>
        private readonly bool readonlyMode;
        private readonly ListView items = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly CheckBox validateDesign = new CheckBox { Dock = DockStyle.Top, Text = "Validate design" };
        private CanvasMetadataStore store;

        public WorkflowMetadataProperties()
            : this(false)
        {
        }

        public WorkflowMetadataProperties(bool readonlyMode)
        {
            this.readonlyMode = readonlyMode;
            this.ClientSize = new Size(520, 360);
            this.items.Columns.Add(string.Empty, 200);
            this.items.Columns.Add(string.Empty, 300);
            // The right-to-left flow puts Cancel, which is added first, at the right edge, with OK
            // to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // WinForms docks the last-added control first, so the Fill list, added first, gets
            // only the space left over by the bottom buttons and the top check box.
            this.Controls.Add(this.items);
            this.Controls.Add(this.validateDesign);
            this.Controls.Add(buttons);
            // Sets or clears only the ValidateDesign bit and leaves the store's other attribute
            // flags as they are.
            this.validateDesign.CheckedChanged += (sender, e) => this.store.Attributes = this.validateDesign.Checked ? this.store.Attributes | CanvasAttributeFlag.ValidateDesign : this.store.Attributes & ~CanvasAttributeFlag.ValidateDesign;
            // Called once here so the check box starts with the correct enabled state.
            this.OnReadOnlyChanged();
        }

        /// <summary>The workflow's root activity, whose name titles the dialog.</summary>
        public IActivityProxyEx ContextActivity
        {
            get { return this.contextActivity; }
            set
            {
                this.contextActivity = value;
                this.Text = value == null ? string.Empty : value.DisplayName;
            }
        }

        private IActivityProxyEx contextActivity;

        public CanvasMetadataStore MetadataStore
        {
            get { return this.store; }
            set
            {
                // The store is assigned before Checked is set below, so the CheckedChanged handler
                // that fires then writes into this store, not the previous one.
                this.store = value;
                this.items.Items.Clear();
                foreach (CanvasMetadataItem item in Enum.GetValues(typeof(CanvasMetadataItem)))
                {
                    // Items that have no string value come back as the null default and get no
                    // row.
                    string text = value.GetMetadataItem<string>(item, null);
                    if (text != null)
                        this.items.Items.Add(new ListViewItem(new[] { item.ToString(), text }));
                }
                foreach (CanvasVersion version in value.VersionHistory.Versions)
                    this.items.Items.Add(new ListViewItem(new[] { version.EditTime.ToLocalTime().ToString(CultureInfo.CurrentCulture), version.EditorUser + " (" + version.EditorMachine + ")" }));
                this.validateDesign.Checked = value.HasAttribute(CanvasAttributeFlag.ValidateDesign);
            }
        }

        protected override void OnReadOnlyChanged()
        {
            this.validateDesign.Enabled = !this.readonlyMode && !this.ReadOnly;
        }
    }
}
