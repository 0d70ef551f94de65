// Stands in for the repository server that the client libraries (LFSO80Lib..LFSO90Lib, Obnevio.RepositoryAccess,
// Obnevio.DocumentServices) reach over the network: the server of this machine, holding its repositories in memory;
// with OBNEVIO_REPOSITORY_ROOT set, in that folder, a file each, which every process of this machine that names the
// folder uses as one repository (see Repository.Change).
// A server name is accepted only when it names this machine (localhost, a loopback or local address, the host name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Obnevio.RepositoryServer
{
    /// <summary>Error codes of the server, the numbers of the product's <c>CrErrorEnum</c>.</summary>
    public static class ErrorCodes
    {
        public const int InvalidOperation = 9000, EntryNotFound = 9001, AlreadyExists = 9002, VolumeNotFound = 9006,
            BadAuth = 9010, TrusteeNotFound = 9012, AccessDenied = 9013, EntryLocked = 9014, TemplateNotFound = 9015,
            FieldNotFound = 9016, BadFieldValue = 9017, RepositoryNotFound = 9018, InvalidName = 9019, OutOfRange = 9020,
            PageNotFound = 9021, InvalidSession = 9037;
        /// <summary>A client-side code (HRESULT 0x80040000 + code): the server could not be reached.</summary>
        public const int CouldNotConnect = 797;
    }

    /// <summary>An error reported by the server, with its code; as a COM error its HRESULT is 0xC0040000 + code (server
    /// codes, 9000 and up) or 0x80040000 + code (client codes).</summary>
    [Serializable]
    public class RepositoryError : System.Runtime.InteropServices.COMException
    {
        public RepositoryError(int code, string message) : base(message, (code >= 9000 ? unchecked((int)0xC0040000) : unchecked((int)0x80040000)) + code) { Code = code; }
        public int Code { get; }
        internal static RepositoryError NotFound(string what) => new RepositoryError(ErrorCodes.EntryNotFound, "Entry not found: " + what);
    }

    /// <summary>The repository server of this machine.</summary>
    public sealed class Server
    {
        /// <summary>The folder that keeps the repositories, a file each (unset: memory only), shared by the processes of
        /// this machine: a change is written when it is made, and a repository is read again when its file changed.</summary>
        static readonly string root = Environment.GetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT");
        static readonly Server local = new Server();
        readonly Dictionary<string, Repository> repositories = new Dictionary<string, Repository>(StringComparer.OrdinalIgnoreCase);

        Server()
        {
            Name = Environment.MachineName; Serial = "UNLICENSED";
            if (root == null) return;
            // What a process changed in its repositories' objects directly is written at the latest when it ends.
            EventHandler flush = (sender, e) => { lock (repositories) foreach (Repository r in repositories.Values) r.Flush(); };
            AppDomain.CurrentDomain.ProcessExit += flush;
            AppDomain.CurrentDomain.DomainUnload += flush;
        }

        public string Name { get; }
        public string Version => "10.4.0.0";
        public string Serial { get; }
        /// <summary>No licence is installed: the server answers unlicensed to every licence question.</summary>
        public bool IsLicensed => false;
        public int Port => 80;
        public int SecurePort => 443;
        public int NotificationPort => 5051;

        /// <summary>Opens the server that <paramref name="name"/> (host, optionally with ":port") names; only this machine answers.</summary>
        public static Server Open(string name)
        {
            if (!IsThisMachine(name))
                throw new RepositoryError(ErrorCodes.CouldNotConnect, "Could not connect to the repository server '" + name + "'.");
            return local;
        }

        /// <summary>Every server this machine knows: only its own.</summary>
        public static IEnumerable<Server> All => new[] { local };

        public static bool IsThisMachine(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return false;
            string host = name.Trim();
            if (host.StartsWith("[")) host = host.Substring(1, Math.Max(0, host.IndexOf(']') - 1));
            else if (host.Count(c => c == ':') == 1) host = host.Substring(0, host.IndexOf(':'));
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) || string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                return true;
            try
            {
                var local = new HashSet<IPAddress>(NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address));
                return Dns.GetHostAddresses(host).Any(a => IPAddress.IsLoopback(a) || local.Contains(a));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IEnumerable<Repository> Repositories
        {
            get
            {
                lock (repositories)
                {
                    foreach (string name in repositories.Keys.ToList()) Load(name);
                    if (root != null && Directory.Exists(root))
                        foreach (string file in Directory.GetFiles(root, "*.repository")) Load(Path.GetFileNameWithoutExtension(file));
                    return repositories.Values.ToList();
                }
            }
        }

        public Repository GetRepository(string name)
        {
            lock (repositories)
            {
                Repository repository = name == null ? null : Load(name);
                if (repository != null)
                    return repository;
            }
            throw new RepositoryError(ErrorCodes.RepositoryNotFound, "Repository not found: " + name);
        }

        static string FileOf(string name) => Path.Combine(root, name + ".repository");

        /// <summary>The repository of this process under <paramref name="name"/>, read again if its file changed, or read
        /// from its file at its first use; none when there is none or its file was removed.</summary>
        Repository Load(string name)
        {
            if (repositories.TryGetValue(name, out Repository repository))
            {
                repository.Refresh();
                if (!repository.Deleted) return repository;
                repositories.Remove(name);
            }
            if (root == null || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(FileOf(name))) return null;
            repository = Repository.Read(this, FileOf(name));
            if (repository == null) return null;
            repositories.Add(name, repository);
            return repository;
        }

        /// <summary>Takes the lock of a repository's file, which one process of this machine (and one of its threads) holds
        /// at a time: the file is read and written under it; disposing the result gives it up.</summary>
        internal static IDisposable Lock(string file)
        {
            while (true)
            {
                FileStream stream = null;
                try
                {
                    // Mono refuses a second open within the process (its other threads and domains), the lock other processes.
                    stream = new FileStream(Path.ChangeExtension(file, ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    stream.Lock(0, 1);
                    return stream;
                }
                catch (IOException e) when (!(e is DirectoryNotFoundException))
                {
                    stream?.Dispose();
                    Thread.Sleep(2);
                }
            }
        }

        /// <summary>Creates a repository with an administrator account (the set-up a repository administrator does).</summary>
        public Repository CreateRepository(string name, string adminName, string adminPassword)
        {
            lock (repositories)
            {
                if (Load(name) != null)
                    throw new RepositoryError(ErrorCodes.AlreadyExists, "Repository already exists: " + name);
                var repository = new Repository(this, name, adminName, adminPassword);
                if (root != null) repository.Create(FileOf(name));
                repositories.Add(name, repository);
                return repository;
            }
        }

        /// <summary>Removes a repository and everything in it.</summary>
        public void DeleteRepository(string name)
        {
            lock (repositories)
            {
                repositories.Remove(name);
                if (root != null)
                    using (Lock(FileOf(name))) File.Delete(FileOf(name));
            }
        }
    }
}
