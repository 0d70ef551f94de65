/*
 * Declares the read-only shape of a certificate reached through a connection: its identity and
 * validity fields, its raw data and an export to a file path. Each member is left to a subclass
 * wrapping the library's backing object. Three string constants name the load methods for file,
 * store and buffer.
 */
using System;

using cert = System.Security.Cryptography.X509Certificates;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Represents a certificate
    /// </summary>
    public abstract class LFX509Certificate : LFObject
    {
        #region Public constants

        public const String LoadMethodFromFile = "LFLoadCertFromFile";
        public const String LoadMethodFromStore = "LFLoadCertFromStore";
        public const String LoadCertificateFromBuffer = "LFLoadCertFromBuffer";

        #endregion

        #region Public methods

        /// <summary>
        /// Exports a certificate to the specifed path location
        /// </summary>
        /// <param name="path">Path to export to</param>
        public abstract void Export(String path);

        #endregion

        #region Public properties

        public abstract String AssociatedTrusteeSID { get; }
        public abstract String Issuer { get; }
        /// <summary>
        /// Typed as a plain Array, not a byte array, so callers get elements back as object unless
        /// they cast.
        /// </summary>
        public abstract Array RawData { get; }
        public abstract String Serial { get; }
        public abstract String SignatureAlgorithm { get; }
        public abstract String Subject { get; }
        public abstract String Thumbprint { get; }
        public abstract DateTime ValidFrom { get; }
        public abstract DateTime ValidTo { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so instances come only from subclasses; the backing object and connection
        /// pass straight to LFObject.
        /// </summary>
        protected LFX509Certificate(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion
    }
}
