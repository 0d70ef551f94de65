namespace Obnevio.Workflow.BusinessProcess.Messages
{
    using System;

    /// <summary>
    /// Information about a status update that occurred on a process instance.
    /// </summary>
    [System.Runtime.InteropServices.Guid("CDD3CCB8-6CF0-4BBC-BA65-EB2C4E791119")]
    public interface IStatusUpdateMessage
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
        /// The timestamp reported in the journal text, in UTC.
        /// </summary>
        DateTime TimeStampUTC { get; set; }
        /// <summary>
        /// The old status.
        /// </summary>
        string OldStatus { get; set; }
        /// <summary>
        /// The new status.
        /// </summary>
        string NewStatus { get; set; }
    }
}
