// Stands in for the metadata and trustee classes of Obnevio.RepositoryAccess: fields, templates, tags, volumes, stamps,
// link types, users and groups, annotations and long operations, over the repository server stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obnevio.RepositoryAccess.Common;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess
{
    /// <summary>Objects read one after another from the server.</summary>
    public class ObnevioObjectReader<T> : IEnumerable<T>, IDisposable
    {
        readonly List<T> items;
        internal ObnevioObjectReader(IEnumerable<T> items) { this.items = items.ToList(); }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public static class Field
    {
        public static FieldInfo GetInfo(string name, Session session) => Call.Run(() => new FieldInfo(session, session.Repo.GetField(name)));
        public static FieldInfo GetInfo(int id, Session session) => Call.Run(() => new FieldInfo(session, session.Repo.GetField(id)));
        public static ObnevioObjectReader<FieldInfo> EnumAll(Session session) => new ObnevioObjectReader<FieldInfo>(session.Repo.Fields.Select(f => new FieldInfo(session, f)));
        /// <summary>Adds the fld set up in <paramref name="info"/> to the repository.</summary>
        public static FieldInfo Create(FieldInfo info, bool autoRename, Session session) =>
            Call.Run(() =>
            {
                Core.Field f = session.Repo.AddField(autoRename ? Unique(session, info.fld.Name) : info.fld.Name, info.fld.Type);
                f.Size = info.fld.Size; f.Required = info.fld.Required; f.MultiValued = info.fld.MultiValued;
                f.Default = info.fld.Default; f.Regex = info.fld.Regex; f.RegexError = info.fld.RegexError; f.Choices.AddRange(info.fld.Choices);
                info.fld = f; info.session = session;
                return info;
            });
        static string Unique(Session session, string name)
        {
            string n = name;
            for (int i = 2; session.Repo.Fields.Any(f => string.Equals(f.Name, n, StringComparison.OrdinalIgnoreCase)); i++) n = name + " (" + i + ")";
            return n;
        }
    }

    public class FieldInfo
    {
        internal Session session;
        internal Core.Field fld;
        public FieldInfo() { fld = new Core.Field(); }
        internal FieldInfo(Session session, Core.Field fld) { this.session = session; this.fld = fld; }
        internal static FieldType TypeOf(int type)
        {
            switch (type)
            {
                case 2: return FieldType.StringList;
                case 3: return FieldType.Double;
                case 4: return FieldType.Long;
                case 5: return FieldType.Short;
                case 6: return FieldType.Date;
                case 7: return FieldType.DateTime;
                case 8: return FieldType.Time;
                case 9: return FieldType.Blob;
                default: return FieldType.String;
            }
        }
        static int NumberOf(FieldType type)
        {
            switch (type)
            {
                case FieldType.StringList: return 2;
                case FieldType.Double: case FieldType.Dollars: return 3;
                case FieldType.Long: return 4;
                case FieldType.Short: return 5;
                case FieldType.Date: return 6;
                case FieldType.DateTime: return 7;
                case FieldType.Time: return 8;
                case FieldType.Blob: return 9;
                default: return 1;
            }
        }
        public int Id => fld.Id;
        public string Name { get => fld.Name; set => fld.Name = value; }
        public FieldType FieldType => TypeOf(fld.Type);
        public void ChangeType(FieldType type) => fld.Type = NumberOf(type);
        public int Length { get => fld.Size; set => fld.Size = value; }
        public bool IsRequired { get => fld.Required; set => fld.Required = value; }
        public bool IsMultiValue { get => fld.MultiValued; set => fld.MultiValued = value; }
        public string DefaultValue { get => fld.Default; set => fld.Default = value; }
        public string Constraint { get => fld.Regex; set => fld.Regex = value; }
        public string ConstraintError { get => fld.RegexError; set => fld.RegexError = value; }
        public string DisplayFormat { get => fld.Format; set => fld.Format = value; }
        public IList<string> GetItemList() => fld.Choices.ToList();
        public void SetItemList(IEnumerable<string> items) { fld.Choices.Clear(); fld.Choices.AddRange(items); }
        public FieldRights GetEffectiveRights() => FieldRights.Read | FieldRights.Write;
        public void Save() { }
        public void Delete() =>
            Call.Run(() => { lock (session.Repo.Sync) { session.Repo.Fields.Remove(fld); foreach (var t in session.Repo.Templates) t.FieldIds.Remove(fld.Id); } });
    }

    [Flags]
    public enum FieldRights { None = 0, Read = 1, Write = 2, CreateValue = 4, EditValue = 8 }

    public static class Template
    {
        public static TemplateInfo GetInfo(string name, Session session) => Call.Run(() => new TemplateInfo(session, session.Repo.GetTemplate(name)));
        public static TemplateInfo GetInfo(int id, Session session) => Call.Run(() => new TemplateInfo(session, session.Repo.GetTemplate(id)));
        public static ObnevioObjectReader<TemplateInfo> EnumAll(Session session) => new ObnevioObjectReader<TemplateInfo>(session.Repo.Templates.Select(t => new TemplateInfo(session, t)));
    }

    public class TemplateInfo
    {
        readonly Session session;
        internal readonly Core.Template template;
        internal TemplateInfo(Session session, Core.Template template) { this.session = session; this.template = template; }
        public int Id => template.Id;
        public string Name { get => template.Name; set => template.Name = value; }
        public string Description { get => template.Description; set => template.Description = value; }
        public int FieldCount => template.FieldIds.Count;
        public FieldInfo[] Fields => template.FieldIds.Select(id => new FieldInfo(session, session.Repo.GetField(id))).ToArray();
        public bool ContainsField(string name) => template.FieldIds.Any(id => string.Equals(session.Repo.GetField(id).Name, name, StringComparison.OrdinalIgnoreCase));
        public int GetFieldGroupId(string name) => -1;
        public void Save() { }
    }

    public static class Tag
    {
        public static TagInfo GetInfo(int id, Session session) => Call.Run(() => new TagInfo(session, session.Repo.GetTag(id)));
        public static TagInfo GetInfo(string name, Session session) => Call.Run(() => new TagInfo(session, session.Repo.GetTag(name)));
        public static ObnevioObjectReader<TagInfo> EnumAll(Session session) => new ObnevioObjectReader<TagInfo>(session.Repo.Tags.Select(t => new TagInfo(session, t)));
    }

    public class TagInfo
    {
        internal readonly Core.Tag tag;
        internal TagInfo(Session session, Core.Tag tag) { this.tag = tag; }
        public int Id => tag.Id;
        public string Name { get => tag.Name; set => tag.Name = value; }
        public string Description { get => tag.Description; set => tag.Description = value; }
        public bool IsSecure { get => tag.IsSecure; set => tag.IsSecure = value; }
        public void Save() { }
    }


    public enum WatermarkPosition { TopLeft, TopCenter, TopRight, CenterLeft, Center, CenterRight, BottomLeft, BottomCenter, BottomRight }

    /// <summary>The watermark of a tag assigned to a document.</summary>
    public class TagWatermark
    {
        internal TagWatermark(Core.Tag tag)
        {
            WatermarkText = tag.WatermarkText;
            WatermarkPosition = (WatermarkPosition)tag.WatermarkPosition;
            WatermarkTextSize = tag.WatermarkTextSize;
            WatermarkRotation = tag.WatermarkRotation;
        }
        public string WatermarkText { get; }
        public WatermarkPosition WatermarkPosition { get; }
        public int WatermarkTextSize { get; }
        public int WatermarkRotation { get; }
    }

    public static class Volume
    {
        public static VolumeInfo GetInfo(int id, Session session) => Call.Run(() => new VolumeInfo(session.Repo.GetVolume(id)));
        public static VolumeInfo GetInfo(string name, Session session) => Call.Run(() => new VolumeInfo(session.Repo.GetVolume(name)));
        public static ObnevioObjectReader<VolumeInfo> EnumAll(Session session) => new ObnevioObjectReader<VolumeInfo>(session.Repo.Volumes.Select(v => new VolumeInfo(v)));
        public static ObnevioObjectReader<VolumeInfo> EnumAll(VolumeReaderOptions options, Session session) =>
            new ObnevioObjectReader<VolumeInfo>(session.Repo.Volumes.Where(v => !v.ReadOnly).Select(v => new VolumeInfo(v)));
    }

    public class VolumeInfo
    {
        internal readonly Core.Volume volume;
        internal VolumeInfo(Core.Volume volume) { this.volume = volume; }
        public int Id => volume.Id;
        public string Name => volume.Name;
        public string LocalId => volume.UniqueId.ToString("B").ToUpperInvariant();
    }

    // ---- trustees

    public class TrusteeAttributeCollection : Dictionary<string, string>
    {
        public TrusteeAttributeCollection() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    public class TrusteeInfo
    {
        internal readonly Session session;
        internal readonly Core.Trustee trustee;
        internal TrusteeInfo(Session session, Core.Trustee trustee) { this.session = session; this.trustee = trustee; }
        public SecurityIdentifier Sid => new SecurityIdentifier(trustee.Sid);
        public string Name => trustee.Name;
        public TrusteeType TrusteeType => trustee.IsUser ? TrusteeType.LFUser : TrusteeType.Group;
        public bool ReadOnlyAccess { get => trustee.ReadOnly; set => trustee.ReadOnly = value; }
        /// <summary>The directory names of an LDAP trustee; the repository's own trustees have none.</summary>
        public string LdapFriendlyName => trustee.Attributes.TryGetValue("ldapFriendlyName", out string v) ? v : null;
        public string LdapDistinguishedName => trustee.Attributes.TryGetValue("ldapDistinguishedName", out string v) ? v : null;
        public IList<EntryTag> Tags => trustee.Tags.Select(t => new EntryTag(t, "")).ToList();
        public void AssignTag(TagInfo tag) => trustee.Tags.Add(tag.Id);
        public void UnassignTag(TagInfo tag) => trustee.Tags.Remove(tag.Id);
        public TrusteeAttributeCollection GetAttributes()
        {
            var c = new TrusteeAttributeCollection();
            foreach (var a in trustee.Attributes) c[a.Key] = a.Value;
            return c;
        }
        public void SetAttributes(TrusteeAttributeCollection attributes)
        {
            trustee.Attributes.Clear();
            foreach (var a in attributes) trustee.Attributes[a.Key] = a.Value;
        }
        public void Save() { }
    }

    public static class Trustee
    {
        public static TrusteeInfo GetInfo(AccountReference account, Session session) => GetInfo(account.ToSecurityIdentifier().Value, session);
        public static TrusteeInfo GetInfo(string name, Session session) => Call.Run(() => new TrusteeInfo(session, session.Repo.GetTrustee(name)));
        public static TrusteeInfo GetInfo(int id, Session session) => Call.Run(() => new TrusteeInfo(session, session.Repo.Trustees.ElementAtOrDefault(id - 1) ?? throw new Core.RepositoryError(Core.ErrorCodes.TrusteeNotFound, "Trustee not found: " + id)));
        public static TrusteeInfo GetInfo(SecurityIdentifier sid, Session session) => GetInfo(sid.Value, session);
    }

    public class AccountInfo
    {
        internal readonly Session session;
        internal readonly Core.Trustee trustee;
        internal AccountInfo(Session session, Core.Trustee trustee) { this.session = session; this.trustee = trustee; }
        public string Name => trustee.Name;
        public SecurityIdentifier Sid => new SecurityIdentifier(trustee.Sid);
        public TrusteeInfo GetTrusteeInfo() => new TrusteeInfo(session, trustee);
        public void Save() { }
        internal static AccountInfo Wrap(Session s, Core.Trustee t) => t.IsUser ? new UserInfo(s, t) : (AccountInfo)new GroupInfo(s, t);
    }

    public class UserInfo : AccountInfo
    {
        internal UserInfo(Session s, Core.Trustee t) : base(s, t) { }
        public bool IsDisabled { get => trustee.Disabled; set => trustee.Disabled = value; }
        public string Password { set => trustee.Password = value ?? ""; }
    }

    public class SecurityIdentifierCollection : List<SecurityIdentifier>
    {
        public SecurityIdentifierCollection() { }
        internal SecurityIdentifierCollection(IEnumerable<SecurityIdentifier> sids) : base(sids) { }
    }

    public class GroupInfo : AccountInfo
    {
        internal GroupInfo(Session s, Core.Trustee t) : base(s, t) { }
        public SecurityIdentifierCollection Members =>
            new SecurityIdentifierCollection(trustee.Members.Select(m => session.Repo.FindTrustee(m)).Where(t => t != null).Select(t => new SecurityIdentifier(t.Sid)));
        public SecurityIdentifierCollection LinkedAccounts => new SecurityIdentifierCollection();
    }

    public static class Account
    {
        public static AccountInfo GetInfo(SecurityIdentifier sid, Session session) => Call.Run(() => AccountInfo.Wrap(session, session.Repo.GetTrustee(sid.Value)));
        public static AccountInfo GetInfo(string name, Session session) => Call.Run(() => AccountInfo.Wrap(session, session.Repo.GetTrustee(name)));
        public static ObnevioObjectReader<AccountInfo> EnumUsers(Session session) => new ObnevioObjectReader<AccountInfo>(session.Repo.Trustees.Where(t => t.IsUser).Select(t => AccountInfo.Wrap(session, t)));
        public static ObnevioObjectReader<AccountInfo> EnumGroups(Session session) => new ObnevioObjectReader<AccountInfo>(session.Repo.Trustees.Where(t => !t.IsUser).Select(t => AccountInfo.Wrap(session, t)));
    }

    /// <summary>A reference to an account by name or SID.</summary>
    public class AccountReference
    {
        readonly Session session;
        readonly SecurityIdentifier sid;
        public AccountReference(SecurityIdentifier sid, Session session) { this.sid = sid; this.session = session; }
        public AccountReference(string accountName, Session session) { this.session = session; AccountName = accountName; }
        public string AccountName { get => accountName ?? session.Repo.GetTrustee(sid.Value).Name; private set => accountName = value; }
        string accountName;
        public bool IsUser => Call.Run(() => session.Repo.GetTrustee(sid?.Value ?? accountName).IsUser);
        public SecurityIdentifier ToSecurityIdentifier() => sid ?? Call.Run(() => new SecurityIdentifier(session.Repo.GetTrustee(accountName).Sid));
    }

    // ---- stamps and link types

    public static class Stamp
    {
        public static ObnevioObjectReader<StampInfo> EnumPublicStamps(Session session) => new ObnevioObjectReader<StampInfo>(session.Repo.Stamps.Where(s => s.OwnerSid == null).Select(s => new StampInfo(s)));
        public static ObnevioObjectReader<StampInfo> EnumPersonalStamps(Session session) => new ObnevioObjectReader<StampInfo>(session.Repo.Stamps.Where(s => s.OwnerSid == session.Core.User.Sid).Select(s => new StampInfo(s)));
        public static StampInfo GetInfoPublic(string name, Session session) => new StampInfo(session.Repo.Stamps.FirstOrDefault(s => s.OwnerSid == null && s.Name == name) ?? throw new ObnevioRepositoryException("Stamp not found: " + name, 9096));
        /// <summary>Adds the stamp that <paramref name="info"/> describes.</summary>
        public static StampInfo Create(StampInfo info, bool isPublic, Session session) => Create(info.Name, info.ImageData, !isPublic, session);
        public static StampInfo GetInfoPublic(int id, Session session) => new StampInfo(session.Repo.Stamps.FirstOrDefault(s => s.Id == id) ?? throw new ObnevioRepositoryException("Stamp not found: " + id, 9096));
        public static StampInfo Create(string name, byte[] image, bool personal, Session session)
        {
            var s = new Core.Stamp { Id = session.Repo.NextId(), Name = name, Image = image, OwnerSid = personal ? session.Core.User.Sid : null };
            session.Repo.Stamps.Add(s);
            return new StampInfo(s);
        }
    }

    public class StampInfo
    {
        readonly Core.Stamp stamp;
        byte[] pending;
        internal StampInfo(Core.Stamp stamp) { this.stamp = stamp; }
        public StampInfo() { stamp = new Core.Stamp(); }
        public int Id => stamp.Id;
        public string Name { get => stamp.Name; set => stamp.Name = value; }
        public byte[] ImageData { get => pending ?? stamp.Image; set => pending = value; }
        public void UpdateImageData() { if (pending != null) stamp.Image = pending; pending = null; }
        public void Save() => UpdateImageData();
    }

    public static class EntryLinkType
    {
        public static EntryLinkTypeInfo GetInfo(int id, Session session) => new EntryLinkTypeInfo(session, session.Repo.LinkTypes.FirstOrDefault(l => l.Id == id) ?? throw new ObnevioRepositoryException("Link type not found: " + id, Core.ErrorCodes.EntryNotFound));
        public static ObnevioObjectReader<EntryLinkTypeInfo> EnumAll(Session session) => new ObnevioObjectReader<EntryLinkTypeInfo>(session.Repo.LinkTypes.Select(l => new EntryLinkTypeInfo(session, l)));
    }

    public class EntryLinkTypeInfo
    {
        readonly Session session;
        readonly Core.LinkType linkType;
        internal EntryLinkTypeInfo(Session session, Core.LinkType linkType) { this.session = session; this.linkType = linkType; }
        public int Id => linkType.Id;
        public string Description { get => linkType.Description; set => linkType.Description = value; }
        public string SourceLabel { get => linkType.SourceName; set => linkType.SourceName = value; }
        public string TargetLabel { get => linkType.TargetName; set => linkType.TargetName = value; }
        public void Save() { if (linkType.Id == 0) { linkType.Id = session.Repo.NextId(); session.Repo.LinkTypes.Add(linkType); } }
        public void Delete() => session.Repo.LinkTypes.Remove(linkType);
    }

    // ---- annotations

    public class AnnotationBase
    {
        internal Core.Annotation annotation = new Core.Annotation();
        internal PageInfo page;
        protected AnnotationBase(AnnotationType type) { annotation.Type = (int)type; }
        internal static AnnotationBase Wrap(PageInfo page, Core.Annotation a)
        {
            AnnotationType t = (AnnotationType)a.Type;
            AnnotationBase w = t == AnnotationType.Note ? new NoteAnnotation() : t == AnnotationType.Text ? new TextBoxAnnotation() : t == AnnotationType.Stamp ? new StampAnnotation() : new AnnotationBase(t);
            w.annotation = a; w.page = page;
            return w;
        }
        internal T P<T>(string key, T fallback = default(T)) => annotation.Properties.TryGetValue(key, out object v) ? (T)v : fallback;
        internal void S(string key, object value) { annotation.Properties[key] = value; annotation.Modified = DateTime.Now; }
        public int ItemId => annotation.Id;
        public AnnotationType AnnotationType => (AnnotationType)annotation.Type;
        public int PageNumber => page?.PageNumber ?? 0;
        public string Comment { get => annotation.Comment; set => annotation.Comment = value; }
        public bool IsPrivate { get => annotation.IsPrivate; set => annotation.IsPrivate = value; }
        public bool IsProtected { get => annotation.Protected; set => annotation.Protected = value; }
        public DateTime Created => annotation.Created;
        public DateTime LastModified => annotation.Modified;
        public SecurityIdentifier Creator => annotation.CreatorSid == null ? null : new SecurityIdentifier(annotation.CreatorSid);
        public bool IsConnected => page != null;
        public void Save() => page?.Save();
    }

    public class HighlightAnnotation : AnnotationBase { public HighlightAnnotation() : base(AnnotationType.Highlight) { } }
    public class RedactionAnnotation : AnnotationBase { public RedactionAnnotation() : base(AnnotationType.BlackBox) { } }
    public class StrikeoutAnnotation : AnnotationBase { public StrikeoutAnnotation() : base(AnnotationType.StrikeOut) { } }
    public class UnderlineAnnotation : AnnotationBase { public UnderlineAnnotation() : base(AnnotationType.Underline) { } }
    public class AttachmentAnnotation : AnnotationBase { public AttachmentAnnotation() : base(AnnotationType.Attachment) { } }
    public class BitmapAnnotation : AnnotationBase { public BitmapAnnotation() : base(AnnotationType.Image) { } }
    public class LineAnnotation : AnnotationBase { public LineAnnotation() : base(AnnotationType.Line) { } }
    public class RectangleAnnotation : AnnotationBase { public RectangleAnnotation() : base(AnnotationType.Rectangle) { } }
    public class PolylineAnnotation : AnnotationBase { public PolylineAnnotation() : base(AnnotationType.Polygon) { } }
    public class CalloutAnnotation : AnnotationBase { public CalloutAnnotation() : base(AnnotationType.Callout) { } }
    public class FreeHandAnnotation : AnnotationBase { public FreeHandAnnotation() : base(AnnotationType.Freehand) { } }

    public class NoteAnnotation : AnnotationBase
    {
        public NoteAnnotation() : base(AnnotationType.Note) { }
        public string Text { get => annotation.Text; set { annotation.Text = value; GetHistoryList().Add(value); } }
        public bool KeepHistory { get => P<bool>("KeepHistory"); set => S("KeepHistory", value); }
        public LfColor Color { get => P("Color", LfColor.TRANSPARENT); set => S("Color", value); }
        public LfPoint Position { get => P("Position", new LfPoint()); set => S("Position", value); }
        List<string> GetHistoryList() { if (!annotation.Properties.ContainsKey("History")) annotation.Properties["History"] = new List<string>(); return (List<string>)annotation.Properties["History"]; }
        public IList<string> GetHistory() => GetHistoryList().ToList();
    }

    public class TextBoxAnnotation : AnnotationBase
    {
        public TextBoxAnnotation() : base(AnnotationType.Text) { }
        public LineStyle BorderStyle { get => P<LineStyle>("BorderStyle"); set => S("BorderStyle", value); }
        public TextDirection Direction { get => P<TextDirection>("Direction"); set => S("Direction", value); }
        public string Text { get => annotation.Text; set => annotation.Text = value; }
        public LfColor BorderColor { get => P("BorderColor", LfColor.TRANSPARENT); set => S("BorderColor", value); }
        public LfColor FillColor { get => P("FillColor", LfColor.TRANSPARENT); set => S("FillColor", value); }
        public int BorderThickness { get => P("BorderThickness", 1); set => S("BorderThickness", value); }
        public int Opacity { get => P("Opacity", 100); set => S("Opacity", value); }
        public int TextSize { get => P("TextSize", 10); set => S("TextSize", value); }
        public LfRectangle Coordinates { get => P("Coordinates", new LfRectangle()); set => S("Coordinates", value); }
    }

    public class StampAnnotation : AnnotationBase
    {
        public StampAnnotation() : base(AnnotationType.Stamp) { }
        /// <summary>A stamp annotation of <paramref name="stamp"/> for a page of <paramref name="document"/>.</summary>
        public StampAnnotation(DocumentInfo document, int pageNumber, StampInfo stamp) : this()
        {
            page = document.GetPageInfo(pageNumber);
            StampId = stamp.Id;
        }
        public AnnotationAccessType AccessType { get => P<AnnotationAccessType>("AccessType"); set => S("AccessType", value); }
        public byte[] CustomData { get => P<byte[]>("CustomData"); set => S("CustomData", value); }
        public LfPoint Position { get => P("Position", new LfPoint()); set => S("Position", value); }
        public int ZOrder { get => P<int>("ZOrder"); set => S("ZOrder", value); }
        public int StampId { get => P<int>("StampId"); set => S("StampId", value); }
        public byte[] Bitmap { get => P<byte[]>("Bitmap"); set => S("Bitmap", value); }
        public LfColor Color { get => P("Color", LfColor.TRANSPARENT); set => S("Color", value); }
        public int Opacity { get => P("Opacity", 100); set => S("Opacity", value); }
        public int Rotation { get => P<int>("Rotation"); set => S("Rotation", value); }
        public LfRectangle Coordinates { get => P("Coordinates", new LfRectangle()); set => S("Coordinates", value); }
    }

    /// <summary>An operation the server runs on its own; here they finish before they are handed out.</summary>
    public class LongOperation : IDisposable
    {
        public bool IsCompleted => true;
        public int PercentComplete => 100;
        public void Wait() { }
        public void WaitForCompletion() { }
        public void Cancel() { }
        public void Refresh() { }
        public int ErrorCode => 0;
        public bool HasLog => false;
        public int WarningCount => 0;
        public string LogFileName => string.Empty;
        public System.IO.Stream GetLogFile() => new System.IO.MemoryStream();
        public void Dispose() { }
    }
}

namespace Obnevio.RepositoryAccess.Common
{
    [Serializable]
    public struct LfColor : IEquatable<LfColor>
    {
        public bool Equals(LfColor other) => argb == other.argb;
        public override bool Equals(object obj) => obj is LfColor c && Equals(c);
        public override int GetHashCode() => argb;
        public static bool operator ==(LfColor a, LfColor b) => a.argb == b.argb;
        public static bool operator !=(LfColor a, LfColor b) => a.argb != b.argb;
        readonly int argb;
        LfColor(int argb) { this.argb = argb; }
        public static readonly LfColor TRANSPARENT = new LfColor(0);
        public static LfColor FromArgb(int argb) => new LfColor(argb);
        public int ToArgb() => argb;
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
    }

    [Serializable]
    public struct LfPoint
    {
        public LfPoint(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    [Serializable]
    public struct LfRectangle
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
    }

    /// <summary>A time of day, the value of a time field.</summary>
    public struct TimeOfDay
    {
        public TimeOfDay(TimeSpan time) { Time = time; }
        public TimeSpan Time { get; }
        public override string ToString() => new DateTime(Time.Ticks).ToString("T", System.Globalization.CultureInfo.CurrentCulture);
    }
}
