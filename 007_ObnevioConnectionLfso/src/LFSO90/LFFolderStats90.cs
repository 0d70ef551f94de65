/*
 * Reports folder, document and shortcut counts from an LFSO90Lib.LFFolderStats object.
 */
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFFolderStats90 : LFFolderStats
    {
        public LFFolderStats90(LFSO90Lib.LFFolderStats stats, LFConnection connection) :
            base(stats, connection)
        {
        }

        public override int NumberOfFolders
        {
            get
            {
                // The backing object is held as the LFFolderStats class type and cast to the
                // ILFFolderStats interface to read each count. An object that does not implement
                // that interface throws InvalidCastException.
                return ((LFSO90Lib.ILFFolderStats)this.LFSO).NumberOfFolders;
            }
        }

        public override int NumberOfDocuments
        {
            get
            {
                return ((LFSO90Lib.ILFFolderStats)this.LFSO).NumberOfDocuments;
            }
        }

        public override int NumberOfShortcuts
        {
            get
            {
                return ((LFSO90Lib.ILFFolderStats)this.LFSO).NumberOfShortcuts;
            }
        }

        private LFSO90Lib.LFFolderStats LFSO
        {
            get { return (LFSO90Lib.LFFolderStats)BackingObject; }
        }
    }
}
