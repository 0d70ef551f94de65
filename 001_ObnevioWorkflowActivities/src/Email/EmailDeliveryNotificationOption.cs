/*
 * Delivery notification choices for an email, numbered 0 to 5 with a display-name key each; they
 * are single choices rather than bit flags, since combining Delay, 1, with OnSuccess, 2, would
 * give 3, which is OnFailure.
 */
using System;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Email
{
    #region Email Enums
    #region EmailDeliveryNotificationOption Enum
    public enum EmailDeliveryNotificationOption
    {
        [SRDisplayName("Email_DeliveryNotificationOptions_None")]
        None = 0,
        [SRDisplayName("Email_DeliveryNotificationOptions_Delay")]
        Delay = 1,
        [SRDisplayName("Email_DeliveryNotificationOptions_OnSuccess")]
        OnSuccess = 2,
        [SRDisplayName("Email_DeliveryNotificationOptions_OnFailure")]
        OnFailure = 3,
        [SRDisplayName("Email_DeliveryNotificationOptions_Never")]
        Never = 4,
        [SRDisplayName("Email_DeliveryNotificationOptions_Always")]
        Always = 5
    }
    #endregion
    #endregion
}
