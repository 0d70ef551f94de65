using System;

namespace Obnevio.Workflow.BusinessProcess.Messages
{
    /// <summary>
    /// Contract a journal step record exposes to notification code. The non-nullable EndTime and
    /// DueDate use DateTime.MinValue for a missing value, so check HasEndTime and HasDueDate first.
    /// StepAverage is in seconds.
    /// </summary>
    public interface IEntityStepMessage : IBusinessProcessMessage
    {
        /// <summary>
        /// The name of the step
        /// </summary>
        string StepName { get; set; }

        /// <summary>
        /// The start time
        /// </summary>
        DateTime StartTimeUTC { get; set; }

        /// <summary>
        /// The End Time of the step. 
        /// </summary>
        DateTime? EndTimeUTC { get; set; }

        /// <summary>
        /// The Due Date of the step. 
        /// </summary>
        DateTime? DueDateUTC { get; set; }

        /// <summary>
        /// The start time
        /// </summary>
        DateTime StartTime { get; set; }

        /// <summary>
        /// The End Time of the step. Used for step notifications.
        /// </summary>
        DateTime EndTime { get; }

        /// <summary>
        /// The Due Date of the step. Used for step notifications.
        /// </summary>
        DateTime DueDate { get; }

        /// <summary>
        /// Whether or not this step has an end time.
        /// </summary>
        bool HasEndTime { get; }

        /// <summary>
        /// Whether or not this step has a due date.
        /// </summary>
        bool HasDueDate { get; }

        /// <summary>
        /// The average amount of time the step is supposed to take, in seconds.
        /// </summary>
        double StepAverage { get; }

        /// <summary>
        /// The to-do mesage that instructs the user what to do.
        /// </summary>
        string ResolutionMessage { get; set; }
    }

}
