/*
 * Wraps a move-entry activity that comes either from an LFSO90Lib activity object or from cached
 * LFActivityData. Each property reads CachedData first and uses its values when present; otherwise
 * it reads the backing activity and converts the value where needed. The two parent IDs have no
 * cached property, so when cached data exists ReloadActivity is called before the backing object
 * is read.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFMoveEntryActivity90 : LFMoveEntryActivity
    {
        /// <summary>
        /// Builds the wrapper around a live backing activity.
        /// </summary>
        public LFMoveEntryActivity90(LFSO90Lib.ILFMoveEntryActivity move, LFConnection conn) :
            base(move, conn)
        {
        }

        /// <summary>
        /// Builds the wrapper from cached activity data passed to the base.
        /// </summary>
        internal LFMoveEntryActivity90(LFActivityData data, LFConnection connection) : 
            base(data, connection)
        {
        }

        public override ILFEntry Entry
        {
            get 
            {
                LFActivityData data = this.CachedData;
                
                if (data != null)
                {
                    // With cached data, the entry is looked up by its cached ID through the
                    // connection's repository. Otherwise the backing entry is wrapped with
                    // LFEntry90.CreateLFEntry.
                    int entryId = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(entryId);
                }

                return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)LFSO.Entry, this.Connection); 
            }
        }

        public override string EntryGUID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    // Cached values are read with typed GetProperty calls keyed by
                    // LFActivityProperty.
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                return LFSO.EntryGUID;
            }
        }

        public override string DestEntryPath
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                return LFSO.DestEntryPath;
            }
        }

        public override int EntryID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                }
                return LFSO.EntryID;
            }
        }

        public override LFEntryType EntryType
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    // The cached entry type is already stored as LFEntryType, while the backing
                    // value needs Enum90.ParseEntryType.
                    return data.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                }
                return Enum90.ParseEntryType(LFSO.EntryType);
            }
        }
        
        public override int DestParentID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    // ReloadActivity is called here because this value is read only from the
                    // backing object, even when cached data is present.
                    this.ReloadActivity();
                }
                return LFSO.DestParentID;
            }
        }

        public override int SourceParentID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    this.ReloadActivity();
                }
                return LFSO.SourceParentID;
            }
        }

        public override string SourceEntryPath
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.GetProperty<string>(LFActivityProperty.SourcePath);
                }
                return LFSO.SourceEntryPath;
            }
        }

        public override long SequenceNumber
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    // SequenceNumber and SID come from LFActivityData fields rather than from
                    // GetProperty.
                    return data.SequenceNumber;
                }
                return LFSO.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    return data.UserSID;
                }
                return LFSO.SID;
            }
        }

        public override string UserName
        {
            get
            {
                LFActivityData data = this.CachedData;
                if (data != null)
                {
                    // The cached path resolves the name through LFActivity.GetCachedUserName with
                    // true instead of reading the backing UserName.
                    return LFActivity.GetCachedUserName(this, true);
                }
                return LFSO.UserName;
            }
        }

        public override LFActivityType Type
        {
            get 
            {
                // The type is constant whatever the source, so no backing read is needed.
                return LFActivityType.MoveEntry;
            }
        }

        private LFSO90Lib.ILFMoveEntryActivity LFSO
        {
            // as yields null, not an exception, when the backing object is not an
            // ILFMoveEntryActivity.
            get { return this.BackingObject as LFSO90Lib.ILFMoveEntryActivity; }
        }
    }
}
