/*
 * Gathers the settings a records management activity may use under one Options element: the
 * action, a filing date, a list of event dates, and retention schedule, freeze and cutoff
 * instruction options. RecordsManagementOptionsSummaryAttribute reads only the member that matches
 * Action, but Clone, Equals and the XML methods carry all of them. The constructor fills every
 * member with an empty value. ReadXml then overwrites in place whichever children the XML
 * contains, so children absent from the XML keep their current values. WriteXml emits the children
 * in the order ReadXml expects them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Holds common data for Records Management options of various activities.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [RecordsManagementOptionsSummary]
    public class RecordsManagementOptions : ILfSerializable, ICloneable, IEquatable<RecordsManagementOptions>
    {
        /// <summary>
        /// Xml Element Name.
        /// </summary>
        public const string XmlElementName = "Options";
        /// <summary>
        /// Action travels as an attribute of the Options element, while the filing date and event
        /// dates are child elements.
        /// </summary>
        private const string ActionXmlAttName = "Action";
        private const string FilingDateXmlElementName = "FilingDate";
        private const string EventDatesXmlElementName = "EventDates";

        /// <summary>
        /// The action must be one of the actions in the RecordsManagementAction enum.
        /// <see cref="RecordsManagementAction"/>
        /// </summary>
        public RecordsManagementAction Action { get; set; }

        /// <summary>
        /// Gets or sets Filing Date.
        /// </summary>
        /// <value>The Filing Date.</value>
        public string FilingDate { get; set; }

        /// <summary>
        /// Gets or sets the list of Event Dates.
        /// </summary>
        /// <value>The list of Event Dates.</value>
        public List<RecordsManagementEventDate> EventDates { get; set; }

        /// <summary>
        /// Gets or sets Retention Schedule Options.
        /// </summary>
        /// <value>The Retention Schedule Options.</value>
        public RecordsManagementRSOptions RetentionScheduleOptions { get; set; }

        /// <summary>
        /// Gets or sets Freeze Options.
        /// </summary>
        /// <value>The Freeze Options.</value>
        public RecordsManagementFreezeOptions FreezeOptions { get; set; }

        /// <summary>
        /// Gets or sets Cutoff Instruction Options.
        /// </summary>
        /// <value>The Cutoff Instruction Options.</value>
        public RecordsManagementCutoffInstructionOptions CutoffInstructionOptions { get; set; }

        /// <summary>
        /// Create a new instance of <see cref="RecordsManagementOptions"/>.
        /// </summary>
        public RecordsManagementOptions()
        {
            FilingDate = string.Empty;
            EventDates = new List<RecordsManagementEventDate>();
            RetentionScheduleOptions = new RecordsManagementRSOptions();
            FreezeOptions = new RecordsManagementFreezeOptions();
            CutoffInstructionOptions = new RecordsManagementCutoffInstructionOptions();
        }

        /// <summary>
        /// Gets the element name associated with this object's XML serialization.
        /// </summary>
        public string ElementName => XmlElementName;

        /// <inheritdoc />
        public object Clone()
        {
            List<RecordsManagementEventDate> eventDates = new List<RecordsManagementEventDate>();
            if (EventDates != null)
            {
                // Event dates are rebuilt field by field, so the clone's list and its entries are
                // separate from this instance's; a null list becomes an empty one.
                eventDates = (EventDates.Select((eventDate) => new RecordsManagementEventDate
                {
                    Id = eventDate.Id,
                    Name = eventDate.Name,
                    Date = eventDate.Date,
                    Description = eventDate.Description
                })).ToList();
            }

            // A null child is replaced by a fresh default instead of being copied as null, so the
            // clone has a default child wherever this instance has none.
            RecordsManagementRSOptions rsOptions = (RetentionScheduleOptions != null) ? RetentionScheduleOptions.Clone() as RecordsManagementRSOptions : new RecordsManagementRSOptions();
            RecordsManagementFreezeOptions freezeOptions = (FreezeOptions != null) ? FreezeOptions.Clone() as RecordsManagementFreezeOptions : new RecordsManagementFreezeOptions();
            RecordsManagementCutoffInstructionOptions cutoffInstructionOptions = (CutoffInstructionOptions != null) ? CutoffInstructionOptions.Clone() as RecordsManagementCutoffInstructionOptions : new RecordsManagementCutoffInstructionOptions();
            // string.Copy requires a non-null FilingDate; the other members are the copies
            // prepared above.
            return new RecordsManagementOptions
            {
                Action = this.Action,
                FilingDate = string.Copy(FilingDate),
                EventDates = eventDates,
                RetentionScheduleOptions = rsOptions,
                FreezeOptions = freezeOptions,
                CutoffInstructionOptions = cutoffInstructionOptions
            };
        }

        /// <inheritdoc />
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Action must be read before IsEmptyElement is checked, because for an empty
                // element the attribute is the only data and ReadEmptyElement moves past it.
                this.Action = XmlUtility.GetAttributeAsEnum<RecordsManagementAction>(reader, ActionXmlAttName);

                // An empty Options element sets only Action; the filing date, event dates and
                // option children keep whatever values they already had.
                if (reader.IsEmptyElement)
                {
                    XmlUtility.ReadEmptyElement(reader);
                    return;
                }

                // From here each child is optional but order matters: every check looks only at
                // the current element, so FilingDate, EventDates, RetentionScheduleOptions,
                // FreezeOptions and CutoffInstructionOptions must appear in that sequence. For
                // example, with FreezeOptions placed before EventDates, the EventDates check is
                // skipped and FreezeOptions is read. EventDates is then left unread, and
                // ReadEndElement fails on it.
                reader.ReadStartElement(XmlElementName);

                if (reader.Name == FilingDateXmlElementName)
                {
                    // ReadElementContentAsString returns the text and moves past the closing tag,
                    // leaving the reader on the next sibling for the following check.
                    this.FilingDate = reader.ReadElementContentAsString();
                }

                if (reader.Name == EventDatesXmlElementName)
                {
                    // The list returned by ReadList replaces the existing list rather than being
                    // merged into it.
                    this.EventDates = XmlUtility.ReadList<RecordsManagementEventDate>(reader, EventDatesXmlElementName, version, provider);
                }

                if (reader.Name == RecordsManagementRSOptions.XmlElementName)
                {
                    // Child objects are read in place, so they must be non-null here, as the
                    // constructor leaves them.
                    this.RetentionScheduleOptions.ReadXml(reader, version, provider);
                }

                if (reader.Name == RecordsManagementFreezeOptions.XmlElementName)
                {
                    this.FreezeOptions.ReadXml(reader, version, provider);
                }

                if (reader.Name == "CutoffInstructionOptions")
                {
                    this.CutoffInstructionOptions.ReadXml(reader, version, provider);
                }

                // Consumes the closing Options tag, which must be the current node once all
                // present children have been read.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc />
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, ActionXmlAttName, this.Action);
            // FilingDate is written even when it is empty.
            writer.WriteElementString(FilingDateXmlElementName, this.FilingDate);
            XmlUtility.WriteList(writer, this.EventDates, EventDatesXmlElementName, provider);
            // Retention schedule and cutoff instruction children are skipped when null, which
            // ReadXml accepts because those checks are optional; FreezeOptions has no such guard
            // and must be set.
            if (this.RetentionScheduleOptions != null)
            {
                this.RetentionScheduleOptions.WriteXml(writer, provider);
            }
            this.FreezeOptions.WriteXml(writer, provider);
            if (this.CutoffInstructionOptions != null)
            {
                this.CutoffInstructionOptions.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
        }

        /// <inheritdoc />
        public bool Equals(RecordsManagementOptions other)
        {
            if (other == null) { return false; }
            // Each nullable child counts as equal when both sides are null or both compare equal;
            // one null and one set makes the objects unequal.
            if (this.RetentionScheduleOptions != null && other.RetentionScheduleOptions != null)
            {
                if (!this.RetentionScheduleOptions.Equals(other.RetentionScheduleOptions))
                {
                    return false;
                }
            }
            else
            {
                if (this.RetentionScheduleOptions == null && other.RetentionScheduleOptions != null)
                {
                    return false;
                }
                if (this.RetentionScheduleOptions != null && other.RetentionScheduleOptions == null)
                {
                    return false;
                }
            }
            if (this.CutoffInstructionOptions != null && other.CutoffInstructionOptions != null)
            {
                if (!this.CutoffInstructionOptions.Equals(other.CutoffInstructionOptions))
                {
                    return false;
                }
            }
            else
            {
                if (this.CutoffInstructionOptions == null && other.CutoffInstructionOptions != null)
                {
                    return false;
                }
                if (this.CutoffInstructionOptions != null && other.CutoffInstructionOptions == null)
                {
                    return false;
                }
            }
            // FreezeOptions is compared without a null guard, so it must be set on this instance.
            if (this.Action != other.Action
                || !string.Equals(FilingDate, other.FilingDate)
                || !this.FreezeOptions.Equals(other.FreezeOptions))
            {
                return false;
            }

            // Both lists must be non-null. Once the counts match, entries are compared position by
            // position, so [A, B] and [B, A] are unequal even with the same entries.
            if (EventDates.Count != other.EventDates.Count)
            {
                return false;
            }

            for (int i = 0; i < EventDates.Count; i++)
            {
                RecordsManagementEventDate eventDate1 = EventDates[i];
                RecordsManagementEventDate eventDate2 = other.EventDates[i];
                if (!eventDate1.Equals(eventDate2))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
