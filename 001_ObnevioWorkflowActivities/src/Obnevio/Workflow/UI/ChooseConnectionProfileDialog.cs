/*
 * Lists the connection profiles known to this machine, user profiles before system ones, with the
 * default profile preselected, and returns the one chosen. One further constructor preselects the
 * activity's own profile. The other also does that, then may replace the whole list with the
 * profiles attached to the workflow. OK is enabled only while a profile is selected.
 */
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.UI
{
    /// <summary>Lets the user pick one of the connection profiles of this machine (the user's, then the system's; the default profile chosen first).</summary>
    public class ChooseConnectionProfileDialog : AbstractDialogForm
    {
        private readonly ListBox uxProfiles = new ListBox();

        public ChooseConnectionProfileDialog()
        {
            this.Text = CommonWorkflowStrings.ConnectionProfiles;
            this.ClientSize = new System.Drawing.Size(320, 280);
            this.uxProfiles.SetBounds(12, 12, 296, 220);
            // The manager is disposed once the list is filled; the profiles stay in the list box.
            using (ConnectionProfileManager manager = new ConnectionProfileManager())
            {
                foreach (ConnectionProfile profile in manager.UserProfiles)
                    this.uxProfiles.Items.Add(profile);
                foreach (ConnectionProfile profile in manager.SystemProfiles)
                    this.uxProfiles.Items.Add(profile);
                // OK takes its starting state from this selection, so if the default profile is
                // not found and nothing is selected, OK starts disabled.
                this.uxProfiles.SelectedItem = manager.FindProfile(new ConnectionOptionsProvider().DefaultProfileName);
            }
            Button ok = new Button { Text = CommonWorkflowStrings.OK, Left = 152, Top = 245, DialogResult = DialogResult.OK, Enabled = this.uxProfiles.SelectedItem != null };
            Button cancel = new Button { Text = CommonWorkflowStrings.Cancel, Left = 233, Top = 245, DialogResult = DialogResult.Cancel };
            this.uxProfiles.SelectedIndexChanged += (s, e) => ok.Enabled = this.uxProfiles.SelectedItem != null;
            // Double-clicking a profile sets DialogResult to OK, which closes a modal dialog just
            // as pressing OK does.
            this.uxProfiles.DoubleClick += (s, e) => { if (this.uxProfiles.SelectedItem != null) this.DialogResult = DialogResult.OK; };
            this.Controls.AddRange(new Control[] { this.uxProfiles, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>The dialog with the activity's own profile selected, when it has one.</summary>
        public ChooseConnectionProfileDialog(IActivityProxyEx activity)
            : this()
        {
            IConnectionProfile owner = activity as IConnectionProfile;
            if (owner != null && owner.ConnectionProfile != null)
                this.uxProfiles.SelectedIndex = this.uxProfiles.FindStringExact(owner.ConnectionProfile.ToString());
        }

        /// <summary>With workflowProfilesOnly, the dialog lists only the profiles attached to the workflow of the root activity.</summary>
        public ChooseConnectionProfileDialog(IActivityProxyEx activity, bool workflowProfilesOnly)
            : this(activity)
        {
            IAttachedPropertyContainer root = activity as IAttachedPropertyContainer;
            // The list is replaced only when asked, and only when the activity itself holds
            // attached properties. Clearing discards the selection made by the previous
            // constructor.
            if (!workflowProfilesOnly || root == null)
                return;
            this.uxProfiles.Items.Clear();
            WorkflowConnectionProfileCollection profiles = root.GetProfiles(false);
            // When the workflow has no attached profiles, the list stays empty and nothing can be
            // chosen.
            if (profiles != null)
                foreach (WorkflowConnectionProfile profile in profiles)
                    this.uxProfiles.Items.Add(profile.GetProfile(null, null));
        }

        public ConnectionProfile SelectedConnectionProfile
        {
            // Null while nothing is selected, or when the selected item is not a
            // ConnectionProfile.
            get { return this.uxProfiles.SelectedItem as ConnectionProfile; }
        }
    }
}
