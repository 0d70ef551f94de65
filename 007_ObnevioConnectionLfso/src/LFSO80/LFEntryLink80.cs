namespace Obnevio.Connection.Lfso.LFSO80
{
    /// <summary>
    /// The EntryLink class defines a link between two documents.
    /// </summary>
    internal sealed class LFEntryLink80 : LFEntryLink
    {
        #region Constructors

        public LFEntryLink80(LFSO80Lib.ILFEntryLink entryLink, LFConnection conn)
            : base(entryLink, conn)
        {
        }

        #endregion

        #region Native

        private LFSO80Lib.ILFEntryLink LFSO
        {
            get { return (LFSO80Lib.ILFEntryLink)BackingObject; }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Returns the document containing the link.
        /// </summary>
        /// <returns>ILFDocument object</returns>
        /// <remarks>Use this property to get the source of a DocLink.</remarks>
        public override ILFEntry Source
        {
            get
            {
                // A new document wrapper is built on every read; the source is always wrapped as a
                // document.
                return new LFDocument80(LFSO.Source, Connection);
            }
        }

        /// <summary>
        /// Returns the document that is linked to.
        /// </summary>
        /// <returns>ILFDocument object</returns>
        /// <remarks>Use this property to get the target of a DocLink.</remarks>
        public override ILFEntry Target
        {
            get
            {
                // Like Source, the target is always wrapped as a version 8 document.
                return new LFDocument80(LFSO.Target, Connection);
            }
        }

        /// <summary>
        /// Gets the link type.
        /// </summary>
        /// <returns>ILFLinkType object</returns>
        public override LFLinkType LinkType
        {
            get
            {
                return new LFLinkType80((LFSO80Lib.ILFLinkType)LFSO.LinkType, Connection);
            }
        }

        public override void Create(ILFEntry source, ILFEntry target, LFLinkType type)
        {
            // Source and target must be LFEntry80 instances, or the casts throw; the link type's
            // backing object is passed unconverted.
            LFSO.Create(((LFEntry80)source).BackingObject, ((LFEntry80)target).BackingObject, type.BackingObject);
        }

        public override void Delete()
        {
            LFSO.Delete();
        }

        #endregion
    }
}
