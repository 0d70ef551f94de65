using System.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    //This class provides the implementation required to create a new 
    //WFSAPDFFormField process that will be communicating through this class.
    class PDFFormFieldTaskService : TaskRuntimeServiceBase, IPDFFormFieldService
    {
        private string taskType;

        public PDFFormFieldTaskService(ITaskRuntime runtime, string taskType) : base(runtime)
        {
            // Kept so the base class can identify which task type this service handles.
            this.taskType = taskType;
        }


        /// <summary>
        /// Gets a value identifying the type of task handled by this service.
        /// </summary>
        protected override string TaskType
        {
            get { return this.taskType; }
        }


    }
}
