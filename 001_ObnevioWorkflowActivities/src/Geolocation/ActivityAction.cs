using Obnevio.Workflow;

namespace Obnevio.Workflow.Activities.Geolocation
{
    public enum ActivityAction
    {
        // Must be first (default value)
        Assign = 0,
        Remove = 1
    }
}
