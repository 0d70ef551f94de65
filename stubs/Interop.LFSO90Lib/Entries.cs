// Stands in for the entry objects of the server-object library (LFSO80Lib..LFSO90Lib): folders, documents and
// shortcuts, their field data, templates, tags, volumes, rights, links and versions.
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
    /// <summary>An object with a template and field values: an entry.</summary>
    public class ILFHasTemplate : ILFObject
    {
        internal Entry entry;
        internal Entry E => entry ?? throw new RepositoryError(ErrorCodes.InvalidOperation, "The entry has not been created yet.");
#if LFSO80
        /// <summary>The 8.0 library hands the template over untyped.</summary>
        public object Template
        {
            get => E.TemplateId == 0 ? null : In(new LFTemplate(Repo.GetTemplate(E.TemplateId)));
            set => Repo.SetTemplate(session, E, (value as ILFTemplate)?.template.Id ?? 0);
        }
#else
        public LFTemplate Template
        {
            get => E.TemplateId == 0 ? null : In(new LFTemplate(Repo.GetTemplate(E.TemplateId)));
            set => Repo.SetTemplate(session, E, value?.template.Id ?? 0);
        }
#endif
        public LFFieldData FieldData => In(new LFFieldData(E));
        public LFFieldData get_FieldDataEx(bool preload) => FieldData;
        public IndexedProperty<bool, LFFieldData> FieldDataEx => new IndexedProperty<bool, LFFieldData>(get_FieldDataEx);
    }

    public class ILFEntry : ILFHasTemplate
    {
        internal ILFEntry WrapEntry(Entry e)
        {
            if (e == null) return null;
            ILFEntry w = e.IsFolder ? new LFFolderClass() : e.IsDocument ? new LFDocumentClass() : (ILFEntry)new LFShortcutClass();
            w.entry = e; w.session = session;
            return w;
        }
        internal static Entry Of(object o) => (o as ILFHasTemplate)?.E ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Entry not found.");

        public int ID => E.Id;
        public string EntryGUID => E.Guid.ToString("B").ToUpperInvariant();
        public string Name { get => E.Name; set => Repo.Rename(session, E, value); }
        public string DisplayName => E.Name;
        public string FullPath => Repo.PathOf(E);
        public Entry_Type EntryType => (Entry_Type)(int)E.Kind;
        public bool IsShortcut => E.IsShortcut;
        public bool IsRecord => E.IsRecord;
        public bool IsLocked => E.LockedBySession != 0;
        public DateTime CreateDate => E.Created;
        public DateTime LastChanged => E.Modified;
        public string OwnerName => E.OwnerName;
        public ILFSecurableTrustee Owner
        {
            get => E.OwnerSid == null ? null : In(new ILFDatabase(null, Repo)).WrapTrustee(Repo.FindTrustee(E.OwnerSid));
            set
            {
                Repo.Demand(session, E, Obnevio.RepositoryServer.Rights.WriteOwner);
                Trustee t = (value as ILFSecurableTrustee)?.trustee;
                E.OwnerSid = t?.Sid; E.OwnerName = t?.Name;
            }
        }
        public LFFolder ParentFolder => E.Id == Repo.Root.Id ? null : (LFFolder)WrapEntry(Repo.FindEntry(E.ParentId));
        public LFTagData TagData => In(new LFTagData(E));
        public LFAccessRights Rights => In(new LFAccessRights(E));
        public LFEffectiveRights EffectiveRights => In(new LFEffectiveRights(Repo.EffectiveRights(session, E)));


        public void LockObject(Lock_Type type) => Repo.Lock(session, E);
        public void UnlockObject() => Repo.Unlock(session, E);
        public void Update() { E.Modified = DateTime.Now; }
        public void Delete() => Repo.Delete(session, E);
        public void DeleteEx(int flags) => Repo.Delete(session, E);
        public override void Dispose() { }

        /// <summary>Makes this object a copy of <paramref name="source"/> under <paramref name="parentFolder"/>.</summary>
        public void CreateCopyOf(object source, string name, object parentFolder, bool autoRename)
        {
            session = session ?? ((ILFObject)source).session;
            entry = Repo.Copy(session, Of(source), Of(parentFolder), name, autoRename);
        }

        public void Move(object destinationFolder, bool autoRename) => Repo.Move(session, E, Of(destinationFolder), null, autoRename);
        public void Move(object destinationFolder, string newName, bool autoRename) => Repo.Move(session, E, Of(destinationFolder), newName, autoRename);

        public IndexedProperty<Sort_Direction, ILFActivityStream> Activities => new IndexedProperty<Sort_Direction, ILFActivityStream>(get_Activities);
        public ILFActivityStream get_Activities(Sort_Direction direction)
        {
            IEnumerable<Activity> list = Repo.ActivitiesOf(E.Id);
            string d = direction.ToString().ToLowerInvariant();
            return In(new ILFActivityStream(d.Contains("desc") || d.Contains("down") || d == "below" ? list.Reverse() : list));
        }

        public ILFCollection GetAllShortcuts() =>
            new ILFCollection(Repo.Search(session, "{LF:Type=S}").Where(s => s.TargetId == E.Id).Select(s => (object)WrapEntry(s)));

        public ILFCollection FindLinks() =>
            new ILFCollection(Repo.Links.Where(l => l.SourceId == E.Id || l.TargetId == E.Id).Select(l => (object)In(new LFEntryLinkClass { link = l })));
    }

    public class ILFFolder : ILFEntry
    {
        public bool IsRecordFolder => E.IsRecordFolder;
        public LFVolume DefaultVolume
        {
            get => In(new LFVolume(Repo.GetVolume(E.VolumeId)));
            set => E.VolumeId = value.volume.Id;
        }

        /// <summary>Creates this folder under <paramref name="parentFolder"/>.</summary>
        public void Create(string name, object parentFolder, bool autoRename)
        {
            var parent = (ILFObject)parentFolder;
            session = session ?? parent.session;
            entry = Repo.Create(session, Of(parentFolder), name, EntryKind.Folder, autoRename);
        }

        public ILFCollection GetChildren() => new ILFCollection(Repo.Children(E).Select(c => (object)WrapEntry(c)));
        public string GetNameSuggestion(string name) => Repo.NameSuggestion(E, name);
        public LFFolderStats get_Stats(bool recursive)
        {
            IList<Entry> list = recursive ? Repo.Descendants(E) : Repo.Children(E);
            return In(new LFFolderStats { NumberOfDocuments = list.Count(e => e.IsDocument), NumberOfFolders = list.Count(e => e.IsFolder), NumberOfShortcuts = list.Count(e => e.IsShortcut) });
        }
        public LFFolderStats Stats => get_Stats(false);

        /// <summary>Moves the documents under this folder to <paramref name="volume"/>.</summary>
        public ILFProgress Migrate(object volume)
        {
            var docs = Repo.Descendants(E).Where(e => e.IsDocument).ToList();
            foreach (Entry d in docs) if (volume is ILFVolume v) d.VolumeId = v.volume.Id;
            return In(new ILFProgress(docs.Count));
        }

        public ILFBriefcaseImporter ImportBriefcase(object volume) => In(new ILFBriefcaseImporter(this, volume as ILFVolume));
        public ILFEntryListing GetEntryListing(object listingParams, int rowsToPreload) =>
            In(new ILFEntryListing(Repo.Children(E).ToList(), listingParams as ILFEntryListingParams));
    }
    public class LFFolder : ILFFolder { }
    public class LFFolderClass : LFFolder { }

    public class ILFDocument : ILFEntry
    {
        /// <summary>Creates this document under <paramref name="parentFolder"/> in <paramref name="volume"/>.</summary>
        public void Create(string name, object parentFolder, object volume, bool autoRename)
        {
            session = session ?? ((ILFObject)parentFolder).session;
            entry = Repo.Create(session, Of(parentFolder), name, EntryKind.Document, autoRename, (volume as ILFVolume)?.volume.Id ?? 0);
        }

#if LFSO80
        /// <summary>The 8.0 library hands the volume over untyped.</summary>
        public object Volume
        {
            get => In(new LFVolume(Repo.GetVolume(E.VolumeId)));
            set => E.VolumeId = ((ILFVolume)value).volume.Id;
        }
#else
        public ILFVolume Volume
        {
            get => In(new LFVolume(Repo.GetVolume(E.VolumeId)));
            set => E.VolumeId = value.volume.Id;
        }
#endif
        public LFDocumentPages Pages => In(new LFDocumentPages(E));
        public LFElectFile ElectFile => In(new LFElectFile(E));
        public ILFDocumentPageStats PageStats => In(new ILFDocumentPageStats(E));
        public int Flags => (E.IsRecord ? 1 : 0) | (E.VersionControlled ? 2 : 0);
        public string Comment { get => E.Comment; set => E.Comment = value; }
        public LFVersionData VersionData => In(new LFVersionData(E));
        public ILFVersionControlInfo VersionControlInfo => In(new ILFVersionControlInfo(E));
        public ILFProgress Migrate(object volume)
        {
            if (volume is ILFVolume v) E.VolumeId = v.volume.Id;
            return In(new ILFProgress(1));
        }

        /// <summary>The document's signatures, which the repository keeps.</summary>
        public LFDocumentSignatureCollection GetSignatures(Document_Signature_Property property)
        {
            Repository r = Repo;
            lock (r.Sync)
                return In(new LFDocumentSignatureCollectionClass(r.Signatures.Where(x => x.EntryId == E.Id).Select(x => (object)In(new LFDocumentSignature(E, x))).ToList()));
        }

        /// <summary>Signs the document as it is now, countersigning <paramref name="targets"/> if any.</summary>
        public LFDocumentSignature SignDocument(string method, LFSigningKeyPair keyPair, LFDocumentSignatureCollection targets, object image, string imageMimeType, string comments, object hints) =>
            AddSignature(method, null, targets, image, imageMimeType, comments);
        /// <summary>Adds a signature over the caller's manifest instead of the document's contents.</summary>
        public LFDocumentSignature AddRawSignature(string method, object manifest, LFSigningKeyPair keyPair, LFDocumentSignatureCollection targets, object image, string imageMimeType, string comments) =>
            AddSignature(method, (Array)manifest, targets, image, imageMimeType, comments);
        internal LFDocumentSignature AddSignature(string method, Array manifest, LFDocumentSignatureCollection targets, object image, string imageMimeType, string comments)
        {
            Repository r = Repo;
            using (r.Change())
            {
                var signature = new DocumentSignature
                {
                    Id = r.NextId(), EntryId = E.Id, SignerSid = session.User.Sid, Comments = comments, TimestampUtc = DateTime.UtcNow,
                    DocumentVersion = E.Versions.Count == 0 ? 1 : E.Versions.Max(v => v.Number),
                    Image = image as byte[], ImageMimeType = imageMimeType, SignatureMethod = method
                };
                signature.Value = (byte[])manifest ?? LFDocumentSignature.Digest(E, comments);
                if (targets != null) signature.TargetIds.AddRange(targets.items.Cast<ILFDocumentSignature>().Select(t => t.SignatureID));
                r.Signatures.Add(signature);
                return In(new LFDocumentSignature(E, signature));
            }
        }
    }
    public class LFDocument : ILFDocument { }
    public class LFDocumentClass : LFDocument { }

    public class ILFShortcut : ILFEntry
    {
        /// <summary>Creates this shortcut to <paramref name="target"/> under <paramref name="parentFolder"/>.</summary>
        public void Create(string name, object parentFolder, object target, bool autoRename)
        {
            session = session ?? ((ILFObject)parentFolder).session;
            entry = Repo.Create(session, Of(parentFolder), name, EntryKind.Shortcut, autoRename, 0, Of(target).Id);
        }
        public ILFEntry EntryReferenced => WrapEntry(Repo.FindEntry(E.TargetId) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "The shortcut's target no longer exists."));
        public Entry_Type EntryReferencedType => (Entry_Type)(int)(Repo.FindEntry(E.TargetId)?.Kind ?? EntryKind.Document);
    }
    public class LFShortcut : ILFShortcut { }
    public class LFShortcutClass : LFShortcut { }

    /// <summary>The template and field values of an entry, changed here and written by <see cref="Update"/>.</summary>
    public class ILFFieldData : ILFObject, IEnumerable
    {
        internal readonly Entry entry;
        Obnevio.RepositoryServer.Template template;
        readonly Dictionary<string, List<object>> values = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
        readonly List<string> order = new List<string>();
        bool templateChanged;
        readonly HashSet<string> changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal ILFFieldData(Entry entry) { this.entry = entry; }
        bool loaded;
        void Load()
        {
            if (loaded) return;
            loaded = true;
            template = entry.TemplateId == 0 ? null : Repo.GetTemplate(entry.TemplateId);
            if (template != null) order.AddRange(template.FieldIds.Select(id => Repo.GetField(id).Name));
            foreach (var pair in entry.Fields)
            {
                values[pair.Key] = new List<object>(pair.Value);
                if (!order.Contains(pair.Key, StringComparer.OrdinalIgnoreCase)) order.Add(pair.Key);
            }
        }

        public bool KeepOldValues { get; set; } = true;
#if LFSO80
        public object Template
#else
        public LFTemplate Template
#endif
        {
            get { Load(); return template == null ? null : In(new LFTemplate(template)); }
            set
            {
                Load();
                template = (value as ILFTemplate)?.template;
                templateChanged = true;
                var keep = template == null ? new List<string>() : template.FieldIds.Select(id => Repo.GetField(id).Name).ToList();
                if (!KeepOldValues) { values.Clear(); order.Clear(); }
                order.RemoveAll(n => !keep.Contains(n, StringComparer.OrdinalIgnoreCase) && !values.ContainsKey(n));
                foreach (string n in keep) if (!order.Contains(n, StringComparer.OrdinalIgnoreCase)) order.Add(n);
            }
        }
        public int FieldCount { get { Load(); return order.Count; } }
        string NameAt(int index) { Load(); return index >= 1 && index <= order.Count ? order[index - 1] : throw new RepositoryError(ErrorCodes.OutOfRange, "Field index out of range: " + index); }
        public string get_FieldName(int index) => NameAt(index);
        public object get_Field(string field)
        {
            Load();
            Field f = Repo.GetField(field);
            if (!values.TryGetValue(f.Name, out List<object> v) || v.Count == 0) return null;
            return f.MultiValued ? (object)v.ToArray() : v[0];
        }
        public object get_FieldByIndex(int index) => get_Field(NameAt(index));
        public string get_FieldAsString(string field)
        {
            object v = get_Field(field);
            if (v is object[] a) return string.Join("\n", a.Select(x => Convert.ToString(x, System.Globalization.CultureInfo.CurrentCulture)));
            return Convert.ToString(v, System.Globalization.CultureInfo.CurrentCulture) ?? "";
        }
        public object this[string field] { get => get_Field(field); set => set_Field(field, value); }
        public void set_Field(string field, object value)
        {
            Load();
            Field f = Repo.GetField(field);
            var list = value is Array a && !(value is byte[]) ? a.Cast<object>().ToList() : new List<object> { value };
            values[f.Name] = list;
            if (!order.Contains(f.Name, StringComparer.OrdinalIgnoreCase)) order.Add(f.Name);
            changed.Add(f.Name);
        }
        public void AppendValue(string field, object value)
        {
            Load();
            Field f = Repo.GetField(field);
            if (!values.TryGetValue(f.Name, out List<object> list)) values[f.Name] = list = new List<object>();
            list.Add(value);
            if (!order.Contains(f.Name, StringComparer.OrdinalIgnoreCase)) order.Add(f.Name);
            changed.Add(f.Name);
        }
        public void RemoveField(string field)
        {
            Load();
            Field f = Repo.GetField(field);
            values.Remove(f.Name); order.RemoveAll(n => string.Equals(n, f.Name, StringComparison.OrdinalIgnoreCase));
            changed.Add(f.Name);
        }
        public Field_Type get_FieldType(string field) => (Field_Type)Repo.GetField(field).Type;
        public Field_Type get_FieldTypeByIndex(int index) => get_FieldType(NameAt(index));
        public LFTemplateField get_FieldObject(string field) => In(new LFTemplateFieldClass { fld = Repo.GetField(field) });
        public LFTemplateField get_FieldObjectByIndex(int index) => get_FieldObject(NameAt(index));
        public bool get_IsSupplementalField(string field)
        {
            Load();
            Field f = Repo.GetField(field);
            return template == null || !template.FieldIds.Contains(f.Id);
        }
        /// <summary>The values that the last <see cref="Update"/> refused.</summary>
        public ILFCollection BadFieldValues { get; private set; } = new ILFCollection();

        /// <summary>Writes the template and the changed field values to the entry.</summary>
        public void Update()
        {
            Load();
            var bad = new List<object>();
            lock (Repo.Sync)
            {
                if (templateChanged) Repo.SetTemplate(session, entry, template?.Id ?? 0);
                foreach (string name in changed)
                {
                    try
                    {
                        Repo.SetField(session, entry, name, values.TryGetValue(name, out List<object> v) ? v : null);
                    }
                    catch (RepositoryError e) when (e.Code == ErrorCodes.BadFieldValue)
                    {
                        bad.Add(In(new LFErrorObject { ErrorCode = e.ErrorCode, ErrorString = e.Message, ObjectName = name }));
                    }
                }
                Repo.Release(session, entry);
            }
            templateChanged = false; changed.Clear();
            BadFieldValues = new ILFCollection(bad);
            if (bad.Count > 0) throw new RepositoryError(ErrorCodes.BadFieldValue, ((ILFErrorObject)bad[0]).ErrorString);
        }

        public IEnumerator GetEnumerator() { Load(); return order.ToList().GetEnumerator(); }
    }
    public class LFFieldData : ILFFieldData { internal LFFieldData(Entry e) : base(e) { } }

    public class ILFErrorObject : ILFObject
    {
        public int ErrorCode { get; set; }
        public string ErrorString { get; set; }
        public string ObjectName { get; set; }
    }
    public class LFErrorObject : ILFErrorObject { }

    public class ILFTemplate : ILFObject, IEnumerable
    {
        internal Obnevio.RepositoryServer.Template template;
        internal ILFTemplate(Obnevio.RepositoryServer.Template t) { template = t; }
        public int ID => template.Id;
        public string Name { get => template.Name; set => template.Name = value; }
        public string Description { get => template.Description; set => template.Description = value; }
        public int Count => template.FieldIds.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public object this[int index] => In(new LFTemplateFieldClass { fld = Repo.GetField(template.FieldIds[index - 1]) });
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public object this[string name] => In(new LFTemplateFieldClass { fld = Repo.GetField(name) });
        public void Update() { }
        public IEnumerator GetEnumerator() => template.FieldIds.Select(id => (object)In(new LFTemplateFieldClass { fld = Repo.GetField(id) })).ToList().GetEnumerator();
    }
    public class LFTemplate : ILFTemplate { internal LFTemplate(Obnevio.RepositoryServer.Template t) : base(t) { } }

    public class ILFTemplateField : ILFObject
    {
        internal Field fld = new Field();
                public int ID => fld.Id;
        public string Name { get => fld.Name; set => fld.Name = value; }
        public Field_Type Type { get => (Field_Type)fld.Type; set => fld.Type = (int)value; }
        public int Size { get => fld.Size; set => fld.Size = value; }
        public bool Required { get => fld.Required; set => fld.Required = value; }
        public bool MultiValued { get => fld.MultiValued; set => fld.MultiValued = value; }
        public string Default { get => fld.Default; set => fld.Default = value; }
        public string Regex { get => fld.Regex; set => fld.Regex = value; }
        public string RegexError { get => fld.RegexError; set => fld.RegexError = value; }
        public int Count => fld.Choices.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public string this[int index] { get => fld.Choices[index - 1]; set => fld.Choices[index - 1] = value; }
        public void Append(string value) => fld.Choices.Add(value);
        public void ClearDropDownList() => fld.Choices.Clear();
        public void RemoveDropDownListEntry(string value) => fld.Choices.Remove(value);
        public void RemoveDropDownListEntry(int index) => fld.Choices.RemoveAt(index - 1);
        public bool ValidateRegex(string value) => string.IsNullOrEmpty(fld.Regex) || System.Text.RegularExpressions.Regex.IsMatch(value ?? "", "^(?:" + fld.Regex + ")$");

        /// <summary>Adds the fld, as set up on this object, to the repository.</summary>
        public void Create(object database)
        {
            session = session ?? ((ILFObject)database).session;
            Field f = Repo.AddField(fld.Name, fld.Type);
            f.Size = fld.Size; f.Required = fld.Required; f.MultiValued = fld.MultiValued; f.Default = fld.Default;
            f.Regex = fld.Regex; f.RegexError = fld.RegexError; f.Choices.AddRange(fld.Choices);
            fld = f;
        }
        /// <summary>Adds a field of this name and type; with <paramref name="autoRename"/> a taken name gets a number.</summary>
        public void Create(object database, string name, Field_Type type, bool autoRename)
        {
            session = session ?? ((ILFObject)database).session;
            string unique = name;
            for (int i = 2; autoRename && Repo.Fields.Any(f => string.Equals(f.Name, unique, StringComparison.OrdinalIgnoreCase)); i++) unique = name + " (" + i + ")";
            fld.Name = unique; fld.Type = (int)type;
            Create(database);
        }
        public void Update() { }
        public void Delete()
        {
            lock (Repo.Sync)
            {
                Repo.Fields.Remove(fld);
                foreach (var t in Repo.Templates) t.FieldIds.Remove(fld.Id);
            }
        }
    }
    public class LFTemplateField : ILFTemplateField { }
    public class LFTemplateFieldClass : LFTemplateField { }

    public class ILFTag : ILFObject
    {
        internal readonly Tag tag;
        internal ILFTag(Tag tag) { this.tag = tag; }
        public int ID => tag.Id;
        public string Name { get => tag.Name; set => tag.Name = value; }
        public string Description { get => tag.Description; set => tag.Description = value; }
        public bool IsSecure { get => tag.IsSecure; set => tag.IsSecure = value; }
    }
    public class LFTag : ILFTag { internal LFTag(Tag tag) : base(tag) { } }

    public class ILFTagData : ILFObject, IEnumerable
    {
        readonly Entry entry;
        internal ILFTagData(Entry entry) { this.entry = entry; }
        public int Count => entry.Tags.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public LFTag this[int index] => In(new LFTag(Repo.GetTag(entry.Tags.Keys.ElementAt(index - 1))));
        public LFTag get_Item(int index) => this[index];
        public void AddTag(object tag, string notes)
        {
            Repo.Demand(session, entry, Rights.WriteMetadata);
            entry.Tags[((ILFTag)tag).tag.Id] = notes ?? "";
            Repo.Record(session, ActivityKind.AssignTag, entry);
        }
        public void RemoveTag(object tag)
        {
            Repo.Demand(session, entry, Rights.WriteMetadata);
            if (entry.Tags.Remove(((ILFTag)tag).tag.Id)) Repo.Record(session, ActivityKind.UnassignTag, entry);
        }
        public string get_Notes(object tag) => entry.Tags.TryGetValue(((ILFTag)tag).tag.Id, out string n) ? n : throw new RepositoryError(ErrorCodes.EntryNotFound, "The tag is not on the entry.");
        public void set_Notes(object tag, string notes) { int id = ((ILFTag)tag).tag.Id; if (!entry.Tags.ContainsKey(id)) throw new RepositoryError(ErrorCodes.EntryNotFound, "The tag is not on the entry."); entry.Tags[id] = notes; }
        public void Update() { }
        public IEnumerator GetEnumerator() => entry.Tags.Keys.Select(id => (object)In(new LFTag(Repo.GetTag(id)))).ToList().GetEnumerator();
    }
    public class LFTagData : ILFTagData { internal LFTagData(Entry e) : base(e) { } }

    public class ILFVolume : ILFObject
    {
        internal readonly Volume volume;
        internal ILFVolume(Volume volume) { this.volume = volume; }
        public int ID => volume.Id;
        public string Name => volume.Name;
        public string UniqueID => volume.UniqueId.ToString("B").ToUpperInvariant();
    }
    public class LFVolume : ILFVolume { internal LFVolume(Volume v) : base(v) { } }

    public class ILFFolderStats : ILFObject
    {
        public int NumberOfDocuments { get; internal set; }
        public int NumberOfFolders { get; internal set; }
        public int NumberOfShortcuts { get; internal set; }
    }
    public class LFFolderStats : ILFFolderStats { }

    public class ILFDocumentPageStats : ILFObject
    {
        readonly Entry entry;
        internal ILFDocumentPageStats(Entry e) { entry = e; }
        public int PageCount => entry.Pages.Count;
        public int ImageCount => entry.Pages.Count(p => p.Image != null);
        public int TextCount => entry.Pages.Count(p => !string.IsNullOrEmpty(p.Text));
        public int LocationCount => TextCount;
        public int ThumbnailCount => ImageCount;
    }

    // ---- rights

    public class ILFAccessControlEntry : ILFObject
    {
        internal readonly Ace ace;
        internal ILFAccessControlEntry(Ace ace) { this.ace = ace; }
        public string TrusteeName => ace.TrusteeName;
        public EntryAce_Scope Scope { get => (EntryAce_Scope)ace.Scope; set => ace.Scope = (int)value; }
        static Rights Bit(Access_Right right) => (Rights)(int)right;
        public bool get_Allow(Access_Right right) => (ace.Allow & Bit(right)) != 0;
        public void set_Allow(Access_Right right, bool value) { if (value) ace.Allow |= Bit(right); else ace.Allow &= ~Bit(right); }
        public bool get_Deny(Access_Right right) => (ace.Deny & Bit(right)) != 0;
        public void set_Deny(Access_Right right, bool value) { if (value) ace.Deny |= Bit(right); else ace.Deny &= ~Bit(right); }
        public void AllowAll(bool value) { ace.Allow = value ? Rights.All : Rights.None; if (value) ace.Deny = Rights.None; }
        public void DenyAll(bool value) { ace.Deny = value ? Rights.All : Rights.None; if (value) ace.Allow = Rights.None; }
    }
    public class LFAccessControlEntry : ILFAccessControlEntry { internal LFAccessControlEntry(Ace a) : base(a) { } }

    public class ILFAccessRights : ILFObject, IEnumerable
    {
        readonly Entry entry;
        internal ILFAccessRights(Entry e) { entry = e; }
        public bool InheritsRights { get => entry.InheritsRights; set => entry.InheritsRights = value; }
        public bool ApplyRecursively { get; set; }
        public int Count => entry.Acl.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public LFAccessControlEntry this[int index] => In(new LFAccessControlEntry(entry.Acl[index - 1]));
        public IEnumerator GetEnumerator() => entry.Acl.Select(a => (object)In(new LFAccessControlEntry(a))).ToList().GetEnumerator();
        public LFAccessControlEntry AddAccessControlEntryByName(string trusteeName, EntryAce_Scope scope = default(EntryAce_Scope))
        {
            Trustee t = Repo.GetTrustee(trusteeName);
            var ace = new Ace { TrusteeName = t.Name, TrusteeSid = t.Sid, Scope = (int)scope };
            entry.Acl.Add(ace);
            return In(new LFAccessControlEntry(ace));
        }
        public LFAccessControlEntry RetrieveAccessControlEntryByName(string trusteeName, EntryAce_Scope scope = default(EntryAce_Scope), object owner = null) =>
            In(new LFAccessControlEntry(entry.Acl.FirstOrDefault(a => string.Equals(a.TrusteeName, trusteeName, StringComparison.OrdinalIgnoreCase) && (scope == default(EntryAce_Scope) || a.Scope == (int)scope)) ?? throw new RepositoryError(ErrorCodes.TrusteeNotFound, "No access entry for " + trusteeName)));
        public void RemoveAccessControlEntry(object ace) => entry.Acl.Remove(((ILFAccessControlEntry)ace).ace);
        public void Update()
        {
            Repo.Demand(session, entry, Obnevio.RepositoryServer.Rights.WriteEntryAccess);
            if (ApplyRecursively && entry.IsFolder)
                foreach (Entry child in Repo.Descendants(entry)) child.InheritsRights = true;
        }
    }
    public class LFAccessRights : ILFAccessRights { internal LFAccessRights(Entry e) : base(e) { } }

    public class LFEffectiveRights : ILFObject
    {
        readonly Rights rights;
        internal LFEffectiveRights(Rights rights) { this.rights = rights; }
        public bool get_HasRight(Access_Right right) => ((int)rights & (int)right) == (int)right;
        public bool this[Access_Right right] => get_HasRight(right);
        public int Rights => (int)rights;
    }

    // ---- links and versions

    public class ILFLinkType : ILFObject
    {
        internal Obnevio.RepositoryServer.LinkType linkType = new Obnevio.RepositoryServer.LinkType();
        public int ID => linkType.Id;
        public string Description { get => linkType.Description; set => linkType.Description = value; }
        public string SourceName { get => linkType.SourceName; set => linkType.SourceName = value; }
        public string TargetName { get => linkType.TargetName; set => linkType.TargetName = value; }
        public void Update() { if (linkType.Id == 0) { linkType.Id = Repo.NextId(); Repo.LinkTypes.Add(linkType); } }
        public void Delete() => Repo.LinkTypes.Remove(linkType);
    }
    public class LFLinkType : ILFLinkType { }

    public class ILFEntryLink : ILFObject
    {
        internal Link link = new Link();
        public object Source => In(new ILFDatabase(null, Repo)).Wrap(Repo.FindEntry(link.SourceId));
        public object Target => In(new ILFDatabase(null, Repo)).Wrap(Repo.FindEntry(link.TargetId));
        public LFLinkType LinkType => In(new LFLinkType { linkType = Repo.LinkTypes.First(l => l.Id == link.TypeId) });
        public void Create(object source, object target, object linkType)
        {
            session = session ?? ((ILFObject)source).session;
            link = new Link { Id = Repo.NextId(), SourceId = ILFEntry.Of(source).Id, TargetId = ILFEntry.Of(target).Id, TypeId = ((ILFLinkType)linkType).linkType.Id };
            Repo.Links.Add(link);
        }
        public void Delete() => Repo.Links.Remove(link);
    }
    public class LFEntryLink : ILFEntryLink { }
    public class LFEntryLinkClass : LFEntryLink { }

    public class ILFVersionData : ILFObject
    {
        readonly Entry entry;
        internal ILFVersionData(Entry e) { entry = e; }
        public int Version => entry == null || entry.Versions.Count == 0 ? 1 : entry.Versions.Max(v => v.Number);
        public bool IsLatestVersion => true;
    }
    public class LFVersionData : ILFVersionData { internal LFVersionData(Entry e) : base(e) { } }
    public class LFVersionDataClass : LFVersionData { public LFVersionDataClass() : base(null) { } }

    public class ILFDocumentVersion : ILFObject
    {
        internal readonly VersionRecord version;
        internal ILFDocumentVersion(VersionRecord v) { version = v; }
        public int VersionNumber => version.Number;
        public DateTime CreateDate => version.Created;
        public string CreatorName => version.CreatorName;
        public string CreatorSID => version.CreatorSid;
        public string Comment { get => version.Comment; set => version.Comment = value; }
        public ILFCollection Labels => new ILFCollection(version.Labels);
        internal Entry entry;
        /// <summary>Signs this version of the document.</summary>
        public LFDocumentSignature SignDocumentVersion(string method, LFSigningKeyPair keyPair, LFDocumentSignatureCollection targets, object image, string imageMimeType, string comments, object hints) =>
            In(new LFDocumentClass { entry = entry }).AddSignature(method, null, targets, image, imageMimeType, comments);
    }
    public class LFDocumentVersion : ILFDocumentVersion { internal LFDocumentVersion(VersionRecord v) : base(v) { } }

    public class ILFVersionHistory : ILFObject, IEnumerable
    {
        readonly Entry entry;
        internal ILFVersionHistory(Entry e) { entry = e; }
        public int Count => entry.Versions.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public LFDocumentVersion this[int index] => In(new LFDocumentVersion(entry.Versions[index - 1]) { entry = entry });
        public int LatestVersionNumber => entry.Versions.Count == 0 ? 0 : entry.Versions.Max(v => v.Number);
        public ILFDocumentVersion get_VersionByNumber(int number) =>
            In(new LFDocumentVersion(entry.Versions.FirstOrDefault(v => v.Number == number) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "No version " + number)) { entry = entry });
        public IEnumerator GetEnumerator() => entry.Versions.Select(v => (object)In(new LFDocumentVersion(v))).ToList().GetEnumerator();
    }
    public class LFVersionHistory : ILFVersionHistory { internal LFVersionHistory(Entry e) : base(e) { } }

    public class ILFVersionControlInfo : ILFObject
    {
        readonly Entry entry;
        internal ILFVersionControlInfo(Entry e) { entry = e; }
        public bool IsVersionControlled => entry.VersionControlled;
        public bool IsCheckedOut => entry.CheckedOutBySession != 0;
        public bool IsCheckedOutByMe => entry.CheckedOutBySession != 0 && entry.CheckedOutBySession == session?.Id;
        public LFVersionHistory VersionHistory => In(new LFVersionHistory(entry));
        /// <summary>Starts keeping versions of the document: its present state becomes version 1.</summary>
        public void PutUnderVersionControl() => PutUnderVersionControl(entry.Comment, null);
        public void PutUnderVersionControl(string comment, object labels)
        {
            if (entry.VersionControlled) throw new RepositoryError(ErrorCodes.InvalidOperation, "The document is already under version control.");
            entry.VersionControlled = true;
            entry.Versions.Add(new VersionRecord { Number = 1, Comment = comment, CreatorName = session?.User.Name, CreatorSid = session?.User.Sid, Labels = labels as string[] ?? new string[0] });
            Repo.Record(session, ActivityKind.Versioning, entry);
        }
    }
}
