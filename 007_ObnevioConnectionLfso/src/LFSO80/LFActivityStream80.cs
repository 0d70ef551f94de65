/*
 * Wraps an LFSO80Lib activity stream. Eof reports the backing stream's end flag, and every read of
 * Next takes the backing stream's next activity and wraps it through LFActivity80.CreateActivity.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFActivityStream80 : LFActivityStream
	{
		public LFActivityStream80( LFSO80Lib.ILFActivityStream stream, LFConnection conn )
			: base( stream, conn ) { }

		private LFSO80Lib.ILFActivityStream LFSO
		{
			get
			{
				return ( LFSO80Lib.ILFActivityStream ) this.BackingObject;
			}
		}

		public override bool Eof
		{
			get
			{
				return LFSO.Eof;
			}
		}

		public override LFActivity Next
		{
			get
			{
				return LFActivity80.CreateActivity( ( LFSO80Lib.ILFActivity ) this.LFSO.Next, this.Connection );
			}
		}
	}
}
