/*
 * Makes the search task service available to the workflow runtime. SearchService ties the task
 * runtime to the "ObnevioSearch" task type. SearchExecutor adds a SearchService when the workflow
 * runtime is added, and again on demand when a requested service type is ISearchService or
 * implements it; for any other type it returns false.
 */
using System;
using System.Reflection;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    /// <summary>
    /// Searches repository for existing entry
    /// </summary>
    public class SearchExecutor : ObnevioTaskExecutorBase
    {
        /// <summary>
        /// Registers the search task service with the workflow runtime under the "ObnevioSearch"
        /// task type.
        /// </summary>
        internal class SearchService : TaskRuntimeServiceBase, ISearchService
        {
            public SearchService(ITaskRuntime runtime) : base(runtime)
            {
            }

            protected override string TaskType
            {
                // The task type string under which this service's tasks are handled.
                get { return "ObnevioSearch"; }
            }
        }

        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            if (typeof(ISearchService).IsAssignableFrom(taskServiceType))
            {
                // Returning true tells the caller that the missing service has now been supplied.
                runtime.AddService(new SearchService(Runtime));
                return true;
            }
            return false;
        }

        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            runtime.AddService(new SearchService(Runtime));
        }
    }
}
