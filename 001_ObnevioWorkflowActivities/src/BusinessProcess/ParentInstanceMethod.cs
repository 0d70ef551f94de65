namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public enum ParentInstanceMethod
    {
        // Must be set first (default value)
        AutoDetect = 0,

        None = 1,

        Activity = 2,

        Custom = 3,
    }
}
