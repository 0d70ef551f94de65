/*
 * Fills a list with the template workflows that the connection's database returns and gives back
 * the chosen one through SelectedTemplate. Every change of selection drives two things: the OK
 * button is enabled only while a template is selected, and the label below shows that template's
 * description. A double click on a selected template presses OK, which closes the dialog with
 * DialogResult.OK.
 */
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Lets the user pick one of the workflow templates kept on the connection's server, to start
    /// a new workflow from (its description shown under the list).
    /// </summary>
    public class ChooseWorkflowTemplateDialog : AbstractDialogForm
    {
        private readonly ListBox uxTemplates = new ListBox();
        private readonly Label uxDescription = new Label();

        public ChooseWorkflowTemplateDialog(WorkflowConnection connection)
        {
            this.Text = Obnevio.Workflow.Designer.Resources.OpenTemplateWorkflowCommand;
            this.ClientSize = new System.Drawing.Size(360, 320);
            this.uxTemplates.SetBounds(12, 12, 336, 200);
            // The list shows each template's Name property instead of its ToString text.
            this.uxTemplates.DisplayMember = "Name";
            foreach (TemplateWorkflow template in connection.Database.GetTemplateWorkflows())
                this.uxTemplates.Items.Add(template);
            this.uxDescription.SetBounds(12, 220, 336, 55);
            // Starts disabled because the list opens with nothing selected; the
            // SelectedIndexChanged handler turns it on.
            Button ok = new Button { Text = CommonWorkflowStrings.OK, Left = 192, Top = 285, DialogResult = DialogResult.OK, Enabled = false };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, Left = 273, Top = 285, DialogResult = DialogResult.Cancel };
            this.uxTemplates.SelectedIndexChanged += (sender, e) =>
            {
                ok.Enabled = this.SelectedTemplate != null;
                this.uxDescription.Text = this.SelectedTemplate?.Description;
            };
            this.uxTemplates.DoubleClick += (sender, e) =>
            {
                if (this.SelectedTemplate != null)
                    ok.PerformClick();
            };
            this.Controls.AddRange(new Control[] { this.uxTemplates, this.uxDescription, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        public TemplateWorkflow SelectedTemplate
        {
            // The "as" cast gives null when no item is selected.
            get { return this.uxTemplates.SelectedItem as TemplateWorkflow; }
        }
    }
}
