/*
 * Exposes a 90-library X.509 certificate as LFX509Certificate. Every member is a read-only
 * pass-through to the backing certificate, except Export, which has the library write the
 * certificate to a path.
 */
using System;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFX509Certificate90 : LFX509Certificate
    {
        internal LFX509Certificate90(LFSO90Lib.ILFX509Certificate certificate, LFConnection connection)
            : base(certificate, connection)
        {
        }

        LFSO90Lib.ILFX509Certificate Certificate
        {
            get
            {
                return (LFSO90Lib.ILFX509Certificate)BackingObject;
            }
        }

        public override string AssociatedTrusteeSID
        {
            get { return this.Certificate.AssociatedTrusteeSID; }
        }

        public override string Issuer
        {
            get { return this.Certificate.Issuer; }
        }

        /// <summary>
        /// The raw certificate data is returned as the library gives it, typed only as
        /// System.Array.
        /// </summary>
        public override System.Array RawData
        {
            get { return this.Certificate.RawData; }
        }

        public override string Serial
        {
            get { return this.Certificate.Serial; }
        }

        public override string SignatureAlgorithm
        {
            get { return this.Certificate.SignatureAlgorithm; }
        }

        public override string Subject
        {
            get { return this.Certificate.Subject; }
        }

        public override string Thumbprint
        {
            get { return this.Certificate.Thumbprint; }
        }

        /// <summary>
        /// ValidFrom and ValidTo are the library's DateTime values, passed through with no
        /// time-zone conversion here.
        /// </summary>
        public override DateTime ValidFrom
        {
            get { return this.Certificate.ValidFrom; }
        }

        public override DateTime ValidTo
        {
            get { return this.Certificate.ValidTo; }
        }

        /// <summary>
        /// Export hands the path to the library, which does the writing.
        /// </summary>
        public override void Export(string path)
        {
            this.Certificate.Export(path);
        }
    }
}
