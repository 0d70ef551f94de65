/*
 * Shows a published workflow's termination mail settings and performance tracking flag as check
 * boxes and a text box, filled from the two option objects it is given. Nothing is written while
 * the dialog is open. Only the OK button's click handler copies the controls back into those same
 * objects and asks each one to update. Cancel, Escape or closing the window leaves both objects as
 * they were loaded.
 */
using System.Drawing;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.UI.Svr
{
    /// <summary>
    /// The options the workflow server keeps for a published workflow's terminated instances (mail
    /// on termination, the addresses mailed, diagnostics in the mail) and its performance tracking;
    /// OK writes the changes to the server.
    /// </summary>
    public class ConfigureTerminatedWorkflowOptionsDialog : AbstractDialogForm
    {
        /// <summary>
        /// Held by reference and changed in place by Apply, so after OK the caller reads the edited
        /// values from its own objects.
        /// </summary>
        private readonly TerminationOptions termination;
        private readonly PerformanceOptions performance;
        private readonly CheckBox uxSendEmail = new CheckBox { Text = "Send email when an instance terminates", AutoSize = true };
        private readonly TextBox uxEmails = new TextBox { Width = 330 };
        private readonly CheckBox uxDiagnostics = new CheckBox { Text = "Show diagnostics in the email", AutoSize = true };
        private readonly CheckBox uxPerformance = new CheckBox { Text = "Track performance", AutoSize = true };

        public ConfigureTerminatedWorkflowOptionsDialog(TerminationOptions termination, PerformanceOptions performance)
        {
            this.termination = termination;
            this.performance = performance;
            this.ClientSize = new Size(360, 190);
            FlowLayoutPanel fields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
            fields.Controls.AddRange(new Control[] { this.uxSendEmail, new Label { Text = "Email addresses", AutoSize = true }, this.uxEmails, this.uxDiagnostics, this.uxPerformance });
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // Apply runs from the Click event before the OK button's DialogResult closes the
            // dialog; pressing Enter reaches it too through AcceptButton.
            ok.Click += (sender, e) => this.Apply();
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The Fill panel is added before the Bottom panel because WinForms docks the
            // last-added control first; in the other order the fields would cover the button bar.
            this.Controls.Add(fields);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // The controls are loaded after the layout, so each starts from the current option
            // value, which is what Apply compares against.
            this.uxSendEmail.Checked = termination.SendEmailOnTermination;
            this.uxEmails.Text = termination.ProcessEmails;
            this.uxDiagnostics.Checked = termination.ShowDiagnostics;
            this.uxPerformance.Checked = performance.PerformanceTracking;
        }

        private void Apply()
        {
            // Each property is assigned only when its control differs from the loaded value.
            if (this.termination.SendEmailOnTermination != this.uxSendEmail.Checked)
                this.termination.SendEmailOnTermination = this.uxSendEmail.Checked;
            if (this.termination.ProcessEmails != this.uxEmails.Text)
                this.termination.ProcessEmails = this.uxEmails.Text;
            if (this.termination.ShowDiagnostics != this.uxDiagnostics.Checked)
                this.termination.ShowDiagnostics = this.uxDiagnostics.Checked;
            // termination.Update runs on every OK, even with no change, while performance.Update
            // runs only when its box was toggled; for example, editing just the address list
            // updates termination alone.
            this.termination.Update();
            if (this.performance.PerformanceTracking != this.uxPerformance.Checked)
            {
                this.performance.PerformanceTracking = this.uxPerformance.Checked;
                this.performance.Update();
            }
        }
    }
}
