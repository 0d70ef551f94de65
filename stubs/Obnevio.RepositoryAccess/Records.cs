// Stands in for the records-management objects of the repository's .NET client library (namespace
// Obnevio.RepositoryAccess.Records) that the callers name: the repository's holds (freezes) and the record properties
// of documents (records), folders (record folders) and record series, kept per repository beside the server
// stand-in's store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core = Obnevio.RepositoryServer;

namespace Obnevio.RepositoryAccess.Records
{
    /// <summary>A hold of the repository: its reason, when it is expected to end, and the entries it holds.</summary>
    public class FreezeInfo
    {
        readonly List<int> entries = new List<int>();
        internal FreezeInfo(int id, string reason, DateTime expectedEndDate) { Id = id; Reason = reason; ExpectedEndDate = expectedEndDate; }
        public int Id { get; }
        public string Reason { get; }
        public DateTime ExpectedEndDate { get; }
        /// <summary>Whether the hold holds the entry itself (not through a folder above it).</summary>
        public bool Holds(EntryInfo entry) { lock (entries) return entries.Contains(entry.Id); }
        /// <summary>Whether the hold holds a folder above the entry (and so the entry with it).</summary>
        public bool HoldsParentOf(EntryInfo entry)
        {
            lock (entries)
                for (Core.Entry e = entry.Repo.FindEntry(entry.ParentId); e != null; e = e.ParentId == e.Id ? null : entry.Repo.FindEntry(e.ParentId))
                    if (entries.Contains(e.Id))
                        return true;
            return false;
        }
        /// <summary>Puts the entry (and what lies under it) on hold.</summary>
        public void AddEntry(EntryInfo entry) => Call.Run(() => { entry.Repo.Demand(entry.S, entry.E, Core.Rights.WriteMetadata); lock (entries) if (!entries.Contains(entry.Id)) entries.Add(entry.Id); });
        /// <summary>Takes the entry off the hold; false when the hold does not hold it itself.</summary>
        public bool RemoveEntry(EntryInfo entry) => Call.Run(() => { entry.Repo.Demand(entry.S, entry.E, Core.Rights.WriteMetadata); lock (entries) return entries.Remove(entry.Id); });
    }

    /// <summary>The holds of a repository, read one after the other.</summary>
    public class FreezeInfoReader : IEnumerable<FreezeInfo>, IDisposable
    {
        readonly List<FreezeInfo> holds;
        internal FreezeInfoReader(IEnumerable<FreezeInfo> holds) { this.holds = holds.ToList(); }
        public IEnumerator<FreezeInfo> GetEnumerator() => holds.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public static class Freeze
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<FreezeInfo>> stores = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<FreezeInfo>>();
        internal static List<FreezeInfo> Of(Session session) => stores.GetOrCreateValue(session.Repo);

        /// <summary>Makes a hold of the session's repository; a reason names one hold only.</summary>
        public static FreezeInfo Create(Session session, string reason, DateTime expectedEndDate)
        {
            List<FreezeInfo> store = Of(session);
            lock (store)
            {
                if (store.Any(f => string.Equals(f.Reason, reason, StringComparison.OrdinalIgnoreCase)))
                    throw new ObnevioRepositoryException("A hold with this reason already exists: " + reason, Core.ErrorCodes.AlreadyExists);
                FreezeInfo freeze = new FreezeInfo(store.Count == 0 ? 1 : store.Max(f => f.Id) + 1, reason, expectedEndDate);
                store.Add(freeze);
                return freeze;
            }
        }

        /// <summary>Every hold of the session's repository.</summary>
        public static FreezeInfoReader EnumAll(Session session)
        {
            List<FreezeInfo> store = Of(session);
            lock (store) return new FreezeInfoReader(store);
        }
    }
}

namespace Obnevio.RepositoryAccess.Records
{
    /// <summary>A cutoff instruction of the repository: when records are cut off, and the events whose dates it reads.</summary>
    public class CutoffCriterionInfo
    {
        readonly List<int> events = new List<int>();
        internal CutoffCriterionInfo(int id) { Id = id; }
        public int Id { get; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        /// <summary>The number of the retention type (after an event, a time, or both).</summary>
        public int RetentionType { get; internal set; }
        public int CalendarCycleId { get; internal set; }
        public int Interval { get; internal set; }
        /// <summary>The number of the action taken when the instruction triggers.</summary>
        public int TriggerAction { get; internal set; }
        public int TriggerLocationId { get; internal set; }
        public int TriggerLinkTypeId { get; internal set; }
        public bool ContainsEvent(int eventId) => events.Contains(eventId);
    }

