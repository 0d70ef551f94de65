/*
 * Adapts an LFSO80Lib tag to LFTag, reading and writing name, description and security flag on the
 * COM object; ID can only be read.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFTag80 : LFTag
    {
        public LFTag80(ILFTag tag, LFConnection conn)
            : base(tag, conn)
        {
        }

        private ILFTag LFSO
        {
            get { return (ILFTag)BackingObject; }
        }

        public override string Description
        {
            get { return LFSO.Description; }
            set { LFSO.Description = value; }
        }

        public override int ID
        {
            get { return LFSO.ID; }
        }

        public override bool IsSecure
        {
            get { return LFSO.IsSecure; }
            // Written to the COM object directly; nothing here validates or saves the change.
            set { LFSO.IsSecure = value; }
        }

        public override string Name
        {
            get { return LFSO.Name; }
            set { LFSO.Name = value; }
        }
    }
}
