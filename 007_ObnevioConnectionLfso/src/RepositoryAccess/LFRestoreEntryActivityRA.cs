/*
 * Presents a RestoreEntryActivity trail record as an LFRestoreEntryActivity, with simple
 * properties reading fields of the record stored as the backing object. Entry and UserName instead
 * query the repository through GetSession on each read, by entry ID and by user SID respectively.
 */
using System;

using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>Represents an Activity Trail message relating to the Restore Entry activity.</summary>
    internal class LFRestoreEntryActivityRA : LFRestoreEntryActivity
    {

        internal LFRestoreEntryActivityRA(RestoreEntryActivity activity, LFConnection connection)
            : base(activity, connection)
        {

        }

        public override ILFEntry Entry
        {
            get
            {

                // Each read fetches entry info by EntryId and wraps it with
                // LFEntryRA.CreateLFEntry; nothing is cached between reads.
                return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(this.Info.EntryId, this.GetSession()), this.Connection);
            }
        }

        public override string EntryGUID
        {
            get
            {
                return this.Info.EntryUuid.ToString();
            }
        }

        public override int EntryID
        {
            get { return this.Info.EntryId; }
        }

        public override LFEntryType EntryType
        {
            get
            {
                return EnumRA.ParseEntryType(Info.EntryType);

            }
        }

        public override string EntryPath
        {
            get { return this.Info.Path; }
        }

        public override long SequenceNumber
        {
            get { return this.Info.SequenceNumber; }
        }

        public override string SID
        {
            // SID is the string value of the record's UserSid, the same SID that UserName resolves
            // to an account name.
            get { return this.Info.UserSid.Value; }
        }

        public override LFActivityType Type
        {
            // Always RestoreEntry, the activity this wrapper represents.
            get { return LFActivityType.RestoreEntry; }
        }

        public override string UserName
        {
            get
            {
                return Obnevio.RepositoryAccess.Account.GetInfo(this.Info.UserSid, this.GetSession()).Name;
            }
        }

        private RestoreEntryActivity Info
        {
            get
            {
                return (RestoreEntryActivity)BackingObject;
            }
        }

    }
}
