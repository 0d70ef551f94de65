/*
 * Exposes a repository certificate record through LFX509Certificate. The associated trustee SID
 * comes from the record itself, while issuer, subject, serial, thumbprint, algorithm, dates and
 * raw bytes come from the X509Certificate2 it carries. Export writes that certificate to a file.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal sealed class LFX509CertificateRA : LFX509Certificate
    {
        #region Fields

        public LFX509CertificateRA(LfX509Certificate certificate, LFConnection connection)
            : base(certificate, connection)
        {
        }

        #region Properties

        private X509Certificate2 X509Certificate
        {
            // Both private properties read the same backing object; this one returns the
            // X509Certificate2 wrapped inside it.
            get { return ((LfX509Certificate)base.BackingObject).Certificate; }
        }

        private LfX509Certificate Certificate
        {
            get { return (LfX509Certificate)this.BackingObject; }
        }
        #endregion Properties

        #endregion Fields

        #region LFX509Certificate

        public override string AssociatedTrusteeSID
        {
            get { return this.Certificate.AssociatedSid.Value; }
        }


        public override string Issuer
        {
            get { return this.X509Certificate.Issuer; }
        }

        public override Array RawData
        {
            // The encoded certificate's byte array is returned typed as Array.
            get { return this.X509Certificate.RawData; }
        }

        public override string Serial
        {
            get { return this.X509Certificate.SerialNumber; }
        }

        public override string SignatureAlgorithm
        {
            // Returns the friendly name of the signature algorithm's OID, such as sha256RSA.
            get { return this.X509Certificate.SignatureAlgorithm.FriendlyName; }
        }

        public override string Subject
        {
            get { return this.X509Certificate.Subject; }
        }

        public override string Thumbprint
        {
            get { return this.X509Certificate.Thumbprint; }
        }

        public override DateTime ValidFrom
        {
            get
            {
                DateTime validFrom;
                // GetEffectiveDateString returns a local-time string in the current culture, which
                // is parsed back here; if parsing fails, DateTime.MinValue is returned instead of
                // throwing.
                if (!DateTime.TryParse(this.X509Certificate.GetEffectiveDateString(), out validFrom))
                {
                    validFrom = DateTime.MinValue;
                }
                return validFrom;
            }
        }

        public override DateTime ValidTo
        {
            get
            {
                DateTime expirationDate;
                // Uses the same parse as ValidFrom; a failed parse also yields DateTime.MinValue,
                // not a late date.
                if (!DateTime.TryParse(this.X509Certificate.GetExpirationDateString(), out expirationDate))
                {
                    expirationDate = DateTime.MinValue;
                }
                return expirationDate;
            }
        }

        public override void Export(string path)
        {
            // X509ContentType.Cert produces the DER-encoded certificate without a private key, and
            // WriteAllBytes creates the file or overwrites an existing one.
            System.IO.File.WriteAllBytes(path, this.Certificate.Certificate.Export(X509ContentType.Cert));
        }

        #endregion LFX509Certificate

    }
}
