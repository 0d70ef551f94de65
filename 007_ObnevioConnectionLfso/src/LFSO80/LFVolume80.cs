/*
 * Exposes a volume from the LFSO80 library through the LFVolume base type. ID, Name and UniqueId
 * are read straight from the wrapped COM object on each access, with nothing cached.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
    using LFSO80 = LFSO80Lib;

    internal sealed class LFVolume80 : LFVolume
    {
        public LFVolume80(LFSO80.ILFVolume volume, LFConnection connection) : base(volume, connection) { }
        private LFSO80.ILFVolume LFSO
        {
            get
            {
                // Casts BackingObject back to the LFSO80 volume interface, the only type the
                // constructor accepts; any other backing type would make this cast throw
                // InvalidCastException.
                return (LFSO80.ILFVolume)BackingObject;
            }
        }
        public override int ID
        {
            get
            {
                return LFSO.ID;
            }
        }
        public override string Name
        {
            get
            {
                return LFSO.Name;
            }
        }
        public override string UniqueId
        {
            get
            {
                return LFSO.UniqueID;
            }
        }
    }
}
