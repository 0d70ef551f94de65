/*
 * Registers the server's service implementations in the default type kernel: three caching
 * handlers as singletons, the workflow database accessor through plain Register, then the
 * runtime's own types. Program calls this before InitializeService, so these mappings exist before
 * the server application initializes.
 */
using Obnevio.Workflow.Migration;

namespace Obnevio.Workflow
{
    public static class TypeKernelInitializer
    {
        /// <summary>
        /// Initialize the type kernel.
        /// </summary>
        public static void Initialize()
        {
            // Registrations go into the shared DefaultKernel, so code that resolves types from it
            // sees them.
            TypeKernel kernel = TypeKernel.DefaultKernel;

            //Caching

            kernel.RegisterSingleton<Obnevio.Workflow.Runtime.Caching.IWorkflowVersionCacheHandler,
                Obnevio.Workflow.Runtime.Caching.WorkflowVersionCacheHandler>();

            kernel.RegisterSingleton<Obnevio.Workflow.Runtime.Caching.IWorkflowAssemblyCacheHandler,
                Obnevio.Workflow.Runtime.Caching.WorkflowAssemblyCacheHandler>();

            kernel.RegisterSingleton<Obnevio.Workflow.Runtime.Caching.IServerCache,
                Obnevio.Workflow.Runtime.Caching.PrimaryServerCache>();

            //DatabaseHelper
            kernel.Register<Obnevio.Workflow.Database.IWorkflowDatabaseAccessor,
                Obnevio.Workflow.Database.WorkflowDatabaseHelper>();

            //Initialize runtime types.
            RuntimeTypeKernelInitializer.InitializeKernel(kernel);
        }
    }
}
