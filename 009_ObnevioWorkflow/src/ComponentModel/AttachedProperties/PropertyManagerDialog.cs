using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>The designer's manager of a workflow's server objects: lists them by name and gives back the one chosen (OK or a double click).</summary>
    public class PropertyManagerDialog : Obnevio.UI.AbstractDialogForm
    {
        private readonly ListBox items = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly Label message = new Label { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(0, 0, 0, 6) };
        private readonly Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };

        public PropertyManagerDialog(IEnumerable items)
        {
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { cancel, this.ok });
            this.Controls.AddRange(new Control[] { this.items, this.message, buttons });
            this.Padding = new Padding(8);
            this.ClientSize = new Size(360, 300);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.AcceptButton = this.ok;
            this.CancelButton = cancel;
            foreach (object item in items)
                this.items.Items.Add(item);
            this.items.DoubleClick += (s, e) => { if (this.ok.Enabled && this.items.SelectedItem != null) this.DialogResult = DialogResult.OK; };
        }

        public string Message
        {
            get { return this.message.Text; }
            set { this.message.Text = value; }
        }

        /// <summary>The item chosen; null unless the dialog ended with OK.</summary>
        public object SelectedItem
        {
            get { return this.DialogResult == DialogResult.OK ? this.items.SelectedItem : null; }
            set { this.items.SelectedItem = value; }
        }

        /// <summary>A read-only manager only shows the items: nothing can be chosen.</summary>
        public bool ReadOnly
        {
            get { return !this.ok.Enabled; }
            set { this.ok.Enabled = !value; }
        }
    }
}
