// Stands in for the repository's .NET client library Obnevio.RepositoryAccess: sessions, server and repository
// registrations, errors and privileges, over the repository server stand-in (Obnevio.RepositoryServer). Errors of the
// server come out as ObnevioRepositoryException with the server's error code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Principal;
using Core = Obnevio.RepositoryServer;

#if RA83
[assembly: System.Reflection.AssemblyVersion("8.3.0.0")]
#else
[assembly: System.Reflection.AssemblyVersion("10.4.0.0")]
#endif

namespace Obnevio.RepositoryAccess
{
    /// <summary>An error that the repository server reported, with its code.</summary>
    [Serializable]
    public class ObnevioRepositoryException : Exception
    {
        public ObnevioRepositoryException(string message, int errorCode) : base(message) { ErrorCode = errorCode; }
        public ObnevioRepositoryException(string message, int errorCode, Exception inner) : base(message, inner) { ErrorCode = errorCode; }
        public int ErrorCode { get; }
        public string ObjectName { get; set; }
    }

    /// <summary>The server could not be reached.</summary>
    [Serializable]
    public class NoConnectionException : ObnevioRepositoryException { public NoConnectionException(string message) : base(message, 0) { } }
    [Serializable]
    public class SslException : ObnevioRepositoryException { public SslException(string message) : base(message, 0) { } }
    [Serializable]
    public class MalformedDataException : ObnevioRepositoryException { public MalformedDataException(string message) : base(message, 0) { } }
    [Serializable]
    public class InnerExtraException : ObnevioRepositoryException { public InnerExtraException(string message, int code) : base(message, code) { } }

    /// <summary>Several errors of one operation, the first as this exception's code.</summary>
    [Serializable]
    public class MultiStatusException : ObnevioRepositoryException
    {
        readonly List<Exception> extra;
        public MultiStatusException(string message, IEnumerable<ObnevioRepositoryException> errors) : base(message, 9039) { extra = errors.Cast<Exception>().ToList(); }
        public int ExtraErrorCount => extra.Count;
        public InnerExtraException GetExtraError(int index) =>
            extra[index] as InnerExtraException ?? new InnerExtraException(extra[index].Message, (extra[index] as ObnevioRepositoryException)?.ErrorCode ?? 0);
    }

    /// <summary>Runs a call on the server, turning the server's errors into this library's exceptions.</summary>
    static class Call
    {
        internal static T Run<T>(Func<T> f)
        {
            try { return f(); }
            catch (Core.RepositoryError e) { throw Translate(e); }
        }
        internal static void Run(Action f)
        {
            try { f(); }
            catch (Core.RepositoryError e) { throw Translate(e); }
        }
        internal static ObnevioRepositoryException Translate(Core.RepositoryError e) =>
            e.Code == Core.ErrorCodes.CouldNotConnect ? new NoConnectionException(e.Message) : new ObnevioRepositoryException(e.Message, e.Code);
    }

    /// <summary>Repository privileges, as bits; the numbers are those of the product's LFPrivilege, which the callers cast.</summary>
    [Flags]
    public enum Privileges
    {
        None = 0x00000000,
        Trustee = 0x00000001,
        Volume = 0x00000002,
        Property = 0x00000004,
        EntryAccess = 0x00000008,
        ReadAccess = 0x00000010,
        RecordManager = 0x00000020,
        Connection = 0x00000040,
        ViewAudit = 0x00000080,
        BypassPropertyPasswords = 0x00000100,
        ConfigureAudit = 0x00000200,
        ConfigureSettings = 0x00000400,
        ConfigureSearch = 0x00000800,
        SetPrivileges = 0x00001000,
        ViewActivityLog = 0x00002000,
        PurgeEntries = 0x00004000,
        BypassFilters = 0x00008000,
        ExternalTable = 0x00010000,
        BypassBrowse = 0x00020000,
        SeeAllUserAreas = 0x00040000,
        ModifyAllUserAreas = 0x00080000,
        Stamp = 0x00100000,
        FilterExpressions = 0x00200000,
        Tag = 0x00400000,
        CreateField = 0x00800000,
        EntryLink = 0x01000000,
        RepositoryProperties = 0x02000000,
        Certificates = 0x04000000,
        SetEntryComment = 0x08000000,
        DeleteRevision = 0x10000000,
        Discussions = 0x20000000,
        SearchTrusteeName = 0x40000000,
        All = 0x3FFFFFFF
    }

    /// <summary>The licence kind of a server; a server without a licence has none of them.</summary>
    public enum LicenseRegime { None = 0, Gold = 1, Retail = 2, Trial = 3, Avante = 4, Classic = 5, Rio = 6 }

    public enum SortDirection { Ascending, Descending }

    /// <summary>A repository on a server, by name.</summary>
    public class RepositoryRegistration
    {
        public RepositoryRegistration(string serverName, string repositoryName) { ServerName = serverName; Name = repositoryName; }
        public string ServerName { get; set; }
        public string Name { get; set; }
        public int SecurePort { get; set; } = 443;
        public int Port { get; set; } = 80;
        /// <summary>The port that the server sends notifications from.</summary>
        public int NotificationsPort => Obnevio.RepositoryServer.Server.Open(ServerName).NotificationPort;
        public bool UseTls { get; set; }
    }

    /// <summary>The repository of a logged-in session.</summary>
    public class Repository : RepositoryRegistration
    {
        internal readonly Core.Repository repository;
        internal Repository(string serverName, Core.Repository repository) : base(serverName, repository.Name) { this.repository = repository; }
        public Repository(RepositoryRegistration registration) : this(registration.ServerName, Call.Run(() => Obnevio.RepositoryServer.Server.Open(registration.ServerName).GetRepository(registration.Name))) { }
        public Guid Uuid => repository.Guid;
        public static ReadOnlyCollection<string> GetAllExtensions(Session session) =>
            new ReadOnlyCollection<string>(session.Core.Repository.Options.Keys.Where(k => k.StartsWith("extension:")).Select(k => k.Substring(10)).ToList());
    }

