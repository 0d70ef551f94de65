/*
 * Wraps an activity log record in the LFActivity abstraction, reading the sequence number, user
 * SID and type directly from the record held as the backing object. The static Create factory
 * checks the record's activity type and returns a type-specific wrapper for copy, create, delete,
 * move, release and restore records, casting the record to the matching subclass. Any other type
 * falls back to this generic wrapper, and its private constructor means only the factory builds
 * one. Each Is... method compares the stored type against one activity type.
 */
using System;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFActivityRA : LFActivity
    {
        #region Constructors (1)

        private LFActivityRA(ActivityRecord record, LFConnection connection)
            : base(record, connection)
        {
        }
        #endregion Constructors

        #region Properties (5)

        public override long SequenceNumber
        {
            get { return Record.SequenceNumber; }
        }

        public override String SID
        {
            get { return Record.UserSid.Value; }
        }

        public override LFActivityType Type
        {
            get { return EnumRA.ParseActivityType(Record.ActivityType); }
        }

        public override String UserName
        {
            // The generic wrapper has no user name lookup, so callers get an empty string and must
            // use SID to identify the user.
            get { return String.Empty; }
        }

        protected ActivityRecord Record
        {
            // The cast holds because the only constructor takes an ActivityRecord as the backing
            // object.
            get { return (ActivityRecord)BackingObject; }
        }

        #endregion Properties

        #region Methods (6)

        public override Boolean IsMoveEntry()
        {
            return Record.ActivityType == ActivityType.MoveEntry;
        }

        public override Boolean IsDeleteEntry()
        {
            return Record.ActivityType == ActivityType.DeleteEntry;
        }

        public override Boolean IsCreateEntry()
        {
            return Record.ActivityType == ActivityType.CreateEntry;
        }

        public override Boolean IsCopyEntry()
        {
            return Record.ActivityType == ActivityType.CopyEntry;
        }

        public override Boolean IsReleaseEntry()
        {
            return Record.ActivityType == ActivityType.ReleaseEntry;
        }

        internal static LFActivity Create(ActivityRecord record, LFConnection connection)
        {
            // Each cast assumes the ActivityType value matches the record's runtime subclass; a
            // mismatch throws InvalidCastException.
            switch (record.ActivityType)
            {
                case ActivityType.CopyEntry:
                    return new LFCopyEntryActivityRA((CopyEntryActivity)record, connection);
                case ActivityType.CreateEntry:
                    return new LFCreateEntryActivityRA((CreateEntryActivity)record, connection);
                case ActivityType.DeleteEntry:
                    return new LFDeleteEntryActivityRA((DeleteEntryActivity)record, connection);                
                case ActivityType.MoveEntry:
                    return new LFMoveEntryActivityRA((MoveEntryActivity)record, connection);
                case ActivityType.ReleaseEntry:
                    return new LFReleaseEntryActivityRA((ReleaseEntryActivity) record, connection);
                case ActivityType.RestoreEntry:
                    return new LFRestoreEntryActivityRA((RestoreEntryActivity)record, connection);
                default:
                    // Unlisted types, for example any type not among the six above, still get a
                    // usable wrapper rather than an error.
                    return new LFActivityRA(record, connection);
            }         
        }
        #endregion Methods
    }
}
