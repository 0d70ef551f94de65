/*
 * A dialog whose top label shows the object being checked and whose list shows the
 * MetadataValidationError messages reported, one row per message with the activity's display name
 * and the message text. AddError keeps the internal list and the list view in the same order:
 * errors marked IsFirst go after earlier first errors, and all others go at the end.
 * ValidationFormOptions carries the caller's settings; the form itself reads only
 * CancelButtonText, adding a Cancel button when it is set. The constructor that takes a workflow
 * control makes a double-click on a row select that error's activity.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow
{
    /// <summary>Why the validation form is shown.</summary>
    public enum ValidationFormType
    {
        NoPublish,
        Publish,
        ValidationOnRun,
        Warning,
    }

    public class ValidationFormOptions
    {
        public ValidationFormOptions(bool validateMetadata, ValidationFormType formType)
        {
            this.ValidateMetadata = validateMetadata;
            this.FormType = formType;
        }

        /// <summary>Whether the activities are checked against the repository and the server, not only their design.</summary>
        public bool ValidateMetadata { get; set; }

        public ValidationFormType FormType { get; set; }

        public bool SkipValidation { get; set; }

        public bool PreviouslyUnpublished { get; set; }

        /// <summary>The text of a Cancel button beside OK (the form answers Cancel); none when not set.</summary>
        public string CancelButtonText { get; set; }
    }

    /// <summary>Shows what the validators are checking and lists the messages they report.</summary>
    public class ValidationForm : Obnevio.UI.AbstractDialogForm
    {
        private readonly Label actionLabel = new Label();
        private readonly ListView errorList = new ListView();
        /// <summary>
        /// Mirrors errorList.Items index for index, so a row's position and its error's position
        /// always agree.
        /// </summary>
        private readonly List<MetadataValidationError> errors = new List<MetadataValidationError>();
        /// <summary>
        /// The number of IsFirst errors added so far, which is also the index where the next first
        /// error goes.
        /// </summary>
        private int firstCount;

        public ValidationForm(ValidationFormOptions options)
        {
            this.Options = options;
            this.actionLabel.Dock = DockStyle.Top;
            this.actionLabel.AutoEllipsis = true;
            this.errorList.Dock = DockStyle.Fill;
            this.errorList.View = View.Details;
            this.errorList.FullRowSelect = true;
            this.errorList.Columns.Add(CommonWorkflowStrings.Activity, 150);
            this.errorList.Columns.Add(CommonWorkflowStrings.Description, 400);
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            // The panel flows right to left, so the first button added sits at the right; with a
            // Cancel button, Cancel is rightmost and OK is to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // The Fill-docked list is added first, so the label docks at the top and the buttons
            // at the bottom before the list takes the rest.
            this.Controls.Add(this.errorList);
            this.Controls.Add(this.actionLabel);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            // Without CancelButtonText, no cancel button is set, and OK is the only button.
            if (options.CancelButtonText != null)
            {
                Button cancel = new Button { Text = options.CancelButtonText, DialogResult = DialogResult.Cancel };
                buttons.Controls.Add(cancel);
                this.CancelButton = cancel;
            }
            buttons.Controls.Add(ok);
            this.ClientSize = new Size(560, 320);
        }

        /// <summary>The form of the workflow the control shows: double-clicking a message selects its activity there.</summary>
        public ValidationForm(Obnevio.Workflow.UI.IWorkflowUIControl control, ValidationFormOptions options)
            : this(options)
        {
            this.errorList.DoubleClick += (s, e) =>
            {
                // A row's Tag holds the error that AddError put there.
                MetadataValidationError error = this.errorList.SelectedItems.Count == 0 ? null : this.errorList.SelectedItems[0].Tag as MetadataValidationError;
                // Rows without a proxy, which show an empty activity name, are ignored, as are
                // double-clicks when the control has no WorkflowUI.
                if (error != null && error.Proxy != null && control.WorkflowUI != null)
                    control.WorkflowUI.SelectionManager.SelectActivity(error.Proxy, true);
            };
        }

        public ValidationFormOptions Options { get; private set; }

        /// <summary>The messages reported, those marked first ahead of the others.</summary>
        public IList<MetadataValidationError> Errors
        {
            // A read-only wrapper, so messages can only be added through AddError, which also
            // keeps the list view in step.
            get { return this.errors.AsReadOnly(); }
        }

        /// <summary>Shows the object being checked now.</summary>
        public void SetAction(MetadataType type, string name)
        {
            // The type is written through its ToString, for example "Template: Invoice".
            this.actionLabel.Text = string.Format("{0}: {1}", type, name);
        }

        public void AddError(MetadataValidationError error)
        {
            // Post-increment gives a first error the old count. Adding A (first), B, C (first) and
            // D gives the order A, C, B, D: A goes to 0, B to 1, C to 1 (pushing B down), and D to
            // the end.
            int index = error.IsFirst ? this.firstCount++ : this.errors.Count;
            this.errors.Insert(index, error);
            // With no proxy, the activity column is left empty.
            ListViewItem item = new ListViewItem(error.Proxy == null ? string.Empty : error.Proxy.DisplayName);
            item.SubItems.Add(error.Message);
            item.Tag = error;
            this.errorList.Items.Insert(index, item);
        }

        public bool HasWarnings()
        {
            // True as soon as any message has been added, whatever its kind.
            return this.errors.Count > 0;
        }
    }
}
