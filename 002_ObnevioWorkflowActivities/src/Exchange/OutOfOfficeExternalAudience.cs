/*
 * Out-of-office external audience settings None, Known and All, numbered 0 to 2 in that order.
 * None is the default value.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    public enum OutOfOfficeExternalAudience
    {
        [Obnevio.Workflow.SRDisplayName("OutOfOfficeExternalAudience_None")]
        None,
        [Obnevio.Workflow.SRDisplayName("OutOfOfficeExternalAudience_Known")]
        Known,
        [Obnevio.Workflow.SRDisplayName("OutOfOfficeExternalAudience_All")]
        All
    }
}
