using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Globalization;

namespace Obnevio.Workflow.Activities.CreateDateTime
{
    /// <summary>
    /// A representation of a Date as a date and a month to offset by.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class NextMonthDate : IDate, ICloneable, IEquatable<IDate>
    {
        /// <summary>
        /// The adjustment value.
        /// </summary>
        private int nextMonth;

        /// <summary>
        /// The date to adjust from.
        /// </summary>
        private string date;

        /// <summary>
        /// Initializes a new instance of the <see cref="NextMonthDate"/> class.
        /// </summary>
        public NextMonthDate()
        {
            DateTime today = DateTime.Today;
            // NextMonth is one-based; GetMonthName throws for values outside 1 to 13.
            nextMonth = 1;
            date = today.ToShortDateString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NextMonthDate"/> class.
        /// </summary>
        public NextMonthDate(int nextMonth, string date)
        {
            this.nextMonth = nextMonth;
            this.date = date;
        }

        /// <summary>
        /// The adjustment value.
        /// </summary>
        public int NextMonth
        {
            get { return nextMonth; }
            set { nextMonth = value; }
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
            string monthName = currentFormat.GetMonthName(NextMonth);
            return string.Format(Resources.DateArithmetic_NextFormat, monthName, Date);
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
            // Text that cannot be converted is kept unchanged.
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
            // The copy leaves this instance untouched.
            NextMonthDate result = new NextMonthDate(nextMonth, date);
            InvariantCultureDateTime converter = new InvariantCultureDateTime(date, true, false);
            if (converter.ConversionSuccessful)
            {
                result.date = converter.InvariantValue;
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
            return new NextMonthDate(NextMonth, Date);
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
            if (other as NextMonthDate != null)
            {
                NextMonthDate nextMonthDate = (NextMonthDate)other;
                return this.NextMonth == nextMonthDate.NextMonth &&
                       this.Date == nextMonthDate.Date;
            }

            return false;
        }

        #endregion IEquatable<IDate> Members
    }
}
