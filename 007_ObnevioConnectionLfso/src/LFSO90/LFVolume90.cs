/*
 * Read-only wrapper over a 90-library volume that forwards its ID, name and unique identifier.
 * UniqueId is read from the library's UniqueID property.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    sealed class LFVolume90 : LFVolume
    {
        public LFVolume90(LFSO90Lib.ILFVolume volume, LFConnection connection) : base(volume, connection) 
        { 
        }

        LFSO90Lib.ILFVolume LFSO
        {
            get { return (LFSO90Lib.ILFVolume)base.BackingObject; }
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
