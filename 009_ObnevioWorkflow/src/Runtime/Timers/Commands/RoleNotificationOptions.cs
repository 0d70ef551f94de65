using System;

namespace Obnevio.Workflow.Runtime.Timers.Commands
{
    /// <summary>Which pending steps the participants of a business process role are told about (the role's RoleFlags).</summary>
    [Flags]
    internal enum RoleNotificationOptions
    {
        None = 0,
        Pending = 1,
        AtRisk = 2,
        Overdue = 4
    }
}
