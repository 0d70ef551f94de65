/*
 * Exposes a folder's child-folder, document and shortcut counts through LFFolderStats by reading
 * them from the wrapped FolderStatistics. That object is cast back from BackingObject on every
 * access.
 */
using RaLf=Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFFolderStatsRA : LFFolderStats
    {
		internal LFFolderStatsRA(RaLf.FolderStatistics stats,  LFConnection connection)
            :base(stats, connection){
		}

		#region LFFolderStats

		public override int NumberOfFolders
		{
			get { return this.Info.ChildFolderCount; }
		}

		public override int NumberOfDocuments
		{
			get { return this.Info.DocumentCount; }
		}

		public override int NumberOfShortcuts
		{
			get { return this.Info.ShortcutCount; }
		}

		#endregion

		private RaLf.FolderStatistics Info
		{
			// Throws InvalidCastException if the backing object is not a FolderStatistics.
			get { return (RaLf.FolderStatistics)this.BackingObject; }
		}
    }
}
