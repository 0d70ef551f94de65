using System;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Specifies operations performed when an electronic signature is verified.
    /// </summary>
    [Flags]
    public enum SignatureVerificationFlags
    {
        /// <summary>
        /// No options are specified.
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// Verify the trustworthiness of all other certificates in the certificate chain recursively 
        /// up to the root CA certificate.
        /// </summary>
        CheckRecursive = 0x00000001,
        /// <summary>
        /// Do not verify expiration or key usage restrictions.
        /// </summary>
        IgnoreKeyValidity = 0x00000002,
        /// <summary>
        /// Verify the signature of the current version of the document.
        /// </summary>
        VerifyCurrentRevision = 0x00000004,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        Advanced = 0x8,
        AutoConfirm = 0x10,
        CheckRevocation = 0x20,
        General = 0x40,
        RequireSignatureConfirmation = 0x80
    }

    /// <summary>
    /// Represents status of a verification of an electronic signature.
    /// </summary>
    public enum SignatureVerificationStatus
    {
        /// <summary>
        /// Signature has been successfully verified.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Signature is invalid.
        /// </summary>
        InvalidSignature = 1,
        /// <summary>
        /// Signature is untrusted.
        /// </summary>
        UntrustedSignature = 2,
        /// <summary>
        /// Digitial Signatures are not avilable on an unlicensed system.
        /// </summary>
        Unknown = 3,
        /// <summary>
        /// The names that the repository access wrappers (008) give.
        /// </summary>
        DocumentAndSignatureBlobCorrupted = 4,
        DocumentUnmodified = 5,
        NoSignatureFound = 6,
        SignatureBlobCorrupted = 7
    }

}
