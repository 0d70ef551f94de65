/*
 * A modal dialog that edits one participant in place. OnLoad fills the role list from the root
 * activity's process roles, filtered by the allowed ids and, when asked, by the other
 * participants' roles, then shows the participant's current role, method, name and lookup binding.
 * The chosen method decides which of the name box and the lookup binding is visible. Closing with
 * OK runs Store, which writes the inputs into the participant; when it returns false, the close is
 * cancelled. ExcludeExistingRoles, AllowAddingRoles and AllowedRoleIDs are read in OnLoad, so they
 * must be set before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>
    /// Edits one participant of an entity step: its role (one of the workflow's process roles, or a new one where
    /// allowed), and the user: the initiator, a name, or a user that an earlier activity looked up.
    /// </summary>
    public class ParticipantOptionsDialog : AbstractDialogForm
    {
        private readonly IActivityProxyEx activity;
        private readonly BusinessProcessParticipantProxy participant;
        /// <summary>
        /// Role ids, matched against each process role's internal id when ExcludeExistingRoles is
        /// set.
        /// </summary>
        private readonly ICollection<string> otherRoles;
        private readonly ComboBox uxRole = new ComboBox { Dock = DockStyle.Top };
        private readonly ComboBox uxMethod = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox uxName = new TextBox { Dock = DockStyle.Top };
        /// <summary>
        /// Only lookup-trustee bindings can be chosen.
        /// </summary>
        private readonly BindingControl uxLookup = new BindingControl { Dock = DockStyle.Top, AllowedBindingTypes = new[] { typeof(LookupTrustee) } };
        private readonly Button uxOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };

        /// <param name="otherRoles">The role ids of the step's other participants.</param>
        public ParticipantOptionsDialog(IActivityProxyEx activity, BusinessProcessParticipantProxy participant, ICollection<string> otherRoles)
        {
            this.activity = activity;
            this.participant = participant;
            this.otherRoles = otherRoles;
            // The lookup binding offers what is bound relative to the edited step.
            this.uxLookup.Context = activity;
            this.uxMethod.Items.AddRange(Enum.GetValues(typeof(ParticipantLookupMethod)).Cast<object>().ToArray());
            this.uxMethod.SelectedIndexChanged += (s, e) => ShowMethod();
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = cancel.Height };
            buttons.Controls.AddRange(new Control[] { this.uxOK, cancel });
            // Top-docked controls stack in reverse: role first, then method, name and lookup, with
            // the button panel docked at the bottom.
            this.Controls.AddRange(new Control[] { this.uxLookup, this.uxName, this.uxMethod, this.uxRole, buttons });
            this.AcceptButton = this.uxOK;
            this.CancelButton = cancel;
            // Closing with Cancel, or by any other result, skips Store and leaves the participant
            // untouched.
            this.FormClosing += (s, e) => { if (this.DialogResult == DialogResult.OK) e.Cancel = !Store(); };
        }

        /// <summary>The roles of the step's other participants are not offered.</summary>
        public bool ExcludeExistingRoles { get; set; }

        /// <summary>A role name that the workflow does not hold yet may be typed; it is added to the workflow's roles.</summary>
        public bool AllowAddingRoles { get; set; }

        /// <summary>When set, only these roles (by internal id) are offered.</summary>
        public ReadOnlyCollection<string> AllowedRoleIDs { get; set; }

        private WorkflowProcessRoleCollection Roles(bool create)
        {
            // Roles are an attached property of the workflow's root activity; with no activity, or
            // a root that is not a container, there are none.
            IAttachedPropertyContainer root = this.activity == null ? null : this.activity.RootActivity as IAttachedPropertyContainer;
            // OnLoad passes false here and Store passes AllowAddingRoles, so the collection is
            // requested with create set only when roles may be added.
            return root == null ? null : root.GetProcessRoles(create);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A drop-down accepts typed text only when roles may be added; otherwise the choice is
            // limited to the listed roles.
            this.uxRole.DropDownStyle = AllowAddingRoles ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            IEnumerable<WorkflowProcessRole> roles = Roles(false) ?? Enumerable.Empty<WorkflowProcessRole>();
            foreach (WorkflowProcessRole role in roles)
                if ((AllowedRoleIDs == null || AllowedRoleIDs.Contains(role.InternalId)) && !(ExcludeExistingRoles && this.otherRoles.Contains(role.InternalId)))
                    this.uxRole.Items.Add(role.Name);
            this.uxRole.Text = this.participant.RoleName;
            this.uxMethod.SelectedItem = this.participant.Method;
            this.uxName.Text = this.participant.CustomTrusteeName;
            this.uxLookup.Binding = this.participant.ParticipantProxy;
            ShowMethod();
        }

        protected override void OnReadOnlyChanged()
        {
            base.OnReadOnlyChanged();
            this.uxRole.Enabled = this.uxMethod.Enabled = this.uxName.Enabled = this.uxOK.Enabled = !ReadOnly;
            this.uxLookup.ReadOnly = ReadOnly;
        }

        private void ShowMethod()
        {
            // Equals on the boxed item means a null selection matches neither method, so both
            // inputs hide.
            this.uxName.Visible = Equals(this.uxMethod.SelectedItem, ParticipantLookupMethod.ByName);
            this.uxLookup.Visible = Equals(this.uxMethod.SelectedItem, ParticipantLookupMethod.FromActivity);
        }

        /// <summary>Writes the choices into the participant; false (and the dialog stays) when no role is named.</summary>
        private bool Store()
        {
            // The typed name is trimmed; blank text returns false and the dialog stays open.
            string name = this.uxRole.Text.Trim();
            if (name.Length == 0)
                return false;
            WorkflowProcessRoleCollection roles = Roles(AllowAddingRoles);
            // Names match without regard to case, so " manager " finds an existing role named
            // Manager, and that role's spelling is stored.
            WorkflowProcessRole role = roles == null ? null : roles.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (role == null && roles != null && AllowAddingRoles)
            {
                // When no role matches and adding is allowed, a new role with a fresh GUID id is
                // added to the workflow's collection before anything else is checked.
                role = new WorkflowProcessRole { Name = name, InternalId = Guid.NewGuid().ToString() };
                roles.Add(role);
            }
            // With no matching role, the typed name is kept and the role id is null.
            this.participant.RoleName = role == null ? name : role.Name;
            this.participant.InternalRoleId = role == null ? null : role.InternalId;
            this.participant.Method = (ParticipantLookupMethod)this.uxMethod.SelectedItem;
            // The input of the method not chosen is stored as null, so the participant keeps only
            // the chosen method's data.
            this.participant.CustomTrusteeName = this.participant.Method == ParticipantLookupMethod.ByName ? this.uxName.Text : null;
            this.participant.ParticipantProxy = this.participant.Method == ParticipantLookupMethod.FromActivity ? this.uxLookup.Binding : null;
            // For FromActivity the dialog also stays open until a lookup binding is chosen, even
            // though the participant has already been written by then.
            return this.participant.Method != ParticipantLookupMethod.FromActivity || this.participant.ParticipantProxy != null;
        }
    }
}
