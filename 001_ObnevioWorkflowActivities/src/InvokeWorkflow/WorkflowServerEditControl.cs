/*
 * Edits InvokeServerOptions in the activity panel. One radio button selects the current server and
 * one a named server, with a text box for the name. A warning shows when a named server is chosen
 * but the name is empty. Changes are saved when a radio button becomes checked and when the text
 * box loses focus, not on each keystroke.
 */
using System;
using System.Windows.Forms;

using Obnevio.Workflow.UI;
using Obnevio.UI;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    public partial class WorkflowServerEditControl : ActivityEditPanelControl
    {
        #region Constructor

        public WorkflowServerEditControl()
        {
            InitializeComponent();

            // The warning states that the local server is used when none is specified.
            uxWarning.IsWarning = true;
            uxWarning.ErrorMessage = ActivityWarnings.LocalServerWillBeUsedIfServerNotSpecified;
        }

        #endregion

        #region Control value changes

        protected override void OnLoadValue()
        {
            base.OnLoadValue();

            InvokeServerOptions v = (InvokeServerOptions)this.Value;

            uxUseCurrent.Checked = v.UseCurrentServer;
            // The radio buttons are set explicitly as opposites, both from UseCurrentServer.
            uxUseSpecified.Checked = !uxUseCurrent.Checked;
            uxServerName.Text = v.SpecificServerName;

            // Runs after the text is set because the warning depends on both the text and the
            // selection.
            UpdateValidationButton();
        }

        protected override void OnSaveValue()
        {
            InvokeServerOptions newValue = new InvokeServerOptions(
                uxUseCurrent.Checked, 
                uxServerName.Text);

            InvokeServerOptions currentValue = (InvokeServerOptions)this.Value;

            // Value is assigned only when the edited options differ from the current ones.
            if (!newValue.Equals(currentValue))
            {
                this.Value = newValue;
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            uxUseCurrent.Enabled = !ReadOnly;
            uxUseSpecified.Enabled = !ReadOnly;
            uxServerName.ReadOnly = ReadOnly;
        }

        #endregion

        #region Event handlers

        private void HandleServerNameTextLostFocus(object sender, EventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// Checking one radio button unchecks the other, so both handlers fire; only the newly
        /// checked one saves, which gives one save per switch.
        /// </summary>
        private void uxUseSpecified_CheckedChanged(object sender, EventArgs e)
        {
            uxServerName.Enabled = uxUseSpecified.Checked;
            if (uxUseSpecified.Checked)
            {
                this.Save();
            }

            UpdateValidationButton();
        }

        private void UpdateValidationButton()
        {
            uxWarning.Visible = string.IsNullOrEmpty(uxServerName.Text) && uxUseSpecified.Checked;
        }

        private void uxUseCurrent_CheckedChanged(object sender, EventArgs e)
        {
            if (uxUseCurrent.Checked)
            {
                this.Save();
            }
        }

        private void uxServerName_TextChanged(object sender, EventArgs e)
        {
            UpdateValidationButton();
        }

        #endregion
    }
}
