/*
 * Shows a repository DocumentSignatureInfo through the common LFDocumentSignature. Property reads
 * go straight to the info object. Counter-signatures and target signatures are returned as
 * LFCollectionRA lists over the same connection. Verification converts the flags to the
 * repository's form and the result back again, both through EnumRA.Parse.
 * EnsureCertificateIsInStore puts the signing certificate into a .NET X509Store when the store
 * lacks it.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// A digital signature of a document.
    /// </summary>
    internal sealed class LFDocumentSignatureRA : LFDocumentSignature
    {
        internal LFDocumentSignatureRA(DocumentSignatureInfo signature, LFConnection connection)
            : base(signature, connection)
        {
        }

        /// <summary>
        /// The cast runs on every access, so a BackingObject of another type throws
        /// InvalidCastException.
        /// </summary>
        private DocumentSignatureInfo Signature
        {
            get { return (DocumentSignatureInfo)BackingObject; }
        }

        public override string Comments
        {
            get { return Signature.Comments; }
        }

        public override Array DigitalTimestamp
        {
            get { return Signature.DigitalTimestamp; }
        }

        public override int DocumentVersion
        {
            get { return Signature.DocumentVersion; }
        }

        public override bool IsCounterSignature
        {
            get { return Signature.IsCounterSignature; }
        }

        public override byte[] Image
        {
            get { return Signature.Image; }
        }

        public override string ImageMimeType
        {
            get { return Signature.ImageMimeType; }
        }

        public override int SignatureId
        {
            get { return Signature.Id; }
        }

        public override string SignatureMethod
        {
            get { return Signature.SignatureMethod; }
        }

        public override string SignerSID
        {
            // A missing signer SID gives null here, whereas a missing certificate gives an empty
            // thumbprint in SigningCertificateThumbprint below. Callers need different tests for
            // the two cases.
            get { return Signature.SignerSid == null ? null : Signature.SignerSid.Value; }
        }

        public override string SigningCertificateThumbprint
        {
            // When there is no certificate, string.Empty is returned, never null.
            get { return Signature.SigningCertificate == null ? string.Empty : Signature.SigningCertificate.Thumbprint; }
        }

        public override Array SignatureValue
        {
            get { return Signature.SignatureValue; }
        }

        public override DateTime TimeStamp
        {
            get { return Signature.Timestamp; }
        }

        public override LFCollection<LFDocumentSignature> GetCounterSignatures()
        {
            // Both lists are built over this signature's connection.
            return new LFCollectionRA<LFDocumentSignature, DocumentSignatureInfo>(Signature.GetCounterSignatures(), Connection);
        }

        public override LFCollection<LFDocumentSignature> GetTargetSignatures()
        {
            return new LFCollectionRA<LFDocumentSignature, DocumentSignatureInfo>(Signature.GetTargetSignatures(), Connection);
        }

        public override void Delete(bool invalidateCounterSignatures)
        {
            Signature.Delete(invalidateCounterSignatures);
        }

        public override SignatureVerificationStatus Verify(SignatureVerificationFlags verificationFlags)
        {
            // The flags are converted to the repository's type, and the status is converted back,
            // through two overloads of EnumRA.Parse.
            return EnumRA.Parse(Signature.Verify(EnumRA.Parse(verificationFlags)));
        }

        public override SignatureVerificationStatus VerifyEx(SignatureVerificationFlags verificationFlags, LFCertificateStore certificateStore)
        {
            // The common store is unwrapped to its LfCertificateStore backing object. A null store
            // throws NullReferenceException, and a store backed by another type throws
            // InvalidCastException.
            return EnumRA.Parse(Signature.Verify(EnumRA.Parse(verificationFlags), (LfCertificateStore)certificateStore.BackingObject));
        }

        /// <summary>
        /// Adds the signing certificate to the store unless it is there already; false when the
        /// signature has no certificate.
        /// </summary>
        public override bool EnsureCertificateIsInStore(X509Store certificateStore)
        {
            // The certificate is read once into a local, so the null test, the thumbprint lookup
            // and the Add all use the same certificate.
            X509Certificate2 certificate = Signature.SigningCertificate;
            if (certificate == null)
            {
                return false;
            }
            // Passing false for validOnly matches by thumbprint regardless of validity, so an
            // expired copy that is already in the store prevents a second Add. The store must
            // already be open, and opened for writing for the Add to succeed.
            if (certificateStore.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
            {
                certificateStore.Add(certificate);
            }
            // true covers both cases: the certificate was added, or it was already present.
            return true;
        }
    }
}
