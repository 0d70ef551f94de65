using Obnevio.ComponentModel;

namespace Obnevio.Connection.Lfso.LFSO80
{
	/// <summary>
	/// Represents a shortcut in the Repository.
	/// </summary>
	internal sealed class LFShortcut80 : LFEntry80, ILFShortcut
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LFShortcut80"/> class.
		/// </summary>
		/// <param name="connection">The connection to the LFSO engine.</param>
		public LFShortcut80(LFConnection connection) : base(new LFSO80Lib.LFShortcutClass(), connection) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="LFShortcut80"/> class.
		/// </summary>
		/// <param name="shortcut">The COM object that represents a shortcut.</param>
		/// <param name="conn">The connection to the LFSO engine.</param>
		public LFShortcut80(object shortcut, LFConnection conn) : base(shortcut, conn) { }

		/// <summary>
		/// Gets the LFSO shortcut.
		/// </summary>
		/// <value>The LFSO shortcut.</value>
		private LFSO80Lib.ILFShortcut LFSO
		{
			get
			{
				// This cast throws InvalidCastException if the backing object does not implement
				// LFSO80Lib.ILFShortcut. Every member below goes through it.
				return (LFSO80Lib.ILFShortcut)this.BackingObject;
			}
		}

		/// <summary>
		/// Gets the entry which is referenced by this shortcut.
		/// </summary>
		/// <value>The entry which is referenced by this shortcut.</value>
		public ILFEntry EntryReferenced
		{
			get
			{
				// The referenced entry is fetched from the COM object and wrapped on every read.
				// Nothing is cached, so repeated reads make repeated COM calls.
				return LFEntry80.CreateLFEntry(LFSO.EntryReferenced, this.Connection);
			}
		}

		/// <summary>
		/// Gets the type of entry that this shortcut represents.
		/// </summary>
		/// <exception cref="COMException">A COM error occured.</exception>
		/// <value>The type of entry that this shortcut represents.</value>
		public LFEntryType EntryReferencedType
		{
			get
			{
				// The COM entry type is converted to the library-neutral LFEntryType, so callers
				// never see LFSO80 enums.
				return Enum80.ParseEntryType(this.LFSO.EntryReferencedType);
			}
		}

		/// <summary>
		/// Creates a new shortcut within the specified folder.
		/// </summary>
		/// <exception cref="COMException">A COM error occurs.</exception>
		/// <param name="name">The name of the new shortcut.</param>
		/// <param name="folder">The folder where the new shortcut will be created.</param>
		/// <param name="entry">The entry referenced by the new shortcut.</param>
		/// <param name="autoRename">If <c>true</c>, the new shortcut will be automatically renamed to make its name unique.</param>
		public void Create(string name, ILFFolder folder, ILFEntry entry, bool autoRename)
		{
			// These direct casts require the folder and entry to be LFEntry80 wrappers from this
			// same library version. Any other ILFFolder or ILFEntry implementation throws
			// InvalidCastException.
			LFEntry80 wFolder = (LFEntry80)folder;
			LFEntry80 wEntry = (LFEntry80)entry;
			// The COM call takes the raw backing objects, not the wrappers.
			this.LFSO.Create(name, wFolder.BackingObject, wEntry.BackingObject, autoRename);
		}
	}
}
