/*
 * Condition targets numbered 0 to 3; None carries no display-name key, unlike the other three
 * members.
 */
namespace Obnevio.Workflow.Activities.Routing
{
    public enum RoutingActivityConditionTarget
    {
        None = 0,
        [SRDisplayName("InputEntryConditionTarget")]
        InputEntry,
        [SRDisplayName("DestinationTargetConditionTarget")]
        DestinationTarget,
        [SRDisplayName("DestinationFolderConditionTarget")]
        Destination
    }
}
