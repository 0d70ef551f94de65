using System.Collections.Generic;

using Obnevio.Project.TaskScheduler;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Runtime.Timers
{
    /// <summary>
    /// Constructs and updates the runtime implementations of <see cref="TimerAction"/>s associated to scheduled workflow timers.
    /// </summary>
    /// <remarks>
    /// The main intent of this interface is to generate a mapping for the types defined in Workflow Server database to the timer actions to use within
    /// Workflow, decoupling the dependency on custom scheduling frameworks in to one place.
    /// </remarks>
    public interface ITimerActionFactory
    {
        /// <summary>
        /// Constructs the necessary actions that correspond to the data persisted to the workflow database, <paramref name="timer"/>.
        /// </summary>
        /// <param name="timer">The scheduled timer to run as specified by the <see cref="WorkflowServerTimerData.TimerType"/>.</param>
        /// <returns>A collection of <see cref="TimerAction"/>s</returns>
        IList<TimerAction> CreateActions(WorkflowServerTimerData timer);

        /// <summary>
        /// Applies workflow modifications to the given scheduler instance <paramref name="scheduler"/>, using <paramref name="timer"/> to determine the nature of the modifications to perform.
        /// </summary>
        /// <param name="scheduler">The timer to modify.</param>
        /// <param name="timer">The timer description in Workflow Server</param>
        void UpdateActions(TimerActionScheduler scheduler, WorkflowServerTimerData timer);
    }
}
