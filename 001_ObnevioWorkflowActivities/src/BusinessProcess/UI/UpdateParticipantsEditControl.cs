/*
 * Edits the participant updates of an UpdateParticipantsActivityProxy, limited to the roles of the
 * entity step bound through its StepReference binding. UpdateAddButton works out which of that
 * step's roles have no entry yet, enables the add button only when at least one remains, and picks
 * its caption. When no entity step is bound, it shows the no-participants label instead of the
 * list. InitializeDialog limits the participant dialog to the same step roles and blocks adding
 * new roles. GetHeight sizes the control to the label while it is visible and to the base list
 * otherwise.
 */
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    public partial class UpdateParticipantsEditControl : ParticipantsEditControl
    {
        public UpdateParticipantsEditControl()
        {
            InitializeComponent();
            ShowManageLink = false;

            // The label's height can change with its width, so any change in it resizes the whole
            // control.
            this.uxNoParticipantsSpecified.HeightChanged += new EventHandler<Obnevio.ChangedEventArgs<int>>(NoParticipantsSpecified_HeightChanged);
        }

        protected override void UpdateAddButton()
        {
            bool addButtonEnabled = false;
            // Becomes true as soon as the bound step has any participant, and then chooses between
            // the two captions used for a disabled button.
            bool reachedParticipantLimit = false;

            if (this.Context != null && !this.ReadOnly && this.Context.Instance is UpdateParticipantsActivityProxy)
            {
                ActivityBindingProxy stepBinding = ((UpdateParticipantsActivityProxy)this.Context.Instance).GetBinding("StepReference");

                if(stepBinding != null && stepBinding.BoundActivityProxy is EntityStepActivityProxy  )
                {
                    // if an entity step is bound, get its list of roles

                    EntityStepActivityProxy boundActivity = (EntityStepActivityProxy)stepBinding.BoundActivityProxy;

                    // collect the roles that the step contains
                    List<string> allowedRoles = new List<string>();
                    foreach (BusinessProcessParticipantProxy participant in boundActivity.Participants)
                    {
                        allowedRoles.Add(participant.InternalRoleId);
                        reachedParticipantLimit = true;
                    }

                    // don't include roles that already have an entry in this control if there is already an entry for that role
                    foreach(BusinessProcessParticipantProxy participant in ((UpdateParticipantsActivityProxy)this.Context.Instance).UpdatesToParticipants)
                    {
                        // Example: step roles A and B with an existing entry for A leave B, so the
                        // button is enabled; entries for both leave none, which disables it with
                        // the no-roles-remaining caption. Remove drops one occurrence per entry.
                        allowedRoles.Remove(participant.InternalRoleId);
                    }

                    uxNoParticipantsSpecified.Visible = false;

                    addButtonEnabled = allowedRoles.Count > 0;
                }
                else
                {
                    // No bound entity step means there is no role list to offer, so the label
                    // replaces the list.
                    uxNoParticipantsSpecified.Visible = true;

                    // unable to get list of roles that can be updated in the bound entity step
                    addButtonEnabled = false;
                }

                // Label visibility may have just changed, so the height is recomputed through
                // GetHeight.
                this.Height = this.GetHeight(this.Width);
            }

            // Without a context, or in read-only mode, the button stays disabled; read-only mode
            // still shows the update caption.
            if (addButtonEnabled || this.ReadOnly) // if read only mode display tooltip for the edit option
            {
                this.RecordList.AddButtonText = Resources.ParticipantsEditControl_UpdateParticipant;
            }
            else
            {
                this.RecordList.AddButtonText = reachedParticipantLimit ? Resources.ParticipantsEditControl_NoRolesRemaining : Resources.ParticipantsEditControl_NoRolesToUpdate;
            }

            this.RecordList.AddButtonEnabled = addButtonEnabled;
        }

        protected override void InitializeDialog(ParticipantOptionsDialog dialog, Obnevio.UI.RecordList.EditRecordEventArgs e)
        {
            dialog.ExcludeExistingRoles = true;
            dialog.Text = Resources.UpdateParticipant;
            dialog.AllowAddingRoles = false;
            dialog.HelpTopic = "Participants to Update (Update Participants)";

            if (this.Context != null && !this.ReadOnly && this.Context.Instance is UpdateParticipantsActivityProxy)
            {
                ActivityBindingProxy stepBinding = ((UpdateParticipantsActivityProxy)this.Context.Instance).GetBinding("StepReference");

                if (stepBinding != null && stepBinding.BoundActivityProxy is EntityStepActivityProxy)
                {
                    // if an entity step is bound, get its list of roles. 

                    EntityStepActivityProxy boundActivity = (EntityStepActivityProxy)stepBinding.BoundActivityProxy;

                    // show only the roles that the entity step contains
                    List<string> allowedRoles = new List<string>();
                    foreach (BusinessProcessParticipantProxy participant in boundActivity.Participants)
                    {
                        allowedRoles.Add(participant.InternalRoleId);
                    }
                    // Set only when an entity step is bound; otherwise AllowedRoleIDs is left as
                    // the dialog had it.
                    dialog.AllowedRoleIDs = allowedRoles.AsReadOnly();
                }
            }
        }

        public override int GetHeight(int proposedWidth)
        {
            if (this.uxNoParticipantsSpecified.Visible)
            {
                // While the label is visible it stands in for the list, so only its height counts.
                return uxNoParticipantsSpecified.GetHeight(proposedWidth);
            }
            return base.GetHeight(proposedWidth);
        }

        private void NoParticipantsSpecified_HeightChanged(object sender, Obnevio.ChangedEventArgs<int> e)
        {
            this.Height = this.GetHeight(this.Width);
        }
    }
}
