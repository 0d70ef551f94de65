/*
 * Exposes an ActivityLogReader as a forward-only stream: each read of Next advances the reader and
 * returns a type-specific activity built by LFActivityRA.Create. Once the reader runs out, the
 * stream returns null and stays at end.
 */
using Obnevio.RepositoryAccess.Activity;

namespace Obnevio.Connection.Lfso.RepositoryAccess
{
    internal class LFActivityStreamRA : LFActivityStream
    {
        #region Fields (1)

        /// <summary>
        /// Once set, this flag stays true; nothing resets it.
        /// </summary>
        private bool eof;          

        #endregion Fields

        #region Constructors (1)

        internal LFActivityStreamRA(ActivityLogReader reader, LFConnection connection)
            : base(reader, connection)
        {
        }
        #endregion Constructors

        #region Properties (3)

        public override bool Eof
        {
            get { return eof; }
        }

        public override LFActivity Next
        {
            get
            {
                // The eof check comes first, so after the end is reached Read is never called
                // again and every further Next returns null.
                if ((!eof) && Reader.Read())
                    return LFActivityRA.Create(Reader.Item, Connection);
                else
                {
                    eof = true;
                    return null;
                }
            }
        }

        private ActivityLogReader Reader
        {
            get { return (ActivityLogReader)BackingObject; }
        }

        #endregion Properties
    }
}
