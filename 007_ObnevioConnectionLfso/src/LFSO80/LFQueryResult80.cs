/*
 * Wraps an LFSO80Lib query result as LFQueryResult: MoveNext advances the COM cursor, the column
 * getters read the current row by index, and disposal disposes and releases the producing query
 * before the base cleanup.
 */
using System;
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal class LFQueryResult80 : LFQueryResult
    {
        /// <summary>
        /// The query that produced this result, held so it can be disposed with it; when null,
        /// Dispose skips it.
        /// </summary>
        private ILFQuery query;

        public LFQueryResult80(ILFQueryResult result, LFConnection connection, ILFQuery query)
            : base(result, connection)
        {
            this.query = query;
        }

        public override int Count
        {
            // This is the number of columns in the result, not the number of rows.
            get { return LFSO.ColumnCount; }
        }

        private ILFQueryResult LFSO
        {
            get { return (ILFQueryResult)BackingObject; }
        }

        public override string GetColumnByIndexAsString(int index)
        {
            // A column COM object is fetched on every call and released in finally, even when
            // reading its value throws.
            ILFQueryColumn column = (ILFQueryColumn)LFSO.GetColumnByIndex(index);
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
            ILFQueryColumn column = (ILFQueryColumn)LFSO.GetColumnByIndex(index);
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
            if (this.query != null)
            {

                query.Dispose();


                ReleaseCOMObject(query);
            }
            base.Dispose(disposing);
        }
    }
}
