/*
 * Wraps a COM query result as an LFQueryResult, moving through rows with MoveNext and reading
 * columns by index, and also disposes and releases the query it came from when disposed.
 */
using System;

namespace Obnevio.Connection.Lfso.LFSO81
{
    internal class LFQueryResult81 : LFQueryResult
    {
        /// <summary>
        /// Kept only so Dispose can dispose and release it along with the result.
        /// </summary>
        private LFSO81Lib.ILFQuery query;
        public LFQueryResult81(LFSO81Lib.ILFQueryResult result, LFConnection connection, LFSO81Lib.ILFQuery query)
            : base(result, connection)
        {
            this.query = query;
        }

        public override int Count
        {
            get
            {
                // Count gives the number of columns, not rows.
                return LFSO.ColumnCount;
            }
        }

        private LFSO81Lib.ILFQueryResult LFSO
        {
            get
            {
                // Casts the object handed to the base constructor.
                return (LFSO81Lib.ILFQueryResult)BackingObject;
            }
        }

        public override string GetColumnByIndexAsString(int index)
        {
            // Each call fetches a new column COM object, released in finally even when reading
            // throws.
            LFSO81Lib.ILFQueryColumn column = LFSO.GetColumnByIndex(index);
            try
            {
                return column.String;
            }
            finally
            {
                ReleaseCOMObject(column);
            }
        }

        public override int GetColumnByIndexAsInt(int index)
        {
            LFSO81Lib.ILFQueryColumn column = LFSO.GetColumnByIndex(index);
            try
            {
                return column.Int;
            }
            finally
            {
                ReleaseCOMObject(column);
            }
        }

        public override bool MoveNext()
        {
            return LFSO.Next();
        }

        protected override void Dispose(bool disposing)
        {
            // A null query is skipped; the query is cleaned up before the base disposes the
            // result.
            if (query != null)
            {
                query.Dispose();
                ReleaseCOMObject(query);
            }
            base.Dispose(disposing);
        }
    }
}
