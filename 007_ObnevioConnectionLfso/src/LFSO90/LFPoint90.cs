namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Point adapter; setters write straight to the COM point, so changes affect whatever owns that
	/// point.
	/// </summary>
	internal sealed class LFPoint90 : Obnevio.Connection.Lfso.LFPoint
	{
		public LFPoint90( global::LFSO90Lib.ILFPoint point, Obnevio.Connection.Lfso.LFConnection conn )
			: base( point, conn )
		{
		}

		private global::LFSO90Lib.ILFPoint LFSO
		{
			get
			{
				return (global::LFSO90Lib.ILFPoint) this.BackingObject;
			}
		}

		public override int X
		{
			get
			{
				return this.LFSO.x;
			}
			set
			{
				this.LFSO.x = value;
			}
		}

		public override int Y
		{
			get
			{
				return this.LFSO.y;
			}
			set
			{
				this.LFSO.y = value;
			}
		}
	}
}
