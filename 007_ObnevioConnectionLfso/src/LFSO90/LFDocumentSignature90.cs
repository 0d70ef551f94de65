using System;
using Obnevio.Connection.Lfso;
using Obnevio.Connection.Lfso.LFSO90;
using LFSO90Lib;
using System.Security.Cryptography.X509Certificates;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// A Obnevio SDK version 9.0 and above implementation of a Document_Signature object.
    /// </summary>
    internal sealed class LFDocumentSignature90 : LFDocumentSignature
    {
        internal LFDocumentSignature90(LFSO90Lib.ILFDocumentSignature signature, LFConnection connection)
            : base(signature, connection)
        {
        }

        /// <summary>
        /// Additional comments entered during digital signature creation.
        /// </summary>
        public override string Comments
        {
            get { return this.Signature.Comments; }
        }

        /// <summary>
        /// Digital timestamp received from a Digital Signature Service. 
        /// A non-empty value for this property indicates a non-repudiable signature.
        /// </summary>
        public override Array DigitalTimestamp
        {
            get { return this.Signature.DigitalTimestamp; }
        }

        /// <summary>
        /// Returns the version of the document at the time the document was digitally signed.
        /// </summary>
        public override int DocumentVersion
        {
            get { return this.Signature.DocumentVersion; }
        }

        /// <summary>
        /// Gets the signature image.
        /// </summary>
        public override byte[] Image
        {
            // The COM property returns an untyped array, and this cast to byte[] throws if the
            // image comes back as any other array type.
            get { return (byte[])this.Signature.Image; }
        }

        /// <summary>
        /// Gets the mime type of the signature image.
        /// </summary>
        public override string ImageMimeType
        {
            get { return this.Signature.ImageMimeType; }
        }

        /// <summary>
        /// Gets the identifier of the signature.
        /// </summary>
        public override int SignatureId
        {
            get { return this.Signature.SignatureID; }
        }

        /// <summary>
        /// Gets the signature method of the signature.
        /// </summary>
        public override string SignatureMethod
        {
            get { return this.Signature.SignatureMethod; }
        }

        /// <summary>
        /// Gets the Signer SID of type string that digitally signed the document.
        /// </summary>
        public override string SignerSID
        {
            get { return this.Signature.SignerSID; }
        }

        /// <summary>
        /// Gets the thumbprint hex string of the signing certificate that was used to generate the signature.
        /// </summary>
        public override string SigningCertificateThumbprint
        {
            get { return this.Signature.SigningCertificateThumbprint; }
        }

        /// <summary>
        /// Signature value.
        /// </summary>
        public override Array SignatureValue
        {
            get { return this.Signature.SignatureValue; }
        }

        /// <summary>
        /// Gets the time at which the object was timestamped.
        /// </summary>
        public override DateTime TimeStamp
        {
            get { return this.Signature.Timestamp; }
        }

        /// <summary>
        /// Indicates whether the signature is a counter signature.
        /// </summary>
        public override bool IsCounterSignature
        {
            get { return this.Signature.IsCounterSignature; }
        }

        /// <summary>
        /// Every member reads through this cast, so the wrapper must be built around an
        /// ILFDocumentSignature.
        /// </summary>
        private LFSO90Lib.ILFDocumentSignature Signature
        {
            get { return (LFSO90Lib.ILFDocumentSignature)this.BackingObject; }
        }

        public override void Delete(bool invalidateCounterSignatures)
        {
            this.Signature.Delete(invalidateCounterSignatures);
        }

        public override LFCollection<LFDocumentSignature> GetCounterSignatures()
        {
            // Document_Signature_Property.All asks for every signature property, so the wrapped
            // signatures have their data loaded.
            return new LFCollection90<LFDocumentSignature>(this.Signature.GetCounterSignatures(LFSO90Lib.Document_Signature_Property.All), this.Connection);
        }

        public override LFCollection<LFDocumentSignature> GetTargetSignatures()
        {
            return new LFCollection90<LFDocumentSignature>(this.Signature.GetTargetSignatures(LFSO90Lib.Document_Signature_Property.All), this.Connection);
        }

        public override SignatureVerificationStatus Verify(SignatureVerificationFlags verificationFlags)
        {
            // The flags enum is passed as its integer value, so its members must keep the same
            // numeric values as the COM flags.
            return Enum90.ToWorkflow(this.Signature.Verify((int)verificationFlags));
        }

        public override SignatureVerificationStatus VerifyEx(SignatureVerificationFlags verificationFlags, LFCertificateStore certificateStore)
        {
            // VerifyEx takes extra options as name/value pairs in one object array: the name at
            // index 0, the value at index 1.
            object[] extra = new object[2];
            extra[0] = "AdditionalStore";
            // The certificate store must be backed by a COM ILFCertificateStore or this cast
            // throws.
            extra[1] = (LFSO90Lib.ILFCertificateStore)certificateStore.BackingObject;
            return Enum90.ToWorkflow(this.Signature.VerifyEx((int)verificationFlags, extra));
        }

        public override bool EnsureCertificateIsInStore(X509Store certificateStore)
        {
            string thumbprint = SigningCertificateThumbprint;
            // The final false argument counts any copy already in the store, valid or not.
            X509Certificate2Collection certs = certificateStore.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);

            if (certs.Count == 0)
            {
                // The certificate is taken from the repository's own certificate store. Repository
                // must wrap an ILFDatabase for this cast to work.
                LFSO90Lib.ILFDatabase lfsoDb = (LFSO90Lib.ILFDatabase)Repository.BackingObject;
                LFSO90Lib.ILFX509Certificate lfsoCert = lfsoDb.CertificateStore.GetCertificateByThumbprint(thumbprint);
                byte[] certData = (byte[])lfsoCert.RawData;
                X509Certificate2 cert = new X509Certificate2(certData);
                certificateStore.Add(cert);
                // True means the store was changed; false means a matching certificate was already
                // there.
                return true;
            }
            return false;
        }
    }
}
