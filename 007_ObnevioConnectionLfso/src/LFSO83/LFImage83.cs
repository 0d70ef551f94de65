/*
 * Reports the size, resolution and emptiness of an LFSO83Lib image, forwarding each property to
 * the COM object on every read.
 */
namespace Obnevio.Connection.Lfso.LFSO83
{
	/// <summary>
	/// Encapsulates an image.
	/// </summary>
	internal sealed class LFImage83 : LFImage
	{
		public LFImage83(LFSO83Lib.ILFImage backingObject, LFConnection conn)
			: base(backingObject, conn)
		{
		}

		private LFSO83Lib.ILFImage LFSO
		{
			get { return (LFSO83Lib.ILFImage)BackingObject; }
		}

		#region Public Properties
		public override int Height
		{
			get { return LFSO.Height; }
		}

		public override int Width
		{
			get { return LFSO.Width; }
		}

		public override int DPIX
		{
			// DPIX and DPIY map to the COM image's XDotsPerInch and YDotsPerInch.
			get { return LFSO.XDotsPerInch; }
		}

		public override int DPIY
		{
			get { return LFSO.YDotsPerInch; }
		}

		public override bool IsEmpty
		{
			get { return LFSO.IsEmpty; }
		}
		#endregion // Public Properties
	}
}
