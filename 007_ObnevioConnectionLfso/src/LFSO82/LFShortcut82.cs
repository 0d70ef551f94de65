/*
 * Wraps an LFSO82Lib shortcut as an ILFShortcut on top of LFEntry82's entry members. It either
 * starts from a new, unsaved library shortcut that Create then fills in, or it wraps an existing
 * one.
 */
using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFShortcut82 : LFEntry82, ILFShortcut
    {
        /// <summary>
        /// Wraps a new LFShortcutClass instance, to be used with Create.
        /// </summary>
        public LFShortcut82(LFConnection connection) : base(new LFSO82Lib.LFShortcutClass(), connection) 
        { }

        public LFShortcut82(object shortcut, LFConnection conn) :
            base(shortcut, conn) { }

        private LFSO82Lib.ILFShortcut LFSO
        {
            get 
            {
                return (LFSO82Lib.ILFShortcut)this.BackingObject;
            }
        }

        #region ILFShortcut Members

        public ILFEntry EntryReferenced
        {
            get 
            {
                // The target goes through the CreateLFEntry factory, so an unsupported target type
                // throws ArgumentException.
                return LFEntry82.CreateLFEntry((LFSO82Lib.ILFEntry)(object)this.LFSO.EntryReferenced, this.Connection);
            }
        }

        public LFEntryType EntryReferencedType
        {
            get
            {
                return Enum82.ParseEntryType(this.LFSO.EntryReferencedType);
            }
        }

        /// <summary>
        /// The folder and the target must both be 82 wrappers, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public void Create(string name, ILFFolder folder, ILFEntry entry, bool autoRename)
        {
            LFFolder82 parentFolder = (LFFolder82)folder;
            LFEntry82 referredEntry = (LFEntry82)entry;
            LFFolder LFSOFolder = (LFFolder)parentFolder.BackingObject;
            LFSO82Lib.ILFEntry LFSOEntry = (LFSO82Lib.ILFEntry)referredEntry.BackingObject;

            this.LFSO.Create(name, LFSOFolder, LFSOEntry, autoRename);
        }

        #endregion
    }
}
