using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// A representation of a Date as a date and a day to offset by.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class NextDayOfWeekDate : IDate, ICloneable, IEquatable<IDate>
    {
        /// <summary>
        /// The adjustment value.
        /// </summary>
        private DayOfWeek nextDayOfWeek;

        /// <summary>
        /// The date to adjust from.
        /// </summary>
        private string date;

        /// <summary>
        /// Initializes a new instance of the <see cref="NextDayOfWeekDate"/> class.
        /// </summary>
        public NextDayOfWeekDate()
        {
            DateTime today = DateTime.Today;
            nextDayOfWeek = DayOfWeek.Sunday;
            // Holds the date as current-culture short date text rather than as a DateTime.
            date = today.ToShortDateString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NextDayOfWeekDate"/> class.
        /// </summary>
        public NextDayOfWeekDate(DayOfWeek nextDayOfWeek, string date)
        {
            this.nextDayOfWeek = nextDayOfWeek;
            this.date = date;
        }

        /// <summary>
        /// The adjustment value.
        /// </summary>
        public DayOfWeek NextDayOfWeek
        {
            get { return nextDayOfWeek; }
            set { nextDayOfWeek = value; }
        }

        /// <summary>
        /// The date to adjust from.
        /// </summary>
        public string Date
        {
            get { return date; }
            set { date = value; }
        }

        #region IDate Members

        /// <summary>
        /// Gets a summary of the Date.
        /// </summary>
        /// <returns>A summary string.</returns>
        public string GetSummary(bool verticalLayout)
        {
            System.Globalization.DateTimeFormatInfo currentFormat = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat;
            // The day name comes from the current UI culture.
            string dayName = currentFormat.GetDayName(NextDayOfWeek);
            return string.Format(Resources.DateArithmetic_NextFormat, dayName, Date);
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
            // Text that cannot be converted, such as a token, is kept as it is.
            CurrentCultureDateTime converter = new CurrentCultureDateTime(date, true, false);
            if (converter.ConversionSuccessful)
            {
                date = converter.LocalValue;
            }
        }

        /// <summary>
        /// Sets the value of each component of a date with the invariant culture.
        /// </summary>
        public IDate SetValueWithInvariantCulture()
        {
            // The copy keeps this instance in current-culture form.
            NextDayOfWeekDate result = new NextDayOfWeekDate(nextDayOfWeek, date);
            InvariantCultureDateTime converter = new InvariantCultureDateTime(date, true, false);
            if (converter.ConversionSuccessful)
            {
                result.Date = converter.InvariantValue;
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
            return new NextDayOfWeekDate(NextDayOfWeek, Date);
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
            if (other as NextDayOfWeekDate != null)
            {
                NextDayOfWeekDate nextDayOfWeekDate = (NextDayOfWeekDate)other;
                return this.NextDayOfWeek == nextDayOfWeekDate.NextDayOfWeek &&
                       this.Date == nextDayOfWeekDate.Date;
            }

            return false;
        }

        #endregion IEquatable<IDate> Members
    }
}
