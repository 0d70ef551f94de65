/*
 * Exposes a repository volume's name, id and local id as read-only LFVolume properties, reading
 * each one from the VolumeInfo held as the backing object on every access.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFVolumeRA : LFVolume
    {
        #region Fields

        #region Properties

        private VolumeInfo Item
        {
            get { return (VolumeInfo)this.BackingObject; }
        }

        internal LFVolumeRA(VolumeInfo volumeInfo, LFConnection connection)
            : base(volumeInfo, connection)
        {
        }

        #endregion Properties

        #endregion Fields

        #region LFRepositoryElement

        public override string Name
        {
            get { return Item.Name; }
        }

        public override int ID
        {
            get { return Item.Id; }
        }

        #endregion LFRepositoryElement

        #region LFVolume

        public override string UniqueId
        {
            // UniqueId is the volume's LocalId value.
            get { return this.Item.LocalId; }
        }

        #endregion
    }
}
