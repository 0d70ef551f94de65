// Stands in for the activity log and notifications of Obnevio.RepositoryAccess (namespace .Activity), read from the
// repository server stand-in's activity journal, and for its searches and query connections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess.Activity
{
    public class ActivityRecord
    {
        internal Core.Activity activity;
        internal Core.Repository repository;
        internal static ActivityRecord Wrap(Core.Repository r, Core.Activity a)
        {
            ActivityRecord w;
            switch (a.Kind)
            {
                case Core.ActivityKind.CreateEntry: w = new CreateEntryActivity(); break;
                case Core.ActivityKind.CopyEntry: w = new CopyEntryActivity(); break;
                case Core.ActivityKind.MoveEntry: w = new MoveEntryActivity(); break;
                case Core.ActivityKind.DeleteEntry: w = new DeleteEntryActivity(); break;
                case Core.ActivityKind.ReleaseEntry: w = new ReleaseEntryActivity(); break;
                case Core.ActivityKind.RestoreEntry: w = new RestoreEntryActivity(); break;
                case Core.ActivityKind.Versioning: w = new VersioningActivity(); break;
                default: w = new ActivityRecord(); break;
            }
            w.activity = a; w.repository = r;
            return w;
        }
        public long SequenceNumber => activity.Sequence;
        public SecurityIdentifier UserSid => activity.UserSid == null ? null : new SecurityIdentifier(activity.UserSid);
        public DateTime Timestamp => activity.Time;
        public ActivityType ActivityType => TypeOf(activity.Kind);
        internal static ActivityType TypeOf(Core.ActivityKind kind)
        {
            switch (kind)
            {
                case Core.ActivityKind.CreateEntry: return ActivityType.CreateEntry;
                case Core.ActivityKind.CopyEntry: return ActivityType.CopyEntry;
                case Core.ActivityKind.MoveEntry: return ActivityType.MoveEntry;
                case Core.ActivityKind.DeleteEntry: return ActivityType.DeleteEntry;
                case Core.ActivityKind.ReleaseEntry: return ActivityType.ReleaseEntry;
                case Core.ActivityKind.RestoreEntry: return ActivityType.RestoreEntry;
                case Core.ActivityKind.SetFieldValue: return ActivityType.SetTemplateFieldValue;
                case Core.ActivityKind.AssignTemplate: return ActivityType.AssignTemplate;
                case Core.ActivityKind.AssignTag: return ActivityType.AssignTag;
                case Core.ActivityKind.UnassignTag: return ActivityType.UnassignTag;
                case Core.ActivityKind.WriteContent: return ActivityType.WriteEdoc;
                case Core.ActivityKind.WritePage: return ActivityType.WritePage;
                case Core.ActivityKind.CreatePage: return ActivityType.CreatePage;
                case Core.ActivityKind.DeletePage: return ActivityType.DeletePage;
                case Core.ActivityKind.CreateAnnotation: return ActivityType.CreateAnnotation;
                case Core.ActivityKind.DeleteAnnotation: return ActivityType.DeleteAnnotation;
                case Core.ActivityKind.ModifyAnnotation: return ActivityType.ModifyAnnotation;
                case Core.ActivityKind.Versioning: return ActivityType.AddVersion;
                case Core.ActivityKind.ModifyOption: return ActivityType.ModifyDatabaseOption;
                case Core.ActivityKind.ModifyField: return ActivityType.ModifyTemplateField;
                case Core.ActivityKind.DeleteField: return ActivityType.DeleteTemplateField;
                default: return ActivityType.Unknown;
            }
        }
        public int EntryId => activity.EntryId;
        public Guid EntryUuid => activity.EntryGuid;
        public string EntryPath => activity.Path;
        public string Path => activity.Path;
        public EntryType EntryType => activity.EntryKind == Core.EntryKind.Folder ? EntryType.Folder : activity.EntryKind == Core.EntryKind.Document ? EntryType.Document : EntryType.Shortcut;
        internal Guid GuidOf(int id) => repository.FindEntry(id)?.Guid ?? Guid.Empty;
        internal string PathOf(int id) => repository.FindEntry(id) is Core.Entry e ? repository.PathOf(e) : null;
    }

    public class CreateEntryActivity : ActivityRecord { public bool IsLocked => false; }
    public class RestoreEntryActivity : ActivityRecord { }
    public class CreateDocumentSignatureActivity : ActivityRecord { public int SignatureId => 0; }
    public class VersioningActivity : ActivityRecord
    {
        public int Version => repository.FindEntry(activity.EntryId)?.Versions.Count ?? 0;
        public VersioningActivityType Action => VersioningActivityType.PutUnderVersionControl;
    }
    public enum VersioningActivityType { PutUnderVersionControl, CheckIn, CheckOut, UndoCheckOut }
    public class ReleaseEntryActivity : ActivityRecord
    {
        public NotificationActivities ActivityMask => Released.Aggregate(NotificationActivities.NotificationActivityReleaseEntry, (m, k) => m | NotificationManager.Bit(k));
        public bool HasActivity(ActivityType type) => type == ActivityType.ReleaseEntry || Released.Any(k => TypeOf(k) == type);
        IEnumerable<Core.ActivityKind> Released => activity.Released ?? Enumerable.Empty<Core.ActivityKind>();
    }
    public class CopyEntryActivity : ActivityRecord
    {
        public int SourceId => activity.ParentId;
        public Guid SourceUuid => GuidOf(activity.ParentId);
        public string SourcePath => PathOf(activity.ParentId);
        public int DestinationId => activity.EntryId;
        public Guid DestinationUuid => activity.EntryGuid;
        public string DestinationPath => activity.Path;
    }
    /// <summary>A move, or a rename (a move within the entry's folder). Its two paths are the entry's before and after:
    /// the client's callers take the parent folders from them.</summary>
    public class MoveEntryActivity : ActivityRecord
    {
        public int SourceParentId => activity.ParentId;
        public string SourceParentPath => activity.Path;
        public int DestinationParentId => activity.DestinationParentId;
        public string DestinationParentPath => activity.DestinationPath;
    }
    public class DeleteEntryActivity : ActivityRecord
    {
        public int ParentId => activity.ParentId;
        public Guid ParentUuid => GuidOf(activity.ParentId);
        public string ParentPath => PathOf(activity.ParentId);
        public int TargetId => activity.EntryId;
    }

    /// <summary>Reads activity records in order, one per <see cref="Read"/>.</summary>
    public class ActivityLogReader : IDisposable
    {
        readonly Queue<ActivityRecord> pending;
        public ActivityLogReader(long startSequenceNumber, long endSequenceNumber, Session session)
        {
            Core.Repository r = session.Repo;
            pending = new Queue<ActivityRecord>(r.ActivitiesAfter(startSequenceNumber - 1).Where(a => endSequenceNumber <= 0 || a.Sequence <= endSequenceNumber).Select(a => ActivityRecord.Wrap(r, a)));
        }
        public ActivityLogReader(Guid entryUuid, SortDirection direction, Session session)
        {
            Core.Repository r = session.Repo;
            Core.Entry e = Call.Run(() => r.GetEntry(session.Core, entryUuid));
            IEnumerable<Core.Activity> list = r.ActivitiesOf(e.Id);
            pending = new Queue<ActivityRecord>((direction == SortDirection.Descending ? list.Reverse() : list).Select(a => ActivityRecord.Wrap(r, a)));
        }
        public ActivityRecord Item { get; private set; }
        public bool Read()
        {
            Item = pending.Count > 0 ? pending.Dequeue() : null;
            return Item != null;
        }
        public void Dispose() { }
    }

    public class Notification
    {
        readonly ActivityRecord record;
        internal Notification(ActivityRecord record) { this.record = record; }
        public long SequenceNumber => record.SequenceNumber;
        public ActivityRecord GetActivityRecord() => record;
    }

    public class NotificationSubscription
    {
        internal NotificationSubscription(int id) { Id = id; }
        public int Id { get; }
        public int SubscriptionId => Id;
    }

    /// <summary>Hands out, one by one, the activities after <see cref="Connect"/> that match a subscription.</summary>
    public class NotificationManager : IDisposable
    {
        sealed class Entry { public int Id; public int EntryId; public NotificationSubscriptionScope Scope; public NotificationActivities Activities; public NotificationSubscriptionOptions Options; }
        readonly Session session;
        readonly List<Entry> subscriptions = new List<Entry>();
        long lastSequence;
        int nextId = 1;
        public NotificationManager(Session session) { this.session = session; }
        public void Connect() { lastSequence = session.Repo.LastSequence; }
        public void Disconnect() { subscriptions.Clear(); }
        public void Dispose() => Disconnect();
        public NotificationSubscription Subscribe(EntryInfo entry, NotificationSubscriptionScope scope, NotificationActivities activities, NotificationSubscriptionOptions options)
        {
            var s = new Entry { Id = nextId++, EntryId = entry?.Id ?? 0, Scope = scope, Activities = activities, Options = options };
            subscriptions.Add(s);
            return new NotificationSubscription(s.Id);
        }
        public void Unsubscribe(int id) => subscriptions.RemoveAll(s => s.Id == id);
        public void Unsubscribe(NotificationSubscription subscription) => Unsubscribe(subscription.Id);

        internal static NotificationActivities Bit(Core.ActivityKind kind)
        {
            switch (kind)
            {
                case Core.ActivityKind.CreateEntry: return NotificationActivities.NotificationActivityCreateEntry;
                case Core.ActivityKind.CopyEntry: return NotificationActivities.NotificationActivityCopyEntry;
                case Core.ActivityKind.MoveEntry: return NotificationActivities.NotificationActivityMoveEntry;
                case Core.ActivityKind.DeleteEntry: return NotificationActivities.NotificationActivityDeleteEntry;
                case Core.ActivityKind.ReleaseEntry: return NotificationActivities.NotificationActivityReleaseEntry;
                case Core.ActivityKind.RestoreEntry: return NotificationActivities.NotificationActivityRestoreEntry;
                case Core.ActivityKind.ModifyOption: return NotificationActivities.NotificationActivityDBOptionModify;
                case Core.ActivityKind.SetFieldValue: case Core.ActivityKind.AssignTemplate: case Core.ActivityKind.AssignTag: return NotificationActivities.NotificationActivityTagPropModify;
                case Core.ActivityKind.UnassignTag: return NotificationActivities.NotificationActivityTagPropDelete;
                default: return NotificationActivities.None;
            }
        }

        bool Matches(Core.Activity a)
        {
            foreach (Entry s in subscriptions)
            {
                bool all = s.Activities == NotificationActivities.All || s.Activities == NotificationActivities.NotificationActivityAll;
                if (!all && (s.Activities & Bit(a.Kind)) == 0) continue;
                if ((s.Options & NotificationSubscriptionOptions.NotificationOptionOtherConnections) != 0 && a.SessionId == session.Id) continue;
                switch (s.Scope)
                {
                    case NotificationSubscriptionScope.ThisEntryOnly:
                    case NotificationSubscriptionScope.NotificationSubscriptionEntry:
                        if (a.EntryId != s.EntryId) continue;
                        break;
                    case NotificationSubscriptionScope.ChildEntriesOnly:
                    case NotificationSubscriptionScope.NotificationSubscriptionFolderChildren:
                        if (a.ParentId != s.EntryId && a.DestinationParentId != s.EntryId) continue;
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>The next matching activity, waiting up to <paramref name="timeoutMilliseconds"/>; null if none came.</summary>
        public Notification WaitForNotification(int timeoutMilliseconds)
        {
            Core.Activity a = session.Repo.WaitForActivity(lastSequence, Matches, TimeSpan.FromMilliseconds(Math.Max(0, timeoutMilliseconds)));
            if (a == null) return null;
            lastSequence = a.Sequence;
            return new Notification(ActivityRecord.Wrap(session.Repo, a));
        }
    }
}

namespace Obnevio.RepositoryAccess
{
    public class SearchListingSettings : EntryListingSettings { }

    public class SearchResultListing : EntryListingBase
    {
        internal SearchResultListing(Session s, List<Core.Entry> rows) : base(s, rows, null) { }
        /// <summary>The entry of a zero-based result row.</summary>
        public new EntryInfo GetEntryInfo(int row) => base.GetEntryInfo(row + 1);
    }

    /// <summary>A search in the repository's search syntax.</summary>
    public class Search : IDisposable
    {
        readonly Session session;
        List<Core.Entry> hits;
        public Search(Session session, string command) { this.session = session; Command = command; }
        public Search(Session session) : this(session, null) { }
        public string Command { get; set; }
        public string ComparisonCollationRule { get; set; }
        public string DateFormat { get; set; }
        public int FullTextSearchResultLimit { get; set; }
        public int FuzzyFactor { get; set; }
        public FuzzyType FuzzyType { get; set; }
        public bool IncludeShortcuts { get; set; } = true;
        public LongOperation BeginRun(bool wait)
        {
            hits = Call.Run(() => session.Repo.Search(session.Core, Command, IncludeShortcuts)).ToList();
            return new LongOperation();
        }
        public void Run() => BeginRun(true);
        public int ResultCount => hits?.Count ?? 0;
        public SearchResultListing GetResultListing(SearchListingSettings settings) => GetResultListing(settings, 0);
        public SearchResultListing GetResultListing(SearchListingSettings settings, int rows) =>
            new SearchResultListing(session, (hits ?? new List<Core.Entry>()).Where(e => settings == null || settings.Accepts(e)).ToList());
        public void Dispose() { hits = null; }
    }
}

namespace Obnevio.RepositoryAccess.Data
{
    /// <summary>A connection that runs queries of the form "SELECT id, name FROM ENTRY [WHERE search]", the condition in
    /// the search syntax. Closing or disposing it closes the readers its commands opened, as an ADO.NET connection does.</summary>
    public class LfConnection : IDisposable
    {
        internal readonly Session session;
        internal bool closed;
        public LfConnection(Session session) { this.session = session; }
        public LfCommand CreateCommand() => new LfCommand(this);
        public void Open() { }
        public void Close() { closed = true; }
        public void Dispose() { closed = true; }
    }

    public class LfCommand : IDisposable
    {
        readonly LfConnection connection;
        internal LfCommand(LfConnection connection) { this.connection = connection; }
        public string CommandText { get; set; }
        public LfDataReader ExecuteReader()
        {
            // The trustee directory's queries: trustees (id, name, type, sid) by name (= or LIKE), by sid or by an
            // attribute's value, and a trustee's attributes (name, value) by its name or sid.
            var t = System.Text.RegularExpressions.Regex.Match(CommandText ?? "", @"FROM\s+LF\.Trustee(_attr)?\b.*?WHERE\s+(?:TA\.attr_name\s*=\s*'((?:[^']|'')*)'\s+AND\s+)?\w+\.(\w+)\s*(=|LIKE)\s*'((?:[^']|'')*)'", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (t.Success)
            {
                string value = t.Groups[5].Value.Replace("''", "'");
                var pattern = new System.Text.RegularExpressions.Regex("^" + (t.Groups[4].Value == "=" ? System.Text.RegularExpressions.Regex.Escape(value)
                    : System.Text.RegularExpressions.Regex.Escape(value).Replace("%", ".*").Replace("\\*", ".*").Replace("_", ".")) + "$", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                string column = t.Groups[3].Value.ToLowerInvariant();
                List<Core.Trustee> trustees = connection.session.Repo.Trustees.ToList();
                var found = trustees.Where(x => column == "sid" ? pattern.IsMatch(x.Sid) : column == "trustee_name" ? pattern.IsMatch(x.Name)
                    : x.Attributes.Any(a => (!t.Groups[2].Success || string.Equals(a.Key, t.Groups[2].Value, StringComparison.OrdinalIgnoreCase)) && pattern.IsMatch(a.Value ?? "")));
                return new LfDataReader(t.Groups[1].Success
                    ? found.SelectMany(x => x.Attributes.Select(a => new[] { a.Key, a.Value })).ToList()
                    : found.Select(x => new[] { (trustees.IndexOf(x) + 1).ToString(), x.Name, x.IsUser ? "U" : "G", x.Sid }).ToList()) { connection = connection };
            }
            var m = System.Text.RegularExpressions.Regex.Match(CommandText ?? "", @"^\s*SELECT\s+.+?\s+FROM\s+\w+(?:\s+WHERE\s+(.+))?\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
            if (!m.Success) throw new ObnevioRepositoryException("Unsupported query: " + CommandText, Core.ErrorCodes.InvalidOperation);
            Session s = connection.session;
            return new LfDataReader(Call.Run(() => s.Repo.Search(s.Core, m.Groups[1].Success ? m.Groups[1].Value : "{LF:Name=\"*\"}")).ToList()) { connection = connection };
        }
        public void Dispose() { }
    }

    public class LfDataReader : IDisposable
    {
        readonly List<Core.Entry> rows;
        readonly List<string[]> values; // a trustee query's rows, whose callers read them from column 1
        int row = -1;
        internal LfConnection connection;
        internal LfDataReader(List<Core.Entry> rows) { this.rows = rows; }
        internal LfDataReader(List<string[]> values) { this.values = values; }
        public int FieldCount => values == null ? 2 : values.Count == 0 ? 0 : values[0].Length;
        public bool Read() => connection.closed ? throw new InvalidOperationException("Invalid attempt to call Read when reader is closed.")
            : ++row < (values == null ? rows.Count : values.Count);
        public int GetInt32(int index) => values != null ? int.Parse(values[row][index - 1]) : index == 0 ? rows[row].Id : int.Parse(rows[row].Name);
        public string GetString(int index) => values != null ? values[row][index - 1] : index == 0 ? rows[row].Id.ToString() : rows[row].Name;
        public void Dispose() { }
    }
}
