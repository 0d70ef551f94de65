using Obnevio.Workflow.Runtime.Systems.Tasks;

namespace Obnevio.Workflow.Activities.Xml.Runtime
{
    /// <summary>
    /// Provides the internal implementation of the XML activity service.
    /// </summary>
    internal class XmlActivityTaskService : TaskRuntimeServiceBase, IXmlActivityTaskService
    {
        /// <summary>
        /// The task type is fixed at construction and returned unchanged by TaskType, so one
        /// service instance serves exactly one task type.
        /// </summary>
        private string taskType;

        public XmlActivityTaskService(ITaskRuntime runtime, string taskType)
          : base(runtime)
        {
            this.taskType = taskType;
        }

        protected override string TaskType => this.taskType;
    }
}
