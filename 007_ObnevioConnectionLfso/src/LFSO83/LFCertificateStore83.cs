/*
 * Wraps an LFSO83Lib certificate store. Queries return the raw library collections inside an
 * LFCollection83 that carries this store's connection, so each certificate is converted only as
 * the collection is enumerated. Single lookups wrap their result in an LFX509Certificate83 at
 * once.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFCertificateStore83 : LFCertificateStore
    {
        public LFCertificateStore83(LFSO83Lib.ILFCertificateStore store, LFConnection connection)
            : base(store, connection)
        {
        }

        private LFSO83Lib.ILFCertificateStore Store
        {
            get { return (LFSO83Lib.ILFCertificateStore)this.BackingObject; }
        }
        public override LFCollection<LFX509Certificate> GetAllCertificatesInStore()
        {
            object value = this.Store.GetAllCertificatesInStore();
            return new LFCollection83<LFX509Certificate>(value, this.Connection);
        }

        public override LFX509Certificate GetCertificateByThumbprint(string thumbprint)
        {
            return new LFX509Certificate83(this.Store.GetCertificateByThumbprint(thumbprint), this.Connection);
        }

        public override LFCollection<LFX509Certificate> GetCertificatesWithAssociatedSID(string sid, bool recurseGroup)
        {
            object value = this.Store.GetCertificatesWithAssociatedSID(sid, recurseGroup);
            return new LFCollection83<LFX509Certificate>(value, this.Connection);
        }

        public override LFCollection<LFX509Certificate> GetCertificatesWithSubject(string subject)
        {
            object value = this.Store.GetCertificatesWithSubject(subject);
            return new LFCollection83<LFX509Certificate>(value, this.Connection);
        }

        public override void RemoveCertificate(LFX509Certificate certificate)
        {
            // The certificate's backing object must be the library's LFX509Certificate coclass; a
            // wrapper around anything else makes the cast throw before the store is touched.
            LFSO83Lib.LFX509Certificate cert83 = (LFSO83Lib.LFX509Certificate)certificate.BackingObject;
            this.Store.RemoveCertificate(cert83);
        }

        public override void RemoveCertificateByThumbprint(string thumbprint)
        {
            // Removes by thumbprint string alone, so no certificate wrapper is needed.
            this.Store.RemoveCertificateByThumbprint(thumbprint);
        }
    }
}
