/*
 * Edit panel control that lets a user choose how a VolumeLookup is resolved: from the parent
 * volume, or by a volume name typed with tokens or picked in VolumeBrowser. Load copies the stored
 * VolumeLookup into two radio buttons and the name box under an isLoading flag, so events raised
 * while the controls are filled do not write back. Save builds a new VolumeLookup from the UI and
 * assigns Value only when it differs. Radio changes, focus leaving the name box and a browse
 * result all call Save, and a change of Value reloads the UI. Context changes repopulate the
 * tokens offered in the name box.
 */
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// Provides the standard <see cref="VolumeLookup"/> edit control.
    /// </summary>
    public class VolumeLookupEditControl : EditPanelControlBase
    {
        #region fields
        private IContainer components;
        private TokenTextboxWithMenu uxVolumeByName;
        private Button uxBrowseButton;
        private RadioButton uxParentVolume;
        private RadioButton uxLookupByName;
        /// <summary>
        /// True while Load fills the controls; Save and the event handlers do nothing while it is
        /// set.
        /// </summary>
        private bool isLoading = false;
        #endregion

        /// <summary>
        /// Initializes a new instance of <see cref="VolumeLookupEditControl"/>.
        /// </summary>
        public VolumeLookupEditControl()
        {
            InitializeComponent();
            // Starts read-only because the designer checks the parent-volume option by default.
            uxVolumeByName.ReadOnly = true;

            // we need to create this because we
            // don't want to do everything on the
            // TextChanged like the common control does
            uxVolumeByName.TextBox.LostFocus += TextBox_LostFocus;
        }

        /// <summary>
        /// Null when there is no context or its instance is not an IActivityProxyEx.
        /// </summary>
        protected IActivityProxyEx CurrentActivity
        {
            get
            {
                if (Context != null)
                {
                    return Context.Instance as IActivityProxyEx;
                }
                return null;
            }
        }
        /// <summary>
        /// Reads the stored Value rather than the radio buttons; None when Value is not a
        /// VolumeLookup.
        /// </summary>
        protected VolumeLookupType LookupType
        {
            get
            {
                VolumeLookup value = Value as VolumeLookup;
                if (value != null)
                {
                    return value.LookupType;
                }
                return VolumeLookupType.None;
            }
        }
        /// <summary>
        /// Reflects the radio buttons; None when neither is checked.
        /// </summary>
        protected VolumeLookupType SelectedLookupType
        {
            get
            {
                if (uxParentVolume.Checked)
                {
                    return VolumeLookupType.UseParentVolume;
                }
                else if (uxLookupByName.Checked)
                {
                    return VolumeLookupType.FindByName;
                }
                return VolumeLookupType.None;
            }
            set
            {
                // Clears both first so None leaves neither checked; checking one then raises
                // CheckedChanged, which isLoading keeps from saving during Load.
                uxParentVolume.Checked = false;
                uxLookupByName.Checked = false;
                switch (value)
                {
                    case VolumeLookupType.FindByName:
                        uxLookupByName.Checked = true;
                        break;
                    case VolumeLookupType.UseParentVolume:
                        uxParentVolume.Checked = true;
                        break;
                }
            }
        }

        #region method overrides
        /// <summary>
        /// Loads the data from the underlying source into the control UI.
        /// </summary>
        public override void Load()
        {
            // Value must be a non-null VolumeLookup here; the direct cast and the LookupType read
            // throw otherwise.
            VolumeLookup value = (VolumeLookup)this.Value;
            isLoading = true;
            try
            {
                SelectedLookupType = value.LookupType;
                uxVolumeByName.Value = value.SearchValue;

                UpdateButtons();
            }
            finally
            {
                // Reset in finally so a failure while loading cannot leave Save disabled.
                isLoading = false;
            }
        }

        public override void Save()
        {
            if (isLoading == false)
            {
                VolumeLookup oldValue = Value as VolumeLookup;
                // For example, switching from parent volume to find-by-name with the name "Vol1"
                // builds a FindByName lookup with "Vol1"; if Equals reports it equal to the stored
                // one, Value is not reassigned.
                VolumeLookup newValue = new VolumeLookup(SelectedLookupType, uxVolumeByName.Value);
                if (!newValue.Equals(oldValue))
                {
                    Value = newValue;
                }
            }
        }

        public override void RefreshContext()
        {
            base.RefreshContext();

            // repopulate the tokens
            RefreshTokenTextBox();
        }

        protected virtual Obnevio.Connection.ConnectionProfile GetConnectionProfile()
        {
            // Null when the current activity does not carry a connection profile, which makes
            // Browse do nothing.
            IConnectionProfile profile = CurrentActivity as IConnectionProfile;
            if (profile != null)
            {
                return profile.ConnectionProfile;
            }
            return null;
        }

        protected virtual void RefreshTokenTextBox()
        {
            // Tokens are cleared every time and added back only when an activity is present and
            // the stored lookup is FindByName; the text is then reparsed against them.
            uxVolumeByName.ClearProxyTokens();
            IActivityProxyEx activity = CurrentActivity;
            if (activity != null)
            {
                VolumeLookupType type = LookupType;
                if (type == VolumeLookupType.FindByName)
                {
                    uxVolumeByName.SetProxyTokens(Context.Instance as IActivityProxyEx);
                    uxVolumeByName.TextBox.ReparseTokens();
                }
            }
        }
        #endregion

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            // Applies the read-only state to every input at once.
            uxBrowseButton.Enabled = !ReadOnly;
            uxVolumeByName.ReadOnly = ReadOnly;
            uxParentVolume.Enabled = !ReadOnly;
            uxLookupByName.Enabled = !ReadOnly;
        }
        protected override void OnContextChanged()
        {
            base.OnContextChanged();
            // A new context can mean a different activity, so its tokens are loaded again.
            RefreshContext();
        }
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            // Reloads the UI so the radio buttons, name box and tokens follow the new value.
            Load();
        }
        #region event handlers and helpers

        /// <summary>
        /// Updates the UI based on the current configuration.
        /// </summary>
        protected void UpdateButtons()
        {
            // FindByName leaves the name box and Browse button editable unless the control is
            // read-only; UseParentVolume locks both; None changes neither.
            switch (SelectedLookupType)
            {
                case VolumeLookupType.FindByName:
                    uxVolumeByName.ReadOnly = ReadOnly;
                    uxBrowseButton.Enabled = !ReadOnly;
                    break;

                case VolumeLookupType.UseParentVolume:
                    uxVolumeByName.ReadOnly = true;
                    uxBrowseButton.Enabled = false;
                    break;
            }

            RefreshTokenTextBox();
        }

        private void HandleBrowseButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Without a connection profile the click does nothing.
                Obnevio.Connection.ConnectionProfile profile = GetConnectionProfile();
                if (profile != null)
                {
                    using (VolumeBrowser dialog = new VolumeBrowser())
                    {
                        dialog.Profile = profile;
                        dialog.SelectVolume(uxVolumeByName.Value);

                        // Chooses the help topic by activity type; other activities keep the
                        // dialog's default topic.
                        if (CurrentActivity is Obnevio.Workflow.Activities.MigrateEntry.MigrateEntryActivityProxy)
                        {
                            dialog.HelpTopic = "Target Volume";
                        }
                        else if (CurrentActivity is Obnevio.Workflow.Activities.Briefcases.ImportBriefcaseActivityProxy)
                        {
                            dialog.HelpTopic = "Destination Volume";
                        }
                        else if (CurrentActivity is Obnevio.Workflow.Activities.Briefcases.StreamBriefcaseActivityProxy)
                        {
                            dialog.HelpTopic = "Destination Volume";
                        }
                        else if (CurrentActivity is Obnevio.Workflow.Activities.CreateEntry.CreateEntryActivityProxy)
                        {
                            dialog.HelpTopic = "Volume";
                        }

                        // Cancel, or OK with no selection, leaves the name unchanged.
                        if (dialog.ShowDialogRtl(this) == DialogResult.OK && dialog.SelectedVolume != null)
                        {
                            uxVolumeByName.Value = dialog.SelectedVolume.Name;
                            // Saves at once rather than waiting for the name box to lose focus.
                            Save();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection or dialog errors are shown to the user instead of propagating out of
                // the click handler.
                ShortErrorDialog.ShowDialog(ex, this);
            }
        }

        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            // Saves when the user leaves the name box rather than on each keystroke.
            if (isLoading == false)
            {
                Save();
            }
        }
        private void HandleTypeChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, so one switch can raise it twice; Save only
            // assigns Value when the built lookup differs from the stored one.
            if (isLoading == false)
            {
                Save();
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VolumeLookupEditControl));
            this.uxVolumeByName = new TokenTextboxWithMenu();
            this.uxBrowseButton = new Button();
            this.uxParentVolume = new RadioButton();
            this.uxLookupByName = new RadioButton();
            this.SuspendLayout();
            // 
            // uxVolumeByName
            // 
            resources.ApplyResources(this.uxVolumeByName, "uxVolumeByName");
            this.uxVolumeByName.BackColor = System.Drawing.Color.Transparent;
            this.uxVolumeByName.CacheTokensForTextBox = false;
            this.uxVolumeByName.Name = "uxVolumeByName";
            this.uxVolumeByName.RightToLeftLayout = false;
            this.uxVolumeByName.ShowTokenDialogItem = true;
            this.uxVolumeByName.SupportsGoToDefinition = false;
            this.uxVolumeByName.SupportsTokenEditor = true;
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new EventHandler(this.HandleBrowseButtonClicked);
            // 
            // uxParentVolume
            // 
            resources.ApplyResources(this.uxParentVolume, "uxParentVolume");
            this.uxParentVolume.Checked = true;
            this.uxParentVolume.Name = "uxParentVolume";
            this.uxParentVolume.TabStop = true;
            this.uxParentVolume.UseVisualStyleBackColor = true;
            this.uxParentVolume.CheckedChanged += new EventHandler(this.HandleTypeChanged);
            // 
            // uxLookupByName
            // 
            resources.ApplyResources(this.uxLookupByName, "uxLookupByName");
            this.uxLookupByName.Name = "uxLookupByName";
            this.uxLookupByName.UseVisualStyleBackColor = true;
            this.uxLookupByName.CheckedChanged += new EventHandler(this.HandleTypeChanged);
            // 
            // VolumeLookupEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.uxLookupByName);
            this.Controls.Add(this.uxParentVolume);
            this.Controls.Add(this.uxVolumeByName);
            this.Controls.Add(this.uxBrowseButton);
            this.Name = "VolumeLookupEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
