/*
 * Ends each listed workflow instance on the server by sending it one ExecuteWorkflow command,
 * marked as an abnormal end (terminate) or a normal one, together with a reason the user types.
 * The caller fills the list with SetWorkflows and picks the mode with TerminateWorkflows, both
 * before the dialog is shown. OK runs PerformAction, which sends the commands in list order and
 * closes the dialog only when every one of them succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Ends workflow instances on the workflow server, with a reason the instances' tracking
    /// keeps: terminated (TerminateWorkflows), or completed as if they had run to their end. OK
    /// asks the server (ExecuteWorkflow) for each listed instance; the first failure is shown and
    /// keeps the dialog open.
    /// </summary>
    public class PerformWorkflowInstanceActionDialog : AbstractDialogForm
    {
        private readonly WorkflowConnection connection;
        private readonly ListBox uxInstances = new ListBox { Dock = DockStyle.Fill };
        private readonly TextBox uxReason = new TextBox { Dock = DockStyle.Bottom };
        private readonly Label uxAction = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
        private readonly List<WorkflowInstance> instances = new List<WorkflowInstance>();
        private bool terminate;

        public PerformWorkflowInstanceActionDialog(WorkflowConnection connection)
        {
            this.connection = connection;
            this.ClientSize = new Size(400, 260);
            // WinForms docks controls in reverse order of addition, so the buttons (added last)
            // take the very bottom, the "Reason" label and the reason box stack above them, the
            // action label takes the top, and the list (added first) fills what is left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own, so pressing it never closes the dialog by itself;
            // only PerformAction's success sets the result.
            Button ok = new Button { Text = "OK" };
            ok.Click += (sender, e) => this.PerformAction();
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            this.Controls.Add(this.uxInstances);
            this.Controls.Add(this.uxAction);
            this.Controls.Add(this.uxReason);
            this.Controls.Add(new Label { Dock = DockStyle.Bottom, Text = "Reason", Height = 18 });
            this.Controls.Add(buttons);
            // Enter takes the same path as clicking OK, and Escape the same as Cancel.
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // Going through the setter fills the title and the action label; without this call
            // both would stay empty until a caller set the mode.
            this.TerminateWorkflows = false;
        }

        /// <summary>Whether the instances are terminated (else completed).</summary>
        public bool TerminateWorkflows
        {
            get { return this.terminate; }
            set
            {
                this.terminate = value;
                this.Text = this.uxAction.Text = value ? "Terminate workflow instances" : "Complete workflow instances";
            }
        }

        public void SetWorkflows(IEnumerable<WorkflowInstance> workflows)
        {
            // Replaces any earlier list, and the given sequence is enumerated only once here, into
            // the private copy that PerformAction later walks.
            this.instances.Clear();
            this.instances.AddRange(workflows);
            this.uxInstances.Items.Clear();
            foreach (WorkflowInstance instance in this.instances)
                this.uxInstances.Items.Add(string.Format("{0} ({1})", instance.WorkflowName, instance.InstanceId));
        }

        private void PerformAction()
        {
            try
            {
                foreach (WorkflowInstance instance in this.instances)
                {
                    var command = new OperationCommand(KnownOperation.ExecuteWorkflow);
                    command.SetParameter(ParameterSet.IdParameter, instance.InstanceId);
                    command.SetParameter("WorkflowId", instance.WorkflowId);
                    // The mode chosen by TerminateWorkflows maps to EndAbnormally when terminating
                    // and to EndNormally when completing.
                    command.SetParameter("Action", this.terminate ? WorkflowInstanceControlAction.EndAbnormally : WorkflowInstanceControlAction.EndNormally);
                    command.SetParameter("Value", this.uxReason.Text);
                    this.connection.ExecuteCommand(command);
                }
                // Setting DialogResult closes the modal dialog with OK.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // DialogResult stays unset, so the dialog stays open; commands sent for the
                // instances before the failing one are not undone, and pressing OK again sends the
                // whole list again.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }
    }
}
