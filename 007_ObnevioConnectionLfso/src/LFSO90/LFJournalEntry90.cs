/*
 * Exposes an LFSO90Lib journal entry's ID, timestamp, schema and text, read from the backing
 * object on each access.
 */
using LFSO90Lib;
using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    internal sealed class LFJournalEntry90 : LFJournalEntry
    {
        internal LFJournalEntry90(LFSO90Lib.ILFJournalEntry journalEntry, LFConnection connection) :
            base(journalEntry, connection)
        {
        }

        public override System.Int64 Id
        {
            get { return this.JournalEntry.ID; }
        }

        public override DateTime Timestamp
        {
            get { return this.JournalEntry.Timestamp; }
        }

        public override string Schema
        {
            get { return this.JournalEntry.Schema; }
        }

        public override string Text
        {
            get { return this.JournalEntry.Text; }
        }

        private LFSO90Lib.ILFJournalEntry JournalEntry
        {
            // Casts BackingObject on each access, so an object of another type throws
            // InvalidCastException.
            get { return (LFSO90Lib.ILFJournalEntry)BackingObject; }
        }
    }
}
