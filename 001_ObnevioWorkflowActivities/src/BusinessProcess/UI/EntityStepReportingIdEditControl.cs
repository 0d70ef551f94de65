/*
 * Edits a Pair<bool, string> whose First says whether to generate a new reporting ID and whose
 * Second holds a custom ID, using two radios, a token text box and a generate link. OnLoadValue
 * copies a pair into the controls, or falls back to generate-new with an empty ID when Value is
 * not such a pair. Radio switches, ID value changes and the link all call Save, and OnSaveValue
 * replaces Value with a new pair each time. The text box's length cap widens while its text
 * contains a token opener.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Workflow.UI;
using System.Resources;
using Obnevio.Collections;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    public partial class EntityStepReportingIdEditControl : ActivityEditPanelControl
    {
        public EntityStepReportingIdEditControl()
        {
            InitializeComponent();

            // Starting cap; CustomReportingId_TextChanged raises it to 1000 while the text
            // contains "%(" and drops it back to 64 otherwise.
            uxCustomReportingId.TextBox.MaxLength = 64;

            uxCustomReportingId.ValueChanged += CustomReportingId_ValueChanged;
            // Hooked on the inner TextBox so the cap is adjusted on each text change.
            uxCustomReportingId.TextBox.TextChanged += CustomReportingId_TextChanged;
        }

        public override void EditProperty()
        {
            if (uxGenerateNew.Checked)
            {
                uxGenerateNew.Focus();
            }
            else
            {
                uxCustomReportingId.SelectAll();
                uxCustomReportingId.TextBox.Focus();
            }
        }

        public override void EditValue()
        {
            base.EditValue();
        }

        protected override void OnSaveValue()
        {
            // No equality check here: each save assigns a new pair even when nothing changed.
            Value = new Pair<bool, string>(uxGenerateNew.Checked, uxCustomReportingId.Value);
        }

        protected override void OnLoadValue()
        {
            // Any other Value, null included, falls through to the defaults below.
            if (Value is Pair<bool, string>)
            {
                Pair<bool, string> replaceExistingOption = (Pair<bool, string>)Value;
                uxGenerateNew.Checked = replaceExistingOption.First;
                uxUseThisReportingId.Checked = !replaceExistingOption.First;
                uxCustomReportingId.Value = replaceExistingOption.Second;
            }
            else
            {
                uxGenerateNew.Checked = true;
                uxUseThisReportingId.Checked = false;
                uxCustomReportingId.Value = string.Empty;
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

            uxCustomReportingId.ClearProxyTokens();
            uxCustomReportingId.SetProxyTokens(ContextActivity);
            uxCustomReportingId.TextBox.ReparseTokens();
        }

        private void UpdateEnabledState()
        {
            // ReadOnly and the radio state are applied together here; the ID box stays enabled
            // only for the keep-ID choice, and the link also needs an editable panel.
            uxGenerateNew.Enabled = !ReadOnly;
            uxUseThisReportingId.Enabled = !ReadOnly;
            uxGenerateUniqueId.Enabled = uxUseThisReportingId.Checked && !ReadOnly;
            uxCustomReportingId.Enabled = uxUseThisReportingId.Checked;
            uxCustomReportingId.ReadOnly = ReadOnly;
        }

        private void CustomReportingId_ValueChanged(object sender, ChangedEventArgs<string> e)
        {
            Save();
        }

        private void CustomReportingId_TextChanged(object sender, EventArgs e)
        {
            // For example, text "Step-%(X)" gets a 1000-character cap and text "Step-1" gets 64.
            uxCustomReportingId.TextBox.MaxLength = uxCustomReportingId.TextBox.Text.Contains("%(") ? 1000 : 64;
        }

        private void HandleGenerateUniqueIdClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The 36-character GUID string fits under the 64-character cap.
            uxCustomReportingId.Value = Guid.NewGuid().ToString();
            Save();
        }

        /// <summary>
        /// Only the radio that becomes checked saves, so a switch between the two radios saves
        /// once.
        /// </summary>
        private void uxGenerateNew_CheckedChanged(object sender, EventArgs e)
        {
            if (uxGenerateNew.Checked)
            {
                Save();
                UpdateEnabledState();
            }
        }

        private void uxUseThisReportingId_CheckedChanged(object sender, EventArgs e)
        {
            if (uxUseThisReportingId.Checked)
            {
                Save();
                UpdateEnabledState();
            }
        }
    }
}
