// Stands in for the trustee, stamp, certificate, signature, briefcase, business-process and journal objects of the
// server-object library (LFSO80Lib..LFSO90Lib); the server stand-in keeps certificates, document signatures, business
// processes, their entities and journals in the repository.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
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
    /// <summary>A user, group or directory account known to the repository.</summary>
    public class ILFSecurableTrustee : ILFObject
    {
        internal Trustee trustee;
        internal ILFSecurableTrustee(Trustee t) { trustee = t; }
        public string Name => trustee.Name;
        public string SID => trustee.Sid;
        public bool IsUser => trustee.IsUser;
        public bool ReadOnlyAccess { get => trustee.ReadOnly; set => trustee.ReadOnly = value; }
        public Trustee_Type TrusteeType => default(Trustee_Type);
        public int AttributeCount => trustee.Attributes.Count;
        public string get_AttributeName(int index) => trustee.Attributes.Keys.ElementAt(index - 1);
        public string get_Attribute(string name) => trustee.Attributes.TryGetValue(name, out string v) ? v : throw new RepositoryError(ErrorCodes.FieldNotFound, "No attribute " + name);
        public void set_Attribute(string name, string value) => trustee.Attributes[name] = value;
        public bool get_HasAttribute(string name) => trustee.Attributes.ContainsKey(name);
        public void RemoveAttribute(string name) => trustee.Attributes.Remove(name);
        public int TagCount => trustee.Tags.Count;
        public LFTag get_Tag(int index) => In(new LFTag(Repo.GetTag(trustee.Tags.ElementAt(index - 1))));
        public void AddTag(object tag) => trustee.Tags.Add(((ILFTag)tag).tag.Id);
        public void RemoveTag(object tag) => trustee.Tags.Remove(((ILFTag)tag).tag.Id);
        public ILFGroupNameCollection GetGroupNames() => new ILFGroupNameCollection(Repo.GroupsOf(trustee).Select(g => (object)g.Name));
        public void Update() { }
    }

    public class ILFUser : ILFSecurableTrustee
    {
        internal ILFUser(Trustee t) : base(t) { }
        public bool Disabled { get => trustee.Disabled; set => trustee.Disabled = value; }
        public void set_AccountPassword(string oldPassword, string newPassword)
        {
            if ((trustee.Password ?? "") != (oldPassword ?? "") && !(session?.User.IsAdministrator ?? false))
                throw new RepositoryError(ErrorCodes.BadAuth, "The old password is wrong.");
            trustee.Password = newPassword ?? "";
        }
    }
    public class LFUser : ILFUser { internal LFUser(Trustee t) : base(t) { } }

    public class ILFGroup : ILFSecurableTrustee
    {
        internal ILFGroup(Trustee t) : base(t) { }
        public int Count => trustee.Members.Count;
        /// <summary>The member at a one-based position.</summary>
        public ILFSecurableTrustee this[int index] => In(new ILFDatabase(null, Repo)).WrapTrustee(Repo.GetTrustee(trustee.Members[index - 1]));
        public ILFLinkedDomainAccountCollection LinkedDomainAccounts => In(new ILFLinkedDomainAccountCollection(trustee));
        public ILFLinkedDomainAccountObjectCollection LinkedDomainAccountsEx => In(new ILFLinkedDomainAccountObjectCollection(trustee));
    }
    public class LFGroup : ILFGroup { internal LFGroup(Trustee t) : base(t) { } }
    public class ILFDomainAccount : ILFSecurableTrustee { internal ILFDomainAccount(Trustee t) : base(t) { } }
    public class ILFLDAPAccount : ILFSecurableTrustee { internal ILFLDAPAccount(Trustee t) : base(t) { } }

    public class ILFLinkedDomainAccountCollection : ILFObject, IEnumerable
    {
        internal readonly Trustee group;
        internal ILFLinkedDomainAccountCollection(Trustee group) { this.group = group; }
        public int Count => group.Members.Count;
        public string this[int index] => group.Members[index - 1];
        public void Add(string name) => group.Members.Add(name);
        public void Remove(string name) => group.Members.Remove(name);
        public IEnumerator GetEnumerator() => group.Members.ToList().GetEnumerator();
    }
    /// <summary>The members as trustee objects.</summary>
    public class ILFLinkedDomainAccountObjectCollection : ILFLinkedDomainAccountCollection
    {
        internal ILFLinkedDomainAccountObjectCollection(Trustee g) : base(g) { }
        public new ILFSecurableTrustee this[int index] => In(new ILFDatabase(null, Repo)).WrapTrustee(Repo.GetTrustee(group.Members[index - 1]));
    }
    public class ILFGroupNameCollection : ILFCollection { internal ILFGroupNameCollection(IEnumerable<object> names) : base(names) { } }

    /// <summary>The directory accounts that the repository secures: none are linked to this repository.</summary>
    public class ILFSecuredDomainAccountCollection : ILFCollection { }
    public class ILFSecuredLDAPAccountCollection : ILFCollection { }

    public class ILFCommonStamp : ILFObject
    {
        internal Stamp stamp = new Stamp();
        public int ID => stamp.Id;
        public string Name { get => stamp.Name; set => stamp.Name = value; }
        public object Data { get => stamp.Image; set => stamp.Image = value as byte[]; }
        public string Data1 { get => stamp.Properties; set => stamp.Properties = value; }
        public void Create(object database, string name, bool isPublic)
        {
            session = session ?? ((ILFObject)database).session;
            stamp.Id = Repo.NextId();
            stamp.Name = name;
            if (!isPublic) stamp.OwnerSid = session.User.Sid;
            Repo.Stamps.Add(stamp);
        }
        public void Update() { }
    }
    public class LFCommonStamp : ILFCommonStamp { }
    public class LFCommonStampClass : LFCommonStamp { }

    // ---- certificates and signatures

    public class ILFX509Certificate : ILFObject
    {
        internal System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;
        internal string associatedSid;
        public string Subject => certificate.Subject;
        public string Issuer => certificate.Issuer;
        public string Serial => certificate.SerialNumber;
        public string Thumbprint => certificate.Thumbprint;
        public DateTime ValidFrom => certificate.NotBefore;
        public DateTime ValidTo => certificate.NotAfter;
        public string SignatureAlgorithm => certificate.SignatureAlgorithm.FriendlyName;
        public Array RawData => certificate.RawData;
        public string AssociatedTrusteeSID => associatedSid;
        public void Export(string file) => File.WriteAllBytes(file, certificate.RawData);
    }
    public class LFX509Certificate : ILFX509Certificate { }

    /// <summary>The certificates the repository keeps, each tied to a trustee.</summary>
    public class ILFCertificateStore : ILFObject
    {
        List<LFX509Certificate> All()
        {
            Repository r = Repo;
            lock (r.Sync)
                return r.Certificates.Select(c => In(new LFX509Certificate { certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(c.RawData), associatedSid = c.AssociatedSid })).ToList();
        }
        ILFCollection Of(IEnumerable<LFX509Certificate> list) => new ILFCollection(list.Cast<object>());
        static bool Is(ILFX509Certificate c, string thumbprint) => string.Equals(c.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase);
        void Remove(Func<ILFX509Certificate, bool> match)
        {
            Repository r = Repo;
            using (r.Change())
                r.Certificates.RemoveAll(c => match(new LFX509Certificate { certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(c.RawData), associatedSid = c.AssociatedSid }));
        }
        public ILFCollection GetAllCertificatesInStore() => Of(All());
        public LFX509Certificate GetCertificateByThumbprint(string thumbprint) => All().FirstOrDefault(c => Is(c, thumbprint)) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Certificate not found: " + thumbprint);
        public ILFCollection GetCertificatesWithAssociatedSID(string sid, bool recurseGroups = false) => Of(All().Where(c => c.associatedSid == sid));
        public ILFCollection GetCertificatesWithSubject(string subject) => Of(All().Where(c => c.Subject.IndexOf(subject, StringComparison.OrdinalIgnoreCase) >= 0));
        public void RemoveCertificate(object certificate)
        {
            var removed = (LFX509Certificate)certificate;
            Remove(c => Is(c, removed.Thumbprint) && c.associatedSid == removed.associatedSid);
        }
        public void RemoveCertificateByThumbprint(string thumbprint) => Remove(c => Is(c, thumbprint));
        public void AddCertificate(object rawData, string sid)
        {
            Repository r = Repo;
            using (r.Change()) r.Certificates.Add(new Certificate { Id = r.NextId(), RawData = (byte[])rawData, AssociatedSid = sid });
        }
    }

    public class ILFSigningKeyPair : ILFObject
    {
        internal RSA key = RSA.Create();
        public LFX509Certificate Certificate { get; internal set; }
    }
    public class LFSigningKeyPair : ILFSigningKeyPair { }
    public class LFSigningKeyPairFactory : ILFObject
    {
        public LFSigningKeyPair CreateFromPfx(string file, string password) => new LFSigningKeyPair();
        /// <summary>
        /// A key pair of the certificate named by the "CertificateData" argument (name and value in turn): the certificate,
        /// or a PKCS #12 file holding it with its key (as X509Certificate2.Export(Pfx) writes it; Mono's writes no integrity
        /// check without a password, which its own reader refuses, so such a file is read here).
        /// </summary>
        public LFSigningKeyPair GetSigningKeyPair(string method, object[] args)
        {
            var pair = new LFSigningKeyPair();
            for (int i = 0; i + 1 < args.Length; i += 2)
                if ((string)args[i] == "CertificateData")
                    pair.Certificate = new LFX509Certificate { certificate = Certificate((byte[])args[i + 1]) };
            return pair;
        }
        static X509Certificate2 Certificate(byte[] data)
        {
            try
            {
                return new X509Certificate2(data);
            }
            catch (CryptographicException)
            {
            }
            var pkcs12 = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            pkcs12.Load(new MemoryStream(data), new char[0]);
            return new X509Certificate2(pkcs12.GetCertificate(pkcs12.Aliases.First(pkcs12.IsKeyEntry)).Certificate.GetEncoded());
        }
    }
    public class LFSigningKeyPairFactoryClass : LFSigningKeyPairFactory { }

    /// <summary>A signature of a document, which the repository keeps.</summary>
    public class ILFDocumentSignature : ILFObject
    {
        readonly Entry entry;
        readonly DocumentSignature signature;
        internal ILFDocumentSignature(Entry entry, DocumentSignature signature) { this.entry = entry; this.signature = signature; }
        internal static byte[] Digest(Entry entry, string comments)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(entry.Guid + "|" + entry.Name + "|" + comments).Concat(entry.ElectronicFile ?? new byte[0]).ToArray());
        }
        public int SignatureID => signature.Id;
        public string SignerSID => signature.SignerSid;
        public string Comments => signature.Comments;
        public DateTime Timestamp => signature.TimestampUtc.ToLocalTime();
        public Array DigitalTimestamp => null;
        public int DocumentVersion => signature.DocumentVersion;
        public object Image => signature.Image;
        public string ImageMimeType => signature.ImageMimeType;
        public Array SignatureValue => signature.Value;
        public string SigningCertificateThumbprint => "";
        public string SignatureMethod => signature.SignatureMethod ?? "RSA-SHA1";
        public bool IsCounterSignature => signature.TargetIds.Count > 0;
        LFDocumentSignatureCollection Of(Func<DocumentSignature, bool> match)
        {
            Repository r = Repo;
            lock (r.Sync)
                return In(new LFDocumentSignatureCollectionClass(r.Signatures.Where(match).Select(s => (object)In(new LFDocumentSignature(entry, s))).ToList()));
        }
        public LFDocumentSignatureCollection GetCounterSignatures(Document_Signature_Property property) => Of(s => s.TargetIds.Contains(SignatureID));
        public LFDocumentSignatureCollection GetTargetSignatures(Document_Signature_Property property) => Of(s => signature.TargetIds.Contains(s.Id));
        /// <summary>Valid while the document still has the contents that were signed.</summary>
        public Signature_Verification_Status Verify(int flags = 0) =>
            signature.Value != null && signature.Value.SequenceEqual(Digest(entry, Comments)) ? Signature_Verification_Status.Sig_Verification_Success : Signature_Verification_Status.Sig_Verification_Inavlid_Signature;
        public Signature_Verification_Status VerifyEx(int flags, object hints) => Verify(flags);
        /// <summary>Removes the signature; with <paramref name="invalidateCounterSignatures"/> the signatures that countersign it go too.</summary>
        public void Delete(bool invalidateCounterSignatures)
        {
            Repository r = Repo;
            using (r.Change())
                r.Signatures.RemoveAll(s => s.Id == SignatureID || invalidateCounterSignatures && s.TargetIds.Contains(SignatureID));
        }
    }
    public class LFDocumentSignature : ILFDocumentSignature { internal LFDocumentSignature(Entry e, DocumentSignature s) : base(e, s) { } }

    public class ILFDocumentSignatureCollection : ILFCollection
    {
        internal ILFDocumentSignatureCollection(IEnumerable<object> items) : base(items) { }
        public void AddSignature(LFDocumentSignature signature) => Add(signature);
    }
    public class LFDocumentSignatureCollection : ILFDocumentSignatureCollection { internal LFDocumentSignatureCollection(IEnumerable<object> items) : base(items) { } }
    public class LFDocumentSignatureCollectionClass : LFDocumentSignatureCollection
    {
        public LFDocumentSignatureCollectionClass() : base(new object[0]) { }
        internal LFDocumentSignatureCollectionClass(IEnumerable<object> items) : base(items) { }
    }

    // ---- briefcases: the entries of a folder tree as an XML document

    public class ILFBriefcaseRequest : ILFObject
    {
        public Briefcase_Request_Type Type { get; internal set; }
        public int DataAmount { get; internal set; }
        public int ProcessingProgress { get; internal set; }
        public int SeekOffset { get; internal set; }
        public Seek_Origin SeekOrigin { get; internal set; }
    }

    public class ILFBriefcaseExporter : ILFObject
    {
        readonly ILFDatabase database;
        readonly List<Entry> roots = new List<Entry>();
        byte[] data;
        int position;
        internal ILFBriefcaseExporter(ILFDatabase database) { this.database = database; }
        public bool ExcludeAnnotations { get; set; }
        public bool ExcludeDocuments { get; set; }
        public bool ExcludeElectFiles { get; set; }
        public bool ExcludeImages { get; set; }
        public bool ExcludeShortcuts { get; set; }
        public bool ExcludeText { get; set; }
        public bool ExcludeThumbnails { get; set; }
        public bool ExcludeUsernames { get; set; }
        public bool IncludeAuditData { get; set; }
        public bool IncludeDocumentSignatures { get; set; }
        public bool IncludeFolderTree { get; set; }
        public bool IncludeRMData { get; set; }
        public bool IncludeVersionHistory { get; set; }
        public bool RecurseSubfolders { get; set; } = true;
        public bool RedactFiles { get; set; }
        public bool HasLog => false;
        public int WarningCount => 0;
        public ILFLogFileReadStream LogFileReadStream => In(new ILFLogFileReadStream());
        public void AddEntry(object entry) => roots.Add(ILFEntry.Of(entry));
        public void AddFolder(object folder) => roots.Add(ILFEntry.Of(folder));
        public void AddVolume(object volume) { }
        public void AddPassword(string password) { }
        public void AddServerSigningThumbprint(string thumbprint) { }
        public void Open()
        {
            data = Briefcase.Write(Repo, roots, new BriefcaseOptions { ExcludeText = ExcludeText, ExcludeElectronicFiles = ExcludeElectFiles, ExcludeDocuments = ExcludeDocuments, ExcludeShortcuts = ExcludeShortcuts, RecurseSubfolders = RecurseSubfolders });
            position = 0;
        }
        public object ReadData(int amount)
        {
            if (data == null) Open();
            int n = Math.Max(0, Math.Min(amount, data.Length - position));
            byte[] chunk = new byte[n];
            Array.Copy(data, position, chunk, 0, n);
            position += n;
            return chunk;
        }
        public void Close() { data = null; }
    }

    public class ILFBriefcaseImporter : ILFObject, IDisposable
    {
        readonly ILFFolder folder;
        readonly MemoryStream received = new MemoryStream();
        internal ILFBriefcaseImporter(ILFFolder folder, ILFVolume volume) { this.folder = folder; }
        public bool AllowCancel { get; set; }
        public string BriefcaseName { get; set; }
        public Document_Conflict_Action DocumentConflictOption { get; set; }
        public Folder_Conflict_Action FolderConflictOption { get; set; }
        public string Password { get; set; }
        public bool Stream { get; set; }
        public bool HasLog => false;
        public int WarningCount => 0;
        public int LastError { get; private set; }
        public ILFLogFileReadStream LogFileReadStream => In(new ILFLogFileReadStream());
        const int Chunk = 65536;
        ILFBriefcaseRequest Next(Briefcase_Request_Type type) => In(new ILFBriefcaseRequest { Type = type, DataAmount = Chunk });

        /// <summary>Asks the caller for the briefcase's bytes, a chunk at a time.</summary>
        public ILFBriefcaseRequest Start() => Next(Briefcase_Request_Type.REQ_Data);

        /// <summary>Takes a chunk; a short one ends the briefcase, whose entries are then created under the target folder.</summary>
        public ILFBriefcaseRequest WriteData(object data)
        {
            var b = (byte[])data;
            received.Write(b, 0, b.Length);
            if (b.Length == Chunk) return Next(Briefcase_Request_Type.REQ_Data);
            Briefcase.Read(session, received.ToArray(), folder.E);
            return Next(Briefcase_Request_Type.REQ_Finished);
        }
        public ILFBriefcaseRequest SetMatchTemplates() => Next(Briefcase_Request_Type.REQ_Data);
        public ILFBriefcaseRequest TellLocation(long position) => Next(Briefcase_Request_Type.REQ_Data);
        public ILFBriefcaseRequest FinishedSeek() => Next(Briefcase_Request_Type.REQ_Data);
        public ILFBriefcaseRequest FinishedWait() => Next(Briefcase_Request_Type.REQ_Data);
        public ILFBriefcaseRequest FinishedPassword() => Next(Briefcase_Request_Type.REQ_Data);
        public void Cancel() { }

        public override void Dispose() => received.Dispose();
    }

    // ---- business processes, their entities and journals, kept in the repository

    public class ILFBusinessProcess : ILFObject
    {
        internal BusinessProcess process = new BusinessProcess();
        public int ID => process.Id;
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
        public void Create(object database)
        {
            session = session ?? ((ILFObject)database).session;
            Repository r = Repo;
            using (r.Change())
            {
                process.Id = r.NextId();
                r.BusinessProcesses.Add(process);
            }
        }
        /// <summary>Writes the process's changes to the repository.</summary>
        public void Update() { using (Repo.Change()) { } }
        public void Delete() { Repository r = Repo; using (r.Change()) r.BusinessProcesses.RemoveAll(p => p.Id == ID); }
    }

    public class ILFBusinessProcessEntity : ILFObject
    {
        internal BusinessProcessEntity entity = new BusinessProcessEntity();
        public int ID => (int)entity.Id;
        public string Name { get => entity.Name; set => entity.Name = value; }
        public int BusinessProcessID { get => entity.BusinessProcessId; set => entity.BusinessProcessId = value; }
        /// <summary>The parent entity's id, or null for none.</summary>
        public object ParentEntityID { get => entity.ParentEntityId == 0 ? null : (object)entity.ParentEntityId; set => entity.ParentEntityId = value == null ? 0 : Convert.ToInt64(value); }
        public string SourceID { get => entity.SourceId; set => entity.SourceId = value; }
        public string Status { get => entity.Status; set => entity.Status = value; }
        public DateTime StartDate { get => Local(entity.StartTimeUtc); set => entity.StartTimeUtc = Utc(value); }
        /// <summary>The end date, or null while the entity runs.</summary>
        public object EndDate { get => entity.EndTimeUtc == DateTime.MinValue ? null : (object)Local(entity.EndTimeUtc); set => entity.EndTimeUtc = value == null ? DateTime.MinValue : Utc(Convert.ToDateTime(value)); }
        public string UserInstructions { get => entity.UserInstructions; set => entity.UserInstructions = value; }
        public object AssociatedEntryIDs
        {
            get => entity.EntryIds.ToArray();
            set { entity.EntryIds.Clear(); entity.EntryIds.AddRange((int[])value ?? new int[0]); }
        }
        public object AssociatedTrusteeSIDs
        {
            get => entity.TrusteeSids.ToArray();
            set { entity.TrusteeSids.Clear(); entity.TrusteeSids.AddRange((string[])value ?? new string[0]); }
        }
        static DateTime Local(DateTime utc) => utc == DateTime.MinValue ? utc : utc.ToLocalTime();
        static DateTime Utc(DateTime time) => time == DateTime.MinValue ? time : time.ToUniversalTime();
        public void Create(object database)
        {
            session = session ?? ((ILFObject)database).session;
            Repository r = Repo;
            using (r.Change())
            {
                entity.Id = r.NextId();
                r.BusinessProcessEntities.Add(entity);
            }
        }
        /// <summary>Writes the entity's changes to the repository.</summary>
        public void Update() { using (Repo.Change()) { } }
        public void Delete() { Repository r = Repo; using (r.Change()) r.BusinessProcessEntities.RemoveAll(e => e.Id == ID); }
    }

    public class LFBusinessProcess : ILFBusinessProcess { }
    public class LFBusinessProcessClass : LFBusinessProcess { }
    public class LFBusinessProcessEntity : ILFBusinessProcessEntity { }
    public class LFBusinessProcessEntityClass : LFBusinessProcessEntity { }

    public class ILFBusinessProcessDatabase : ILFObject
    {
        List<ILFBusinessProcess> P { get { Repository r = Repo; lock (r.Sync) return r.BusinessProcesses.Select(p => (ILFBusinessProcess)In(new LFBusinessProcessClass { process = p })).ToList(); } }
        List<ILFBusinessProcessEntity> E { get { Repository r = Repo; lock (r.Sync) return r.BusinessProcessEntities.Select(e => (ILFBusinessProcessEntity)In(new LFBusinessProcessEntityClass { entity = e })).ToList(); } }
        public ILFCollection GetAllProcesses() => new ILFCollection(P.Cast<object>());
        public ILFCollection GetProcessesByName(string name) => new ILFCollection(P.Where(p => p.Name == name).Cast<object>());
        public ILFBusinessProcess LookupProcessByID(int id) => P.FirstOrDefault(p => p.ID == id) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Process not found: " + id);
        public void DeleteProcessByID(int id) { Repository r = Repo; using (r.Change()) r.BusinessProcesses.RemoveAll(p => p.Id == id); }
        public ILFBusinessProcessEntity LookupEntityByID(long id) => E.FirstOrDefault(p => p.ID == id) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Entity not found: " + id);
        public void DeleteEntityByID(long id, int flags) { Repository r = Repo; using (r.Change()) r.BusinessProcessEntities.RemoveAll(e => e.Id == id); }
        /// <summary>Removes the entities tied to an entry; gives how many there were.</summary>
        public int DeleteEntitiesByEntryID(int entryId) { Repository r = Repo; using (r.Change()) return r.BusinessProcessEntities.RemoveAll(e => e.EntryIds.Contains(entryId)); }
        public ILFCollection GetEntitiesByEntryID(int entryId) => new ILFCollection(E.Where(x => ((int[])x.AssociatedEntryIDs).Contains(entryId)).Cast<object>());
        public ILFCollection GetEntitiesByParentID(long parentId) => new ILFCollection(E.Where(x => x.ParentEntityID != null && Convert.ToInt64(x.ParentEntityID) == parentId).Cast<object>());
        public ILFCollection GetEntitiesBySource(string sourceId) => new ILFCollection(E.Where(x => x.SourceID == sourceId).Cast<object>());
    }

    // ---- journals: named lists of text entries of the repository; the journal attached to an object is the one named
    // after it: a business process entity's "BPENTITY$" and its id (the name the connection layer opens it by), an entry's
    // "ENTRY$" and its id

    public class ILFJournalEntry : ILFObject
    {
        public int ID { get; internal set; }
        public string Schema { get; internal set; }
        public string Text { get; internal set; }
        public DateTime Timestamp { get; internal set; }
    }

    public class ILFJournal : ILFObject
    {
        Journal journal;
        int current = -1;
        List<JournalEntry> Entries { get { Repository r = Repo; lock (r.Sync) return journal.Entries.ToList(); } }
        public int ID => journal?.Id ?? 0;
        public string Name { get => journal?.Name; set { if (journal != null) journal.Name = value; } }
        /// <summary>Opens the journal named <paramref name="name"/>, creating it when there is none; true when created.</summary>
        public bool CreateJournal(object owner, string name)
        {
            session = session ?? ((ILFObject)owner).session;
            Repository r = Repo;
            using (r.Change())
            {
                journal = r.Journals.FirstOrDefault(j => string.Equals(j.Name, name, StringComparison.OrdinalIgnoreCase));
                if (journal != null) return false;
                r.Journals.Add(journal = new Journal { Id = r.NextId(), Name = name });
                return true;
            }
        }
        /// <summary>Attaches a journal to <paramref name="owner"/> (an entry or a business process entity); true when it had none yet.</summary>
        public bool CreateAttachedJournal(object owner) =>
            CreateJournal(owner, owner is ILFEntry entry ? "ENTRY$" + entry.ID : "BPENTITY$" + ((ILFBusinessProcessEntity)owner).ID);
        public int AppendEntry(string schema, string text)
        {
            using (Repo.Change())
            {
                var e = new JournalEntry { Id = journal.Entries.Count == 0 ? 1 : journal.Entries.Max(x => x.Id) + 1, Schema = schema, Text = text, TimestampUtc = DateTime.UtcNow };
                journal.Entries.Add(e);
                return (int)e.Id;
            }
        }
        public void DeleteEntry(long id) { using (Repo.Change()) journal.Entries.RemoveAll(e => e.Id == id); }
        public void Commit() { }
        public void Delete() { Repository r = Repo; using (r.Change()) r.Journals.RemoveAll(j => j.Id == ID); }
        public void Reset() => current = -1;
        public bool MoveNext() => ++current < Entries.Count;
        public ILFJournalEntry Current
        {
            get
            {
                JournalEntry e = Entries[current];
                return In(new ILFJournalEntry { ID = (int)e.Id, Schema = e.Schema, Text = e.Text, Timestamp = e.TimestampUtc.ToLocalTime() });
            }
        }
        public int CurrentEntryID => Current.ID;
        public string CurrentEntrySchema => Current.Schema;
        public string CurrentEntryText => Current.Text;
        public DateTime CurrentEntryTimestamp => Current.Timestamp;
    }
    public class LFJournal : ILFJournal { }
    public class LFJournalClass : LFJournal { }

}
