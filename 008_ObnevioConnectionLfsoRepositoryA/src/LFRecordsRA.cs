/*
 * Read-only views of records-management information from the repository. Events, cycles, locations
 * and cutoff instructions copy their info's values once in the constructor, so later changes to
 * the info object do not show through. A retention schedule instead keeps its info and reads Id,
 * Name and Type from it on every access. Its Get methods read from whichever info object is passed
 * in, not from the one it holds.
 */
using Obnevio.RepositoryAccess.Records;
using Obnevio.Workflow.Activities.RecordsManagement;

namespace Obnevio.Connection.Lfso.RepositoryAccess91
{
    /// <summary>An event of the repository's records management (records wait for its date).</summary>
    public class LFEventRA
    {
        /// <summary>
        /// The values are copied once; a null info throws NullReferenceException.
        /// </summary>
        internal LFEventRA(RecordEventInfo info)
        {
            this.Id = info.Id;
            this.Name = info.Name;
            this.Description = info.Description;
        }

        /// <summary>
        /// The private setters fix these values after construction.
        /// </summary>
        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>A calendar cycle of the repository's records management.</summary>
    public class LFCycleRA
    {
        internal LFCycleRA(CycleInfo info)
        {
            this.Id = info.Id;
            this.Code = info.Code;
            this.Description = info.Description;
        }

        public int Id { get; private set; }

        public string Code { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>A record location of the repository's records management.</summary>
    public class LFRecordLocationRA
    {
        internal LFRecordLocationRA(RecordLocationInfo info)
        {
            this.Id = info.Id;
            this.Name = info.Name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>A cutoff instruction of the repository's records management.</summary>
    public class LFCutoffInstructionRA
    {
        internal LFCutoffInstructionRA(CutoffCriterionInfo info)
        {
            this.Id = info.Id;
            this.Name = info.Name;
            this.Description = info.Description;
            // The retention type is cast by numeric value into the workflow options enum, with no
            // check. A value with no matching member is kept as it is instead of failing.
            this.RetentionType = (RecordsManagementCutoffInstructionOptions.RARetentionType)info.RetentionType;
            this.CalendarCycleId = info.CalendarCycleId;
            this.Interval = info.Interval;
            // The trigger action is converted the same way, by numeric cast with no mapping or
            // range check.
            this.TriggerAction = (RecordsManagementCutoffInstructionOptions.RARetentionTriggerAction)info.TriggerAction;
            this.TriggerLocationId = info.TriggerLocationId;
            this.TriggerLinkTypeId = info.TriggerLinkTypeId;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public RecordsManagementCutoffInstructionOptions.RARetentionType RetentionType { get; private set; }

        public int CalendarCycleId { get; private set; }

        public int Interval { get; private set; }

        public RecordsManagementCutoffInstructionOptions.RARetentionTriggerAction TriggerAction { get; private set; }

        public int TriggerLocationId { get; private set; }

        public int TriggerLinkTypeId { get; private set; }
    }

    /// <summary>A retention schedule of the repository's records management; its details are read from its Info.</summary>
    public class LFRetentionScheduleRA
    {
        internal LFRetentionScheduleRA(DispositionScheduleInfo info)
        {
            // The info is held by reference, so Id, Name and Type follow any change made to it.
            this.Info = info;
        }

        public DispositionScheduleInfo Info { get; private set; }

        public int Id
        {
            get { return this.Info.Id; }
        }

        public string Name
        {
            get { return this.Info.Name; }
        }

        public string Type
        {
            get { return this.Info.Type; }
        }

        /// <summary>The months records are kept.</summary>
        public int GetHoldMonths(DispositionScheduleInfo info)
        {
            // The value comes from the info argument, not from Info. Passing another schedule's
            // info returns that schedule's months.
            return info.HoldMonths;
        }

        /// <summary>
        /// Like the other Get methods, this reads the argument's value and ignores the held Info.
        /// </summary>
        public string GetLocation(DispositionScheduleInfo info)
        {
            return info.Location;
        }

        /// <summary>Whether the metadata is kept after disposition; null when the schedule does not say.</summary>
        public bool? GetMetaDataInfo(DispositionScheduleInfo info)
        {
            return info.KeepMetadata;
        }

        /// <summary>
        /// The alternate event is returned as the plain string stored on the given info.
        /// </summary>
        public string GetAltEvent(DispositionScheduleInfo info)
        {
            return info.AltEvent;
        }

        /// <summary>
        /// The alternate schedule is likewise read as a string from the given info.
        /// </summary>
        public string GetAltSchedule(DispositionScheduleInfo info)
        {
            return info.AltSchedule;
        }
    }
}
