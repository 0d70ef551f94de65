/*
 * Presents an LFSO90Lib versioning activity through the shared LFVersioningActivity base in one of
 * two modes, chosen by which constructor is called. Built from a live library object, each
 * property reads that object on demand. Built from cached LFActivityData, properties read named
 * values or fields of the cache instead. Each mode-dependent getter tests CachedData first, so
 * cached data wins whenever it is present. In cached mode, Entry also looks the entry up by ID
 * through the connection's repository.
 */
using System;
using LFSO90Lib;
using System.Reflection;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFVersioningActivity90 : LFVersioningActivity
    {
        #region Constructors

        /// <summary>
        /// Live mode: property values come from the library activity object each time they are
        /// read.
        /// </summary>
        internal LFVersioningActivity90(ILFVersioningActivity lfsoActivity, LFConnection connection)
            : base(lfsoActivity, connection)
        {
        }

        /// <summary>
        /// Cached mode: property values come from already captured activity data rather than from a
        /// library object.
        /// </summary>
        internal LFVersioningActivity90(LFActivityData cachedData, LFConnection connection)
            : base(cachedData, connection)
        {
        }

        #endregion Constructors

        #region Properties

        public override ILFEntry Entry
        {
            get
            {
                // The cache holds only the entry ID, so the entry is fetched from the connection's
                // repository on each read.
                if (this.CachedData != null)
                {
                    int entryId = this.CachedData.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(entryId);
                }
                else
                {
                    // Casting through object makes the compiler accept a conversion it cannot
                    // check statically; the runtime checks it, and LFEntry90.CreateLFEntry then
                    // wraps the entry with this connection.
                    return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)(object)this.LFSO.Entry, this.Connection);
                }
            }
        }

        public override string EntryGUID
        {
            get
            {
                if (this.CachedData != null)
                {
                    return this.CachedData.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                else
                {
                    return this.LFSO.EntryGUID;
                }
            }
        }

        public override int EntryId
        {
            get
            {
                if (this.CachedData != null)
                {
                    return this.CachedData.GetProperty<int>(LFActivityProperty.EntryId);
                }
                else
                {
                    return this.LFSO.EntryID;
                }
            }
        }

        public override string EntryPath
        {
            get
            {
                if (this.CachedData != null)
                {
                    return this.CachedData.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                else
                {
                    return this.LFSO.EntryPath;
                }
            }
        }

        public override int Version
        {
            get
            {
                if (this.CachedData != null)
                {
                    return this.CachedData.GetProperty<int>(LFActivityProperty.EntryType);
                }
                else
                {
                    return this.LFSO.Version;
                }
            }
        }

        public override LFVersioningActivityType VersioningAction
        {
            get
            {
                if (this.CachedData != null)
                {
                    return this.CachedData.GetProperty<LFVersioningActivityType>(LFActivityProperty.SourcePath);
                }
                else
                {
                    return (LFVersioningActivityType)this.LFSO.VersioningAction;
                }
            }
        }

        public override long SequenceNumber
        {
            get
            {
                if (this.CachedData != null)
                {
                    // Sequence number and user SID are fields of the cached data itself rather
                    // than named properties looked up with GetProperty.
                    return this.CachedData.SequenceNumber;
                }
                else
                {
                    return this.LFSO.SequenceNumber;
                }
            }
        }

        public override string SID
        {
            get
            {
                if (this.CachedData != null)
                {
                    return this.CachedData.UserSID;
                }
                else
                {
                    return this.LFSO.SID;
                }
            }
        }

        /// <summary>
        /// The same in both modes; the backing object is never consulted.
        /// </summary>
        public override LFActivityType Type
        {
            get
            {
                return LFActivityType.Versioning;
            }
        }

        public override string UserName
        {
            get
            {
                if (this.CachedData != null)
                {
                    // In cached mode the name is resolved through the inherited GetCachedUserName
                    // helper rather than read as a named property.
                    return GetCachedUserName(this, true);
                }
                else
                {
                    return this.LFSO.UserName;
                }
            }
        }

        /// <summary>
        /// Uses as, so this is null when the backing object is not an LFSO90Lib
        /// ILFVersioningActivity; the live-mode branches then throw NullReferenceException.
        /// </summary>
        private ILFVersioningActivity LFSO
        {
            get { return this.BackingObject as ILFVersioningActivity; }
        }

        #endregion Properties
    }
}
