/*
 * Steps through the rows of an 8.2 query result and reads columns by index as text or as an int.
 * The query that produced the result is held alongside it, so that disposing this wrapper also
 * disposes and releases that query.
 */
using System;
using Obnevio.Connection.Lfso;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal class LFQueryResult82 : LFQueryResult
    {
        /// <summary>
        /// Query that produced the result. Dispose disposes and releases it, and it may be null.
        /// </summary>
        private LFSO82Lib.ILFQuery query;

        public LFQueryResult82(LFSO82Lib.ILFQueryResult result, LFConnection connection, LFSO82Lib.ILFQuery query) : base(result, connection)
        {
            this.query = query;
        }

        private LFSO82Lib.ILFQueryResult LFSO
        {
            get
            {
                return (LFSO82Lib.ILFQueryResult)this.BackingObject;
            }
        }

        /// <summary>
        /// Each column read fetches a column object, reads one value and releases the column in
        /// finally, so it is released even if the read throws. GetColumnByIndexAsInt follows the
        /// same pattern.
        /// </summary>
        public override string GetColumnByIndexAsString(int index)
        {
            LFSO82Lib.ILFQueryColumn queryColumn = this.LFSO.GetColumnByIndex(index);
            try
            {
                return queryColumn.String;
            }
            finally
            {
                this.ReleaseCOMObject(queryColumn);
            }
        }

        public override int GetColumnByIndexAsInt(int index)
        {
            LFSO82Lib.ILFQueryColumn queryColumn = this.LFSO.GetColumnByIndex(index);
            try
            {
                return queryColumn.Int;
            }
            finally
            {
                this.ReleaseCOMObject(queryColumn);
            }
        }

        public override bool MoveNext()
        {
            return LFSO.Next();
        }

        /// <summary>
        /// Returns the column count from ColumnCount, not the number of rows.
        /// </summary>
        public override int Count
        {
            get { return LFSO.ColumnCount; }
        }

        protected override void Dispose(bool disposing)
        {
            // The query is disposed and its COM reference released before base.Dispose handles the
            // result itself; a null query is skipped.
            if (this.query != null)
            {
                query.Dispose();
                ReleaseCOMObject(query);
            }
            base.Dispose(disposing);
        }
    }
}
