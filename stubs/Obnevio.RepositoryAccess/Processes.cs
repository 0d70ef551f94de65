// Stands in for the business processes, their entities and journals, the repository's options, certificates and
// briefcases of the repository's .NET client library, over the repository server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess
{
    // ---- business processes, kept per repository

    static class ProcessStore
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<BusinessProcessInfo>> processes = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<BusinessProcessInfo>>();
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<BusinessProcessEntityInfo>> entities = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<BusinessProcessEntityInfo>>();
        internal static List<BusinessProcessInfo> Processes(Session s) => processes.GetOrCreateValue(s.Repo);
        internal static List<BusinessProcessEntityInfo> Entities(Session s) => entities.GetOrCreateValue(s.Repo);
    }

    public class BusinessProcessInfo
    {
        readonly Session session;
        public BusinessProcessInfo(Session session) { this.session = session; }
        public int Id { get; internal set; }
        public string Name { get; set; }
        public int Version { get; set; }
        public string Definition { get; set; }
        public string Source { get; set; }
        public string StartInstructions { get; set; }
        public string SecurityPolicy { get; set; }
        public int Flags { get; set; }
        public long Executions { get; set; }
        public double AverageDuration { get; set; }
        public double MaximumDuration { get; set; }
        bool deleted;
        public void Delete() => deleted = true;
        public void Save() { if (deleted) ProcessStore.Processes(session).Remove(this); }
    }

    public class BusinessProcessInfoReader : ObnevioObjectReader<BusinessProcessInfo> { internal BusinessProcessInfoReader(IEnumerable<BusinessProcessInfo> items) : base(items) { } }

    public static class BusinessProcess
    {
        public static BusinessProcessInfo Create(BusinessProcessInfo info, Session session)
        {
            info.Id = session.Repo.NextId();
            ProcessStore.Processes(session).Add(info);
            return info;
        }
        public static BusinessProcessInfo GetInfo(int id, Session session) =>
            ProcessStore.Processes(session).FirstOrDefault(p => p.Id == id) ?? throw new ObnevioRepositoryException("Business process not found: " + id, Core.ErrorCodes.EntryNotFound);
        public static BusinessProcessInfoReader EnumAll(Session session) => new BusinessProcessInfoReader(ProcessStore.Processes(session).ToList());
        public static BusinessProcessInfoReader EnumByName(string name, Session session) => new BusinessProcessInfoReader(ProcessStore.Processes(session).Where(p => p.Name == name).ToList());
        public static void Delete(int id, Session session) => ProcessStore.Processes(session).RemoveAll(p => p.Id == id);
    }

    public class BusinessProcessEntityInfo
    {
        readonly Session session;
        readonly List<int> entries = new List<int>();
        readonly List<SecurityIdentifier> trustees = new List<SecurityIdentifier>();
        public BusinessProcessEntityInfo(Session session) { this.session = session; }
        internal Session Session => session;
        public long Id { get; internal set; }
        public string Name { get; set; }
        public int BusinessProcessId { get; set; }
        public long ParentEntityId { get; set; }
        public string SourceId { get; set; }
        public string Status { get; set; }
        public DateTime StartTimeUtc { get; set; }
        public DateTime StartTime => StartTimeUtc == DateTime.MinValue ? DateTime.MinValue : StartTimeUtc.ToLocalTime();
        public DateTime EndTimeUtc { get; set; }
        public DateTime EndTime => EndTimeUtc == DateTime.MinValue ? DateTime.MinValue : EndTimeUtc.ToLocalTime();
        public string UserInstructions { get; set; }
        public int[] AssociatedEntryIds => entries.ToArray();
        public IList<SecurityIdentifier> AssociatedTrusteeSids => trustees.ToList();
        public void ClearAssociatedEntries() => entries.Clear();
        public void AddAssociatedEntries(IEnumerable<int> ids) => entries.AddRange(ids ?? new int[0]);
        public void ClearAssociatedTrustees() => trustees.Clear();
        public void AddAssociatedTrustees(IEnumerable<SecurityIdentifier> sids) => trustees.AddRange(sids ?? new SecurityIdentifier[0]);
        bool deleted;
        public void Delete() => deleted = true;
        public void Save() { if (deleted) ProcessStore.Entities(session).Remove(this); }
    }

    public class BusinessProcessEntityInfoReader : ObnevioObjectReader<BusinessProcessEntityInfo> { internal BusinessProcessEntityInfoReader(IEnumerable<BusinessProcessEntityInfo> items) : base(items) { } }

    public static class BusinessProcessEntity
    {
        static List<BusinessProcessEntityInfo> E(Session s) => ProcessStore.Entities(s);
        public static BusinessProcessEntityInfo Create(BusinessProcessEntityInfo info, Session session)
        {
            info.Id = session.Repo.NextId();
            E(session).Add(info);
            return info;
        }
        public static BusinessProcessEntityInfo GetInfo(long id, Session session) =>
            E(session).FirstOrDefault(e => e.Id == id) ?? throw new ObnevioRepositoryException("Business process entity not found: " + id, Core.ErrorCodes.EntryNotFound);
        public static BusinessProcessEntityInfoReader EnumBySource(string sourceId, Session session) => new BusinessProcessEntityInfoReader(E(session).Where(e => e.SourceId == sourceId).ToList());
        public static BusinessProcessEntityInfoReader EnumByParent(long parentId, Session session) => new BusinessProcessEntityInfoReader(E(session).Where(e => e.ParentEntityId == parentId).ToList());
        public static BusinessProcessEntityInfoReader EnumByEntry(int entryId, Session session) => new BusinessProcessEntityInfoReader(E(session).Where(e => e.AssociatedEntryIds.Contains(entryId)).ToList());
        public static void Delete(long id, Session session) => E(session).RemoveAll(e => e.Id == id);
        /// <summary>Removes the entities tied to an entry; gives how many there were.</summary>
        public static int DeleteByEntry(int entryId, Session session) => E(session).RemoveAll(e => e.AssociatedEntryIds.Contains(entryId));
    }

    /// <summary>A journal: numbered text entries, kept under a name or for an object such as a business process entity.</summary>
    public class Journal
    {
        static readonly Dictionary<string, Journal> named = new Dictionary<string, Journal>(StringComparer.OrdinalIgnoreCase);
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, Journal> attached = new System.Runtime.CompilerServices.ConditionalWeakTable<object, Journal>();
        static int lastId;
        readonly List<JournalEntry> entries = new List<JournalEntry>();
        Journal(string name) { Name = name; Id = System.Threading.Interlocked.Increment(ref lastId); }
        public Journal(BusinessProcessEntityInfo entity) : this(Attached(entity, out bool _)) { }
        Journal(Journal shared) { Name = shared.Name; Id = shared.Id; entries = shared.entries; }
        public int Id { get; }
        public string Name { get; }
        /// <summary>The journal of this name in the session's repository; <paramref name="createdNew"/> tells whether it was made now.</summary>
        public static Journal Open(string name, Session session, out bool createdNew)
        {
            string key = session.Repo.Guid + "|" + name;
            lock (named)
            {
                createdNew = !named.TryGetValue(key, out Journal j);
                if (createdNew) named[key] = j = new Journal(name);
                return j;
            }
        }
        /// <summary>The journal kept for <paramref name="owner"/>.</summary>
        public static Journal Attached(object owner, out bool createdNew)
        {
            lock (named)
            {
                createdNew = !attached.TryGetValue(owner, out Journal j);
                if (createdNew) attached.Add(owner, j = new Journal(owner.GetType().Name));
                return j;
            }
        }
        public IList<JournalEntry> Entries { get { lock (entries) return entries.ToList(); } }
        public JournalEntry AddEntry(string schema, string text)
        {
            lock (entries)
            {
                var entry = new JournalEntry { Id = entries.Count == 0 ? 1 : entries.Max(e => e.Id) + 1, Schema = schema, Text = text, TimestampUtc = DateTime.UtcNow };
                entries.Add(entry);
                return entry;
            }
        }
        public void DeleteEntry(long id) { lock (entries) entries.RemoveAll(e => e.Id == id); }
        public void Delete() { lock (entries) entries.Clear(); }
    }

    public class JournalEntry
    {
        public long Id { get; internal set; }
        public string Schema { get; internal set; }
        public string Text { get; internal set; }
        public DateTime TimestampUtc { get; internal set; }
    }

    // ---- repository options

    /// <summary>Which entry changes the repository writes to its activity journal.</summary>
    public class RepositoryOptions
    {
        readonly Session session;
        public RepositoryOptions(Session session) { this.session = session; }
        const string Key = "entrywrite:";
        public IList<Activity.ActivityType> LoggedEntryWriteActivities =>
            session.Repo.Options.Keys.Where(k => k.StartsWith(Key)).Select(k => (Activity.ActivityType)Enum.Parse(typeof(Activity.ActivityType), k.Substring(Key.Length))).ToList();
        public void AddLoggedEntryWriteActivity(Activity.ActivityType type) => session.Repo.Options[Key + type] = "1";
        public void RemoveLoggedEntryWriteActivity(Activity.ActivityType type) => session.Repo.Options.Remove(Key + type);
        public void ResetLoggedEntryWriteActivities() { foreach (string k in session.Repo.Options.Keys.Where(k => k.StartsWith(Key)).ToList()) session.Repo.Options.Remove(k); }
        public void Save() { }
    }

    // ---- certificates

    public class LfX509Certificate
    {
        public LfX509Certificate(X509Certificate2 certificate, SecurityIdentifier associatedSid) { Certificate = certificate; AssociatedSid = associatedSid; }
        public X509Certificate2 Certificate { get; }
        public SecurityIdentifier AssociatedSid { get; }
    }

    /// <summary>The certificates the repository keeps, each tied to a trustee.</summary>
    public class LfCertificateStore
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<LfX509Certificate>> stores = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<LfX509Certificate>>();
        readonly List<LfX509Certificate> store;
        public LfCertificateStore(Session session) { store = stores.GetOrCreateValue(session.Repo); }
        public IList<LfX509Certificate> GetAllCertificates() { lock (store) return store.ToList(); }
        public LfX509Certificate GetCertificate(string thumbprint)
        {
            lock (store)
                return store.FirstOrDefault(c => string.Equals(c.Certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
                    ?? throw new ObnevioRepositoryException("Certificate not found: " + thumbprint, Core.ErrorCodes.EntryNotFound);
        }
        public IList<LfX509Certificate> GetCertificates(SecurityIdentifier sid, bool recurseGroups) { lock (store) return store.Where(c => c.AssociatedSid == sid).ToList(); }
        public void AddCertificate(X509Certificate2 certificate, SecurityIdentifier sid) { lock (store) store.Add(new LfX509Certificate(certificate, sid)); }
        public void RemoveCertificate(LfX509Certificate certificate) { lock (store) store.Remove(certificate); }
        public void RemoveCertificate(string thumbprint) { lock (store) store.RemoveAll(c => string.Equals(c.Certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)); }
    }
}

