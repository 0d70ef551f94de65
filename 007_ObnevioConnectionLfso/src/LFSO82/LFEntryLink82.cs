namespace Obnevio.Connection.Lfso.LFSO82
{
    /// <summary>
    /// Defines a Obnevio Entry Link object.
    /// </summary>
    internal sealed class LFEntryLink82 : LFEntryLink
    {
        /// <summary>
        /// Thin adapter; Source and Target are always wrapped as LFDocument82, whatever kind of
        /// entry the link points at.
        /// </summary>
        public LFEntryLink82(LFSO82Lib.ILFEntryLink entryLink, LFConnection conn) : base(entryLink, conn) { }
        #region Properties

        private LFSO82Lib.ILFEntryLink LFSO
        {
            get { return (LFSO82Lib.ILFEntryLink)BackingObject; }
        }

        public override ILFEntry Source
        {
            get { return new LFDocument82((object)LFSO.Source, Connection); }
        }

        public override ILFEntry Target
        {
            get { return new LFDocument82((object)LFSO.Target, Connection); }
        }

        public override LFLinkType LinkType
        {
            // Wraps the COM link type in a new LFLinkType82 on each read.
            get { return new LFLinkType82(LFSO.LinkType, Connection); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates a link between two entries
        /// </summary>
        /// <param name="source">The source document</param>
        /// <param name="target">The target document.</param>
        /// <param name="type">The type of link</param>
        public override void Create(ILFEntry source, ILFEntry target, LFLinkType type)
        {
            // Both entries must be LFEntry82 instances or the casts throw. The 'as' casts pass
            // null to COM if a backing object is not the expected 8.2 type.
            LFSO.Create(((LFEntry82)source).BackingObject as LFSO82Lib.ILFEntry, ((LFEntry82)target).BackingObject as LFSO82Lib.ILFEntry, type.BackingObject as LFSO82Lib.LFLinkType);
        }

        /// <summary>
        /// Deletes the current link object
        /// </summary>
        public override void Delete()
        {
            LFSO.Delete();
        }
        #endregion Methods
    }
}
