using System;
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    /// <summary>
    /// Both properties read through to the backing object on every access; no value is cached in
    /// this wrapper.
    /// </summary>
    internal sealed class LFVersionData81 : LFVersionData
    {
        #region Constructors

        /// <summary>
        /// Constructs a new LFVersionData81 object.
        /// </summary>
        public LFVersionData81(LFConnection connection)
            : base(new LFVersionDataClass(), connection)
        { }

        /// <summary>
        /// Wraps the passed in lfso LFVersionData object. Only for internal use.
        /// </summary>
        public LFVersionData81(object versionData, LFConnection connection)
            : base(versionData, connection)
        { }

        #endregion

        #region Private_Methods

        /// <summary>
        /// Returns the backing Obnevio SO object.
        /// </summary>
        private LFSO81Lib.LFVersionData LFSO
        {
            get 
            { 
                // The backing object must be the concrete version data class; any other object
                // makes this cast, and so every property read, throw InvalidCastException.
                return (LFSO81Lib.LFVersionData)BackingObject; 
            }
        }

        #endregion

        #region ILFVersionData Related Methods and Properties

        /// <summary>
        /// Gets a value indicating whether this is the last version of the folder, document, or page.
        /// <para><b>Remarks:</b> This property is read-only.</para>
        /// </summary>
        public override bool IsLatestVersion
        {
            get { return LFSO.IsLatestVersion; }
        }

        /// <summary>
        /// Gets the version number that the specified version corresponds to.
        /// <para><b>Remarks:</b> This property is read-only.</para>
        /// </summary>
        public override int Version
        {
            get 
            { 
                // Returned unchanged; no range check is applied here.
                return LFSO.Version; 
            }
        }

        #endregion
    }
}
