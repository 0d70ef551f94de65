/*
 * Presents a versioning activity record taken from one of two sources: a live VersioningActivity
 * object or cached LFActivityData. Each property checks CachedData first and, when it is present,
 * reads the matching property from it; otherwise it reads from the activity object. Entry goes
 * further: it loads the entry's info through the session by id and returns a new entry wrapper on
 * each read.
 */
using System;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal sealed class LFVersioningActivityRA : LFVersioningActivity
    {
        #region Fields

        #region Properties

        private VersioningActivity Info
        {
            // The as cast yields null when the backing object is not a VersioningActivity.
            get { return this.BackingObject as VersioningActivity; }
        }

        #endregion Properties

        internal LFVersioningActivityRA(VersioningActivity activity, LFConnection connection)
            : base(activity, connection)
        {
        }

        internal LFVersioningActivityRA(LFActivityData cachedData, LFConnection connection)
            : base(cachedData, connection)
        {

        }

        #endregion Fields

        #region LFActivity

        public override ILFEntry Entry
        {
            get
            {
                if (CachedData != null)
                {
                    // The cached entry id is used in place of the live object's id.
                    var entryId = CachedData.GetProperty<int>(LFActivityProperty.EntryId);
                    // Entry info is fetched from the repository on every read.
                    return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(entryId, this.GetSession()), this.Connection);
                }
                return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(this.Info.EntryId, this.GetSession()), this.Connection);
            }
        }

        public override string EntryGUID
        {
            get { return CachedData == null ? this.Info.EntryUuid.ToString() : CachedData.GetProperty<string>(LFActivityProperty.EntryUuid); }
        }

        public override int EntryId
        {
            get { return CachedData == null ? this.Info.EntryId : CachedData.GetProperty<int>(LFActivityProperty.EntryId); }
        }

        public override string EntryPath
        {
            get { return CachedData == null ? this.Info.EntryPath : CachedData.GetProperty<string>(LFActivityProperty.EntryPath); }
        }

        public override int Version
        {
            get { return CachedData == null ? this.Info.Version : CachedData.GetProperty<int>(LFActivityProperty.Version); }
        }

        public override LFVersioningActivityType VersioningAction
        {
            // The live action is cast numerically, so its values must line up with those of
            // LFVersioningActivityType.
            get { return CachedData == null ? (LFVersioningActivityType)Info.Action : CachedData.GetProperty<LFVersioningActivityType>(LFActivityProperty.Action); }
        }

        public override long SequenceNumber
        {
            get { return CachedData == null ? this.Info.SequenceNumber : CachedData.SequenceNumber; }
        }

        public override string SID
        {
            // The live path returns the string value of the user's SID; the cached path returns
            // the stored UserSID.
            get { return CachedData == null ? this.Info.UserSid.Value : CachedData.UserSID; }
        }

        public override LFActivityType Type
        {
            get { return LFActivityType.Versioning; }
        }

        public override string UserName
        {
            get
            {
                // The live path resolves the SID to a display name through the session; the cached
                // path uses LFActivity.GetCachedUserName instead.
                return this.CachedData == null ? this.Info.UserSid.GetTrusteeDisplayName(this.GetSession()) : LFActivity.GetCachedUserName(this, true);
            }
        }
        #endregion LFActivity
    }
}
