/*
 * Abstract application object that wraps a backing object with no connection and lets callers list
 * databases or find one by server and database name.
 */
namespace Obnevio.Connection.Lfso
{
	public abstract class LFApplication : LFObject
	{
		public LFApplication( object backingObject ) : base( backingObject, null ) { }
		public abstract LFCollection<LFDatabase> GetAllDatabases();
		public abstract LFDatabase GetDatabaseByName( string server, string database );
		public abstract LFDatabase GetDatabaseByName( string server, string database, bool useSSL );
	}
}
