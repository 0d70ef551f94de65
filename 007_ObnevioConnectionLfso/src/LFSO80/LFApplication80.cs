/*
 * Wraps the LFSO80Lib application object, listing its databases as an LFCollection80 and finding
 * one database by server and database name.
 */
namespace Obnevio.Connection.Lfso.LFSO80
{
	internal sealed class LFApplication80 : LFApplication
	{
		internal LFApplication80( object backingObject ) : base( backingObject ) { }

		public override LFCollection<LFDatabase> GetAllDatabases()
		{
			return new LFCollection80<LFDatabase>( LFSO.GetAllDatabases() );
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		public override LFDatabase GetDatabaseByName( string server, string database )
		{
			// The server object is needed only to reach the database. The finally block releases
			// it once the database wrapper is built, and also when the lookup throws. The wrapper
			// gets a null connection.
			LFSO80Lib.ILFServer m_server = ( LFSO80Lib.ILFServer ) LFSO.GetServerByName( server );
			try
			{
				return new LFDatabase80( m_server.GetDatabaseByName( database ), null );
			}
			finally
			{
				ReleaseCOMObject( m_server );
			}
		}

		public override LFDatabase GetDatabaseByName( string server, string database, bool secure )
		{
			return GetDatabaseByName( server, database );
		}

		private LFSO80Lib.ILFApplication LFSO
		{
			get
			{
				return ( LFSO80Lib.ILFApplication ) this.BackingObject;
			}
		}
	}
}
