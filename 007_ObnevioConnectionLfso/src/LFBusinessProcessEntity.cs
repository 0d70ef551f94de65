/*
 * Defines an abstract business process entity. Subclasses supply its data properties, persistence
 * through Create, Update and Delete, and journal creation, while the base supplies length limits
 * and truncating setters. SetNameSafe and SetStatusSafe clip input to MaxNameLength or
 * MaxStatusLength before assigning it through the abstract setters. A subclass that overrides a
 * limit therefore changes how much text is kept.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFBusinessProcessEntity : LFObject, ISupportJournals, IBackingObject
    {
        #region Abstract Properties

        public abstract long Id { get; }
        public abstract string Name { get; set; }
        public abstract string SourceID { get; set; }
        public abstract int BusinessProcessId { get; set; }
        /// <summary>
        /// The setter is protected, so code outside the class hierarchy can change Status only
        /// through SetStatusSafe.
        /// </summary>
        public abstract string Status { get; protected set; }
        public abstract DateTime StartDate { get; set; }
        public abstract DateTime? EndDate { get; set; }
        public abstract string UserInstructions { get; set; }
        public abstract long? ParentEntityId { get; set; }
        public abstract int[] AssociatedEntryIds { get; set; }
        public abstract string[] AssociatedTrusteeIds { get; set; }

        #endregion

        #region String Properties

        /// <summary>
        /// The maximum length allowed for the Name property.
        /// </summary>
        public virtual int MaxNameLength
        {
            get
            {
                return 255;
            }
        }

        /// <summary>
        /// The maximum length allowed for the Status property.
        /// </summary>
        public virtual int MaxStatusLength
        {
            get
            {
                return 63;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the value was cut. With the default limit of 63, a 70-character
        /// status keeps its first 63 characters and returns true. A null status, or one within the
        /// limit, is assigned unchanged and returns false.
        /// </summary>
        public bool SetStatusSafe(string newStatus)
        {
            bool truncated = false;
            if ((null != newStatus) && (newStatus.Length > this.MaxStatusLength))
            {
                newStatus = newStatus.Substring(0, MaxStatusLength);
                truncated = true;
            }

            this.Status = newStatus;
            return truncated;
        }

        /// <summary>
        /// Works like SetStatusSafe but against MaxNameLength: a 300-character name keeps its first
        /// 255 characters and returns true.
        /// </summary>
        public bool SetNameSafe(string newName)
        {
            bool truncated = false;
            if ((null != newName) && (newName.Length > this.MaxNameLength))
            {
                newName = newName.Substring(0, MaxNameLength);
                truncated = true;
            }

            this.Name = newName;
            return truncated;
        }

        public abstract void Create();
        public abstract void Update();
        public abstract void Delete();
        public abstract LFJournal CreateJournal();

        #endregion

        #region Internal

        internal LFBusinessProcessEntity(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion
    }
}
