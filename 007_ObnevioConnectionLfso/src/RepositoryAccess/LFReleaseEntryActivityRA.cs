/*
 * Wraps a ReleaseEntryActivity record from the activity trail as an LFReleaseEntryActivity,
 * reading most properties from the record held as the backing object. Entry and UserName are not
 * stored on the record. Each read of them looks up the entry or the account by ID or SID through
 * the session from GetSession, so every access makes a new repository call.
 */
using System;


using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>Represents an Activity Trail message relating to the Release Entry activity.</summary>
    internal class LFReleaseEntryActivityRA : LFReleaseEntryActivity
    {

        internal LFReleaseEntryActivityRA(ReleaseEntryActivity activity, LFConnection connection)
            : base(activity, connection)
        {

        }

        /// <summary>
        /// Converts the API activity type with ToLFSORA before asking the record whether it carries
        /// that activity.
        /// </summary>
        protected override bool HasActivityInternal(LFActivityType activity)
        {
            return Info.HasActivity(activity.ToLFSORA());
        }
        public override uint Activities
        {
            // The record's ActivityMask is cast to uint so the activity flags are exposed as a bit
            // mask.
            get { return (uint)this.Info.ActivityMask; }
        }

        public override ILFEntry Entry
        {
            get
            {
                // Fetches entry info by EntryId on every read and passes it to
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
            get { return this.Info.UserSid.Value; }
        }

        public override LFActivityType Type
        {
            // Fixed to ReleaseEntry, the activity this class wraps.
            get { return LFActivityType.ReleaseEntry; }
        }

        public override string UserName
        {
            get
            {
                return Obnevio.RepositoryAccess.Account.GetInfo(this.Info.UserSid, this.GetSession()).Name;
            }
        }

        public override bool IsVersionControlled
        {
            get { return false; }
        }

        private ReleaseEntryActivity Info
        {
            get
            {
                return (ReleaseEntryActivity)BackingObject;
            }
        }
    }
}
