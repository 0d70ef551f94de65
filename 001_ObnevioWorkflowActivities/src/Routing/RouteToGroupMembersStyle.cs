/*
 * Group routing style; the DefaultValue attribute marks None, the zero value, as default.
 */
namespace Obnevio.Workflow.Activities.Routing
{
    [System.ComponentModel.DefaultValue(RouteToGroupMembersStyle.None)]
    public enum RouteToGroupMembersStyle
    {
        None = 0,
        RoundRobin,
        All,
    }
}
