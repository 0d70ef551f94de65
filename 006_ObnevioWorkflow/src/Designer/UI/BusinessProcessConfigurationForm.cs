using System;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection.Lfso;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI.Conditions;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// This dialog appears when a user wants to configure the filters and security of a Business Process,
    /// using a tree control to indicate the prerequisite conditions that must evaluate to true.
    /// </summary>
    public partial class BusinessProcessConfigurationForm : AbstractDialogForm
    {
        #region fields

        LFBusinessProcess process;
        /// <summary>
        /// Limit applied to both the filter and the metadata editors. The designer sets
        /// MaxConditions to int.MaxValue, so these values only hold because the constructor runs
        /// after InitializeComponent.
        /// </summary>
        const int MaxNumberOfConditionsForBP = 32;

        #endregion

        #region constructors

        /// <summary>
        /// Instantiate a new instance of the BPConfigurationForm with the given process.
        /// </summary>
        /// <param name="process">The process whose filters, security, and instructions will be modified.</param>
        public BusinessProcessConfigurationForm(LFBusinessProcess process)
        {
            InitializeComponent();

            this.process = process;

            // Both editors share one validation handler, so OK tracks whichever editor changed
            // last.
            ConditionEditor.ConditionValidationChanged += HandleConditionEditorConditionChanged;
            ConditionEditor.MaxConditions = MaxNumberOfConditionsForBP;
            ConditionEditor.CopyContext = CommonWorkflowStrings.CategoryBusinessProcess;

            MetadataEditor.ConditionValidationChanged += HandleConditionEditorConditionChanged;
            MetadataEditor.MaxConditions = MaxNumberOfConditionsForBP;
            MetadataEditor.CopyContext = CommonWorkflowStrings.CategoryBusinessProcess + " Metadata";

            // Only the filter editor's validity sets the starting state. After that,
            // HandleConditionEditorConditionChanged requires both editors to be valid.
            uxOK.Enabled = ConditionEditor.IsValid;

            using (Icon i = new Icon(Resources.BusinessProcessFilterTab, MaxNumberOfConditionsForBP, MaxNumberOfConditionsForBP))
            {
                uxRequirementsImage.Image = i.ToBitmap();

            }
             
            using (Icon i = new Icon(Resources.BPMetadataFilterTab, MaxNumberOfConditionsForBP, MaxNumberOfConditionsForBP))
            {
                uxMetadataRequirementsIcon.Image = i.ToBitmap();

            }
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the control that allows the Filters to be configured
        /// </summary>
        public ConditionExEditor ConditionEditor
        {
            get { return uxConditionEditor; }
        }

        /// <summary>
        /// Gets the control that allows metadata filters to be configured
        /// </summary>
        public ConditionExEditor MetadataEditor
        {
            get { return uxMetadataConditions; }
        }

        /// <summary>
        /// Gets the control that allows the Security to be configured
        /// </summary>
        public Obnevio.Workflow.UI.Lfso.BusinessProcessSecurity SecurityControl
        {
            get { return uxSecurityControl; }
        }

        /// <summary>
        /// Gets the control that allows the Instructions to be configured
        /// </summary>
        public Obnevio.Workflow.UI.Lfso.BusinessProcessInstructions InstructionsControl
        {
            get { return uxInstructionsControl; }
        }

        /// <summary>
        /// Gets or sets the instructions text for the metadata filter.
        /// </summary>
        public string MetadataInstructions
        {
            get
            { return uxMetadataInstructions.Text; }
            set
            { uxMetadataInstructions.Text = value; }
        }
        #endregion

        /// <summary>
        /// OK is enabled only while both the filter and the metadata conditions are valid.
        /// </summary>
        private void HandleConditionEditorConditionChanged(object sender, EventArgs e)
        {
            uxOK.Enabled = ConditionEditor.IsValid && MetadataEditor.IsValid;
        }

        /// <summary>
        /// Sets which tab of this form is initially open.
        /// </summary>
        /// <param name="tabToOpen">The tab to open. If the given value is invalid, the Client Instructions tab will be selected.</param>
        public void OpenTab(string tabToOpen)
        {
            // "Filter" and "Filters" both open the filter tab. Any unknown name, including null,
            // opens the Client Instructions tab.
            switch (tabToOpen)
            {
                case "Security":
                    uxTabControl.SelectedTab = uxSecurityTab;
                    break;
                case "Filters":
                case "Filter":
                    uxTabControl.SelectedTab = uxFiltersTab;
                    break;
                case "Metadata":
                    uxTabControl.SelectedTab = uxMetadataFilterPage;
                    break;
                case "Instructions":
                default:
                    uxTabControl.SelectedTab = uxClientInstructionsTab;
                    break;
            }
        }

        private void uxOK_Click(object sender, EventArgs e)
        {
            // The limit checks run before the no-filters warning, so an over-limit editor blocks
            // closing without asking anything. Returning keeps the dialog open for editing.
            if (uxConditionEditor.AreMaxConditionsExceeded(true))
            {
                RtlMessageBox.ShowError(this, String.Format(Resources.ExceededMaximumConditions, uxConditionEditor.MaxConditions), CommonWorkflowStrings.Error);
                return;
            }

            if (uxMetadataConditions.AreMaxConditionsExceeded(true))
            {
                RtlMessageBox.ShowError(this, String.Format(Resources.ExceededMaximumMetadataConditions, uxConditionEditor.MaxConditions), CommonWorkflowStrings.Error);
                return;
            }
            // The warning appears only when the process is enabled, security is default and the
            // filter editor has no conditions. Metadata conditions play no part in this test.
            if (uxInstructionsControl.BusinessProcessEnabled && (uxSecurityControl.SecurityIsDefault && ! uxConditionEditor.HasConditions))
            {
                // Show a warning
                if (RtlMessageBox.Show(this, Resources.BPEnabled_NoFiltersWarning, CommonWorkflowStrings.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                {
                    // Answering No leaves the dialog open with DialogResult unchanged.
                    return;
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Clicking the label replaces any typed metadata instructions with a summary of the
        /// current metadata condition. With no condition, the text stays as it is.
        /// </summary>
        private void uxMetadataInstructionsLabel_Click(object sender, EventArgs e)
        {
            try
            {
                if (uxMetadataConditions.Condition != null)
                {
                    uxMetadataInstructions.Text = ActivityConditionUtil.GetSummary(null, uxMetadataConditions.Condition, null);
                }
            }
            catch (Exception ex)
            {
                // A failure is reported only as a diagnostic, and the existing text is kept.
                ExceptionHandler.DiagnosticException(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Frees the bitmap made from the metadata icon in the constructor, whether or not
            // disposing is true.
            if (uxMetadataRequirementsIcon.Image != null)
            {
                uxMetadataRequirementsIcon.Image.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
