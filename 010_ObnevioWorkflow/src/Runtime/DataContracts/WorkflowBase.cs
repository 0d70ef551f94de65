namespace Obnevio.Workflow.Runtime.DataContracts
{
    /// <summary>Values the server's workflow operations share.</summary>
    public static class WorkflowBase
    {
        /// <summary>The version number that stands for a workflow's current (latest published) version.</summary>
        public const int WorkflowVersionCurrent = -1;
    }
}
