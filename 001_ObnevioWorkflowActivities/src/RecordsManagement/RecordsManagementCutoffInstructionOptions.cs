using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Cutoff-instruction settings kept with the activity. The XML names here differ from
    /// CutoffInstructionInfo: the element is CutoffInstructionOptions, and the calendar cycle and
    /// trigger attributes have no "Id" suffix.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class RecordsManagementCutoffInstructionOptions : ILfSerializable, ICloneable, IEquatable<RecordsManagementCutoffInstructionOptions>
    {
        // Summary:
        //     Identifies which Obnevio retention type to use for creating the cutoff instruction.
        [Serializable]
        public enum RARetentionType
        {
            // Summary:
            //     Represents retention type not specified. This should only occur if reading from a file saved in an old version.
            Unknown = 0,
            //
            // Summary:
            //     The retention period is after a record-triggering event occurs.
            Event = 1,
            //
            // Summary:
            //     The retention period is after a specified time.
            Time = 2,
            //
            // Summary:
            //     The retention period is after a specified time and a record-triggering
            //     event occurs.
            TimeAndEvent = 3,
            //
            // Summary:
            //     The retention period is after a new version of that record is created.
            Superseded = 4,
            //
            // Summary:
            //     The retention period is identical to that of the specified disposition
            //     stage.
            LinkedDisposition = 5,
            //
            // Summary:
            //     The retention period occurs after specified intervals of time.
            Interval = 6,
            //
            // Summary:
            //     The retention period occurs after specified intervals of time and a
            //     record-triggering event occurs.
            IntervalAndEvent = 7,
        }

        // Summary:
        //     Identifies which type of action to take when a retention trigger is
        //     applicable to a record.
        [Serializable]
        public enum RARetentionTriggerAction
        {
            // Summary:
            //     No action is taken when the event occurs.
            None = 0,
            //
            // Summary:
            //     Moves the record to another location; however, the location must be
            //     identical to the one specified when the retention schedule is created.
            //     When a transfer is performed, the record retains any links to its current
            //     location.
            Transfer = 88,
            //
            // Summary:
            //     Moves the record to another location; the location does not have to
            //     be the same one specified in the retention schedule. When a transfer
            //     is performed, the record retains any links to its original location.
            TransferAny = 65,
            //
            // Summary:
            //     The record enters the specified disposition stage as specified for
            //     the next cutoff activity. A disposition action has no impact if it
            //     is specified in a retention schedule that automatically generates disposition
            //     work list entries based on triggering events.
            Disposition = 70,
        }

        #region Constructor
        public RecordsManagementCutoffInstructionOptions()
        { }
        #endregion

        #region Properties
        public int Id { get; set; }

        // Summary:
        //     Represents the name of the activity.
        public string Name { get; set; }
        //
        // Summary:
        //     Represents the description of the activity.
        public string Description { get; set; }
        //
        // Summary:
        //     Represents the retention type of the activity.
        public RARetentionType RetentionType { get; set; }
        //
        // Summary:
        //     Represents the calendar cycle id of the activity.
        public int CalendarCycleId { get; set; }
        //
        // Summary:
        //     Represents the interval of the activity.
        public int Interval { get; set; }
        //
        // Summary:
        //     Represents the trigger action of the activity.
        public RARetentionTriggerAction TriggerAction { get; set; }
        //
        // Summary:
        //     Represents the trigger location of the activity.
        public int TriggerLocation { get; set; }
        //
        // Summary:
        //     Represents the trigger link type of the activity.
        public int TriggerLinkType { get; set; }
        #endregion

        /// <summary>
        /// This one is public so that containing options can recognise the element when reading.
        /// </summary>
        public const string XmlElementName = "CutoffInstructionOptions";
        private const string XmlAttributeId = "Id";
        private const string XmlAttributeName = "Name";
        private const string XmlAttributeDescription = "Description";
        private const string XmlAttributeRetentionType = "RetentionType";
        private const string XmlAttributeCalendarCycle = "CalendarCycle";
        private const string XmlAttributeInterval = "Interval";
        private const string XmlAttributeTriggerAction = "TriggerAction";
        private const string XmlAttributeTriggerLocation = "TriggerLocation";
        private const string XmlAttributeTriggerLinkType = "TriggerLinkType";

        #region ICloneable Members
        /// <summary>
        /// A shallow copy is enough, because every member is a value type or a string.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion

        #region ILfSerializable
        /// <summary>
        /// The reader must sit on a CutoffInstructionOptions element, or an unexpected-element
        /// error is raised. Missing attributes take defaults: an older file with no retention type
        /// reads as Unknown.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, System.IServiceProvider provider)
        {
            if (reader.Name == RecordsManagementCutoffInstructionOptions.XmlElementName)
            {
                Id = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId, 0);
                Name = XmlUtility.GetAttributeAsString(reader, XmlAttributeName, string.Empty);
                Description = XmlUtility.GetAttributeAsString(reader, XmlAttributeDescription, string.Empty);
                RetentionType = XmlUtility.GetAttributeAsEnum(reader, XmlAttributeRetentionType, RARetentionType.Unknown);
                // The attribute is named CalendarCycle while the property is CalendarCycleId. Both
                // the reader and the writer must keep this pairing.
                CalendarCycleId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeCalendarCycle, 0);
                Interval = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeInterval, 0);
                TriggerAction = XmlUtility.GetAttributeAsEnum(reader, XmlAttributeTriggerAction, RARetentionTriggerAction.None);
                TriggerLocation = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeTriggerLocation, 0);
                TriggerLinkType = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeTriggerLinkType, 0);

                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, RecordsManagementCutoffInstructionOptions.XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, System.IServiceProvider provider)
        {

            writer.WriteStartElement(RecordsManagementCutoffInstructionOptions.XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, Id);
            writer.WriteAttributeString(XmlAttributeName, Name);
            writer.WriteAttributeString(XmlAttributeDescription, Description);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRetentionType, RetentionType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCalendarCycle, CalendarCycleId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeInterval, Interval);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTriggerAction, TriggerAction);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTriggerLocation, TriggerLocation);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTriggerLinkType, TriggerLinkType);
            writer.WriteEndElement();
        }
        #endregion

        #region IEquatable Members
        /// <summary>
        /// Compares all nine persisted fields, and strings are compared by ordinal value.
        /// GetHashCode is not overridden, so these objects should not be used as hash keys on the
        /// strength of this equality.
        /// </summary>
        public bool Equals(RecordsManagementCutoffInstructionOptions other)
        {
            if (other == null)
            {
                return false;
            }

            if (this.Id != other.Id || !string.Equals(this.Name, other.Name) || !string.Equals(this.Description, other.Description) ||
                this.RetentionType != other.RetentionType || this.CalendarCycleId != other.CalendarCycleId || this.Interval != other.Interval ||
                this.TriggerAction != other.TriggerAction || this.TriggerLocation != other.TriggerLocation || this.TriggerLinkType != other.TriggerLinkType)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
