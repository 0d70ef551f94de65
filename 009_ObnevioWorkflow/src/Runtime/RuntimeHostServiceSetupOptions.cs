/*
 * Combinable flags choosing host services; for example, 5 is Persistence plus ServerServices.
 */
namespace Obnevio.Workflow.Runtime
{
    using System;

    [Flags]
    public enum RuntimeHostServiceSetupOptions
    {
        None = 0,
        Persistence = 1,
        Tracking = 2,
        ServerServices = 4
    }
}
