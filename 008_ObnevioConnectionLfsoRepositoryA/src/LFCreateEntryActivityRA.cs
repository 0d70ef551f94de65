/*
 * Exposes a create-entry audit activity through the LFCreateEntryActivity API. Every property
 * first tries the CachedData snapshot, keyed by LFActivityProperty, and falls back to the wrapped
 * RA CreateEntryActivity through Info. Entry resolution goes through RA entry info and the session
 * on both paths, while the scalar properties need no server call when data is cached.
 */
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFCreateEntryActivityRA : LFCreateEntryActivity
    {
        internal LFCreateEntryActivityRA(CreateEntryActivity activity, LFConnection connection) : base(activity, connection)
        {
        }

        internal LFCreateEntryActivityRA(LFActivityData data, LFConnection connection) : base(data, connection)
        {
        }

        public override ILFEntry Entry
        {
            get
            {
                // Both paths build the entry from RA entry info, and differ only in where the id
                // comes from.
                var data = CachedData;
                if (data != null)
                {
                    int id = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(id, this.GetSession()), Connection);
                }
                return LFEntryRA.CreateLFEntry(Obnevio.RepositoryAccess.Entry.GetEntryInfo(Info.EntryId, this.GetSession()), Connection);
            }
        }

        public override bool? IsLocked
        {
            get
            {
                var data = CachedData;
                // Cached data is read as a plain bool, so on that path the nullable result is
                // never null.
                if (data != null)
                {
                    return data.GetProperty<bool>(LFActivityProperty.EntryLocked);
                }
                return Info.IsLocked;
            }
        }

        public override string EntryGUID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                return Info.EntryUuid.ToString();
            }
        }

        public override LFEntryType EntryType
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                }
                // EnumRA.ParseEntryType converts the RA entry type; the cached value is already an
                // LFEntryType.
                return EnumRA.ParseEntryType(Info.EntryType);
            }
        }

        public override int EntryId
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                }
                return Info.EntryId;
            }
        }

        public override string EntryPath
        {
            get {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                // The live value is the path the RA activity recorded for the created entry.
                return Info.Path;
            }
        }

        public override long SequenceNumber
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.SequenceNumber;
                }
                return Info.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.UserSID;
                }
                return Info.UserSid.Value;
            }
        }

        public override string UserName
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    // Cached activities use the shared cached-name helper instead of a per-read
                    // trustee lookup.
                    return GetCachedUserName(this, true);
                }
                return Info.UserSid.GetTrusteeDisplayName(this.GetSession());
            }
        }

        public override LFActivityType Type
        {
            // Always CreateEntry, whichever constructor was used.
            get { return LFActivityType.CreateEntry; }
        }

        /// <summary>
        /// Typed view of BackingObject, used only when CachedData is null.
        /// </summary>
        CreateEntryActivity Info
        {
            get { return (CreateEntryActivity) BackingObject; }
        }
    }
}