namespace Obnevio.RepositoryAccess
{
    // ---- briefcases

    public enum BriefcaseSourceOptions { ExportFolder = 0, ExportSubFolder = 1 }

    /// <summary>Writes entries, and for folders what lies under them, into a briefcase stream.</summary>
    public class BriefcaseExporter : IDisposable
    {
        readonly Session session;
        readonly List<Core.Entry> roots = new List<Core.Entry>();
        bool recurse;
        public BriefcaseExporter(Session session) { this.session = session; }
        public bool ExcludeAnnotations { get; set; }
        public bool ExcludeElectronicDocuments { get; set; }
        public bool ExcludeDocuments { get; set; }
        public bool ExcludeImages { get; set; }
        public bool ExcludeText { get; set; }
        public bool ExcludeShortcuts { get; set; }
        public bool ExcludeThumbnails { get; set; }
        public bool ExcludeUserNames { get; set; }
        public bool IncludeAuditData { get; set; }
        public bool IncludeDocumentSignatures { get; set; }
        public bool IncludeVersionHistory { get; set; }
        public bool PreserveFolderStructure { get; set; }
        public bool ExcludeRecordsManagementData { get; set; }
        public bool RedactDocuments { get; set; }
        public void AddEntry(EntryInfo entry) => roots.Add(entry.E);
        public void AddEntry(EntryInfo entry, BriefcaseSourceOptions options) { roots.Add(entry.E); recurse |= options == BriefcaseSourceOptions.ExportSubFolder; }
        public void AddPassword(string password) { }
        public void AddServerSigningCertificate(string thumbprint) { }
        public void AddVolume(VolumeInfo volume) { }
        /// <summary>The export runs at once; there is no operation to follow.</summary>
        public LongOperation GetLongOperation() => null;
        public Stream Export() => new MemoryStream(Core.Briefcase.Write(session.Repo, roots, new Core.BriefcaseOptions
        {
            ExcludeText = ExcludeText, ExcludeElectronicFiles = ExcludeElectronicDocuments, ExcludeDocuments = ExcludeDocuments, ExcludeShortcuts = ExcludeShortcuts, RecurseSubfolders = recurse
        }));
        public void Dispose() { }
    }

