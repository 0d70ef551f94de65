/*
 * Lets the user choose between removing all holds and removing holds by reason, with the reason
 * picker enabled only in by-reason mode. Any change to either radio button or to the picker asks
 * the parent edit control to save.
 */
using System;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.RecordsManagement.UI
{
    public partial class RemoveHoldEditControl : Obnevio.UI.RtlUserControl
    {
        public RemoveHoldEditControl()
        {
            InitializeComponent();
        }

        public RadioButton RemoveAllButton
        {
            get { return this.uxRemoveAllHoldsButton; }
        }

        public RadioButton RemoveByReasonButton
        {
            get { return this.uxRemoveByReasonButton; }
        }

        public HoldReasonPicker RemoveHoldReasonPicker
        {
            get { return this.uxTokenRemoveHoldByReason; }
        }
        /// <summary>
        /// The control must sit directly inside a RecordsManagementEditControl, or this cast fails
        /// when a handler runs.
        /// </summary>
        private RecordsManagementEditControl Host
        {
            get { return (RecordsManagementEditControl)this.Parent; }
        }

        private void OnRemoveAllHoldsChecked(object sender, EventArgs e)
        {
            // CheckedChanged fires on both buttons when the choice switches, so only the newly
            // checked one saves.
            if (uxRemoveAllHoldsButton.Checked)
            {
                this.uxTokenRemoveHoldByReason.Enabled = false;
                Host.Save();

            }
        }

        private void OnRemoveHoldByReasonChecked(object sender, EventArgs e)
        {
            if (uxRemoveByReasonButton.Checked)
            {
                this.uxTokenRemoveHoldByReason.Enabled = true;
                Host.Save();
            }
        }

        private void RemoveHoldByReason_ValueChanged(object sender, EventArgs e)
        {
            Host.Save();
        }
    }
}
