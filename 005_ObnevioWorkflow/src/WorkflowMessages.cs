namespace Obnevio.Workflow
{
    /// <summary>
    /// WFErr codes under the names the records-management designers give them.
    /// </summary>
    public static class WorkflowMessages
    {
        public const int RecordsManagementMethodsAreNotSupported = WFErr.RecordsManagementMethodsAreNotSupported;
    }
}
