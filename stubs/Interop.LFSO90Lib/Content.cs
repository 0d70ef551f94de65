// Stands in for the content objects of the server-object library (LFSO80Lib..LFSO90Lib): pages with images, text
// and word locations, electronic files, their read and write streams, and annotations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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
    public class ILFDocumentPages : ILFObject, IEnumerable
    {
        readonly Entry entry;
        readonly HashSet<Page> marked = new HashSet<Page>();
        internal ILFDocumentPages(Entry entry) { this.entry = entry; }
        public int Count => entry.Pages.Count;
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public LFPage this[int index] => index >= 1 && index <= entry.Pages.Count ? In(new LFPage(entry, entry.Pages[index - 1])) : throw new RepositoryError(ErrorCodes.PageNotFound, "Page not found: " + index);
        public LFPage get_Item(int index) => this[index];
        public bool IsLocked => entry.LockedBySession != 0;
        public void LockObject(Lock_Type type) => Repo.Lock(session, entry);
        public void UnlockObject() => Repo.Unlock(session, entry);

        /// <summary>Inserts a blank page at one-based <paramref name="index"/> (past the end: appends).</summary>
        public LFPage CreateNewPage(int index)
        {
            Repo.Demand(session, entry, Rights.AddPage);
            var page = new Page { Id = Repo.NextId() };
            entry.Pages.Insert(Math.Max(0, Math.Min(index - 1, entry.Pages.Count)), page);
            Repo.Record(session, ActivityKind.CreatePage, entry);
            return In(new LFPage(entry, page));
        }
        public void MarkPageByIndex(int index) => marked.Add(this[index].page);
        public int MarkedPageCount => marked.Count;
        public void RemoveMarkedPages()
        {
            Repo.Demand(session, entry, Rights.RemovePage);
            entry.Pages.RemoveAll(marked.Contains); marked.Clear();
            Repo.Record(session, ActivityKind.DeletePage, entry);
        }
        /// <summary>Copies the marked pages to <paramref name="target"/> before its one-based page <paramref name="targetIndex"/>.</summary>
        public void CopyMarkedPages(int targetIndex, object target)
        {
            Entry to = ((ILFDocumentPages)target).entry;
            Repo.Demand(session, to, Rights.AddPage);
            var copies = entry.Pages.Where(marked.Contains).Select(p => new Page { Id = Repo.NextId(), Image = p.Image, ImageExtension = p.ImageExtension, Width = p.Width, Height = p.Height, Text = p.Text }).ToList();
            to.Pages.InsertRange(Math.Max(0, Math.Min(targetIndex - 1, to.Pages.Count)), copies);
            marked.Clear();
        }
        public void MoveMarkedPages(int targetIndex, object target)
        {
            Entry to = ((ILFDocumentPages)target).entry;
            Repo.Demand(session, entry, Rights.RemovePage);
            Repo.Demand(session, to, Rights.AddPage);
            var moving = entry.Pages.Where(marked.Contains).ToList();
            entry.Pages.RemoveAll(marked.Contains);
            to.Pages.InsertRange(Math.Max(0, Math.Min(targetIndex - 1, to.Pages.Count)), moving);
            marked.Clear();
        }
        public void Update() { entry.Modified = DateTime.Now; }
        public IEnumerator GetEnumerator() => entry.Pages.Select(p => (object)In(new LFPage(entry, p))).ToList().GetEnumerator();
    }
    public class LFDocumentPages : ILFDocumentPages { internal LFDocumentPages(Entry e) : base(e) { } }

    public class ILFPage : ILFObject
    {
        internal readonly Entry entry;
        internal readonly Page page;
        internal ILFPage(Entry entry, Page page) { this.entry = entry; this.page = page; }
        public string PageID => page.Id.ToString();
        public int PageNum => entry.Pages.IndexOf(page) + 1;
        public bool IsLocked => entry.LockedBySession != 0;
        public void LockObject(Lock_Type type) => Repo.Lock(session, entry);
        public void UnlockObject() => Repo.Unlock(session, entry);
        public LFImage Image => In(new LFImage(entry, page));
        public int ImageSize => page.Image?.Length ?? 0;
        public LFText Text => In(new LFText(entry, page));
        public int TextSize => page.Text?.Length ?? 0;
        public ILFWordLocations WordLocations => In(new ILFWordLocations(page));
        public bool HasAnnotations() => page.Annotations.Count > 0;
        public int get_AnnotationCount(Annotation_Type type) => page.Annotations.Count(a => a.Type == (int)type);
        public object get_Annotation(Annotation_Type type, int index) => ILFAnnotation.Wrap(this, page.Annotations.Where(a => a.Type == (int)type).ElementAtOrDefault(index - 1) ?? throw new RepositoryError(ErrorCodes.OutOfRange, "Annotation index out of range: " + index));
        public object GetAnnotationByID(int id) => ILFAnnotation.Wrap(this, page.Annotations.FirstOrDefault(a => a.Id == id) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Annotation not found: " + id));
        public object AddAnnotation(Annotation_Type type)
        {
            Repo.Demand(session, entry, Rights.Annotate);
            var a = new Annotation { Id = Repo.NextId(), Type = (int)type, CreatorName = session?.User.Name, CreatorSid = session?.User.Sid };
            page.Annotations.Add(a);
            Repo.Record(session, ActivityKind.CreateAnnotation, entry);
            return ILFAnnotation.Wrap(this, a);
        }
        public void RemoveAnnotation(object annotation)
        {
            Repo.Demand(session, entry, Rights.Annotate);
            if (page.Annotations.Remove(((ILFAnnotation)annotation).annotation)) Repo.Record(session, ActivityKind.DeleteAnnotation, entry);
        }
        public void Update() { entry.Modified = DateTime.Now; Repo.Record(session, ActivityKind.WritePage, entry); }
    }
    public class LFPage : ILFPage { internal LFPage(Entry e, Page p) : base(e, p) { } }

    public class ILFImage : ILFObject
    {
        readonly Entry entry;
        internal readonly Page page;
        internal ILFImage(Entry entry, Page page) { this.entry = entry; this.page = page; }
        public bool IsEmpty => page.Image == null || page.Image.Length == 0;
        public int Width => page.Width;
        public int Height => page.Height;
        public int XDotsPerInch => page.DpiX;
        public int YDotsPerInch => page.DpiY;
        public LFImageWriteStream WriteStream => In(new LFImageWriteStream(entry, page));
        public LFImageReadStream ReadStream => In(new LFImageReadStream(page));
    }
    public class LFImage : ILFImage { internal LFImage(Entry e, Page p) : base(e, p) { } }

    public class ILFImageWriteStream : ILFObject
    {
        readonly Entry entry;
        readonly Page page;
        internal ILFImageWriteStream(Entry entry, Page page) { this.entry = entry; this.page = page; }
        /// <summary>Makes the image file at <paramref name="file"/> the page's image, reading its size where the format tells it.</summary>
        public void Import(string file)
        {
            Repo.Demand(session, entry, Rights.WriteContent);
            page.Image = File.ReadAllBytes(file);
            page.ImageExtension = Path.GetExtension(file).TrimStart('.');
            try
            {
                using (var ms = new MemoryStream(page.Image))
                using (var img = System.Drawing.Image.FromStream(ms))
                {
                    page.Width = img.Width; page.Height = img.Height;
                    page.DpiX = (int)img.HorizontalResolution; page.DpiY = (int)img.VerticalResolution;
                }
            }
            catch (Exception)
            {
                page.Width = page.Height = 0;
            }
            Repo.Record(session, ActivityKind.WritePage, entry);
        }
    }
    public class LFImageWriteStream : ILFImageWriteStream { internal LFImageWriteStream(Entry e, Page p) : base(e, p) { } }

    public class ILFImageReadStream : ILFObject
    {
        readonly Page page;
        internal ILFImageReadStream(Page page) { this.page = page; }
        public void Export(string file) => File.WriteAllBytes(file, page.Image ?? new byte[0]);
    }
    public class LFImageReadStream : ILFImageReadStream { internal LFImageReadStream(Page p) : base(p) { } }

    public class ILFText : ILFObject
    {
        readonly Entry entry;
        readonly Page page;
        internal ILFText(Entry entry, Page page) { this.entry = entry; this.page = page; }
        public string Text
        {
            get => page.Text ?? "";
            set { Repo.Demand(session, entry, Rights.WriteContent); page.Text = value; Repo.Record(session, ActivityKind.WritePage, entry); }
        }
        public LFTextReadStream ReadStream => In(new LFTextReadStream(() => System.Text.Encoding.Unicode.GetBytes(page.Text ?? "")));
        public LFTextWriteStream WriteStream => In(new LFTextWriteStream(entry, data => page.Text = System.Text.Encoding.Unicode.GetString(data)));
    }
    public class LFText : ILFText { internal LFText(Entry e, Page p) : base(e, p) { } }

    /// <summary>Reads bytes that the stream's owner gives.</summary>
    public class ILFReadStreamBase : ILFObject
    {
        readonly Func<byte[]> source;
        byte[] data;
        int position;
        internal Entry entry;
        internal ILFReadStreamBase(Func<byte[]> source) { this.source = source; }
        byte[] Data => data ?? (data = source() ?? new byte[0]);
        public int DataLength => Data.Length;
        public bool IsLocked => entry != null && entry.LockedBySession != 0;
        public void LockObject(Lock_Type type) { if (entry != null) Repo.Lock(session, entry); }
        public void UnlockObject() { if (entry != null) Repo.Unlock(session, entry); }
        public void Open() { data = null; position = 0; }
        public void Close() { data = null; position = 0; }
        public void Update() { }
        public void Export(string file) => File.WriteAllBytes(file, Data);
        /// <summary>The next bytes, at most <paramref name="amount"/> of them (fewer at the end).</summary>
        public object ReadData(int amount)
        {
            int n = Math.Max(0, Math.Min(amount, Data.Length - position));
            var chunk = new byte[n];
            Array.Copy(Data, position, chunk, 0, n);
            position += n;
            return chunk;
        }
        public int ReadToBuffer(ref object buffer)
        {
            var target = (byte[])buffer;
            var chunk = (byte[])ReadData(target.Length);
            Array.Copy(chunk, target, chunk.Length);
            return chunk.Length;
        }
    }

    /// <summary>Collects written bytes and hands them to the stream's owner on <see cref="Close"/>.</summary>
    public class ILFWriteStreamBase : ILFObject
    {
        readonly Action<byte[]> sink;
        internal readonly Entry entry;
        MemoryStream buffer;
        internal ILFWriteStreamBase(Entry entry, Action<byte[]> sink) { this.entry = entry; this.sink = sink; }
        public bool IsLocked => entry.LockedBySession != 0;
        public bool IsWritable => (Repo.EffectiveRights(session, entry) & Rights.WriteContent) != 0;
        public Lock_Type LockType { get; set; }
        public void LockObject(Lock_Type type) => Repo.Lock(session, entry);
        public void UnlockObject() => Repo.Unlock(session, entry);
        public void Open(long size = 0) { Repo.Demand(session, entry, Rights.WriteContent); buffer = new MemoryStream((int)Math.Max(0, size)); }
        public void Open() => Open(0);
        public void Write(object data)
        {
            if (buffer == null) Open(0);
            var bytes = data as byte[] ?? System.Text.Encoding.Unicode.GetBytes(Convert.ToString(data));
            buffer.Write(bytes, 0, bytes.Length);
        }
        public void Close()
        {
            if (buffer == null) return;
            sink(buffer.ToArray());
            buffer = null;
            entry.Modified = DateTime.Now;
            Repo.Record(session, ActivityKind.WriteContent, entry);
        }
        public void Update() => Close();
        public void Import(string file) { Open(0); Write(File.ReadAllBytes(file)); Close(); }
    }

    public class ILFTextReadStream : ILFReadStreamBase { internal ILFTextReadStream(Func<byte[]> source) : base(source) { } }
    public class LFTextReadStream : ILFTextReadStream { internal LFTextReadStream(Func<byte[]> source) : base(source) { } }
    public class ILFTextWriteStream : ILFWriteStreamBase { internal ILFTextWriteStream(Entry e, Action<byte[]> sink) : base(e, sink) { } }
    public class LFTextWriteStream : ILFTextWriteStream { internal LFTextWriteStream(Entry e, Action<byte[]> sink) : base(e, sink) { } }

    public class ILFElectFile : ILFObject
    {
        readonly Entry entry;
        internal ILFElectFile(Entry entry) { this.entry = entry; }
        public bool IsEmpty => entry.ElectronicFile == null || entry.ElectronicFile.Length == 0;
        public string Extension { get => entry.Extension; set => entry.Extension = value; }
        public string MimeType { get => entry.MimeType; set => entry.MimeType = value; }
        public LFElectFileReadStream ReadStream
        {
            get
            {
                Repo.Demand(session, entry, Rights.Read);
                return In(new LFElectFileReadStream(() => entry.ElectronicFile) { entry = entry });
            }
        }
        public LFElectFileWriteStream WriteStream => In(new LFElectFileWriteStream(entry, data => entry.ElectronicFile = data));
        public void Update() { entry.Modified = DateTime.Now; }
    }
    public class LFElectFile : ILFElectFile { internal LFElectFile(Entry e) : base(e) { } }
    public class ILFElectFileReadStream : ILFReadStreamBase { internal ILFElectFileReadStream(Func<byte[]> source) : base(source) { } }
    public class LFElectFileReadStream : ILFElectFileReadStream { internal LFElectFileReadStream(Func<byte[]> source) : base(source) { } }
    public class ILFElectFileWriteStream : ILFWriteStreamBase { internal ILFElectFileWriteStream(Entry e, Action<byte[]> sink) : base(e, sink) { } }
    public class LFElectFileWriteStream : ILFElectFileWriteStream
    {
        internal LFElectFileWriteStream(Entry e, Action<byte[]> sink) : base(e, sink) { }
        public int DataLength => entry.ElectronicFile?.Length ?? 0;
        public void Export(string file) => File.WriteAllBytes(file, entry.ElectronicFile ?? new byte[0]);
        public object ReadData(int amount) => (entry.ElectronicFile ?? new byte[0]).Take(amount).ToArray();
        public int ReadToBuffer(ref object buffer) { var target = (byte[])buffer; byte[] d = entry.ElectronicFile ?? new byte[0]; int n = Math.Min(d.Length, target.Length); Array.Copy(d, target, n); return n; }
    }

    public class ILFWordLocations : ILFObject
    {
        readonly Page page;
        internal ILFWordLocations(Page page) { this.page = page; }
        /// <summary>One rectangle per word of the page text, words laid out on one line of the page's grid.</summary>
        public LFRectStruct[] AllLocations
        {
            get
            {
                var words = System.Text.RegularExpressions.Regex.Matches(page.Text ?? "", @"\S+");
                var result = new LFRectStruct[words.Count];
                int left = 0;
                for (int i = 0; i < words.Count; i++)
                {
                    result[i] = new LFRectStruct { Left = left, Top = 0, Right = left + 8 * words[i].Length, Bottom = 12 };
                    left = result[i].Right + 8;
                }
                return result;
            }
        }
        public int Count => System.Text.RegularExpressions.Regex.Matches(page.Text ?? "", @"\S+").Count;
    }

    public struct LFRectStruct
    {
        public int Left, Top, Right, Bottom;
    }

    public class ILFRectangle : ILFObject
    {
        internal readonly Annotation annotation;
        readonly string key;
        internal ILFRectangle(Annotation annotation, string key) { this.annotation = annotation; this.key = key; }
        int Get(string part) => annotation.Properties.TryGetValue(key + "." + part, out object v) ? (int)v : 0;
        void Set(string part, int v) => annotation.Properties[key + "." + part] = v;
        public int Left { get => Get("Left"); set => Set("Left", value); }
        public int Top { get => Get("Top"); set => Set("Top", value); }
        public int Right { get => Get("Right"); set => Set("Right", value); }
        public int Bottom { get => Get("Bottom"); set => Set("Bottom", value); }
        public int Width { get => Right - Left; set => Right = Left + value; }
        public int Height { get => Bottom - Top; set => Bottom = Top + value; }
    }
    public class LFRectangle : ILFRectangle { internal LFRectangle(Annotation a, string key) : base(a, key) { } }

    public class ILFPoint : ILFObject
    {
        readonly Annotation annotation;
        readonly string key;
        internal ILFPoint(Annotation annotation, string key) { this.annotation = annotation; this.key = key; }
        int Get(string part) => annotation.Properties.TryGetValue(key + "." + part, out object v) ? (int)v : 0;
        public int x { get => Get("x"); set => annotation.Properties[key + ".x"] = value; }
        public int y { get => Get("y"); set => annotation.Properties[key + ".y"] = value; }
    }
    public class LFPoint : ILFPoint { internal LFPoint(Annotation a, string key) : base(a, key) { } }

    public class ILFAnnotation : ILFObject
    {
        internal Annotation annotation;
        internal ILFPage page;
        internal static ILFAnnotation Wrap(ILFPage page, Annotation a)
        {
            string name = Enum.GetName(typeof(Annotation_Type), (Annotation_Type)a.Type) ?? "";
            string n = name.ToLowerInvariant();
            ILFAnnotation w = n.Contains("stick") ? new LFStickyNote() : n.Contains("textbox") || n.Contains("text_box") ? new LFTextboxAnnotation()
                : n.Contains("stamp") ? new LFStampAnnotation() : n.Contains("highlight") || n.Contains("strike") || n.Contains("underline") || n.Contains("black") ? new LFLinkedAnnotation()
                : new ILFAnnotation();
            w.annotation = a; w.page = page; w.session = page.session;
            return w;
        }
        internal T P<T>(string key, T fallback = default(T)) => annotation.Properties.TryGetValue(key, out object v) ? (T)v : fallback;
        internal void S(string key, object value) { annotation.Properties[key] = value; annotation.Modified = DateTime.Now; }
        public int ID => annotation.Id;
        public Annotation_Type Type => (Annotation_Type)annotation.Type;
        public int PageNum => page.PageNum;
        public string Comment { get => annotation.Comment; set => annotation.Comment = value; }
        public bool IsPrivate { get => annotation.IsPrivate; set => annotation.IsPrivate = value; }
        public bool Protected { get => annotation.Protected; set => annotation.Protected = value; }
        public DateTime Created => annotation.Created;
        public DateTime LastModified => annotation.Modified;
        public string CreatorName => annotation.CreatorName;
        public string CreatorSID => annotation.CreatorSid;
        public uint Color { get => P<uint>("Color"); set => S("Color", value); }
        public void Update() { page.Update(); }
    }

    public class ILFStickyNote : ILFAnnotation
    {
        public bool KeepHistory { get => P<bool>("KeepHistory"); set => S("KeepHistory", value); }
        public LFPoint Position { get => In(new LFPoint(annotation, "Position")); set { S("Position.x", value.x); S("Position.y", value.y); } }
        public int Revisions => P<int>("Revisions");
        public string Text { get => annotation.Text; set { annotation.Text = value; S("Revisions", Revisions + 1); } }
    }
    public class LFStickyNote : ILFStickyNote { }

    public class ILFTextboxAnnotation : ILFAnnotation
    {
        public string Text { get => annotation.Text; set => annotation.Text = value; }
        public LFRectangle Rectangle { get => In(new LFRectangle(annotation, "Rectangle")); set { S("Rectangle.Left", value.Left); S("Rectangle.Top", value.Top); S("Rectangle.Right", value.Right); S("Rectangle.Bottom", value.Bottom); } }
        public uint FillColor { get => P<uint>("FillColor"); set => S("FillColor", value); }
        public uint LineColor { get => P<uint>("LineColor"); set => S("LineColor", value); }
        public Line_Style LineStyle { get => P<Line_Style>("LineStyle"); set => S("LineStyle", value); }
        public int Opacity { get => P("Opacity", 100); set => S("Opacity", value); }
        public int Thickness { get => P("Thickness", 1); set => S("Thickness", value); }
        public int TextSize { get => P("TextSize", 10); set => S("TextSize", value); }
        public Direction Direction { get => P<Direction>("Direction"); set => S("Direction", value); }
    }
    public class LFTextboxAnnotation : ILFTextboxAnnotation { }

    public class ILFStampAnnotation : ILFAnnotation
    {
        public LFRectangle Rectangle { get => In(new LFRectangle(annotation, "Rectangle")); }
        public int StampID { get => P<int>("StampID"); set => S("StampID", value); }
        public int Opacity { get => P("Opacity", 100); set => S("Opacity", value); }
        public uint Color { get => P<uint>("Color"); set => S("Color", value); }
        public Direction Direction { get => P<Direction>("Direction"); set => S("Direction", value); }
        public object Data => Repo.Stamps.FirstOrDefault(st => st.Id == StampID)?.Image;
    }
    public class LFStampAnnotation : ILFStampAnnotation { }

    /// <summary>An annotation tied to a run of the page text (highlight, strikeout, underline, redaction).</summary>
    public class ILFLinkedAnnotation : ILFAnnotation, IEnumerable
    {
        public IEnumerator GetEnumerator() => Enumerable.Range(1, RectangleCount).Select(i => (object)get_Rectangle(i)).ToList().GetEnumerator();
        public int Start { get => P<int>("Start"); set => S("Start", value); }
        public int End { get => P<int>("End"); set => S("End", value); }
        public int RectangleCount => P<int>("RectangleCount");
        public LFRectangle AddRectangle()
        {
            int n = RectangleCount + 1;
            S("RectangleCount", n);
            return In(new LFRectangle(annotation, "Rectangle" + n));
        }
        public LFRectangle get_Rectangle(int index) => In(new LFRectangle(annotation, "Rectangle" + index));
    }
    public class LFLinkedAnnotation : ILFLinkedAnnotation { }
}
