/*
 * Adapts LFSO81 folder statistics to the LFFolderStats base, exposing the folder, document and
 * shortcut counts read-only. Each count is read from the backing object on every access rather
 * than stored.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFFolderStats81 : LFFolderStats
    {
        #region Constructors

        public LFFolderStats81(LFSO81Lib.LFFolderStats stats, LFConnection connection)
            : base(stats, connection)
        {
        }

        #endregion Constructors

        #region Overriden Property Methods

        public override int NumberOfFolders
        {
            get
            {
                return this.LFSO.NumberOfFolders;
            }
        }

        public override int NumberOfDocuments
        {
            get
            {
                return this.LFSO.NumberOfDocuments;
            }
        }

        public override int NumberOfShortcuts
        {
            get
            {
                return this.LFSO.NumberOfShortcuts;
            }
        }

        #endregion Overriden Property Methods

        #region Non-Public Properties

        /// <summary>
        /// Casts the shared BackingObject back to the concrete LFSO81 stats class the constructor
        /// received, and every count property reads through it.
        /// </summary>
        private LFSO81Lib.LFFolderStats LFSO
        {
            get { return (LFSO81Lib.LFFolderStats)this.BackingObject; }
        }

        #endregion Non-Public Properties
    }
}
