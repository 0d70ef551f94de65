/*
 * Adapts an LFSO81 link type, whose source name, target name and description can be read and set
 * while its numeric ID is read-only. LFEntryLink81 returns this wrapper for a link's type.
 */
namespace Obnevio.Connection.Lfso.LFSO81
{
    #region Using Statements


    #endregion Using Statements

    internal sealed class LFLinkType81 : LFLinkType
    {
        #region Constructors

        public LFLinkType81(LFSO81Lib.ILFLinkType linkType, LFConnection conn)
            : base(linkType, conn)
        {
        }

        #endregion Constructors

        #region Properties

        private LFSO81Lib.ILFLinkType LFSO
        {
            get { return (LFSO81Lib.ILFLinkType)this.BackingObject; }
        }

        /// <summary>
        /// Setters write straight to the backing object, and the wrapper keeps no copy of the
        /// values. Update and Delete are forwarded unchanged.
        /// </summary>
        public override string SourceName
        {
            get { return this.LFSO.SourceName; }
            set { this.LFSO.SourceName = value; }
        }

        public override string TargetName
        {
            get { return this.LFSO.TargetName; }
            set { this.LFSO.TargetName = value; }
        }

        /// <summary>
        /// Maps the base class's Id spelling onto the backing object's ID property.
        /// </summary>
        public override int Id
        {
            get { return this.LFSO.ID; }
        }

        public override string Description
        {
            get { return this.LFSO.Description; }
            set { this.LFSO.Description = value; }
        }

        #endregion Properties

        #region Methods

        public override void Delete()
        {
            this.LFSO.Delete();
        }

        public override void Update()
        {
            this.LFSO.Update();
        }

        #endregion Methods
    }
}
