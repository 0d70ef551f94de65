/*
 * Exposes an ActivityLogReader as a forward-only stream: each read of Next advances the reader
 * once and wraps the current record through LFActivityRA.Create.
 */
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    internal class LFActivityStreamRA : LFActivityStream
    {
        /// <summary>
        /// Set the first time the reader reports no more records. After that, Next returns null
        /// without calling Read again. Eof turns true only after a Next that returned null, not
        /// before the last record is read.
        /// </summary>
        private bool eof;

        internal LFActivityStreamRA(ActivityLogReader reader, LFConnection connection) : base(reader, connection) { }

        public override bool Eof
        {
            get
            {
                return eof;
            }
        }

        public override LFActivity Next
        {
            get
            {
                if (!eof && Reader.Read())
                {
                    return LFActivityRA.Create(((ActivityLogReader)BackingObject).Item, Connection);
                }

                eof = true;
                return null;
            }
        }

        private ActivityLogReader Reader
        {
            get
            {
                return (ActivityLogReader)BackingObject;
            }
        }
    }
}
