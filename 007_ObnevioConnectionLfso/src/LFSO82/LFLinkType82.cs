/*
 * Wraps an 8.2 link type, exposing its source and target names, its description and its ID.
 * Property setters write to the backing object without calling Update. Update and Delete are
 * forwarded to the backing object as separate calls, so this class ties no edit to either of them.
 */
using Obnevio.Connection.Lfso;
using LFSO82Lib;

using L_COR = Obnevio.Connection.Lfso.LFSO82;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFLinkType82 : LFLinkType
    {
        public LFLinkType82(LFSO82Lib.ILFLinkType linkType, LFConnection conn) : base(linkType, conn)
        {
        }

        private LFSO82Lib.ILFLinkType LFSO
        {
            get
            {
                return (LFSO82Lib.ILFLinkType)this.BackingObject;
            }
        }

        public override string SourceName
        {
            get
            {
                return LFSO.SourceName;
            }
            set
            {
                LFSO.SourceName = value;
            }
        }

        public override string TargetName
        {
            get
            {
                return LFSO.TargetName;
            }
            set
            {
                LFSO.TargetName = value;
            }
        }

        /// <summary>
        /// The neutral property is named Id, but it reads the backing member ID.
        /// </summary>
        public override int Id
        {
            get
            {
                return LFSO.ID;
            }
        }

        public override string Description
        {
            get
            {
                return LFSO.Description;
            }
            set
            {
                LFSO.Description = value;
            }
        }

        public override void Delete()
        {
            LFSO.Delete();
        }

        public override void Update()
        {
            LFSO.Update();
        }
    }
}
