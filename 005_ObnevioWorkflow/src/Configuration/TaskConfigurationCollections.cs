using Obnevio.Configuration;

namespace Obnevio.Workflow.Configuration
{
    /// <summary>
    /// Represents a collection of <see cref="TaskExecutorElement" />.
    /// </summary>
    public class TaskExecutorCollection : ElementCollection<TaskExecutorElement>
    {
        /// <summary>
        /// Initializes a new instance of the TaskExecutorCollection class.
        /// </summary>
        public TaskExecutorCollection()
            : base() { }
    }
    /// <summary>
    /// Represents a collection of <see cref="TaskRuntimeElement" />.
    /// </summary>
    public class TaskRuntimeCollection : ElementCollection<TaskRuntimeElement>
    {
        /// <summary>
        /// Initializes a new instance of the TaskRuntimeCollection class.
        /// </summary>
        public TaskRuntimeCollection()
            : base() { }
    }
}
