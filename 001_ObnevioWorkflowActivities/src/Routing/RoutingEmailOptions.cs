using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Escalation;
using Obnevio.Workflow.Activities.Email;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// This class represents the options for routing email escalations.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializableAttribute]
    public class RoutingEmailOptions : System.ICloneable, ILfSerializable, IEquatable<RoutingEmailOptions>
    {
        public const string XmlElementName = "RoutingEmail";
        public const string XmlAttributeName = "Name";
        public const string XmlAttributeDefaultName = "DefaultName";
        public const string XmlAttributeActive = "Active";

        private Email.Email email;
        private string name;
        /// <summary>
        /// Used by Name when neither an explicit name nor an e-mail subject is set.
        /// </summary>
        private string defaultName = Resources.DefaultEmailName;
        private TimerEventOptions timerOptions = new TimerEventOptions();

        #region Constructor
        /// <summary>
        /// Creates a <see cref="RoutingEmailOptions"/>.
        /// </summary>
        public RoutingEmailOptions()
        {
            email = null;
        }
        #endregion

        #region IEquatable
        /// <summary>
        /// Overrides the IEquatable.Equals
        /// </summary>
        /// <param name="other">The RoutingEmailOptions to compare with the current object.</param>
        public bool Equals(RoutingEmailOptions other)
        {
            if (other == null)
            {
                return false;
            }

            // compare properties objects: name 
            if (!string.Equals(name, other.name))
            {
                return false;
            }

            // compare properties objects: timerOptions 
            if (!this.timerOptions.Equals(other.timerOptions))
            {
                return false;
            }

            // compare properties objects: email
            if ((this.email == null) ^ (other.email == null))
            {
                return false;
            }

            if (this.email != null)
            {
                if (!this.email.Equals(other.email))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The email configuration.
        /// </summary>
        public Email.Email Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// The <see cref="TimerEventOptions"/> defines Timer wait time.
        /// </summary>
        public TimerEventOptions TimerOptions
        {
            get
            {
                return timerOptions;
            }
            set
            {
                timerOptions = value;
            }
        }

        /// <summary>
        /// Whether or not the email escalation should repeat.
        /// </summary>
        public bool ActiveSchedule
        {
            // The repeat flag lives inside the timer options, so replacing TimerOptions also
            // replaces this value; TimerOptions must not be null.
            get { return TimerOptions.RepeatOptions.RetryMultipleTimes; }
            set { TimerOptions.RepeatOptions.RetryMultipleTimes = value; }
        }

        /// <summary>
        /// The name of the RoutingEmailOptions.
        /// </summary>
        public string Name
        {
            get
            {
                // Name falls back in order: explicit name, then e-mail subject, then the default
                // name. The stored name is therefore not always what the getter returns.
                if (!string.IsNullOrEmpty(name))
                    return name;
                else if (null != Email && !string.IsNullOrEmpty(Email.Subject))
                    return Email.Subject;
                else
                    return defaultName;
            }
            set { name = value; }
        }

        /// <summary>
        /// The default name of the RoutingEmailOptions.
        /// </summary>
        public string DefaultName
        {
            get
            {
                return defaultName;
            }
            set
            {
                defaultName = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clones this instance of the RoutingEmailOptions.
        /// </summary>
        /// <returns>An exact copy of this instance of the RoutingEmailOptions.</returns>
        public RoutingEmailOptions Clone()
        {
            // MemberwiseClone shares references, so the e-mail and timer options are copied
            // separately to keep the clone independent of this instance.
            RoutingEmailOptions clone = (RoutingEmailOptions)MemberwiseClone();
            if (email != null)
            {
                clone.email = email.Clone();
            }           
            clone.TimerOptions = timerOptions.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Returns the name of the RoutingEmailOptions along with the schedule, if 
        /// <see cref="ActiveSchedule"/> is set to true.
        /// </summary>
        public override string ToString()
        {
            string retVal = Name;

            // Only repeating schedules add the summary, for example "Reminder (summary text)".
            if (ActiveSchedule)
            {
                string summary = GetScheduleSummary();

                retVal = String.Format("{0} ({1})", retVal, summary);
            }

            return retVal;
        }

        /// <summary>
        /// Returns a summary of the scheduling configuration.
        /// </summary>
        /// <returns>The summary of the timer options.</returns>
        public string GetScheduleSummary()
        {
            int repeatCount;
            // A count that does not parse, for example a token, is treated as repeating. So are
            // counts of 2 or more. Only a parsed count of 1 or less takes the one-time wording.
            if (!int.TryParse(TimerOptions.RepeatOptions.MaximumExecutionCount, out repeatCount) || repeatCount > 1)// if more than one time
            {
                string waitTimeUnitString = AttributeHelper.GetDisplayName<Escalation.UnitsOfTime>(TimerOptions.RepeatOptions.WaitTimeUnit);

                // absolute date-time
                if (TimerOptions.InitialWait.UseSpecificDateTime)
                {
                    string dateTime = TimerOptions.InitialWait.SpecifiedDateTime;
                    if (!String.IsNullOrWhiteSpace(dateTime))
                    {
                        // The stored date is shown in local culture form when it converts;
                        // otherwise the raw text is shown as is.
                        CurrentCultureDateTime convertDateTime = new CurrentCultureDateTime(dateTime, true, true);
                        if (convertDateTime.ConversionSuccessful)
                        {
                            dateTime = convertDateTime.LocalValue;
                        }
                    }

                    return String.Format(Summaries.RoutingEmailOptions_Many_Date, TimerOptions.RepeatOptions.MaximumExecutionCount,
                        dateTime, TimerOptions.RepeatOptions.WaitTime, waitTimeUnitString);
                }
                else// absolute duration
                {
                    string initialWaitUnits;
                    UnitsOfTime initialWaitUnit;

                    GetInitialWait(out initialWaitUnits, out initialWaitUnit);

                    string initialWaitUnitString = AttributeHelper.GetDisplayName<Escalation.UnitsOfTime>(initialWaitUnit);

                    return String.Format(Summaries.RoutingEmailOptions_Many_Duration, TimerOptions.RepeatOptions.MaximumExecutionCount,
                        initialWaitUnits, initialWaitUnitString, TimerOptions.RepeatOptions.WaitTime, waitTimeUnitString);
                }
            }
            else
            {
                // absolute date-time
                if (TimerOptions.InitialWait.UseSpecificDateTime)
                {
                    string dateTime = TimerOptions.InitialWait.SpecifiedDateTime;
                    if (!String.IsNullOrWhiteSpace(dateTime))
                    {
                        CurrentCultureDateTime convertDateTime = new CurrentCultureDateTime(dateTime, true, true);
                        if (convertDateTime.ConversionSuccessful)
                        {
                            dateTime = convertDateTime.LocalValue;
                        }
                    }

                    return string.Format(Summaries.RoutingEmailOptions_Once_Date, dateTime);
                }
                else // absolute duration
                {
                    string initialWaitUnits;
                    UnitsOfTime initialWaitUnit;

                    GetInitialWait(out initialWaitUnits, out initialWaitUnit);

                    string initialWaitUnitString = AttributeHelper.GetDisplayName<Escalation.UnitsOfTime>(initialWaitUnit);

                    return string.Format(Summaries.RoutingEmailOptions_Once_Duration, initialWaitUnits, initialWaitUnitString);
                }
            }
        }

        /// <summary>
        /// Finds the value and unit for the absolute duration.
        /// </summary>
        /// <param name="value">The wait value.</param>
        /// <param name="unit">The <see cref="Escalation.UnitsOfTime"/> for the wait.</param>
        public void GetInitialWait(out string value, out UnitsOfTime unit)
        {
            // The first unit that holds a token or a positive integer wins. For example, Days "0",
            // Hours "3" gives 3 Hours.
            int daysAsInt;
            int hoursAsInt;
            int minutesAsInt;

            // Token text counts as set even though its value is unknown until runtime.
            if (TokenParser.HasTokens(TimerOptions.InitialWait.Days)
                || (Int32.TryParse(TimerOptions.InitialWait.Days, out daysAsInt) && daysAsInt > 0))
            {
                unit = UnitsOfTime.Days;
                value = TimerOptions.InitialWait.Days;
            }
            else if (TokenParser.HasTokens(TimerOptions.InitialWait.Hours)
                || (Int32.TryParse(TimerOptions.InitialWait.Hours, out hoursAsInt) && hoursAsInt > 0))
            {
                unit = UnitsOfTime.Hours;
                value = TimerOptions.InitialWait.Hours;
            }
            else if (TokenParser.HasTokens(TimerOptions.InitialWait.Minutes)
                || (Int32.TryParse(TimerOptions.InitialWait.Minutes, out minutesAsInt) && minutesAsInt > 0))
            {
                unit = UnitsOfTime.Minutes;
                value = TimerOptions.InitialWait.Minutes;
            }
            else
            {
                // When nothing is set, the summary shows 1 Days rather than an empty wait.
                unit = UnitsOfTime.Days;
                value = "1";
            }
        }
        #endregion

        #region ILfSerializable
        /// <summary>
        /// Reads the xml representation of RoutingEmailOptions.
        /// </summary>
        /// <param name="reader">
        /// The <see cref="XmlReader"/> providing the serialized data.
        /// </param>
        /// <param name="version">
        /// The version information. This class assumes that the expected tree is for the
        /// API defined by the Version property.
        /// </param>
        /// <param name="provider">
        /// The service provider, which provides access to services used in deserializing.
        /// </param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Name may be absent, in which case it becomes null and Name falls back to the
                // subject or the default.
                name = reader.GetAttribute(XmlAttributeName);
                string defaultNameString = reader.GetAttribute(XmlAttributeDefaultName);
                if (defaultNameString != null)
                {
                    defaultName = defaultNameString;
                }
                // The Active attribute is read here but applied only after the timer options are
                // read, because reading them would otherwise overwrite the flag.
                string scheduleFlag = reader.GetAttribute(XmlAttributeActive);

                // Moves past the start tag to the first child. The e-mail element is optional, and
                // the timer options must follow.
                reader.Read();

                if (reader.Name == "Email")
                {
                    email = XmlUtility.ReadNullableObject<Email.Email>(reader, version, provider, null);
                }

                this.timerOptions.ReadXml(reader, version, provider);

                if (!String.IsNullOrEmpty(scheduleFlag))
                {
                    // Boolean.Parse throws on text other than "true" or "false", ignoring case.
                    TimerOptions.RepeatOptions.RetryMultipleTimes = Boolean.Parse(scheduleFlag);
                }

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Serializes this instance of the <see cref="RoutingEmailOptions"/> to its Xml representation.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="XmlWriter"/> providing the storage for serialized data.
        /// </param>
        /// <param name="provider">The service provider, which provides access to services used in serializing.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // Active is not written; on reading back, the repeat flag comes from the serialized
            // timer options.
            writer.WriteAttributeString(XmlAttributeName, name);
            writer.WriteAttributeString(XmlAttributeDefaultName, defaultName);
            // The e-mail is written before the timer options because ReadXml expects them in that
            // order.
            XmlUtility.WriteNullableObject(writer, provider, email, "Email");
            this.timerOptions.WriteXml(writer, provider);

            writer.WriteEndElement();
        }
        #endregion
    }
}
