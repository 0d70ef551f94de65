/*
 * Adapts a repository EntryInfo to ILFEntry and IEntryInfo, and most members read from or call
 * straight through to the backing EntryInfo. The static CreateLFEntry is the factory that other
 * wrappers use to choose a wrapper class from an entry's type. CreateCopyOf replaces the backing
 * object with the new copy, so from then on the wrapper stands for the copy and not for the entry
 * it was built on. Dispose takes the entry before the base disposes, then disposes the entry
 * itself.
 */
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Activity;
using System;
using System.Collections.Generic;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFEntryRA : LFObject, ILFEntry, IEntryInfo
    {
        public LFEntryRA(EntryInfo entryInfo, LFConnection connection)
            : base(entryInfo, connection)
        {
        }

        private EntryInfo Info
        {
            get { return (EntryInfo)BackingObject; }
        }

        public String Name
        {
            get { return Info.Name; }
            // The rename uses FailIfExists, so it is refused when the new name clashes with an
            // existing entry, and no automatic rename happens here.
            set { Info.RenameTo(value, Obnevio.RepositoryAccess.EntryNameOption.FailIfExists); }
        }

        public bool IsRecord
        {
            // Always false for this wrapper.
            get { return false; }
        }

        public LFEntryType EntryType
        {
            get { return EnumRA.ParseEntryType(Info.EntryType); }
        }

        public bool IsShortcut
        {
            get { return Info.EntryType == Obnevio.RepositoryAccess.EntryType.Shortcut; }
        }

        public String EntryGUID
        {
            get { return Info.Uuid.ToString(); }
        }

        public String OwnerName
        {
            get { return Info.Owner; }
        }

        public bool IsLocked
        {
            get { return Info.IsLocked; }
        }

        public ILFFolder ParentFolder
        {
            // The cast assumes CreateLFEntry returns a folder wrapper, which happens only when the
            // parent's type is Folder or Project. Any other type would make the cast throw.
            get { return (ILFFolder)CreateLFEntry(Info.GetParentFolder(), Connection); }
        }

        public string FullPath
        {
            get { return Info.Path; }
        }

        public int ID
        {
            get { return Info.Id; }
        }

        public LFAccessRights Rights
        {
            // Rights and GetAccessControl both read the entry's access control but return
            // different wrapper types, LFAccessRightsRA and LFEntrySecurityRA.
            get { return new LFAccessRightsRA(Info.GetAccessControl(), Connection); }
        }

        public String DisplayName
        {
            // DisplayName returns the same stored name as Name.
            get { return Info.Name; }
        }

        public LFTagData TagData
        {
            get { return new LFTagDataRA(Info, Connection); }
        }

        public void LockObject(LFLockType type)
        {
            Info.Lock(type.ToLFSORA());
        }

        public void UnlockObject()
        {
            Info.Unlock();
        }

        public void Update()
        {
            Info.Save();
        }

        public void Delete()
        {
            Info.Delete();
        }

        public DateTime CreationTimeUTC
        {
            get { return Info.CreationTimeUtc; }
        }

        public DateTime ModifiedTimeUTC
        {
            get { return Info.LastModifiedTimeUtc; }
        }

        /// <summary>
        /// sourceEntry must derive from LFObject and be backed by an EntryInfo, otherwise the casts
        /// throw. The name conflict option is AutoRename when autoRename is true and None
        /// otherwise.
        /// </summary>
        public void CreateCopyOf(ILFEntry sourceEntry, string name, ILFFolder parentFolder, bool autoRename)
        {
            // The copy of sourceEntry, at parentFolder's path joined with name, becomes this entry.
            BackingObject = ((EntryInfo)((LFObject)sourceEntry).BackingObject).CopyTo(EntryPath.Make(parentFolder.FullPath, name), autoRename ? EntryNameOption.AutoRename : EntryNameOption.None);
        }

        public void Move(ILFFolder destinationFolder, bool autoRename)
        {
            // Moves the entry into the destination folder's full path, choosing the same name
            // conflict option as CreateCopyOf.
            Info.MoveTo(destinationFolder.FullPath, autoRename ? EntryNameOption.AutoRename : EntryNameOption.None);
        }

        public LFActivityStream GetActivities(bool sortAscending)
        {
            // Reads the activity log for this entry's Uuid, ascending when sortAscending is true
            // and descending otherwise, using this wrapper's session.
            return new LFActivityStreamRA(new ActivityLogReader(Info.Uuid, sortAscending ? SortDirection.Ascending : SortDirection.Descending, this.GetSession()), Connection);
        }

        internal static ILFEntry CreateLFEntry(EntryInfo entryInfo, LFConnection connection)
        {
            // Example: a Project entry is cast to FolderInfo and wrapped as LFFolderRA, like a
            // Folder, while any type not listed here falls back to a plain LFEntryRA. Each listed
            // case casts entryInfo, so the info object must be of the matching subclass.
            var type = entryInfo.EntryType;
            switch (type)
            {
                case Obnevio.RepositoryAccess.EntryType.Document:
                    return new LFDocumentRA((DocumentInfo)entryInfo, connection);
                case Obnevio.RepositoryAccess.EntryType.Shortcut:
                    return new LFShortcutRA((ShortcutInfo)entryInfo, connection);
                case Obnevio.RepositoryAccess.EntryType.Folder:
                case Obnevio.RepositoryAccess.EntryType.Project:
                    return new LFFolderRA((FolderInfo)entryInfo, connection);
                default:
                    return new LFEntryRA(entryInfo, connection);
            }
        }

        /// <summary>
        /// The base is disposed before the backing entry; the entry is taken first, since the base
        /// clears the backing object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            EntryInfo info = Info;
            base.Dispose(disposing);
            // Info is null when there is no backing object, and then there is nothing left to
            // dispose.
            if (info != null)
                info.Dispose();
        }

        public void Purge()
        {
            // Purge makes the same Delete call as Delete, so here the two behave alike.
            Info.Delete();
        }

        public LFCollection<ILFShortcut> GetAllShortcuts()
        {
            throw new NotImplementedException();
        }

        public void SetOwner(ILFSecurableTrustee newOwner)
        {
        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            throw new NotImplementedException();
        }

        public LFEntrySecurity GetAccessControl()
        {
            return new LFEntrySecurityRA(Info.GetAccessControl(), Connection);
        }

        public void SetAccessControl(LFEntrySecurity entryRights)
        {
            // entryRights must be backed by an EntrySecurity, or the cast throws.
            Info.SetAccessControl((EntrySecurity)entryRights.BackingObject);
        }

        public void Save()
        {
            Info.Save();
        }

        public void Reset()
        {
            Info.Reset();
        }

        public IList<int> GetAllShortcutIds()
        {
            // Returns the IDs of the shortcuts that point at this entry, as the repository reports
            // them.
            return Info.GetShortcuts();
        }

        public bool HasAllRights(params LFAccessRight[] rights)
        {
            throw new NotImplementedException();
        }
    }
}
