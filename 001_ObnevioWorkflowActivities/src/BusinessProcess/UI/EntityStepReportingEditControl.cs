/*
 * Edits an EntityStepReportingOptions value through two radio pairs and two token text boxes: one
 * pair picks the activity name or a custom step name, the other picks regenerating the reporting
 * ID on publish or keeping a given ID. OnLoadValue copies the options into the controls, and each
 * newly checked radio, text value change or generated GUID calls Save. OnSaveValue builds fresh
 * options from the controls and assigns Value only when they differ from the current ones.
 * UpdateEnabledState keeps each text box and the generate link enabled only for its selected
 * choice, and runs after loading, after a read-only change and after each radio switch.
 */
using Obnevio.Workflow.UI;
using System;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Resources;
using System.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    public partial class EntityStepReportingEditControl : ActivityEditPanelControl
    {
        public EntityStepReportingEditControl()
        {
            InitializeComponent();

            // Caps reporting IDs at 64 characters; nothing in this class ever raises the cap.
            uxCustomReportingId.TextBox.MaxLength = 64;

            // Both text boxes save on every value change, so edits reach Value without a separate
            // commit step.
            uxCustomReportingId.ValueChanged += HandleValueChanged;
            uxCustomStepName.ValueChanged += HandleValueChanged;
        }

        protected EntityStepReportingOptions Options
        {
            get
            {
                // A non-null Value of any other type makes this cast throw.
                return (EntityStepReportingOptions)Value;
            }
        }

        /// <summary>
        /// Focuses the step-name choice: the radio when the activity name is used, otherwise the
        /// custom name box with its text selected so typing replaces it.
        /// </summary>
        public override void EditProperty()
        {
            if (uxUseActivityName.Checked)
            {
                uxUseActivityName.Focus();
            }
            else
            {
                uxCustomStepName.SelectAll();
                uxCustomStepName.Focus();
            }
        }

        /// <summary>
        /// Moves focus forward like a tab sequence: the name radios lead to the custom name box if
        /// chosen, else to the ID radios; the name box leads to the ID radios; the ID radios lead
        /// to the custom ID box if chosen; anything else falls back to the base behaviour.
        /// </summary>
        public override void EditValue()
        {
            if (uxUseActivityName.ContainsFocus || uxUseCustomName.ContainsFocus)
            {
                if (uxUseCustomName.Checked)
                {
                    uxCustomStepName.SelectAll();
                    uxCustomStepName.Focus();
                }
                else
                {
                    uxGenerateNew.Focus();
                }
            }
            else if (uxCustomStepName.ContainsFocus)
            {
                uxGenerateNew.Focus();
            }
            else if (uxGenerateNew.ContainsFocus || uxUseThisReportingId.ContainsFocus)
            {
                if (uxUseThisReportingId.Checked)
                {
                    uxCustomReportingId.SelectAll();
                    uxCustomReportingId.Focus();
                }
                else
                {
                    base.EditValue();
                }
            }
            else
            {
                base.EditValue();
            }
        }

        protected override void OnLoadValue()
        {
            EntityStepReportingOptions options = Options;

            uxCustomReportingId.Value = options.ReportingId;
            uxCustomStepName.Value = options.StepName;
            uxUseActivityName.Checked = options.UseActivityNameAsStepName;
            // The second radio of each pair is derived from the first so exactly one of them ends
            // up checked whatever the stored values are.
            uxUseCustomName.Checked = !uxUseActivityName.Checked;

            uxGenerateNew.Checked = options.RegenerateReportingIdWhenPublished;
            uxUseThisReportingId.Checked = !uxGenerateNew.Checked;

            // Brings the enabled state of the text boxes and link in line with the radios just
            // loaded.
            UpdateEnabledState();
        }

        protected override void OnSaveValue()
        {
            EntityStepReportingOptions currentValue = Options;

            // A new object is built instead of changing the current one, so the comparison below
            // can see a difference; GatherMetrics is always written as true.
            EntityStepReportingOptions newValue = new EntityStepReportingOptions();
            newValue.GatherMetrics = true;
            newValue.UseActivityNameAsStepName = uxUseActivityName.Checked;
            newValue.StepName = uxCustomStepName.Value;
            newValue.RegenerateReportingIdWhenPublished = uxGenerateNew.Checked;
            newValue.ReportingId = uxCustomReportingId.Value;

            // Saves that change nothing, judged by Equals, leave Value untouched.
            if (!newValue.Equals(currentValue))
            {
                Value = newValue;
            }
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();

            // Read-only disables the radios but makes the text boxes read-only rather than
            // disabled, because their Enabled state is driven by the radios in UpdateEnabledState.
            uxUseActivityName.Enabled = !ReadOnly;
            uxUseCustomName.Enabled = !ReadOnly;
            uxGenerateNew.Enabled = !ReadOnly;
            uxUseThisReportingId.Enabled = !ReadOnly;
            uxCustomReportingId.ReadOnly = ReadOnly;
            uxCustomStepName.ReadOnly = ReadOnly;

            UpdateEnabledState();
        }

        protected override void UpdateControlTokens()
        {
            base.UpdateControlTokens();

            // Proxy tokens are cleared before being set from ContextActivity so tokens of an
            // earlier context do not linger, then the existing text is reparsed against the new
            // set.
            uxCustomReportingId.ClearProxyTokens();
            uxCustomStepName.ClearProxyTokens();

            uxCustomReportingId.SetProxyTokens(ContextActivity);
            uxCustomStepName.SetProxyTokens(ContextActivity);

            uxCustomReportingId.TextBox.ReparseTokens();
            uxCustomStepName.TextBox.ReparseTokens();
        }

        private void HandleValueChanged(object sender, ChangedEventArgs<string> e)
        {
            Save();
        }

        private void HandleGenerateUniqueIdClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A default-format GUID string is 36 characters, well within the 64-character cap.
            uxCustomReportingId.Value = Guid.NewGuid().ToString();
            Save();
        }

        private void UpdateEnabledState()
        {
            // The link needs both the keep-ID choice and an editable panel; the text boxes follow
            // only their radio, since read-only is applied to them separately.
            uxGenerateUniqueId.Enabled = uxUseThisReportingId.Checked && !ReadOnly;
            uxCustomStepName.Enabled = uxUseCustomName.Checked;
            uxCustomReportingId.Enabled = uxUseThisReportingId.Checked;
        }

        /// <summary>
        /// Each radio handler acts only when its radio becomes checked; the partner being unchecked
        /// also raises CheckedChanged, and ignoring it gives one Save per switch.
        /// </summary>
        private void uxUseActivityName_CheckedChanged(object sender, EventArgs e)
        {
            if (uxUseActivityName.Checked)
            {
                Save();
                UpdateEnabledState();
            }
        }

        private void uxUseCustomName_CheckedChanged(object sender, EventArgs e)
        {
            if (uxUseCustomName.Checked)
            {
                Save();
                UpdateEnabledState();
            }
        }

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

        public override void RefreshValue()
        {
            // Reloads the controls from Value before the base refresh runs.
            Load();
            base.RefreshValue();
        }

        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            RefreshContext();
        }
    }
}
