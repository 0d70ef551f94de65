/*
 * Presents a digital signature stored in LFSO83Lib as an LFDocumentSignature. Property getters
 * read straight from the wrapped signature, and the operations forward to it after translating
 * arguments between the two type systems. Counter and target signatures come back as new
 * LFCollection83 wrappers on the same connection, and verification results are mapped through
 * Enum83.ToWorkflow. EnsureCertificateIsInStore copies the signer's certificate from the
 * repository's certificate store into a local X509Store when the local store has no copy.
 */
using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFDocumentSignature83 : LFDocumentSignature
    {
        internal LFDocumentSignature83(LFSO83Lib.ILFDocumentSignature signature, LFConnection connection)
            : base(signature, connection)
        { }

        public override string Comments
        {
            get { return Signature.Comments; }
        }

        public override System.Array DigitalTimestamp
        {
            get { return Signature.DigitalTimestamp; }
        }

        public override int DocumentVersion
        {
            get { return Signature.DocumentVersion; }
        }

        public override byte[] Image
        {
            // The underlying Image value is cast to byte[], whereas DigitalTimestamp and
            // SignatureValue are passed on as untyped System.Array.
            get { return (byte[])Signature.Image; }
        }

        public override string ImageMimeType
        {
            get { return Signature.ImageMimeType; }
        }

        public override int SignatureId
        {
            get { return Signature.SignatureID; }
        }

        public override string SignatureMethod
        {
            get { return Signature.SignatureMethod; }
        }

        public override string SignerSID
        {
            get { return Signature.SignerSID; }
        }

        public override string SigningCertificateThumbprint
        {
            get { return Signature.SigningCertificateThumbprint; }
        }

        public override System.Array SignatureValue
        {
            get { return Signature.SignatureValue; }
        }

        public override DateTime TimeStamp
        {
            get { return Signature.Timestamp; }
        }

        public override bool IsCounterSignature
        {
            get { return Signature.IsCounterSignature; }
        }

        private LFSO83Lib.ILFDocumentSignature Signature
        {
            get { return (LFSO83Lib.ILFDocumentSignature)BackingObject; }
        }

        public override void Delete(bool invalidateCounterSignatures)
        {
            Signature.Delete(invalidateCounterSignatures);
        }

        public override LFCollection<LFDocumentSignature> GetCounterSignatures()
        {
            return new LFCollection83<LFDocumentSignature>(
                Signature.GetCounterSignatures(LFSO83Lib.Document_Signature_Property.COUNTERSIGNS_ALLPROPS),
                this.Connection
                );
        }

        public override LFCollection<LFDocumentSignature> GetTargetSignatures()
        {
            return new LFCollection83<LFDocumentSignature>(
                Signature.GetTargetSignatures(LFSO83Lib.Document_Signature_Property.TARGETSIGNS_ALLPROPS),
                this.Connection
                );
        }

        /// <summary>
        /// The flags enum is passed as its raw int value, so its members must match the numeric
        /// flags the wrapped object expects; VerifyEx does the same.
        /// </summary>
        public override SignatureVerificationStatus Verify(SignatureVerificationFlags verificationFlags)
        {
            return Enum83.ToWorkflow(Signature.Verify((int)verificationFlags));
        }

        public override SignatureVerificationStatus VerifyEx(SignatureVerificationFlags verificationFlags, LFCertificateStore certificateStore)
        {
            // Hints go as a flat object array holding the key "AdditionalStore" followed by the
            // caller's certificate store, which is unwrapped to its LFSO83Lib interface; a store
            // from another implementation fails this cast.
            object[] verificationHints = { "AdditionalStore", (LFSO83Lib.ILFCertificateStore)certificateStore.BackingObject };
            return Enum83.ToWorkflow(Signature.VerifyEx((int)verificationFlags, verificationHints));
        }

        public override bool EnsureCertificateIsInStore(System.Security.Cryptography.X509Certificates.X509Store certificateStore)
        {
            string thumbprint = SigningCertificateThumbprint;
            // The final argument does not limit the search to valid certificates, so any copy
            // already in the store is counted whether or not its chain is valid.
            System.Security.Cryptography.X509Certificates.X509Certificate2Collection certs =
                certificateStore.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, thumbprint, false);
            // When no local copy is found, the certificate is fetched by thumbprint from the
            // repository database's store, rebuilt from its raw bytes and added. True is returned
            // only in this case, so callers can tell whether the store was changed.
            if (certs.Count == 0)
            {
                // Repository is cast to an LFSO83Lib database, so this path needs a repository
                // backed by that library.
                LFSO83Lib.ILFDatabase database = (LFSO83Lib.ILFDatabase)Repository.BackingObject;
                LFSO83Lib.ILFX509Certificate lfCert = database.CertificateStore.GetCertificateByThumbprint(thumbprint);
                byte[] rawData = (byte[])lfCert.RawData;
                System.Security.Cryptography.X509Certificates.X509Certificate2 addCert =
                    new System.Security.Cryptography.X509Certificates.X509Certificate2(rawData);
                certificateStore.Add(addCert);
                return true;
            }
            // False means a matching certificate was already present, and the store is left
            // untouched.
            return false;
        }
    }
}
