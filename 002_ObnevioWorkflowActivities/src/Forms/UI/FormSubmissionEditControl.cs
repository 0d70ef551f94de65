/*
 * Edits an ObnevioFormSubmissionOptions value through two radio pairs, one choosing between the
 * starting instance id and a custom instance id and the other doing the same for the submission
 * id, with a token text box holding each custom id. OnLoadValue copies the options into the
 * controls. Radio toggles and text edits call Save, whose OnSaveValue builds a fresh options
 * object from the controls. The custom text boxes are enabled only while their custom radio is
 * checked, and read-only mode locks every input.
 */
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Forms.UI
{
    public class FormSubmissionEditControl : ActivityEditPanelControl
    {
        private IContainer components;

        /// <inheritdoc/>
        public FormSubmissionEditControl()
        {
            InitializeComponent();
            // Edits in either token box save right away instead of waiting for a radio change.
            uxCustomInstanceID.ValueChanged += HandleCustomIdValueChanged;
            uxCustomSubmissionID.ValueChanged += HandleCustomIdValueChanged;
        }

        /// <summary>
        /// This assumes Value always holds a ObnevioFormSubmissionOptions, and the cast throws
        /// otherwise.
        /// </summary>
        private ObnevioFormSubmissionOptions Options => (ObnevioFormSubmissionOptions)Value;

        private WorkflowWebService WebService => ContextActivity.GetWebService();

        /// <inheritdoc/>
        public override void EditProperty()
        {
            // Focus lands on whichever instance radio is checked, and falls back to the custom one
            // whenever starting is unchecked.
            if (uxUseStartingInstance.Checked)
            {
                uxUseStartingInstance.Focus();
            }
            else
            {
                uxUseCustomInstance.Focus();
            }
        }

        /// <inheritdoc/>
        public override void EditValue()
        {
            // The first call moves focus into the panel, and later calls while focus is already
            // inside step on to the next property.
            if (!ContainsFocus)
            {
                EditProperty();
            }
            else
            {
                SelectNextProperty();
            }
        }

        /// <inheritdoc/>
        public override void RefreshValue()
        {
            base.RefreshValue();
            // Writes the stored ids straight into the inner text boxes after the base refresh has
            // run.
            uxCustomInstanceID.TextBox.Text = Options.InstanceId;
            uxCustomSubmissionID.TextBox.Text = Options.SubmissionId;
        }

        /// <inheritdoc/>
        protected override void OnReadOnlyChanged()
        {
            // Text boxes become read-only rather than disabled, while every radio is disabled, so
            // no option can change in read-only mode.
            uxCustomInstanceID.ReadOnly = ReadOnly;
            uxUseCustomInstance.Enabled = !ReadOnly;
            uxUseStartingInstance.Enabled = !ReadOnly;
            uxCustomSubmissionID.ReadOnly = ReadOnly;
            uxUseCustomSubmission.Enabled = !ReadOnly;
            uxUseStartingSubmission.Enabled = !ReadOnly;
            base.OnReadOnlyChanged();
        }

        /// <inheritdoc/>
        protected override void OnSaveValue()
        {
            var newOptions = new ObnevioFormSubmissionOptions
            {
                InstanceId = uxCustomInstanceID.Value,
                UseStartingInstanceId = uxUseStartingInstance.Checked,
                SubmissionId = uxCustomSubmissionID.Value,
                UseStartingSubmissionId = uxUseStartingSubmission.Checked
            };

            // Value is assigned only when Equals reports a difference, so a save with nothing
            // changed leaves Value untouched.
            if (!newOptions.Equals(Options))
            {
                Value = newOptions;
            }
        }


        /// <inheritdoc/>
        protected override void UpdateControlTokens()
        {
            // Old proxy tokens are cleared before the context activity's tokens are set, and
            // reparsing then re-reads the existing text against the new set.
            uxCustomInstanceID.ClearProxyTokens();
            uxCustomInstanceID.SetProxyTokens(ContextActivity, TokenMetaTypes.AsDesignTime, TokenMetaTypes.RuntimeSupported);
            uxCustomInstanceID.TextBox.ReparseTokens();

            uxCustomSubmissionID.ClearProxyTokens();
            uxCustomSubmissionID.SetProxyTokens(ContextActivity, TokenMetaTypes.AsDesignTime, TokenMetaTypes.RuntimeSupported);
            uxCustomSubmissionID.TextBox.ReparseTokens();
            base.UpdateControlTokens();
        }


        /// <inheritdoc/>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            RefreshContext();
        }

        /// <inheritdoc/>
        protected override void OnLoadValue()
        {
            var options = Options;
            uxUseStartingInstance.Checked = options.UseStartingInstanceId;
            // Both radios of a pair are set explicitly, so the pair matches the stored flag
            // whichever radio was checked before.
            uxUseCustomInstance.Checked = !options.UseStartingInstanceId;
            uxCustomInstanceID.Value = options.InstanceId;

            uxUseStartingSubmission.Checked = options.UseStartingSubmissionId;
            uxUseCustomSubmission.Checked = !options.UseStartingSubmissionId;
            uxCustomSubmissionID.Value = options.SubmissionId;

            // Matches the text boxes' enabled state to the radios just loaded.
            UpdateEnabledState();
        }

        private void UpdateEnabledState()
        {
            uxCustomInstanceID.Enabled = uxUseCustomInstance.Checked;
            uxCustomSubmissionID.Enabled = uxUseCustomSubmission.Checked;
        }

        private void HandleCheckChanged(object sender, EventArgs e)
        {
            // Saves first, then enables or disables the id boxes to match the new radio choice.
            Save();
            UpdateEnabledState();
        }

        private void HandleCustomIdValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            Save();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The submission radios sit in their own panel, so WinForms groups them apart from the
        /// instance radios. Only uxUseCustomSubmission handles CheckedChanged, but checking either
        /// submission radio unchecks its sibling, which still raises that handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSubmissionEditControl));
            uxCustomInstanceID = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            uxUseCustomInstance = new System.Windows.Forms.RadioButton();
            uxUseStartingInstance = new System.Windows.Forms.RadioButton();
            uxInstanceLabel = new System.Windows.Forms.Label();
            uxSubmissionLabel = new System.Windows.Forms.Label();
            uxCustomSubmissionID = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            uxUseCustomSubmission = new System.Windows.Forms.RadioButton();
            uxUseStartingSubmission = new System.Windows.Forms.RadioButton();
            uxSubmissionContainer = new System.Windows.Forms.Panel();
            uxSubmissionContainer.SuspendLayout();
            SuspendLayout();
            // 
            // uxCustomInstanceID
            // 
            resources.ApplyResources(uxCustomInstanceID, "uxCustomInstanceID");
            uxCustomInstanceID.BackColor = System.Drawing.Color.Transparent;
            uxCustomInstanceID.CacheTokensForTextBox = false;
            uxCustomInstanceID.LoadChildrentActivityTokens = false;
            uxCustomInstanceID.Name = "uxCustomInstanceID";
            uxCustomInstanceID.RightToLeftLayout = false;
            uxCustomInstanceID.ShowTokenDialogItem = true;
            uxCustomInstanceID.SupportsGoToDefinition = false;
            uxCustomInstanceID.SupportsTokenEditor = true;
            // 
            // uxUseCustomInstance
            // 
            resources.ApplyResources(uxUseCustomInstance, "uxUseCustomInstance");
            uxUseCustomInstance.AutoEllipsis = true;
            uxUseCustomInstance.Name = "uxUseCustomInstance";
            uxUseCustomInstance.UseVisualStyleBackColor = true;
            uxUseCustomInstance.CheckedChanged += HandleCheckChanged;
            // 
            // uxUseStartingInstance
            // 
            resources.ApplyResources(uxUseStartingInstance, "uxUseStartingInstance");
            uxUseStartingInstance.AutoEllipsis = true;
            uxUseStartingInstance.Checked = true;
            uxUseStartingInstance.Name = "uxUseStartingInstance";
            uxUseStartingInstance.TabStop = true;
            uxUseStartingInstance.UseVisualStyleBackColor = true;
            uxUseStartingInstance.CheckedChanged += HandleCheckChanged;
            // 
            // uxInstanceLabel
            // 
            resources.ApplyResources(uxInstanceLabel, "uxInstanceLabel");
            uxInstanceLabel.AutoEllipsis = true;
            uxInstanceLabel.Name = "uxInstanceLabel";
            // 
            // uxSubmissionLabel
            // 
            resources.ApplyResources(uxSubmissionLabel, "uxSubmissionLabel");
            uxSubmissionLabel.AutoEllipsis = true;
            uxSubmissionLabel.Name = "uxSubmissionLabel";
            // 
            // uxCustomSubmissionID
            // 
            resources.ApplyResources(uxCustomSubmissionID, "uxCustomSubmissionID");
            uxCustomSubmissionID.BackColor = System.Drawing.Color.Transparent;
            uxCustomSubmissionID.CacheTokensForTextBox = false;
            uxCustomSubmissionID.LoadChildrentActivityTokens = false;
            uxCustomSubmissionID.Name = "uxCustomSubmissionID";
            uxCustomSubmissionID.RightToLeftLayout = false;
            uxCustomSubmissionID.ShowTokenDialogItem = true;
            uxCustomSubmissionID.SupportsGoToDefinition = false;
            uxCustomSubmissionID.SupportsTokenEditor = true;
            // 
            // uxUseCustomSubmission
            // 
            resources.ApplyResources(uxUseCustomSubmission, "uxUseCustomSubmission");
            uxUseCustomSubmission.AutoEllipsis = true;
            uxUseCustomSubmission.Name = "uxUseCustomSubmission";
            uxUseCustomSubmission.UseVisualStyleBackColor = true;
            uxUseCustomSubmission.CheckedChanged += HandleCheckChanged;
            // 
            // uxUseStartingSubmission
            // 
            resources.ApplyResources(uxUseStartingSubmission, "uxUseStartingSubmission");
            uxUseStartingSubmission.AutoEllipsis = true;
            uxUseStartingSubmission.Checked = true;
            uxUseStartingSubmission.Name = "uxUseStartingSubmission";
            uxUseStartingSubmission.TabStop = true;
            uxUseStartingSubmission.UseVisualStyleBackColor = true;
            // 
            // uxSubmissionContainer
            // 
            resources.ApplyResources(uxSubmissionContainer, "uxSubmissionContainer");
            uxSubmissionContainer.Controls.Add(uxSubmissionLabel);
            uxSubmissionContainer.Controls.Add(uxCustomSubmissionID);
            uxSubmissionContainer.Controls.Add(uxUseStartingSubmission);
            uxSubmissionContainer.Controls.Add(uxUseCustomSubmission);
            uxSubmissionContainer.Name = "uxSubmissionContainer";
            // 
            // FormSubmissionEditControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(uxInstanceLabel);
            Controls.Add(uxCustomInstanceID);
            Controls.Add(uxUseCustomInstance);
            Controls.Add(uxUseStartingInstance);
            Controls.Add(uxSubmissionContainer);
            Name = "FormSubmissionEditControl";
            uxSubmissionContainer.ResumeLayout(false);
            ResumeLayout(false);

        }

        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomInstanceID;
        private System.Windows.Forms.RadioButton uxUseCustomInstance;
        private System.Windows.Forms.RadioButton uxUseStartingInstance;
        private System.Windows.Forms.Label uxInstanceLabel;
        private System.Windows.Forms.Label uxSubmissionLabel;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxCustomSubmissionID;
        private System.Windows.Forms.RadioButton uxUseCustomSubmission;
        private System.Windows.Forms.RadioButton uxUseStartingSubmission;
        private System.Windows.Forms.Panel uxSubmissionContainer;
    }
}
