namespace Obnevio.Workflow.BusinessProcess.Messages
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// Carries the same journal fields as IBusinessProcessMessage but no Type. EndTime, DueDate and
    /// the parent step values are paired with HasEndTime, HasDueDate and HasParentStep, which say
    /// whether each value is present.
    /// </summary>
    [Guid("E179178E-1B35-4795-BAE3-EA34FE9C8DD7")]
    public interface IEntityStepMessage
    {
        /// <summary>
        /// The text the verbose journaling subscription would have followed.
        /// </summary>
        string JournalText { get; set; }
        /// <summary>
        /// A guide to determine the contents of the journal text.
        /// </summary>
        string Schema { get; set; }
        /// <summary>
        /// The timestamp when the journal event happened.
        /// </summary>
        DateTime JournalTimeStamp { get; set; }
        /// <summary>
        /// The IJournalEventEntry.EntryID.
        /// </summary>
        long JournalEntryId { get; set; }
        /// <summary>
        /// Indicates the ID of the step when the event occurred.
        /// </summary>
        long StepId { get; set; }

        /// <summary>
        /// The step's name.
        /// </summary>
        string StepName { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; }

        bool HasEndTime { get; }

        DateTime DueDate { get; }

        bool HasDueDate { get; }

        double StepAverage { get; }

        string ResolutionMessage { get; set; }

        string ParentStepName { get; }

        long ParentStepId { get; }

        bool HasParentStep { get; }
    }
}
