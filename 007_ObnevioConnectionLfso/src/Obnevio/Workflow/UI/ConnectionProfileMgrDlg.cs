/*
 * Dialog that lists the profiles held by its own ConnectionProfileManager and lets the user add,
 * edit and remove them. Every change is made on the manager first, and then the list is rebuilt
 * from the manager's current collections. Clicking OK calls manager.Save; Cancel closes the dialog
 * without saving. Disposing the dialog disposes the manager.
 */
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI;

namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The connection profiles of this machine (the user's, then the shared ones): a new profile
    /// (the user's), one edited or removed in ConnectionProfileEditor's way; OK saves them all.
    /// </summary>
    public class ConnectionProfileMgrDlg : AbstractDialogForm
    {
        /// <summary>
        /// The dialog owns this manager: it is created per dialog instance and released in Dispose.
        /// </summary>
        private readonly ConnectionProfileManager manager = new ConnectionProfileManager();
        /// <summary>
        /// The list holds ConnectionProfile objects themselves. The handlers read SelectedItem with
        /// as, so when nothing is selected they pass null.
        /// </summary>
        private readonly ListBox uxProfiles = new ListBox { Dock = DockStyle.Fill };

        public ConnectionProfileMgrDlg()
        {
            this.Text = CommonWorkflowStrings.ConnectionProfiles;
            this.ClientSize = new Size(420, 280);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 100 };
            Button add = new Button { Text = "Add" }, edit = new Button { Text = "Edit" }, remove = new Button { Text = "Remove" };
            // Because the button has a DialogResult, clicking it sets the form's result and closes
            // a modal dialog once the Click handlers have run, so Save runs before the dialog
            // closes.
            Button ok = new Button { Text = CommonWorkflowStrings.OK, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { add, edit, remove, ok, cancel });
            this.Controls.Add(this.uxProfiles);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            // null tells Edit to create a new user profile.
            add.Click += (s, e) => this.Edit(null);
            // With no selection, SelectedItem is null, so Edit also opens the editor for a new
            // profile.
            edit.Click += (s, e) => this.Edit(this.uxProfiles.SelectedItem as ConnectionProfile);
            this.uxProfiles.DoubleClick += (s, e) => this.Edit(this.uxProfiles.SelectedItem as ConnectionProfile);
            remove.Click += (s, e) => this.Remove(this.uxProfiles.SelectedItem as ConnectionProfile);
            // Saving happens only here. Changes made before Cancel are not saved by this dialog.
            ok.Click += (s, e) => this.manager.Save();
            this.FillProfiles();
        }

        private bool IsSystemProfile(ConnectionProfile profile)
        {
            // Only the manager's SystemProfiles collection is searched, and null is never treated
            // as a system profile.
            return profile != null && this.manager.SystemProfiles.Contains(profile);
        }

        private void FillProfiles()
        {
            // The list is rebuilt in full after each change, which also clears the current
            // selection.
            this.uxProfiles.Items.Clear();
            foreach (ConnectionProfile profile in this.manager.UserProfiles)
                this.uxProfiles.Items.Add(profile);
            foreach (ConnectionProfile profile in this.manager.SystemProfiles)
                this.uxProfiles.Items.Add(profile);
            // A profile added here is kept by the manager apart from the ones read until OK saves them.
            foreach (ConnectionProfile profile in this.manager.AddedUserProfiles)
                this.uxProfiles.Items.Add(profile);
            // The resulting order is: existing user profiles, existing system profiles, added user
            // profiles, added system profiles.
            foreach (ConnectionProfile profile in this.manager.AddedSystemProfiles)
                this.uxProfiles.Items.Add(profile);
        }

        /// <summary>Edits the profile (a new user profile for null) and keeps the change.</summary>
        private void Edit(ConnectionProfile profile)
        {
            // This is decided before the editor opens. The same value sets the editor's mode and
            // chooses the update call afterwards.
            bool system = this.IsSystemProfile(profile);
            using (ConnectionProfileEditor editor = new ConnectionProfileEditor(this.manager, system) { Profile = profile })
            {
                // Any result other than OK leaves the manager unchanged and skips the refill.
                if (editor.ShowDialogRtl(this) != DialogResult.OK)
                    return;
                // editor.Profile, as it stands after the editor closes, is what gets added or
                // updated.
                if (profile == null)
                    this.manager.AddUserProfile(editor.Profile);
                else if (system)
                    this.manager.UpdateSystemProfile(editor.Profile);
                else
                    this.manager.UpdateUserProfile(editor.Profile);
            }
            this.FillProfiles();
        }

        private void Remove(ConnectionProfile profile)
        {
            // With no selection, Remove does nothing.
            if (profile == null)
                return;
            // The same SystemProfiles test chooses between system and user removal.
            if (this.IsSystemProfile(profile))
                this.manager.RemoveSystemProfile(profile);
            else
                this.manager.RemoveUserProfile(profile);
            this.FillProfiles();
        }

        protected override void Dispose(bool disposing)
        {
            // The manager is released only on an explicit Dispose, not during finalization.
            if (disposing)
                this.manager.Dispose();
            base.Dispose(disposing);
        }
    }
}
