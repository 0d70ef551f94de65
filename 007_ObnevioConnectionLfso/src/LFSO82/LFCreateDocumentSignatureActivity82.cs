/*
 * Exposes a document-signature activity record from the LFSO82 COM library through the
 * version-neutral LFCreateDocumentSignatureActivity base, with each property reading directly from
 * the wrapped COM object on every access.
 */
namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFCreateDocumentSignatureActivity82 : LFCreateDocumentSignatureActivity
    {
        internal LFCreateDocumentSignatureActivity82(LFSO82Lib.ILFCreateDocumentSignatureActivity activity, LFConnection connection) : base(activity, connection)
        {
        }

        public override int SignatureId
        {
            get { return Activity.SignatureID; }
        }

        public override string EntryGUID
        {
            get { return Activity.EntryGUID; }
        }

        public override int EntryId
        {
            get { return Activity.EntryID; }
        }

        public override string EntryPath
        {
            get { return Activity.EntryPath; }
        }

        public override long SequenceNumber
        {
            get { return Activity.SequenceNumber; }
        }

        public override string SID
        {
            get { return Activity.SID; }
        }

        public override string UserName
        {
            get { return Activity.UserName; }
        }

        /// <summary>
        /// Recasts BackingObject to the LFSO82 interface on each access, so every property above
        /// reads through this one cast rather than through a typed field.
        /// </summary>
        private LFSO82Lib.ILFCreateDocumentSignatureActivity Activity
        {
            get
            {
                return (LFSO82Lib.ILFCreateDocumentSignatureActivity)BackingObject;
            }
        }
    }
}
