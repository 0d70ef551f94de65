// Stands in for one repository of the repository server: sessions, the entry tree and what hangs on it, rights,
// the activity journal and notifications; kept in a file that the processes of this machine share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Obnevio.RepositoryServer
{
    public sealed class Session
    {
        readonly Repository repository;
        /// <summary>A session's number is the repository's, so that the sessions of all processes differ.</summary>
        internal Session(Repository repository, Trustee user, string applicationName)
        {
            this.repository = repository; User = user; ApplicationName = applicationName; Id = repository.NextId();
        }
        public int Id { get; }
        /// <summary>The repository, as its file holds it now: the clients reach it here at each call.</summary>
        public Repository Repository { get { repository.Refresh(); return repository; } }
        public Trustee User { get; }
        public string ApplicationName { get; set; }
        public bool IsTerminated { get; private set; }
        public void Terminate() { IsTerminated = true; repository.EndSession(this); }
        internal void Check() { if (IsTerminated) throw new RepositoryError(ErrorCodes.InvalidSession, "The session has ended."); }
    }

    [Serializable]
    public sealed class Repository
    {
        readonly Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
        [NonSerialized] List<Session> sessions = new List<Session>();
        readonly List<Activity> journal = new List<Activity>();
        int nextEntryId = 1, nextId = 1;
        long nextSequence = 1;

        internal Repository(Server server, string name, string adminName, string adminPassword)
        {
            Server = server; Name = name;
            Trustees.Add(new Trustee { Name = adminName, Sid = NewSid(), IsUser = true, IsAdministrator = true, Password = adminPassword ?? "" });
            Trustees.Add(new Trustee { Name = "Everyone", Sid = "S-1-1-0", IsUser = false });
            Volumes.Add(new Volume { Id = NextId(), Name = "DEFAULT" });
            var root = new Entry { Id = nextEntryId++, Name = "", Kind = EntryKind.Folder, ParentId = 0, OwnerName = adminName, VolumeId = Volumes[0].Id };
            entries.Add(root.Id, root);
        }

        [field: NonSerialized] public Server Server { get; internal set; }
        public string Name { get; }
        public Guid Guid { get; } = Guid.NewGuid();
        public object Sync { get; } = new object();
        public List<Field> Fields { get; } = new List<Field>();
        public List<Template> Templates { get; } = new List<Template>();
        public List<Tag> Tags { get; } = new List<Tag>();
        public List<Volume> Volumes { get; } = new List<Volume>();
        public List<Trustee> Trustees { get; } = new List<Trustee>();
        public List<LinkType> LinkTypes { get; } = new List<LinkType>();
        public List<Link> Links { get; } = new List<Link>();
        public List<Stamp> Stamps { get; } = new List<Stamp>();
        public Dictionary<string, string> Options { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public List<BusinessProcess> BusinessProcesses { get; } = new List<BusinessProcess>();
        public List<BusinessProcessEntity> BusinessProcessEntities { get; } = new List<BusinessProcessEntity>();
        public List<Journal> Journals { get; } = new List<Journal>();
        public List<Certificate> Certificates { get; } = new List<Certificate>();
        public List<DocumentSignature> Signatures { get; } = new List<DocumentSignature>();
        public List<Hold> Holds { get; } = new List<Hold>();
        public List<RecordEvent> RecordEvents { get; } = new List<RecordEvent>();
        public List<Cycle> Cycles { get; } = new List<Cycle>();
        public List<RecordLocation> RecordLocations { get; } = new List<RecordLocation>();
        public List<RetentionSchedule> RetentionSchedules { get; } = new List<RetentionSchedule>();
        public List<CutoffInstruction> CutoffInstructions { get; } = new List<CutoffInstruction>();
        public Entry Root => entries[1];

        public int NextId() { using (Change()) return nextId++; }
        string NewSid() => "S-1-5-21-1000-1000-1000-" + (1000 + NextId());

        /// <summary>Read from the server's folder: no session of this process is open on it yet.</summary>
        [System.Runtime.Serialization.OnDeserialized]
        void Deserialized(System.Runtime.Serialization.StreamingContext context)
        {
            sessions = new List<Session>();
        }

        // ---- one repository for the processes of this machine

        /// <summary>The repository's file in the server's folder (null: kept in memory only) and how it was when this process
        /// last read or wrote it; this repository as it was then; the lock of the file while a change goes on.</summary>
        [NonSerialized] string file;
        [NonSerialized] DateTime fileTime;
        [NonSerialized] long fileLength;
        [NonSerialized] byte[] written;
        [NonSerialized] IDisposable fileLock;
        [NonSerialized] int changes;
        [NonSerialized] bool deleted, flushDue;
        [NonSerialized] Timer flusher;

        /// <summary>Its file was removed (the repository deleted): nothing is written any more.</summary>
        internal bool Deleted => deleted;

        /// <summary>Writes a new repository into <paramref name="path"/>.</summary>
        internal void Create(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Server.Lock(path))
            {
                if (File.Exists(path)) throw new RepositoryError(ErrorCodes.AlreadyExists, "Repository already exists: " + Name);
                lock (Sync) { file = path; Write(); }
            }
        }

        /// <summary>Reads the repository of <paramref name="path"/> (null when it is gone).</summary>
        internal static Repository Read(Server server, string path)
        {
            using (Server.Lock(path))
            {
                var info = new FileInfo(path);
                if (!info.Exists) return null;
                byte[] bytes = File.ReadAllBytes(path);
                var repository = (Repository)Deserialize(bytes);
                repository.Server = server; repository.file = path; repository.written = bytes;
                repository.fileTime = info.LastWriteTimeUtc; repository.fileLength = info.Length;
                return repository;
            }
        }

        /// <summary>
        /// Begins a change, which the result ends when disposed. The outermost change of a thread holds the repository's
        /// file under its lock: it reads the repository again if another process wrote it since, and at its end writes what
        /// changed, so that a change is kept when it is made and the other processes see it, the journal included. The client
        /// libraries make their changes of the repository's objects in it too.
        /// </summary>
        public IDisposable Change()
        {
            Monitor.Enter(Sync);
            try
            {
                if (changes++ == 0 && file != null && !deleted && !(deleted = !Directory.Exists(Path.GetDirectoryName(file))))
                {
                    fileLock = Server.Lock(file);
                    ReadIfChanged();
                }
            }
            catch
            {
                EndChange();
                throw;
            }
            return new ChangeEnd(this);
        }

        sealed class ChangeEnd : IDisposable
        {
            Repository repository;
            internal ChangeEnd(Repository repository) { this.repository = repository; }
            public void Dispose() { repository?.EndChange(); repository = null; }
        }

        void EndChange()
        {
            try
            {
                if (--changes == 0 && fileLock != null)
                    try { Write(); }
                    finally { fileLock.Dispose(); fileLock = null; }
            }
            finally
            {
                Monitor.Exit(Sync);
            }
        }

        bool FileChanged()
        {
            var info = new FileInfo(file);
            return !info.Exists || info.LastWriteTimeUtc != fileTime || info.Length != fileLength;
        }

        /// <summary>
        /// At each call of a client: reads the repository again when another process changed its file, and has what the
        /// call changes in the repository's objects directly (not through a method of this class) written soon after.
        /// </summary>
        internal void Refresh()
        {
            if (file == null || deleted) return;
            ReadAgain();
            lock (Sync)
                if (!flushDue)
                {
                    flushDue = true;
                    // A write that fails here fails again at the next change, where its client hears of it.
                    if (flusher == null) flusher = new Timer(state => { try { Flush(); } catch (Exception) { } });
                    flusher.Change(100, Timeout.Infinite);
                }
        }

        void ReadAgain()
        {
            if (file != null && !deleted && FileChanged())
                using (Change()) { }
        }

        /// <summary>Writes what this process changed in the repository's objects directly.</summary>
        internal void Flush()
        {
            lock (Sync) flushDue = false;
            if (file != null && !deleted)
                using (Change()) { }
        }

        /// <summary>Under the file's lock: takes in what the file holds if another process wrote it since.</summary>
        void ReadIfChanged()
        {
            var info = new FileInfo(file);
            if (!info.Exists) { deleted = true; return; }
            if (info.LastWriteTimeUtc == fileTime && info.Length == fileLength) return;
            var read = (Repository)Deserialize(File.ReadAllBytes(file));
            bool changedHere = !Serialize(this).SequenceEqual(written);
            if (changedHere) read.Keep(this, (Repository)Deserialize(written));
            Adopt(this, read);
            fileTime = info.LastWriteTimeUtc; fileLength = info.Length;
            // What was changed here is still to be written.
            written = changedHere ? new byte[0] : Serialize(this);
            Monitor.PulseAll(Sync);
        }

        /// <summary>Under the file's lock: writes the repository if it changed since it was read or written.</summary>
        void Write()
        {
            if (deleted) return;
            byte[] bytes = Serialize(this);
            if (written != null && bytes.SequenceEqual(written)) return;
            if (written != null && !File.Exists(file)) { deleted = true; return; }
            string temporary = file + "." + Guid.NewGuid().ToString("N");
            File.WriteAllBytes(temporary, bytes);
            if (File.Exists(file)) File.Replace(temporary, file, null); else File.Move(temporary, file);
            var info = new FileInfo(file);
            fileTime = info.LastWriteTimeUtc; fileLength = info.Length; written = bytes;
        }

        static byte[] Serialize(object o)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, o);
            return stream.ToArray();
        }

        static object Deserialize(byte[] bytes) => new BinaryFormatter().Deserialize(new MemoryStream(bytes));

        /// <summary>
        /// Puts into this repository, as read from the file, what <paramref name="mine"/> (this process's copy) changed since
        /// <paramref name="before"/> (the copy as last read or written): the objects it changed or added, less those it removed.
        /// </summary>
        void Keep(Repository mine, Repository before)
        {
            foreach (FieldInfo f in typeof(Repository).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (f.IsNotSerialized || f.Name == nameof(journal)) continue;
                if (f.GetValue(this) is IDictionary table)
                {
                    var m = (IDictionary)f.GetValue(mine); var b = (IDictionary)f.GetValue(before);
                    foreach (DictionaryEntry e in m)
                        if (!b.Contains(e.Key) || !Same(e.Value, b[e.Key])) table[e.Key] = e.Value;
                    foreach (object key in b.Keys)
                        if (!m.Contains(key)) table.Remove(key);
                }
                else if (f.GetValue(this) is IList list && !(list is Array))
                {
                    var m = ByKey((IList)f.GetValue(mine)); var b = ByKey((IList)f.GetValue(before)); var t = ByKey(list);
                    foreach (var e in m)
                        if (!b.TryGetValue(e.Key, out object was) || !Same(e.Value, was))
                        {
                            if (t.TryGetValue(e.Key, out object there)) list[list.IndexOf(there)] = e.Value; else list.Add(e.Value);
                        }
                    foreach (var e in b)
                        if (!m.ContainsKey(e.Key) && t.TryGetValue(e.Key, out object there)) list.Remove(there);
                }
            }
        }

        static bool Same(object a, object b) =>
            a is string || a is ValueType ? Equals(a, b) : a != null && b != null && Serialize(a).SequenceEqual(Serialize(b));

        /// <summary>What tells the objects of a list apart: their number, else their position.</summary>
        static object Key(object item)
        {
            Type type = item?.GetType();
            const BindingFlags instance = BindingFlags.Instance | BindingFlags.Public;
            FieldInfo key = type == null ? null : type.GetField("Id", instance) ?? type.GetField("Sid", instance) ?? type.GetField("Number", instance) ?? type.GetField("Sequence", instance);
            return key?.GetValue(item);
        }

        static Dictionary<object, object> ByKey(IList list)
        {
            var table = new Dictionary<object, object>();
            foreach (object item in list) if (Key(item) != null) table[Key(item)] = item;
            return table;
        }

        /// <summary>
        /// Gives <paramref name="held"/>, an object of this process, the state of <paramref name="read"/>, its counterpart read
        /// from the file, keeping the objects, lists and tables that clients of this process may hold.
        /// </summary>
        static object Adopt(object held, object read)
        {
            if (held == null || read == null || held.GetType() != read.GetType()) return read;
            if (ReferenceEquals(held, read) || held.GetType() == typeof(object)) return held;
            if (held is Array || held is string || held is ValueType) return read;
            if (held is IDictionary table)
            {
                var before = new Hashtable();
                foreach (DictionaryEntry e in table) before[e.Key] = e.Value;
                table.Clear();
                foreach (DictionaryEntry e in (IDictionary)read) table[e.Key] = Adopt(before[e.Key], e.Value);
                return held;
            }
            if (held is IList list)
            {
                var before = list.Cast<object>().ToList();
                var byKey = ByKey(list);
                list.Clear();
                int i = 0;
                foreach (object item in (IList)read)
                {
                    object key = Key(item), match = key != null ? (byKey.TryGetValue(key, out object m) ? m : null) : i < before.Count ? before[i] : null;
                    list.Add(Adopt(match, item));
                    i++;
                }
                return held;
            }
            if (held.GetType().Namespace != typeof(Repository).Namespace) return read;
            foreach (FieldInfo f in held.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (!f.IsNotSerialized) f.SetValue(held, Adopt(f.GetValue(held), f.GetValue(read)));
            return held;
        }

        // ---- sessions

        public Session LogIn(string userName, string password, string applicationName)
        {
            using (Change())
            {
                Trustee user = Trustees.FirstOrDefault(t => t.IsUser && string.Equals(t.Name, userName, StringComparison.OrdinalIgnoreCase));
                if (user == null || user.Disabled || user.Password != (password ?? ""))
                    throw new RepositoryError(ErrorCodes.BadAuth, "Invalid user name or password.");
                var session = new Session(this, user, applicationName);
                sessions.Add(session);
                return session;
            }
        }

        internal void EndSession(Session session)
        {
            using (Change())
            {
                sessions.Remove(session);
                foreach (Entry e in entries.Values.Where(e => e.LockedBySession == session.Id)) e.LockedBySession = 0;
            }
        }

        // ---- trustees

        public Trustee AddUser(string name, string password)
        {
            using (Change())
            {
                if (FindTrustee(name) != null) throw new RepositoryError(ErrorCodes.AlreadyExists, "Trustee already exists: " + name);
                var t = new Trustee { Name = name, Sid = NewSid(), IsUser = true, Password = password ?? "" };
                Trustees.Add(t);
                return t;
            }
        }

        public Trustee AddGroup(string name)
        {
            using (Change())
            {
                if (FindTrustee(name) != null) throw new RepositoryError(ErrorCodes.AlreadyExists, "Trustee already exists: " + name);
                var t = new Trustee { Name = name, Sid = NewSid(), IsUser = false };
                Trustees.Add(t);
                return t;
            }
        }

        public Trustee FindTrustee(string nameOrSid)
        {
            lock (Sync)
                return Trustees.FirstOrDefault(t => string.Equals(t.Name, nameOrSid, StringComparison.OrdinalIgnoreCase) || t.Sid == nameOrSid);
        }

        public Trustee GetTrustee(string nameOrSid) =>
            FindTrustee(nameOrSid) ?? throw new RepositoryError(ErrorCodes.TrusteeNotFound, "Trustee not found: " + nameOrSid);

        public IEnumerable<Trustee> GroupsOf(Trustee user)
        {
            lock (Sync)
                return Trustees.Where(g => !g.IsUser && (g.Sid == "S-1-1-0" || g.Members.Contains(user.Name, StringComparer.OrdinalIgnoreCase))).ToList();
        }

        // ---- entries

        public Entry FindEntry(int id) { lock (Sync) return entries.TryGetValue(id, out Entry e) ? e : null; }

        public Entry GetEntry(Session session, int id)
        {
            Entry e = FindEntry(id) ?? throw RepositoryError.NotFound("ID " + id);
            Demand(session, e, Rights.Browse);
            return e;
        }

        public Entry GetEntry(Session session, Guid guid)
        {
            Entry e;
            lock (Sync) e = entries.Values.FirstOrDefault(x => x.Guid == guid);
            if (e == null) throw RepositoryError.NotFound(guid.ToString());
            Demand(session, e, Rights.Browse);
            return e;
        }

        /// <summary>Finds an entry by its path of names from the root, separated by backslashes.</summary>
        public Entry GetEntry(Session session, string path)
        {
            Entry e = FindPath(path) ?? throw RepositoryError.NotFound(path);
            Demand(session, e, Rights.Browse);
            return e;
        }

        public Entry FindPath(string path)
        {
            lock (Sync)
            {
                Entry current = Root;
                foreach (string part in (path ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    current = Children(current).FirstOrDefault(c => string.Equals(c.Name, part, StringComparison.OrdinalIgnoreCase));
                    if (current == null) return null;
                }
                return current;
            }
        }

        public IList<Entry> Children(Entry folder)
        {
            lock (Sync) return entries.Values.Where(e => e.ParentId == folder.Id && e.Id != folder.Id).OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public IList<Entry> Descendants(Entry folder)
        {
            var list = new List<Entry>();
            foreach (Entry child in Children(folder))
            {
                list.Add(child);
                if (child.IsFolder) list.AddRange(Descendants(child));
            }
            return list;
        }

        public string PathOf(Entry e)
        {
            lock (Sync)
            {
                if (e.Id == Root.Id) return "\\";
                var names = new Stack<string>();
                for (Entry x = e; x != null && x.Id != Root.Id; x = FindEntry(x.ParentId)) names.Push(x.Name);
                return "\\" + string.Join("\\", names);
            }
        }

        public string NameSuggestion(Entry folder, string name)
        {
            lock (Sync)
            {
                var taken = new HashSet<string>(Children(folder).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                if (!taken.Contains(name)) return name;
                for (int i = 2; ; i++)
                    if (!taken.Contains(name + " (" + i + ")")) return name + " (" + i + ")";
            }
        }

        static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(new[] { '\\', '/', '*', '?', '"', '<', '>', '|', ':' }) >= 0)
                throw new RepositoryError(ErrorCodes.InvalidName, "Invalid entry name: '" + name + "'.");
        }

        /// <summary>Creates a folder, document or shortcut under <paramref name="parent"/>, journalled as its creation and
        /// the release that takes the creation in (<paramref name="release"/> false: a copy, journalled as such).</summary>
        public Entry Create(Session session, Entry parent, string name, EntryKind kind, bool autoRename, int volumeId = 0, int targetId = 0, bool release = true)
        {
            CheckName(name);
            using (Change())
            {
                if (parent == null || !parent.IsFolder || FindEntry(parent.Id) == null) throw RepositoryError.NotFound("parent folder");
                Demand(session, parent, kind == EntryKind.Folder ? Rights.CreateFolder : Rights.CreateDocument);
                if (autoRename) name = NameSuggestion(parent, name);
                else if (Children(parent).Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new RepositoryError(ErrorCodes.AlreadyExists, "An entry named '" + name + "' already exists.");
                var e = new Entry
                {
                    Id = nextEntryId++, Name = name, ParentId = parent.Id, Kind = kind, TargetId = targetId,
                    OwnerName = session?.User.Name, OwnerSid = session?.User.Sid, CreatorName = session?.User.Name,
                    VolumeId = volumeId != 0 ? volumeId : parent.VolumeId
                };
                entries.Add(e.Id, e);
                Record(session, ActivityKind.CreateEntry, e);
                if (release) Record(session, ActivityKind.ReleaseEntry, e).Released = new[] { ActivityKind.CreateEntry };
                return e;
            }
        }

        /// <summary>Renames an entry, journalled as a move within its folder.</summary>
        public void Rename(Session session, Entry e, string name)
        {
            CheckName(name);
            using (Change())
            {
                Demand(session, e, Rights.WriteMetadata);
                if (Children(FindEntry(e.ParentId)).Any(c => c.Id != e.Id && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new RepositoryError(ErrorCodes.AlreadyExists, "An entry named '" + name + "' already exists.");
                string oldPath = PathOf(e);
                e.Name = name; e.Modified = DateTime.Now;
                Activity a = Record(session, ActivityKind.MoveEntry, e);
                a.DestinationParentId = e.ParentId; a.Path = oldPath; a.DestinationPath = PathOf(e);
            }
        }

        /// <summary>Moves an entry into another folder, optionally under a new name.</summary>
        public void Move(Session session, Entry e, Entry destination, string newName, bool autoRename)
        {
            using (Change())
            {
                if (destination == null || !destination.IsFolder || FindEntry(destination.Id) == null) throw RepositoryError.NotFound("destination folder");
                if (e.Id == Root.Id) throw new RepositoryError(ErrorCodes.InvalidOperation, "The root folder cannot be moved.");
                for (Entry x = destination; x != null; x = x.Id == Root.Id ? null : FindEntry(x.ParentId))
                    if (x.Id == e.Id) throw new RepositoryError(ErrorCodes.InvalidOperation, "A folder cannot be moved into itself.");
                Demand(session, e, Rights.Delete);
                Demand(session, destination, e.IsFolder ? Rights.CreateFolder : Rights.CreateDocument);
                CheckLock(session, e);
                string name = string.IsNullOrEmpty(newName) ? e.Name : newName;
                CheckName(name);
                if (autoRename) name = NameSuggestion(destination, name);
                else if (Children(destination).Any(c => c.Id != e.Id && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
                    throw new RepositoryError(ErrorCodes.AlreadyExists, "An entry named '" + name + "' already exists.");
                string oldPath = PathOf(e);
                int oldParent = e.ParentId;
                e.ParentId = destination.Id; e.Name = name; e.Modified = DateTime.Now;
                Activity a = Record(session, ActivityKind.MoveEntry, e);
                a.ParentId = oldParent; a.DestinationParentId = destination.Id; a.Path = oldPath; a.DestinationPath = PathOf(e);
            }
        }

        /// <summary>Copies an entry (with its contents, and a folder with its children) into a folder.</summary>
        public Entry Copy(Session session, Entry source, Entry destination, string name, bool autoRename)
        {
            using (Change())
            {
                Demand(session, source, Rights.Read);
                Entry copy = Create(session, destination, string.IsNullOrEmpty(name) ? source.Name : name, source.Kind, autoRename, source.VolumeId, source.TargetId, false);
                copy.TemplateId = source.TemplateId;
                foreach (var f in source.Fields) copy.Fields[f.Key] = new List<object>(f.Value);
                foreach (var t in source.Tags) copy.Tags[t.Key] = t.Value;
                copy.ElectronicFile = source.ElectronicFile == null ? null : (byte[])source.ElectronicFile.Clone();
                copy.Extension = source.Extension; copy.MimeType = source.MimeType;
                foreach (Page p in source.Pages)
                    copy.Pages.Add(new Page { Id = NextId(), Image = p.Image, ImageExtension = p.ImageExtension, Width = p.Width, Height = p.Height, Text = p.Text });
                if (source.IsFolder)
                    foreach (Entry child in Children(source)) Copy(session, child, copy, child.Name, false);
                Record(session, ActivityKind.CopyEntry, copy).ParentId = source.Id;
                return copy;
            }
        }

        /// <summary>Deletes an entry, a folder with all its children, and the shortcuts to them.</summary>
        public void Delete(Session session, Entry e)
        {
            using (Change())
            {
                if (FindEntry(e.Id) == null) throw RepositoryError.NotFound("ID " + e.Id);
                if (e.Id == Root.Id) throw new RepositoryError(ErrorCodes.InvalidOperation, "The root folder cannot be deleted.");
                Demand(session, e, Rights.Delete);
                CheckLock(session, e);
                var doomed = new List<Entry> { e };
                if (e.IsFolder) doomed.AddRange(Descendants(e));
                var ids = new HashSet<int>(doomed.Select(d => d.Id));
                doomed.AddRange(entries.Values.Where(x => x.IsShortcut && ids.Contains(x.TargetId) && !ids.Contains(x.Id)));
                string path = PathOf(e);
                foreach (Entry d in doomed) entries.Remove(d.Id);
                Links.RemoveAll(l => ids.Contains(l.SourceId) || ids.Contains(l.TargetId));
                Activity a = Record(session, ActivityKind.DeleteEntry, e);
                a.Path = path;
            }
        }

        public void Lock(Session session, Entry e)
        {
            lock (Sync)
            {
                CheckLock(session, e);
                e.LockedBySession = session?.Id ?? 0;
            }
        }

        public void Unlock(Session session, Entry e)
        {
            lock (Sync) if (e.LockedBySession == (session?.Id ?? 0)) e.LockedBySession = 0;
        }

        void CheckLock(Session session, Entry e)
        {
            if (e.LockedBySession != 0 && e.LockedBySession != (session?.Id ?? 0))
                throw new RepositoryError(ErrorCodes.EntryLocked, "The entry is locked by another session.");
        }

        // ---- metadata

        public Field FindField(string name) { lock (Sync) return Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }
        public Field GetField(string name) { lock (Sync) return Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new RepositoryError(ErrorCodes.FieldNotFound, "Field not found: " + name); }
        public Field GetField(int id) { lock (Sync) return Fields.FirstOrDefault(f => f.Id == id) ?? throw new RepositoryError(ErrorCodes.FieldNotFound, "Field not found: " + id); }
        public Template GetTemplate(string name) { lock (Sync) return Templates.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new RepositoryError(ErrorCodes.TemplateNotFound, "Template not found: " + name); }
        public Template GetTemplate(int id) { lock (Sync) return Templates.FirstOrDefault(t => t.Id == id) ?? throw new RepositoryError(ErrorCodes.TemplateNotFound, "Template not found: " + id); }
        public Tag GetTag(string name) { lock (Sync) return Tags.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Tag not found: " + name); }
        public Tag GetTag(int id) { lock (Sync) return Tags.FirstOrDefault(t => t.Id == id) ?? throw new RepositoryError(ErrorCodes.EntryNotFound, "Tag not found: " + id); }
        public Volume GetVolume(string name) { lock (Sync) return Volumes.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new RepositoryError(ErrorCodes.VolumeNotFound, "Volume not found: " + name); }
        public Volume GetVolume(int id) { lock (Sync) return Volumes.FirstOrDefault(v => v.Id == id) ?? throw new RepositoryError(ErrorCodes.VolumeNotFound, "Volume not found: " + id); }

        public Field AddField(string name, int type)
        {
            using (Change())
            {
                if (Fields.Any(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))) throw new RepositoryError(ErrorCodes.AlreadyExists, "Field already exists: " + name);
                var f = new Field { Id = NextId(), Name = name, Type = type };
                Fields.Add(f);
                return f;
            }
        }

        public Template AddTemplate(string name, params string[] fieldNames)
        {
            using (Change())
            {
                if (Templates.Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))) throw new RepositoryError(ErrorCodes.AlreadyExists, "Template already exists: " + name);
                var t = new Template { Id = NextId(), Name = name };
                t.FieldIds.AddRange(fieldNames.Select(n => GetField(n).Id));
                Templates.Add(t);
                return t;
            }
        }

        public Tag AddTag(string name, bool secure)
        {
            using (Change())
            {
                var t = new Tag { Id = NextId(), Name = name, IsSecure = secure };
                Tags.Add(t);
                return t;
            }
        }

        public Volume AddVolume(string name)
        {
            using (Change())
            {
                var v = new Volume { Id = NextId(), Name = name };
                Volumes.Add(v);
                return v;
            }
        }

        /// <summary>Assigns a template (0: none); fields that the new template lacks are dropped.</summary>
        public void SetTemplate(Session session, Entry e, int templateId)
        {
            using (Change())
            {
                Demand(session, e, Rights.WriteMetadata);
                if (templateId != 0) GetTemplate(templateId);
                e.TemplateId = templateId;
                var keep = new HashSet<string>(templateId == 0 ? new string[0] : GetTemplate(templateId).FieldIds.Select(id => GetField(id).Name), StringComparer.OrdinalIgnoreCase);
                foreach (string k in e.Fields.Keys.ToList())
                    if (!keep.Contains(k)) e.Fields.Remove(k);
                e.Modified = DateTime.Now;
                Record(session, ActivityKind.AssignTemplate, e);
            }
        }

        /// <summary>Sets the values of a field after checking them against the field's type and size.</summary>
        public void SetField(Session session, Entry e, string fieldName, IEnumerable<object> values)
        {
            using (Change())
            {
                Demand(session, e, Rights.WriteMetadata);
                Field f = GetField(fieldName);
                var list = (values ?? new object[0]).Where(v => v != null && !(v is string s && s.Length == 0)).Select(v => Convert(f, v)).ToList();
                if (list.Count > 1 && !f.MultiValued) throw new RepositoryError(ErrorCodes.BadFieldValue, "Field '" + f.Name + "' holds one value.");
                if (list.Count == 0) e.Fields.Remove(f.Name); else e.Fields[f.Name] = list;
                e.Modified = DateTime.Now;
                Record(session, ActivityKind.SetFieldValue, e);
            }
        }

        /// <summary>A client's save of an entry's metadata: journals the release that takes in the template and field values
        /// set on the entry since its last release (none when nothing was set).</summary>
        public void Release(Session session, Entry e)
        {
            using (Change())
            {
                ActivityKind[] set = journal.AsEnumerable().Reverse().TakeWhile(a => a.EntryId != e.Id || a.Kind != ActivityKind.ReleaseEntry)
                    .Where(a => a.EntryId == e.Id && (a.Kind == ActivityKind.AssignTemplate || a.Kind == ActivityKind.SetFieldValue)).Select(a => a.Kind).Distinct().ToArray();
                if (set.Length > 0) Record(session, ActivityKind.ReleaseEntry, e).Released = set;
            }
        }

        static object Convert(Field f, object v)
        {
            try
            {
                var ci = System.Globalization.CultureInfo.InvariantCulture;
                switch (f.Type)
                {
                    case 3: return System.Convert.ToDecimal(v, ci);
                    case 4: return System.Convert.ToInt32(v, ci);
                    case 5: return System.Convert.ToInt16(v, ci);
                    case 6: case 7: case 8: return v is DateTime d ? d : DateTime.Parse(v.ToString(), ci);
                    case 9: return v;
                    default:
                        string s = System.Convert.ToString(v, ci);
                        if (f.Size > 0 && s.Length > f.Size) throw new RepositoryError(ErrorCodes.BadFieldValue, "Value too long for field '" + f.Name + "'.");
                        if (f.Type == 2 && f.Choices.Count > 0 && !f.Choices.Contains(s)) throw new RepositoryError(ErrorCodes.BadFieldValue, "'" + s + "' is not in the list of field '" + f.Name + "'.");
                        return s;
                }
            }
            catch (FormatException)
            {
                throw new RepositoryError(ErrorCodes.BadFieldValue, "Invalid value '" + v + "' for field '" + f.Name + "'.");
            }
            catch (OverflowException)
            {
                throw new RepositoryError(ErrorCodes.BadFieldValue, "Invalid value '" + v + "' for field '" + f.Name + "'.");
            }
        }

        // ---- security

        /// <summary>The rights a session has on an entry: administrators have all; others the union of what the entry's and
        /// its inherited entries' access entries allow their user and groups, less what they deny. With no access entries
        /// on the path, everyone has all rights.</summary>
        public Rights EffectiveRights(Session session, Entry e)
        {
            if (session == null || session.User.IsAdministrator) return Rights.All;
            lock (Sync)
            {
                var sids = new HashSet<string>(GroupsOf(session.User).Select(g => g.Sid)) { session.User.Sid };
                Rights allow = Rights.None, deny = Rights.None;
                bool any = false;
                for (Entry x = e; x != null; x = x.Id == Root.Id || !x.InheritsRights ? null : FindEntry(x.ParentId))
                {
                    foreach (Ace ace in x.Acl)
                    {
                        any = true;
                        if (!sids.Contains(ace.TrusteeSid)) continue;
                        allow |= ace.Allow; deny |= ace.Deny;
                    }
                }
                return any ? allow & ~deny : Rights.All;
            }
        }

        public void Demand(Session session, Entry e, Rights rights)
        {
            session?.Check();
            if ((EffectiveRights(session, e) & rights) != rights)
                throw new RepositoryError(ErrorCodes.AccessDenied, "Access denied.");
        }

        public bool HasPrivilege(Session session, string privilege) =>
            session.User.IsAdministrator || session.User.Privileges.Contains(privilege) || GroupsOf(session.User).Any(g => g.Privileges.Contains(privilege));

        // ---- activities and notifications

        public Activity Record(Session session, ActivityKind kind, Entry e)
        {
            using (Change())
            {
                var a = new Activity
                {
                    Sequence = nextSequence++, Kind = kind, EntryId = e.Id, EntryGuid = e.Guid, EntryKind = e.Kind, ParentId = e.ParentId,
                    Path = PathOf(e), UserName = session?.User.Name, UserSid = session?.User.Sid, SessionId = session?.Id ?? 0
                };
                journal.Add(a);
                Monitor.PulseAll(Sync);
                return a;
            }
        }

        public long LastSequence { get { lock (Sync) return nextSequence - 1; } }

        /// <summary>The activities after <paramref name="sequence"/>, oldest first.</summary>
        public IList<Activity> ActivitiesAfter(long sequence) { lock (Sync) return journal.Where(a => a.Sequence > sequence).ToList(); }

        public IList<Activity> ActivitiesOf(int entryId) { lock (Sync) return journal.Where(a => a.EntryId == entryId).ToList(); }

        /// <summary>Waits up to <paramref name="timeout"/> for the first activity after <paramref name="sequence"/> that <paramref name="match"/> accepts,
        /// made in this process or in another (its file looked at every tenth of a second).</summary>
        public Activity WaitForActivity(long sequence, Func<Activity, bool> match, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (Sync)
            {
                while (true)
                {
                    Activity a = journal.FirstOrDefault(x => x.Sequence > sequence && match(x));
                    if (a != null) return a;
                    TimeSpan left = end - DateTime.UtcNow;
                    if (file != null && left > TimeSpan.FromMilliseconds(100)) left = TimeSpan.FromMilliseconds(100);
                    if (left <= TimeSpan.Zero || !Monitor.Wait(Sync, left) && DateTime.UtcNow >= end) return journal.FirstOrDefault(x => x.Sequence > sequence && match(x));
                    ReadAgain();
                }
            }
        }

        // ---- search

        /// <summary>Runs a search command of the repository's search syntax (see <see cref="SearchCommand"/>).</summary>
        public IList<Entry> Search(Session session, string command, bool includeShortcuts = true)
        {
            var predicate = SearchCommand.Parse(command, this);
            lock (Sync)
                return entries.Values.Where(e => e.Id != Root.Id && (includeShortcuts || !e.IsShortcut) && (EffectiveRights(session, e) & Rights.Browse) != 0 && predicate(e))
                    .OrderBy(e => e.Id).ToList();
        }
    }
}
