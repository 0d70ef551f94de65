namespace Obnevio.Workflow
{
    /// <summary>The while loop's error codes as it names them: each is the <see cref="WFErr"/> code of the same error.</summary>
    public static class WorkflowAdapterEnum
    {
        public const int WhileLoopInvalidLimit = WFErr.InvalidMaxIterations;
        public const int MaxIterationsReached = WFErr.ActivityIterationLimitReached;
        public const int MaxIterationsReachedRuntime = WFErr.ActivityIterationLimitReached;
    }
}
