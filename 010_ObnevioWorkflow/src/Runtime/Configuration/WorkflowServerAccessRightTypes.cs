using System;

namespace Obnevio.Workflow.Runtime.Configuration.ObjectAccess
{
    /// <summary>
    /// What a caller may do with one workflow or template on the server.
    /// </summary>
    [Flags]
    public enum WorkflowServerAccessRightTypes : uint
    {
        View = 0x1,
        Edit = 0x2,
    }
}
