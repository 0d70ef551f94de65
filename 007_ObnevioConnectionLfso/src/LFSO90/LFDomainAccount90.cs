using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// A Obnevio SDK version 9.0 and above implementation of a ILFDomainAccount object.
    /// </summary>
    internal class LFDomainAccount90 : LFSecurableTrustee90, ILFDomainAccount
    {
        #region Constructor/Dispose
        /// <summary>
        /// The domain account is passed to the base class as an ILFSecurableTrustee, so the shared
        /// attribute and tag members work on the same COM object.
        /// </summary>
        public LFDomainAccount90(LFSO90Lib.ILFDomainAccount backingObject, LFConnection connection) : 
            base((LFSO90Lib.ILFSecurableTrustee)backingObject, connection)
        {
        }
        #endregion // Constructor/Dispose

        #region Properties

        /// <summary>
        /// The Obnevio COM API object that backs all functionality for this object
        /// </summary>
        private LFSO90Lib.ILFDomainAccount LFSO
        {
            // This typed view is for members specific to domain accounts; the shared members use
            // the base class cast.
            get { return (LFSO90Lib.ILFDomainAccount)this.BackingObject; }
        }
        #endregion // Properties
    }
}
