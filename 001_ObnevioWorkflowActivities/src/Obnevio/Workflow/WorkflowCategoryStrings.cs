namespace Obnevio.Workflow
{
    /// <summary>
    /// Names of the toolbox categories, as CommonWorkflowCategoryAttribute looks them up in the common workflow strings.
    /// </summary>
    public static class WorkflowCategoryStrings
    {
        public const string CategoryInfoGathering = "CategoryInfoGathering";
    }
}
