/*
 * Forwards the common entry operations to an LFSO81Lib entry object for documents, folders and
 * shortcuts. Plain values pass straight through. Object values are wrapped in 81-specific classes
 * that share the connection. Timestamps are converted to UTC, and enums are translated through
 * Enum81.ParseEntryType and ToLFSO81. Methods that take neutral entries or folders unwrap them by
 * casting to LFEntry81 or LFFolder81 and reading BackingObject. CreateLFEntry picks the concrete
 * wrapper by entry type, and Dispose releases the library object before the base is disposed.
 */
using Obnevio.Connection.Lfso.LFSO81;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFEntry81 : LFObject, ILFEntry, System.IDisposable, ISupportJournals, IBackingObject
    {
        /// <summary>
        /// Protected, so only derived wrappers construct it; the entry and connection go to
        /// LFObject, whose BackingObject the LFSO property casts.
        /// </summary>
        protected LFEntry81(object entry, LFConnection connection)
            : base(entry, connection)
        {
        }

        /// <summary>
        /// A separate private cast from LFDocument81's: both read the same BackingObject, but each
        /// views it through its own library interface.
        /// </summary>
        private LFSO81Lib.ILFEntry LFSO
        {
            get
            {
                return (LFSO81Lib.ILFEntry)this.BackingObject;
            }
        }

        #region ILFEntry implementation

        public string Name
        {
            get
            {
                return this.LFSO.Name;
            }

            set
            {
                this.LFSO.Name = value;
            }
        }

        public bool IsRecord
        {
            get
            {
                return this.LFSO.IsRecord;
            }
        }

        public LFEntryType EntryType
        {
            get
            {
                // The library's entry-type enum is mapped to the neutral LFEntryType by
                // Enum81.ParseEntryType.
                return Enum81.ParseEntryType(this.LFSO.EntryType);
            }
        }

        public string DisplayName
        {
            get
            {
                return this.LFSO.DisplayName;
            }
        }

        public bool IsShortcut
        {
            get
            {
                return this.LFSO.IsShortcut;
            }
        }

        public string EntryGUID
        {
            get
            {
                return this.LFSO.EntryGUID;
            }
        }

        public bool IsLocked
        {
            get
            {
                return this.LFSO.IsLocked;
            }
        }

        public string OwnerName
        {
            get
            {
                return this.LFSO.OwnerName;
            }
        }

        public ILFFolder ParentFolder
        {
            get
            {
                LFSO81Lib.LFFolder parentFolder = this.LFSO.ParentFolder;
                // Returns null when the library reports no parent folder.
                if (parentFolder != null)
                {
                    return new LFFolder81(parentFolder, this.Connection);
                }

                return null;
            }
        }

        public string FullPath
        {
            get
            {
                return this.LFSO.FullPath;
            }
        }

        public int ID
        {
            get
            {
                return this.LFSO.ID;
            }
        }

        public LFAccessRights Rights
        {
            get
            {
                return new LFAccessRights81(this.LFSO.Rights, this.Connection);
            }
        }

        public LFTagData TagData
        {
            get
            {
                return new LFTagData81(this.LFSO.TagData, this.Connection);
            }
        }

        public System.DateTime CreationTimeUTC
        {
            get
            {
                System.DateTime pdtmCreateDate = this.LFSO.CreateDate;
                // ToUniversalTime treats a Local or Unspecified kind as local time, so Unspecified
                // 10:00 on a UTC+2 machine becomes 08:00 UTC; a value already of kind Utc is
                // returned unchanged.
                return pdtmCreateDate.ToUniversalTime();
            }
        }

        public System.DateTime ModifiedTimeUTC
        {
            get
            {
                System.DateTime pdtmModified = this.LFSO.LastChanged;
                return pdtmModified.ToUniversalTime();
            }
        }

        public void LockObject(LFLockType type)
        {
            // The neutral lock type is translated to the library enum by ToLFSO81.
            this.LFSO.LockObject(type.ToLFSO81());
        }

        public void UnlockObject()
        {
            this.LFSO.UnlockObject();
        }

        public void Delete()
        {
            this.LFSO.Delete();
        }

        public void CreateCopyOf(ILFEntry sourceEntry, string name, ILFFolder parentFolder, bool autoRename)
        {
            // Both casts fail with InvalidCastException for other ILFEntry or ILFFolder types;
            // null arguments fail with NullReferenceException when BackingObject is read.
            LFEntry81 peSourceEntry = (LFEntry81)sourceEntry;
            LFFolder81 peParentFolder = (LFFolder81)parentFolder;
            this.LFSO.CreateCopyOf((LFSO81Lib.ILFEntry)peSourceEntry.BackingObject, name, (LFSO81Lib.LFFolder)peParentFolder.BackingObject, autoRename);
        }

        public void Move(ILFFolder destinationFolder, bool autoRename)
        {
            // As in CreateCopyOf, the destination must be an LFFolder81 with a library folder
            // behind it.
            LFFolder81 peDestinationFolder = (LFFolder81)destinationFolder;
            this.LFSO.Move((LFSO81Lib.LFFolder)peDestinationFolder.BackingObject, autoRename);
        }

        public void Update()
        {
            this.LFSO.Update();
        }

        protected override void Dispose(bool disposing)
        {
            // A null BackingObject casts to null, so this check skips the library Dispose; the
            // library object is released whether disposing is true or false, and the base is
            // disposed after it.
            if (this.LFSO != null)
            {
                this.LFSO.Dispose();
            }

            base.Dispose(disposing);
        }

        public static ILFEntry CreateLFEntry(LFSO81Lib.ILFEntry entry, LFConnection connection)
        {
            // The dispatch reads EntryType once per branch: DOCUMENT becomes LFDocument81,
            // SHORTCUT becomes LFShortcut81, and both ROOT and FOLDER become LFFolder81.
            if (entry.EntryType == LFSO81Lib.Entry_Type.DOCUMENT)
            {
                return new LFDocument81(entry, connection);
            }

            if (entry.EntryType == LFSO81Lib.Entry_Type.SHORTCUT)
            {
                return new LFShortcut81(entry, connection);
            }

            if (entry.EntryType == LFSO81Lib.Entry_Type.ROOT || entry.EntryType == LFSO81Lib.Entry_Type.FOLDER)
            {
                return new LFFolder81(entry, connection);
            }

            // Any other entry type throws ArgumentException with the message "entry"; a null entry
            // fails earlier with NullReferenceException.
            throw new System.ArgumentException("entry");
        }

        public LFActivityStream GetActivities(bool sortAscending)
        {
            // True maps to Sort_Direction.ASCENDING; false passes the value 2, cast directly to
            // Sort_Direction.
            return new LFActivityStream81(this.LFSO.get_Activities(sortAscending ? LFSO81Lib.Sort_Direction.ASCENDING : (LFSO81Lib.Sort_Direction)2), this.Connection);
        }

        public void Purge()
        {
            // Unlike Delete, which calls the library Delete, Purge calls DeleteEx with the
            // argument 64.
            this.LFSO.DeleteEx(64);
        }

        public LFCollection<ILFShortcut> GetAllShortcuts()
        {
            LFSO81Lib.ILFCollection collection = this.LFSO.GetAllShortcuts();
            return new LFCollection81<ILFShortcut>(collection, this.Connection);
        }

        public void SetOwner(ILFSecurableTrustee newOwner)
        {
            // A null owner clears Owner by assigning null; any other owner must be an LFObject
            // whose backing object implements LFSO81Lib.ILFSecurableTrustee, or a cast exception
            // is thrown.
            if (newOwner == null)
            {
                this.LFSO.Owner = null;
            }
            else
            {
                this.LFSO.Owner = (LFSO81Lib.ILFSecurableTrustee)((LFObject)newOwner).BackingObject;
            }
        }

        #endregion

        #region Obnevio API 9.3 ILFEntry implementation

        public LFCollection<LFEntryLink> FindLinks()
        {
            throw new System.NotImplementedException();
        }

        public LFEntrySecurity GetAccessControl()
        {
            throw new System.NotImplementedException();
        }

        public System.Collections.Generic.IList<int> GetAllShortcutIds()
        {
            throw new System.NotImplementedException();
        }

        public bool HasAllRights(params LFAccessRight[] rights)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
