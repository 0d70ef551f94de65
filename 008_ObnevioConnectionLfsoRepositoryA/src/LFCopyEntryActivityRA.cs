/*
 * Exposes a copy-entry audit activity through the LFCopyEntryActivity API. Each property first
 * checks CachedData: when it is present, the value comes from that snapshot by its
 * LFActivityProperty key; otherwise it is read from the wrapped RA CopyEntryActivity. The two
 * constructors decide which source is used, either a live RA activity or already-loaded activity
 * data. Entry properties build LFEntry objects with the current session and connection, so they
 * need a live connection even when the data is cached.
 */
using System;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFCopyEntryActivityRA : LFCopyEntryActivity
    {
        /// <summary>
        /// Wraps a live RA activity; with no cached data, the properties read from it through Info.
        /// </summary>
        internal LFCopyEntryActivityRA(CopyEntryActivity activity, LFConnection connection) : base(activity, connection)
        {
        }

        /// <summary>
        /// Wraps activity data that is already loaded, so scalar properties come from the snapshot
        /// and not from RA.
        /// </summary>
        internal LFCopyEntryActivityRA(LFActivityData data, LFConnection connection) : base(data, connection)
        {
        }

        public override ILFEntry DestEntry
        {
            get
            {
                // The cached destination id is looked up through RA's Entry.GetEntryInfo, just as
                // on the live path, so both paths need a working session.
                var data = CachedData;
                int id;
                if (data != null)
                {
                    id = data.GetProperty<int>(LFActivityProperty.DestinationId);
                    return LFEntryRA.CreateLFEntry(Entry.GetEntryInfo(id, this.GetSession()),
                        Connection);
                }
                EntryInfo info = Entry.GetEntryInfo(Info.DestinationId, this.GetSession());
                return LFEntryRA.CreateLFEntry(info, Connection);
            }
        }

        public override string DestEntryGUID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    // The cached value is returned as stored; the live path below turns the RA
                    // Uuid into a string.
                    return data.GetProperty<string>(LFActivityProperty.DestinationUuid);
                }
                return Info.DestinationUuid.ToString();
            }
        }

        public override int DestEntryID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.DestinationId);
                }
                else
                {
                    return Info.DestinationId;
                }
            }
        }

        public override string DestEntryPath
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.DestinationPath);
                }
                return Info.DestinationPath;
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
                // EnumRA.ParseEntryType maps the RA entry type to LFEntryType; cached data already
                // holds an LFEntryType.
                return EnumRA.ParseEntryType(Info.EntryType);
            }
        }

        public override string SourceEntryPath
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.SourceEntryPath);
                }
                return Info.SourcePath;
            }
        }

        public override string SourceEntryGUID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.SourceEntryGuid);
                }
                else
                {
                    return Info.SourceUuid.ToString();
                }
            }
        }

        public override int SourceEntryID
        {
            get
            {
                var data = CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.SourceEntryId);
                }
                else
                {
                    return Info.SourceId;
                }
            }
        }

        public override ILFEntry SourceEntry
        {
            get
            {
                // The two paths resolve differently: with cached data, a failed
                // Repository.TryGetEntryById yields null, while the live path always builds an
                // entry from RA entry info.
                var data = CachedData;
                int id;
                ILFEntry entry;
                if (data != null)
                {
                    id = data.GetProperty<int>(LFActivityProperty.SourceEntryId);
                    return Repository.TryGetEntryById(id, out entry) ? entry : null;
                }
                EntryInfo info = Entry.GetEntryInfo(Info.SourceId, this.GetSession());
                return LFEntryRA.CreateLFEntry(info, Connection);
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
                // The live path returns the raw SID string of the user who did the copy.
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
                    // With cached data the name comes from the shared cached-name helper, not from
                    // a trustee lookup.
                    return GetCachedUserName(this, true);
                }
                // Resolves the SID to a display name through the session, which is a server round
                // trip on every read.
                return Info.UserSid.GetTrusteeDisplayName(this.GetSession());
            }
        }

        public override LFActivityType Type
        {
            // Always CopyEntry, whichever constructor was used.
            get { return LFActivityType.CopyEntry; }
        }

        /// <summary>
        /// Typed view of BackingObject; it is read only after CachedData has been found null.
        /// </summary>
        CopyEntryActivity Info
        {
            get { return (CopyEntryActivity) BackingObject; }
        }
    }
}
