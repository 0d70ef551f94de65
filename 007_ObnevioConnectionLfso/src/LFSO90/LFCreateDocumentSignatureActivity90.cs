/*
 * Represents creation of a document signature, backed either by cached LFActivityData or by an
 * LFSO90 activity object. Each overridden getter prefers the cached data and otherwise reads the
 * library object through the Activity accessor. When data is cached, Entry turns the cached entry
 * id into an entry through the connection's repository. With no cached data, Entry defers to the
 * base class's implementation instead of wrapping a library entry itself.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFCreateDocumentSignatureActivity90 : LFCreateDocumentSignatureActivity
    {
        internal LFCreateDocumentSignatureActivity90(LFSO90Lib.ILFCreateDocumentSignatureActivity activity, LFConnection connection) :
            base(activity, connection) { }

        internal LFCreateDocumentSignatureActivity90(LFActivityData data, LFConnection connection) :
            base(data, connection) { }

        public override ILFEntry Entry
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                {
                    // GetEntryById is used here, not a Try variant.
                    var entryId = data.GetProperty<int>(LFActivityProperty.EntryId);
                    return this.Connection.Repository.GetEntryById(entryId);
                }
                // With no cached data, the base class's Entry supplies the result.
                return base.Entry;
            }
        }
        public override string EntryGUID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.EntryGuid);
                return this.Activity.EntryGUID;
            }
        }
        public override int EntryId
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<int>(LFActivityProperty.EntryId);
                return this.Activity.EntryID;
            }
        }
        public override string EntryPath
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<string>(LFActivityProperty.EntryPath);
                return this.Activity.EntryPath;
            }
        }
        public override int SignatureId
        {
            get
            {
                // Signature Id is stored in the Entry Type field
                var data = this.CachedData;
                if (data != null)
                    return data.GetProperty<int>(LFActivityProperty.EntryType);
                return this.Activity.SignatureID;
            }
        }
        public override long SequenceNumber
        {
            get
            {
                var data = this.CachedData;
                // The sequence number comes from a dedicated field on the cached data, not from
                // its property bag.
                if (data != null)
                    return data.SequenceNumber;
                return this.Activity.SequenceNumber;
            }
        }
        public override string SID
        {
            get
            {
                var data = this.CachedData;
                if (data != null)
                    return data.UserSID;
                return this.Activity.SID;
            }
        }
        public override string UserName
        {
            get
            {
                var data = this.CachedData;
                // Cached activities resolve the user name through the shared
                // LFActivity.GetCachedUserName helper.
                if (data != null)
                    return LFActivity.GetCachedUserName(this, true);
                return this.Activity.UserName;
            }
        }

        /// <summary>
        /// The as cast gives null rather than an exception when the backing object is missing or of
        /// another type.
        /// </summary>
        private LFSO90Lib.ILFCreateDocumentSignatureActivity Activity { get { return this.BackingObject as LFSO90Lib.ILFCreateDocumentSignatureActivity; } }
    }
}
