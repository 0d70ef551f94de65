using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Wraps one volume object of the COM interface; values are read live from the backing object.
    /// </summary>
    internal sealed class LFVolume82 : LFVolume
    {
        public LFVolume82(LFSO82Lib.ILFVolume volume, LFConnection connection)
            : base(volume, connection)
        {
        }

        /// <summary>
        /// The volume portion of a volume reference.
        /// </summary>
        public override int ID
        {
            get { return this.LFSO.ID; }
        }

        /// <summary>
        /// The name of the volume.
        /// </summary>
        public override string Name
        {
            get { return this.LFSO.Name; }
        }

        /// <summary>
        /// The unique identifier of the volume.
        /// </summary>
        public override string UniqueId
        {
            get { return this.LFSO.UniqueID; }
        }

        /// <summary>
        /// The base class must have been given an ILFVolume, or this cast throws
        /// InvalidCastException.
        /// </summary>
        private LFSO82Lib.ILFVolume LFSO
        {
            get { return (LFSO82Lib.ILFVolume)this.BackingObject; }
        }
    }
}
