namespace Obnevio.Workflow.Operations
{
    /// <summary>The error numbers the server's operations raise through WER, each on the WFErr message it stands for.</summary>
    public enum LFErrorCodes
    {
        WorkflowNotFound = WFErr.WorkflowDoesNotExist,
        NoAccessToWorkflowCreation = WFErr.AccessIsDenied_StartWorkflow,
        WorkflowNotLicensedToSupportFSE = WFErr.ObnevioServerIsNotLicensed,
    }
}
