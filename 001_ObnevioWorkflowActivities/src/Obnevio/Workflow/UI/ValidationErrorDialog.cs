/*
 * Shows an activity's validation errors in a one-column list titled with the activity's display
 * name, warnings in dark orange and errors in red. A single OK button is both accept and cancel
 * button, so Enter and Escape both close the dialog with OK.
 */
using System.Windows.Forms;
using System.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.UI
{
    /// <summary>Lists the validation errors and warnings of an activity.</summary>
    public class ValidationErrorDialog : Form
    {
        public ValidationErrorDialog(IActivityProxyEx activity)
        {
            this.Text = activity.DisplayName;
            this.Size = new System.Drawing.Size(500, 300);
            this.StartPosition = FormStartPosition.CenterParent;
            ListView errors = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
            // A width of -2 sizes the column to its header; as the only and last column, it
            // stretches to the list's width.
            errors.Columns.Add(string.Empty, -2);
            foreach (ValidationError error in activity.ValidationErrors)
                errors.Items.Add(new ListViewItem(error.ErrorText) { ForeColor = error.IsWarning ? System.Drawing.Color.DarkOrange : System.Drawing.Color.Red });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            // The Fill-docked list is added before the Bottom-docked button, so the button is laid
            // out first and the list takes only the space left.
            this.Controls.Add(errors);
            this.Controls.Add(ok);
            this.AcceptButton = this.CancelButton = ok;
        }
    }
}