    /// <summary>An event of the repository that records wait for (its date is set on each record).</summary>
    public class RecordEventInfo
    {
        internal RecordEventInfo(int id, string name, string description) { Id = id; Name = name; Description = description; }
        public int Id { get; }
        public string Name { get; }
        public string Description { get; }
    }

    /// <summary>A calendar cycle (when cutoffs fall): its code and description.</summary>
    public class CycleInfo
    {
        internal CycleInfo(int id, string code, string description) { Id = id; Code = code; Description = description; }
        public int Id { get; }
        public string Code { get; }
        public string Description { get; }
    }

    /// <summary>A place records are transferred to.</summary>
    public class RecordLocationInfo
    {
        internal RecordLocationInfo(int id, string name) { Id = id; Name = name; }
        public int Id { get; }
        public string Name { get; }
    }

    /// <summary>A retention (disposition) schedule: how long records are kept and what happens then.</summary>
    public class DispositionScheduleInfo
    {
        internal DispositionScheduleInfo(int id, string name) { Id = id; Name = name; }
        public int Id { get; }
        public string Name { get; }
        public string Type { get; internal set; }
        public int HoldMonths { get; internal set; }
        public string Location { get; internal set; }
        public bool? KeepMetadata { get; internal set; }
        public string AltEvent { get; internal set; }
        public string AltSchedule { get; internal set; }
    }

    /// <summary>The records-management definitions of a repository (events, cycles, locations, cutoff instructions, schedules).</summary>
    public static class RecordsDefinitions
    {
        class Store
        {
            public readonly List<RecordEventInfo> Events = new List<RecordEventInfo>();
            public readonly List<CycleInfo> Cycles = new List<CycleInfo>();
            public readonly List<RecordLocationInfo> Locations = new List<RecordLocationInfo>();
            public readonly List<DispositionScheduleInfo> Schedules = new List<DispositionScheduleInfo>();
        }
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, Store> stores = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, Store>();
        static Store Of(Session session) => stores.GetOrCreateValue(session.Repo);
        static T Find<T>(List<T> list, Func<T, bool> match, string what) { lock (list) return list.FirstOrDefault(match) ?? throw new ObnevioRepositoryException(what + " not found.", Core.ErrorCodes.EntryNotFound); }
        static IList<T> All<T>(List<T> list) { lock (list) return list.ToList(); }

        public static IList<RecordEventInfo> GetAllEvents(Session session) => All(Of(session).Events);
        public static RecordEventInfo GetEvent(Session session, int id) => Find(Of(session).Events, e => e.Id == id, "Event " + id);
        public static IList<CycleInfo> GetAllCycles(Session session) => All(Of(session).Cycles);
        public static IList<RecordLocationInfo> GetAllLocations(Session session) => All(Of(session).Locations);
        public static IList<CutoffCriterionInfo> GetAllCutoffInstructions(Session session) => CutoffInstructions.All(session);
        public static CutoffCriterionInfo GetCutoffInstruction(Session session, int id) => CutoffInstructions.Find(session, id) ?? throw new ObnevioRepositoryException("Cutoff instruction " + id + " not found.", Core.ErrorCodes.EntryNotFound);
        public static IList<DispositionScheduleInfo> GetAllSchedules(Session session) => All(Of(session).Schedules);
        public static DispositionScheduleInfo GetSchedule(Session session, int id) => Find(Of(session).Schedules, e => e.Id == id, "Retention schedule " + id);
    }

    /// <summary>The records-management state of an entry, as the server keeps it.</summary>
    class RecordState
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Entry, RecordState> states = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Entry, RecordState>();
        internal static RecordState Of(Core.Entry e) => states.GetOrCreateValue(e);
        public bool IsCutoff;
        public int DispositionScheduleId, CutoffCriterionId;
        public DateTime FilingDate;
        public Dictionary<int, DateTime> EventDates = new Dictionary<int, DateTime>();
        public RecordState Copy() => new RecordState { IsCutoff = IsCutoff, DispositionScheduleId = DispositionScheduleId, CutoffCriterionId = CutoffCriterionId, FilingDate = FilingDate, EventDates = new Dictionary<int, DateTime>(EventDates) };
    }

