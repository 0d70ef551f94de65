// Stands in for the entry classes of Obnevio.RepositoryAccess: entries, folders, documents and shortcuts with their
// field values, tags, pages, electronic files, rights and listings, over the repository server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess
{
    /// <summary>Paths of entries: names joined with backslashes from the root.</summary>
    public static class EntryPath
    {
        public static string Make(string folderPath, string name) => (folderPath ?? "").TrimEnd('\\') + "\\" + name;
        public static string ExtractName(string path) => (path ?? "").TrimEnd('\\').Split('\\').Last();
    }

    public enum PagePart { Image, Text, TextData, Locations, Thumbnail }

    /// <summary>Look-ups of entries.</summary>
    public static class Entry
    {
        public static EntryInfo GetEntryInfo(int id, Session session) => Call.Run(() => EntryInfo.Wrap(session, session.Repo.GetEntry(session.Core, id)));
        public static EntryInfo GetEntryInfo(Guid uuid, Session session) => Call.Run(() => EntryInfo.Wrap(session, session.Repo.GetEntry(session.Core, uuid)));
        public static EntryInfo GetEntryInfo(string path, Session session) => Call.Run(() => EntryInfo.Wrap(session, session.Repo.GetEntry(session.Core, path)));
        public static bool TryGetEntryInfo(int id, Session session, out EntryInfo info)
        {
            Core.Entry e = session.Repo.FindEntry(id);
            info = e == null ? null : EntryInfo.Wrap(session, e);
            return info != null;
        }
        public static FieldValueCollection GetFieldValues(int id, Session session) => GetEntryInfo(id, session).GetFieldValues();
        /// <summary>A listing of one row: the entry <paramref name="id"/>.</summary>
        public static EntryListingBase OpenEntryListing(int id, EntryListingSettings settings, Session session) =>
            Call.Run(() => new EntryListingBase(session, new List<Core.Entry> { session.Repo.GetEntry(session.Core, id) }, settings));
        public static EntryGeography GetGeographyData(int id, Session session) =>
            Call.Run(() => { Core.Entry e = session.Repo.GetEntry(session.Core, id); return new EntryGeography { GeoObject = e.GeoObject, Text = e.GeoText }; });
        public static void SetGeographyData(int id, EntryGeography geography, Session session) =>
            Call.Run(() =>
            {
                Core.Entry e = session.Repo.GetEntry(session.Core, id);
                session.Repo.Demand(session.Core, e, Core.Rights.WriteMetadata);
                e.GeoObject = geography.GeoObject ?? new byte[0];
                e.GeoText = geography.Text ?? "";
            });
    }

    /// <summary>The location stored with an entry.</summary>
    public class EntryGeography
    {
        public byte[] GeoObject { get; set; }
        public string Text { get; set; }
    }

    public static class Folder
    {
        public static FolderInfo GetRootFolder(Session session) => (FolderInfo)EntryInfo.Wrap(session, session.Repo.Root);
        public static FolderInfo GetFolderInfo(int id, Session session) => (FolderInfo)Entry.GetEntryInfo(id, session);
        public static FolderInfo GetFolderInfo(string path, Session session) => (FolderInfo)Entry.GetEntryInfo(path, session);
    }

    public class EntryInfo : IDisposable
    {
        internal Session session;
        internal Core.Entry entry;
        internal EntryInfo(Session session) { this.session = session; }
        internal Core.Entry E => entry ?? throw new ObnevioRepositoryException("The entry has not been created yet.", Core.ErrorCodes.InvalidOperation);
        internal Core.Repository Repo => session.Repo;
        internal Core.Session S => session.Core;

        /// <summary>Creates this entry under <paramref name="parent"/>; each kind of entry says how.</summary>
        public virtual void Create(FolderInfo parent, string name, EntryNameOption option) => throw new NotSupportedException();

        internal static EntryInfo Wrap(Session session, Core.Entry e)
        {
            if (e == null) return null;
            EntryInfo w = e.IsFolder ? new FolderInfo(session) : e.IsDocument ? new DocumentInfo(session) : (EntryInfo)new ShortcutInfo(session);
            w.entry = e;
            return w;
        }

        public Session Session => session;
        public int Id => E.Id;
        public Guid Uuid => E.Guid;
        public string Name => E.Name;
        public string Path => Repo.PathOf(E);
        public int ParentId => E.ParentId;
        public EntryType EntryType => E.IsFolder ? EntryType.Folder : E.IsDocument ? EntryType.Document : EntryType.Shortcut;
        public DateTime CreationTimeUtc => E.Created.ToUniversalTime();
        public DateTime LastModifiedTimeUtc => E.Modified.ToUniversalTime();
        public DateTime CreationTime => E.Created;
        public DateTime LastModifiedTime => E.Modified;
        public string Owner => E.OwnerName;
        public string Creator => E.CreatorName;
        public string TemplateName => E.TemplateId == 0 ? "" : Repo.GetTemplate(E.TemplateId).Name;
        public bool IsLocked => E.LockedBySession != 0;
        public string VolumeName => Repo.GetVolume(E.VolumeId).Name;

        internal static Core.EntryKind KindOf(EntryInfo e) => e is FolderInfo ? Core.EntryKind.Folder : e is DocumentInfo ? Core.EntryKind.Document : Core.EntryKind.Shortcut;

        /// <summary>
        /// The lock type is ignored here, so every lock this stub takes is the same kind. The
        /// library passes the requested lock type on to the server.
        /// </summary>
        public void Lock(LockType type) => Call.Run(() => Repo.Lock(S, E));
        public void Unlock() => Call.Run(() => Repo.Unlock(S, E));
        public void Save() => Call.Run(() => { Repo.Demand(S, E, Core.Rights.Browse); E.Modified = DateTime.Now; Repo.Release(S, E); });
        public void Delete() => Call.Run(() => Repo.Delete(S, E));
        public void Dispose() { }

        public void RenameTo(string name, EntryNameOption option) =>
            Call.Run(() => { if ((option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0) name = Repo.NameSuggestion(Repo.FindEntry(E.ParentId), name); Repo.Rename(S, E, name); });

        /// <summary>Moves the entry into the folder at <paramref name="destination"/> (a folder path), keeping its name.</summary>
        public void MoveTo(string destination, EntryNameOption option) =>
            Call.Run(() => Repo.Move(S, E, Repo.GetEntry(S, destination), null, (option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0));

        /// <summary>Copies the entry to <paramref name="path"/> (the folder path and the new name).</summary>
        public EntryInfo CopyTo(string path, EntryNameOption option) =>
            Call.Run(() =>
            {
                string folder = path.Substring(0, Math.Max(0, path.TrimEnd('\\').LastIndexOf('\\')));
                return Wrap(session, Repo.Copy(S, E, Repo.GetEntry(S, folder), EntryPath.ExtractName(path), (option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0));
            });

        public FolderInfo GetParentFolder() => E.Id == Repo.Root.Id ? null : (FolderInfo)Wrap(session, Repo.FindEntry(E.ParentId));
        public IList<int> GetShortcuts() => Repo.Search(S, "{LF:Type=S}").Where(s => s.TargetId == E.Id).Select(s => s.Id).ToList();

        public FieldValueCollection GetFieldValues() => new FieldValueCollection(this);
        public void SetFieldValues(FieldValueCollection values) => Call.Run(() => values.WriteTo(this));
        public void SetTemplate(string name) => SetTemplate(name, null, true);
        public void SetTemplate(string name, FieldValueCollection values) => SetTemplate(name, values, true);
        public void SetTemplate(string name, bool keepOldValues) => SetTemplate(name, null, keepOldValues);
        /// <summary>Assigns the template named <paramref name="name"/> (empty: none) and then writes <paramref name="values"/>.</summary>
        public void SetTemplate(string name, FieldValueCollection values, bool keepOldValues) =>
            Call.Run(() =>
            {
                Repo.SetTemplate(S, E, string.IsNullOrEmpty(name) ? 0 : Repo.GetTemplate(name).Id);
                if (!keepOldValues) foreach (string f in E.Fields.Keys.ToList()) Repo.SetField(S, E, f, null);
                values?.WriteTo(this);
            });
        public void RemoveTemplate() => SetTemplate("", null, true);
        public IList<BadFieldValue> GetBadFieldValues() => lastBadValues;
        internal List<BadFieldValue> lastBadValues = new List<BadFieldValue>();

        public EntryTagCollection GetAssignedTags() => new EntryTagCollection(E.Tags.Select(t => new EntryTag(t.Key, t.Value)));
        public void AssignTag(TagInfo tag) => AssignTag(tag, "");
        public void AssignTag(TagInfo tag, string comment) =>
            Call.Run(() => { Repo.Demand(S, E, Core.Rights.WriteMetadata); E.Tags[tag.Id] = comment ?? ""; Repo.Record(S, Core.ActivityKind.AssignTag, E); });
        public void UnassignTag(TagInfo tag) => UnassignTag(tag.Id);
        public void UnassignTag(int tagId) =>
            Call.Run(() => { Repo.Demand(S, E, Core.Rights.WriteMetadata); if (E.Tags.Remove(tagId)) Repo.Record(S, Core.ActivityKind.UnassignTag, E); });

        public EntrySecurity GetAccessControl() => new EntrySecurity(this);
        /// <summary>Writes the entry's rules, which an EntrySecurity of this stand-in changes in place: asks for the right to.</summary>
        public void SetAccessControl(EntrySecurity security) => security.Save();
        /// <summary>Undoes local changes: this stand-in writes each change through when it is made, so there are none.</summary>
        public void Reset() { }
        public IList<EntryLinkInfo> GetEntryLinks(bool includeTargets) =>
            Repo.Links.Where(l => l.SourceId == E.Id || (includeTargets && l.TargetId == E.Id)).Select(l => new EntryLinkInfo(l)).ToList();

        public void MigrateTo(string volumeName) => MigrateTo(volumeName, EntryDepth.Self);
        public void MigrateTo(string volumeName, EntryDepth depth) =>
            Call.Run(() =>
            {
                int volumeId = string.IsNullOrEmpty(volumeName) ? Repo.Volumes[0].Id : Repo.GetVolume(volumeName).Id;
                var list = new List<Core.Entry>();
                if ((depth & EntryDepth.Self) != 0 || depth == 0) list.Add(E);
                if (E.IsFolder && (depth & (EntryDepth.AllDescendants | EntryDepth.AllDescendents)) != 0) list.AddRange(Repo.Descendants(E));
                else if (E.IsFolder && (depth & EntryDepth.ChildrenOnly) != 0) list.AddRange(Repo.Children(E));
                foreach (Core.Entry x in list) x.VolumeId = volumeId;
            });
    }

    public partial class FolderInfo : EntryInfo
    {
        public FolderInfo(Session session) : base(session) { }
        public bool IsRecordFolder => E.IsRecordFolder;
        /// <summary>Creates this folder under <paramref name="parent"/>.</summary>
        public override void Create(FolderInfo parent, string name, EntryNameOption option) =>
            entry = Call.Run(() => Repo.Create(S, parent.E, name, Core.EntryKind.Folder, (option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0));
        public void Create(FolderInfo parent, string name, string volumeName, EntryNameOption option) =>
            entry = Call.Run(() => Repo.Create(S, parent.E, name, Core.EntryKind.Folder, (option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0, string.IsNullOrEmpty(volumeName) ? 0 : Repo.GetVolume(volumeName).Id));
        public string GetNameSuggestionForChild(string name) => Repo.NameSuggestion(E, name);
        public FolderStatistics GetStatistics() => GetStatistics(EntryDepth.ChildrenOnly);
        public FolderStatistics GetStatistics(EntryDepth depth)
        {
            IList<Core.Entry> list = (depth & (EntryDepth.AllDescendants | EntryDepth.AllDescendents)) != 0 ? Repo.Descendants(E) : Repo.Children(E);
            return new FolderStatistics { ChildFolderCount = list.Count(e => e.IsFolder), DocumentCount = list.Count(e => e.IsDocument), ShortcutCount = list.Count(e => e.IsShortcut) };
        }
        /// <summary>
        /// This stub migrates the entries synchronously, before it returns. The LongOperation it
        /// hands back is not tied to that work. The library instead starts the migration on the
        /// server and returns at once, while the operation is still running.
        /// </summary>
        public LongOperation MigrateToAsync(string volumeName, EntryDepth depth)
        {
            MigrateTo(volumeName, depth);
            return new LongOperation();
        }
        public FolderListing OpenFolderListing(EntryListingSettings settings) => OpenFolderListing(settings, 0);
        public FolderListing OpenFolderListing(EntryListingSettings settings, int rowsToPreload) =>
            new FolderListing(session, Repo.Children(E).Where(e => settings == null || settings.Accepts(e)).ToList(), settings);
    }

    public partial class DocumentInfo : EntryInfo
    {
        public DocumentInfo(Session session) : base(session) { }
        public override void Create(FolderInfo parent, string name, EntryNameOption option) => Create(parent, name, null, option);
        /// <summary>Creates this document under <paramref name="parent"/> in the volume named <paramref name="volumeName"/>.</summary>
        public void Create(FolderInfo parent, string name, string volumeName, EntryNameOption option) =>
            entry = Call.Run(() => Repo.Create(S, parent.E, name, Core.EntryKind.Document, (option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0, string.IsNullOrEmpty(volumeName) ? 0 : Repo.GetVolume(volumeName).Id));

        public int PageCount => E.Pages.Count;
        /// <summary>Every page of the document, 1 to <see cref="PageCount"/>.</summary>
        public PageSet AllPages { get { var all = new PageSet(); for (int p = 1; p <= E.Pages.Count; p++) all.AddPage(p); return all; } }
        public bool IsElectronicDocument => E.ElectronicFile != null;
        public long ElecDocumentSize => E.ElectronicFile?.LongLength ?? 0;
        public string Extension { get => E.Extension; set => E.Extension = value; }
        public string MimeType { get => E.MimeType; set => E.MimeType = value; }
        public bool IsCheckedOut => E.CheckedOutBySession != 0;
        public SecurityIdentifier CheckedOutBy => E.CheckedOutBySession == 0 || E.OwnerSid == null ? null : new SecurityIdentifier(E.OwnerSid);
        public bool IsUnderVersionControl => E.VersionControlled;
        public int CurrentVersion => E.Versions.Count == 0 ? 0 : E.Versions.Max(v => v.Number);
        public VersionGroup TryGetVersionGroup() => E.VersionControlled ? new VersionGroup(this) : null;
        public VersionHistory GetVersionHistory() => new VersionHistory(this);
        public void PutUnderVersionControl() => PutUnderVersionControl(null, null);
        public void PutUnderVersionControl(string comment, string[] labels) =>
            Call.Run(() =>
            {
                if (E.VersionControlled) throw new Core.RepositoryError(Core.ErrorCodes.InvalidOperation, "The document is already under version control.");
                E.VersionControlled = true;
                E.Versions.Add(new Core.VersionRecord { Number = 1, CreatorName = S.User.Name, CreatorSid = S.User.Sid, Comment = comment, Labels = labels ?? new string[0] });
                Repo.Record(S, Core.ActivityKind.Versioning, E);
            });

        /// <summary>
        /// This stub counts pages with text as location pages and pages with an image as
        /// thumbnails. It has no separate location or thumbnail data. The library counts the parts
        /// actually stored for each page.
        /// </summary>
        public DocumentStatistics GetStatistics() => new DocumentStatistics
        {
            PageCount = E.Pages.Count, ImagePageCount = E.Pages.Count(p => p.Image != null), TextPageCount = E.Pages.Count(p => !string.IsNullOrEmpty(p.Text)),
            LocationsPageCount = E.Pages.Count(p => !string.IsNullOrEmpty(p.Text)), ThumbnailCount = E.Pages.Count(p => p.Image != null)
        };

        public PageInfo GetPageInfo(int pageNumber) =>
            pageNumber >= 1 && pageNumber <= E.Pages.Count ? new PageInfo(this, E.Pages[pageNumber - 1]) : throw new ObnevioRepositoryException("Page not found: " + pageNumber, Core.ErrorCodes.PageNotFound);
        /// <summary>The watermarks of the tags assigned to this document that carry one.</summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<TagWatermark> GetTagWatermarks() =>
            Call.Run(() => E.Tags.Keys.Select(id => Repo.GetTag(id)).Where(t => t.WatermarkText.Length > 0).Select(t => new TagWatermark(t)).ToList().AsReadOnly());
        public IList<PageInfo> GetPageInfos() => E.Pages.Select(p => new PageInfo(this, p)).ToList();
        public PageInfo InsertPage(int pageNumber) =>
            Call.Run(() =>
            {
                Repo.Demand(S, E, Core.Rights.AddPage);
                var page = new Core.Page { Id = Repo.NextId() };
                E.Pages.Insert(Math.Max(0, Math.Min(pageNumber - 1, E.Pages.Count)), page);
                Repo.Record(S, Core.ActivityKind.CreatePage, E);
                return new PageInfo(this, page);
            });
        public void CopyPagesTo(IEnumerable<int> pageNumbers, DocumentInfo target, int targetPage) =>
            Call.Run(() =>
            {
                Repo.Demand(S, target.E, Core.Rights.AddPage);
                var copies = pageNumbers.Select(n => E.Pages[n - 1]).Select(p => new Core.Page { Id = Repo.NextId(), Image = p.Image, ImageExtension = p.ImageExtension, Width = p.Width, Height = p.Height, Text = p.Text }).ToList();
                target.E.Pages.InsertRange(Math.Max(0, Math.Min(targetPage - 1, target.E.Pages.Count)), copies);
            });
        public void MovePagesTo(IEnumerable<int> pageNumbers, DocumentInfo target, int targetPage) =>
            Call.Run(() =>
            {
                Repo.Demand(S, E, Core.Rights.RemovePage);
                Repo.Demand(S, target.E, Core.Rights.AddPage);
                var moving = pageNumbers.Select(n => E.Pages[n - 1]).ToList();
                E.Pages.RemoveAll(moving.Contains);
                target.E.Pages.InsertRange(Math.Max(0, Math.Min(targetPage - 1, target.E.Pages.Count)), moving);
            });

        /// <summary>Reads the electronic file; <paramref name="mimeType"/> gets its MIME type.</summary>
        public ObnevioReadStream ReadEdoc(out string mimeType)
        {
            Core.Entry e = E;
            Call.Run(() => Repo.Demand(S, e, Core.Rights.Read));
            if (e.ElectronicFile == null) throw new ObnevioRepositoryException("The document has no electronic file.", 9003);
            mimeType = e.MimeType;
            return new ObnevioReadStream(e.ElectronicFile);
        }
        /// <summary>A stream that replaces the electronic file with what is written to it when it is closed.</summary>
        public Stream WriteEdoc(string mimeTypeOrExtension, long size)
        {
            Call.Run(() => Repo.Demand(S, E, Core.Rights.WriteContent));
            Core.Entry e = E;
            return new ObnevioWriteStream(data =>
            {
                e.ElectronicFile = data;
                if (!string.IsNullOrEmpty(mimeTypeOrExtension)) { if (mimeTypeOrExtension.Contains("/")) e.MimeType = mimeTypeOrExtension; else e.Extension = mimeTypeOrExtension; }
                e.Modified = DateTime.Now;
                Repo.Record(S, Core.ActivityKind.WriteContent, e);
            });
        }
    }

    public class ShortcutInfo : EntryInfo
    {
        public ShortcutInfo(Session session) : base(session) { }
        public int TargetId => E.TargetId;
        public EntryType TargetType => Repo.FindEntry(E.TargetId)?.IsFolder == true ? EntryType.Folder : EntryType.Document;
        /// <summary>Creates this shortcut to <paramref name="target"/> under <paramref name="parent"/>.</summary>
        public void Create(FolderInfo parent, string name, EntryInfo target, EntryNameOption option) =>
            entry = Call.Run(() => Repo.Create(S, parent.E, name, Core.EntryKind.Shortcut, (option & (EntryNameOption.AutoRename | EntryNameOption.Rename)) != 0, 0, target.E.Id));
    }

    /// <summary>Reads bytes given when it was made.</summary>
    public class ObnevioReadStream : MemoryStream
    {
        internal ObnevioReadStream(byte[] data) : base(data ?? new byte[0], false) { }
    }

    /// <summary>Collects what is written and hands it to its owner when closed.</summary>
    public class ObnevioWriteStream : MemoryStream
    {
        readonly Action<byte[]> sink;
        bool done;
        internal ObnevioWriteStream(Action<byte[]> sink) { this.sink = sink; }
        protected override void Dispose(bool disposing)
        {
            if (!done) { done = true; sink(ToArray()); }
            base.Dispose(disposing);
        }
    }

    /// <summary>The field values of an entry, in order, changed here and written with <see cref="EntryInfo.SetFieldValues"/>.</summary>
    public class FieldValueCollection : IEnumerable<KeyValuePair<string, object>>
    {
        readonly List<string> names = new List<string>();
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> independent = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, int[]> rows = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
        public FieldValueCollection() { }
        internal FieldValueCollection(EntryInfo info)
        {
            Core.Entry e = info.E;
            Core.Template t = e.TemplateId == 0 ? null : info.Repo.GetTemplate(e.TemplateId);
            if (t != null) names.AddRange(t.FieldIds.Select(id => info.Repo.GetField(id).Name));
            foreach (var pair in e.Fields)
            {
                if (!names.Contains(pair.Key, StringComparer.OrdinalIgnoreCase)) { names.Add(pair.Key); independent.Add(pair.Key); }
                Core.Field f = info.Repo.GetField(pair.Key);
                values[pair.Key] = f.MultiValued ? (object)pair.Value.ToArray() : pair.Value.FirstOrDefault();
            }
        }

        public int Count => names.Count;
        public object this[string name]
        {
            get => values.TryGetValue(name, out object v) ? v : null;
            set { if (!names.Contains(name, StringComparer.OrdinalIgnoreCase)) { names.Add(name); independent.Add(name); } values[name] = value; changed.Add(name); }
        }
        public object this[int index] => this[PositionToName(index)];
        public string PositionToName(int index) => index >= 0 && index < names.Count ? names[index] : throw new ArgumentOutOfRangeException(nameof(index));
        public bool TryGetValue(string name, out object value) => values.TryGetValue(name, out value) | names.Contains(name, StringComparer.OrdinalIgnoreCase);
        public bool ContainsKey(string name) => names.Contains(name, StringComparer.OrdinalIgnoreCase);
        public void Add(string name, object value) => this[name] = value;
        public bool Remove(string name)
        {
            bool had = names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) > 0;
            values.Remove(name); changed.Add(name);
            return had;
        }
        public void AppendValues(string name, params object[] more)
        {
            object current = this[name];
            var list = current is object[] a ? a.ToList() : current == null ? new List<object>() : new List<object> { current };
            list.AddRange(more);
            this[name] = list.ToArray();
        }
        public bool IsIndependent(string name) => independent.Contains(name);
        public bool IsMultiValue(string name) => this[name] is object[];
        /// <summary>The type of a field of the collection; null for a field that the repository does not define.</summary>
        public FieldType? GetFieldType(string name, Session session) => session.Repo.FindField(name) is Core.Field f ? FieldInfo.TypeOf(f.Type) : (FieldType?)null;
        public int GetFieldGroupId(string name) => -1;
        public int GetFieldGroupId(int index) => -1;
        public List<int> GetFieldRowNumbers(int index) => rows.TryGetValue(PositionToName(index), out int[] r) ? r.ToList() : new List<int>();
        public void SetFieldRowNumbers(string name, List<int> rowNumbers) => rows[name] = rowNumbers.ToArray();
        public IEnumerable<string> Keys => names;

        /// <summary>Writes the changed values; refused values are reported together.</summary>
        internal void WriteTo(EntryInfo info)
        {
            var bad = new List<BadFieldValue>();
            foreach (string name in changed)
            {
                try
                {
                    object v = values.TryGetValue(name, out object x) && names.Contains(name, StringComparer.OrdinalIgnoreCase) ? x : null;
                    info.Repo.SetField(info.S, info.E, name, v is object[] a ? a : v == null ? null : new[] { v });
                }
                catch (Core.RepositoryError e) when (e.Code == Core.ErrorCodes.BadFieldValue || e.Code == Core.ErrorCodes.FieldNotFound)
                {
                    bad.Add(new BadFieldValue { ErrorCode = e.Code, Message = e.Message, ObjectName = name });
                }
            }
            changed.Clear();
            info.lastBadValues = bad;
            if (bad.Count > 0)
                throw new MultiStatusException(bad[0].Message, bad.Select(b => new ObnevioRepositoryException(b.Message, b.ErrorCode) { ObjectName = b.ObjectName }));
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => names.Select(n => new KeyValuePair<string, object>(n, this[n])).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BadFieldValue
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        public string ObjectName { get; set; }
    }

    public class EntryTag
    {
        internal EntryTag(int tagId, string comment) { TagId = tagId; Comment = comment; }
        public int TagId { get; }
        public string Comment { get; }
    }

    public class EntryTagCollection : List<EntryTag>
    {
        internal EntryTagCollection(IEnumerable<EntryTag> tags) : base(tags) { }
    }

    public class FolderStatistics
    {
        public int ChildFolderCount { get; internal set; }
        public int DocumentCount { get; internal set; }
        public int ShortcutCount { get; internal set; }
    }

    public class DocumentStatistics
    {
        public int PageCount { get; internal set; }
        public int ImagePageCount { get; internal set; }
        public int TextPageCount { get; internal set; }
        public int LocationsPageCount { get; internal set; }
        public int ThumbnailCount { get; internal set; }
    }

    public class VersionGroup
    {
        readonly DocumentInfo document;
        internal VersionGroup(DocumentInfo document) { this.document = document; }
        public int MaxVersion => document.CurrentVersion;
        public int GetVersionFromEntryId(int entryId, out string volumeName)
        {
            volumeName = document.VolumeName;
            return entryId == document.Id ? MaxVersion : 0;
        }
    }

    public class PageInfo
    {
        readonly DocumentInfo document;
        internal readonly Core.Page page;
        internal PageInfo(DocumentInfo document, Core.Page page) { this.document = document; this.page = page; }
        public int PageId => page.Id;
        public int PageNumber => document.E.Pages.IndexOf(page) + 1;
        public int ImageDataSize => page.Image?.Length ?? 0;
        public int TextDataSize => (page.Text ?? "").Length;
        public int ImageWidth => page.Width;
        public int ImageHeight => page.Height;
        public void Save() { document.E.Modified = DateTime.Now; }
        /// <summary>
        /// In this stub a thumbnail read returns the full page image, and TextData and Locations
        /// both return the page text. The library keeps these as distinct page parts.
        /// </summary>
        public ObnevioReadStream ReadPagePart(PagePart part) =>
            new ObnevioReadStream(part == PagePart.Image || part == PagePart.Thumbnail ? page.Image : System.Text.Encoding.UTF8.GetBytes(page.Text ?? ""));
        public Stream WritePagePart(PagePart part, int size)
        {
            Call.Run(() => document.Repo.Demand(document.S, document.E, Core.Rights.WriteContent));
            return new ObnevioWriteStream(data =>
            {
                if (part == PagePart.Image || part == PagePart.Thumbnail) page.Image = data; else page.Text = System.Text.Encoding.UTF8.GetString(data);
                document.Repo.Record(document.S, Core.ActivityKind.WritePage, document.E);
            });
        }
        public StreamReader ReadTextPagePart() => new StreamReader(ReadPagePart(PagePart.Text), System.Text.Encoding.UTF8);
        public void WriteTextPagePart(string text) =>
            Call.Run(() => { document.Repo.Demand(document.S, document.E, Core.Rights.WriteContent); page.Text = text; document.Repo.Record(document.S, Core.ActivityKind.WritePage, document.E); });
        public AnnotationBase GetAnnotation(int id) => AnnotationBase.Wrap(this, page.Annotations.FirstOrDefault(a => a.Id == id) ?? throw new ObnevioRepositoryException("Annotation not found: " + id, Core.ErrorCodes.EntryNotFound));
        public IList<AnnotationBase> GetAnnotations() => page.Annotations.Select(a => AnnotationBase.Wrap(this, a)).ToList();
        public void AddAnnotation(AnnotationBase annotation) =>
            Call.Run(() =>
            {
                document.Repo.Demand(document.S, document.E, Core.Rights.Annotate);
                annotation.annotation.Id = document.Repo.NextId();
                annotation.annotation.CreatorName = document.S.User.Name; annotation.annotation.CreatorSid = document.S.User.Sid;
                annotation.page = this;
                page.Annotations.Add(annotation.annotation);
                document.Repo.Record(document.S, Core.ActivityKind.CreateAnnotation, document.E);
            });
        public void DeleteAnnotation(int id) =>
            Call.Run(() =>
            {
                document.Repo.Demand(document.S, document.E, Core.Rights.Annotate);
                if (page.Annotations.RemoveAll(a => a.Id == id) == 0) throw new Core.RepositoryError(Core.ErrorCodes.EntryNotFound, "Annotation not found: " + id);
                document.Repo.Record(document.S, Core.ActivityKind.DeleteAnnotation, document.E);
            });
        internal Session Session => document.session;
    }

    public static class EntryLink
    {
        /// <summary>Links <paramref name="source"/> to <paramref name="target"/> with the link type <paramref name="typeId"/>.</summary>
        public static EntryLinkInfo Create(EntryInfo source, EntryInfo target, int typeId, string description, Session session) =>
            Call.Run(() =>
            {
                session.Repo.Demand(session.Core, source.E, Core.Rights.WriteMetadata);
                var link = new Core.Link { Id = session.Repo.NextId(), SourceId = source.Id, TargetId = target.Id, TypeId = typeId };
                lock (session.Repo.Sync) session.Repo.Links.Add(link);
                return new EntryLinkInfo(link);
            });
        public static void Delete(EntryLinkInfo link, Session session) => Call.Run(() => { lock (session.Repo.Sync) session.Repo.Links.Remove(link.link); });
    }

    public class EntryLinkInfo
    {
        internal Core.Link link;
        public EntryLinkInfo() { link = new Core.Link(); }
        internal EntryLinkInfo(Core.Link link) { this.link = link; }
        public int SourceId { get => link.SourceId; set => link.SourceId = value; }
        public int TargetId { get => link.TargetId; set => link.TargetId = value; }
        public int EntryLinkTypeId { get => link.TypeId; set => link.TypeId = value; }
    }

    // ---- listings

    public class EntryListingSettings
    {
        public ListingCursorType CursorType { get; set; }
        public EntryTypeFilter EntryTypeFilter { get; set; }
        public List<SystemColumn> Columns { get; } = new List<SystemColumn>();
        public List<string> FieldColumns { get; } = new List<string>();
        public void AddColumn(SystemColumn column) => Columns.Add(column);
        public void AddColumn(string fieldName) => FieldColumns.Add(fieldName);
        /// <summary>The order of the rows: each a column (a SystemColumn or a field's name) and whether it ascends, the first the strongest.</summary>
        public List<KeyValuePair<object, bool>> SortColumns { get; } = new List<KeyValuePair<object, bool>>();
        public void AddSortColumn(SystemColumn column, bool ascending) => SortColumns.Add(new KeyValuePair<object, bool>(column, ascending));
        public void AddSortColumn(string fieldName, bool ascending) => SortColumns.Add(new KeyValuePair<object, bool>(fieldName, ascending));
        public bool IncludeShortcuts { get; set; } = true;
        internal bool Accepts(Core.Entry e)
        {
            if (e.IsShortcut && !IncludeShortcuts) return false;
            // Abstracts: entries of every type.
            if (EntryTypeFilter == 0 || (EntryTypeFilter & EntryTypeFilter.Abstracts) != 0) return true;
            if (e.IsFolder) return (EntryTypeFilter & (EntryTypeFilter.Folders | EntryTypeFilter.FolderAndDocuments | EntryTypeFilter.FolderAndShortcutFolders)) != 0;
            if (e.IsDocument) return (EntryTypeFilter & (EntryTypeFilter.Documents | EntryTypeFilter.FolderAndDocuments | EntryTypeFilter.ShortcutFolderAndDocuments)) != 0;
            return (EntryTypeFilter & (EntryTypeFilter.Shortcuts | EntryTypeFilter.ShortcutFolders | EntryTypeFilter.ShortcutFolderAndDocuments | EntryTypeFilter.FolderAndShortcutFolders)) != 0;
        }
    }

    /// <summary>Rows (one-based) of entries.</summary>
    public class EntryListingBase : IDisposable
    {
        internal readonly Session session;
        internal readonly List<Core.Entry> rows;
        internal EntryListingBase(Session session, List<Core.Entry> rows, EntryListingSettings settings)
        {
            this.session = session;
            IEnumerable<Core.Entry> ordered = rows;
            // Stable sorts from the weakest column to the strongest leave the rows in the settings' order.
            foreach (KeyValuePair<object, bool> sort in Enumerable.Reverse(settings?.SortColumns ?? new List<KeyValuePair<object, bool>>()))
                ordered = sort.Value ? ordered.OrderBy(e => Datum(e, sort.Key) as IComparable) : ordered.OrderByDescending(e => Datum(e, sort.Key) as IComparable);
            this.rows = ordered.ToList();
        }
        public int RowCount => rows.Count;
        public int RowsCount => rows.Count;
        Core.Entry Row(int row) => row >= 1 && row <= rows.Count ? rows[row - 1] : throw new ObnevioRepositoryException("Row out of range: " + row, Core.ErrorCodes.OutOfRange);
        public EntryInfo GetEntryInfo(int row) => EntryInfo.Wrap(session, Row(row));
        public int GetEntryId(int row) => Row(row).Id;
        public object GetDatum(int row, SystemColumn column) => Datum(Row(row), column);
        /// <summary>The value of a column (a SystemColumn or a field's name) for the entry: null where it holds none.</summary>
        object Datum(Core.Entry e, object column)
        {
            if (column is string fieldName) return e.Fields.TryGetValue(fieldName, out List<object> v) && v.Count > 0 ? v[0] : null;
            switch ((SystemColumn)column)
            {
                case SystemColumn.ID: return e.Id;
                case SystemColumn.Name: case SystemColumn.DisplayName: case SystemColumn.DefaultName: return e.Name;
                case SystemColumn.EntryType: return e.IsFolder ? EntryType.Folder : e.IsDocument ? EntryType.Document : EntryType.Shortcut;
                // The entry's type as the client's entry type numbers it (document -2, shortcut -1, folder 0); an entry of
                // this repository is its own source.
                case SystemColumn.EntryType2: case SystemColumn.SourceRepoType: return (int)e.Kind;
                // The repository's entry flags: folder 256, record folder 64, electronic document 16.
                case SystemColumn.Flags: return (e.IsFolder ? 256 : 0) | (e.IsRecordFolder ? 64 : 0) | (e.ElectronicFile != null ? 16 : 0);
                case SystemColumn.LinkTo: return e.IsShortcut ? (object)e.TargetId : null;
                // A shortcut's target's entry type, numbered as the server objects' (document -2, folder 0): the wrapper hands it on unmapped.
                case SystemColumn.LinkType: return e.IsShortcut ? (int?)session.Repo.FindEntry(e.TargetId)?.Kind : null;
                case SystemColumn.HasChildFolders: return e.IsFolder && session.Repo.Children(e).Any(c => c.IsFolder);
                case SystemColumn.UserOrGroupRights: return (int)session.Repo.EffectiveRights(session.Core, e);
                // The folder that holds the entry; none for the root.
                case SystemColumn.Path: case SystemColumn.FullPath: return e.Id == session.Repo.Root.Id ? "" : session.Repo.PathOf(session.Repo.FindEntry(e.ParentId));
                case SystemColumn.Uuid: return e.Guid;
                case SystemColumn.TemplateName: case SystemColumn.TemplateName2: return e.TemplateId == 0 ? null : session.Repo.GetTemplate(e.TemplateId).Name;
                case SystemColumn.CreateDate: return e.Created;
                case SystemColumn.LastDate: return e.Modified;
                case SystemColumn.NumPages: return e.IsDocument ? (object)e.Pages.Count : null;
                case SystemColumn.Extension: return e.IsDocument ? e.Extension : null;
                case SystemColumn.MimeType: return e.IsDocument ? e.MimeType : null;
                default: return null;
            }
        }
        public object GetDatum(int row, string fieldName) => Datum(Row(row), fieldName);
        public string GetDatumAsString(int row, string fieldName) => Convert.ToString(GetDatum(row, fieldName));
        public string GetDatumAsString(int row, SystemColumn column) => Convert.ToString(GetDatum(row, column));
        public string GetDatumAsString(int row, int column) => GetDatumAsString(row, (SystemColumn)column);
        public void Dispose() { }
    }

    public class FolderListing : EntryListingBase { internal FolderListing(Session s, List<Core.Entry> rows, EntryListingSettings settings) : base(s, rows, settings) { } }

    // ---- rights

    /// <summary>An access rule of an entry: who, which rights, over which scope.</summary>
    public class EntryAccessRule
    {
        internal readonly Core.Ace ace;
        /// <summary>Whether the rule allows (else denies): kept apart from the rights, which may be none.</summary>
        internal readonly bool allows;
        internal EntryAccessRule(Core.Ace ace) { this.ace = ace; allows = ace.Allow != 0; }
        public EntryAccessRule(IdentityReference identity, EntryRights rights, EntryAccessScope scope, System.Security.AccessControl.AccessControlType type)
        {
            allows = type == System.Security.AccessControl.AccessControlType.Allow;
            ace = new Core.Ace { TrusteeName = identity.Value, TrusteeSid = identity.Value, Scope = (int)scope };
            if (type == System.Security.AccessControl.AccessControlType.Allow) ace.Allow = ToRights(rights); else ace.Deny = ToRights(rights);
        }
        /// <summary>A rule naming a repository account (user or group), by its SID.</summary>
        public EntryAccessRule(AccountReference account, EntryRights rights, EntryAccessScope scope, System.Security.AccessControl.AccessControlType type)
            : this(new NTAccount(account.AccountName), rights, scope, type) { ace.TrusteeSid = account.ToSecurityIdentifier().Value; }
        static Core.Rights ToRights(EntryRights r) => r == EntryRights.All ? Core.Rights.All : (Core.Rights)(int)r & Core.Rights.All;
        public IdentityReference IdentityReference => new NTAccount(ace.TrusteeName);
        /// <summary>The repository account the rule names, or null for a Windows account.</summary>
        public AccountReference AccountReference => ace.TrusteeSid != null && ace.TrusteeSid.StartsWith("S-") ? new AccountReference(ace.TrusteeName, null) : null;
        public EntryRights EntryRights => (EntryRights)(int)(ace.Allow != 0 ? ace.Allow : ace.Deny);
        public EntryAccessScope EntryAccessScope => (EntryAccessScope)ace.Scope;
        public System.Security.AccessControl.AccessControlType AccessControlType => allows ? System.Security.AccessControl.AccessControlType.Allow : System.Security.AccessControl.AccessControlType.Deny;
    }

    public class AccessRuleCollection : List<EntryAccessRule> { internal AccessRuleCollection(IEnumerable<EntryAccessRule> rules) : base(rules) { } }

    /// <summary>The access rules of a secured object.</summary>
    public abstract class ObnevioObjectSecurity
    {
        public abstract AccessRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited);
    }

    public class EntrySecurity : ObnevioObjectSecurity
    {
        readonly EntryInfo info;
        internal EntrySecurity(EntryInfo info) { this.info = info; }
        /// <summary>
        /// Both flags are ignored, so every rule in the entry's list is returned whatever is asked.
        /// In the library the flags choose whether explicit rules, inherited rules or both are
        /// returned.
        /// </summary>
        public override AccessRuleCollection GetAccessRules(bool includeExplicit, bool includeInherited) => new AccessRuleCollection(info.E.Acl.Select(a => new EntryAccessRule(a)));
        public AccessRuleCollection GetAccessRules() => GetAccessRules(true, true);
        public void AddAccessRule(EntryAccessRule rule) => info.E.Acl.Add(rule.ace);
        public void RemoveAccessRuleSpecific(EntryAccessRule rule) => info.E.Acl.Remove(rule.ace);
        /// <summary>Removes the rights of <paramref name="rule"/> from the trustee's rule of the same kind.</summary>
        public void RemoveAccessRule(EntryAccessRule rule)
        {
            foreach (Core.Ace a in Same(rule)) { a.Allow &= ~rule.ace.Allow; a.Deny &= ~rule.ace.Deny; }
            info.E.Acl.RemoveAll(a => a.Allow == 0 && a.Deny == 0);
        }
        /// <summary>Removes every rule of the trustee of the same kind.</summary>
        public void RemoveAccessRuleAll(EntryAccessRule rule) { foreach (Core.Ace a in Same(rule).ToList()) info.E.Acl.Remove(a); }
        /// <summary>Replaces every rule of the trustee with <paramref name="rule"/>.</summary>
        public void ResetAccessRule(EntryAccessRule rule) { info.E.Acl.RemoveAll(a => a.TrusteeName == rule.ace.TrusteeName); info.E.Acl.Add(rule.ace); }
        /// <summary>Replaces the trustee's rules of the same kind with <paramref name="rule"/>.</summary>
        public void SetAccessRule(EntryAccessRule rule) { RemoveAccessRuleAll(rule); info.E.Acl.Add(rule.ace); }
        IEnumerable<Core.Ace> Same(EntryAccessRule rule) =>
            info.E.Acl.Where(a => a.TrusteeName == rule.ace.TrusteeName && (a.Allow != 0) == rule.allows);
        public bool AreAccessRulesProtected => !info.E.InheritsRights;
        public void SetAccessRuleProtection(bool isProtected, bool preserveInheritance) => info.E.InheritsRights = !isProtected;
        public void Save() => Call.Run(() => info.Repo.Demand(info.S, info.E, Core.Rights.WriteEntryAccess));
    }
}
