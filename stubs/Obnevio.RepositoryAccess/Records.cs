// Stands in for the records-management objects of the repository's .NET client library (namespace
// Obnevio.RepositoryAccess.Records) that the callers name: the repository's holds (freezes) and the record properties
// of documents (records), folders (record folders) and record series, which the server stand-in keeps in the repository.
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
        readonly Core.Hold hold;
        internal FreezeInfo(Core.Hold hold) { this.hold = hold; }
        public int Id => hold.Id;
        public string Reason => hold.Reason;
        public DateTime ExpectedEndDate => hold.ExpectedEndDate;
        /// <summary>Whether the hold holds the entry itself (not through a folder above it).</summary>
        public bool Holds(EntryInfo entry) { lock (entry.Repo.Sync) return hold.EntryIds.Contains(entry.Id); }
        /// <summary>Whether the hold holds a folder above the entry (and so the entry with it).</summary>
        public bool HoldsParentOf(EntryInfo entry)
        {
            Core.Repository r = entry.Repo;
            lock (r.Sync)
                for (Core.Entry e = r.FindEntry(entry.ParentId); e != null; e = e.ParentId == e.Id ? null : r.FindEntry(e.ParentId))
                    if (hold.EntryIds.Contains(e.Id))
                        return true;
            return false;
        }
        /// <summary>Puts the entry (and what lies under it) on hold.</summary>
        public void AddEntry(EntryInfo entry) => Call.Run(() =>
        {
            Core.Repository r = entry.Repo;
            using (r.Change())
            {
                r.Demand(entry.S, entry.E, Core.Rights.WriteMetadata);
                if (!hold.EntryIds.Contains(entry.Id)) hold.EntryIds.Add(entry.Id);
            }
        });
        /// <summary>Takes the entry off the hold; false when the hold does not hold it itself.</summary>
        public bool RemoveEntry(EntryInfo entry) => Call.Run(() =>
        {
            Core.Repository r = entry.Repo;
            using (r.Change())
            {
                r.Demand(entry.S, entry.E, Core.Rights.WriteMetadata);
                return hold.EntryIds.Remove(entry.Id);
            }
        });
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
        /// <summary>Makes a hold of the session's repository; a reason names one hold only.</summary>
        public static FreezeInfo Create(Session session, string reason, DateTime expectedEndDate)
        {
            Core.Repository r = session.Repo;
            using (r.Change())
            {
                if (r.Holds.Any(f => string.Equals(f.Reason, reason, StringComparison.OrdinalIgnoreCase)))
                    throw new ObnevioRepositoryException("A hold with this reason already exists: " + reason, Core.ErrorCodes.AlreadyExists);
                var hold = new Core.Hold { Id = r.Holds.Count == 0 ? 1 : r.Holds.Max(f => f.Id) + 1, Reason = reason, ExpectedEndDate = expectedEndDate };
                r.Holds.Add(hold);
                return new FreezeInfo(hold);
            }
        }

        /// <summary>Every hold of the session's repository.</summary>
        public static FreezeInfoReader EnumAll(Session session)
        {
            Core.Repository r = session.Repo;
            lock (r.Sync) return new FreezeInfoReader(r.Holds.Select(h => new FreezeInfo(h)));
        }
    }
}

namespace Obnevio.RepositoryAccess.Records
{
    /// <summary>A cutoff instruction of the repository: when records are cut off, and the events whose dates it reads.</summary>
    public class CutoffCriterionInfo
    {
        readonly Core.CutoffInstruction c;
        internal CutoffCriterionInfo(Core.CutoffInstruction c) { this.c = c; }
        public int Id => c.Id;
        public string Name => c.Name;
        public string Description => c.Description;
        /// <summary>The number of the retention type (after an event, a time, or both).</summary>
        public int RetentionType => c.RetentionType;
        public int CalendarCycleId => c.CalendarCycleId;
        public int Interval => c.Interval;
        /// <summary>The number of the action taken when the instruction triggers.</summary>
        public int TriggerAction => c.TriggerAction;
        public int TriggerLocationId => c.TriggerLocationId;
        public int TriggerLinkTypeId => c.TriggerLinkTypeId;
        public bool ContainsEvent(int eventId) => c.EventIds.Contains(eventId);
    }

    /// <summary>An event of the repository that records wait for (its date is set on each record).</summary>
    public class RecordEventInfo
    {
        internal RecordEventInfo(Core.RecordEvent e) { Id = e.Id; Name = e.Name; Description = e.Description; }
        public int Id { get; }
        public string Name { get; }
        public string Description { get; }
    }

    /// <summary>A calendar cycle (when cutoffs fall): its code and description.</summary>
    public class CycleInfo
    {
        internal CycleInfo(Core.Cycle c) { Id = c.Id; Code = c.Code; Description = c.Description; }
        public int Id { get; }
        public string Code { get; }
        public string Description { get; }
    }

    /// <summary>A place records are transferred to.</summary>
    public class RecordLocationInfo
    {
        internal RecordLocationInfo(Core.RecordLocation l) { Id = l.Id; Name = l.Name; }
        public int Id { get; }
        public string Name { get; }
    }

