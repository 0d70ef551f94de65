// Stands in for the activity, notification, search and listing objects of the server-object library
// (LFSO80Lib..LFSO90Lib), read from the repository server's activity journal and search engine.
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
    public class ILFActivity : ILFObject
    {
        internal Activity activity;
        internal static ILFActivity Wrap(ILFObject owner, Activity a)
        {
            ILFActivity w;
            switch (a.Kind)
            {
                case ActivityKind.CreateEntry: w = new ILFCreateEntryActivity(); break;
                case ActivityKind.CopyEntry: w = new ILFCopyEntryActivity(); break;
                case ActivityKind.MoveEntry: w = new ILFMoveEntryActivity(); break;
                case ActivityKind.DeleteEntry: w = new ILFDeleteEntryActivity(); break;
                case ActivityKind.ReleaseEntry: w = new ILFReleaseEntryActivity(); break;
                case ActivityKind.RestoreEntry: w = new ILFRestoreEntryActivity(); break;
                case ActivityKind.Versioning: w = new ILFVersioningActivity(); break;
                default: w = new ILFActivity(); break;
            }
            w.activity = a; w.session = owner.session;
            return w;
        }
        public Activity_Type Type => TypeOf(activity.Kind);
        internal static Activity_Type TypeOf(ActivityKind kind)
        {
            switch (kind)
            {
                case ActivityKind.CreateEntry: return Activity_Type.CreateEntry;
                case ActivityKind.CopyEntry: return Activity_Type.CopyEntry;
                case ActivityKind.MoveEntry: return Activity_Type.MoveEntry;
                case ActivityKind.DeleteEntry: return Activity_Type.DeleteEntry;
                case ActivityKind.ReleaseEntry: return Activity_Type.ReleaseEntry;
                case ActivityKind.RestoreEntry: return Activity_Type.RestoreEntry;
                case ActivityKind.SetFieldValue: return Activity_Type.SetTemplateFieldValue;
                case ActivityKind.AssignTemplate: return Activity_Type.AssignTemplate;
                case ActivityKind.AssignTag: return Activity_Type.AssignTag;
                case ActivityKind.UnassignTag: return Activity_Type.UnassignTag;
                case ActivityKind.WriteContent: return Activity_Type.WriteEdoc;
                case ActivityKind.WritePage: return Activity_Type.WritePage;
                case ActivityKind.CreatePage: return Activity_Type.CreatePage;
                case ActivityKind.DeletePage: return Activity_Type.DeletePage;
                case ActivityKind.CreateAnnotation: return Activity_Type.CreateAnnotation;
                case ActivityKind.DeleteAnnotation: return Activity_Type.DeleteAnnotation;
                case ActivityKind.ModifyAnnotation: return Activity_Type.ModifyAnnotation;
                case ActivityKind.ModifyOption: return Activity_Type.ModifyDatabaseOption;
                case ActivityKind.ModifyField: return Activity_Type.ModifyTemplateField;
                case ActivityKind.DeleteField: return Activity_Type.DeleteTemplateField;
                default: return Activity_Type.Unknown;
            }
        }
        public int SequenceNumber => (int)activity.Sequence;
        public string UserName => activity.UserName;
        public string SID => activity.UserSid;
        internal ILFEntry WrapEntry(int id) { Entry e = Repo.FindEntry(id); return e == null ? null : In(new ILFDatabase(null, Repo)).Wrap(e); }
        public int EntryID => activity.EntryId;
        public string EntryGUID => activity.EntryGuid.ToString("B").ToUpperInvariant();
        public string EntryPath => activity.Path;
        public Entry_Type EntryType => (Entry_Type)(int)activity.EntryKind;
        public ILFEntry Entry => WrapEntry(activity.EntryId);
    }

    public class ILFCreateEntryActivity : ILFActivity { public bool IsLocked => Repo.FindEntry(activity.EntryId)?.LockedBySession > 0; }
    public class ILFReleaseEntryActivity : ILFActivity
    {
        /// <summary>The activities that the release took in, as flags: an activity type n is bit n - 1.</summary>
        public uint Activities => Released.Aggregate(0u, (m, k) => m | 1u << ((int)TypeOf(k) - 1));
        public bool IsVersionControlled => Repo.FindEntry(activity.EntryId)?.VersionControlled ?? false;
        public bool get_HasActivity(Activity_Type type) => Type == type || Released.Any(k => TypeOf(k) == type);
        IEnumerable<ActivityKind> Released => activity.Released ?? Enumerable.Empty<ActivityKind>();
    }
    public class ILFRestoreEntryActivity : ILFActivity { }
    public class ILFVersioningActivity : ILFActivity
    {
        public int Version => Repo.FindEntry(activity.EntryId)?.Versions.Count ?? 0;
        public int VersioningAction => 0;
    }
    public class ILFCreateDocumentSignatureActivity : ILFActivity { public int SignatureID => 0; }
    public class ILFCopyEntryActivity : ILFActivity
    {
        public int SourceEntryID => activity.ParentId;
        public string SourceEntryGUID => (Repo.FindEntry(activity.ParentId)?.Guid ?? Guid.Empty).ToString("B").ToUpperInvariant();
        public string SourceEntryPath => Repo.FindEntry(activity.ParentId) is Entry e ? Repo.PathOf(e) : null;
        public object SourceEntry => WrapEntry(activity.ParentId);
        public int DestEntryID => activity.EntryId;
        public string DestEntryGUID => EntryGUID;
        public string DestEntryPath => activity.Path;
        public object DestEntry => Entry;
    }
    public class ILFMoveEntryActivity : ILFActivity
    {
        public int SourceParentID => activity.ParentId;
        public int DestParentID => activity.DestinationParentId;
        public string SourceEntryPath => activity.Path;
        public string DestEntryPath => activity.DestinationPath;
    }
    public class ILFDeleteEntryActivity : ILFActivity
    {
        public int ParentID => activity.ParentId;
        public string ParentGUID => (Repo.FindEntry(activity.ParentId)?.Guid ?? Guid.Empty).ToString("B").ToUpperInvariant();
        public string ParentPath => Repo.FindEntry(activity.ParentId) is Entry e ? Repo.PathOf(e) : null;
        public object Parent => WrapEntry(activity.ParentId);
        public int TargetID => activity.EntryId;
        public object Target => Entry;
    }

    public class ILFActivityStream : ILFObject
    {
        readonly Queue<Activity> pending;
        internal ILFActivityStream(IEnumerable<Activity> activities) { pending = new Queue<Activity>(activities); }
        public bool Eof => pending.Count == 0;
        public ILFActivity Next => pending.Count == 0 ? null : ILFActivity.Wrap(this, pending.Dequeue());
    }

    public class ILFNotification : ILFObject
    {
        internal Activity activity;
        public int SequenceNumber => (int)activity.Sequence;
        public ILFActivity Activity => ILFActivity.Wrap(this, activity);
    }
    public class LFNotification : ILFNotification { }

    /// <summary>Hands out, one by one, the activities after the connection that match a subscription.</summary>
    public class ILFNotificationManager : ILFObject
    {
        sealed class Subscription { public int Id; public Subscription_Type Type; public int EntryId; public Notification_Subscription Mask; public Notification_Flag Flags; }
        readonly List<Subscription> subscriptions = new List<Subscription>();
        long lastSequence;
        bool connected;
        int nextId = 1;
        public void Connect() { connected = true; lastSequence = Repo.LastSequence; }
        public void Disconnect() { connected = false; }
        public int SubscribeNotification(Subscription_Type type, object entry, Notification_Subscription mask, Notification_Flag flags)
        {
            if (!connected) Connect();
            var s = new Subscription { Id = nextId++, Type = type, EntryId = (entry as ILFEntry)?.ID ?? 0, Mask = mask, Flags = flags };
            subscriptions.Add(s);
            return s.Id;
        }
        public int SubscribeNotification(Subscription_Type type, object entry, Notification_Subscription mask) => SubscribeNotification(type, entry, mask, default(Notification_Flag));
        public void UnsubscribeNotification(int id) => subscriptions.RemoveAll(s => s.Id == id);

        bool Matches(Activity a)
        {
            foreach (Subscription s in subscriptions)
            {
                string flags = s.Flags.ToString().ToLowerInvariant();
                if (flags.Contains("other") && a.SessionId == session.Id) continue;
                string kind = s.Type.ToString().ToLowerInvariant();
                bool byEntry = kind.Contains("entry") && !kind.Contains("all");
                bool byChildren = kind.Contains("child");
                if (byEntry && a.EntryId != s.EntryId) continue;
                if (byChildren && a.ParentId != s.EntryId && a.DestinationParentId != s.EntryId) continue;
                return true;
            }
            return false;
        }

        /// <summary>The next matching activity, waiting up to <paramref name="timeoutMilliseconds"/>; null if none came.</summary>
        public LFNotification WaitGetNotification(int timeoutMilliseconds)
        {
            Activity a = Repo.WaitForActivity(lastSequence, Matches, TimeSpan.FromMilliseconds(Math.Max(0, timeoutMilliseconds)));
            if (a == null) return null;
            lastSequence = a.Sequence;
            return In(new LFNotification { activity = a });
        }
    }
    public class LFNotificationManager : ILFNotificationManager { }

    public class ILFSearchHit : ILFObject
    {
        internal ILFEntry entry;
        public ILFEntry Entry => entry;
    }

    public class ILFSearch : ILFObject
    {
        readonly ILFDatabase database;
        IList<Entry> hits;
        Exception error;
        internal ILFSearch(ILFDatabase database) { this.database = database; }
        public string Command { get; set; }
        public string DateFormat { get; set; }
        public string ComparisonCollation { get; set; }
        public int FullTextSearchLimit { get; set; }
        public int Timeout { get; set; }
        public bool EnableStemming { get; set; }
        public bool IncludeShortcut { get; set; } = true;
        public Fuzzy_Type Fuzzy { get; set; }
        public int FuzzyPercent { get; set; }
        public int FuzzyLetterNum { get; set; }
        public Search_Status SearchStatus { get; private set; } = Search_Status.SrchStatusNoSearch;

        public void BeginSearch(bool waitUntilFinished)
        {
            try
            {
                hits = Repo.Search(session, Command, IncludeShortcut);
                SearchStatus = Search_Status.SrchStatusCompleted;
            }
            catch (RepositoryError e)
            {
                error = e;
                SearchStatus = Search_Status.SrchStatusFailure;
            }
        }
        public Search_Status UpdateSearchStatus() => SearchStatus;
        public void ThrowLastError() { if (error != null) throw error; }
        public void Cancel() { SearchStatus = Search_Status.SrchStatusNoSearch; }
        public int HitCount => hits?.Count ?? 0;
        public ILFCollection GetSearchHits() =>
            new ILFCollection((hits ?? new List<Entry>()).Select(e => (object)In(new ILFSearchHit { entry = database.Wrap(e) })));
        public ILFSearchResultListing GetSearchResultListing(object listingParams, int rows) =>
            In(new ILFSearchResultListing((hits ?? new List<Entry>()).Take(rows > 0 ? rows : int.MaxValue).ToList(), listingParams as ILFEntryListingParams, database));
        public override void Dispose() { hits = null; }
    }

    /// <summary>A query of the repository's query language: only "SELECT [columns] FROM ENTRY [WHERE search]" forms, the
    /// condition in the search syntax.</summary>
    public class ILFQuery : ILFObject
    {
        readonly ILFDatabase database;
        List<Entry> rows;
        Exception error;
        internal ILFQuery(ILFDatabase database) { this.database = database; }
        public string Command { get; set; }
        public Search_Status SearchStatus { get; private set; } = Search_Status.SrchStatusNoSearch;
        public void BeginSearch(bool wait)
        {
            try
            {
                var m = System.Text.RegularExpressions.Regex.Match(Command ?? "", @"^\s*SELECT\s+.+?\s+FROM\s+\w+(?:\s+WHERE\s+(.+))?\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                if (!m.Success) throw new RepositoryError(ErrorCodes.InvalidOperation, "Unsupported query: " + Command);
                rows = Repo.Search(session, m.Groups[1].Success ? m.Groups[1].Value : "{LF:Name=\"*\"}").ToList();
                SearchStatus = Search_Status.SrchStatusCompleted;
            }
            catch (RepositoryError e)
            {
                error = e;
                SearchStatus = Search_Status.SrchStatusFailure;
            }
        }
        public Search_Status UpdateSearchStatus() => SearchStatus;
        public void ThrowLastError() { if (error != null) throw error; }
        public ILFQueryResult GetResult() => In(new ILFQueryResult(rows ?? new List<Entry>(), database));
        public override void Dispose() { rows = null; }
    }

    public class ILFQueryColumn : ILFObject
    {
        internal object value;
        public string Name { get; internal set; }
        public int Int => Convert.ToInt32(value);
        public string String => Convert.ToString(value);
        public object Value => value;
    }

    public class ILFQueryResult : ILFObject
    {
        readonly List<Entry> rows;
        int row = -1;
        internal ILFQueryResult(List<Entry> rows, ILFDatabase database) { this.rows = rows; }
        public int ColumnCount => 2;
        public bool Next() => ++row < rows.Count;
        public ILFQueryColumn GetColumnByIndex(int index)
        {
            Entry e = rows[row];
            return In(index <= 1 ? new ILFQueryColumn { Name = "id", value = e.Id } : new ILFQueryColumn { Name = "name", value = e.Name });
        }
    }

    public class ILFEntryListingParams : ILFObject
    {
        internal readonly List<object> columns = new List<object>();
        internal readonly List<KeyValuePair<object, Sort_Direction>> sort = new List<KeyValuePair<object, Sort_Direction>>();
        public bool IncludeShortcuts { get; set; } = true;
        public bool OmitOldVersions { get; set; }
        public bool GroupByEType { get; set; }
        public Entry_Filter TocTypeFilter { get; set; }
        public void AddStandardColumn(Column_Type column) => columns.Add(column);
        public void AddTemplateFieldColumn(string field) => columns.Add(field);
        public int SortColumnCount => sort.Count;
        public void AddColumnTypeToSortBy(Column_Type column, Sort_Direction direction) => sort.Add(new KeyValuePair<object, Sort_Direction>(column, direction));
        public void AddTemplateFieldToSortBy(string field, Sort_Direction direction) => sort.Add(new KeyValuePair<object, Sort_Direction>(field, direction));
        public void SetColumnTypeToSortBy(int index, Column_Type column, Sort_Direction direction) => sort[index - 1] = new KeyValuePair<object, Sort_Direction>(column, direction);
        public void SetTemplateFieldToSortBy(int index, string field, Sort_Direction direction) => sort[index - 1] = new KeyValuePair<object, Sort_Direction>(field, direction);
        public void set_ColumnTypeToSortBy(int index, Column_Type column, Sort_Direction direction) => SetColumnTypeToSortBy(index, column, direction);
        public void set_TemplateFieldToSortBy(int index, string field, Sort_Direction direction) => SetTemplateFieldToSortBy(index, field, direction);
        /// <summary>The 8.0 form: one sort column, replacing any set before.</summary>
        public void set_ColumnTypeToSortBy(Column_Type column, Sort_Direction direction) { sort.Clear(); AddColumnTypeToSortBy(column, direction); }
        public void set_TemplateFieldToSortBy(string field, Sort_Direction direction) { sort.Clear(); AddTemplateFieldToSortBy(field, direction); }
        public void RemoveSortColumn(int index) => sort.RemoveAt(index - 1);
        public void ClearSortColumns() => sort.Clear();
#if LFSO90
        public void GetSortColumnAndDirection(int index, ref object column, ref Sort_Direction direction)
#else
        public void GetSortColumnAndDirection(int index, out object column, out Sort_Direction direction)
#endif
        {
            column = sort[index - 1].Key; direction = sort[index - 1].Value;
        }
    }
    public class LFEntryListingParams : ILFEntryListingParams { }
    public class LFEntryListingParamsClass : LFEntryListingParams { }
    public class ILFSearchListingParams : ILFEntryListingParams { }
    public class LFSearchListingParams : ILFSearchListingParams { }
    public class LFSearchListingParamsClass : LFSearchListingParams { }

    /// <summary>Rows of entries (one-based) with standard columns and field values.</summary>
    /// <summary>The listing of a search's hits; each row also gives its entry.</summary>
    public class ILFSearchResultListing : ILFEntryListing
    {
        readonly ILFDatabase database;
        internal ILFSearchResultListing(List<Entry> rows, ILFEntryListingParams listingParams, ILFDatabase database) : base(rows, listingParams) { this.database = database; }
        public ILFEntry get_Entry(int row) => database.Wrap(Row(row));
    }

    public class ILFEntryListing : ILFObject
    {
        readonly List<Entry> rows;
        readonly ILFEntryListingParams listingParams;
        internal ILFEntryListing(List<Entry> rows, ILFEntryListingParams listingParams)
        {
            this.listingParams = listingParams;
            IEnumerable<Entry> list = rows;
            if (listingParams != null && !listingParams.IncludeShortcuts) list = list.Where(e => !e.IsShortcut);
            if (listingParams != null)
                foreach (var s in Enumerable.Reverse(listingParams.sort))
                {
                    var key = s.Key;
                    bool desc = s.Value.ToString().ToLowerInvariant().Contains("desc") || s.Value.ToString() == "above";
                    list = desc ? list.OrderByDescending(e => Datum(e, key) as IComparable) : list.OrderBy(e => Datum(e, key) as IComparable);
                }
            if (listingParams != null && listingParams.GroupByEType) list = list.OrderBy(e => e.Kind == EntryKind.Folder ? 0 : 1);
            this.rows = list.ToList();
        }
        public int RowCount => rows.Count;
        internal Entry Row(int row) => row >= 1 && row <= rows.Count ? rows[row - 1] : throw new RepositoryError(ErrorCodes.OutOfRange, "Row out of range: " + row);

        object Datum(Entry e, object column)
        {
            if (column is string field)
                return e.Fields.TryGetValue(field, out List<object> v) && v.Count > 0 ? v[0] : null;
            switch (Convert.ToInt32(column))
            {
                case 1: return e.Id;
                case 2: return e.Name;
                case 4: return e.TemplateId == 0 ? "" : Repo.GetTemplate(e.TemplateId).Name;
                case 5: return Repo.GetVolume(e.VolumeId).Name;
                case 6: return e.TargetId;
                case 8: return e.Created;
                case 9: return e.Modified;
                case 10: return e.Pages.Count;
                case 12: return e.MimeType;
                case 13: return e.Extension;
                case 15: return e.IsShortcut ? (int?)Repo.FindEntry(e.TargetId)?.Kind : null;
                case 26: return e.VolumeId;
                case 27: return e.TemplateId;
                case 36: return e.Id == Repo.Root.Id ? "" : Repo.PathOf(Repo.FindEntry(e.ParentId));
                case 39: return (int)e.Kind;
                case 51: return e.Guid.ToString("B").ToUpperInvariant();
                default: return (int)e.Kind == Convert.ToInt32(column) ? (object)e.Kind : null;
            }
        }
        public object get_DatumByColType(int row, Column_Type column) => Datum(Row(row), column);
        public string get_DatumByColTypeAsString(int row, Column_Type column) => Convert.ToString(get_DatumByColType(row, column));
        public object get_DatumByTemplateField(int row, string field) => Datum(Row(row), field);
        public string get_DatumByTemplateFieldAsString(int row, string field) => Convert.ToString(get_DatumByTemplateField(row, field));
        public string get_DatumAsString(int row, int column) =>
            Convert.ToString(listingParams != null && column >= 1 && column <= listingParams.columns.Count ? Datum(Row(row), listingParams.columns[column - 1]) : Datum(Row(row), column));
        public int EntryID(int row) => Row(row).Id;
    }

    public class ILFProgress : ILFObject
    {
        internal ILFProgress(int steps) { TotalSteps = StepsCompleted = steps; TimeBegan = DateTime.Now; }
        public int TotalSteps { get; }
        public int StepsCompleted { get; }
        public int Percentage => 100;
        public bool IsComplete => true;
        public DateTime TimeBegan { get; }
        public int SecondsElapsed => (int)(DateTime.Now - TimeBegan).TotalSeconds;
        public bool HasLog => false;
        public int WarningCount => 0;
        public ILFLogFileReadStream LogFileReadStream => In(new ILFLogFileReadStream());
        public void Refresh() { }
        public void Cancel() { }
        public void ThrowLastError() { }
    }

    public class ILFLogFileReadStream : ILFObject
    {
        internal string text = "";
        public string Filename => "log.txt";
        public void Export(string file) => System.IO.File.WriteAllText(file, text);
    }
}
