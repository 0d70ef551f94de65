/*
 * Adapts a copy-entry activity record to LFCopyEntryActivity, exposing source and destination IDs,
 * GUIDs and paths from the record. The entry and user name properties query the repository through
 * the connection's session on every read, while the rest come straight from the record.
 */
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFCopyEntryActivityRA:LFCopyEntryActivity
    {
        #region Constructors (1)

        internal LFCopyEntryActivityRA(CopyEntryActivity activity, LFConnection connection)
            :base(activity, connection)
        {
        }
        #endregion Constructors

        #region Properties (14)

        public override ILFEntry DestEntry
        {
            // Each read looks up the destination entry by ID and builds a new wrapper; nothing is
            // cached.
            get { return LFEntryRA.CreateLFEntry(Entry.GetEntryInfo(Info.DestinationId, Extensions.GetSession(this)), Connection); }
        }

        public override string DestEntryGUID
        {
            // Uuid values are returned as strings.
            get { return Info.DestinationUuid.ToString(); }
        }

        public override int DestEntryID
        {
            get { return Info.DestinationId; }
        }

        public override string DestEntryPath
        {
            get { return Info.DestinationPath; }
        }

        public override LFEntryType EntryType
        {
            get { return EnumRA.ParseEntryType(Info.EntryType); }
        }

        public override string SourceEntryPath
        {
            get { return Info.SourcePath; }
        }

        public override string SourceEntryGUID
        {
            get { return Info.SourceUuid.ToString(); }
        }

        public override int SourceEntryID
        {
            get { return Info.SourceId; }
        }

        public override ILFEntry SourceEntry
        {
            get { return LFEntryRA.CreateLFEntry(Entry.GetEntryInfo(Info.SourceId, Extensions.GetSession(this)), Connection); }
        }

        public override long SequenceNumber
        {
            get { return Info.SequenceNumber; }
        }

        public override string SID
        {
            get { return Info.UserSid.Value; }
        }

        public override LFActivityType Type
        {
            // Fixed rather than parsed, since this wrapper is only built for copy records.
            get { return LFActivityType.CopyEntry; }
        }

        public override string UserName
        {
            // Resolves the SID to an account name with a repository lookup on every access.
            get { return Account.GetInfo(Info.UserSid, Extensions.GetSession(this)).Name; }
        }

        private CopyEntryActivity Info
        {
            get { return (CopyEntryActivity)BackingObject; }
        }
        #endregion Properties
    }
}
