using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The subsystem that indexes published workflow definitions in a search catalog and searches
    /// them (console "fse" commands, the SearchWorkflowDefinitions operation). A server without
    /// such a subsystem does not support definition search.
    /// </summary>
    public interface IFSESystem
    {
        void IndexAllWorkflows();

        void IndexWorkflow(int workflowId);

        void CreateCatalog(string catalogName);

        List<WorkflowCategoryData> SearchDefinitions(string query);
    }
}
