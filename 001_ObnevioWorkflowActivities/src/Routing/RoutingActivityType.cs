/*
 * Three routing kinds numbered 0 to 2, with Folder as the default.
 */
namespace Obnevio.Workflow.Activities.Routing
{
    public enum RoutingActivityType
    {
        Folder = 0,
        User,
        Group,
    }
}
