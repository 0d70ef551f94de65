/*
 * Exposes an LFSO82Lib entry object through the library-neutral ILFEntry interface, so callers
 * never touch LFSO82Lib types directly. Each member reaches the library object through the LFSO
 * cast of BackingObject and forwards the call to it. Enum values, lock types and rights are
 * converted in both directions through Enum82.ParseEntryType and ToLFSO82. Related objects such as
 * folders, tag data, rights, activities and collections come back as new 82 wrappers that share
 * this entry's connection. CreateLFEntry is the factory that picks the wrapper subclass from the
 * library's entry type.
 */
using System;
using LFSO82Lib;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFEntry82 : LFObject, ILFEntry
    {
        /// <summary>
        /// Protected, so wrappers are built through subclasses, which CreateLFEntry chooses by
        /// entry type.
        /// </summary>
        protected LFEntry82 (object entry, LFConnection connection) : base(entry, connection) { }

        /// <summary>
        /// Re-casts BackingObject on every access, so it is null whenever BackingObject is null.
        /// </summary>
        private LFSO82Lib.ILFEntry LFSO
        {
            get
            {
                return (LFSO82Lib.ILFEntry)this.BackingObject;
            }
        }

        #region ILFEntry Members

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
                return Enum82.ParseEntryType(this.LFSO.EntryType);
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

        public string DisplayName
        {
            get
            {
                return this.LFSO.DisplayName;
            }
        }

        public LFTagData TagData
        {
            get
            {
                // A new wrapper is made on every read, so two reads never return the same
                // instance.
                return new LFTagData82(this.LFSO.TagData, this.Connection);
            }
        }

        public ILFFolder ParentFolder
        {
            get 
            {
                // The library may report no parent, and in that case null is passed on rather than
                // wrapped.
                LFFolder folder = this.LFSO.ParentFolder;
                if (folder != null)
                    return new LFFolder82(folder, this.Connection);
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
                return new LFAccessRights82(this.LFSO.Rights, this.Connection);
            }
        }

        public DateTime CreationTimeUTC
        {
            get 
            {
                // The library date is treated as local time; for example, on a UTC+2 machine 10:00
                // becomes 08:00 UTC, and a value with Unspecified kind is also treated as local.
                DateTime localTime = this.LFSO.CreateDate;
                return localTime.ToUniversalTime();
            }
        }

        public DateTime ModifiedTimeUTC
        {
            get
            {
                DateTime localTime = this.LFSO.LastChanged;
                return localTime.ToUniversalTime();
            }
        }

        public void LockObject(LFLockType type)
        {
            this.LFSO.LockObject(type.ToLFSO82());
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
            // These hard casts throw InvalidCastException for ILFEntry or ILFFolder objects that
            // are not 82 wrappers, because only those carry a library object that can be passed
            // on.
            LFEntry82 LFSOSrcEntry = (LFEntry82)sourceEntry;
            LFFolder82 LFSOParentFolder = (LFFolder82)parentFolder;
            this.LFSO.CreateCopyOf((LFSO82Lib.ILFEntry)LFSOSrcEntry.BackingObject, name, (LFFolder)LFSOParentFolder.BackingObject,
                autoRename);
        }

        public void Move(ILFFolder destinationFolder, bool autoRename)
        {
            // The destination must be an LFFolder82, or the cast throws InvalidCastException.
            LFFolder82 LFSOParentFolder = (LFFolder82)destinationFolder;
            this.LFSO.Move((LFFolder)LFSOParentFolder.BackingObject, autoRename);
        }

        public void Update()
        {
            this.LFSO.Update();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the library object before the base class runs its own cleanup.
            if (this.LFSO != null)
            {
                this.LFSO.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        internal static ILFEntry CreateLFEntry(LFSO82Lib.ILFEntry entry, LFConnection connection)
        {
            // Volumes and folders both map to LFFolder82; any other type throws, and a null entry
            // fails on the EntryType read.
            if (entry.EntryType == Entry_Type.ENTRY_TYPE_DOCUMENT)
            {
                return new LFDocument82(entry, connection);
            }
            else if (entry.EntryType == Entry_Type.ENTRY_TYPE_SHORTCUT)
            {
                return new LFShortcut82(entry, connection);
            }
            else if (entry.EntryType == Entry_Type.ENTRY_TYPE_VOLUME ||
                     entry.EntryType == Entry_Type.ENTRY_TYPE_FOLDER)
            {
                return new LFFolder82(entry, connection);
            }
            else
            {
                throw new System.ArgumentException("entry");
            }
        }

        public LFActivityStream GetActivities(bool sortAscending)
        {
            // The flag selects the indexer key: true reads SORT_ASC and false reads SORT_DESC.
            return new LFActivityStream82(this.LFSO.Activities[sortAscending ? Sort_Direction.SORT_ASC : Sort_Direction.SORT_DESC],
                this.Connection);
        }

        public void Purge()
        {
            // Unlike Delete, calls DeleteEx with a fixed flag argument.
            this.LFSO.DeleteEx(64);
        }

        public LFCollection<ILFShortcut> GetAllShortcuts()
        {
            LFSO82Lib.ILFCollection collection = this.LFSO.GetAllShortcuts();

            return new LFCollection82<ILFShortcut>(collection, this.Connection);
        }

        public void SetOwner(ILFSecurableTrustee newOwner)
        {
            if (newOwner == null)
            {
                // A null owner is written straight through, and the early return keeps the cast
                // below from dereferencing null.
                this.LFSO.Owner = null;
                return;
            }
            this.LFSO.Owner = (LFSO82Lib.ILFSecurableTrustee)((LFObject)newOwner).BackingObject;
        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            return new LFCollection82<LFEntryLink>(this.LFSO.FindLinks(), this.Connection);
        }

        public System.Collections.Generic.IList<int> GetAllShortcutIds()
        {
            // Each call builds a new list by walking the shortcut wrappers, so no shortcuts give
            // an empty list.
            System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
            foreach (ILFShortcut shortcut in this.GetAllShortcuts())
            {
                ids.Add(shortcut.ID);
            }
            return ids;
        }

        public bool HasAllRights(params LFAccessRight[] rights)
        {
            // Effective rights are read once and reused for every check.
            LFSO82Lib.LFEffectiveRights effectiveRights = this.LFSO.EffectiveRights;
            // The loop stops at the first right that is missing, and an empty array returns true.
            foreach (LFAccessRight right in rights)
            {
                if (!effectiveRights.get_HasRight(right.ToLFSO82()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
