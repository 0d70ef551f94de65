/*
 * A user control that edits a business process's starting rule: a check box for whether users may
 * start it, a multiline instructions box and an icon index from 0 to 99. Its three properties read
 * and write those controls directly and keep no state of their own.
 */
using System.Windows.Forms;
using Obnevio.UI;

namespace Obnevio.Workflow.UI.Lfso
{
    /// <summary>
    /// The client side of a business process's starting rule: whether users may start it, the instructions they are
    /// shown and the icon (its index) it is listed with.
    /// </summary>
    public class BusinessProcessInstructions : RtlUserControl
    {
        private readonly CheckBox uxEnabled = new CheckBox { Text = "Users can start this business process", AutoSize = true, Dock = DockStyle.Top };
        private readonly Label uxInstructionsLabel = new Label { Text = "Instructions:", AutoSize = true, Dock = DockStyle.Top };
        private readonly TextBox uxInstructions = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        private readonly NumericUpDown uxIcon = new NumericUpDown { Minimum = 0, Maximum = 99, Dock = DockStyle.Bottom };

        public BusinessProcessInstructions()
        {
            // The Fill box is added first so that, docking last, it takes the space the top and
            // bottom controls leave; the check box, added after the label, docks above it.
            this.Controls.Add(this.uxInstructions);
            this.Controls.Add(this.uxInstructionsLabel);
            this.Controls.Add(this.uxEnabled);
            this.Controls.Add(this.uxIcon);
        }

        public bool BusinessProcessEnabled
        {
            get { return this.uxEnabled.Checked; }
            set { this.uxEnabled.Checked = value; }
        }

        public string Instructions
        {
            get { return this.uxInstructions.Text; }
            // A null value shows as an empty box.
            set { this.uxInstructions.Text = value ?? string.Empty; }
        }

        public int Icon
        {
            get { return (int)this.uxIcon.Value; }
            // NumericUpDown throws ArgumentOutOfRangeException for values outside 0–99 rather than
            // clamping them.
            set { this.uxIcon.Value = value; }
        }
    }
}
