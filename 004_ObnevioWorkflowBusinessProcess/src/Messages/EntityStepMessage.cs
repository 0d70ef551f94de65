using System;
using System.Xml;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Obnevio.Workflow.BusinessProcess.Messages
{
    /// <summary>
    /// Represents a journalized record for when
    /// a step has started or resumed.
    /// </summary>
    [ComVisible(false)]
    public class EntityStepMessage : BusinessProcessMessage, IEntityStepMessage
    {
        /// <summary>
        /// Name of the root element. ReadXml only parses when the reader sits on this element, and
        /// the factory seeks it by this name.
        /// </summary>
        public const string XmlElementName = "EntityStep";

        /// <summary>
        /// Journal schema (MIME-type) string that JournalMessageFactory matches, ignoring case, to
        /// choose this message type.
        /// </summary>
        public const string JournalSchema = "application/x-wf-entity-step";

        private DateTime? endDate = null;
        private DateTime? dueDate = null;

        /// <summary>
        /// The step's tracking id
        /// </summary>
        public long StepId { get; set; }

        /// <summary>
        /// The name of the step
        /// </summary>
        public string StepName { get; set; }

        /// <summary>
        /// The time that the step started
        /// </summary>
        public DateTime StartTimeUTC { get; set; }

        /// <summary>
        /// The step's parent name, <see langword="null"/> if the step has no parent.
        /// </summary>
        public string ParentStepName { get; set; }

        /// <summary>
        /// The step's parent's tracking id, <see langword="null"/> if the step has no parent.
        /// </summary>
        public long ParentStepId { get; set; }

        /// <summary>
        /// Zero or a negative id means no parent, because ReadXml stores 0 when ParentStepId is
        /// absent or unparsable.
        /// </summary>
        public bool HasParentStep
        {
            get { return ParentStepId > 0; }
        }

        public override EntityMessageType Type
        {
            get { return EntityMessageType.EntityStep; }
        }

        /// <summary>
        /// The time that the step started
        /// </summary>
        public DateTime StartTime
        {
            // StartTimeUTC is the stored value. The local view converts it on each read and write,
            // so the UTC field stays the single source.
            get
            {
                return StartTimeUTC.ToLocalTime();
            }
            set
            {
                StartTimeUTC = value.ToUniversalTime();
            }
        }

        /// <summary>
        /// The End Time of the step. Used for step notifications.
        /// </summary>
        public DateTime? EndTimeUTC
        {
            get
            {
                return endDate;
            }
            set
            {
                // DateTime.MinValue counts as "no end time", so a default DateTime never shows up
                // as a real end.
                if (value == DateTime.MinValue)
                {
                    endDate = null;
                }
                else
                {
                    endDate = value;
                }
            }
        }

        /// <summary>
        /// The End Time of the step. Used for step notifications.
        /// </summary>
        public DateTime? EndTime
        {
            get
            {
                if (endDate.HasValue)
                {
                    return endDate.Value.ToLocalTime();
                }
                return null;
            }
            // Local values are converted to UTC before storage, so EndTime and EndTimeUTC share
            // one backing field.
            set
            {
                if (value.HasValue)
                {
                    endDate = value.Value.ToUniversalTime();
                }
                else
                {
                    endDate = null;
                }
            }
        }

        /// <summary>
        /// The Due Date of the step. Used for step notifications.
        /// </summary>
        public DateTime? DueDateUTC
        {
            get
            {
                return dueDate;
            }
            set
            {
                // As with EndTimeUTC, DateTime.MinValue clears the due date instead of storing it.
                if (value == DateTime.MinValue)
                {
                    dueDate = null;
                }
                else
                {
                    dueDate = value;
                }
            }
        }

        /// <summary>      
        /// Returns true if this step has an end time.
        /// This is used for step notifications.
        /// </summary>
        public bool HasEndTime
        {
            get { return endDate.HasValue; }
        }

        /// <summary>
        /// Returns true if this step has a due date
        /// </summary>
        public bool HasDueDate
        {
            get { return dueDate.HasValue; }
        }

        /// <summary>
        /// The Due Date of the step. Used for step notifications.
        /// </summary>
        public DateTime? DueDate
        {
            get
            {
                if (dueDate.HasValue)
                {
                    return dueDate.Value.ToLocalTime();
                }
                return null;
            }
            set
            {
                if (value.HasValue)
                {
                    dueDate = value.Value.ToUniversalTime();
                }
                else
                {
                    dueDate = null;
                }
            }
        }

        /// <summary>
        /// Explicit interface form: a missing due date is returned as DateTime.MinValue because the
        /// interface type is not nullable.
        /// </summary>
        DateTime IEntityStepMessage.DueDate
        {
            get { return DueDate ?? DateTime.MinValue; }
        }

        DateTime IEntityStepMessage.EndTime
        {
            get { return EndTime ?? DateTime.MinValue; }
        }

        /// <summary> 
        /// Average amount of time for this step, this is used in step notifications.
        /// </summary>
        public TimeSpan StepAverage { get; set; }

        /// <summary>
        /// The interface exposes the average as a double number of seconds. For example, 00:01:30
        /// becomes 90.
        /// </summary>
        double IEntityStepMessage.StepAverage
        {
            get { return StepAverage.TotalSeconds; }
        }


        /// <summary>
        /// The to-do mesage that instructs the user what to do.
        /// </summary>
        public string ResolutionMessage { get; set; }

        public override void ReadXml(XmlReader reader)
        {
            // Does nothing unless the reader is positioned on the EntityStep element. The caller
            // is expected to have moved there first.
            if (reader.Name == XmlElementName)
            {
                this.StepName = reader.GetAttribute("Name");

                var strAvg = reader.GetAttribute("Avg");
                TimeSpan avg;
                // If Avg is missing or unparsable, the current StepAverage is kept (TimeSpan.Zero
                // on a new message).
                if (TimeSpan.TryParse(strAvg, out avg))
                {
                    this.StepAverage = avg;
                }

                var strStart = reader.GetAttribute("Start");
                DateTime start;
                //we want universal time. The 2nd argument "AssumeUniversal" refers to source format, not the
                //time output.
                if (DateTime.TryParse(strStart, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out start))
                {
                    this.StartTimeUTC = start;
                }
                var strEnd = reader.GetAttribute("End");
                DateTime end;
                // If End is absent, TryParse fails, so endDate keeps its prior value and stays
                // null on a new message.
                if (DateTime.TryParse(strEnd, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out end))
                {
                    this.EndTimeUTC = end;
                }

                var strDueDate = reader.GetAttribute("DueDate");
                DateTime dueDate;
                if (DateTime.TryParse(strDueDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dueDate))
                {
                    this.DueDateUTC = dueDate;
                }

                var strStepId = reader.GetAttribute("StepId");
                long stepId;
                // A missing or malformed StepId falls back to 0 instead of throwing.
                if (!long.TryParse(strStepId, NumberStyles.Any, CultureInfo.InvariantCulture, out stepId))
                {
                    stepId = 0;
                }
                this.StepId = stepId;

                var strParentStepId = reader.GetAttribute("ParentStepId");
                long parentStepId = 0;
                if (string.IsNullOrEmpty(strParentStepId) || !long.TryParse(strParentStepId, NumberStyles.Any, CultureInfo.InvariantCulture, out parentStepId))
                {
                    parentStepId = 0;
                }
                this.ParentStepId = parentStepId;
                this.ParentStepName = reader.GetAttribute("ParentStepName");

                // Attribute reads must come before ReadStartElement, because that call moves the
                // reader off the element and its attributes.
                reader.ReadStartElement(XmlElementName);
                // Reads the single Resolution child written by WriteXml. An element with no
                // children would throw here.
                this.ResolutionMessage = reader.ReadElementContentAsString();
                reader.ReadEndElement();
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Name", this.StepName);
            // Written with TimeSpan's invariant format, which TimeSpan.TryParse reads back.
            writer.WriteAttributeString("Avg", this.StepAverage.ToString());
            // Invariant culture so the text parses back in ReadXml whatever the server locale is.
            writer.WriteAttributeString("Start", this.StartTimeUTC.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("StepId", this.StepId.ToString(CultureInfo.InvariantCulture));

            // End and DueDate are left out when unset, which ReadXml reads back as null.
            if (endDate.HasValue)
            {
                writer.WriteAttributeString("End", endDate.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (dueDate.HasValue)
            {
                writer.WriteAttributeString("DueDate", dueDate.Value.ToString(CultureInfo.InvariantCulture));
            }

            // The parent attributes are written only for a positive id. This matches the default
            // ReadXml applies when they are absent.
            if (this.HasParentStep)
            {
                writer.WriteAttributeString("ParentStepId", this.ParentStepId.ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("ParentStepName", this.ParentStepName);
            }

            writer.WriteElementString("Resolution", this.ResolutionMessage);
            writer.WriteEndElement();
        }
    }
}
