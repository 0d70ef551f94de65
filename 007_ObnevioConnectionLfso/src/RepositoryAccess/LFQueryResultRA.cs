using System.Text;
using Obnevio.RepositoryAccess.Data;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>
    /// Wraps a forward-only data reader; MoveNext must return true before any column can be read.
    /// </summary>
    internal class LFQueryResultRA : LFQueryResult
    {
        private LfConnection queryConnection;

        internal LFQueryResultRA(LfDataReader reader, LFConnection connection, LfConnection queryConnection)
            : base(reader, connection)
        {
            this.queryConnection = queryConnection;
        }

        public override int Count
        {
            get
            {
                // This is the number of columns in the current result, not the number of rows.
                return Reader.FieldCount;
            }
        }

        private LfDataReader Reader
        {
            get
            {
                return (LfDataReader)BackingObject;
            }
        }

        /// <summary>
        /// Column indexes here are zero-based and passed to the reader unchanged, unlike the
        /// one-based indexes used elsewhere in this layer.
        /// </summary>
        public override string GetColumnByIndexAsString(int index)
        {
            return Reader.GetString(index);
        }

        public override int GetColumnByIndexAsInt(int index)
        {
            return Reader.GetInt32(index);
        }

        public override bool MoveNext()
        {
            return this.Reader.Read();
        }

        protected override void Dispose(bool disposing)
        {
            // The reader is disposed whether or not disposing is true, and before the base class
            // is disposed; the connection that ran the query is disposed after the reader.
            this.Reader.Dispose();
            this.queryConnection.Dispose();
            base.Dispose(disposing);
        }
    }
}
