/*
 * Exposes folder, document and shortcut counts from an LFSO83Lib folder statistics object.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Provides detailed information about a specified folder.
	/// </summary>
	/// <seealso cref="LFFolder83.GetFolderStats"/>
	internal sealed class LFFolderStats83 : LFFolderStats
	{
		public LFFolderStats83(LFSO83Lib.LFFolderStats stats, LFConnection connection)
			: base(stats, connection)
		{
		}

		#region Public Properties

		public override int NumberOfFolders
		{
			get
			{
				// LFSO is typed as the LFFolderStats coclass, so each count is read through a cast
				// to the ILFFolderStats interface.
				return ((LFSO83Lib.ILFFolderStats)this.LFSO).NumberOfFolders;
			}
		}

		public override int NumberOfDocuments
		{
			get
			{
				return ((LFSO83Lib.ILFFolderStats)this.LFSO).NumberOfDocuments;
			}
		}

		public override int NumberOfShortcuts
		{
			get
			{
				return ((LFSO83Lib.ILFFolderStats)this.LFSO).NumberOfShortcuts;
			}
		}

		#endregion // Public Properties

		#region Private Properties

		private LFSO83Lib.LFFolderStats LFSO
		{
			// The constructor takes the coclass, so this cast recovers it from BackingObject.
			get { return (LFSO83Lib.LFFolderStats)BackingObject; }
		}

		#endregion // Private Properties
	}
}