    /// <summary>What the importer asks of its caller next.</summary>
    public class BriefcaseRequest
    {
        public BriefcaseRequestType RequestType { get; internal set; }
        public int DataRequested { get; internal set; }
        public int Progress { get; internal set; }
        public long SeekOffset { get; internal set; }
        public System.IO.SeekOrigin SeekOrigin { get; internal set; }
    }

    /// <summary>Reads a briefcase under a folder: it asks for the bytes a chunk at a time, and a short chunk ends them.</summary>
    public class BriefcaseImporter : IDisposable
    {
        const int Chunk = 65536;
        readonly Session session;
        readonly FolderInfo folder;
        readonly MemoryStream received = new MemoryStream();
        public BriefcaseImporter(FolderInfo folder, VolumeInfo volume, Session session) { this.folder = folder; this.session = session; }
        public string BriefcaseName { get; set; }
        public bool Stream { get; set; }
        public string Password { get; set; }
        public FolderConflictStrategy OnFolderConflict { get; set; }
        public DocumentConflictStrategy OnDocumentConflict { get; set; }
        /// <summary>The import runs as it is fed; there is no operation to follow.</summary>
        public LongOperation LongOperation => null;
        BriefcaseRequest Next(BriefcaseRequestType type) => new BriefcaseRequest { RequestType = type, DataRequested = Chunk, Progress = type == BriefcaseRequestType.None ? 100 : 0 };
        public BriefcaseRequest Import() => Next(BriefcaseRequestType.Import);
        public BriefcaseRequest WriteData(byte[] buffer, int length)
        {
            received.Write(buffer, 0, length);
            if (length == Chunk) return Next(BriefcaseRequestType.Import);
            Call.Run(() => Core.Briefcase.Read(session.Core, received.ToArray(), folder.E));
            return Next(BriefcaseRequestType.None);
        }
        public BriefcaseRequest FinishedMatchingTemplates() => Next(BriefcaseRequestType.Import);
        public BriefcaseRequest FinishedSeek() => Next(BriefcaseRequestType.Import);
        public BriefcaseRequest TellPosition(long position) => Next(BriefcaseRequestType.Import);
        public BriefcaseRequest FinishedWait() => Next(BriefcaseRequestType.Import);
        public BriefcaseRequest FinishedPassword() => Next(BriefcaseRequestType.Import);
        public void CancelImport() { }
        public void Dispose() => received.Dispose();
    }
}
