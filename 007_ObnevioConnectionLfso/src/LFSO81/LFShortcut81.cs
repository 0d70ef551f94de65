/*
 * Wraps an LFSO81Lib shortcut as an ILFShortcut, with each member delegating to the backing object
 * held by the LFEntry81 base. The referenced entry is returned wrapped through
 * LFEntry81.CreateLFEntry on the same connection. Create unwraps the given folder and entry to
 * their library objects before passing them on.
 */
using LFSO81Lib;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal sealed class LFShortcut81 : LFEntry81, ILFShortcut, ISupportJournals
    {
        #region Constructors

        /// <summary>
        /// Starts from a fresh library shortcut object, which stays uncreated until Create is
        /// called.
        /// </summary>
        public LFShortcut81(LFConnection connection)
            : base(new LFShortcutClass(), connection)
        { }

        public LFShortcut81(object shortcut, LFConnection conn)
            : base(shortcut, conn)
        { }

        #endregion

        #region Private_Methods

        private LFSO81Lib.ILFShortcut LFSO
        {
            get 
            { 
                return (LFSO81Lib.ILFShortcut)this.BackingObject; 
            }
        }

        #endregion

        #region ILFShortcut Members

        public ILFEntry EntryReferenced
        {
            get 
            { 
                return LFEntry81.CreateLFEntry((LFSO81Lib.ILFEntry)(object)LFSO.EntryReferenced, Connection); 
            }
        }

        public LFEntryType EntryReferencedType
        {
            get 
            { 
                return Enum81.ParseEntryType(LFSO.EntryReferencedType); 
            }
        }

        public void Create(string name, ILFFolder folder, ILFEntry entry, bool autoRename)
        {
            // These casts throw InvalidCastException when the folder or entry comes from another
            // ILFFolder or ILFEntry implementation.
            LFFolder81 folder81 = (LFFolder81)folder;
            LFEntry81 entry81 = (LFEntry81)entry;
            LFSO81Lib.LFFolder lFFolder = (LFSO81Lib.LFFolder)folder81.BackingObject;
            LFSO81Lib.ILFEntry iLFEntry = (LFSO81Lib.ILFEntry)entry81.BackingObject;
            LFSO.Create(name, lFFolder, iLFEntry, autoRename);
        }

        #endregion
    }
}
