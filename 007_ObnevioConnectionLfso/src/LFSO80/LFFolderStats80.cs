/*
 * Reads the folder, document and shortcut counts from an LFSO80Lib folder-statistics object.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFFolderStats80 : LFFolderStats
    {
        public LFFolderStats80(LFSO80Lib.LFFolderStats stats, LFConnection connection) : base(stats, connection)
        {
		}
		public override int NumberOfFolders
		{
			get
			{
				// The backing object is held as the LFFolderStats class type and is cast to the
				// ILFFolderStats interface for each count that is read.
				return ((LFSO80Lib.ILFFolderStats)LFSO).NumberOfFolders;
			}
		}
		public override int NumberOfDocuments
		{
			get
			{
				return ((LFSO80Lib.ILFFolderStats)LFSO).NumberOfDocuments;
			}
		}
		public override int NumberOfShortcuts
		{
			get
			{
				return ((LFSO80Lib.ILFFolderStats)LFSO).NumberOfShortcuts;
			}
		}
        private LFSO80Lib.LFFolderStats LFSO
        {
            get 
            {
                return (LFSO80Lib.LFFolderStats)BackingObject;
            }
        }
    }
}
