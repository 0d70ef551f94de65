/*
 * Exposes the height and width of an LFSO80Lib image, reading both from the wrapped object on each
 * access.
 */
using LFSO80Lib;
namespace Obnevio.Connection.Lfso.LFSO80
{
    internal sealed class LFImage80 : LFImage
    {
        public LFImage80( LFSO80Lib.ILFImage backingObject, LFConnection conn ) : base( backingObject, conn )
		{
		}

		private LFSO80Lib.ILFImage LFSO
		{
			get
			{
				return (LFSO80Lib.ILFImage)BackingObject;
			}
		}

		public override int Height
		{
			get
			{
				return LFSO.Height;
			}
		}
		public override int Width
		{
			get
			{
				return LFSO.Width;
			}
		}
    }
}
