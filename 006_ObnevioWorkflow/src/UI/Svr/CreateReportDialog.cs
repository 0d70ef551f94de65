/*
 * Builds a report filter from three free-text boxes and an instance-status list, and converts in
 * both directions between those controls and a SearchFilterOptions. The constructor seeds the
 * controls through the property setter. After OK the caller reads the property and receives a new
 * object built from the current control values. Blank or whitespace-only text becomes null, and
 * the blank first status item becomes a null status; both mean no restriction.
 */
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI.Svr
{
    /// <summary>
    /// Chooses the instances a report of the workflow server covers: a workflow, a starting rule,
    /// an initiating user (each empty for any), and running, ended or all instances.
    /// </summary>
    public class CreateReportDialog : AbstractDialogForm
    {
        private readonly TextBox uxWorkflow = new TextBox(), uxRule = new TextBox(), uxUser = new TextBox();
        private readonly ComboBox uxStatus = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        /// <summary>The dialog preset to the workflow and rule given (null for any).</summary>
        public CreateReportDialog(string workflowName, string workflowRule)
        {
            this.ClientSize = new Size(360, 170);
            // The blank first item stands for no status filter, and the enum values show as their
            // member names.
            this.uxStatus.Items.AddRange(new object[] { string.Empty, SearchFilterOptions.ArchiveStatus.ReturnRunning, SearchFilterOptions.ArchiveStatus.ReturnArchived, SearchFilterOptions.ArchiveStatus.ReturnAll });
            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            string[] labels = { "Workflow", "Starting rule", "User", "Instances" };
            Control[] fields = { this.uxWorkflow, this.uxRule, this.uxUser, this.uxStatus };
            for (int i = 0; i < labels.Length; i++)
            {
                table.Controls.Add(new Label { Text = labels[i], AutoSize = true }, 0, i);
                fields[i].Width = 220;
                table.Controls.Add(fields[i], 1, i);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            this.Controls.Add(table);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // Going through the setter selects the blank status item unless the new object already
            // carries a status.
            this.SearchFilterOptions = new SearchFilterOptions { WorkflowName = workflowName, WorkflowRule = workflowRule };
        }

        public SearchFilterOptions SearchFilterOptions
        {
            get
            {
                // The as-cast unboxes a selected enum value and yields null for the blank string
                // or for no selection, so the status round-trips through the nullable.
                return new SearchFilterOptions
                {
                    WorkflowName = Empty(this.uxWorkflow.Text),
                    WorkflowRule = Empty(this.uxRule.Text),
                    WorkflowUser = Empty(this.uxUser.Text),
                    ArchivalStatus = this.uxStatus.SelectedItem as SearchFilterOptions.ArchiveStatus?,
                };
            }
            set
            {
                this.uxWorkflow.Text = value.WorkflowName;
                this.uxRule.Text = value.WorkflowRule;
                this.uxUser.Text = value.WorkflowUser;
                // A null status selects the blank item, which the ComboBox finds in Items by
                // equality with string.Empty.
                this.uxStatus.SelectedItem = value.ArchivalStatus.HasValue ? (object)value.ArchivalStatus.Value : string.Empty;
            }
        }

        private static string Empty(string text)
        {
            // Text is kept as typed, not trimmed: "  " gives null, while " A " stays " A ".
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }
    }
}
