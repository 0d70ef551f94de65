/*
 * Hosts an EditEventDatesControl above OK and Cancel buttons. Activity and EventDates pass
 * straight through to that control: callers set them before showing the dialog and read EventDates
 * after OK. Anchoring lets the editor stretch when the dialog is resized while the buttons stay at
 * the bottom right.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    /// <summary>
    /// The event dates of a records-management step in a dialog of their own (<see cref="EditEventDatesControl"/>),
    /// confirmed with OK.
    /// </summary>
    public class EditEventDatesDialog : AbstractDialogForm
    {
        private readonly EditEventDatesControl uxEventDates = new EditEventDatesControl();
        private readonly Button uxOK = new Button();
        private readonly Button uxCancel = new Button();

        public EditEventDatesDialog()
        {
            this.Text = "Event Dates";
            this.ClientSize = new System.Drawing.Size(460, 320);
            this.uxOK.Text = "OK";
            this.uxOK.DialogResult = DialogResult.OK;
            this.uxOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // In the 460 by 320 client area, OK sits at x 292 and Cancel at x 376, both at y 288.
            this.uxOK.Location = new System.Drawing.Point(292, 288);
            this.uxCancel.Text = "Cancel";
            this.uxCancel.DialogResult = DialogResult.Cancel;
            this.uxCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.uxCancel.Location = new System.Drawing.Point(376, 288);
            this.uxEventDates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The editor spans from (8, 8) to y 280, just above the buttons at y 288.
            this.uxEventDates.SetBounds(8, 8, 444, 272);
            this.Controls.Add(this.uxEventDates);
            this.Controls.Add(this.uxOK);
            this.Controls.Add(this.uxCancel);
            this.AcceptButton = this.uxOK;
            this.CancelButton = this.uxCancel;
        }

        /// <summary>The records-management step whose event dates are edited.</summary>
        public IActivityProxyEx Activity
        {
            get { return this.uxEventDates.Activity; }
            set { this.uxEventDates.Activity = value; }
        }

        public List<RecordsManagementEventDate> EventDates
        {
            // Reads and writes the control's EventDateValues directly; the dialog keeps no list of
            // its own.
            get { return this.uxEventDates.EventDateValues; }
            set { this.uxEventDates.EventDateValues = value; }
        }

        protected override void OnReadOnlyChanged()
        {
            // A read-only dialog keeps the editor read-only and disables OK, so only Cancel can
            // close it.
            this.uxEventDates.ReadOnly = this.ReadOnly;
            this.uxOK.Enabled = !this.ReadOnly;
        }
    }
}
