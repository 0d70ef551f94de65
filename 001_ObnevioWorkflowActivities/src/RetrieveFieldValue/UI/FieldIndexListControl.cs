using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI.ControlHost;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue.UI
{
    /// <summary>
    /// Edits which values (1-based positions) of a multi-value field are read: a list such as "1, 3, 4";
    /// an empty list reads none. Shown in a drop-down by FieldIndexListControlHost.
    /// </summary>
    public class FieldIndexListControl : GenericControlBase, IControlHostControl<FieldIndexListControl, int[]>
    {
        private readonly TextBox uxIndexes = new TextBox { Dock = DockStyle.Top };

        public FieldIndexListControl()
        {
            Button ok = new Button { Text = "OK", Dock = DockStyle.Right, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = ok.Height };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            this.Controls.Add(buttons);
            this.Controls.Add(this.uxIndexes);
            this.Height = this.uxIndexes.Height + buttons.Height;
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>The positions, ascending and each once; what is not a positive number is left out.</summary>
        public int[] Value
        {
            get
            {
                return this.uxIndexes.Text.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(part => int.TryParse(part, NumberStyles.Integer, CultureInfo.CurrentCulture, out int index) ? index : 0)
                    .Where(index => index > 0).Distinct().OrderBy(index => index).ToArray();
            }
            set
            {
                this.uxIndexes.Text = value == null ? string.Empty : string.Join(", ", value.Select(index => index.ToString(CultureInfo.CurrentCulture)));
            }
        }
    }
}
