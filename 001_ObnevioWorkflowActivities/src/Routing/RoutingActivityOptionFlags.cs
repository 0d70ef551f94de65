/*
 * Combinable routing bits from 0x01 to 0x10; 0x05, for example, sets SpecifiedFolder and
 * RouteToGroupFolder.
 */
using System;

namespace Obnevio.Workflow.Activities.Routing
{
    [Flags]
    public enum RoutingActivityOptionFlags
    {
        None = 0,
        SpecifiedFolder = 0x01,
        RouteToUserFolders = 0x02,
        RouteToGroupFolder = 0x04,
        UseCustomFolders = 0x08,
        CleanupShortcut = 0x10,
    }
}
