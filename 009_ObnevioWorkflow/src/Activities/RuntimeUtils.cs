/*
 * Resolves the holiday and runtime-host services for an activity, and static override properties
 * take priority over the services from the execution context.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.DocumentServices;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Runtime;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;



namespace Obnevio.Workflow.Activities
{
    public static class RuntimeUtils
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IHolidayService UnitTestHolidayService { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IWorkflowRuntimeHost UnitTestRuntimeHostService { get; set; }
        
        public static IHolidayService GetHolidayService(ActivityExecutionContext context)
        {
            // A non-null override is returned without asking the context. Because the property is
            // static, leaving it set affects every later call in the process.
            if(UnitTestHolidayService!= null)
            {
                return UnitTestHolidayService;
            }
            return context.GetService<IHolidayService>();
        }
        public static IWorkflowRuntimeHost GetRuntimeHost(ActivityExecutionContext context)
        {
            if(UnitTestRuntimeHostService!= null)
            {
                return UnitTestRuntimeHostService;
            }
            return context.GetService<IWorkflowRuntimeHost>();
        }
    }
}
