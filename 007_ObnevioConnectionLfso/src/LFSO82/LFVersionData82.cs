using System;

namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Provides information about an individual version of an Entry.
    /// </summary>
    internal sealed class LFVersionData82 : LFVersionData
    {
        public LFVersionData82(object versionData, LFConnection connection)
            : base(versionData, connection)
        {
        }

        /// <summary>
        /// Each read casts the backing object again, so this class keeps no typed copy of its own.
        /// </summary>
        private LFSO82Lib.LFVersionData LFSO
        {
            get
            {
                // Throws InvalidCastException when the backing object is not an LFSO82Lib version
                // object.
                return (LFSO82Lib.LFVersionData)BackingObject;
            }
        }

        /// <summary>
        /// Gets whether this version corresponds the current version
        /// of the document.
        /// </summary>
        public override bool IsLatestVersion
        {
            get
            {
                return ((LFSO82Lib.ILFVersionData)this.LFSO).IsLatestVersion;
            }
        }

        /// <summary>
        /// Gets this version number.
        /// </summary>
        public override int Version
        {
            get
            {
                // Read from the COM object on every access, never cached.
                return ((LFSO82Lib.ILFVersionData)this.LFSO).Version;
            }
        }
    }
}