    /// <summary>A connection to a repository as one user.</summary>
    public class Session : IDisposable
    {
        Core.Session session;
        string serverName;
        public Session() { }

        internal Core.Session Core => session ?? throw new ObnevioRepositoryException("The session is not logged in.", Obnevio.RepositoryServer.ErrorCodes.InvalidSession);
        internal Core.Repository Repo => Core.Repository;

        public string ApplicationName { get; set; }
        public bool IsSecure { get; set; }
        public bool CanShareLicense { get; set; }
        public bool IsConnected => session != null && !session.IsTerminated;
        public bool IsAuthenticated => IsConnected;
        public int Id => session?.Id ?? 0;
        public string UserName => session?.User.Name;
        public SecurityIdentifier UserIdentity => session == null ? null : new SecurityIdentifier(session.User.Sid);
        public Repository Repository => session == null ? null : new Repository(serverName, session.Repository);

        /// <summary>Logs in with the operating-system account's name; the repository knows no such account without a password.</summary>
        public void LogIn(RepositoryRegistration registration) => LogIn(Environment.UserName, "", registration);

        public void LogIn(string userName, string password, RepositoryRegistration registration)
        {
            Call.Run(() =>
            {
                Core.Server server = Obnevio.RepositoryServer.Server.Open(registration.ServerName);
                session = server.GetRepository(registration.Name).LogIn(userName, password, ApplicationName);
                serverName = registration.ServerName;
            });
        }

        public void LogIn(string userName, string password, string serverName, string repositoryName) =>
            LogIn(userName, password, new RepositoryRegistration(serverName, repositoryName));

        public void LogOut()
        {
            session?.Terminate();
            session = null;
        }

        public void Close() => LogOut();
        public void Dispose() => LogOut();

        public IEnumerable<TagInfo> EnumAuthorizedTags() =>
            Repo.Tags.Where(t => !t.IsSecure || Core.User.IsAdministrator || Core.User.Tags.Contains(t.Id)).Select(t => new TagInfo(this, t)).ToList();

        public bool HasAllPrivileges(Privileges privileges) =>
            Enum.GetValues(typeof(Privileges)).Cast<Privileges>().Where(p => p != Privileges.None && (privileges & p) == p).All(p => Repo.HasPrivilege(Core, p.ToString()));

        /// <summary>A token that lets another client act for this user: its id and its secret.</summary>
        public DelegatedAccessToken GetDelegatedAccessToken(DateTime expiration, int maxUses, Privileges privileges, bool readOnly) =>
            new DelegatedAccessToken(Guid.NewGuid().ToString("N"), Convert.ToBase64String(Guid.NewGuid().ToByteArray()));
    }

    public class ServerCollection : List<Server> { internal ServerCollection(IEnumerable<Server> servers) : base(servers) { } }
    public class RepositoryRegistrationCollection : List<RepositoryRegistration> { internal RepositoryRegistrationCollection(IEnumerable<RepositoryRegistration> registrations) : base(registrations) { } }

    /// <summary>A name and secret by which another client may act for the user.</summary>
    public class DelegatedAccessToken
    {
        internal DelegatedAccessToken(string userName, string password) { UserName = userName; Password = password; }
        public string UserName { get; }
        public string Password { get; }
    }

    /// <summary>The server that a session is connected to.</summary>
    public class Server : IDisposable
    {
        readonly Session session;
        Core.Server server;
        public Server(Session session) { this.session = session; }
        public Server(string name) { server = Call.Run(() => Obnevio.RepositoryServer.Server.Open(name)); }
        public Server(string name, int port, bool useSsl) : this(name) { IsConnectionSecure = useSsl; }
        public string Name => S.Name;
        public bool IsConnectionSecure { get; set; }
        Core.Server S => server ?? (server = session.Repo.Server);
        public void Refresh() { server = session?.Repo.Server ?? server; }
        public string Serial => S.Serial;
        public string Version => S.Version;
        /// <summary>The server holds no licence.</summary>
        public LicenseRegime LicenseRegime => LicenseRegime.None;
        public int Port => S.Port;
        public int SecurePort => S.SecurePort;
        public int NotificationPort => S.NotificationPort;
        public int NotificationsPort => S.NotificationPort;

        /// <summary>The repositories of the servers this machine knows.</summary>
        public static ReadOnlyCollection<RepositoryRegistration> GetAllRepositories() =>
            new ReadOnlyCollection<RepositoryRegistration>(Obnevio.RepositoryServer.Server.All.SelectMany(s => s.Repositories.Select(r => new RepositoryRegistration(s.Name, r.Name))).ToList());

        /// <summary>The servers this machine knows: only its own, whether or not the network is scanned.</summary>
        public static ServerCollection GetAllServers() => GetLocalServers();
        public static ServerCollection GetLocalServers() => new ServerCollection(Obnevio.RepositoryServer.Server.All.Select(s => new Server(s.Name)));
        public static RepositoryRegistrationCollection GetAllRepositories(TimeSpan timeout) => GetLocalRepositories();
        public static RepositoryRegistrationCollection GetLocalRepositories() => new RepositoryRegistrationCollection(GetAllRepositories());

        public IList<RepositoryRegistration> GetRepositories() => S.Repositories.Select(r => new RepositoryRegistration(S.Name, r.Name)).ToList();
        public void Dispose() { }
    }
}
