/*
 * Wraps a library entry object and exposes its common properties and operations: naming, locking,
 * copying, moving, deleting, ownership, shortcuts, activities and rights checks. Every member
 * casts BackingObject to the library entry interface and wraps any object it gets back, together
 * with the shared connection. Wrapper arguments must be the matching 90-suffixed classes so their
 * backing objects can be unwrapped. CreateLFEntry reads a raw entry's type and builds the
 * document, shortcut or folder wrapper for it.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
    using System;
    using System.Collections.Generic;

    using Obnevio.Connection.Lfso;

    internal class LFEntry90 : LFObject, ILFEntry
    {
        /// <summary>
        /// Protected, so only derived wrappers such as LFDocument90 construct it directly; other
        /// code goes through CreateLFEntry.
        /// </summary>
        protected LFEntry90(object entry, LFConnection connection)
            : base(entry, connection)
        {
        }

        /// <summary>
        /// Cast on every access; a backing object that is not a library entry makes every member
        /// throw InvalidCastException.
        /// </summary>
        private LFSO90Lib.ILFEntry LFSO
        {
            get
            {
                return (LFSO90Lib.ILFEntry)this.BackingObject;
            }
        }

        public bool IsRecord
        {
            get
            {
                return this.LFSO.IsRecord;
            }
        }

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

        public string OwnerName
        {
            get
            {
                return this.LFSO.OwnerName;
            }
        }

        public LFEntryType EntryType
        {
            get
            {
                // The library's entry type is translated by Enum90 rather than returned raw.
                return Enum90.ParseEntryType(this.LFSO.EntryType);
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
                return new LFTagData90(this.LFSO.TagData, this.Connection);
            }
        }

        public ILFFolder ParentFolder
        {
            get
            {
                // A null parent from the library gives null here instead of a wrapper.
                LFSO90Lib.LFFolder folder = this.LFSO.ParentFolder;
                if (folder != null)
                {
                    return new LFFolder90(folder, this.Connection);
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
                return new LFAccessRights90(this.LFSO.Rights, this.Connection);
            }
        }

        public DateTime CreationTimeUTC
        {
            get
            {
                DateTime time = this.LFSO.CreateDate;
                // ToUniversalTime treats a Local or Unspecified value as local time and converts
                // it; a value already marked Utc comes back unchanged.
                return time.ToUniversalTime();
            }
        }

        public DateTime ModifiedTimeUTC
        {
            get
            {
                DateTime time = this.LFSO.LastChanged;
                return time.ToUniversalTime();
            }
        }

        public void LockObject(LFLockType type)
        {
            this.LFSO.LockObject(Enum90.ToLFSO90(type));            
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
            // Both arguments must be the 90 wrappers; any other implementation throws
            // InvalidCastException in these casts.
            LFEntry90 lfsoSourceEntry = (LFEntry90)sourceEntry;
            LFFolder90 lfsoParentFolder = (LFFolder90)parentFolder;

            this.LFSO.CreateCopyOf(
              (LFSO90Lib.ILFEntry)lfsoSourceEntry.BackingObject,
              name,
              (LFSO90Lib.LFFolder)lfsoParentFolder.BackingObject,
              autoRename);
        }

        public void Move(ILFFolder destinationFolder, bool autoRename)
        {
            // destinationFolder must be a non-null LFFolder90 for its backing folder to be
            // unwrapped.
            LFFolder90 lfsoDestinationFolder = (LFFolder90)destinationFolder;
            this.LFSO.Move((LFSO90Lib.LFFolder)lfsoDestinationFolder.BackingObject, autoRename);
        }

        public void Update()
        {
            this.LFSO.Update();
        }

        protected override void Dispose(bool disposing)
        {
            // The backing entry is disposed first, then the base, and a null backing object skips
            // its Dispose.
            if (this.LFSO != null)
            {
                this.LFSO.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the right wrapper for a raw entry by reading EntryType.
        /// </summary>
        internal static ILFEntry CreateLFEntry(LFSO90Lib.ILFEntry entry, LFConnection connection)
        {
            // Note that LFEntryType.NONE is not possible since the LFSO.ILFEntry cannot be that type

            if (entry.EntryType == LFSO90Lib.Entry_Type.ETYPE_DOCUMENT)
            {
                return new LFDocument90(entry, connection);
            }
            else if (entry.EntryType == LFSO90Lib.Entry_Type.ETYPE_SHORTCUT)
            {
                return new LFShortcut90(entry, connection);
            }
            else if (entry.EntryType == LFSO90Lib.Entry_Type.ETYPE_FOLDER
                || entry.EntryType == LFSO90Lib.Entry_Type.ETYPE_VOLUME)
            {
                // Volume entries are wrapped as folders too.
                return new LFFolder90(entry, connection);
            }
            else 
            {
                // Any other entry type throws ArgumentException, with "entry" given as the
                // message.
                throw new ArgumentException("entry");
            }
        }
        public LFActivityStream GetActivities(bool sortAscending)
        {
            // Maps true to ascending and false to descending sort order.
            return new LFActivityStream90(
                this.LFSO.get_Activities(sortAscending ? LFSO90Lib.Sort_Direction.SORT_ASCENDING : LFSO90Lib.Sort_Direction.SORT_DESCENDING),
                this.Connection);
        }

        public void Purge()
        {
            // Calls DeleteEx with flag value 64 instead of the plain Delete.
            this.LFSO.DeleteEx(64);
        }

        public LFCollection<ILFShortcut> GetAllShortcuts()
        {
            LFSO90Lib.ILFCollection shortcuts = this.LFSO.GetAllShortcuts();
            return new LFCollection90<ILFShortcut>(shortcuts, this.Connection);
        }

        public void SetOwner(ILFSecurableTrustee newOwner)
        {
            if (newOwner == null)
            {
                // Passing null clears the owner on the library entry.
                this.LFSO.Owner = null;
            }
            else
            {
                // Any non-null owner must be an LFObject so its backing object can be cast to a
                // library trustee.
                this.LFSO.Owner = (LFSO90Lib.ILFSecurableTrustee)((LFObject)newOwner).BackingObject;
            }
        }

        public LFCollection<LFEntryLink> FindLinks()
        {
            return new LFCollection90<LFEntryLink>(this.LFSO.FindLinks(), this.Connection);
        }

        public IList<int> GetAllShortcutIds()
        {
            // Enumerates every shortcut wrapper and collects the IDs in enumeration order; no
            // shortcuts yields an empty list, never null.
            LFCollection<ILFShortcut> shortcuts = this.GetAllShortcuts();
            List<int> ids = new List<int>();
            foreach(ILFShortcut shortcut in shortcuts)
            {
                ids.Add(shortcut.ID);
            }
            return ids;
        }

        public bool HasAllRights(params LFAccessRight[] rights)
        {
            // Effective rights are fetched once, and each requested right is checked against them.
            // The loop returns false at the first missing right, and an empty argument list
            // returns true.
            LFSO90Lib.LFEffectiveRights effectiveRights = this.LFSO.EffectiveRights;
            foreach (LFAccessRight l in rights)
            {                
                LFSO90Lib.Access_Right right = Enum90.ToLFSO90(l);
                if (!effectiveRights.get_HasRight(right))
                {
                    return false;
                }
            }

            return true;
        }

    }
}
