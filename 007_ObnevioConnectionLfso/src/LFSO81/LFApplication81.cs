/*
 * Wraps an LFSO 8.1 application object so callers can list databases or look one up by server and
 * database name through the shared LFApplication API. A name lookup first gets the server object,
 * asks it for the database, then releases the server object whether or not the lookup succeeded.
 */
using Obnevio.Connection;
using Obnevio.Connection.Lfso;

namespace Obnevio.Connection.Lfso.LFSO81
{
  sealed class LFApplication81 : LFApplication
  {
    internal LFApplication81(object backingObject)
      : base(backingObject)
    {
    }

    #region methods

    #region explicit overrides

    public override LFCollection<LFDatabase> GetAllDatabases()
    {
      return new LFCollection81<LFDatabase>(LFSO.GetAllDatabases(true));
    }

    public override LFDatabase GetDatabaseByName(string server, string database)
    {
      // The server object is only a step toward the database, so it is released in the finally
      // block even when GetDatabaseByName throws.
      LFSO81Lib.ILFServer lfServer = LFSO.GetServerByName(server);
      try
      {
        return new LFDatabase81(lfServer.GetDatabaseByName(database), null);
      }
      finally
      {
        ReleaseCOMObject(lfServer);
      }
    }

    /// <summary>
    /// The secure flag is ignored here, and the call gives the same result as the two-argument
    /// overload.
    /// </summary>
    public override LFDatabase GetDatabaseByName(string server, string database, bool secure)
    {
      return GetDatabaseByName(server, database);
    }

    #endregion

    #endregion

    private LFSO81Lib.ILFApplication LFSO
    {
      get
      {
        return (LFSO81Lib.ILFApplication)BackingObject;
      }
    }
  }
}
