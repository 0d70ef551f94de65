/*
 * Adapts an LFSO90 business process entity to the common-layer LFBusinessProcessEntity type. Each
 * property reads or writes the library object reached through the private Entity accessor, which
 * casts the backing object held by the base class. Changes made through the setters stay on that
 * library object until Update is called. Nullable values cross the boundary as plain objects, with
 * null standing for a missing value in both directions. Create, Update and Delete pass straight
 * through to the library, and CreateJournal builds a journal whose name is derived from this
 * entity's id.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFBusinessProcessEntity90 : LFBusinessProcessEntity
    {
        internal LFBusinessProcessEntity90(LFSO90Lib.ILFBusinessProcessEntity entity, LFConnection backingConnection) :
            base(entity, backingConnection) { }

        public override long Id { get { return this.Entity.ID; } }
        public override string Name { get { return this.Entity.Name; } set { this.Entity.Name = value; } }
        public override string SourceID { get { return this.Entity.SourceID; } set { this.Entity.SourceID = value; } }
        public override int BusinessProcessId { get { return this.Entity.BusinessProcessID; } set { this.Entity.BusinessProcessID = value; } }
        public override string Status { get { return this.Entity.Status; } protected set { this.Entity.Status = value; } }
        public override System.DateTime StartDate { get { return this.Entity.StartDate; } set { this.Entity.StartDate = value; } }
        /// <summary>
        /// The library returns EndDate as an untyped object. A null, or a double at or below
        /// double.Epsilon such as 0.0, is treated as no end date. Any other value is converted with
        /// Convert.ToDateTime.
        /// </summary>
        public override DateTime? EndDate
        {
            get
            {
                object endDate = this.Entity.EndDate;
                if (endDate != null)
                {
                    if (endDate is double && ((double)endDate) <= double.Epsilon)
                        return null;
                    return Convert.ToDateTime(endDate);
                }
                return null;
            }
            set
            {
                // A missing value is written as a null object rather than as default(DateTime).
                this.Entity.EndDate = value.HasValue ? value.Value : (object)null;
            }
        }
        public override string UserInstructions { get { return this.Entity.UserInstructions; } set { this.Entity.UserInstructions = value; } }
        public override long? ParentEntityId
        {
            get
            {
                // A null object maps to no parent. Any other value goes through Convert.ToInt64,
                // so any numeric type from the library is accepted.
                object parentEntityId = this.Entity.ParentEntityID;
                if (parentEntityId != null)
                    return Convert.ToInt64(parentEntityId);
                return null;
            }
            set
            {
                this.Entity.ParentEntityID = (value.HasValue ? value.Value : (object)null);
            }
        }
        /// <summary>
        /// The library exposes these lists as objects. The casts expect an int array and a string
        /// array and throw InvalidCastException for anything else.
        /// </summary>
        public override int[] AssociatedEntryIds { get { return (int[])this.Entity.AssociatedEntryIDs; } set { this.Entity.AssociatedEntryIDs = value; } }
        public override string[] AssociatedTrusteeIds { get { return (string[])this.Entity.AssociatedTrusteeSIDs; } set { this.Entity.AssociatedTrusteeSIDs = value; } }

        private LFSO90Lib.ILFBusinessProcessEntity Entity { get { return (LFSO90Lib.ILFBusinessProcessEntity)this.BackingObject; } }

        /// <summary>
        /// Publishes a business process entity.
        /// </summary>
        public override void Create()
        {
            // Create passes the connection's backing library object, so this entity must hold a
            // connection.
            this.Entity.Create(this.Connection.BackingObject);
        }

        /// <summary>
        /// Commits all changes made to a business process entity to the database.
        /// </summary>
        public override void Update()
        {
            this.Entity.Update();
        }

        /// <summary>
        /// Deletes a business process entity.
        /// </summary>
        public override void Delete()
        {
            this.Entity.Delete();
        }

        public override LFJournal CreateJournal()
        {
            LFJournal90 journal = new LFJournal90(new LFSO90Lib.LFJournalClass(), this.Connection);
            // The journal name is "BPENTITY$" followed by the entity id; for example, id 42 gives
            // "BPENTITY$42".
            journal.CreateJournal(string.Format("BPENTITY${0}", this.Id));
            return journal;
        }
    }
}
