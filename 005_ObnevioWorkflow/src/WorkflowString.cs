namespace Obnevio.Workflow
{
    /// <summary>
    /// WFErr codes under the names the e-mail activity gives them.
    /// </summary>
    public static class WorkflowString
    {
        public const int ExportMaximumFileLimitExceeded = WFErr.MaximumFilesAttached;
    }
}