    /// <summary>A retention (disposition) schedule: how long records are kept and what happens then.</summary>
    public class DispositionScheduleInfo
    {
        readonly Core.RetentionSchedule s;
        internal DispositionScheduleInfo(Core.RetentionSchedule s) { this.s = s; }
        public int Id => s.Id;
        public string Name => s.Name;
        public string Type => s.Type;
        public int HoldMonths => s.HoldMonths;
        public string Location => s.Location;
        public bool? KeepMetadata => s.KeepMetadata;
        public string AltEvent => s.AltEvent;
        public string AltSchedule => s.AltSchedule;
    }

    /// <summary>The records-management definitions of a repository (events, cycles, locations, cutoff instructions, schedules).</summary>
    public static class RecordsDefinitions
    {
        static List<T> All<S, T>(Session session, Func<Core.Repository, List<S>> list, Func<S, T> wrap) { Core.Repository r = session.Repo; lock (r.Sync) return list(r).Select(wrap).ToList(); }
        static T Find<T>(IList<T> list, Func<T, bool> match, string what) => list.FirstOrDefault(match) ?? throw new ObnevioRepositoryException(what + " not found.", Core.ErrorCodes.EntryNotFound);

        public static IList<RecordEventInfo> GetAllEvents(Session session) => All(session, r => r.RecordEvents, e => new RecordEventInfo(e));
        public static RecordEventInfo GetEvent(Session session, int id) => Find(GetAllEvents(session), e => e.Id == id, "Event " + id);
        public static IList<CycleInfo> GetAllCycles(Session session) => All(session, r => r.Cycles, c => new CycleInfo(c));
        public static IList<RecordLocationInfo> GetAllLocations(Session session) => All(session, r => r.RecordLocations, l => new RecordLocationInfo(l));
        public static IList<CutoffCriterionInfo> GetAllCutoffInstructions(Session session) => All(session, r => r.CutoffInstructions, c => new CutoffCriterionInfo(c));
        public static CutoffCriterionInfo GetCutoffInstruction(Session session, int id) => Find(GetAllCutoffInstructions(session), c => c.Id == id, "Cutoff instruction " + id);
        public static IList<DispositionScheduleInfo> GetAllSchedules(Session session) => All(session, r => r.RetentionSchedules, s => new DispositionScheduleInfo(s));
        public static DispositionScheduleInfo GetSchedule(Session session, int id) => Find(GetAllSchedules(session), e => e.Id == id, "Retention schedule " + id);
    }

    /// <summary>
    /// The record properties of a record, record folder or record series: changes are kept here until Save writes them.
    /// </summary>
    public class RecordProperties
    {
        readonly EntryInfo entry;
        readonly Core.RecordState edited = new Core.RecordState();
        internal RecordProperties(EntryInfo entry)
        {
            this.entry = entry;
            Copy(entry.E.RecordState, edited);
            edited.IsCutoff = entry.E.RecordState.IsCutoff;
        }
        static void Copy(Core.RecordState from, Core.RecordState to)
        {
            to.DispositionScheduleId = from.DispositionScheduleId;
            to.CutoffCriterionId = from.CutoffCriterionId;
            to.FilingDate = from.FilingDate;
            to.EventDates.Clear();
            foreach (var date in from.EventDates) to.EventDates.Add(date.Key, date.Value);
        }
        public bool IsCutoff => edited.IsCutoff;
        /// <summary>An entry can be cut off once it has a cutoff instruction and a date for each event the instruction reads.</summary>
        public bool IsEligibleForCutoff => edited.CutoffCriterionId > 0 && (GetCutoffCriterion() == null || edited.EventDates.Count > 0);
        public int DispositionScheduleId { get => edited.DispositionScheduleId; set => edited.DispositionScheduleId = value; }
        public int CutoffCriterionId { get => edited.CutoffCriterionId; set => edited.CutoffCriterionId = value; }
        public DateTime FilingDate { get => edited.FilingDate; set => edited.FilingDate = value; }
        public void SetEventDate(int eventId, DateTime date) => edited.EventDates[eventId] = date;
        public void RemoveEvent(int eventId) => edited.EventDates.Remove(eventId);
        /// <summary>The cutoff instruction assigned, null when none is (or the repository has no instruction of that id).</summary>
        public CutoffCriterionInfo GetCutoffCriterion() => RecordsDefinitions.GetAllCutoffInstructions(entry.session).FirstOrDefault(c => c.Id == edited.CutoffCriterionId);
        public void Save() => Call.Run(() =>
        {
            Core.Repository r = entry.Repo;
            using (r.Change())
            {
                r.Demand(entry.S, entry.E, Core.Rights.WriteMetadata);
                Copy(edited, entry.E.RecordState);
                entry.E.Modified = DateTime.Now;
            }
        });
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
            Core.Repository r = entry.Repo;
            using (r.Change())
            {
                r.Demand(entry.S, entry.E, Core.Rights.WriteMetadata);
                entry.E.RecordState.IsCutoff = cutoff;
            }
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
