/*
 * Two-valued choice with No as 0, so default(NoYes) is No.
 */
namespace Obnevio.Workflow.Activities.Exchange
{
    public enum NoYes
    {
        [Obnevio.Workflow.CommonWorkflowDisplayName("No")]
        No,
        [Obnevio.Workflow.CommonWorkflowDisplayName("Yes")]
        Yes
    }
}
