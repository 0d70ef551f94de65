using System;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Bits combine, so a value can name any mix of the three checks; All is the union of every
    /// defined bit.
    /// </summary>
    [Flags]
    public enum SignatureVerificationFailureOptions
    { 
        None = 0x0000,
        Revocation = 0x0001,
        CryptographicAlgorithms = 0x0002,
        Signature = 0x0004,
        
        All = Revocation | CryptographicAlgorithms | Signature
    }

    /// <summary>
    /// Each flag is its own bit so settings can be combined; All must be widened when a new flag is
    /// added.
    /// </summary>
    [Flags]
    public enum DocumentSigningFlags
    { 
        /// <summary>
        /// Do not use any flags
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// Use the latest version of the document
        /// </summary>
        UseLatestVersion = 0x0001,

        /// <summary>
        /// Include the image in the signature
        /// </summary>
        IncludeImage = 0x0002,
        
        /// <summary>
        /// Include the comment in the signature
        /// </summary>
        IncludeComment = 0x0004,

        /// <summary>
        /// Include a list of signature ids that the current signature is a countersignature to
        /// </summary>
        IncludeSignatureIds = 0x00008,

        /// <summary>
        /// Include all the flags
        /// </summary>
        All = UseLatestVersion | IncludeImage | IncludeComment | IncludeSignatureIds
    }
    /// <summary>
    /// Only bit 0x0002 is defined; bit 0x0001 is left unused here.
    /// </summary>
    [Flags]
    public enum DocumentSigningValidationFlags
    { 
        None = 0x0000,
        OverrideExpiration = 0x0002
    }
}
