/*
 * Out-of-office states Disabled, Enabled and Scheduled, numbered 0 to 2. Disabled is the default
 * value.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    public enum OutOfOfficeState
    {
        [Obnevio.Workflow.SRDisplayName("OutOfOfficeState_Disabled")]
        Disabled,
        [Obnevio.Workflow.SRDisplayName("OutOfOfficeState_Enabled")]
        Enabled,
        [Obnevio.Workflow.SRDisplayName("OutOfOfficeState_Scheduled")]
        Scheduled
    }
}
