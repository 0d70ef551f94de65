// Stands in for the COM interop library of the repository's server objects (LFSO80Lib..LFSO90Lib): the application,
// servers, repositories and connections, over the repository server stand-in. One source serves every version; the
// project of each version defines its symbol, which names the namespace. Each object kind has its interface name
// (ILFx), its co-class interface (LFx) and its co-class (LFxClass): here the three are one chain of classes.
// Errors are COM errors with HRESULT 0xC0040000 + the server's error code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryServer;

#if LFSO80
namespace LFSO80Lib
#elif LFSO81
namespace LFSO81Lib
#elif LFSO82
namespace LFSO82Lib
#elif LFSO83
namespace LFSO83Lib
#else
namespace LFSO90Lib
#endif
{
    /// <summary>The base of every server object: the session it works in.</summary>
    public class ILFObject : IDisposable
    {
        internal Session session;
        internal Repository Repo => session?.Repository ?? throw new RepositoryError(ErrorCodes.InvalidSession, "The object is not connected to a repository.");
        internal T In<T>(T o) where T : ILFObject { if (o != null) o.session = session; return o; }
        public virtual void Dispose() { }
    }

    /// <summary>A property that takes an argument, as the library's indexed properties do.</summary>
    public sealed class IndexedProperty<TIndex, TValue>
    {
        readonly Func<TIndex, TValue> get;
        internal IndexedProperty(Func<TIndex, TValue> get) { this.get = get; }
        public TValue this[TIndex index] => get(index);
    }

    /// <summary>A one-based collection of server objects.</summary>
    public class ILFCollection : ILFObject, IEnumerable
    {
        internal readonly List<object> items;
        internal ILFCollection(IEnumerable<object> items) { this.items = items.ToList(); }
        public ILFCollection() : this(new object[0]) { }
        public int Count => items.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public object this[int index] => index >= 1 && index <= items.Count ? items[index - 1] : throw new RepositoryError(ErrorCodes.OutOfRange, "Index out of range: " + index);
        public object get_Item(int index) => this[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public void Add(object item) => items.Add(item);
    }

    public class ILFApplication : ILFObject
    {
        public ILFServer GetServerByName(string name) => new LFServer(Server.Open(name), name, false);
        public ILFServer GetSSLServerByName(string name) => new LFServer(Server.Open(name), name, true);
        public ILFCollection GetAllServers(bool scanNetwork) => new ILFCollection(Server.All.Select(s => (object)new LFServer(s, s.Name, false)));
        public ILFCollection GetAllDatabases(bool scanNetwork = false) => new ILFCollection(Server.All.SelectMany(s => s.Repositories.Select(r => (object)new LFDatabase(new LFServer(s, s.Name, false), r))));
    }
    public class LFApplication : ILFApplication { }
    public class LFApplicationClass : LFApplication { }

    public class ILFServer : ILFObject
    {
        internal readonly Server server;
        internal ILFServer(Server server, string name, bool secure) { this.server = server; Name = name; Secure = secure; }
        public string Name { get; }
        public bool Secure { get; }
        public string Version => "Server " + server.Version;
        public string Serial => server.Serial;
        /// <summary>The server holds no licence; its regime is none of the licensed ones.</summary>
        public License_Regime LicenseRegime => (License_Regime)(-1);
        public int ListeningPort => server.Port;
        public int SSLPort => server.SecurePort;
        public int NotificationPort => server.NotificationPort;
        public LFDatabase GetDatabaseByName(string name) => new LFDatabase(this, server.GetRepository(name));
        public ILFCollection GetAllDatabases() => new ILFCollection(server.Repositories.Select(r => (object)new LFDatabase(this, r)));
    }
    public class LFServer : ILFServer { internal LFServer(Server server, string name, bool secure) : base(server, name, secure) { } }

    public class LFLocale : ILFObject
    {
        public string Name => System.Globalization.CultureInfo.CurrentCulture.Name;
    }

    public class ILFConnection : ILFObject
    {
        LFDatabase database;
        public string UserName { get; set; }
        public string Password { internal get; set; }
        public string ApplicationName { get; set; }
        public bool Shared { get; set; }
        public bool Secure { get; set; }
        public int ID => session?.Id ?? 0;
        public string SID => session?.User.Sid;
        public bool IsTerminated => session == null || session.IsTerminated;
        public LFDatabase Database => database;
        public LFLocale Locale => In(new LFLocale());

        /// <summary>Logs in to the repository with the user name and password set before.</summary>
        public void Create(object database)
        {
            var db = (ILFDatabase)database;
            Repository repository = db.repository;
            session = repository.LogIn(UserName, Password, ApplicationName);
            this.database = new LFDatabase(db.server, repository) { session = session };
        }

        public void Terminate()
        {
            session?.Terminate();
        }

        public bool get_HasPrivilege(Privilege privilege) => session != null && Repo.HasPrivilege(session, privilege.ToString());

        public ILFCollection GetAuthorizedTags() =>
            new ILFCollection(Repo.Tags.Where(t => !t.IsSecure || session.User.IsAdministrator || session.User.Tags.Contains(t.Id)).Select(t => (object)In(new LFTag(t))));

        /// <summary>A token that lets another client act for this user: its id and its secret.</summary>
        public object GetDelegatedAccessToken(DateTime expiration, int maxUses, int privilegeMask, bool readOnly) =>
            new[] { Guid.NewGuid().ToString("N"), Convert.ToBase64String(Guid.NewGuid().ToByteArray()) };
    }
    public class LFConnection : ILFConnection { }
    public class LFConnectionClass : LFConnection { }
}
