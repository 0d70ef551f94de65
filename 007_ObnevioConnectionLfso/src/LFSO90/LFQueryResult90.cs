using System;

namespace Obnevio.Connection.Lfso.LFSO90
{
    /// <summary>
    /// Wraps a query result and also owns the query that produced it, releasing both on dispose.
    /// </summary>
    internal class LFQueryResult90 : Obnevio.Connection.Lfso.LFQueryResult
	{
        private global::LFSO90Lib.ILFQuery query;

        public LFQueryResult90(global::LFSO90Lib.ILFQueryResult result, Obnevio.Connection.Lfso.LFConnection connection, global::LFSO90Lib.ILFQuery query)
			: base(result, connection)
		{
            this.query = query;
		}

        public override int Count
		{
			get
			{
				// Count reports the number of columns, not rows.
				return this.LFSO.ColumnCount;
			}
		}

        private global::LFSO90Lib.ILFQueryResult LFSO
		{
			get
			{
				return (global::LFSO90Lib.ILFQueryResult) this.BackingObject;
			}
		}

        public override string GetColumnByIndexAsString(int index)
        {
            // Each column fetch yields a fresh COM object that is released in the finally block
            // even if reading the value throws.
            global::LFSO90Lib.ILFQueryColumn col = (global::LFSO90Lib.ILFQueryColumn)this.LFSO.GetColumnByIndex( index );

            try
            {
                return col.String;
            }
            finally
            {
                ReleaseCOMObject(col);
            }
        }

        public override int GetColumnByIndexAsInt( int index )
        {
            global::LFSO90Lib.ILFQueryColumn col = (global::LFSO90Lib.ILFQueryColumn)this.LFSO.GetColumnByIndex( index );

            try
            {
                return col.Int;
            }
            finally
            {
                ReleaseCOMObject(col);
            }
        }

        public override bool MoveNext()
        {
            return this.LFSO.Next();
        }

        protected override void Dispose( bool disposing )
		{
            // The query is disposed and released before the base class releases the result.
            if ( query != null )
			{
                query.Dispose();
                ReleaseCOMObject( query );
			}

			base.Dispose( disposing );
		}
	}
}
