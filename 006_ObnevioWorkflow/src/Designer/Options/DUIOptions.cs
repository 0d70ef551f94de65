/*
 * An options page that shows the designer settings from WFSettings.Current, plus the state of the
 * frame toolbar, and writes them back. On the first OnBeforeShow it fills the connection-profile
 * combo, copies settings into the controls and only then sets valuesLoaded. This order means the
 * change events raised while loading do not mark the page dirty. Cancel copies the settings into
 * the controls again, and Apply copies the controls into the settings. The checkbox handlers
 * enable or disable the input that depends on them before marking the page dirty. The default
 * profile is stored by name, with the combo holding a None entry followed by user and system
 * profiles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.UI;


namespace Obnevio.Workflow.Designer.Options
{
    [SROptionGroup("OptionGroup_Designer", "WFdesigner")]
    [OptionGroupPriority(OptionPriorityAttribute.OptionPriority.Medium)]
    [OptionRank(1)]
    public partial class DUIOptions : OptionsPageBase
    {
        /// <summary>
        /// Stays false until the first show, and while it is false HandleItemChanged ignores the
        /// change events that SetValuesToUI raises.
        /// </summary>
        bool valuesLoaded = false;
        #region Form's Events/Overrides

        /// <summary>
        /// Constructor
        /// </summary>
        public DUIOptions()
        {
            InitializeComponent();
            this.HelpTopic = "General";
            // ToBitmap makes a separate bitmap, so the icon can be disposed as soon as the image
            // is assigned.
            using (Icon App = new Icon(Resources.Properties, 16, 16))
                this.Image = App.ToBitmap();            
        }

        protected override void OnBeforeShow()
        {
            if (!this.valuesLoaded)
            {
                // Profiles must be in the combo before SetValuesToUI, which can only select the
                // stored default among existing items.
                this.RefreshProfiles();
                this.SetValuesToUI();
                this.valuesLoaded = true;
                this.uxFlowPanel1.ResumeLayout();
                this.uxFlowPanel2.ResumeLayout();
                this.uxFlowPanel3.ResumeLayout();
            }
            base.OnBeforeShow();
        }
        protected override void OnCancelChanges()
        {
            // Nothing was written to the settings yet, so reloading from them discards every edit
            // made on the page.
            this.SetValuesToUI();
            base.OnCancelChanges();
        }
        protected override void OnApplyChanges()
        {
            this.GetValuesFromUI();
            base.OnApplyChanges();
        }
        #endregion

        void SetValuesToUI()
        {
            // The checkbox shows the inverse of the stored DoNotTrack flag, and GetValuesFromUI
            // inverts it back.
            uxTrackCanvasFileVersions.Checked = !WFSettings.Current.DoNotTrackWorkflowFileVersions;
            this.uxUseStandardColors.Checked = WFSettings.Current.UseStandardColors;
            this.uxRecentFiles.Checked = WFSettings.Current.ShowRecentFilesList;
            // NumericUpDown rejects values outside the ranges set in the designer (1–20, 1–1440
            // and 1–999), throwing ArgumentOutOfRangeException for a stored value outside them.
            this.uxRecentFilesCount.Value = WFSettings.Current.RecentFilesToShow;
            this.uxAutoSave.Checked = WFSettings.Current.Autosave;
            this.uxAutoSaveFrequency.Value = WFSettings.Current.AutosaveFrequency;
            this.uxLimitGlobalUndo.Checked = WFSettings.Current.LimitUndoTransactions;
            this.uxGlobalUndoCount.Value = WFSettings.Current.MaximumUndoTransactions;
            this.uxValidateMetadata.Checked = WFSettings.Current.ValidateMetadataOnLoad;
            this.uxOpenRecentWfx.Checked = WFSettings.Current.OpenRecentWfx;
            this.uxScanNetwork.Checked = WFSettings.Current.ScanNetworkForRepositoriesAndServers;
            
            // get the toolbar
            LfToolbar toolbar = BaseProject.ToolbarSystem.GetFrameToolbar("IDS_TOOLBAR");

            // get the large icon if we have a toolbar
            if (toolbar != null)
            {
                // When no toolbar is found, these checkboxes keep whatever state they already had.
                this.uxShowText.Checked = toolbar.ShowText;
                this.uxLargeIcons.Checked = toolbar.LargeIcon;
            }

            // set the visibility
            if (toolbar != null)
                this.uxShowToolbar.Checked = toolbar.Visible;

            // find the default profile
            String defProfile = WFSettings.Current.DefaultConnectionProfileName;
            // The match is by ProfileName. The None entry is not a ConnectionProfile, so it
            // compares as String.Empty, which is the value GetValuesFromUI stores when None is
            // chosen. With no match, the selection RefreshProfiles made is kept.
            foreach (Object profile in this.uxDefaultProfile.Items)
            {
                ConnectionProfile lfProfile = profile as ConnectionProfile;
                String profileName = String.Empty;
                if (lfProfile != null)
                    profileName = lfProfile.ProfileName;
                if (profileName == defProfile)
                {
                    this.uxDefaultProfile.SelectedItem = profile;
                    if (this.uxDefaultProfile.SelectedItem != null)
                        break;
                    else
                    {
                        this.uxDefaultProfile.Items.Add(profile);
                        this.uxDefaultProfile.SelectedItem = profile;
                        break;
                    }
                }
            }
        }

        void GetValuesFromUI()
        {
            WFSettings.Current.DoNotTrackWorkflowFileVersions = !uxTrackCanvasFileVersions.Checked;
            WFSettings.Current.ShowRecentFilesList = this.uxRecentFiles.Checked;
            // The decimal values are cast to int; the designer ranges keep them small whole
            // numbers.
            WFSettings.Current.RecentFilesToShow = (int)this.uxRecentFilesCount.Value;
            WFSettings.Current.Autosave = this.uxAutoSave.Checked;
            WFSettings.Current.AutosaveFrequency = (int)this.uxAutoSaveFrequency.Value;
            WFSettings.Current.ValidateMetadataOnLoad = this.uxValidateMetadata.Checked;
            WFSettings.Current.OpenRecentWfx = this.uxOpenRecentWfx.Checked;

            // get the toolbar
            LfToolbar toolbar = BaseProject.ToolbarSystem.GetFrameToolbar("IDS_TOOLBAR");

            if (toolbar != null)
            {
                toolbar.Visible = this.uxShowToolbar.Checked;
                toolbar.LargeIcon = this.uxLargeIcons.Checked;
                toolbar.ShowText = this.uxShowText.Checked;
            }
            // set the default profile
            ConnectionProfile profile = uxDefaultProfile.SelectedItem as ConnectionProfile;
            // Choosing None, or anything that is not a ConnectionProfile, stores String.Empty as
            // the default profile name.
            WFSettings.Current.DefaultConnectionProfileName = (profile != null ? profile.ProfileName : String.Empty);
            WFSettings.Current.UseStandardColors = this.uxUseStandardColors.Checked;
            WFSettings.Current.LimitUndoTransactions = this.uxLimitGlobalUndo.Checked;
            WFSettings.Current.MaximumUndoTransactions = (int)this.uxGlobalUndoCount.Value;
            WFSettings.Current.ScanNetworkForRepositoriesAndServers = this.uxScanNetwork.Checked;
        }

        void RefreshProfiles()
        {
            // The current selection is remembered by its display text before the list is cleared,
            // then chosen again by comparing each profile's ToString. A later match overrides an
            // earlier one, so a name found in both lists selects the system profile.
            string selectedProfile = this.uxDefaultProfile.Text;
            this.uxDefaultProfile.Items.Clear();
            this.uxDefaultProfile.Items.Add(CommonWorkflowStrings.None);
            bool profileMatch = false;
            using (ConnectionProfileManager pm = new ConnectionProfileManager())
            {
                foreach (ConnectionProfile profile in pm.UserProfiles)
                {
                    this.uxDefaultProfile.Items.Add(profile);
                    if (profile.ToString() == selectedProfile)
                    {
                        this.uxDefaultProfile.SelectedItem = profile;
                        profileMatch = true;
                    }
                }

                foreach (ConnectionProfile profile in pm.SystemProfiles)
                {
                    this.uxDefaultProfile.Items.Add(profile);
                    if (profile.ToString() == selectedProfile)
                    {
                        this.uxDefaultProfile.SelectedItem = profile;
                        profileMatch = true;
                    }
                }
            }

            // With no match, index 0, the None entry, is selected.
            if (!profileMatch)
                this.uxDefaultProfile.SelectedIndex = 0;
        }

        private void DefaultProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.valuesLoaded)
                this.SetDirty();
        }

        private void RecentFiles_CheckedChanged(object sender, EventArgs e)
        {
            // The count box is usable only while the recent files list is enabled.
            this.uxRecentFilesCount.Enabled = this.uxRecentFiles.Checked;
            this.HandleItemChanged(sender, e);
        }

        private void AutoSave_CheckedChanged(object sender, EventArgs e)
        {
            this.uxAutoSaveFrequency.Enabled = this.uxAutoSave.Checked;
            this.HandleItemChanged(sender, e);
        }

        private void ShowToolbar_CheckedChanged(object sender, EventArgs e)
        {
            // Icon size and text options are usable only while the toolbar is shown.
            this.uxLargeIcons.Enabled = this.uxShowToolbar.Checked;
            this.uxShowText.Enabled = this.uxShowToolbar.Checked;
            this.HandleItemChanged(sender, e);
        }
        private void LimitGlobalUndo_CheckedChanged(object sender, EventArgs e)
        {
            this.HandleItemChanged(sender, e);
            this.uxGlobalUndoCount.Enabled = this.uxLimitGlobalUndo.Checked;
        }

        private void ManageProfiles_Click(object sender, EventArgs e)
        {
            using (ConnectionProfileMgrDlg dlg = new ConnectionProfileMgrDlg())
            {
                // The list is rebuilt only after OK, and RefreshProfiles keeps the current choice
                // when its name still exists.
                if (dlg.ShowDialogRtl(this) == DialogResult.OK)
                    this.RefreshProfiles();
            }
        }

        internal void HandleItemChanged(object sender, EventArgs e)
        {
            // Every control's change event funnels here, so the page becomes dirty only after the
            // first load.
            if (this.valuesLoaded)
                this.SetDirty();
        }
    }
}
