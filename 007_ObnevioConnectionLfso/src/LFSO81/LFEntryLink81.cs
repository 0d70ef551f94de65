/*
 * Adapts an LFSO81 entry link. Its two ends and its link type are exposed as new wrappers on each
 * access, and the caller's wrappers are unwrapped when a link is created.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFEntryLink81 : LFEntryLink
    {
        #region Constructors

        public LFEntryLink81(LFSO81Lib.ILFEntryLink entryLink, LFConnection conn)
            : base(entryLink, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFEntryLink LFSO
        {
            get { return (LFSO81Lib.ILFEntryLink)this.BackingObject; }
        }

        /// <summary>
        /// Both ends are wrapped as LFDocument81 whatever kind of entry the backing link holds, and
        /// a new wrapper is built on every read.
        /// </summary>
        public override ILFEntry Source
        {
            get { return new LFDocument81(this.LFSO.Source, this.Connection); }
        }

        public override ILFEntry Target
        {
            get { return new LFDocument81(this.LFSO.Target, this.Connection); }
        }

        public override LFLinkType LinkType
        {
            get { return new LFLinkType81(this.LFSO.LinkType, this.Connection); }
        }

        #endregion Properties

        #region Methods

        public override void Create(ILFEntry source, ILFEntry target, LFLinkType type)
        {
            // Source and target must be LFEntry81 instances or the cast throws. The as casts yield
            // null when a backing object is not of the expected LFSO81 type.
            this.LFSO.Create(((LFEntry81)source).BackingObject as LFSO81Lib.ILFEntry, ((LFEntry81)target).BackingObject as LFSO81Lib.ILFEntry, type.BackingObject as LFSO81Lib.LFLinkType);
        }

        public override void Delete()
        {
            this.LFSO.Delete();
        }

        #endregion Methods
    }
}
