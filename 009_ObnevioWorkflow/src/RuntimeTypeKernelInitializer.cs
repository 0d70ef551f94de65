/*
 * Maps the business process database accessor interface and the entity and entity step stats cache
 * handler interfaces to concrete types in the given kernel. The two cache handlers go through
 * RegisterSingleton, while the accessor uses Register.
 */
using Obnevio.Workflow.Database;
using Obnevio.Workflow.Runtime.Caching;

namespace Obnevio.Workflow
{
    internal static class RuntimeTypeKernelInitializer
    {

        /// <summary>
        /// This function initialize the type kernel
        /// </summary>
        public static void InitializeKernel(Obnevio.TypeKernel kernel)
        {
            kernel.Register<IBusinessProcessDBAccessor, BusinessProcessDBHelper>();
            kernel.RegisterSingleton<IEntityStepStatsCacheHandler, Obnevio.Workflow.Runtime.Caching.EntityStepStatsCacheHandler>();
            kernel.RegisterSingleton<IEntityStatsCacheHandler, Obnevio.Workflow.Runtime.Caching.EntityStatsCacheHandler>();
        }


    }
}
