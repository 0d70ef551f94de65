/*
 * Edits a step's name as a pair whose first value says whether the activity's own name is used and
 * whose second holds a custom, token-capable name. The two radio buttons pick the mode, and every
 * mode switch or custom-text edit calls Save, which writes the pair back as Value. OnLoadValue
 * sets the controls from Value, and UpdateEnabledState keeps the text box's enabled state tied to
 * the custom-name choice and the read-only flag.
 */
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>
    /// Edit control for entering in name for an entity step
    /// </summary>
    public partial class EntityStepNameEditControl : Obnevio.Workflow.UI.ActivityEditPanelControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public EntityStepNameEditControl()
        {
            InitializeComponent();

            // init for input events
            this.uxCustomStepName.ValueChanged += new EventHandler<ChangedEventArgs<string>>(this.CustomStepName_ValueChanged);
        }

        /// <summary>
        /// Edit the property and give focus to the edit control
        /// </summary>
        public override void EditProperty()
        {
            // Focus goes to the radio button in activity-name mode, because UpdateEnabledState
            // enables the text box only while the custom-name button is checked.
            if (uxUseActivityName.Checked)
            {
                this.uxUseActivityName.Focus();
            }
            else
            {
                uxCustomStepName.SelectAll();
                uxCustomStepName.TextBox.Focus();
            }
        }

        /// <summary>
        /// Updates the display to match the datamodel
        /// </summary>
        public override void EditValue()
        {
            base.EditValue();
        }

        /// <summary>
        /// Saves the data to the datamodel
        /// </summary>
        protected override void OnSaveValue()
        {
            // The custom text is stored whatever mode is chosen, so it survives a switch to the
            // activity name and back.
            Value = new Pair<bool,string>(uxUseActivityName.Checked,uxCustomStepName.Value);
        }

        /// <summary>
        /// Updates the control from the given value
        /// </summary>
        protected override void OnLoadValue()
        {
            // Any value that is not such a pair, including null, takes the default path below.
            if (this.Value is Pair<bool, string>)
            {
                Pair<bool, string> info = (Pair<bool, string>)this.Value;
                this.uxUseActivityName.Checked = info.First;
                this.uxUseCustomName.Checked = !info.First;
                this.uxCustomStepName.Value = info.Second;
            }
            else
            {
                // initialize to default value
                this.uxUseActivityName.Checked = true;
                this.uxUseCustomName.Checked = false;
                this.uxCustomStepName.Value = string.Empty;
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            UpdateEnabledState();
        }

        protected override void UpdateControlTokens()
        {
            base.UpdateControlTokens();

            this.uxCustomStepName.ClearProxyTokens();
            this.uxCustomStepName.SetProxyTokens(ContextActivity);
            this.uxCustomStepName.TextBox.ReparseTokens();
        }

        private void UpdateEnabledState()
        {
            this.uxUseActivityName.Enabled = !ReadOnly;
            this.uxUseCustomName.Enabled = !ReadOnly;
            // Enablement follows only the radio choice, and read-only mode reaches the text box
            // through its own ReadOnly property.
            this.uxCustomStepName.Enabled = uxUseCustomName.Checked;
            this.uxCustomStepName.ReadOnly = ReadOnly;
        }

        private void CustomStepName_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            this.Save();
        }

        /// <summary>
        /// Moving the selection raises CheckedChanged on both buttons, once on the button losing
        /// the check and once on the button gaining it; testing Checked makes each switch save just
        /// once.
        /// </summary>
        private void uxUseActivityName_CheckedChanged(object sender, EventArgs e)
        {
            if (uxUseActivityName.Checked)
            {
                this.Save();
                this.UpdateEnabledState();
            }
                
        }

        private void uxUseCustomName_CheckedChanged(object sender, EventArgs e)
        {
            if (uxUseCustomName.Checked)
            {
                this.Save();
                this.UpdateEnabledState();
            }
        }
    }
}
