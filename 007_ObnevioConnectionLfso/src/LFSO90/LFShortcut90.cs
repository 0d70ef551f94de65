/*
 * Wraps a backing LFSO90Lib shortcut object, exposing the entry it points to and that entry's
 * type, and creates a shortcut by unwrapping the given folder and entry wrappers to their own
 * backing objects before calling the library.
 */
namespace Obnevio.Connection.Lfso.LFSO90 {
    #region LFShortcut90

    sealed class LFShortcut90 : LFEntry90, ILFShortcut, ISupportJournals {
        #region Constructors

        /// <summary>
        /// Starts from a newly constructed backing shortcut rather than wrapping an existing one.
        /// </summary>
        public LFShortcut90(LFConnection connection)
            : base(new LFSO90Lib.LFShortcutClass(), connection) {
        }

        public LFShortcut90(object shortcut, LFConnection conn)
            : base(shortcut, conn) {
        }

        #endregion

        #region Properties

        private LFSO90Lib.ILFShortcut LFSO {
            get { return (LFSO90Lib.ILFShortcut)BackingObject; }
        }

        #endregion

        #region ILFShortcut Members

        public ILFEntry EntryReferenced {
            get {
                LFSO90Lib.ILFEntry obj = (LFSO90Lib.ILFEntry)(object)LFSO.EntryReferenced;
                // CreateLFEntry turns the library entry into a wrapper bound to this shortcut's
                // connection.
                return CreateLFEntry(obj, Connection);
            }
        }

        public LFEntryType EntryReferencedType {
            get { return Enum90.ParseEntryType(LFSO.EntryReferencedType); }
        }

        public void Create(string name, ILFFolder folder, ILFEntry entry, bool autoRename) {
            // These casts throw InvalidCastException unless folder is an LFFolder90 and entry an
            // LFEntry90.
            LFFolder90 folder90 = (LFFolder90)folder;
            LFEntry90 entry90 = (LFEntry90)entry;
            LFSO90Lib.LFFolder lfFolder90 = (LFSO90Lib.LFFolder)folder90.BackingObject;

            LFSO90Lib.ILFEntry lfEntry90 = (LFSO90Lib.ILFEntry)entry90.BackingObject;
            LFSO.Create(name, lfFolder90, lfEntry90, autoRename);
        }

        #endregion
    }
    #endregion
}
