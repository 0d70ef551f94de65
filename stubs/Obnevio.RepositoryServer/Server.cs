// Stands in for the repository server that the client libraries (LFSO80Lib..LFSO90Lib, Obnevio.RepositoryAccess,
// Obnevio.DocumentServices) reach over the network: the server of this machine, holding its repositories in memory;
// with OBNEVIO_REPOSITORY_ROOT set, also in that folder, so that the processes of this machine share them.
// A server name is accepted only when it names this machine (localhost, a loopback or local address, the host name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;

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
        static readonly Server local = new Server();
        readonly Dictionary<string, Repository> repositories = new Dictionary<string, Repository>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The folder that keeps the repositories, a file each (unset: memory only): a repository is read from it at
        /// its first use in a process and written back when it is created and when one of its sessions ends.</summary>
        static readonly string root = Environment.GetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT");

        Server() { Name = Environment.MachineName; Serial = "UNLICENSED"; }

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

        Repository Load(string name)
        {
            if (repositories.TryGetValue(name, out Repository repository)) return repository;
            if (root == null || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(FileOf(name))) return null;
            using (Stream stream = File.OpenRead(FileOf(name)))
                repository = (Repository)new BinaryFormatter().Deserialize(stream);
            repository.Server = this;
            repositories.Add(name, repository);
            return repository;
        }

        internal static void Save(Repository repository)
        {
            if (root == null) return;
            Directory.CreateDirectory(root);
            string file = FileOf(repository.Name), temporary = file + "." + Guid.NewGuid().ToString("N");
            lock (repository.Sync)
                using (Stream stream = File.Create(temporary))
                    new BinaryFormatter().Serialize(stream, repository);
            if (File.Exists(file)) File.Replace(temporary, file, null); else File.Move(temporary, file);
        }

        /// <summary>Creates a repository with an administrator account (the set-up a repository administrator does).</summary>
        public Repository CreateRepository(string name, string adminName, string adminPassword)
        {
            lock (repositories)
            {
                if (Load(name) != null)
                    throw new RepositoryError(ErrorCodes.AlreadyExists, "Repository already exists: " + name);
                var repository = new Repository(this, name, adminName, adminPassword);
                repositories.Add(name, repository);
                Save(repository);
                return repository;
            }
        }

        /// <summary>Removes a repository and everything in it.</summary>
        public void DeleteRepository(string name)
        {
            lock (repositories)
            {
                repositories.Remove(name);
                if (root != null) File.Delete(FileOf(name));
            }
        }
    }
}
