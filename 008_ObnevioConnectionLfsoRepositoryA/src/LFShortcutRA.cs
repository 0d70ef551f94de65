/*
 * Wraps a repository shortcut so it can be used as a shortcut entry. It reads the shortcut's
 * target on demand and creates new shortcuts. A shortcut made by Create always points at a real
 * entry, because a shortcut passed as the target is first replaced by the entry it references.
 */
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFShortcutRA : LFEntryRA, ILFShortcut
    {
        #region Constructors

        internal LFShortcutRA(LFConnection connection)
            :
            base(new ShortcutInfo(connection.GetSession()), connection)
        {
        }

        internal LFShortcutRA(ShortcutInfo shortcut, LFConnection connection)
            :
            base(shortcut, connection)
        {
        }
        #endregion

        #region ILFShortcut implementation

        public ILFEntry EntryReferenced
        {
            get
            {
                // Each read looks up the target by id in the current session and builds a new
                // entry wrapper, so the result is never cached.
                return LFEntryRA.CreateLFEntry(Entry.GetEntryInfo(Info.TargetId, this.GetSession()), this.Connection);
            }
        }


        public LFEntryType EntryReferencedType
        {
            get
            {
                // Goes through EntryReferenced, so each read repeats the target lookup.
                return EntryReferenced.EntryType;
            }
        }       

        public void Create(string name, ILFFolder folder, ILFEntry entry, bool autoRename)
        {
            // Both arguments must be entries from this repository layer. Any other ILFFolder or
            // ILFEntry implementation makes the cast throw.
            LFEntryRA folderRA = (LFEntryRA)folder;
            LFEntryRA entryRA = (LFEntryRA)entry;

            // Get the base object of the entry -- not the shortcut object
            if (entryRA.IsShortcut)
            {
                entryRA = ((LFShortcutRA)entryRA).EntryReferenced as LFEntryRA;
            }

            // autoRename set to true picks the shortcut auto-rename option when the name is
            // already taken. false picks the overwrite option.
            Info.Create(
                (FolderInfo)folderRA.BackingObject, 
                name, 
                (EntryInfo)entryRA.BackingObject,
                autoRename ? EntryNameOption.AutoRenameShortcut : EntryNameOption.OverwriteShortcut);
        }
        #endregion

        #region Private properties and methods
        private ShortcutInfo Info
        {
            get
            {
                return (ShortcutInfo)this.BackingObject;
            }
        }
        #endregion
    }
}
