// Stands in for the repository object of the server-object library (LFSO80Lib..LFSO90Lib): look-ups of entries,
// templates, fields, tags, volumes, trustees, stamps and link types, activities, searches and queries.
using System;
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
    public class ILFDatabase : ILFObject
    {
        internal readonly ILFServer server;
        internal readonly Repository repository;
        internal ILFDatabase(ILFServer server, Repository repository) { this.server = server; this.repository = repository; }

        public string Name => repository.Name;
        public string GUID => repository.Guid.ToString("B").ToUpperInvariant();
        public ILFServer Server => server;
        public LFFolder RootFolder => (LFFolder)Wrap(repository.Root);
        public ILFDatabaseOptions DatabaseOptions => In(new ILFDatabaseOptions());

        internal ILFEntry Wrap(Entry e)
        {
            if (e == null) return null;
            ILFEntry w = e.IsFolder ? new LFFolderClass() : e.IsDocument ? new LFDocumentClass() : (ILFEntry)new LFShortcutClass();
            w.entry = e;
            w.session = session;
            return w;
        }

        public ILFEntry GetEntryByID(int id) => Wrap(Repo.GetEntry(session, id));
        public ILFEntry GetEntryByGUID(string guid) => Wrap(Repo.GetEntry(session, new Guid(guid)));
        public ILFEntry GetEntryByPath(string path) => Wrap(Repo.GetEntry(session, path));

        public LFTemplate GetTemplateByID(int id) => In(new LFTemplate(Repo.GetTemplate(id)));
        public LFTemplate GetTemplateByName(string name) => In(new LFTemplate(Repo.GetTemplate(name)));
        public ILFCollection GetAllTemplates() => new ILFCollection(Repo.Templates.Select(t => (object)In(new LFTemplate(t))));
        public LFTemplateField GetTemplateFieldByName(string name) => In(new LFTemplateFieldClass { fld = Repo.GetField(name) });
        public ILFCollection GetAllTemplateFields() => new ILFCollection(Repo.Fields.Select(f => (object)In(new LFTemplateFieldClass { fld = f })));
        public LFTag GetTagByID(int id) => In(new LFTag(Repo.GetTag(id)));
        public LFTag GetTagByName(string name) => In(new LFTag(Repo.GetTag(name)));
        public ILFCollection GetAllTags() => new ILFCollection(Repo.Tags.Select(t => (object)In(new LFTag(t))));
        public LFVolume GetVolumeByID(int id) => In(new LFVolume(Repo.GetVolume(id)));
        public LFVolume GetVolumeByName(string name) => In(new LFVolume(Repo.GetVolume(name)));
        public ILFCollection GetAllVolumes() => new ILFCollection(Repo.Volumes.Select(v => (object)In(new LFVolume(v))));
        public ILFCollection GetWritableVolumes() => new ILFCollection(Repo.Volumes.Where(v => !v.ReadOnly).Select(v => (object)In(new LFVolume(v))));
        public ILFCollection GetAllExtensions() => new ILFCollection(Repo.Options.Keys.Where(k => k.StartsWith("extension:")).Select(k => (object)k.Substring(10)));

        internal ILFSecurableTrustee WrapTrustee(Trustee t) => t == null ? null : t.IsUser ? In(new LFUser(t)) : (ILFSecurableTrustee)In(new LFGroup(t));
        public object GetTrusteeByName(string name) => WrapTrustee(Repo.GetTrustee(name));
        public object GetTrusteeBySID(string sid) => WrapTrustee(Repo.GetTrustee(sid));
        public object GetTrusteeByID(int id) => WrapTrustee(Repo.Trustees.ElementAtOrDefault(id - 1) ?? throw new RepositoryError(ErrorCodes.TrusteeNotFound, "Trustee not found: " + id));
        public object LookupDomainAccount(string accountName) => WrapTrustee(Repo.GetTrustee(accountName));
        public ILFCollection GetAllUsers() => new ILFCollection(Repo.Trustees.Where(t => t.IsUser).Select(t => (object)WrapTrustee(t)));
        public ILFCollection GetAllGroups() => new ILFCollection(Repo.Trustees.Where(t => !t.IsUser).Select(t => (object)WrapTrustee(t)));
        public ILFSecuredDomainAccountCollection SecuredDomainAccounts => In(new ILFSecuredDomainAccountCollection());
        public ILFSecuredLDAPAccountCollection GetAllSecuredLDAPAccounts() => In(new ILFSecuredLDAPAccountCollection());

        public ILFCollection GetAllPublicStamps() => new ILFCollection(Repo.Stamps.Where(s => s.OwnerSid == null).Select(s => (object)In(new LFCommonStampClass { stamp = s })));
        public ILFCollection GetAllPersonalStamps() => new ILFCollection(Repo.Stamps.Where(s => s.OwnerSid == session.User.Sid).Select(s => (object)In(new LFCommonStampClass { stamp = s })));
        public ILFCommonStamp GetPublicStampByID(int id) => In(new LFCommonStampClass { stamp = Repo.Stamps.FirstOrDefault(s => s.Id == id) ?? throw RepositoryErrorNotFound("stamp " + id) });
        public ILFCommonStamp GetPublicStampByName(string name) => In(new LFCommonStampClass { stamp = Repo.Stamps.FirstOrDefault(s => s.OwnerSid == null && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw RepositoryErrorNotFound("stamp " + name) });
        static RepositoryError RepositoryErrorNotFound(string what) => new RepositoryError(ErrorCodes.EntryNotFound, "Not found: " + what);

        public ILFCollection GetAllLinkTypes() => new ILFCollection(Repo.LinkTypes.Select(l => (object)In(new LFLinkType { linkType = l })));
        public LFLinkType GetLinkTypeByID(int id) => In(new LFLinkType { linkType = Repo.LinkTypes.FirstOrDefault(l => l.Id == id) ?? throw RepositoryErrorNotFound("link type " + id) });

        public ILFActivityStream GetActivities(long startSequenceNumber, long endSequenceNumber) =>
            In(new ILFActivityStream(Repo.ActivitiesAfter(startSequenceNumber - 1).Where(a => endSequenceNumber <= 0 || a.Sequence <= endSequenceNumber)));
        public ILFActivityStream GetActivities(int startSequenceNumber, int endSequenceNumber) => GetActivities((long)startSequenceNumber, (long)endSequenceNumber);
        public ILFActivityStream GetActivitiesByGUID(string entryGuid, Sort_Direction direction)
        {
            Entry e = Repo.GetEntry(session, new Guid(entryGuid));
            IEnumerable<Activity> list = Repo.ActivitiesOf(e.Id);
            return In(new ILFActivityStream(direction.ToString().IndexOf("desc", StringComparison.OrdinalIgnoreCase) >= 0 ? list.Reverse() : list));
        }

        public LFNotificationManager GetNotificationManager() => In(new LFNotificationManager());
        public ILFSearch CreateSearch() => In(new ILFSearch(this));
        public ILFQuery CreateQuery() => In(new ILFQuery(this));
        public ILFBriefcaseExporter GetBriefcaseExporter() => In(new ILFBriefcaseExporter(this));
        public ILFCertificateStore CertificateStore => In(new ILFCertificateStore());
        public ILFBusinessProcessDatabase GetBusinessProcessDatabase() => In(new ILFBusinessProcessDatabase());

        /// <summary>The manifest that a signature signs: the document's identity and the digest of its contents.</summary>
        public object GetDocumentManifestByID(int documentId, object signatures)
        {
            Entry e = Repo.GetEntry(session, documentId);
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                var data = new List<byte>(System.Text.Encoding.UTF8.GetBytes(e.Guid + "|" + e.Name));
                if (e.ElectronicFile != null) data.AddRange(e.ElectronicFile);
                foreach (Page p in e.Pages) data.AddRange(System.Text.Encoding.UTF8.GetBytes(p.Text ?? "")); 
                return sha.ComputeHash(data.ToArray());
            }
        }
    }
    public class LFDatabase : ILFDatabase { internal LFDatabase(ILFServer server, Repository repository) : base(server, repository) { } }

    public class ILFDatabaseOptions : ILFObject
    {
        string Key => "entrywrite";
        public void AddEntryWriteActivity(Activity_Type activity) => Repo.Options[Key + ":" + activity] = "1";
        public void RemoveEntryWriteActivity(Activity_Type activity) => Repo.Options.Remove(Key + ":" + activity);
        public void ClearEntryWriteActivites() { foreach (string k in Repo.Options.Keys.Where(k => k.StartsWith(Key + ":")).ToList()) Repo.Options.Remove(k); }
        public ILFCollection GetLoggedEntryWriteActivites() =>
            new ILFCollection(Repo.Options.Keys.Where(k => k.StartsWith(Key + ":")).Select(k => (object)(Activity_Type)Enum.Parse(typeof(Activity_Type), k.Substring(Key.Length + 1))));
    }
}
