/*
 * Exposes a native LFSO81Lib volume as a read-only LFVolume; ID, Name and UniqueId are read
 * straight from the native object, with UniqueId mapping to the native UniqueID.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFVolume81 : LFVolume
    {
        public LFVolume81(LFSO81Lib.ILFVolume volume, LFConnection connection) : base(volume,connection)
        {}

        private LFSO81Lib.ILFVolume LFSO
        {
            get{return (LFSO81Lib.ILFVolume)BackingObject;}
        }

        public override int ID
        {
            get { return LFSO.ID; }
        }

        public override string Name
        {
            get { return LFSO.Name; }
        }

        public override string UniqueId
        {
            get { return LFSO.UniqueID; }
        }
    }
}
