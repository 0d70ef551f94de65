using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Globalization;
using System.Text;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// A representation of a Time as separate components, hours, minutes, and seconds.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ComponentTime : ITime, ICloneable, IEquatable<ITime>
    {
        /// <summary>
        /// Hours of the time.
        /// </summary>
        private string hours;

        /// <summary>
        /// Minutes of the time.
        /// </summary>
        private string minutes;

        /// <summary>
        /// Seconds of the time.
        /// </summary>
        private string seconds;

        /// <summary>
        /// Hour Style value of the Time.
        /// </summary>
        private HourStyle hourStyle;

        /// <summary>
        /// Hour text;
        /// </summary>
        private string hourStyleText = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentTime"/> class.
        /// </summary>
        public ComponentTime()
        {
            // A default DateTime is midnight, so this gives "12", "00" and "00", shown as AM.
            DateTime time = new DateTime();
            hours = time.ToString("hh");
            minutes = time.ToString("mm");
            seconds = time.ToString("ss");
            hourStyle = HourStyle.Am;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentTime"/> class.
        /// </summary>
        public ComponentTime(string hours, string minutes, string seconds, HourStyle hourStyle, string hourStyleText)
        {
            this.hours = hours;
            this.minutes = minutes;
            this.seconds = seconds;
            this.hourStyle = hourStyle;
            this.hourStyleText = hourStyleText;
        }

        /// <summary>
        /// Gets and sets the hours value of Time.
        /// </summary>
        public string Hours
        {
            get { return hours; }
            set { hours = value; }
        }

        /// <summary>
        /// Gets and sets the minutes value of Time.
        /// </summary>
        public string Minutes
        {
            get { return minutes; }
            set { minutes = value; }
        }

        /// <summary>
        /// Gets and sets the seconds value of Time.
        /// </summary>
        public string Seconds
        {
            get { return seconds; }
            set { seconds = value; }
        }

        /// <summary>
        /// Gets and sets the HourStyle of Time.
        /// </summary>
        public HourStyle HourStyle
        {
            get { return hourStyle; }
            set { hourStyle = value; }
        }

        /// <summary>
        /// Gets and sets the hour text.
        /// </summary>
        public string HourStyleText
        {
            get
            {
                return hourStyleText;
            }

            set
            {
                hourStyleText = value;
            }
        }

        #region ITime Members

        /// <summary>
        /// Gets a summary of the Time.
        /// </summary>
        /// <returns>A summary string.</returns>
        public string GetSummary(bool verticalLayout)
        {
            DateTimeFormatInfo currentFormat = CultureInfo.CurrentUICulture.DateTimeFormat;
            StringBuilder summaryBuilder = new StringBuilder();
            int parseHour;
            int parseMinute;
            int parseSecond;
            // Numeric parts are rebuilt as today's time and shown as a long time string, unless
            // the hour style uses custom text. For example, Pm with 3:15:00 becomes 15:15:00,
            // and Am with 12 becomes 0.
            if (int.TryParse(Hours, out parseHour) && int.TryParse(Minutes, out parseMinute) && int.TryParse(Seconds, out parseSecond) && HourStyle != HourStyle.Token)
            {
                if (HourStyle == HourStyle.Pm && parseHour < 12)
                {
                    parseHour += 12;
                }
                else if (HourStyle == HourStyle.Am && parseHour >= 12)
                {
                    parseHour -= 12;
                }
                
                // Hours, minutes and seconds out of range make the DateTime constructor throw.
                DateTime today = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, parseHour, parseMinute, parseSecond);
                summaryBuilder.Append(today.ToLongTimeString());
            }
            else
            {
                summaryBuilder.Append(Hours);

                if (verticalLayout)
                {
                    summaryBuilder.AppendLine();
                }
                else
                {
                    summaryBuilder.Append(" ");
                    summaryBuilder.Append(currentFormat.TimeSeparator);
                    summaryBuilder.Append(" ");
                }

                summaryBuilder.Append(Minutes);

                if (verticalLayout)
                {
                    summaryBuilder.AppendLine();
                }
                else
                {
                    summaryBuilder.Append(" ");
                    summaryBuilder.Append(currentFormat.TimeSeparator);
                    summaryBuilder.Append(" ");
                }

                summaryBuilder.Append(Seconds);

                // In the fallback, each hour style adds its own designator: AM, PM or the custom
                // text.
                if(HourStyle == HourStyle.Am)
                {
                    if (verticalLayout)
                    {
                        summaryBuilder.AppendLine();
                    }
                    else
                    {
                        summaryBuilder.Append(" ");
                    }

                    summaryBuilder.Append(currentFormat.AMDesignator);
                }
                else if (HourStyle == HourStyle.Pm)
                {
                    if (verticalLayout)
                    {
                        summaryBuilder.AppendLine();
                    }
                    else
                    {
                        summaryBuilder.Append(" ");
                    }

                    summaryBuilder.Append(currentFormat.PMDesignator);
                }
                else if (HourStyle == HourStyle.Token)
                {
                    if (verticalLayout)
                    {
                        summaryBuilder.AppendLine();
                    }
                    else
                    {
                        summaryBuilder.Append(" ");
                    }

                    summaryBuilder.Append(HourStyleText);
                }
            }

            return summaryBuilder.ToString();
        }

        /// <summary>
        /// Summary of the Time.
        /// </summary>
        /// <returns>A summary string.</returns>
        public override string ToString()
        {
            return GetSummary(true);
        }

        /// <summary>
        /// Sets the value of each component of a time with the current culture.
        /// </summary>
        public void SetValueWithCurrentCulture()
        {
            int parseHour;
            int parseMinute;
            int parseSecond;
            if (int.TryParse(Hours, out parseHour) && int.TryParse(Minutes, out parseMinute) && int.TryParse(Seconds, out parseSecond))
            {
                DateTime time = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, parseHour, parseMinute, parseSecond);
                // Only the time part is converted.
                CurrentCultureDateTime converter = new CurrentCultureDateTime(InvariantCultureDateTime.FormatInvariantTime(parseHour,parseMinute,parseSecond,true), false, true);
                if (converter.ConversionSuccessful)
                {
                    Hours = converter.LocalTime.Hour.ToString();
                    Minutes = converter.LocalTime.Minute.ToString();
                    Seconds = converter.LocalTime.Second.ToString();
                }
            }
        }

        /// <summary>
        /// Sets the value of each component of a time with the invariant culture.
        /// </summary>
        public ITime SetValueWithInvariantCulture()
        {
            ComponentTime result = new ComponentTime(hours, minutes, seconds, hourStyle, hourStyleText);

            int parseHour;
            int parseMinute;
            int parseSecond;
            if (int.TryParse(result.Hours, out parseHour) && int.TryParse(result.Minutes, out parseMinute) && int.TryParse(result.Seconds, out parseSecond))
            {
                // This check reads the copy's style, but the next branch reads this instance's
                // style, and only hours above 12 are reduced, so 12 stays 12.
                if (result.HourStyle == HourStyle.Pm && parseHour < 12)
                {
                    parseHour += 12;
                }
                else if (HourStyle == HourStyle.Am && parseHour > 12)
                {
                    parseHour -= 12;
                }

                DateTime time = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, parseHour, parseMinute, parseSecond);
                InvariantCultureDateTime converter = new InvariantCultureDateTime(time.ToLongTimeString(), false, true);
                if (converter.ConversionSuccessful)
                {
                    // When conversion fails, the copy keeps the original strings.
                    result.hours = converter.InvariantDateTime.Hour.ToString();
                    result.minutes = converter.InvariantDateTime.Minute.ToString();
                    result.seconds = converter.InvariantDateTime.Second.ToString();
                }
            }

            return result;
        }

        #endregion ITime Members

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public object Clone()
        {
            return new ComponentTime(Hours, Minutes, Seconds, HourStyle, HourStyleText);
        }

        #endregion ICloneable Members

        #region IEquatable<ITime> Members

        /// <summary>
        /// Check if this ITime instance equals the incoming other ITime.
        /// </summary>
        /// <param name="other">The ITime instance to compare with.</param>
        /// <returns>True if other equals this instance, false otherwise.</returns>
        public bool Equals(ITime other)
        {
            if (other as ComponentTime != null)
            {
                ComponentTime componentTime = (ComponentTime)other;
                // The comparison is ordinal on the raw strings, and the hour style and its text
                // are compared too.
                return this.Hours == componentTime.Hours &&
                       this.Minutes == componentTime.Minutes &&
                       this.Seconds == componentTime.Seconds &&
                       this.HourStyle == componentTime.HourStyle &&
                       this.HourStyleText == componentTime.HourStyleText;
            }

            return false;
        }

        #endregion IEquatable<ITime> Members
    }
}
