/*
 * Read-only COM-visible pair of strings giving a workflow's name and its server.
 */
using System;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess
{
    [ComVisible(true)]
    [Guid("6EAD380A-D47C-4F89-BEB3-CE40C3CB464B")]
    public interface IProcessInformation
    {
        string WorkflowName { get; }
        string WorkflowServer {  get; }
    }
}
