/*
 * Edits an AdvancedScriptingOptions value by mapping its nullable ReportScriptErrorsAsWarnings
 * flag onto three radio buttons: true selects the warning button, false the error button, and no
 * value the server-default button. Each check change saves at once and then refreshes which
 * controls are enabled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Runtime.Scripting;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Scripting.UI
{
    public partial class AdvancedScriptingOptionsEditControl : ActivityEditPanelControl
    {
        #region Constructors

        public AdvancedScriptingOptionsEditControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        protected override void OnLoadValue()
        {
            base.OnLoadValue();
            // The cast expects Value to hold an AdvancedScriptingOptions.
            AdvancedScriptingOptions options = (AdvancedScriptingOptions)this.Value;
            if (options.ReportScriptErrorsAsWarnings.HasValue)
            {
                if (options.ReportScriptErrorsAsWarnings.Value) { uxAsWarning.Checked = true; }
                else { uxAsError.Checked = true; }
            }
            else
            {
                uxServerDefault.Checked = true;
            }
            // Refresh after loading so the retry box follows the loaded choice.
            UpdateEnabledStatus();
        }

        protected override void OnSaveValue()
        {
            base.OnSaveValue();
            AdvancedScriptingOptions newValue = new AdvancedScriptingOptions();
            // The first checked button decides the flag; if none is checked, the new object keeps
            // the value its constructor gives.
            if (uxAsError.Checked) { newValue.ReportScriptErrorsAsWarnings = false; }
            else if (uxAsWarning.Checked) { newValue.ReportScriptErrorsAsWarnings = true; }
            else if (uxServerDefault.Checked) { newValue.ReportScriptErrorsAsWarnings = null; }
            // Value is only reassigned when the new options differ, so re-saving an unchanged
            // choice leaves Value alone.
            if (((AdvancedScriptingOptions)this.Value).Equals(newValue) == false) { this.Value = newValue; }
        }

        #endregion

        #region Event Handling

        private void HandleCheckChanged(object sender, EventArgs e)
        {
            // The save comes first, and the retry box is then re-evaluated because its enabled
            // state depends on the warning button.
            this.Save();
            UpdateEnabledStatus();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            UpdateEnabledStatus();
        }

        private void UpdateEnabledStatus()
        {
            uxAsError.Enabled = !ReadOnly;
            uxAsWarning.Enabled = !ReadOnly;
            uxServerDefault.Enabled = !ReadOnly;
            // The retry option can only be changed while errors are reported as warnings and the
            // control is writable.
            uxRetryable.Enabled = !ReadOnly && uxAsWarning.Checked;
        }

        #endregion
    }
}
