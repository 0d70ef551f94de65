using System;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The workflow database as the type kernel hands it out; 010's TypeKernelInitializer
    /// registers WorkflowDatabaseHelper for it.
    /// </summary>
    public interface IWorkflowDatabaseAccessor : IDisposable
    {
    }

    internal class WorkflowDatabaseHelper : DbHelper, IWorkflowDatabaseAccessor
    {
    }
}
