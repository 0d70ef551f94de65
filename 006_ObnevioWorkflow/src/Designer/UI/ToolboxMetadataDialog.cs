using System;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Edits the search tags (metadata) of toolbox activities, one tag a line. Its title names the
    /// activity in place of {0}.
    /// </summary>
    public class ToolboxMetadataDialog : AbstractDialogForm
    {
        private readonly TextBox uxMetadata = new TextBox { Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical };

        public ToolboxMetadataDialog()
        {
            this.Text = "Metadata of {0}";
            this.ClientSize = new System.Drawing.Size(320, 240);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            this.Controls.Add(this.uxMetadata);
            this.Controls.Add(buttons);
            this.CancelButton = cancel;
        }

        /// <summary>The tags: the lines of the box, trimmed, without empty lines or repeats.</summary>
        public string[] Metadata
        {
            get { return this.uxMetadata.Lines.Select(line => line.Trim()).Where(line => line.Length > 0).Distinct().ToArray(); }
            set { this.uxMetadata.Lines = value ?? new string[0]; }
        }
    }
}
