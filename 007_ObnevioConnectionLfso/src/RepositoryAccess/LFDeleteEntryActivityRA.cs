/*
 * Presents one delete-entry record from the repository activity log through the
 * LFDeleteEntryActivity interface, reading every value from the DeleteEntryActivity held as the
 * backing object. Most properties return a field as it is. Target, Parent and UserName instead
 * make a repository call with the session from GetSession on every read, so repeated reads query
 * again and nothing is cached. EntryType is converted through EnumRA.ParseEntryType, and Type is
 * always DeleteEntry.
 */
using Obnevio.RepositoryAccess.Activity;
using System;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFDeleteEntryActivityRA : LFDeleteEntryActivity
    {
        internal LFDeleteEntryActivityRA(DeleteEntryActivity activity, LFConnection connection)
            : base(activity, connection)
        {
        }

        public override String EntryGUID
        {
            get { return Info.EntryUuid.ToString(); }
        }

        public override Int32 EntryID
        {
            get { return Info.EntryId; }
        }

        public override LFEntryType EntryType
        {
            get { return EnumRA.ParseEntryType(Info.EntryType); }
        }

        public override String EntryPath
        {
            get { return Info.Path; }
        }

        public override ILFEntry Target
        {
            // Each read fetches the target's entry info by TargetId and builds the wrapper through
            // LFEntryRA.CreateLFEntry, so a document, shortcut or folder target comes back as its
            // matching wrapper class.
            get { return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(Info.TargetId, this.GetSession()), Connection); }
        }

        public override Int32 TargetID
        {
            get { return Info.TargetId; }
        }

        public override ILFFolder Parent
        {
            // The parent is always wrapped as a folder, whatever the wrapper class of the deleted
            // entry.
            get { return new LFFolderRA(Obnevio.RepositoryAccess.Folder.GetFolderInfo(Info.ParentId, this.GetSession()), Connection); }
        }

        public override String ParentPath
        {
            get { return Info.ParentPath; }
        }

        public override Int32 ParentId
        {
            get { return Info.ParentId; }
        }

        public override string ParentGuid
        {
            get { return Info.ParentUuid.ToString(); }
        }

        public override Int64 SequenceNumber
        {
            get { return Info.SequenceNumber; }
        }

        public override String SID
        {
            get { return Info.UserSid.Value; }
        }

        public override LFActivityType Type
        {
            get { return LFActivityType.DeleteEntry; }
        }

        public override String UserName
        {
            // Each read looks up the account for the recorded SID to get its name.
            get { return Obnevio.RepositoryAccess.Account.GetInfo(Info.UserSid, this.GetSession()).Name; }
        }

        private DeleteEntryActivity Info
        {
            // The cast throws InvalidCastException if the backing object is not a
            // DeleteEntryActivity.
            get { return (DeleteEntryActivity)BackingObject; }
        }
    }
}
