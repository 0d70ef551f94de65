/*
 * Edit panel for UpdateEntityProxyOptions, where the user chooses whether to change the process
 * status and whether to rename the process instance. Each choice is a pair of radio buttons paired
 * with a token text box, and a text box is enabled only while its "change" radio is checked.
 * OnLoadValue copies the options into the controls. OnSaveValue builds new options from the
 * controls and assigns Value only when they differ from the current ones. Every radio click and
 * every text box value change calls Save straight away, so edits are pushed as they happen.
 * UpdateControlTokens rebuilds the tokens both text boxes offer from ContextActivity.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Obnevio.Workflow.ComponentModel;
using System.Windows.Forms;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>
    /// Edits values in an entity
    /// </summary>
    /// <seealso cref="Obnevio.Workflow.UI.ActivityEditPanelControl" />
    public class UpdateBusinessProcessEditControl2 : ActivityEditPanelControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton uxDoNotChangeStatus;
        private System.Windows.Forms.RadioButton uxUpdateStatus;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxStatus;
        private Obnevio.Workflow.UI.TokenTextboxWithMenu uxInstanceName;
        private System.Windows.Forms.RadioButton uxRenameInstance;
        private System.Windows.Forms.RadioButton uxDoNotChangeInstanceName;
        /// <summary>
        /// Holds the instance-name label, the text box and both rename radios, so these controls
        /// are laid out as one group.
        /// </summary>
        private System.Windows.Forms.Panel uxPanel;
        private System.Windows.Forms.Label uxStatusLabel;
        private System.Windows.Forms.Label uxInstanceNameLabel;

        /// <summary>
        /// Update business process edit control
        /// </summary>
        public UpdateBusinessProcessEditControl2()
            : base()
        {
            // The event subscriptions below need the controls created here, because the fields
            // stay null until InitializeComponent runs.
            InitializeComponent();
            uxInstanceName.ValueChanged += HandleInstanceNameValueChanged;
            uxStatus.ValueChanged += HandleStatusValueChanged;
        }

        /// <summary>
        /// Gets the activity options for editing.
        /// </summary>
        /// <value>
        /// The options.
        /// </value>
        protected UpdateEntityProxyOptions UpdateOptions
        {
            // The cast throws if Value holds any other type, so this panel must be bound to
            // UpdateEntityProxyOptions.
            get { return (UpdateEntityProxyOptions)Value; }
        }

        /// <summary>
        /// Edits the property.
        /// </summary>
        public override void EditProperty()
        {
            // When the status is left unchanged the status text box is disabled, so focus goes to
            // the radio button instead.
            if (uxDoNotChangeStatus.Checked)
            {
                uxDoNotChangeStatus.Focus();
            }
            else
            {
                uxStatus.SelectAll();
                uxStatus.TextBox.Focus();
            }
        }

        /// <summary>
        /// Edits the value.
        /// </summary>
        public override void EditValue()
        {
            base.EditValue();
        }

        /// <summary>
        /// Refreshes the token selector.
        /// </summary>
        public override void RefreshValue()
        {
            Load();
        }

        /// <summary>
        /// Loads the value.
        /// </summary>
        protected override void OnLoadValue()
        {
            // Both radios in each pair are set explicitly so that the pair always shows exactly
            // one choice.
            uxDoNotChangeStatus.Checked = !UpdateOptions.SetStatus;
            uxUpdateStatus.Checked = UpdateOptions.SetStatus;
            uxStatus.Value = UpdateOptions.Status;
            uxRenameInstance.Checked = UpdateOptions.UpdateProcessName;
            // This is derived from the radio just set, which keeps the rename pair mutually
            // exclusive.
            uxDoNotChangeInstanceName.Checked = !uxRenameInstance.Checked;
            uxInstanceName.Value = UpdateOptions.ProcessName;
            // This runs after the radios are loaded, so that the text box enabled states match the
            // loaded choices.
            UpdateControlEnabledState();
        }

        /// <summary>
        /// Saves the value.
        /// </summary>
        protected override void OnSaveValue()
        {
            UpdateEntityProxyOptions options = new UpdateEntityProxyOptions();
            options.SetStatus = uxUpdateStatus.Checked;
            options.Status = uxStatus.Value;
            options.UpdateProcessName = uxRenameInstance.Checked;
            options.ProcessName = uxInstanceName.Value;

            // This comparison stops a save from replacing Value with equal options. Every click
            // and keystroke triggers a save, so this check matters.
            if (!options.Equals(UpdateOptions))
            {
                Value = options;
            }
        }

        /// <summary>
        /// Tokens have changed
        /// </summary>
        protected override void UpdateControlTokens()
        {

            // Old proxy tokens are cleared before new ones are set from ContextActivity. The text
            // is then reparsed so that existing token text is interpreted against the new token
            // set.
            uxInstanceName.ClearProxyTokens();
            uxStatus.ClearProxyTokens();

            uxInstanceName.SetProxyTokens2(ContextActivity, false);
            uxStatus.SetProxyTokens2(ContextActivity, false);

            uxInstanceName.TextBox.ReparseTokens();
            uxStatus.TextBox.ReparseTokens();

            base.UpdateControlTokens();
        }

        /// <summary>
        /// Update the state when the read-only value has changed.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            uxInstanceName.ReadOnly = ReadOnly; ;
            uxStatus.ReadOnly = ReadOnly; ;
            // In read-only mode all four radios are disabled, so that no click can trigger Save.
            uxUpdateStatus.Enabled = !ReadOnly;
            uxRenameInstance.Enabled = !ReadOnly;
            uxDoNotChangeStatus.Enabled = !ReadOnly;
            uxDoNotChangeInstanceName.Enabled = !ReadOnly;
            base.OnReadOnlyChanged();
        }

        /// <summary>
        /// Updates the control enabled state.
        /// </summary>
        private void UpdateControlEnabledState()
        {
            // Each text box is enabled only while its "change" radio is checked. For example,
            // checking uxUpdateStatus enables uxStatus.
            uxInstanceName.Enabled = uxRenameInstance.Checked;
            uxStatus.Enabled = uxUpdateStatus.Checked;
        }

        /// <summary>
        /// Handles the value changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleRadioCheckChanged(object sender, EventArgs e)
        {
            // This handler is wired only to the Click events of the four radio buttons, so the
            // cast always sees a RadioButton.
            RadioButton rb = (RadioButton)sender;
            UpdateControlEnabledState();
            // Saving only when the clicked radio ends up checked means each click leads to at most
            // one save.
            if (rb.Checked)
            {
                Save();
            }
        }

        /// <summary>
        /// Handles the value changed event for the status token text box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void HandleStatusValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            // Every status text change is saved immediately.
            Save();
        }

        /// <summary>
        /// Handles the value changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleInstanceNameValueChanged(object sender, Obnevio.ChangedEventArgs<string> e)
        {
            // Every instance-name change is saved immediately.
            Save();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Both "do not change" radios start checked, so the text boxes are enabled only once the
        /// loaded options select "change".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateBusinessProcessEditControl2));
            this.uxDoNotChangeStatus = new System.Windows.Forms.RadioButton();
            this.uxUpdateStatus = new System.Windows.Forms.RadioButton();
            this.uxStatus = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxStatusLabel = new System.Windows.Forms.Label();
            this.uxInstanceNameLabel = new System.Windows.Forms.Label();
            this.uxInstanceName = new Obnevio.Workflow.UI.TokenTextboxWithMenu();
            this.uxRenameInstance = new System.Windows.Forms.RadioButton();
            this.uxDoNotChangeInstanceName = new System.Windows.Forms.RadioButton();
            this.uxPanel = new System.Windows.Forms.Panel();
            this.uxPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxDoNotChangeStatus
            // 
            resources.ApplyResources(this.uxDoNotChangeStatus, "uxDoNotChangeStatus");
            this.uxDoNotChangeStatus.AutoEllipsis = true;
            this.uxDoNotChangeStatus.Checked = true;
            this.uxDoNotChangeStatus.Name = "uxDoNotChangeStatus";
            this.uxDoNotChangeStatus.TabStop = true;
            this.uxDoNotChangeStatus.UseVisualStyleBackColor = true;
            this.uxDoNotChangeStatus.Click += new System.EventHandler(this.HandleRadioCheckChanged);
            // 
            // uxUpdateStatus
            // 
            resources.ApplyResources(this.uxUpdateStatus, "uxUpdateStatus");
            this.uxUpdateStatus.AutoEllipsis = true;
            this.uxUpdateStatus.Name = "uxUpdateStatus";
            this.uxUpdateStatus.UseVisualStyleBackColor = true;
            this.uxUpdateStatus.Click += new System.EventHandler(this.HandleRadioCheckChanged);
            // 
            // uxStatus
            // 
            resources.ApplyResources(this.uxStatus, "uxStatus");
            this.uxStatus.BackColor = System.Drawing.Color.Transparent;
            this.uxStatus.CacheTokensForTextBox = false;
            this.uxStatus.LoadChildrentActivityTokens = false;
            this.uxStatus.Name = "uxStatus";
            this.uxStatus.RightToLeftLayout = false;
            this.uxStatus.ShowTokenDialogItem = true;
            this.uxStatus.SupportsGoToDefinition = false;
            this.uxStatus.SupportsTokenEditor = true;
            // 
            // uxStatusLabel
            // 
            resources.ApplyResources(this.uxStatusLabel, "uxStatusLabel");
            this.uxStatusLabel.AutoEllipsis = true;
            this.uxStatusLabel.Name = "uxStatusLabel";
            // 
            // uxInstanceNameLabel
            // 
            resources.ApplyResources(this.uxInstanceNameLabel, "uxInstanceNameLabel");
            this.uxInstanceNameLabel.AutoEllipsis = true;
            this.uxInstanceNameLabel.Name = "uxInstanceNameLabel";
            // 
            // uxInstanceName
            // 
            resources.ApplyResources(this.uxInstanceName, "uxInstanceName");
            this.uxInstanceName.BackColor = System.Drawing.Color.Transparent;
            this.uxInstanceName.CacheTokensForTextBox = false;
            this.uxInstanceName.LoadChildrentActivityTokens = false;
            this.uxInstanceName.Name = "uxInstanceName";
            this.uxInstanceName.RightToLeftLayout = false;
            this.uxInstanceName.ShowTokenDialogItem = true;
            this.uxInstanceName.SupportsGoToDefinition = false;
            this.uxInstanceName.SupportsTokenEditor = true;
            // 
            // uxRenameInstance
            // 
            resources.ApplyResources(this.uxRenameInstance, "uxRenameInstance");
            this.uxRenameInstance.AutoEllipsis = true;
            this.uxRenameInstance.Name = "uxRenameInstance";
            this.uxRenameInstance.UseVisualStyleBackColor = true;
            this.uxRenameInstance.Click += new System.EventHandler(this.HandleRadioCheckChanged);
            // 
            // uxDoNotChangeInstanceName
            // 
            resources.ApplyResources(this.uxDoNotChangeInstanceName, "uxDoNotChangeInstanceName");
            this.uxDoNotChangeInstanceName.AutoEllipsis = true;
            this.uxDoNotChangeInstanceName.Checked = true;
            this.uxDoNotChangeInstanceName.Name = "uxDoNotChangeInstanceName";
            this.uxDoNotChangeInstanceName.TabStop = true;
            this.uxDoNotChangeInstanceName.UseVisualStyleBackColor = true;
            this.uxDoNotChangeInstanceName.Click += new System.EventHandler(this.HandleRadioCheckChanged);
            // 
            // uxPanel
            // 
            resources.ApplyResources(this.uxPanel, "uxPanel");
            this.uxPanel.Controls.Add(this.uxInstanceNameLabel);
            this.uxPanel.Controls.Add(this.uxInstanceName);
            this.uxPanel.Controls.Add(this.uxDoNotChangeInstanceName);
            this.uxPanel.Controls.Add(this.uxRenameInstance);
            this.uxPanel.Name = "uxPanel";
            // 
            // UpdateBusinessProcessEditControl2
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxStatus);
            this.Controls.Add(this.uxStatusLabel);
            this.Controls.Add(this.uxUpdateStatus);
            this.Controls.Add(this.uxDoNotChangeStatus);
            this.Controls.Add(this.uxPanel);
            this.Name = "UpdateBusinessProcessEditControl2";
            this.uxPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