    /// <summary>
    /// The record properties of a record, record folder or record series: changes are kept here until Save writes them.
    /// </summary>
    public class RecordProperties
    {
        readonly EntryInfo entry;
        readonly RecordState edited;
        internal RecordProperties(EntryInfo entry) { this.entry = entry; edited = RecordState.Of(entry.E).Copy(); }
        public bool IsCutoff => edited.IsCutoff;
        /// <summary>An entry can be cut off once it has a cutoff instruction and a date for each event the instruction reads.</summary>
        public bool IsEligibleForCutoff => edited.CutoffCriterionId > 0 && (GetCutoffCriterion() == null || edited.EventDates.Count > 0);
        public int DispositionScheduleId { get => edited.DispositionScheduleId; set => edited.DispositionScheduleId = value; }
        public int CutoffCriterionId { get => edited.CutoffCriterionId; set => edited.CutoffCriterionId = value; }
        public DateTime FilingDate { get => edited.FilingDate; set => edited.FilingDate = value; }
        public void SetEventDate(int eventId, DateTime date) => edited.EventDates[eventId] = date;
        public void RemoveEvent(int eventId) => edited.EventDates.Remove(eventId);
        /// <summary>The cutoff instruction assigned, null when none is (or the repository has no instruction of that id).</summary>
        public CutoffCriterionInfo GetCutoffCriterion() => CutoffInstructions.Find(entry.session, edited.CutoffCriterionId);
        public void Save() => Call.Run(() =>
        {
            entry.Repo.Demand(entry.S, entry.E, Core.Rights.WriteMetadata);
            RecordState state = RecordState.Of(entry.E);
            lock (state)
            {
                state.DispositionScheduleId = edited.DispositionScheduleId;
                state.CutoffCriterionId = edited.CutoffCriterionId;
                state.FilingDate = edited.FilingDate;
                state.EventDates = new Dictionary<int, DateTime>(edited.EventDates);
            }
            entry.E.Modified = DateTime.Now;
        });
    }

    /// <summary>The cutoff instructions of each repository.</summary>
    static class CutoffInstructions
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<CutoffCriterionInfo>> stores = new System.Runtime.CompilerServices.ConditionalWeakTable<Core.Repository, List<CutoffCriterionInfo>>();
        internal static CutoffCriterionInfo Find(Session session, int id) { var store = stores.GetOrCreateValue(session.Repo); lock (store) return store.FirstOrDefault(c => c.Id == id); }
        internal static IList<CutoffCriterionInfo> All(Session session) { var store = stores.GetOrCreateValue(session.Repo); lock (store) return store.ToList(); }
    }

    /// <summary>A record series: a folder of records that share their retention.</summary>
    public class RecordSeriesInfo : FolderInfo
    {
        public RecordSeriesInfo(Session session) : base(session) { }
        public RecordProperties GetSeriesProperties() => new RecordProperties(this);
    }

    static class Records
    {
        /// <summary>Cuts the record, record folder or series off (or takes the cutoff back); the server refuses an entry that is not one.</summary>
        internal static void SetCutoff(EntryInfo entry, bool isRecord, bool cutoff) => Call.Run(() =>
        {
            if (!isRecord)
                throw new Core.RepositoryError(Core.ErrorCodes.InvalidOperation, "The entry is not a record: " + entry.Name);
            entry.Repo.Demand(entry.S, entry.E, Core.Rights.WriteMetadata);
            RecordState.Of(entry.E).IsCutoff = cutoff;
        });
    }
}

namespace Obnevio.RepositoryAccess
{
    using Obnevio.RepositoryAccess.Records;

    public partial class DocumentInfo
    {
        public bool IsRecord => E.IsRecord;
        /// <summary>Makes the document a record.</summary>
        public void SetRecord() => Call.Run(() => { Repo.Demand(S, E, Core.Rights.WriteMetadata); E.IsRecord = true; });
        public RecordProperties GetRecordProperties() => new RecordProperties(this);
        public void Cutoff() => Records.Records.SetCutoff(this, E.IsRecord, true);
        public void UnCutoff() => Records.Records.SetCutoff(this, E.IsRecord, false);
    }

    public partial class FolderInfo
    {
        /// <summary>Makes the folder a record folder.</summary>
        public void SetRecordFolder() => Call.Run(() => { Repo.Demand(S, E, Core.Rights.WriteMetadata); E.IsRecordFolder = true; });
        public RecordProperties GetRFProperties() => new RecordProperties(this);
        public void Cutoff() => Records.Records.SetCutoff(this, E.IsRecordFolder || this is RecordSeriesInfo, true);
        public void UnCutoff() => Records.Records.SetCutoff(this, E.IsRecordFolder || this is RecordSeriesInfo, false);
    }
}
