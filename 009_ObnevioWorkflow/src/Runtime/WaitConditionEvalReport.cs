using System;

namespace Obnevio.Workflow.Runtime
{
    [Flags]
    public enum WaitConditionEvalFlags
    {
        None = 0,
        WasManualAdvance = 1,
        HasUserName = 2,
        HasEventId = 4,
        EntryDeleted = 8,
        DidEntryGetDeleted = EntryDeleted,
    }

    /// <summary>
    /// What the subscriber reports with a satisfied wait condition or a deleted entry, queued to
    /// the waiting activity: who caused it and the repository event, as far as they are known.
    /// </summary>
    [Serializable]
    public class WaitConditionEvalReport
    {
        public WaitConditionEvalReport()
        {
        }

        /// <summary>The flags sent, and HasUserName/HasEventId for the values present.</summary>
        public WaitConditionEvalReport(int flags, string userSid, string userName, long eventId)
        {
            this.Flags = (WaitConditionEvalFlags)flags;
            this.UserSID = userSid;
            this.UserName = userName;
            this.EventId = eventId;
            SetFlag(WaitConditionEvalFlags.HasUserName, !string.IsNullOrEmpty(userName));
            SetFlag(WaitConditionEvalFlags.HasEventId, eventId > 0);
        }

        public WaitConditionEvalFlags Flags { get; set; }

        public string UserSID { get; set; }

        public string UserName { get; set; }

        public long EventId { get; set; }

        public bool HasFlag(WaitConditionEvalFlags flag)
        {
            return (this.Flags & flag) == flag;
        }

        public void SetFlag(WaitConditionEvalFlags flag, bool value)
        {
            this.Flags = value ? this.Flags | flag : this.Flags & ~flag;
        }
    }
}
