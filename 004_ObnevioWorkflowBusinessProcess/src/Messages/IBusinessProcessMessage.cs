namespace Obnevio.Workflow.BusinessProcess.Messages
{
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Common shape of the journal-based messages. Type says whether the object is a status update
    /// or a step message.
    /// </summary>
    [Guid("6B94596E-DB43-4490-AD05-233FC4E6B245")]
    public interface IBusinessProcessMessage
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
        /// The type of the message.
        /// </summary>
        EntityMessageType Type { get; }
    }

    /// <summary>
    /// StatusUpdate is 0 and EntityStep is 1.
    /// </summary>
    [Guid("C607112C-EAEE-4BC7-BA23-AE8BF996750D")]
    public enum EntityMessageType
    {
        /// <summary>
        /// Used for IStatusUpdateMessage.
        /// </summary>
        StatusUpdate,
        /// <summary>
        /// Used for IEntityStepMessage.
        /// </summary>
        EntityStep,
    }

    /// <summary>
    /// throwErrors chooses between an exception and a null result for an invalid message. Callers
    /// that pass false must check for null.
    /// </summary>
    [Guid("AE158545-118B-462C-91E2-2530BD513D6C")]
    public interface IJournalMessageFactory
    {
        /// <summary>
        /// Constructs the message.
        /// </summary>
        /// <param name="journalSchema">The journal schema.</param>
        /// <param name="journalText">The journal text.</param>
        /// <param name="journalTimeStamp">The journal time stamp.</param>
        /// <param name="journalEntryId">The journal entry id.</param>
        /// <param name="throwErrors">If true, exceptions will be thrown if an invalid message is provided. If false, null will be returned, instead.</param>
        /// <returns>A single IBusinessProcessMessage or null if no message was constructed.</returns>
        IBusinessProcessMessage ConstructMessage(string journalSchema, string journalText, DateTime journalTimeStamp, long journalEntryId, bool throwErrors);
    }
}
