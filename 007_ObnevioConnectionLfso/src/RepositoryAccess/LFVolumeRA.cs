/*
 * Adapts a repository VolumeInfo to the LFVolume API. The id, name and unique id are read from the
 * backing object on each access.
 */
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    class LFVolumeRA : LFVolume
    {
        internal LFVolumeRA(Obnevio.RepositoryAccess.VolumeInfo volumeInfo, LFConnection connection)
            : base(volumeInfo, connection)
        {
        }

        public override int ID
        {
            get
            {
                return Item.Id;
            }
        }

        public override string Name
        {
            get
            {
                return Item.Name;
            }
        }

        public override string UniqueId
        {
            get
            {
                // The unique id is the volume's LocalId, not its numeric Id.
                return Item.LocalId;
            }
        }

        Obnevio.RepositoryAccess.VolumeInfo Item
        {
            get
            {
                return (Obnevio.RepositoryAccess.VolumeInfo)this.BackingObject;
            }
        }
    }
}
