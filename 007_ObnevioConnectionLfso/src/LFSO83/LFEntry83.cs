/*
 * Supplies the behaviour shared by every repository entry wrapper. It reads and writes the common
 * entry properties on the LFSO83Lib entry held as BackingObject, and it forwards lock, delete,
 * copy, move and update calls to that entry. Wrappers passed in are unwrapped to their
 * BackingObject, so they must be the matching 83 classes. CreateLFEntry is the factory that picks
 * the document, shortcut or folder wrapper from a COM entry's type. LockObject may replace
 * BackingObject with a freshly loaded entry, and because the LFSO property recasts on every
 * access, every later call uses the replacement.
 */
using System;
using LFSO83Lib;



namespace Obnevio.Connection.Lfso.LFSO83
{
    internal class LFEntry83 : LFObject, ILFEntry
    {
        protected LFEntry83(object entry, LFConnection connection) : base(entry, connection) { }
      


        private LFSO83Lib.ILFEntry LFSO
        {
            get
            {
                return (LFSO83Lib.ILFEntry)BackingObject;
            }
        }



        public bool IsRecord
        {
            get { return this.LFSO.IsRecord; }
        }

        public string Name
        {
            get { return this.LFSO.Name; }
            set { this.LFSO.Name = value; }
        }

        public string OwnerName
        {
            get { return this.LFSO.OwnerName; }
        }

        public LFEntryType EntryType
        {
            get { return Enum83.ParseEntryType(this.LFSO.EntryType); }
        }

        public bool IsShortcut
        {
            get { return this.LFSO.IsShortcut; }
        }

        public string EntryGUID
        {
            get { return LFSO.EntryGUID; }
        }

        public bool IsLocked
        {
            get { return LFSO.IsLocked; }
        }

        public string DisplayName
        {
            get { return LFSO.DisplayName; }
        }

        public LFTagData TagData
        {
            get { return new LFTagData83(this.LFSO.TagData, this.Connection); }
        }

        public ILFFolder ParentFolder
        {
            get
            {
                // A null parent folder from COM yields null rather than a wrapper.
                LFFolder folder = this.LFSO.ParentFolder;
                if (folder != null)
                    return new LFFolder83(folder, this.Connection);
                return null;
            }
        }

        public string FullPath
        {
            get { return this.LFSO.FullPath; }
        }

        public int ID
        {
            get { return this.LFSO.ID; }
        }

        public LFAccessRights Rights
        {
            get { return new LFAccessRights83(this.LFSO.Rights, this.Connection); }
        }

        public DateTime CreationTimeUTC
        {
            get
            {
                // ToUniversalTime depends on the value's Kind. A Local or Unspecified time is
                // shifted by the machine's local offset, while a Utc time is returned unchanged.
                DateTime date = this.LFSO.CreateDate;
                return date.ToUniversalTime();
            }
        }

        public DateTime ModifiedTimeUTC
        {
            get
            {
                // Converted the same way as CreationTimeUTC, so the same Kind rules apply.
                DateTime date = this.LFSO.LastChanged;
                return date.ToUniversalTime();
            }
        }
  


        public void LockObject(LFLockType type)
        {
            try
            {
                LFSO.LockObject(type.ToLFSO83());
            }
            catch (Exception exc)
            {
                //defect #1604 | #60964
                //in a network environment, you lock a document and then someone in your team create new document
                //then you will get a lock failure if your current entry's ID is mapped to the new document (because LFClient caches documents by ID)
                if (LFSOException.IsLFSOException(exc))
                {
                    LFSOException LFSOEx = new LFSOException(exc);
                    // Only LFCR_E_MODIFIED_SINCE is retried. The entry is reloaded by its ID from
                    // the repository, replacing BackingObject, and then locked once more. If that
                    // second lock fails, its exception propagates without another retry.
                    if (LFSOEx.ErrorCode == (int)CrErrorEnum.LFCR_E_MODIFIED_SINCE)
                    {
                        //relock and try again
                        BackingObject = this.Connection.Repository.GetEntryById(this.ID); 
                        LFSO.LockObject(type.ToLFSO83());
                        return;
                    }
                }
                // Any other error, including exceptions that are not LFSO exceptions, is rethrown
                // with a bare throw so its original stack trace is kept.
                throw;
            }
        }

        public void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public void Delete()
        {
            this.LFSO.Delete();
        }

        public void Purge()
        {
            // Unlike Delete, this calls DeleteEx with a fixed flag argument.
            this.LFSO.DeleteEx(64);
        }
  



