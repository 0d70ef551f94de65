/*
 * Adapts a shortcut object from LFSO83Lib to ILFShortcut, wrapping the entries it returns and
 * unwrapping the folder and entry passed to it.
 */
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO83
{
    internal sealed class LFShortcut83 : LFEntry83, ILFShortcut
    {
        /// <summary>
        /// Starts from a fresh backing shortcut object rather than wrapping an existing one.
        /// </summary>
        public LFShortcut83(LFConnection connection)
		  : base(new LFSO83Lib.LFShortcutClass(), connection)
	   {
	   }

        public LFShortcut83(object shortcut, LFConnection conn)
            : base(shortcut, conn)
	   {
	   }

        private LFSO83Lib.ILFShortcut LFSO
	   {
		  get { return (LFSO83Lib.ILFShortcut)BackingObject; }
	   }

        public ILFEntry EntryReferenced
        {
            // The referenced entry is wrapped with this shortcut's connection.
            get { return LFEntry83.CreateLFEntry(LFSO.EntryReferenced, Connection); }
		}

		public LFEntryType EntryReferencedType
		{
		    get { return Enum83.ParseEntryType(LFSO.EntryReferencedType); }
		}


		public void Create( string name, ILFFolder folder, ILFEntry entry, bool autoRename )
		{
			// Both casts throw InvalidCastException unless the caller passes LFFolder83 and
			// LFEntry83 instances.
			LFFolder83 lff = (LFFolder83)folder;
			LFEntry83 lfe = (LFEntry83)entry;

			LFSO83Lib.LFFolder f = (LFSO83Lib.LFFolder)lff.BackingObject;
			LFSO83Lib.ILFEntry e = (LFSO83Lib.ILFEntry)lfe.BackingObject;

			LFSO.Create( name, f, e, autoRename );
		}
	}
}
