/*
 * Adapts a create-entry activity record to LFCreateEntryActivity. IDs, GUID, path and type come
 * straight from the record, while Entry and UserName look up the repository through the
 * connection's session each time they are read.
 */
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFCreateEntryActivityRA : LFCreateEntryActivity
    {
        internal LFCreateEntryActivityRA(CreateEntryActivity activity, LFConnection connection)
            : base(activity, connection)
        {
        }

        public override ILFEntry Entry
        {
            // The type name is fully qualified because this property's own name, Entry, hides the
            // Entry type inside the class.
            get { return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(Info.EntryId, Extensions.GetSession(this)), Connection); }
        }

        public override bool? IsLocked
        {
            // Lock state is not available from this record and is always reported as null.
            get { return null; }
        }

        public override string EntryGUID
        {
            get { return Info.EntryUuid.ToString(); }
        }

        public override LFEntryType EntryType
        {
            get { return EnumRA.ParseEntryType(Info.EntryType); }
        }

        public override int EntryId
        {
            get { return Info.EntryId; }
        }

        public override string EntryPath
        {
            get { return Info.Path; }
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
            get { return LFActivityType.CreateEntry; }
        }

        public override string UserName
        {
            // Each access makes a repository lookup of the account by SID.
            get { return Account.GetInfo(Info.UserSid, Extensions.GetSession(this)).Name; }
        }

        private CreateEntryActivity Info
        {
            get { return (CreateEntryActivity)BackingObject; }
        }
    }
}
