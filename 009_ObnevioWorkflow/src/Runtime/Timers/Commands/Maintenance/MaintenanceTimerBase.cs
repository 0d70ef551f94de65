using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime.Timers.Commands.Maintenance
{
    /// <summary>
    /// Base class for maintenance timers.
    /// </summary>
    public abstract class MaintenanceTimerBase : WorkflowTimerCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceTimerBase"/> class.
        /// </summary>
        public MaintenanceTimerBase(WorkflowServerTimerData data)
            : base(data)
        {
        }

    }
}
