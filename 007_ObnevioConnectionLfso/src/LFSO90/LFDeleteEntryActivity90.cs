/*
 * Represents a delete-entry activity backed either by a live COM ILFDeleteEntryActivity or by
 * previously captured LFActivityData. Each overridden property checks CachedData first and reads
 * from it when present, otherwise falling back to the COM object. With cached data, Target and
 * Parent are looked up by id through Connection.Repository, so they reflect the repository at the
 * time of the call rather than the moment of deletion. Type is fixed to DeleteEntry whichever
 * source is used.
 */
using System;

using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    #region LFDeleteEntryActivity90 Classes

    internal sealed class LFDeleteEntryActivity90 : LFDeleteEntryActivity
    {
        /// <summary>
        /// Wraps a live COM activity; the getters fall back to it whenever CachedData is null.
        /// </summary>
        public LFDeleteEntryActivity90(ILFDeleteEntryActivity delete, LFConnection conn)
            : base(delete, conn)
        {
        }

        #region Internal Methods

        /// <summary>
        /// This is the constructor LFDatabase90.GetActivityFromData calls for DeleteEntry data.
        /// </summary>
        internal LFDeleteEntryActivity90(LFActivityData data, LFConnection connection)
            : base(data, connection)
        {
        }

        #endregion

        #region LFSO Methods

        public override string EntryGUID
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                return this.LFSO.EntryGUID; } }

        public override int EntryID
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<int>(LFActivityProperty.EntryId);
                }
                return this.LFSO.EntryID; } }

        public override string EntryPath
        {
            get
            {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                return this.LFSO.EntryPath;
            }
        }

        /// <summary>
        /// Cached data already holds an LFEntryType, whereas the COM value must be converted
        /// through Enum90.ParseEntryType.
        /// </summary>
        public override LFEntryType EntryType
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<LFEntryType>(LFActivityProperty.EntryType);
                }
                return Enum90.ParseEntryType(this.LFSO.EntryType); } }

        /// <summary>
        /// With cached data the target is fetched by its EntryId through Connection.Repository;
        /// without it the COM target is wrapped through LFEntry90.CreateLFEntry.
        /// </summary>
        public override ILFEntry Target
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    int entryId = cachedData.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(entryId);
                }
                return LFEntry90.CreateLFEntry((LFSO90Lib.ILFEntry)this.LFSO.Target, this.Connection); } }

        /// <summary>
        /// From cached data the target id is the same value as EntryID, so both come from the
        /// EntryId property.
        /// </summary>
        public override int TargetID
        {
            get
            {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return this.EntryID;
                }
                return this.LFSO.TargetID;
            }
        }

        /// <summary>
        /// The repository result is cast with as, so an entry that is not a folder yields null
        /// rather than an exception.
        /// </summary>
        public override ILFFolder Parent
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    int parentId = cachedData.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                    return this.Connection.Repository.GetEntryById(parentId) as ILFFolder;
                }
                return new LFFolder90(this.LFSO.Parent, this.Connection); } }

        public override string ParentPath
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<string>(LFActivityProperty.SourcePath);
                }
                return this.LFSO.ParentPath; } }

        public override int ParentId
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<int>(LFActivityProperty.IsVersionControlled);
                }
                return this.LFSO.ParentID; } }

        public override string ParentGuid
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.GetProperty<string>(LFActivityProperty.SourceEntryGuid);
                }
                return this.LFSO.ParentGUID; } }

        /// <summary>
        /// Sequence number and SID come from fields of LFActivityData itself rather than from
        /// GetProperty.
        /// </summary>
        public override long SequenceNumber
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.SequenceNumber;
                }
                return this.LFSO.SequenceNumber; } }

        public override string SID
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return cachedData.UserSID;
                }
                return this.LFSO.SID; } }

        /// <summary>
        /// On the cached path the name is resolved through LFActivity.GetCachedUserName instead of
        /// a stored property.
        /// </summary>
        public override string UserName
        {
            get {
                LFActivityData cachedData = this.CachedData;
                if (cachedData != null)
                {
                    return LFActivity.GetCachedUserName(this, true);
                }
                return this.LFSO.UserName; } }

        public override LFActivityType Type
        {
            get { return LFActivityType.DeleteEntry; }
        }

        #endregion

        /// <summary>
        /// The cast uses as, so a backing object of another type gives null, and any fallback
        /// getter then throws NullReferenceException.
        /// </summary>
        private ILFDeleteEntryActivity LFSO
        {
            get
            {
                return (this.BackingObject as ILFDeleteEntryActivity);
            }
        }
    }

    #endregion
}
