// Stands in for the native error codes of the repository client (its EFM_E_* codes as the client library names them
// for its callers); the values are this stand-in's own.

namespace Obnevio
{
    public static class WMillNativeMethods
    {
        /// <summary>The client's error codes, numbered after the stand-in server's own codes (ErrorCodes, 9000 and up).</summary>
        public enum RepositoryAccessCodes
        {
            /// <summary>An attachment (an image of a signature) was named by an id that no attachment has.</summary>
            EFM_E_ATTACHMENT_ID_NOT_FOUND = 9101,
            /// <summary>The chain of a signing certificate could not be verified.</summary>
            EFM_E_CERT_VERIFY_CHAIN = 9102,
        }
    }
}
