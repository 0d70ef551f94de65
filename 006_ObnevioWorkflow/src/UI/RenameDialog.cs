using System;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Asks for a name: the one given (Name) stands in the text box under the caption; HasChanged
    /// tells whether the user typed another.
    /// </summary>
    public class RenameDialog : AbstractDialogForm
    {
        private readonly Label uxCaption = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 36 };
        private readonly TextBox uxName = new TextBox { Dock = DockStyle.Top };
        private string originalName = string.Empty;

        public RenameDialog()
        {
            this.ClientSize = new System.Drawing.Size(320, 110);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK, Enabled = false };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            this.Controls.Add(this.uxName);
            this.Controls.Add(this.uxCaption);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // A name is needed: OK stays off while the box is empty.
            this.uxName.TextChanged += (s, e) => ok.Enabled = this.uxName.Text.Trim().Length > 0;
        }

        /// <summary>The text above the name box.</summary>
        public string Caption
        {
            get { return this.uxCaption.Text; }
            set { this.uxCaption.Text = value; }
        }

        /// <summary>The name in the box (trimmed).</summary>
        public string NewName
        {
            get { return this.uxName.Text.Trim(); }
            set { this.uxName.Text = value; }
        }

        /// <summary>The name to rename: set, it is the name the dialog starts with; read, the name the user typed.</summary>
        public new string Name
        {
            get { return this.NewName; }
            set
            {
                this.originalName = value ?? string.Empty;
                this.NewName = value;
            }
        }

        /// <summary>Whether the name typed differs from the one the dialog started with.</summary>
        public bool HasChanged
        {
            get { return !string.Equals(this.NewName, this.originalName, StringComparison.Ordinal); }
        }
    }
}
