using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Collections;
using Obnevio.UI;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess.UI
{
    /// <summary>
    /// Edits an entity step's participants as records: the role is the title, how the participant is found the
    /// value; a participant is made or changed in a ParticipantOptionsDialog.
    /// </summary>
    public class ParticipantsEditControl : EditRecordControl
    {
        public ParticipantsEditControl()
        {
            RecordList.AddButtonText = Resources.ParticipantsEditControl_AddParticipant;
            RecordList.DefaultTitle = Resources.ParticipantsEditControl_DefaultTitle;
            RecordList.DefaultValues = new object[] { string.Empty };
            ShowManageLink = true;
        }

        /// <summary>Whether the dialog may add roles to the workflow; the update control turns it off.</summary>
        public bool ShowManageLink { get; set; }

        protected override Type ExpectedValueTypeInternal
        {
            get { return typeof(BusinessProcessParticipantProxyCollection); }
        }

        protected override void LoadInternal()
        {
            if (PreventLoad)
                return;
            PreventLoad = true;
            RecordList.ClearRecords();
            BusinessProcessParticipantProxyCollection participants = Value as BusinessProcessParticipantProxyCollection;
            if (participants != null)
                RecordList.AddRecordRange(participants.Select(p => new Pair<string, object[]>(p.RoleName, new object[] { p.TrusteeSummary })).ToArray(), participants.ToArray());
            PreventLoad = false;
            UpdateAddButton();
        }

        protected override void SaveInternal()
        {
            BusinessProcessParticipantProxyCollection participants = new BusinessProcessParticipantProxyCollection();
            foreach (RecordList.Record record in RecordList.Records)
                participants.Add((BusinessProcessParticipantProxy)record.Tag);
            Value = participants;
            UpdateAddButton();
        }

        /// <summary>Sets the add button after the participants changed; a step may name any role.</summary>
        protected virtual void UpdateAddButton()
        {
        }

        /// <summary>Sets up the dialog before it shows (a derived control narrows the roles).</summary>
        protected virtual void InitializeDialog(ParticipantOptionsDialog dialog, RecordList.EditRecordEventArgs e)
        {
        }

        protected override void OnEditRecord(RecordList.EditRecordEventArgs e)
        {
            BusinessProcessParticipantProxy participant = e.Action == RecordList.EditRecordSourceAction.Add
                ? new BusinessProcessParticipantProxy() : ((BusinessProcessParticipantProxy)e.RecordTag).Clone();
            List<string> otherRoles = RecordList.Records.Where(r => r.Tag != e.RecordTag || e.Action == RecordList.EditRecordSourceAction.Copy)
                .Select(r => ((BusinessProcessParticipantProxy)r.Tag).InternalRoleId).ToList();
            using (ParticipantOptionsDialog dialog = new ParticipantOptionsDialog((IActivityProxyEx)Context.Instance, participant, otherRoles))
            {
                dialog.AllowAddingRoles = ShowManageLink;
                dialog.ReadOnly = ReadOnly;
                InitializeDialog(dialog, e);
                e.Cancel = dialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK;
            }
            if (!e.Cancel)
            {
                e.NewTitle = participant.RoleName;
                e.NewValues = new object[] { participant.TrusteeSummary };
                e.NewRecordTag = participant;
            }
        }
    }
}
