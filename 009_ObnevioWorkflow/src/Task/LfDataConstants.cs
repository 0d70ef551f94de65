namespace Obnevio.Workflow.Task
{
    /// <summary>
    /// The keys under which an error's data names the workflow it happened in.
    /// </summary>
    public static class LfDataConstants
    {
        public const string WorkflowId = "WorkflowId";
        public const string WorkflowName = "WorkflowName";
        public const string WorkflowVersion = "WorkflowVersion";
        public const string ProcessId = "ProcessId";
    }
}
