/*
 * Edits a string value that names a relationship, chosen from a list of plain link names read from
 * the repository of the current connection profile. Load fetches the list only when the profile
 * name changes, then selects the item equal to Value, and it clears Value when that name is not in
 * the list. Selecting an item calls Save, which writes the item's text or an empty string back to
 * Value. The isLoading flag keeps Save idle while Load sets the selection.
 */
using Obnevio.Connection;
using Obnevio.UI;
using Obnevio.Project;
using Obnevio.UI.EditPanel;
using Obnevio.ComponentModel;
using System;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.CreateLink.UI
{
    public partial class LinkControl : EditPanelControlBase
    {
        /// <summary>
        /// Name of the profile whose link types are in the list. It starts empty, so the first Load
        /// with a named profile fetches them.
        /// </summary>
        private string profileName = String.Empty;
        private bool isLoading = false;

        public LinkControl()
        {
            InitializeComponent();
        }

        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                if (base.ReadOnly != value)
                {
                    base.ReadOnly = value;
                }
                // Enabled follows ReadOnly on every set, even when the base value does not change.
                this.Enabled = !this.ReadOnly;
            }
        }

        private string Relationship
        {
            // Null when Value is not a string.
            get { return this.Value as string; }
        }

        public override void Load()
        {
            isLoading = true;
            try
            {
                base.Load();

                IConnectionProfile currentProxy = (Context == null) ? null : Context.Instance as IConnectionProfile;
                ConnectionProfile profile = (currentProxy != null) ? currentProxy.ConnectionProfile : null;
                // Without a current profile, the list keeps whatever was loaded before.
                if (profile != null && this.profileName != profile.ProfileName)
                {
                    this.profileName = profile.ProfileName;
                    GetAllLinkType();
                }

                if (uxRelationshipComboBox.Items.Contains(this.Relationship))
                {
                    this.uxRelationshipComboBox.SelectedIndex = uxRelationshipComboBox.Items.IndexOf(this.Relationship);
                }
                else
                {
                    // When the stored name is not in the list, the selection is cleared and a
                    // non-empty Value is reset to empty. This includes the case where no link
                    // types have been loaded.
                    this.uxRelationshipComboBox.SelectedIndex = -1;
                    if (!String.IsNullOrEmpty(this.Relationship))
                    {
                        this.Value = string.Empty;
                    }
                }
            }
            finally
            {
                // The flag is reset inside a finally, so an exception in the fetch does not leave
                // Save switched off.
                isLoading = false;
            }
        }

        public override void Save()
        {
            if (!isLoading)
            {
                base.Save();

                if (uxRelationshipComboBox.SelectedItem != null)
                {
                    Value = this.uxRelationshipComboBox.SelectedItem.ToString();
                }
                else
                {
                    Value = String.Empty;
                }
            }
        }

        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            Load();
        }

        /// <summary>
        /// Context must be non-null here. Load calls this only after it has found a profile through
        /// Context.
        /// </summary>
        private void GetAllLinkType()
        {
            IConnectionProfile proxy = Context.Instance as IConnectionProfile;
            if (proxy != null)
            {
                ConnectionInfo info = proxy.ConnectionProfile.ToConnectionInfo();
                try
                {
                    using (LFConnection connection = LFConnection.OpenConnection(info, info.Version))
                    {
                        LFDatabase repository = connection.Repository;

                        LFCollection<LFLinkType> linkCollection = repository.GetAllLinkTypes();
                        // The old items are removed only after the fetch succeeds. Each link type
                        // adds its source name and then its target name, so a name shared by
                        // several link types appears more than once, and Load selects its first
                        // occurrence.
                        uxRelationshipComboBox.Items.Clear();
                        foreach (LFLinkType linkType in linkCollection)
                        {
                            uxRelationshipComboBox.Items.Add(linkType.SourceName);
                            uxRelationshipComboBox.Items.Add(linkType.TargetName);
                        }


                    }
                }
                catch (Exception ex)
                {
                    // A failed connection or fetch is reported by a message box and by
                    // BaseProject.ShowErrorMessage, and the list is emptied.
                    string errMessage = String.Format(WorkflowErrors.ServerNotFound, proxy.ConnectionProfile.Server);
                    RtlMessageBox.ShowError(this.FindForm(), errMessage, BaseProject.Name);
                    BaseProject.ShowErrorMessage(errMessage, ex);
                    uxRelationshipComboBox.Items.Clear();
                }
            }
        }

        private void uxRelationshipComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // During Load this call does nothing, because isLoading is set.
            Save();
        }
    }
}
