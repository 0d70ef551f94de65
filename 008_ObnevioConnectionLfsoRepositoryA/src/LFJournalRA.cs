/*
 * Wraps a repository Journal and walks its entries forward. The first MoveNext copies the
 * journal's entries into an array, and a position counter starting at -1 then moves through that
 * copy. The Current properties read the copy at that position and give null outside its bounds.
 * Reset discards the copy, so the next MoveNext takes a fresh one that includes entries appended
 * or deleted in the meantime. CreateJournal swaps the backing journal but leaves the copy and
 * position as they are.
 */
using System;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// A journal of the repository: named, or kept for an object. It is made or opened by
    /// CreateJournal and read entry by entry with MoveNext.
    /// </summary>
    internal sealed class LFJournalRA : LFJournal
    {
        /// <summary>
        /// The snapshot is null before the first MoveNext and again after Reset.
        /// </summary>
        private JournalEntry[] entries;
        /// <summary>
        /// -1 means before the first entry, so Current stays null until MoveNext has been called.
        /// </summary>
        private int position = -1;

        internal LFJournalRA(Journal journal, LFConnection connection)
            : base(journal, connection)
        {
        }

        private Journal Journal
        {
            get { return (Journal)BackingObject; }
        }

        public override int Id
        {
            get { return this.Journal.Id; }
        }

        public override string Name
        {
            get { return this.Journal.Name; }
        }

        private JournalEntry CurrentEntry
        {
            // With this bounds check, reading before the first MoveNext or after the last entry
            // gives null instead of an index exception.
            get { return (entries != null && position >= 0 && position < entries.Length) ? entries[position] : null; }
        }

        public override LFJournalEntry Current
        {
            // A new wrapper is built on every read.
            get { return CurrentEntry == null ? null : new LFJournalEntryRA(CurrentEntry, this.Connection); }
        }

        public override long? CurrentEntryId
        {
            get { return CurrentEntry?.Id; }
        }

        public override DateTime? CurrentEntryTimestamp
        {
            // The stored UTC time is converted to local time on each read.
            get { return CurrentEntry?.TimestampUtc.ToLocalTime(); }
        }

        public override string CurrentEntrySchema
        {
            get { return CurrentEntry?.Schema; }
        }

        public override string CurrentEntryText
        {
            get { return CurrentEntry?.Text; }
        }

        public override void CreateJournal(string name, out bool createdNew)
        {
            // Only the backing object changes. The snapshot and position from an earlier journal
            // remain until Reset is called.
            this.BackingObject = Journal.Open(name, this.GetSession(), out createdNew);
        }

        public override void CreateJournal(ISupportJournals journalingObject, out bool createdNew)
        {
            this.BackingObject = Journal.Attached(journalingObject.BackingObject, out createdNew);
        }

        public override void Delete()
        {
            this.Journal.Delete();
        }

        public override bool MoveNext()
        {
            if (entries == null)
            {
                // For example, with 3 entries: the first call copies all 3 and moves position to
                // 0, returning true. The fourth call moves it to 3 and returns false, and later
                // calls keep returning false.
                entries = new JournalEntry[this.Journal.Entries.Count];
                this.Journal.Entries.CopyTo(entries, 0);
            }
            return ++position < entries.Length;
        }

        public override void Reset()
        {
            // Clearing the array makes the next MoveNext copy the journal again.
            entries = null;
            position = -1;
        }

        public override void AppendEntry(string schema, string text)
        {
            this.Journal.AddEntry(schema, text);
        }

        public override void DeleteEntry(long journalId)
        {
            this.Journal.DeleteEntry(journalId);
        }

        /// <summary>
        /// Entries are kept as they are appended, so there is nothing left to write.
        /// </summary>
        public override void Commit()
        {
        }
    }

    /// <summary>
    /// One entry of a journal.
    /// </summary>
    internal sealed class LFJournalEntryRA : LFJournalEntry
    {
        internal LFJournalEntryRA(JournalEntry entry, LFConnection connection)
            : base(entry, connection)
        {
        }

        private JournalEntry Entry
        {
            get { return (JournalEntry)BackingObject; }
        }

        public override long Id
        {
            get { return this.Entry.Id; }
        }

        public override DateTime Timestamp
        {
            // Converted to local time on each read, as the journal's own timestamp is.
            get { return this.Entry.TimestampUtc.ToLocalTime(); }
        }

        public override string Schema
        {
            get { return this.Entry.Schema; }
        }

        public override string Text
        {
            get { return this.Entry.Text; }
        }
    }
}
