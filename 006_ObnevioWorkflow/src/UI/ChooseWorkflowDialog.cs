using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Lets the user check one or more of the workflows published on the connection's server (for
    /// export or formatting; opening and deleting give their own title); with exportOptions, also
    /// whether each goes to a file of its own.
    /// </summary>
    public class ChooseWorkflowDialog : AbstractDialogForm
    {
        private readonly CheckedListBox uxWorkflows = new CheckedListBox();
        private readonly CheckBox uxExportIndividually = new CheckBox();

        public ChooseWorkflowDialog(bool exportOptions, WorkflowConnection connection)
        {
            this.Text = Obnevio.Workflow.Designer.Resources.ExportDialogTitle;
            this.ClientSize = new System.Drawing.Size(360, 320);
            this.uxWorkflows.SetBounds(12, 12, 336, 230);
            this.uxWorkflows.CheckOnClick = true;
            this.uxWorkflows.DisplayMember = "Name";
            foreach (PublishedWorkflow workflow in connection.Database.GetPublishedWorkflows())
                this.uxWorkflows.Items.Add(workflow);
            this.uxExportIndividually.SetBounds(12, 250, 336, 20);
            this.uxExportIndividually.Text = "Export each workflow to a file of its own";
            this.uxExportIndividually.Visible = exportOptions;
            Button ok = new Button { Text = CommonWorkflowStrings.OK, Left = 192, Top = 285, DialogResult = DialogResult.OK, Enabled = false };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, Left = 273, Top = 285, DialogResult = DialogResult.Cancel };
            // OK is offered once a workflow is checked (the check changes after ItemCheck).
            this.uxWorkflows.ItemCheck += (sender, e) =>
                ok.Enabled = this.uxWorkflows.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1) > 0;
            this.Controls.AddRange(new Control[] { this.uxWorkflows, this.uxExportIndividually, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        public bool ExportIndividually
        {
            get { return this.uxExportIndividually.Checked; }
            set { this.uxExportIndividually.Checked = value; }
        }

        /// <summary>The checked workflows, in the order listed.</summary>
        public List<PublishedWorkflow> SelectedWorkflows
        {
            get
            {
                List<PublishedWorkflow> workflows = new List<PublishedWorkflow>();
                foreach (PublishedWorkflow workflow in this.uxWorkflows.CheckedItems)
                    workflows.Add(workflow);
                return workflows;
            }
        }
    }
}
