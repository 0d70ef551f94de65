/*
 * Wraps an LFSO90 certificate store for the common layer. Each lookup passes its arguments
 * unchanged to the library store and wraps the result. A single match becomes an
 * LFX509Certificate90, and a set of matches becomes an LFCollection90 that converts items only
 * while it is enumerated. This store's connection is passed to every wrapper. Removal works either
 * from a certificate wrapper, whose backing object must be an LFSO90 certificate, or from a
 * thumbprint string.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    internal class LFCertificateStore90 : LFCertificateStore
    {
        public LFCertificateStore90(LFSO90Lib.ILFCertificateStore store, LFConnection connection)
            : base(store, connection)
        { }

        private LFSO90Lib.ILFCertificateStore Store { get { return (LFSO90Lib.ILFCertificateStore)this.BackingObject; } }

        public override LFCollection<LFX509Certificate> GetAllCertificatesInStore()
        {
            return new LFCollection90<LFX509Certificate>(this.Store.GetAllCertificatesInStore(), this.Connection);
        }

		public override LFX509Certificate GetCertificateByThumbprint(string thumbprint)
		{
			// The library result is wrapped as returned, with no null check here.
			return new LFX509Certificate90(this.Store.GetCertificateByThumbprint(thumbprint), this.Connection);
		}

		public override LFCollection<LFX509Certificate> GetCertificatesWithAssociatedSID(string sid, bool recurseGroup)
        {
            // Both the SID and the recurseGroup flag go to the library unchanged.
            return new LFCollection90<LFX509Certificate>(this.Store.GetCertificatesWithAssociatedSID(sid, recurseGroup), this.Connection);
        }

        public override LFCollection<LFX509Certificate> GetCertificatesWithSubject(string subject)
        {
            return new LFCollection90<LFX509Certificate>(this.Store.GetCertificatesWithSubject(subject), this.Connection);
        }

        public override void RemoveCertificate(LFX509Certificate certificate)
        {
            // The library certificate is taken from the common-layer wrapper's backing object.
            LFSO90Lib.LFX509Certificate lfsoCert = (LFSO90Lib.LFX509Certificate)certificate.BackingObject;
            this.Store.RemoveCertificate(lfsoCert);
        }

        public override void RemoveCertificateByThumbprint(string thumbprint)
        {
            this.Store.RemoveCertificateByThumbprint(thumbprint);
        }

    }
}
