/*
 * Adapts a document-signature activity to LFCreateDocumentSignatureActivity. Each property comes
 * from the base class's CachedData when it is present and from the backing COM activity otherwise.
 * The live form reaches the COM object through the private Activity property, except for Entry,
 * which falls back to the base implementation instead of wrapping the COM entry here. The two
 * constructors pass either the COM activity or prepared LFActivityData to the base class.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    /// <summary>
    /// Represents an activity in which a digital signature has been created for a document.
    /// </summary>
    class LFCreateDocumentSignatureActivity83 : LFCreateDocumentSignatureActivity
    {
        internal LFCreateDocumentSignatureActivity83(LFSO83Lib.ILFCreateDocumentSignatureActivity activity, LFConnection connection)
            : base(activity, connection)
        { }

        internal LFCreateDocumentSignatureActivity83(LFActivityData data, LFConnection connection)
            : base(data, connection)
        { }

        /// <summary>
        /// In the cached form the entry is fetched from the connection's repository by its stored
        /// ID; otherwise base.Entry supplies it.
        /// </summary>
        public override ILFEntry Entry
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    int id = cache.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(id);
                }

                return base.Entry;
            }
        }

        public override string EntryGUID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.EntryGuid);
                }
                // The live form reads directly from the COM activity through the Activity
                // property.
                return this.Activity.EntryGUID;
            }
        }

        public override int EntryId
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<int>(LFActivityProperty.EntryId);
                }
                return this.Activity.EntryID;
            }
        }

        public override string EntryPath
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<string>(LFActivityProperty.EntryPath);
                }
                return this.Activity.EntryPath;
            }
        }

        public override int SignatureId
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.GetProperty<int>(LFActivityProperty.EntryType);
                }
                return this.Activity.SignatureID;
            }
        }

        public override long SequenceNumber
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    // Sequence number and SID are fields of LFActivityData rather than entries in
                    // its property bag.
                    return cache.SequenceNumber;
                }
                return this.Activity.SequenceNumber;
            }
        }

        public override string SID
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    return cache.UserSID;
                }
                return this.Activity.SID;
            }
        }

        public override string UserName
        {
            get
            {
                var cache = this.CachedData;
                if (cache != null)
                {
                    // Cached user names go through LFActivity.GetCachedUserName, the same helper
                    // the other activity adapters use.
                    return LFActivity.GetCachedUserName(this, true);
                }
                return this.Activity.UserName;
            }
        }

        private LFSO83Lib.ILFCreateDocumentSignatureActivity Activity
        {
            get
            {
                // The as-cast gives null if BackingObject is missing or of another type. It is
                // evaluated only when CachedData is null, because every getter checks the cache
                // first.
                return this.BackingObject as LFSO83Lib.ILFCreateDocumentSignatureActivity;
            }
        }
    }
}
