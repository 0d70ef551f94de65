using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Globalization;
using System.Text;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// A representation of a Date as separate components, day, month, and year.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class ComponentDate : IDate, ICloneable, IEquatable<IDate>
    {
        /// <summary>
        /// Month of the Date
        /// </summary>
        private string month;

        /// <summary>
        /// Day of the Date
        /// </summary>
        private string day;

        /// <summary>
        /// Year of the Date
        /// </summary>
        private string year;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentDate"/> class.
        /// </summary>
        public ComponentDate()
        {
            // Defaults to today's date, with components held as unpadded numeric strings.
            DateTime today = DateTime.Today;
            month = today.Month.ToString();
            day = today.Day.ToString();
            year = today.Year.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentDate"/> class.
        /// </summary>
        public ComponentDate(string month, string day, string year)
        {
            this.month = month;
            this.day = day;
            this.year = year;
        }

        /// <summary>
        /// Gets and sets the Month of the Date
        /// </summary>
        public string Month
        {
            get { return month; }
            set { month = value; }
        }

        /// <summary>
        /// Gets and sets the Day of the Date
        /// </summary>
        public string Day
        {
            get { return day; }
            set { day = value; }
        }

        /// <summary>
        /// Gets and sets the Year of the Date
        /// </summary>
        public string Year
        {
            get { return year; }
            set { year = value; }
        }

        #region IDate Members

        /// <summary>
        /// Gets a summary of the Date.
        /// </summary>
        /// <returns>A summary string.</returns>
        public string GetSummary(bool verticalLayout)
        {
            DateTimeFormatInfo currentFormat = CultureInfo.CurrentUICulture.DateTimeFormat;

            StringBuilder summaryBuilder = new StringBuilder();
            int parseMonth;
            int parseDay;
            int parseYear;
            // Components that are all numeric are shown as a culture short date. Otherwise, for
            // example when a part is a token, the raw parts are joined with the date separator or
            // with new lines. Numbers that do not form a valid date, such as month 13, are also
            // shown as raw parts.
            if (int.TryParse(Month, out parseMonth) && int.TryParse(Day, out parseDay) && int.TryParse(Year, out parseYear)
                && parseYear >= 1 && parseYear <= 9999 && parseMonth >= 1 && parseMonth <= 12
                && parseDay >= 1 && parseDay <= DateTime.DaysInMonth(parseYear, parseMonth))
            {
                // The year, month and day order matches the DateTime constructor, not the order of
                // the fields.
                DateTime today = new DateTime(parseYear, parseMonth, parseDay);
                summaryBuilder.Append(today.ToShortDateString());
            }          
            else
            {
                summaryBuilder.Append(Month);

                if (verticalLayout)
                {
                    summaryBuilder.AppendLine();
                }
                else
                {
                    summaryBuilder.Append(" ");
                    summaryBuilder.Append(currentFormat.DateSeparator);
                    summaryBuilder.Append(" ");
                }

                summaryBuilder.Append(Day);

                if (verticalLayout)
                {
                    summaryBuilder.AppendLine();
                }
                else
                {
                    summaryBuilder.Append(" ");
                    summaryBuilder.Append(currentFormat.DateSeparator);
                    summaryBuilder.Append(" ");
                }

                summaryBuilder.Append(Year);
            }


            return summaryBuilder.ToString();
        }

        /// <summary>
        /// Summary of the Date.
        /// </summary>
        /// <returns>A summary string.</returns>
        public override string ToString()
        {
            return GetSummary(true);
        }

        /// <summary>
        /// Sets the value of each component of a date with the current culture.
        /// </summary>
        public void SetValueWithCurrentCulture()
        {
            int parseMonth;
            int parseDay;
            int parseYear;
            if (int.TryParse(Month, out parseMonth) && int.TryParse(Day, out parseDay) && int.TryParse(Year, out parseYear))
            {
                DateTime time = new DateTime(parseYear, parseMonth, parseDay);
                // The components are formatted invariantly and then converted to the current
                // culture; this conversion only covers the date, not the time.
                CurrentCultureDateTime converter = new CurrentCultureDateTime(InvariantCultureDateTime.FormatInvariantDate(parseYear,parseMonth,parseDay), true, false);
                if (converter.ConversionSuccessful)
                {
                    // When conversion fails the components are left as they were.
                    Day = converter.LocalTime.Day.ToString();
                    month = converter.LocalTime.Month.ToString();
                    year = converter.LocalTime.Year.ToString();
                }
            }
        }

        /// <summary>
        /// Sets the value of each component of a date with the invariant culture.
        /// </summary>
        public IDate SetValueWithInvariantCulture()
        {
            // Works on a copy, so this instance keeps its current-culture values.
            ComponentDate result = new ComponentDate(month, day, year);

            int parseMonth;
            int parseDay;
            int parseYear;
            if (int.TryParse(result.Month, out parseMonth) && int.TryParse(result.Day, out parseDay) && int.TryParse(result.Year, out parseYear))
            {
                DateTime time = new DateTime(parseYear, parseMonth, parseDay);
                // Uses the current culture's short date text as input to the invariant conversion.
                InvariantCultureDateTime converter = new InvariantCultureDateTime(time.ToShortDateString(), true, false);
                if (converter.ConversionSuccessful)
                {
                    result.Day = converter.InvariantDateTime.Day.ToString();
                    result.month = converter.InvariantDateTime.Month.ToString();
                    result.year = converter.InvariantDateTime.Year.ToString();
                }
            }

            return result;
        }

        #endregion IDate Members

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        public object Clone()
        {
            return new ComponentDate(Month, Day, Year);
        }

        #endregion ICloneable Members

        #region IEquatable<IDate> Members

        /// <summary>
        /// Check if this IDate instance equals the incoming other IDate.
        /// </summary>
        /// <param name="other">The IDate instance to compare with.</param>
        /// <returns>True if other equals this instance, false otherwise.</returns>
        public bool Equals(IDate other)
        {
            // Only another ComponentDate can be equal, and the comparison is ordinal on the raw
            // strings, so "1" and "01" differ.
            if (other as ComponentDate != null)
            {
                ComponentDate componentDate = (ComponentDate)other;
                return this.Month == componentDate.Month &&
                       this.Day == componentDate.Day &&
                       this.Year == componentDate.Year;
            }

            return false;
        }

        #endregion IEquatable<IDate> Members
    }
}
