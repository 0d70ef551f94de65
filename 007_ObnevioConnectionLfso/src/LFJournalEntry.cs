/*
 * Defines an abstract, read-only journal entry whose id, timestamp, schema and text are supplied
 * by subclasses.
 */
using System;

namespace Obnevio.Connection.Lfso
{
    public abstract class LFJournalEntry : LFObject
    {
        #region Abstract Properties

        public abstract Int64 Id { get; }
        public abstract DateTime Timestamp { get; }
        public abstract String Schema { get; }
        public abstract String Text { get; }

        #endregion

        #region Internal

        internal LFJournalEntry(object backingObject, LFConnection connection)
            : base(backingObject, connection) {}

        #endregion
    }
}
