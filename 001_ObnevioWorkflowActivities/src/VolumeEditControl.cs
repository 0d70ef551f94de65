/*
 * Lets a workflow activity's property be set to a repository volume, either picked from a dropdown
 * or typed as free text that may hold tokens. When the control's context becomes an activity
 * proxy, it subscribes to that activity's property changes. It then loads the writable volumes
 * through the connection profile named by the activity's profile-id property, and a later change
 * to that property loads them again. Load copies the stored VolumeInformation into the combo box,
 * and Save writes the combo box back as either the selected entry or a new VolumeInformation built
 * from the typed text. A flag keeps selection events raised during a reload from saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using lf = Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities
{
    public class VolumeEditControl : EditPanelControlBase, Obnevio.ComponentModel.ISupportEditMenu
    {
        /// <summary>
        /// True only while RefreshVolumes rebuilds the items, so Volumes_SelectedIndexChanged skips
        /// Save during that time.
        /// </summary>
        private bool refreshingVolumes = false;
        /// <summary>
        /// Fixed first entry with id 0, put at the head of every successfully loaded list; because
        /// Load matches by Id, a stored value with id 0 selects it.
        /// </summary>
        private VolumeInformation parentFolderVolume;

        public VolumeEditControl()
            : base()
        {
            this.InitializeComponent();
            this.parentFolderVolume = new VolumeInformation(CommonWorkflowStrings.UseParentFolderVolume, 0);
            // Leaving the box saves whatever text was typed; entering it only adjusts the caret
            // when the box is disabled.
            this.uxVolumes.LostFocus += this.Volumes_LostFocus;
            this.uxVolumes.GotFocus += this.Volumes_GotFocus;
        }

        /// <summary>
        /// Matches the stored value to a list entry by Id only, not by name. When nothing matches,
        /// for example a typed name saved with id -99 or a volume absent from the current list, the
        /// selection is cleared and the name is shown as text. Any other value, null included,
        /// empties the box.
        /// </summary>
        public override void Load()
        {
            if (this.Value is VolumeInformation)
            {
                VolumeInformation currentValue = (VolumeInformation)this.Value;
                VolumeInformation selectedValue = null;
                foreach (VolumeInformation vol in this.uxVolumes.Items)
                {
                    if (vol.Id == currentValue.Id)
                    {
                        selectedValue = vol;
                        break;
                    }
                }
                this.uxVolumes.SelectedItem = selectedValue;
                if (selectedValue == null)
                {
                    this.uxVolumes.Text = currentValue.Name;
                }
            }
            else {
                this.uxVolumes.SelectedItem = null;
                this.uxVolumes.Text = String.Empty;
            }
        }

        /// <summary>
        /// A selected entry wins. Otherwise the typed text becomes a new VolumeInformation with id
        /// -99, but only when it differs from the stored name, so leaving focus without editing
        /// keeps the existing object and its id.
        /// </summary>
        public override void Save()
        {
            if (this.uxVolumes.SelectedItem != null)
            {
                this.Value = (VolumeInformation)this.uxVolumes.SelectedItem;
            }
            else if (this.Value == null || ((VolumeInformation)this.Value).Name != this.uxVolumes.Text)
            {
                this.Value = new VolumeInformation(this.uxVolumes.Text, -99);
            }
        }

        /// <summary>
        /// Redisplays the value after every change the base reports, including changes made by
        /// Save.
        /// </summary>
        protected override void OnValueChanged(Obnevio.ComponentModel.PropertyValueChangedEventArgs e)
        {
            base.OnValueChanged(e);
            this.Load();
        }

        /// <summary>
        /// Read by ConnectionProfile and compared in Activity_PropertyChanged, so overriding it
        /// changes both the lookup and the reload trigger.
        /// </summary>
        protected virtual string ProfileIdPropertyName
        {
            get { return "ProfileId"; }
        }

        /// <summary>
        /// Walks from the context's activity proxy to its root activity, reads the profile
        /// collection attached to the root, and looks up the profile whose Guid is stored in the
        /// activity's profile-id property. It returns null when there is no context, the instance
        /// is no activity proxy, the root holds no attached properties, or no profile has that id.
        /// </summary>
        protected ConnectionProfile ConnectionProfile
        {
            get
            {
                if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                {
                    IActivityProxyEx activity = (IActivityProxyEx)this.Context.Instance;
                    ICompositeActivityProxyEx root = activity.RootActivity;
                    if (root is IAttachedPropertyContainer)
                    {
                        WorkflowConnectionProfileCollection profiles = AttachedPropertyUtils.GetProfiles((IAttachedPropertyContainer)root, true);
                        Guid profileId = (Guid)activity.GetProperty(this.ProfileIdPropertyName);
                        WorkflowConnectionProfile profile = profiles.GetProfile(profileId);
                        if (profile != null)
                        {
                            return profile.GetProfile(null, null);
                        }
                    }
                }
                return null;
            }
        }

        private void RefreshVolumes()
        {
            this.RefreshVolumes(true);
        }

        /// <summary>
        /// Opens a session with the profile and lists the writable volumes after the parent-folder
        /// entry. It then rebuilds the combo box, keeping the previous choice when an entry with
        /// the same name and id is present. Without a profile, the items are dropped but the typed
        /// text stays.
        /// </summary>
        private void RefreshVolumes(bool preserveValue)
        {
            ConnectionProfile profile = this.ConnectionProfile;
            if (profile != null)
            {
                List<VolumeInformation> volumeList = new List<VolumeInformation>();
                volumeList.Add(this.parentFolderVolume);
                ConnectionInfo conn = profile.ToConnectionInfo();
                try
                {
                    // The finally block resets the cursor on the error path too.
                    Cursor.Current = Cursors.WaitCursor;
                    // The using block closes the session before the combo box is touched.
                    using (lf.LFConnection session = lf.LFConnection.OpenConnection(conn, conn.Version))
                    {
                        lf.LFDatabase database = session.Repository;
                        lf.LFCollection<lf.LFVolume> volumes = database.GetWritableVolumes();
                        foreach (lf.LFVolume volume in volumes)
                        {
                            volumeList.Add(new VolumeInformation(volume.Name, volume.ID));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Clearing also drops the parent-folder entry, so a failed load leaves the box
                    // with no items at all.
                    volumeList.Clear();
                    ShortErrorDialog.ShowDialog(ex, this);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
                // Captured before Items.Clear, which discards both the selection and the text.
                VolumeInformation oldValue = (VolumeInformation)this.uxVolumes.SelectedItem;
                string oldInputText = this.uxVolumes.Text;
                this.refreshingVolumes = true;
                this.uxVolumes.Items.Clear();
                bool match = false;
                foreach (VolumeInformation volume in volumeList)
                {
                    this.uxVolumes.Items.Add(volume);
                    // Both name and id must match here, which is stricter than Load's match by id
                    // alone.
                    if (oldValue != null && volume.Name == oldValue.Name && volume.Id == oldValue.Id)
                    {
                        this.uxVolumes.SelectedItem = volume;
                        match = true;
                    }
                }
                if (!match)
                {
                    // With no previous selection, the typed text, possibly a token, is put back
                    // after Items.Clear erased it.
                    if (oldValue == null)
                    {
                        this.uxVolumes.Text = oldInputText;
                    }
                    else
                    {
                        // A kept selection that is missing from the new list falls back to the
                        // first real volume (index 1), or to the parent-folder entry (index 0)
                        // when the repository returned no volumes. When the load failed the list
                        // is empty and the kept volume is shown as text, as Load shows an unlisted
                        // value, so the Save below keeps it.
                        if (this.uxVolumes.Items.Count > 0)
                        {
                            this.uxVolumes.SelectedIndex = this.uxVolumes.Items.Count > 1 ? 1 : 0;
                        }
                        else
                        {
                            this.uxVolumes.Text = oldValue.Name;
                        }
                    }
                }
                this.refreshingVolumes = false;
                // Runs after the flag is cleared, pushing the fallback selection into Value.
                // Example: old selection Archive/7 is no longer listed and the list holds the
                // parent entry plus two volumes, so index 1 is selected and saved.
                if (preserveValue)
                {
                    this.Save();
                }
            }
            else {
                // clear disconnected volumes
                string rememberText = this.uxVolumes.Text;
                // Clearing the items also clears the text, so the remembered text is written back.
                this.uxVolumes.Items.Clear();
                this.uxVolumes.Text = rememberText;
            }
        }

        #region EditPanel Methods
        /// <summary>
        /// Focuses the combo box with all its text selected, but only while it is enabled.
        /// </summary>
        public override void EditProperty()
        {
            if (this.uxVolumes.Enabled)
            {
                this.uxVolumes.SelectAll();
                this.uxVolumes.Select();
            }
        }

        /// <summary>
        /// Opens the list; when it closes, the handler moves editing to the next property.
        /// </summary>
        public override void EditValue()
        {
            this.uxVolumes.DroppedDown = true;
            // The designer already attaches this handler; detaching first keeps a single
            // subscription, so the handler runs once per close and does not pile up across calls.
            this.uxVolumes.DropDownClosed -= new EventHandler(this.uxVolumesCombobox_DropDownClosed);
            this.uxVolumes.DropDownClosed += new EventHandler(this.uxVolumesCombobox_DropDownClosed);
        }
        #endregion

        #region ControlWithTokens Methods
        /// <summary>
        /// The token container mirrors the read-only state so its token menu follows the control.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxVolumesContainer.ReadOnly = this.ReadOnly;
        }

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old activity to the new one
        /// around the base assignment, so only the current activity can trigger reloads. Volumes
        /// load only when the new instance is an activity proxy, while tokens are refreshed on
        /// every context change.
        /// </summary>
        public override ITypeDescriptorContext Context
        {
            get
            {
                return base.Context;
            }
            set
            {
                if (this.Context != value)
                {
                    if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                    {
                        IActivityProxyEx activity = (IActivityProxyEx)this.Context.Instance;
                        if (activity != null)
                        {
                            activity.PropertyChanged -= this.Activity_PropertyChanged;
                        }
                    }
                    base.Context = value;
                    if (this.Context != null && this.Context.Instance is IActivityProxyEx)
                    {
                        IActivityProxyEx activity = (IActivityProxyEx)this.Context.Instance;
                        if (activity != null)
                        {
                            activity.PropertyChanged += this.Activity_PropertyChanged;
                        }
                        this.RefreshVolumes();
                    }
                    this.RefreshContext();
                }
            }
        }

        /// <summary>
        /// Removes the previous activity's tokens before offering the current activity's, so tokens
        /// never mix across contexts.
        /// </summary>
        public override void RefreshContext()
        {
            base.RefreshContext();
            this.uxVolumesContainer.ClearProxyTokens();
            if (this.Context != null && this.Context.Instance is IActivityProxyEx)
            {
                this.uxVolumesContainer.SetProxyTokens((IActivityProxyEx)this.Context.Instance);
            }
        }

        private void uxVolumesCombobox_DropDownClosed(object sender, EventArgs e)
        {
            this.SelectNextProperty();
        }
        #endregion

        #region Event Handlers
        private void Volumes_LostFocus(object sender, EventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// With SelectionLength at 0, SelectedText is empty, so the caret goes to position 0 and no
        /// text shows as highlighted.
        /// </summary>
        private void Volumes_GotFocus(object sender, EventArgs e)
        {
            if (!this.uxVolumes.Enabled)
            {
                this.uxVolumes.SelectionLength = 0;
                this.uxVolumes.SelectionStart = this.uxVolumes.SelectedText.Length;
            }
        }

        /// <summary>
        /// Selections made by the user save at once; those made while RefreshVolumes rebuilds the
        /// list are ignored.
        /// </summary>
        private void Volumes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.refreshingVolumes)
            {
                this.Save();
            }
        }

        /// <summary>
        /// Inserts the chosen token at the caret, refocuses the box, and saves right away so the
        /// token reaches Value without waiting for focus loss.
        /// </summary>
        private void uxVolumesTokensMenu_TokenSelected(object sender, HandledEventArgs<ControlWithTokens.TokenListMenuItem> e)
        {
            ControlWithTokens.InsertTokenIntoComboBox(this.uxVolumes, e.Value.Value.ToString());
            this.uxVolumes.Focus();
            e.Handled = true;
            this.Save();
        }

        /// <summary>
        /// Only a change of the profile-id property reloads the volume list.
        /// </summary>
        private void Activity_PropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == this.ProfileIdPropertyName)
            {
                this.RefreshVolumes();
            }
        }
        #endregion

        #region ISupportEditMenu
        /// <summary>
        /// Every edit-menu query and command is forwarded to the combo box's text editing.
        /// </summary>
        public bool CanUndo()
        {
            return this.uxVolumes.CanUndo();
        }

        public bool CanRedo()
        {
            return this.uxVolumes.CanRedo();
        }

        public bool CanCut()
        {
            return this.uxVolumes.CanCut();
        }

        public bool CanCopy()
        {
            return this.uxVolumes.CanCopy();
        }

        public bool CanPaste()
        {
            return this.uxVolumes.CanPaste();
        }

        public bool CanDelete()
        {
            return this.uxVolumes.CanDelete();
        }

        public bool CanSelectAll()
        {
            return this.uxVolumes.CanSelectAll();
        }

        public void Undo()
        {
            this.uxVolumes.Undo();
        }

        public void Redo()
        {
            this.uxVolumes.Redo();
        }

        public void Cut()
        {
            this.uxVolumes.Cut();
        }

        public void Copy()
        {
            this.uxVolumes.Copy();
        }

        public void Paste()
        {
            this.uxVolumes.Paste();
        }

        public void Delete()
        {
            this.uxVolumes.Delete();
        }

        public void SelectAll()
        {
            this.uxVolumes.SelectAll();
        }
        #endregion

        #region Windows Forms Designer generated code
        private System.ComponentModel.IContainer components;
        private LfComboBox uxVolumes;
        private Workflow.UI.ControlWithTokensMenu uxVolumesContainer;

        /// <summary>
        /// Disposes designer components when disposing is true, then the base releases the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the combo box inside the token container; DropDown style allows free text besides
        /// list entries.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VolumeEditControl));
            this.uxVolumes = new LfComboBox();
            this.uxVolumesContainer = new Workflow.UI.ControlWithTokensMenu();
            this.uxVolumesContainer.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.uxVolumes, "uxVolumes");
            this.uxVolumes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.uxVolumes.FormattingEnabled = true;
            this.uxVolumes.Name = "uxVolumes";
            this.uxVolumes.UseInternalContextMenu = true;
            this.uxVolumes.SelectedIndexChanged += new System.EventHandler(this.Volumes_SelectedIndexChanged);
            this.uxVolumes.DropDownClosed += new System.EventHandler(this.uxVolumesCombobox_DropDownClosed);
            this.uxVolumesContainer.BackColor = System.Drawing.Color.Transparent;
            this.uxVolumesContainer.Controls.Add(this.uxVolumes);
            resources.ApplyResources(this.uxVolumesContainer, "uxVolumesContainer");
            this.uxVolumesContainer.InputControl = this.uxVolumes;
            this.uxVolumesContainer.Name = "uxVolumesContainer";
            this.uxVolumesContainer.RightToLeftLayout = false;
            this.uxVolumesContainer.ShowTokenButton = false;
            this.uxVolumesContainer.ShowTokenDialogItem = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.uxVolumesContainer);
            this.MaximumSize = new System.Drawing.Size(400, 250);
            this.MinimumSize = new System.Drawing.Size(152, 0);
            this.Name = "VolumeEditControl";
            this.uxVolumesContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
