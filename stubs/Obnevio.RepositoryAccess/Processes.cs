// Stands in for the business processes, their entities and journals, the repository's options, certificates and
// briefcases of the repository's .NET client library, over the repository server stand-in (which keeps them in the repository).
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
    // ---- business processes, their entities and journals, kept in the repository

    public class BusinessProcessInfo
    {
        readonly Session session;
        readonly Core.BusinessProcess process;
        public BusinessProcessInfo(Session session) : this(session, new Core.BusinessProcess()) { }
        internal BusinessProcessInfo(Session session, Core.BusinessProcess process) { this.session = session; this.process = process; }
        internal Core.BusinessProcess P => process;
        public int Id => process.Id;
        public string Name { get => process.Name; set => process.Name = value; }
        public int Version { get => process.Version; set => process.Version = value; }
        public string Definition { get => process.Definition; set => process.Definition = value; }
        public string Source { get => process.Source; set => process.Source = value; }
        public string StartInstructions { get => process.StartInstructions; set => process.StartInstructions = value; }
        public string SecurityPolicy { get => process.SecurityPolicy; set => process.SecurityPolicy = value; }
        public int Flags { get => process.Flags; set => process.Flags = value; }
        public long Executions { get => process.Executions; set => process.Executions = value; }
        public double AverageDuration { get => process.AverageDuration; set => process.AverageDuration = value; }
        public double MaximumDuration { get => process.MaximumDuration; set => process.MaximumDuration = value; }
        bool deleted;
        public void Delete() => deleted = true;
        /// <summary>Writes the process's changes to the repository, or removes it when it was deleted.</summary>
        public void Save()
        {
            Core.Repository r = session.Repo;
            using (r.Change())
                if (deleted) r.BusinessProcesses.RemoveAll(p => p.Id == Id);
        }
    }

    public class BusinessProcessInfoReader : ObnevioObjectReader<BusinessProcessInfo> { internal BusinessProcessInfoReader(IEnumerable<BusinessProcessInfo> items) : base(items) { } }

    public static class BusinessProcess
    {
        static List<BusinessProcessInfo> All(Session s) { Core.Repository r = s.Repo; lock (r.Sync) return r.BusinessProcesses.Select(p => new BusinessProcessInfo(s, p)).ToList(); }
        public static BusinessProcessInfo Create(BusinessProcessInfo info, Session session)
        {
            Core.Repository r = session.Repo;
            using (r.Change())
            {
                info.P.Id = r.NextId();
                r.BusinessProcesses.Add(info.P);
            }
            return info;
        }
        public static BusinessProcessInfo GetInfo(int id, Session session) =>
            All(session).FirstOrDefault(p => p.Id == id) ?? throw new ObnevioRepositoryException("Business process not found: " + id, Core.ErrorCodes.EntryNotFound);
        public static BusinessProcessInfoReader EnumAll(Session session) => new BusinessProcessInfoReader(All(session));
        public static BusinessProcessInfoReader EnumByName(string name, Session session) => new BusinessProcessInfoReader(All(session).Where(p => p.Name == name));
        public static void Delete(int id, Session session) { Core.Repository r = session.Repo; using (r.Change()) r.BusinessProcesses.RemoveAll(p => p.Id == id); }
    }

    public class BusinessProcessEntityInfo
    {
        readonly Session session;
        readonly Core.BusinessProcessEntity entity;
        public BusinessProcessEntityInfo(Session session) : this(session, new Core.BusinessProcessEntity()) { }
        internal BusinessProcessEntityInfo(Session session, Core.BusinessProcessEntity entity) { this.session = session; this.entity = entity; }
        internal Session Session => session;
        internal Core.BusinessProcessEntity E => entity;
        public long Id => entity.Id;
        public string Name { get => entity.Name; set => entity.Name = value; }
        public int BusinessProcessId { get => entity.BusinessProcessId; set => entity.BusinessProcessId = value; }
        public long ParentEntityId { get => entity.ParentEntityId; set => entity.ParentEntityId = value; }
        public string SourceId { get => entity.SourceId; set => entity.SourceId = value; }
        public string Status { get => entity.Status; set => entity.Status = value; }
        public DateTime StartTimeUtc { get => entity.StartTimeUtc; set => entity.StartTimeUtc = value; }
        public DateTime StartTime => StartTimeUtc == DateTime.MinValue ? DateTime.MinValue : StartTimeUtc.ToLocalTime();
        public DateTime EndTimeUtc { get => entity.EndTimeUtc; set => entity.EndTimeUtc = value; }
        public DateTime EndTime => EndTimeUtc == DateTime.MinValue ? DateTime.MinValue : EndTimeUtc.ToLocalTime();
        public string UserInstructions { get => entity.UserInstructions; set => entity.UserInstructions = value; }
        public int[] AssociatedEntryIds => entity.EntryIds.ToArray();
        public IList<SecurityIdentifier> AssociatedTrusteeSids => entity.TrusteeSids.Select(sid => new SecurityIdentifier(sid)).ToList();
        public void ClearAssociatedEntries() => entity.EntryIds.Clear();
        public void AddAssociatedEntries(IEnumerable<int> ids) => entity.EntryIds.AddRange(ids ?? new int[0]);
        public void ClearAssociatedTrustees() => entity.TrusteeSids.Clear();
        public void AddAssociatedTrustees(IEnumerable<SecurityIdentifier> sids) => entity.TrusteeSids.AddRange((sids ?? new SecurityIdentifier[0]).Select(sid => sid.Value));
        bool deleted;
        public void Delete() => deleted = true;
        /// <summary>Writes the entity's changes to the repository, or removes it when it was deleted.</summary>
        public void Save()
        {
            Core.Repository r = session.Repo;
            using (r.Change())
                if (deleted) r.BusinessProcessEntities.RemoveAll(e => e.Id == Id);
        }
    }

    public class BusinessProcessEntityInfoReader : ObnevioObjectReader<BusinessProcessEntityInfo> { internal BusinessProcessEntityInfoReader(IEnumerable<BusinessProcessEntityInfo> items) : base(items) { } }

    public static class BusinessProcessEntity
    {
        static List<BusinessProcessEntityInfo> All(Session s) { Core.Repository r = s.Repo; lock (r.Sync) return r.BusinessProcessEntities.Select(e => new BusinessProcessEntityInfo(s, e)).ToList(); }
        static int Remove(Session s, Predicate<Core.BusinessProcessEntity> match) { Core.Repository r = s.Repo; using (r.Change()) return r.BusinessProcessEntities.RemoveAll(match); }
        public static BusinessProcessEntityInfo Create(BusinessProcessEntityInfo info, Session session)
        {
            Core.Repository r = session.Repo;
            using (r.Change())
            {
                info.E.Id = r.NextId();
                r.BusinessProcessEntities.Add(info.E);
            }
            return info;
        }
        public static BusinessProcessEntityInfo GetInfo(long id, Session session) =>
            All(session).FirstOrDefault(e => e.Id == id) ?? throw new ObnevioRepositoryException("Business process entity not found: " + id, Core.ErrorCodes.EntryNotFound);
        public static BusinessProcessEntityInfoReader EnumBySource(string sourceId, Session session) => new BusinessProcessEntityInfoReader(All(session).Where(e => e.SourceId == sourceId));
        public static BusinessProcessEntityInfoReader EnumByParent(long parentId, Session session) => new BusinessProcessEntityInfoReader(All(session).Where(e => e.ParentEntityId == parentId));
        public static BusinessProcessEntityInfoReader EnumByEntry(int entryId, Session session) => new BusinessProcessEntityInfoReader(All(session).Where(e => e.AssociatedEntryIds.Contains(entryId)));
        public static void Delete(long id, Session session) => Remove(session, e => e.Id == id);
        /// <summary>Removes the entities tied to an entry; gives how many there were.</summary>
        public static int DeleteByEntry(int entryId, Session session) => Remove(session, e => e.EntryIds.Contains(entryId));
    }

    /// <summary>
    /// A journal of the repository: numbered text entries, kept under a name. The journal attached to an object is the one
    /// named after it: a business process entity's "BPENTITY$" and its id (the name the connection layer opens it by), an
    /// entry's "ENTRY$" and its id.
    /// </summary>
    public class Journal
    {
        readonly Session session;
        readonly Core.Journal journal;
        Journal(Session session, Core.Journal journal) { this.session = session; this.journal = journal; }
        public Journal(BusinessProcessEntityInfo entity) : this(entity.Session, Find(entity.Session, NameOf(entity), out _)) { }
        public int Id => journal.Id;
        public string Name => journal.Name;
        /// <summary>The journal of this name in the session's repository; <paramref name="createdNew"/> tells whether it was made now.</summary>
        public static Journal Open(string name, Session session, out bool createdNew) => new Journal(session, Find(session, name, out createdNew));
        /// <summary>The journal kept for <paramref name="owner"/> (an entry or a business process entity).</summary>
        public static Journal Attached(object owner, out bool createdNew) =>
            Open(NameOf(owner), owner is EntryInfo entry ? entry.session : ((BusinessProcessEntityInfo)owner).Session, out createdNew);
        static string NameOf(object owner) => owner is EntryInfo entry ? "ENTRY$" + entry.Id : "BPENTITY$" + ((BusinessProcessEntityInfo)owner).Id;
        static Core.Journal Find(Session session, string name, out bool createdNew)
        {
            Core.Repository r = session.Repo;
            using (r.Change())
            {
                Core.Journal journal = r.Journals.FirstOrDefault(j => string.Equals(j.Name, name, StringComparison.OrdinalIgnoreCase));
                createdNew = journal == null;
                if (createdNew) r.Journals.Add(journal = new Core.Journal { Id = r.NextId(), Name = name });
                return journal;
            }
        }
        public IList<JournalEntry> Entries
        {
            get
            {
                Core.Repository r = session.Repo;
                lock (r.Sync) return journal.Entries.Select(e => new JournalEntry { Id = e.Id, Schema = e.Schema, Text = e.Text, TimestampUtc = e.TimestampUtc }).ToList();
            }
        }
        public JournalEntry AddEntry(string schema, string text)
        {
            Core.Repository r = session.Repo;
            using (r.Change())
            {
                var entry = new Core.JournalEntry { Id = journal.Entries.Count == 0 ? 1 : journal.Entries.Max(e => e.Id) + 1, Schema = schema, Text = text, TimestampUtc = DateTime.UtcNow };
                journal.Entries.Add(entry);
                return new JournalEntry { Id = entry.Id, Schema = schema, Text = text, TimestampUtc = entry.TimestampUtc };
            }
        }
        public void DeleteEntry(long id) { Core.Repository r = session.Repo; using (r.Change()) journal.Entries.RemoveAll(e => e.Id == id); }
        public void Delete() { Core.Repository r = session.Repo; using (r.Change()) r.Journals.RemoveAll(j => j.Id == Id); }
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
        readonly Session session;
        public LfCertificateStore(Session session) { this.session = session; }
        static LfX509Certificate Of(Core.Certificate c) => new LfX509Certificate(new X509Certificate2(c.RawData), c.AssociatedSid == null ? null : new SecurityIdentifier(c.AssociatedSid));
        IList<LfX509Certificate> Where(Func<LfX509Certificate, bool> match) { Core.Repository r = session.Repo; lock (r.Sync) return r.Certificates.Select(Of).Where(match).ToList(); }
        void Remove(Func<LfX509Certificate, bool> match) { Core.Repository r = session.Repo; using (r.Change()) r.Certificates.RemoveAll(c => match(Of(c))); }
        static bool Is(LfX509Certificate c, string thumbprint) => string.Equals(c.Certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase);
        public IList<LfX509Certificate> GetAllCertificates() => Where(c => true);
        public LfX509Certificate GetCertificate(string thumbprint) =>
            Where(c => Is(c, thumbprint)).FirstOrDefault() ?? throw new ObnevioRepositoryException("Certificate not found: " + thumbprint, Core.ErrorCodes.EntryNotFound);
        public IList<LfX509Certificate> GetCertificates(SecurityIdentifier sid, bool recurseGroups) => Where(c => c.AssociatedSid == sid);
        public void AddCertificate(X509Certificate2 certificate, SecurityIdentifier sid)
        {
            Core.Repository r = session.Repo;
            using (r.Change()) r.Certificates.Add(new Core.Certificate { Id = r.NextId(), RawData = certificate.RawData, AssociatedSid = sid?.Value });
        }
        public void RemoveCertificate(LfX509Certificate certificate) => Remove(c => Is(c, certificate.Certificate.Thumbprint) && c.AssociatedSid == certificate.AssociatedSid);
        public void RemoveCertificate(string thumbprint) => Remove(c => Is(c, thumbprint));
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
