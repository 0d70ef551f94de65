using Obnevio.Workflow;

namespace Obnevio.Workflow.Operations.Workflow.OperationHelpers
{
    // Implementers of this interface should 
    // be a subset of those used in CreateInstance operation
    // handler, such that it can be used to start a new workflow,
    // that is contained in the operation handler.
    internal interface IStartWorkflowOperation
    {
        /// <summary>
        /// Initialize must be called with the context before Run.
        /// </summary>
        void Initialize(StartWorkflowDirectlyContext context);
        void Run();
    }
}
