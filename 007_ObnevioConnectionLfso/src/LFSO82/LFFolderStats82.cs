/*
 * Reports the folder, document and shortcut counts of an 8.2 folder-statistics object, reading
 * each from the backing object on every access, with no caching.
 */
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFFolderStats82 : LFFolderStats
    {
        public LFFolderStats82(LFSO82Lib.LFFolderStats stats, LFConnection connection) : base(stats, connection)
        {
        }

        /// <summary>
        /// The cast targets the concrete LFFolderStats class of the 8.2 library rather than an
        /// interface, matching the constructor's parameter type.
        /// </summary>
        private LFSO82Lib.LFFolderStats LFSO
        {
            get
            {
                return (LFSO82Lib.LFFolderStats)this.BackingObject;
            }
        }

        public override int NumberOfFolders
        {
            get
            {
                return LFSO.NumberOfFolders;
            }
        }

        public override int NumberOfDocuments
        {
            get
            {
                return LFSO.NumberOfDocuments;
            }
        }

        public override int NumberOfShortcuts
        {
            get
            {
                return LFSO.NumberOfShortcuts;
            }
        }
    }
}