        public void CreateCopyOf(ILFEntry sourceEntry, string name, ILFFolder parentFolder, bool autoRename)
        {
            // Both casts require the 83 wrappers, and other implementations throw
            // InvalidCastException before the COM call is made.
            LFEntry83 entry83 = (LFEntry83)sourceEntry;
            LFFolder83 folder83 = (LFFolder83)parentFolder;

            this.LFSO.CreateCopyOf((LFSO83Lib.ILFEntry)entry83.BackingObject, name, (LFFolder)folder83.BackingObject, autoRename);
        }

        public void Move(ILFFolder destinationFolder, bool autoRename)
        {
            // destinationFolder must be an LFFolder83, and it is unwrapped to its COM folder
            // before the move.
            LFFolder83 folder83 = (LFFolder83)destinationFolder;
            this.LFSO.Move((LFFolder)folder83.BackingObject, autoRename);
        }

        public void Update()
        {
            this.LFSO.Update();
        }

        protected override void Dispose(bool disposing)
        {
            // The COM entry is disposed first, and then the base class cleanup runs.
            if (LFSO != null)
                LFSO.Dispose();
            base.Dispose(disposing);
        }

        internal static ILFEntry CreateLFEntry(LFSO83Lib.ILFEntry entry, LFConnection connection)
        {
            // Dispatches on the COM entry type. Documents and shortcuts each get their own
            // wrapper, and both folder kinds become LFFolder83. Any other type throws
            // ArgumentException, and a null entry throws NullReferenceException when its type is
            // read.
            if (entry.EntryType == Entry_Type.ENTRY_TYPE_DOCUMENT)
                return new LFDocument83(entry, connection);
            else if (entry.EntryType == Entry_Type.ENTRY_TYPE_SHORTCUT)
                return new LFShortcut83(entry, connection);
            else if ((entry.EntryType == Entry_Type.ENTRY_TYPE_FOLDER)
                || (entry.EntryType == Entry_Type.ENTRY_TYPE_PHYSICALFOLDER))
                return new LFFolder83(entry, connection);

            throw new ArgumentException("entry");
        }
        /// <summary>
        /// Returns a stream that can be used to browse activities.
        /// </summary>
        /// <param name="sortAscending"></param>
        public LFActivityStream GetActivities(bool sortAscending)
        {
            // Maps the flag to the COM sort direction. For example, false gives
            // SORT_DIRECTION_DESCENDING.
            return new LFActivityStream83(LFSO.get_Activities(sortAscending ? Sort_Direction.SORT_DIRECTION_ASCENDING : Sort_Direction.SORT_DIRECTION_DESCENDING), this.Connection);
        }
        /// <summary>
        /// Gets all shortcuts pointing to this entry
        /// </summary>
        /// <returns>A collection of shortcuts</returns>
        public LFCollection<ILFShortcut> GetAllShortcuts()
        {
            LFSO83Lib.ILFCollection collection = LFSO.GetAllShortcuts();
            return new LFCollection83<ILFShortcut>(collection, this.Connection);
        }
        /// <summary>
        /// Sets trustee as the owner so all rights can be changed even for entries you don't have permission to change.
        /// </summary>
        /// <param name="newOwner">Trustee to own entry</param>
        public void SetOwner(ILFSecurableTrustee newOwner)
        {
            // Null clears the owner. Otherwise newOwner must derive from LFObject, or the cast
            // throws InvalidCastException.
            if (newOwner == null)
                LFSO.Owner = null;
            else
                LFSO.Owner = (LFSO83Lib.ILFSecurableTrustee)((LFObject)newOwner).BackingObject;
        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            return new LFCollection83<LFEntryLink>(LFSO.FindLinks(), this.Connection);
        }

        public System.Collections.Generic.IList<int> GetAllShortcutIds()
        {
            System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
            // Enumerates the wrapped shortcut collection, so the list keeps that collection's
            // order and is empty when no shortcut points here.
            foreach (ILFShortcut shortcut in this.GetAllShortcuts())
            {
                ids.Add(shortcut.ID);
            }
            return ids;
        }

        public bool HasAllRights(params LFAccessRight[] rights)
        {
            // Effective rights are read once and then tested one right at a time. The loop returns
            // false at the first missing right, and an empty rights array returns true. For
            // example, if the second of three rights is missing, the third is never checked.
            LFSO83Lib.LFEffectiveRights effectiveRights = this.LFSO.EffectiveRights;
            foreach (LFAccessRight right in rights)
            {
                if (!effectiveRights.get_HasRight(right.ToLFSO83()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
