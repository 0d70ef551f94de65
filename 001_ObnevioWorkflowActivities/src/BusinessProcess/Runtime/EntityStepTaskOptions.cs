using System;
using System.Collections.Generic;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using System.Globalization;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    /// <summary>
    /// Task options when creating an entity
    /// </summary>
    [Serializable]
    public class EntityStepTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Fields
        /// <summary>
        /// XML element name of the options
        /// </summary>
        public const string XmlElementName = "EntityStepTaskOptions";
        /// <summary>
        /// XML attribute name for workflow business process flags.
        /// </summary>
        public const string XmlAttributeFlags = "Flags";
        /// <summary>
        /// XML attribute name for the phase value.
        /// </summary>
        public const string XmlAttributePhase = "Phase";
        /// <summary>
        /// XML attribute name for the business process instance id.
        /// </summary>
        public const string XmlAttributeEntityId = "EntityId";
        /// <summary>
        /// XML attribute name for the business process instance id in the database
        /// </summary>
        public const string XmlAttributeDatabaseEntityId = "DatabaseEntityId";
        /// <summary>
        /// XML element name for the step id.
        /// </summary>
        public const string XmlAttributeStepId = "StepId";
        /// <summary>
        /// XML attribute name for the due date
        /// </summary>
        public const string XmlAttributeDueDate = "DueDate";
        /// <summary>
        /// XML attribute name for the start date
        /// </summary>
        public const string XmlAttributeStartDate = "StartDate";
        /// <summary>
        /// XML element name for participants.
        /// </summary>
        public const string XmlElementParticipants = "Participants";
        /// <summary>
        /// XML element name for instructions.
        /// </summary>
        public const string XmlElementInstructions = "Instructions";
        /// <summary>
        /// XML attribute name for parent step.
        /// </summary>
        public const string XmlAttributeParentStep = "ParentStep";
        /// <summary>
        /// XML attribute name for parent step name.
        /// </summary>
        public const string XmlAttributeParentStepName = "ParentStepName";
        /// <summary>
        /// Phase number for starting an entity.
        /// </summary>
        public const int Phase_Starting = 0;
        /// <summary>
        /// Phase number for completing an entity.
        /// </summary>
        public const int Phase_Completion = 1;
        /// <summary>
        /// Phase number for canceling an entity.
        /// </summary>
        public const int Phase_Canceling = 2;
        /// <summary>
        /// Phase number for updating an entity.
        /// </summary>
        public const int Phase_Updating = 3;
        /// <summary>
        /// Phase number for updating participants.
        /// </summary>
        public const int Phase_UpdatingParticipants = 4;
        /// <summary>
        /// Phase number for updating instructions.
        /// </summary>
        public const int Phase_UpdatingInstructions = 5;
        /// <summary>
        /// Phase number for updating due date.
        /// </summary>
        public const int Phase_UpdatingDueDate = 6;
        /// <summary>
        /// XML attribute name for the substep duration.
        /// </summary>
        public const string XmlAttributeSubstepDuration = "SubstepDuration";
        /// <summary>
        /// XML attribute name for the step completion time.
        /// </summary>
        public const string XmlAttributeEndDate = "EndDate";
        /// <summary>
        /// XML attribute name for the update flags.
        /// </summary>
        public const string XmlAttributeUpdateFlags = "UpdateFlags";
        /// <summary>
        /// XML attribute name for the activity name.
        /// </summary>
        public const string XmlAttributeActivityName = "Activity";
        private long databaseEntityId;
        private WorkflowBusinessProcessFlags flags;
        /// <summary>
        /// A new instance starts in the starting phase, so options read without a phase attribute
        /// behave as a step start.
        /// </summary>
        private int phase = Phase_Starting;
        private EntityStepReportingOptions reportingOptions = new EntityStepReportingOptions();
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private long entityId;
        private long stepId;
        private Nullable<DateTime> dueDate;
        private Nullable<DateTime> startDate;
        private Nullable<DateTime> endDate;
        private string instructions;
        private List<EntityStepTaskParticipant> participants = new List<EntityStepTaskParticipant>();
        private Nullable<long> parentStep;
        private string parentStepName;
        /// <summary>
        /// Zero means no substep duration; ReadXml falls back to the same value when the attribute
        /// is absent.
        /// </summary>
        private TimeSpan substepDuration = TimeSpan.Zero;
        /// <summary>
        /// None is the default, and WriteXml leaves the attribute out in that case so the reader
        /// restores None.
        /// </summary>
        private EntityStepTaskUpdateFlags updateFlags = EntityStepTaskUpdateFlags.None;
        private string activityName;
        #endregion

        #region Properties
        /// <summary>
        /// Gets & Sets the synchronous duration of substeps in this step
        /// </summary>
        public TimeSpan SubstepDuration
        {
            get { return substepDuration; }
            set { substepDuration = value; }
        }
        /// <summary>
        /// Gets and sets the flags for updating the step
        /// </summary>
        public EntityStepTaskUpdateFlags UpdateFlags
        {
            get { return updateFlags; }
            set { updateFlags = value; }
        }
        /// <summary>
        /// Gets & Sets the base profile
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        /// <summary>
        /// Gets the participants
        /// </summary>
        public List<EntityStepTaskParticipant> Participants
        {
            get { return participants; }
        }
        /// <summary>
        /// Gets & sets the reporting options
        /// </summary>
        public EntityStepReportingOptions ReportingOptions
        {
            get { return reportingOptions; }
            set { reportingOptions = value; }
        }
        /// <summary>
        /// Gets and sets the tasks entity Id
        /// </summary>
        public long EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }
        /// <summary>
        /// Gets or sets entity Id for the BusinessProcess database.
        /// </summary>
        public long DatabaseEntityId
        {
            get { return databaseEntityId; }
            set { databaseEntityId = value; }
        }
        /// <summary>
        /// Gets or sets the step identifier.
        /// </summary>
        public long StepId
        {
            get { return stepId; }
            set { stepId = value; }
        }
        /// <summary>
        /// Gets or sets the phase.
        /// </summary>
        public int Phase
        {
            get { return phase; }
            set { phase = value; }
        }
        /// <summary>
        /// Due date if adding/updating step
        /// </summary>
        public Nullable<DateTime> DueDate
        {
            get { return dueDate; }
            set { dueDate = value; }
        }
        /// <summary>
        /// Start date if adding/updating step
        /// </summary>
        public Nullable<DateTime> StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }
        /// <summary>
        /// Gets & Sets the time the process was completed within the task
        /// </summary>
        public Nullable<DateTime> EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }
        /// <summary>
        /// Instructions
        /// </summary>
        public string Instructions
        {
            get { return instructions; }
            set { instructions = value; }
        }
        /// <summary>
        /// Workflow BusinessProcess flags to use in executing ths activity.
        /// </summary>
        public WorkflowBusinessProcessFlags Flags
        {
            get { return flags; }
            set { flags = value; }
        }
        /// <summary>
        /// ID of the parent step if this is a sub task.
        /// </summary>
        public Nullable<long> ParentStep
        {
            get { return parentStep; }
            set { parentStep = value; }
        }
        /// <summary>
        /// Name of the parent step if this is a sub task.
        /// </summary>
        public string ParentStepName
        {
            get { return parentStepName; }
            set { parentStepName = value; }
        }
        /// <summary>
        /// Gets and sets the name of the activity on the process.
        /// </summary>
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the module class.
        /// </summary>
        /// <returns></returns>
        public Type GetModule()
        {
            return typeof(EntityStepTaskModule);
        }
        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <value>Name of the element.</value>
        public string ElementName
        {
            get { return XmlElementName; }
        }
        /// <summary>
        /// Writes XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFlags, flags);
            XmlUtility.WriteAttributeString(writer, XmlAttributePhase, phase);
            XmlUtility.WriteAttributeString(writer, XmlAttributeStepId, stepId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeEntityId, entityId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeDatabaseEntityId, databaseEntityId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeSubstepDuration, substepDuration);
            writer.WriteAttributeString(XmlAttributeActivityName, activityName);
            // The update flags attribute is written only when some flag is set; the reader's
            // default of None makes the round trip exact.
            if (UpdateFlags != EntityStepTaskUpdateFlags.None)
                XmlUtility.WriteAttributeString(writer, XmlAttributeUpdateFlags, updateFlags);

            // The parent step name is written only together with the parent step id; a name
            // without an id is not kept.
            if (parentStep != null)
            {
                XmlUtility.WriteAttributeString(writer, XmlAttributeParentStep, parentStep.Value);
                writer.WriteAttributeString(XmlAttributeParentStepName, ParentStepName);
            }
            // Dates are written with the invariant culture so the text parses the same on any
            // server locale, for example "03/15/2024 14:30:00".
            if (dueDate != null)
                writer.WriteAttributeString(XmlAttributeDueDate, dueDate.Value.ToString(CultureInfo.InvariantCulture));
            if (startDate != null)
                writer.WriteAttributeString(XmlAttributeStartDate, startDate.Value.ToString(CultureInfo.InvariantCulture));
            if (endDate != null)
                writer.WriteAttributeString(XmlAttributeEndDate, endDate.Value.ToString(CultureInfo.InvariantCulture));

            // Child elements are written in a fixed order: profile, reporting options,
            // participants, then instructions. ReadXml consumes them in that same order, so both
            // methods must change together.
            profile.WriteXml(writer, provider);
            reportingOptions.WriteXml(writer, provider);
            XmlUtility.WriteList(writer, participants, XmlElementParticipants, provider);
            // The instructions element is always written, even when instructions is null, so the
            // reader usually finds it.
            writer.WriteElementString(XmlElementInstructions, instructions);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Reads XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            // When the reader is not on this element nothing is read or consumed, and the fields
            // keep their current values.
            if (reader.Name == XmlElementName)
            {
                // Without a Flags attribute the options default to remote execution rather than to
                // no flags.
                flags = XmlUtility.GetAttributeAsEnum<WorkflowBusinessProcessFlags>(reader, XmlAttributeFlags, WorkflowBusinessProcessFlags.RemoteExecution);
                phase = XmlUtility.GetAttributeAsInt32(reader, XmlAttributePhase);
                stepId = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeStepId);
                entityId = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeEntityId);
                databaseEntityId = XmlUtility.GetAttributeAsInt64(reader, XmlAttributeDatabaseEntityId);
                substepDuration = XmlUtility.GetAttributeAsTimeSpan(reader, XmlAttributeSubstepDuration, TimeSpan.Zero);
                updateFlags = XmlUtility.GetAttributeAsEnum<EntityStepTaskUpdateFlags>(reader, XmlAttributeUpdateFlags, EntityStepTaskUpdateFlags.None);
                activityName = reader.GetAttribute(XmlAttributeActivityName);
                string parentStepString = reader.GetAttribute(XmlAttributeParentStep);
                long ss;
                // A parent step that is missing or not a number leaves parentStep unchanged and
                // also skips the parent step name.
                if (!string.IsNullOrEmpty(parentStepString) && long.TryParse(parentStepString, NumberStyles.Any, CultureInfo.InvariantCulture, out ss))
                {
                    parentStep = ss;
                    ParentStepName = reader.GetAttribute(XmlAttributeParentStepName);
                }
                string dueDateAttribute = reader.GetAttribute(XmlAttributeDueDate);
                DateTime d;
                // A date is parsed as UTC when it carries no zone and then converted to UTC, so
                // stored dates are always UTC; text that fails to parse leaves the field
                // unchanged.
                if (!string.IsNullOrEmpty(dueDateAttribute) && DateTime.TryParse(dueDateAttribute, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d))
                {
                    dueDate = d.ToUniversalTime();
                }
                string startDateAttribute = reader.GetAttribute(XmlAttributeStartDate);
                DateTime d2;
                if (!string.IsNullOrEmpty(startDateAttribute) && DateTime.TryParse(startDateAttribute, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d2))
                {
                    startDate = d2.ToUniversalTime();
                }
                string endDateAttribute = reader.GetAttribute(XmlAttributeEndDate);
                DateTime d3;
                if (!string.IsNullOrEmpty(endDateAttribute) && DateTime.TryParse(endDateAttribute, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d3))
                {
                    endDate = d3.ToUniversalTime();
                }
                // All attributes must be read before this call, since moving past the start tag
                // makes them unavailable.
                reader.ReadStartElement(XmlElementName);
                profile.ReadXml(reader, version, provider);
                reportingOptions.ReadXml(reader, version, provider);
                // The participants list is replaced, not appended to, so a reused instance does
                // not collect duplicates.
                participants = XmlUtility.ReadList<EntityStepTaskParticipant>(reader, XmlElementParticipants, version, provider);
                // Instructions are optional on read, so XML without the element keeps the previous
                // value.
                if (reader.Name == XmlElementInstructions)
                {
                    instructions = reader.ReadElementContentAsString();
                }
                // Closes this options element; it assumes the reader is now on its end tag after
                // the optional instructions.
                reader.ReadEndElement();
            }
        }
        #endregion
    }
}
