/*
 * Wraps a 9.0 version-data object so its version number and latest-version flag can be read. Each
 * property takes the object kept by the base class, casts it to the 9.0 type and reads the value
 * through its ILFVersionData interface.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFVersionData90 : LFVersionData
    {
        #region Public Methods

        public LFVersionData90(object versionData, LFConnection connection) : base(versionData, connection)
        {
        }

        #endregion

        #region Private Properties
        /// <summary>
        /// The cast runs on every access, so if BackingObject holds another type, each property
        /// read throws InvalidCastException; construction alone does not.
        /// </summary>
        private LFSO90Lib.LFVersionData LFSO
        {
            get
            {
                return (LFSO90Lib.LFVersionData)this.BackingObject;
            }
        }

        #endregion Private Properties

        #region Public Properties

        public override bool IsLatestVersion
        {
            get
            {
                return ((LFSO90Lib.ILFVersionData)this.LFSO).IsLatestVersion;
            }
        }
        public override int Version
        {
            get
            {
                return ((LFSO90Lib.ILFVersionData)this.LFSO).Version;
            }
        }

        #endregion

    }
}
