/*
 * Wraps a version-80 backing entry as an ILFEntry, reading and writing its properties straight
 * through the private LFSO property. Instances come from the static CreateLFEntry factory or from
 * derived document, folder and shortcut wrappers, since the constructor is protected. Move,
 * CreateCopyOf and SetOwner unwrap their wrapper arguments to the backing objects before calling
 * the backing entry, so those arguments must be the version-80 implementations.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO80
{
    class LFEntry80 : LFObject, ILFEntry, ISupportJournals, IBackingObject
    {
        #region Constructor

        protected LFEntry80(object entry, LFConnection connection)
            : base(entry, connection)
        {
        }

        #endregion

        #region Public Members

        public bool IsRecord
        {
            get { return LFSO.IsRecord; }
        }

        public string Name
        {
            get
            {
                return LFSO.Name;
            }
            set
            {
                LFSO.Name = value;
            }
        }

        public string DisplayName
        {
            get { return LFSO.DisplayName; }
        }

        public LFEntryType EntryType
        {
            get { return Enum80.ParseEntryType(LFSO.EntryType); }
        }

        public bool IsShortcut
        {
            get { return LFSO.IsShortcut; }
        }

        public string EntryGUID
        {
            get { return LFSO.EntryGUID; }
        }

        public bool IsLocked
        {
            get { return LFSO.IsLocked; }
        }

        /// <summary>
        /// Returns null when the backing parent is not an ILFFolder, including when it is null.
        /// </summary>
        public ILFFolder ParentFolder
        {
            get
            {
                LFSO80Lib.ILFFolder folder = LFSO.ParentFolder as LFSO80Lib.ILFFolder;
                if (folder != null)
                {
                    return new LFFolder80(folder, Connection);
                }
                return null;
            }
        }

        public string FullPath
        {
            get { return LFSO.FullPath; }
        }

        public int ID
        {
            get { return LFSO.ID; }
        }

        public string OwnerName
        {
            get { return LFSO.OwnerName; }
        }

        public LFAccessRights Rights
        {
            get { return new LFAccessRights80(LFSO.Rights, Connection); }
        }

        public LFTagData TagData
        {
            get { return new LFTagData80(LFSO.TagData, Connection); }
        }

        /// <summary>
        /// CreateDate is converted as local time. A value whose Kind is Unspecified is also treated
        /// as local by ToUniversalTime, so the result shifts by the machine's UTC offset.
        /// </summary>
        public DateTime CreationTimeUTC
        {
            get 
            {
                DateTime localTime = LFSO.CreateDate;
                return localTime.ToUniversalTime();
            }
        }

        /// <summary>
        /// Applies the same local-to-UTC conversion as CreationTimeUTC, here to LastChanged.
        /// </summary>
        public DateTime ModifiedTimeUTC
        {
            get 
            {
                DateTime localTime = LFSO.LastChanged;
                return localTime.ToUniversalTime();
            }
        }

        public void LockObject(LFLockType type)
        {
            LFSO.LockObject(type.ToLFSO80());
        }

        public void UnlockObject()
        {
            LFSO.UnlockObject();
        }

        public void Delete()
        {
            LFSO.Delete();
        }

        /// <summary>
        /// Maps the boolean onto the backing sort direction before reading the activities.
        /// </summary>
        public LFActivityStream GetActivities(bool sortAscending)
        {
            return new LFActivityStream80(LFSO.get_Activities(sortAscending ? LFSO80Lib.Sort_Direction.sort_direction_ascending :
                LFSO80Lib.Sort_Direction.sort_direction_descending), this.Connection);
        }

        /// <summary>
        /// destinationFolder must be an LFFolder80, because its backing folder is what the backing
        /// Move receives.
        /// </summary>
        public void Move(ILFFolder destinationFolder, bool autoRename)
        {
            LFFolder80 folder = destinationFolder as LFFolder80;
            LFSO.Move(folder.BackingObject as LFSO80Lib.ILFFolder, autoRename);
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Dispatches on the backing entry type. Document and Shortcut get their own wrappers,
        /// Folder and Series both get LFFolder80, and any other type throws ArgumentException. A
        /// null entry fails on the first EntryType read.
        /// </summary>
        public static ILFEntry CreateLFEntry(LFSO80Lib.ILFEntry entry, LFConnection connection)
        {
            if (entry.EntryType == LFSO80Lib.Entry_Type.Document)
            {
                return new LFDocument80(entry, connection);
            }
            else if (entry.EntryType == LFSO80Lib.Entry_Type.Shortcut)
            {
                return new LFShortcut80(entry, connection);
            }
            else if (entry.EntryType == LFSO80Lib.Entry_Type.Folder || entry.EntryType == LFSO80Lib.Entry_Type.Series)
            {
                return new LFFolder80(entry, connection);
            }
            throw new ArgumentException("entry");
        }

        #endregion
        #region ILFEntry Members


        /// <summary>
        /// Copies sourceEntry into parentFolder through this entry's backing object. Both arguments
        /// must be version-80 wrappers, since their backing objects are passed on.
        /// </summary>
        public void CreateCopyOf(ILFEntry sourceEntry, string name, ILFFolder parentFolder, bool autoRename)
        {
            LFEntry80 lfsoEntry = sourceEntry as LFEntry80;
            LFFolder80 folderEntry = parentFolder as LFFolder80;
            LFSO.CreateCopyOf(lfsoEntry.BackingObject, name, folderEntry.BackingObject, autoRename);
        }

        public void Update()
        {
            this.LFSO.Update();
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// The backing entry is disposed here, before the base class runs its own disposal, and
        /// only when LFSO is non-null, so a backing object of another type is skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (LFSO != null)
            {
                LFSO.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region ILFEntry Members


        /// <summary>
        /// Purge makes the same backing Delete call as Delete.
        /// </summary>
        public void Purge()
        {
            this.LFSO.Delete();
        }

        #endregion
        #region ILFEntry Members


        public LFCollection<ILFShortcut> GetAllShortcuts()
        {
            LFSO80Lib.ILFCollection shortcuts = this.LFSO.GetAllShortcuts() as LFSO80Lib.ILFCollection;
            return new LFCollection80<ILFShortcut>(shortcuts, this.Connection);
        }
        #endregion

        #region ILFEntry Members


        /// <summary>
        /// A null owner clears the backing owner. Otherwise newOwner must be an LFObject whose
        /// backing object is an ILFSecurableTrustee, or the direct casts throw
        /// InvalidCastException.
        /// </summary>
        public void SetOwner(ILFSecurableTrustee newOwner)
        {
            if (newOwner == null)
            {
                LFSO.Owner = null;
                return;
            }
            LFObject owner = (LFObject)newOwner;
            LFSO.Owner = (LFSO80Lib.ILFSecurableTrustee)owner.BackingObject;
        }

        #endregion

        #region ILFEntry Members


        public Obnevio.Connection.Lfso.LFCollection<LFEntryLink> FindLinks()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region ILFEntry Members


        public LFEntrySecurity GetAccessControl()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ILFEntry Members


        public System.Collections.Generic.IList<int> GetAllShortcutIds()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ILFEntry Members
        

        public bool HasAllRights(params LFAccessRight[] rights)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// This as-cast of BackingObject is shared by every member and is null when the backing
        /// object is not an ILFEntry.
        /// </summary>
        private LFSO80Lib.ILFEntry LFSO
        {
            get { return BackingObject as LFSO80Lib.ILFEntry; }
        }

        #endregion

    }

}
