namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>The error codes under the names the distributed-processing validators give them: the WFErr codes of the same errors, as WER.ServerResourcesID names them.</summary>
    internal enum WorkflowErrorCode
    {
        /// <summary>The step uses the default server, and the workflow server names none.</summary>
        DpsRequired = WFErr.Dps_DefaultNotFound,

        /// <summary>The server the step names is not found.</summary>
        DpsMissing = WFErr.Dps_ServerNotFound,
    }
}
