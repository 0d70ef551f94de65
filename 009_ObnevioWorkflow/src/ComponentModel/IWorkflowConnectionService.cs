/*
 * Requests a connection reference by server and application name; ReleaseConnection later takes
 * that reference back.
 */
namespace Obnevio.Workflow.ComponentModel
{
    public interface IWorkflowConnectionService
    {
        WorkflowConnectionRef RequestConnection(string workflowServerName, string applicationName);
        
        void ReleaseConnection(WorkflowConnectionRef reference);
    }
}
