/*
 * Access kinds a policy governs, each with a display-name key; View's key is ViewDetails, and
 * Unknown (3) has no key.
 */
namespace Obnevio.Workflow.BusinessProcess.Security
{
    public enum SecurityPolicyAccessType
    {
        [CommonWorkflowDisplayName("Start")]
        Start,
        [CommonWorkflowDisplayName("ViewDetails")]
        View,
        [CommonWorkflowDisplayName("Edit")]
        Edit,
        Unknown
    }
}
