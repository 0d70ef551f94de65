/*
 * Defines an abstract journal that can be created by name or for a journaling object, enumerated
 * entry by entry, appended to, pruned and committed. Enumeration follows the MoveNext and Reset
 * pattern, with Current and the CurrentEntry properties describing the entry at the cursor. The
 * nested Default class implements every member as a no-op or a fixed result: null, false, -1 or an
 * empty name.
 */
using Obnevio.Connection.Lfso;
using System;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFJournal : LFObject
    {
        #region Create Journal Methods

        /// <summary>
        /// Discards the createdNew flag from the abstract overload, so callers of this form cannot
        /// tell whether a journal already existed.
        /// </summary>
        public void CreateJournal(ISupportJournals journalingObject)
        {
            bool createdNew;
            this.CreateJournal(journalingObject, out createdNew);
        }

        /// <summary>
        /// Passes back the flag from the out overload, which is true when the subclass reports that
        /// it created a new journal.
        /// </summary>
        public bool CreateJournal(string name)
        {
            bool createdNew;
            this.CreateJournal(name, out createdNew);
            return createdNew;
        }

        public abstract void CreateJournal(string name, out bool createdNew);
        public abstract void CreateJournal(ISupportJournals journalingObject, out bool createdNew);

        #endregion

        #region Delete Method

        public abstract void Delete();

        #endregion

        #region Journal Info Properties

        public abstract int Id { get; }
        public abstract string Name { get; }

        #endregion

        #region Enumeration of Journal Entries

        public abstract bool MoveNext();
        public abstract void Reset();

        #endregion

        #region Journal Entry Properties

        public abstract LFJournalEntry Current { get; }
        public abstract Int64? CurrentEntryId { get; }
        public abstract DateTime? CurrentEntryTimestamp { get; }
        public abstract String CurrentEntrySchema { get; }
        public abstract String CurrentEntryText { get; }

        #endregion

        #region Add and Delete Functionality for Journal Entries

        public abstract void AppendEntry(string schema, string text);
        public abstract void DeleteEntry(long journalId);
        public abstract void Commit();

        #endregion

        #region Internal

        internal LFJournal(object backingObject, LFConnection connection)
            : base(backingObject, connection)
        {
        }

        #endregion

        internal class Default : LFJournal
        {
            /// <summary>
            /// Passes a null backing object to the base constructor, since none of Default's
            /// members read one.
            /// </summary>
            public Default(LFConnection connection)
                : base(null, connection)
            {
            }

            public override LFJournalEntry Current
            {
                get { return null; }
            }

            public override void CreateJournal(string name, out bool createdNew)
            {
                createdNew = false;
            }

            public override void CreateJournal(ISupportJournals journalingObject, out bool createdNew)
            {
                createdNew = false;
            }

            public override void Delete()
            {
            }

            public override int Id
            {
                get { return -1; }
            }

            public override string Name
            {
                get { return String.Empty; }
            }

            public override long? CurrentEntryId
            {
                get { return null; }
            }

            public override DateTime? CurrentEntryTimestamp
            {
                get { return null; }
            }

            public override string CurrentEntrySchema
            {
                get { return null; }
            }

            public override string CurrentEntryText
            {
                get { return null; }
            }

            public override void AppendEntry(string schema, string text)
            {
            }

            public override void DeleteEntry(long journalId)
            {
            }

            public override void Commit()
            {
            }

            public override bool MoveNext()
            {
                // Always false, so a loop driven by MoveNext runs zero times and Current stays
                // null.
                return false;
            }

            public override void Reset()
            {
            }
        }
    }
}
