/*
 * Wraps an LFSO90Lib journal by forwarding to the backing journal. It creates a named or attached
 * journal, moves through entries with Reset, MoveNext and Current, and appends, deletes and
 * commits entries. The current-entry properties are read from the backing journal on each access.
 */
using System;
using LFSO90Lib;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFJournal90 : LFJournal
    {
        internal LFJournal90(LFSO90Lib.ILFJournal journal, LFConnection connection) :
            base(journal, connection)
        {
        }

        public override int Id
        {
            get { return this.Journal.ID; }
        }

        public override string Name
        {
            get { return this.Journal.Name; }
        }

        public override LFJournalEntry Current
        {
            get
            {
                LFSO90Lib.ILFJournalEntry entry = this.Journal.Current;
                // A null current entry gives null; otherwise a new LFJournalEntry90 is built on
                // each read.
                return (entry == null) ? null : new LFJournalEntry90(entry, this.Connection);
            }
        }

        public override long? CurrentEntryId
        {
            // CurrentEntryId and CurrentEntryTimestamp are nullable in the wrapper, and the
            // backing values are passed straight through.
            get { return this.Journal.CurrentEntryID; }
        }

        public override DateTime? CurrentEntryTimestamp
        {
            get { return this.Journal.CurrentEntryTimestamp; }
        }

        public override string CurrentEntrySchema
        {
            get { return this.Journal.CurrentEntrySchema; }
        }

        public override string CurrentEntryText
        {
            get { return this.Journal.CurrentEntryText; }
        }

        private LFSO90Lib.ILFJournal Journal
        {
            get
            {
                return (LFSO90Lib.ILFJournal)BackingObject;
            }
        }

        public override void CreateJournal(string name, out bool createdNew)
        {
            // createdNew takes the backing call's return value. The journal is created against the
            // connection's own backing object.
            createdNew = this.Journal.CreateJournal(this.Connection.BackingObject, name);
        }

        public override void CreateJournal(ISupportJournals journalingObject, out bool createdNew)
        {
            // The attached form passes the journaling object's backing object instead of the
            // connection's.
            createdNew = this.Journal.CreateAttachedJournal(journalingObject.BackingObject);
        }

        public override void Delete()
        {
            this.Journal.Delete();
        }

        public override bool MoveNext()
        {
            return this.Journal.MoveNext();
        }

        public override void Reset()
        {
            this.Journal.Reset();
        }

        public override void AppendEntry(string schema, string text)
        {
            this.Journal.AppendEntry(schema, text);
        }

        public override void DeleteEntry(long journalId)
        {
            this.Journal.DeleteEntry(journalId);
        }

        public override void Commit()
        {
            this.Journal.Commit();
        }
    }
}
