/*
 * Two enums choose who gets invitations for an Exchange appointment: one for creating it, and one
 * for updates that adds two "changed" modes. Members with the same meaning share an SRDisplayName
 * key.
 */
using Obnevio.Workflow;


namespace Obnevio.Workflow.Activities.Exchange
{
    public enum ExchangeAppointmentSendInvitationsMode
    {
        [SRDisplayName("ExchangeInvitationMode_SendToNone")]
        SendToNone,

        [SRDisplayName("ExchangeInvitationMode_SendToAll")]
        SendOnlyToAll,

        [SRDisplayName("ExchangeInvitationMode_SendToAllAndSave")]
        SendToAllAndSaveCopy
    }

    /// <summary>
    /// The numeric values do not match the enum above. SendToAllAndSaveCopy is 2 there but 3 here,
    /// so casting between the two by integer would pick the wrong member.
    /// </summary>
    public enum ExchangeAppointmentSendInvitationsModeForUpdate
    {
        [SRDisplayName("ExchangeInvitationMode_SendToNone")]
        SendToNone,

        [SRDisplayName("ExchangeInvitationMode_SendToAll")]
        SendOnlyToAll,

        [SRDisplayName("ExchangeInvitationMode_SendToChanged")]
        SendOnlyToChanged,

        [SRDisplayName("ExchangeInvitationMode_SendToAllAndSave")]
        SendToAllAndSaveCopy,

        [SRDisplayName("ExchangeInvitationMode_SendToChangedAndSave")]
        SendToChangedAndSaveCopy
    }
}
