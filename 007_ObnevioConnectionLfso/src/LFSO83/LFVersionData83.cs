/*
 * Adapts a version record from the LFSO83 library to the shared LFVersionData contract. It casts
 * the stored backing object on each read and forwards the version number and latest-version flag
 * to it.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO83
{
    sealed internal class LFVersionData83 : LFVersionData
    {
        #region Constructor
    
        public LFVersionData83(object versionData, LFConnection connection)
        : base(versionData, connection)
        {
        }

        #endregion

        #region Properties

        private LFSO83Lib.LFVersionData LFSO
        {
            // Casts on every access instead of caching, so a backing object of any other type
            // throws InvalidCastException here.
            get { return (LFSO83Lib.LFVersionData)this.BackingObject; }
        }

        public override bool IsLatestVersion
        {
            get { return ((LFSO83Lib.ILFVersionData)this.LFSO).IsLatestVersion; }
        }

        public override int Version
        {
            get { return ((LFSO83Lib.ILFVersionData)this.LFSO).Version; }
        }

        #endregion
    }
}
