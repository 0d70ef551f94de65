namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Reasons that carry a meaning beyond their text. A workflow that is ended normally is
    /// terminated like any other; its reason starts with a marker that says it completed.
    /// </summary>
    public static class TrackSpecialItem
    {
        /// <summary>Starts the reason of a workflow that ended normally.</summary>
        public const string CompletedWorkflowMarker = "~completed~";

        /// <summary>The reason marked as the reason of a completed workflow; an empty reason stays empty.</summary>
        public static string CreateCompletedWorkflowReason(string reason)
        {
            return string.IsNullOrEmpty(reason) ? reason : CompletedWorkflowMarker + reason;
        }
    }
}
