/*
 * User selection modes numbered 0 to 3; None is the zero default.
 */
namespace Obnevio.Workflow.Activities.Routing
{
    public enum RoutingActivityUserSelectionOption
    {
        None = 0,
        SingleUser,
        FromToken,
        Initiator
    }
}
