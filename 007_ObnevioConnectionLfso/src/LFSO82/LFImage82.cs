/*
 * Exposes an LFSO82Lib image's height and width through the LFImage contract by reading them from
 * the backing COM object.
 */
using LFSO82Lib;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso.LFSO82
{
    internal sealed class LFImage82 : LFImage
    {
        public LFImage82(ILFImage backingObject, LFConnection conn) : base(backingObject, conn) { }

        private ILFImage LFSO { get { return (ILFImage)this.BackingObject; } }

        public override int Height { get { return LFSO.Height; } }
        public override int Width { get { return LFSO.Width; } }
    }
}
